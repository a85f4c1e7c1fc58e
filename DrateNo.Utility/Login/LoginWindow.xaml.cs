/*
 * Drives the login dialog. Init fills the data-source list, tests the selected connection and, on
 * success, sets up the shared SQL settings and loads the users; then it wires events and checks
 * for an update. Logging in checks the database version, the clock and the credentials. It then
 * stores the user, loads that user's UserConfig and saves AppConfig before closing. Picking
 * another data source saves the choice and restarts the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ELLADOR.Data.Table;
using DrateNo.Utility.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using ELLADOR.Data;
using System.Collections.ObjectModel;
using DrateNo.Utility.Net;
using DrateNo.Utility.IO;

namespace DrateNo.Utility.Login
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// 构造登录窗体
        /// </summary>
        public LoginWindow()
        {
            InitializeComponent();
        }

        public void Init(ELLADOR.Data.Table.UserS.EnumFlag flag)
        {
            // InitVar runs before InitEvent so that setting the combo box text and index while
            // loading does not fire the SelectionChanged handler, which would save the config and
            // restart the program.
            InitVar();
            InitEvent();

            UpdateSoft();

            NormalUtility.LoadTabTip();
        }

        private void UpdateSoft()
        {
            if (!DrateNoConfig.AppConfig.CheckUpdate)
                return;

            // Drops the first six characters of the label text to keep the version that InitVar
            // appended, so it relies on the label's initial text being exactly six characters
            // long.
            string appVer = labelVersion.Content.ToString().Remove(0,6);
            string newVer = FileTools.CheckVerByAssembly(
                "http://www.vendor.example/download/drateno.xml",
                appVer);

            if (!string.IsNullOrEmpty(newVer))
            {
                labelContact.Content = "新版本：" + newVer + " 已发布，请下载更新。";
                labelContact.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// 初始化变量
        /// </summary>
        private void InitVar()
        {
            #region
            // With no stored data sources, one SQLite entry pointing at the default database file
            // is added, so the combo box always has an item to select.
            if (!DrateNoConfig.AppConfig.DataConfigItems.Any())
            {
                DrateNoConfig.AppConfig.DataConfigItems.Add(
                    new DataConfig
                    {
                        DataType = DataType.SQLITE.ToString(),
                        Flag = DataType.SQLITE.ToString(),
                        DataAddress = DbDefine.dbFile
                    });
            }

            comboBoxData.ItemsSource = DrateNoConfig.AppConfig.DataConfigItems;
            comboBoxData.DisplayMemberPath = "Flag";
            // Setting Text selects the item whose Flag matches the saved DataFlag. If none
            // matches, SelectedItem stays null and the first entry is chosen instead.
            comboBoxData.Text = DrateNoConfig.AppConfig.DataFlag;
            if (comboBoxData.SelectedItem == null)
                comboBoxData.SelectedIndex = 0;

            DataConfig dc = comboBoxData.SelectedItem as DataConfig;
            Debug.Assert(dc != null);

            // InitSqlData runs inside the try, so a DataType string that Enum.Parse cannot match
            // is also caught here, logged, and disables login.
            try
            {
                bool success = NetUtility.TestConnection(dc);
                if (success)
                    InitSqlData(dc);
                else
                {
                    MessageWindow.Show("数据库连接失败,请检查数据库配置信息或增大超时值再尝试.");
                    buttonLogin.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                ErrorS.WriteLogFile("数据库连接错误,登录窗体无法初始化数据库. -> " + ex.Message);
                MessageWindow.Show("无法连接数据库");
                buttonLogin.IsEnabled = false;
            }

            Title = ELLADOR.Data.DbDefine.SystemName + " - 用户登录";
            labelDbVer.Content += "50.3";

            string ver = this.GetType().Assembly.GetName().Version.ToString();
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(DbDefine.baseDir + "DrateNo.Utility.dll");
            labelVersion.Content += ver.Remove(ver.Length - 1) + 
                fileVersion.FileMinorPart.ToString() + fileVersion.FileBuildPart.ToString() + fileVersion.FilePrivatePart.ToString();
            textBoxPwd.Focus();

            //缩小数据设置UI
            this.Width -= 468;
            // The data-source panel starts hidden in a window made 468 narrower;
            // ShowSqlConfigControls adds the same 468 back when it reveals the panel.
            groupBoxDataFlag.Visibility = Visibility.Collapsed;
            #endregion
        }
        
        /// <summary>
        /// 初始化事件
        /// </summary>
        private void InitEvent()
        {
            #region
            buttonConfig.Click += (ss, ee) => ShowSqlConfigControls();
            Closed += (ss, ee) => SaveSqlConfig();
            comboBoxData.SelectionChanged += (ss, ee) => ComboBoxDataSelectionChanged();
            labelContact.MouseUp += (ss, ee) => Process.Start("http://www.vendor.example/download/readme.txt");
            labelVersion.MouseDoubleClick += (ss, ee) => ShowSql();
            buttonLogin.Click += (ss, ee) => this.Login();
            #endregion
        }
        
        /// <summary>
        /// 登录
        /// </summary>
        private void Login()
        {
            SaveSqlConfig();

            UserLogin();
        }
        
        /// <summary>
        /// 选择的配置改变
        /// </summary>
        private void ComboBoxDataSelectionChanged()
        {
            // Saves the newly selected Flag, starts a new copy of the running executable and exits
            // this one with code 0, because AppConfig loads once and the connection is set up only
            // in Init.
            DrateNoConfig.AppConfig.DataFlag = ((DataConfig)comboBoxData.SelectedItem).Flag;
            ConfigSerializer.SaveConfig(DrateNoConfig.AppConfig, DbDefine.appConfigFile, true);

            Process.Start(Process.GetCurrentProcess().MainModule.FileName);

            Environment.Exit(0);
        }
        
        /// <summary>
        /// 显示配置菜单
        /// </summary>
        private void ShowSqlConfigControls()
        {
            // Acts only while the panel is disabled and then enables it, so repeated clicks widen
            // the window just once and set configSql so the config is saved later.
            if (groupBoxDataFlag.IsEnabled == false)
            {
                configSql = true;
                
                groupBoxDataFlag.IsEnabled = true;
                this.Width += 468;
                groupBoxDataFlag.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 初始化SQL:根据选定的sql进行初始化．
        /// </summary>
        private void InitSqlData(DataConfig dc)
        {
            SQLdata.SqlConfig = new SQLdata.SqlString(
                (DataType)System.Enum.Parse(typeof(DataType), dc.DataType),
                dc.DataAddress,
                dc.DataName,
                dc.Port,
                dc.DataUser,
                dc.DataPassword,
                dc.TimeOut,
                dc.HttpPort);

            // Loads the user list once, and UserLogin checks credentials against this in-memory
            // list.
            allUserS = UserS.GetLoginUserForDrateNo();
            textBoxName.Text = dc.LastName;
        }

        /// <summary>
        /// 需要时，保存SQL配置参数
        /// </summary>
        private void SaveSqlConfig()
        {
            if(configSql)
                ConfigSerializer.SaveConfig(DrateNoConfig.AppConfig,DbDefine.appConfigFile, true);
            // Clearing the flag means the Closed handler that follows a login does not write the
            // file a second time.
            configSql = false;
        }
        
        /// <summary>
        /// 检查用户登录信息
        /// </summary>
        private void UserLogin()
        {
            // The version check is skipped for one particular CompanyName value. For any other
            // company, a version other than 50.3 blocks login and offers to run update.exe.
            if (SysConfig.SysConfigParams.CompanyName != "示例贸易商行")
                if (SysConfig.SysConfigParams.Ver != "50.3")
                {
                    if (MessageWindow.Show("数据库版本不一致,禁止登陆.", "点击‘确定’更新系统补丁......", MessageBoxButton.YesNo)
                        == MessageBoxResult.Yes)
                        Process.Start(DbDefine.baseDir + @"update.exe");
                    return;
                }

            // Only dates are compared, so an earlier login on the same day passes. If today is the
            // 3rd and the last login was the 5th, login is refused or needs confirmation,
            // depending on ForceVerificationDate.
            if (DateTime.Now.Date < SysConfig.SysConfigParams.LastLoginDate.Date)
            {
                if (SysConfig.SysConfigParams.ForceVerificationDate)
                {
                    MessageWindow.Show("当前日期小于上一次登录的日期,禁止登录.");
                    return;
                }
                else if (
                    MessageWindow.Show(
                    "",
                    "当前日期小于上一次登录的日期：" + SysConfig.SysConfigParams.LastLoginDate.ToLongDateString() + "，继续吗？",
                    MessageBoxButton.YesNo) == MessageBoxResult.No)
                    return;
            }

            UserS user = allUserS.FirstOrDefault(f => f.UserNO == textBoxName.Text);

            if (user == null || user.Password != textBoxPwd.Password)
            {
                MessageWindow.Show("用户名或密码错误");
                textBoxPwd.Clear();
                textBoxPwd.Focus();
            }
            else
            {
                (comboBoxData.SelectedItem as DataConfig).LastName = textBoxName.Text;
                // Stores the user name and the shown Flag, so the next start preselects this data
                // source and prefills the name.
                DrateNoConfig.AppConfig.DataFlag = comboBoxData.Text;
                
                textBoxPwd.Clear();
                UserS.LoginUser = user;
                
                // UserConfig is set before Close, so it is already in place when the dialog ends.
                DrateNoConfig.UserConfig = ConfigSerializer.LoadUserConfig(UserS.LoginUser.Id);           
                
                ConfigSerializer.SaveConfig(DrateNoConfig.AppConfig, DbDefine.appConfigFile, true);
                SysConfig.SysConfigParams.UpdateLastLoginDate(DateTime.Now);
                
                Close();
            }
        }

        /// <summary>
        /// 显示数据库工具
        /// </summary>
        private void ShowSql()
        {
            TextInputWindow win = new TextInputWindow();
            win.Init("请输入数据库密码", string.Empty, true);
            win.ShowDialog();
            // The tools open only when the typed text equals the current SQL settings' password.
            if (win.GetText != SQLdata.SqlConfig.Password)
                return;

            SqlWindow sql = new SqlWindow();
            sql.ShowDialog();
        }

        private bool configSql = false;
        private ObservableCollection<UserS> allUserS = null;
    }
}
