using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility.Configuration;

namespace DrateNo.Utility.UC
{
    /// <summary>
    /// 数据库联系界面
    /// </summary>
    public partial class UCDatabaseConfig : UserControl
    {
        public UCDatabaseConfig()
        {
            InitializeComponent();
            // Handlers are attached after InitVar, so the initial selection does not fill the
            // editor fields.
            InitVar();
            InitEvent();
        }
        #region private
        private void InitVar()
        {
            // The combo box lists the names of the DataType enum, and the chosen name is stored as
            // text.
            comboBoxDataType.ItemsSource=Enum.GetNames(typeof(ELLADOR.Data.DataType));

            // New and Delete change this same collection directly.
            listBoxFlag.ItemsSource = DrateNoConfig.AppConfig.DataConfigItems;
            listBoxFlag.DisplayMemberPath = "Flag";
            listBoxFlag.SelectedItem = System.Linq.Enumerable.FirstOrDefault(DrateNoConfig.AppConfig.DataConfigItems, f => f.Flag == DrateNoConfig.AppConfig.DataFlag);
        }

        private void InitEvent()
        {
            listBoxFlag.SelectionChanged += (ss, ee) => SelectedSql();     
            buttonDelete.Click += (ss, ee) => DeleteSql();
            buttonNew.Click += (ss, ee) => NewSql();
            buttonSave.Click += (ss, ee) => SaveSql();            
            passwordBoxPwd.MouseDoubleClick += (ss, ee) => ShowPassword();
        }



        private void ShowPassword()
        {
            MessageWindow.Show(passwordBoxPwd.Password);

        }

        private void DeleteSql()
        {
            if (listBoxFlag.SelectedItem == null)
                return;

            // Removal goes ahead unless the answer is No.
            if (MessageWindow.Show("", "确定要移除选择的项目吗?", MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            DrateNoConfig.AppConfig.DataConfigItems.Remove(listBoxFlag.SelectedItem as DataConfig);
        }

        private void NewSql()
        {
            // A new entry has only a placeholder name. Its other fields are filled when it is
            // selected and saved.
            DrateNoConfig.AppConfig.DataConfigItems.Add(new DataConfig { Flag = "未命名数据库连接" });
        }

        /// <summary>
        /// All editor fields are copied into the selected entry in memory. Nothing is written out
        /// here.
        /// </summary>
        private void SaveSql()//所有的都保存，在命名上没有区别
        {
            if (listBoxFlag.SelectedItem == null)
                return;

            var dataConfig = listBoxFlag.SelectedItem as DataConfig;
            dataConfig.Flag = textBoxFlag.Text;

            dataConfig.DataType = comboBoxDataType.Text;
            dataConfig.DataAddress = textBoxIpOrName.Text;
            // Each up-down box must hold a value, because reading .Value of an empty nullable
            // throws.
            dataConfig.Port = integerUpDownPort.Value.Value;
            dataConfig.DataName = textBoxFile.Text;
            dataConfig.DataUser = textBoxName.Text;
            dataConfig.DataPassword = passwordBoxPwd.Password;
            dataConfig.TimeOut = integerUpDownTimeOut.Value.Value;
            dataConfig.HttpPort = integerUpDownWeb.Value.Value;


            

        
        }

        private void SelectedSql()
        {
            if (listBoxFlag.SelectedItem == null)
                return;

            var dataConfig = listBoxFlag.SelectedItem as DataConfig;
            textBoxFlag.Text = dataConfig.Flag;
            comboBoxDataType.Text = dataConfig.DataType;
            textBoxIpOrName.Text = dataConfig.DataAddress;
            // Port is converted to int before it is shown in the up-down box.
            integerUpDownPort.Value = Convert.ToInt32(dataConfig.Port);
            textBoxFile.Text = dataConfig.DataName;
            textBoxName.Text = dataConfig.DataUser;
            passwordBoxPwd.Password = dataConfig.DataPassword;
            integerUpDownTimeOut.Value = dataConfig.TimeOut;
            integerUpDownWeb.Value = dataConfig.HttpPort;
        }

        #endregion
    }
}
