/*
 * Edits the database connection entries held in DrateNoConfig.AppConfig.DataConfigItems. Selecting
 * an entry in the list box copies its fields into the editor controls, and they are copied back
 * only when Save is pressed. New adds an entry with a default name, and Delete removes the
 * selected one after a yes/no prompt. All changes act directly on the shared config collection, so
 * other users of AppConfig see them at once.
 */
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
            // Handlers are attached after InitVar, so the editor fields of the initial selection
            // are filled here.
            InitVar();
            InitEvent();
            SelectedSql();
        }
        #region private
        private void InitVar()
        {
            // The type choices are the names of the DataType enum, and the chosen name is saved as
            // text.
            comboBoxDataType.ItemsSource=Enum.GetNames(typeof(ELLADOR.Data.DataType));

            listBoxFlag.ItemsSource = DrateNoConfig.AppConfig.DataConfigItems;
            listBoxFlag.DisplayMemberPath = "Flag";
            // Preselects the entry whose Flag equals the active DataFlag. If none matches nothing
            // is selected, and SelectedSql leaves the editor fields empty.
            listBoxFlag.SelectedItem = System.Linq.Enumerable.FirstOrDefault(DrateNoConfig.AppConfig.DataConfigItems, f => f.Flag == DrateNoConfig.AppConfig.DataFlag);
        }

        private void InitEvent()
        {
            // Switching entries discards unsaved edits, because SelectedSql overwrites the
            // controls from the newly selected entry.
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

            // Only a No answer cancels; any other result goes on to remove the entry.
            if (MessageWindow.Show("", "确定要移除选择的项目吗?", MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            DrateNoConfig.AppConfig.DataConfigItems.Remove(listBoxFlag.SelectedItem as DataConfig);
        }

        private void NewSql()
        {
            // The new entry is not selected. The user has to pick it before its fields can be
            // edited and saved.
            DrateNoConfig.AppConfig.DataConfigItems.Add(new DataConfig { Flag = "未命名数据库连接" });
        }

        private void SaveSql()//所有的都保存，在命名上没有区别
        {
            if (listBoxFlag.SelectedItem == null)
                return;

            var dataConfig = listBoxFlag.SelectedItem as DataConfig;
            // Every editor field is written into the selected entry, including the Flag, so
            // renaming happens here as well.
            dataConfig.Flag = textBoxFlag.Text;

            dataConfig.DataType = comboBoxDataType.Text;
            dataConfig.DataAddress = textBoxIpOrName.Text;
            // An empty up-down box is saved as 0.
            dataConfig.Port = integerUpDownPort.Value.GetValueOrDefault();
            dataConfig.DataName = textBoxFile.Text;
            dataConfig.DataUser = textBoxName.Text;
            dataConfig.DataPassword = passwordBoxPwd.Password;
            dataConfig.TimeOut = integerUpDownTimeOut.Value.GetValueOrDefault();
            dataConfig.HttpPort = integerUpDownWeb.Value.GetValueOrDefault();


            

        
        }

        private void SelectedSql()
        {
            if (listBoxFlag.SelectedItem == null)
                return;

            var dataConfig = listBoxFlag.SelectedItem as DataConfig;
            // Each field goes into the same control that SaveSql reads it back from. A field added
            // here needs its matching line there, or saving will not keep it.
            textBoxFlag.Text = dataConfig.Flag;
            comboBoxDataType.Text = dataConfig.DataType;
            textBoxIpOrName.Text = dataConfig.DataAddress;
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
