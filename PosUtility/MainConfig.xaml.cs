/*
 * Edits the POS machine settings held in the shared AppConfig. Init copies the data-source choice,
 * machine number and exchange interval into the controls. Save writes them back, serializes the
 * config to the application config file and closes the window.
 */
using System.Linq;
using System.Windows;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using ELLADOR.Data;

namespace PosUtility
{
    /// <summary>
    /// POS 机器配置：服务器数据库连接、机器号与数据交换间隔，保存到 AppConfig
    /// </summary>
    public partial class MainConfig : Window
    {
        public MainConfig()
        {
            InitializeComponent();
            buttonSave.Click += (ss, ee) => Save();
        }

        public void Init()
        {
            var config = DrateNoConfig.AppConfig;
            comboBoxDataFlag.ItemsSource = config.DataConfigItems;
            // If no item has the current flag, nothing is selected, and Save then keeps the old
            // flag.
            comboBoxDataFlag.SelectedItem = config.DataConfigItems.FirstOrDefault(f => f.Flag == config.DataFlag);
            textBoxPosNO.Text = config.PosNO;
            integerUpDownTime.Value = config.DataExchangeTime;
        }

        private void Save()
        {
            var config = DrateNoConfig.AppConfig;
            var data = comboBoxDataFlag.SelectedItem as DataConfig;
            if (data != null)
                config.DataFlag = data.Flag;
            // The machine number is trimmed, and an empty box saves an empty number.
            config.PosNO = textBoxPosNO.Text.Trim();
            // An empty numeric box keeps the previous interval instead of writing zero.
            if (integerUpDownTime.Value != null)
                config.DataExchangeTime = integerUpDownTime.Value.Value;
            ConfigSerializer.SaveConfig(config, DbDefine.appConfigFile, true);
            MessageWindow.Show("保存成功，重启数据交换器后生效");
            Close();
        }
    }
}
