/*
 * Runs the server console. At construction it reads the app config, starts the LAN messaging
 * client, can launch a web server process, and loads plugins; the admin controls stay disabled
 * until a root login. The LAN client keeps allStation in step with hosts going online and offline.
 * It also answers client commands that upload, delete or list files, each held inside the data
 * directory by IsInsideDataDir. Admin actions fill blank Codes, delete unreferenced upload files,
 * void coupons and run JieZhuan. Closing the window only hides it; the exit menu saves the config
 * and stops the plugins, network and web server.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using DHserver.Plugins;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.Login;
using DrateNo.Utility.Net;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using static ELLADOR.Data.Table.SysConfig;
using FSLib.IPMessager;
using FSLib.IPMessager.Core;
using FSLib.IPMessager.Define;
using FSLib.IPMessager.Entity;
using Host = FSLib.IPMessager.Entity.Host;
using MessageBox = System.Windows.MessageBox;

namespace DHserver
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Bound to the station grid. Host online and offline events add and remove rows, and
        /// changing the IP clears it. JieZhuan refuses to run while it has any rows.
        /// </summary>
        public ObservableCollection<StationStruct> allStation = new ObservableCollection<StationStruct>();

        /// <summary>
        /// Null after StopNet or after StartNet fails to construct the client; StartNet replaces it
        /// with a new instance.
        /// </summary>
        private IPMClient lanClient;
        /// <summary>
        /// Set only by CloseNow. It decides whether the Closing event hides the window or really
        /// shuts down.
        /// </summary>
        private bool closeMe;
        public PluginManager PluginManager => pluginManager;

        private readonly DHserver.Plugins.PluginManager pluginManager = new DHserver.Plugins.PluginManager();


        public MainWindow()
        {
            InitializeComponent();
            // InitVar runs before InitEvent, so the IP combo is filled and given its text before
            // its SelectionChanged handler exists. Filling it therefore does not restart the
            // network.
            InitVar();
            InitEvent();
            InitPlugin();
        }

        public void AddLog(string text)
        {
            // Inserts at index 0, so the newest entry appears at the top.
            listBoxLog.Items.Insert(0, text);
        }

        private void InitPlugin()
        {
            // The plugin host gets this window before the manager loads extensions, so plugins can
            // reach it from their Initialize. The grid then lists the loaded plugins.
            DefaultPluginHost ph = new DefaultPluginHost();
            ph.Initialize(this);
            pluginManager.Initialize(ph);
            pluginManager.LoadAllExtension();
            dataGridExtExtension.ItemsSource = pluginManager.Plugins;
        }

        private void InitVar()
        {
            dataGridExtStation.ItemsSource = allStation;
            IPAddress[] addressList = Dns.GetHostAddresses(Dns.GetHostName());
            foreach (var item in addressList)
            {
                // Only IPv4 addresses are offered, so the combo never holds an IPv6 address.
                if (item.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    comboBoxIp.Items.Add(item.ToString());
            }
            // Setting Text shows the saved IP even if it is not among this machine's addresses.
            // StartNet later falls back to IPAddress.Any in that case.
            comboBoxIp.Text = DrateNoConfig.AppConfig.ServerIP;
            integerUpDownPort.Value = DrateNoConfig.AppConfig.ServerPort;
            checkBoxWeb.IsChecked = DrateNoConfig.AppConfig.UseBuilt_InWeb;
            // The network and web server start before InitUI(false). Clients can connect before
            // anyone logs in; login only unlocks the admin controls.
            StartNet();
            StartWeb();

            InitUI(false);
            // Adds or removes this executable from Windows startup to match AutoRunServer.
            WindowsUtility.SetStartWithWindows(DrateNoConfig.AppConfig.AutoRunServer,
                DbDefine.baseDir + "DHserver.exe");
        }

        private void InitEvent()
        {
            显示MenuItem.Click += (ss, ee) => ShowNow();
            退出MenuItem.Click += (ss, ee) => CloseNow();
            comboBoxIp.SelectionChanged += (ss, ee) => ComboBoxIpSelectionChanged();
            Closing += (ss, ee) => CloseMe(ee);
            buttonJieZhuan.Click += (ss, ee) => JieZhuan();
            buttonLogin.Click += (ss, ee) => Login();
            buttonConfig.Click += (ss, ee) => ShowAppConfig();
            buttonSendMessage.Click += (ss, ee) => SendMessage();
            buttonClear.Click += (ss, ee) => Clear();
            buttonCouponsS.Click += (ss, ee) => ZuoFeiCouponsS();
            buttonCheckCorS.Click += (ss, ee) => CheckTable("CorS");
            buttonCheckProductS.Click += (ss, ee) => CheckTable("ProductS");
        }


        /// <summary>
        /// Gives every row with a blank Code a new six-digit code. The counter starts at the
        /// table's row count and increases for each blank row. Each candidate is checked against
        /// the table until one is unused. For example, with 120 rows the first blank row tries
        /// 000121, and takes 000122 if 000121 is already used.
        /// </summary>
        private void CheckTable(string tableName)
        {
            var list = new List<string>();
            System.Text.StringBuilder debugCode = new System.Text.StringBuilder();

            int row = 0;
            object rowCount = SQLdata.ExecuteScalar("select count(*) from " + tableName);
            // If the count cannot be parsed, row stays 0 and numbering starts at 000001.
            int.TryParse(rowCount.ToString(), out row);
            foreach (DataRow dr in SQLdata.GetDataRows("select Id,Code,Name from " + tableName))
            {
                // A database NULL fails the string cast and gives null, so NULL and empty Codes
                // are both treated as blank.
                string code = dr["Code"] as string;

                if (!string.IsNullOrEmpty(code)) continue;
                do
                {
                    // The counter never goes back, so two blank rows in one run never get the same
                    // code. This matters because the updates only run after the loop and the table
                    // does not yet contain the earlier codes.
                    row++;
                    code = $"{row:d6}";

                } while (CodeIsExists(tableName, code));

                debugCode.Append($"update {tableName} set Code='{code}' where Id={dr["Id"]}");
                debugCode.Append("\r\n");
                list.Add($"update {tableName} set Code='{code}' where Id={dr["Id"]}");
                listBoxLog.Items.Insert(0, dr["Name"] + " Code 修正为:" + code);


            }

            // Every update runs in one batch after the loop, so the log lines above appear before
            // any change is written.
            SQLdata.ExecuteNonQuery(list.ToArray());
        }

        private bool CodeIsExists(string tableName, string code)
        {
            // The code holds only digits, so LIKE acts as an equality test. The code counts as
            // used when any row comes back.
            return SQLdata.ExecuteScalar($"select Id from {tableName} where Code like '{code}'") != null;
        }

        private void SendMessage()
        {
            // Empty text does nothing. Otherwise the text box is cleared whether or not any
            // station was selected.
            if (string.IsNullOrEmpty(textBoxMessage.Text))
                return;
            List<Host> hosts = dataGridExtStation.SelectedItems.Cast<StationStruct>().Select(
                                        ss => ss.Host).ToList();

            if (hosts.Count == 0)
                MessageWindow.Show("请选择需要发送消息的站点");
            else
            {
                // Sends to the Host of each selected grid row. The success message appears once
                // every send call has returned.
                SendMessageToLan(textBoxMessage.Text, hosts.ToArray());
                MessageWindow.Show("发送成功");
            }
            textBoxMessage.Clear();
        }

        /// <summary>
        ///     设置服务器IP地址
        /// </summary>
        private void ComboBoxIpSelectionChanged()
        {
            // Stops the LAN client and clears the stations found by it, then stores the chosen IP
            // in the in-memory config. StartNet reads that config value, so the order of these
            // steps matters. The value reaches the config file only when the app exits.
            StopNet();
            allStation.Clear();
            DrateNoConfig.AppConfig.ServerIP = Convert.ToString(comboBoxIp.SelectedItem);
            StartNet();
        }


        private void ShowAppConfig()
        {
            // buttonConfig is enabled only after login, so UserS.LoginUser is set when the user
            // config is saved under its Id.
            var wd = new SysConfig.MainWindow();
            wd.Init(null);
            wd.ShowDialog();
            ConfigSerializer.SaveConfig(DrateNoConfig.UserConfig, UserS.LoginUser.Id);
        }

        private void InitUI(bool bl)
        {
            // true is the logged-in state. The login button always takes the opposite state of the
            // other controls.
            groupBox1.IsEnabled = bl;
            groupBox2.IsEnabled = bl;
            tabControl1.IsEnabled = bl;
            buttonLogin.IsEnabled = !bl;
            buttonConfig.IsEnabled = bl;
        }


        private void Login()
        {
            // Any user other than root keeps the admin controls locked, even after a successful
            // 系统管理用户 login.
            if (!LoginUtility.ShowLoginWindowSuccess(UserS.EnumFlag.系统管理用户)) return;
            if (UserS.LoginUser.UserNO != "root") return;

            InitUI(true);
            dateTimePickerStart.Value = DateTime.Now;
            // Without a previous JieZhuan date, the label and button are left as they are and the
            // date picker stays enabled.
            if (DbDefine.JieZhuan == null) //未结转过
                return;
            labelTitle.Content = $"上一个结转日:{DbDefine.JieZhuan.Value}";
            buttonJieZhuan.Content = "结转";
            // Only mode 2 lets the admin choose a date. In the other modes the picker is locked to
            // the current time set above.
            switch (SysConfigParams.JieZhuanMode)
            {
                case 2L:
                    dateTimePickerStart.IsEnabled = true;
                    break;
                default:
                    dateTimePickerStart.IsEnabled = false;
                    break;
            }
        }

        private void JieZhuan()
        {
            // Any connected station blocks the operation, because a station row exists for each
            // online host.
            if (dataGridExtStation.Items.Count > 0)
            {
                MessageWindow.Show("请上传POS端离线数据和关闭所有客户端连接再执行本操作.");
                return;
            }
            if (dateTimePickerStart.Value == null)
            {
                MessageWindow.Show("请选择结转日期");
                return;
            }
            var ok = true;

            if (DbDefine.JieZhuan != null)
                switch (SysConfigParams.JieZhuanMode)
                {
                    case 1:
                        // Mode 1 takes the day JieZhuanRi in the month after the previous JieZhuan
                        // date, capped at that month's length. For example, with JieZhuanRi 31 and
                        // a 30-day next month, day 30 is used. An earlier date in the picker is
                        // refused.
                        var nextMonth = DbDefine.JieZhuan.Value.AddMonths(1);
                        var days = DateTime.DaysInMonth(nextMonth.Year, nextMonth.Month);
                        var jiezhuanDate = new DateTime(nextMonth.Year, nextMonth.Month,
                            SysConfigParams.JieZhuanRi > days ? days : (int)SysConfigParams.JieZhuanRi);
                        if (dateTimePickerStart.Value.Value.Date < jiezhuanDate)
                        {
                            MessageWindow.Show("本期结转日为:" + jiezhuanDate);
                            ok = false;
                        }
                        break;
                    case 2:
                        break;
                    // Any mode other than 1 or 2 blocks JieZhuan, but only once a previous date
                    // exists. The first JieZhuan accepts any date.
                    default:
                        MessageWindow.Show("系统未开启‘结转’功能");
                        ok = false;
                        break;
                }
            if (ok)
            {
                if (MessageWindow.Show("", "确定要继续吗?", MessageBoxButton.YesNo) == MessageBoxResult.No) return;

                var jz = new JieZhuanS();
                // Only the date part is stored, so the time set by Login is dropped.
                jz.OrderDateTime = dateTimePickerStart.Value.Value.Date;
                var result = jz.Insert();
                if (result == DataTableS.EnumDatabaseStatus.操作成功)
                {
                    // The label reads DbDefine.JieZhuan again after the insert. The status text is
                    // shown whether the insert succeeded or failed.
                    labelTitle.Content = $"上一个结转日:{DbDefine.JieZhuan.Value}";
                    buttonJieZhuan.Content = "结转";
                }
                MessageWindow.Show(result.ToString());

            }
        }

        private void CloseMe(CancelEventArgs ee)
        {
            // A plain close, such as the title-bar button, cancels the close and hides the window
            // from the screen and taskbar; ShowNow brings it back.
            if (!closeMe)
            {
                ee.Cancel = true;
                Visibility = Visibility.Hidden;
                ShowInTaskbar = false;
            }
            else
            {
                DrateNoConfig.AppConfig.ServerIP = comboBoxIp.Text;
                // An empty port box keeps the saved port.
                DrateNoConfig.AppConfig.ServerPort = integerUpDownPort.Value ?? DrateNoConfig.AppConfig.ServerPort;
                // StopWeb below reads UseBuilt_InWeb after this line, so it follows the checkbox,
                // not the setting used at startup.
                DrateNoConfig.AppConfig.UseBuilt_InWeb = checkBoxWeb.IsChecked.Value;
                ConfigSerializer.SaveConfig(DrateNoConfig.AppConfig, DbDefine.appConfigFile, true);
                // Plugins are unloaded before the network stops, so their Terminate runs while the
                // LAN client is still online.
                pluginManager.UnloadAllExtension();
                StopNet();
                StopWeb();
            }
        }

        private void Clear()
        {
            // The login button is enabled only while logged out, so it works as the login check.
            if (buttonLogin.IsEnabled)
            {
                MessageWindow.Show("请先登录");
                return;
            }
            tabItemLog.IsSelected = true;
            // The button is disabled while the four tables are processed one after another.
            buttonClear.IsEnabled = false;
            ClearUploadFile("GroupS");
            ClearUploadFile("ProductS");
            ClearUploadFile("WeiBaoS");
            ClearUploadFile("ItDbS");
            buttonClear.IsEnabled = true;
        }

        /// <summary>
        /// Deletes every file in the table's upload directory whose name is not listed in the
        /// UploadFile column of that table. The directory is created first, so GetFiles has a
        /// folder to read.
        /// </summary>
        private void ClearUploadFile(string dirName)
        {
            listBoxLog.Items.Insert(0, $"开始清理 Data\\{dirName} 目录");
            List<string> list = new List<string>();
            string dir = ELLADOR.Data.Utility.GetFilePathStart(DbDefine.dataDir, dirName);
            Directory.CreateDirectory(dir);
            // NOT LIKE '' excludes empty values, and SQL comparison also excludes NULLs.
            foreach (DataRow dr in SQLdata.GetDataRows($"select UploadFile from {dirName} where UploadFile not like ''")
                )
                list.Add(dr[0] as string);
            foreach (
                var item in
                    Directory.GetFiles(dir))
            {
                // List.Contains compares names case-sensitively, so a file whose name differs from
                // the stored value only in letter case is deleted.
                if (!list.Contains(Path.GetFileName(item)))
                {
                    try
                    {
                        File.Delete(item);
                    }
                    catch
                    {
                        // A file that cannot be deleted is logged, and the loop goes on with the
                        // remaining files.
                        listBoxLog.Items.Insert(0, item + " 无法删除");
                    }
                }
            }
        }

        /// <summary>
        /// Not subscribed in InitEvent. It takes the PluginInfo from the clicked element's
        /// DataContext and does nothing when that is not a PluginInfo.
        /// </summary>
        private void ExtensionConfig(object sender, RoutedEventArgs e)
        {
            PluginInfo plugin = ((FrameworkElement)sender).DataContext as PluginInfo;
            plugin?.Interface.ShowConfigWindow();
        }

        private void ZuoFeiCouponsS()
        {
            if (MessageWindow.Show("操作不可逆", $"确定要作废 {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")} 前的所有优惠券吗?", MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;
            CouponsS cs = new CouponsS();
            // The cutoff is read again here, after the dialog closes, so it is later than the time
            // shown in the confirmation text.
            cs.ZuoFei(DateTime.Now);
            listBoxLog.Items.Insert(0, "优惠券作废成功.");
        }
        #region 网络部分

        private void StartNet()
        {
            // When TryParse fails it sets ip to null. The address check below then fails, and ip
            // becomes Any.
            IPAddress ip = IPAddress.Any;
            IPAddress.TryParse(DrateNoConfig.AppConfig.ServerIP, out ip);
            // An IP that does not belong to this machine falls back to listening on every
            // interface.
            if (!Dns.GetHostAddresses(Dns.GetHostName()).Contains(ip))
                ip = IPAddress.Any;
            try
            {
                // Any exception from the constructor is reported as a hosts file problem, and
                // lanClient stays null.
                lanClient = new IPMClient(DrateNoConfig.AppConfig.ServerPort, "DrateNo Server", "", ip);
            }
            catch
            {
                MessageWindow.Show("host 文件异常，请清空文件再重试.");
                lanClient = null;
            }
            if (lanClient != null && lanClient.IsInitialized)
            {
                imageHost.Source = new System.Windows.Media.Imaging.BitmapImage(
                    new Uri("Pack://application:,,,/DHserver;component/Images/right_24.png"));

                // The handlers are attached before Online(), so hosts that answer the first
                // announcement are already caught.
                lanClient.OnlineHost.HostOnline += (ss, ee) => OnlineHost(ee);
                lanClient.OnlineHost.HostOffline += (ss, ee) => OfflineHost(ee);
                lanClient.Commander.MessageProcessed += Commander_MessageProcessed;

                lanClient.FileTaskManager.TaskItemProgressChanged += FileTaskManager_TaskItemProgressChanged;
                lanClient.FileTaskManager.TaskItemStateChanged += FileTaskManager_TaskItemStateChanged;
                lanClient.Online();
            }
            else
                imageHost.Source = new System.Windows.Media.Imaging.BitmapImage(
                    new Uri("Pack://application:,,,/DHserver;component/Images/error_24.png"));
        }

        private void Commander_MessageProcessed(object sender, MessageEventArgs e)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            switch (e.Message.Command)
            {
                case Consts.Commands.SENDMSG:
                    // SENDMSG is handled only when no earlier handler took it and the message
                    // carries files. NormalMsg is a path relative to dataDir.
                    if (e.IsHandled || !e.Message.IsFileAttached) return;
                    if (!IsInsideDataDir(DbDefine.dataDir + e.Message.NormalMsg)) return;
                    FileTaskInfo info = FileTaskItemHelper.DecompileTaskInfo(e.Host, e.Message);
                    if (info != null)
                    {
                        // Every non-folder item in the task is written to the same target path,
                        // the one built from NormalMsg.
                        info.TaskList.ForEach(s => { if (!s.IsFolder) s.FullPath = DbDefine.dataDir + (e.Message.NormalMsg); });

                        // Setting IsHandled after queuing the receive task marks the message as
                        // already dealt with.
                        lanClient.FileTaskManager.AddReceiveTask(info);
                        e.IsHandled = true;
                    }
                    break;
                case Consts.Commands.DELMSG:
                    // Paths containing a drive separator are refused.
                    if (e.Message.NormalMsg.Contains(":\\")) return; //不容许绝对路径

                    // Keeps the text after the first '/' found from index 7 on. If no '/' is
                    // there, IndexOf returns -1, slashIndex + 1 is 0, and the whole message is
                    // used. Forward slashes are then turned into backslashes before the dataDir
                    // check.
                    int slashIndex = e.Message.NormalMsg.IndexOf("/", 7);
                    sb.Append(DbDefine.dataDir + e.Message.NormalMsg.Substring(slashIndex + 1));
                    string delPath = sb.Replace('/', '\\').ToString();
                    if (!IsInsideDataDir(delPath)) return;
                    NetUtility.RemoveFileOnLocal(delPath);
                    break;
                case Consts.Commands.GETDIRFILES: //获得目录下文件列表     
                    string dir = DbDefine.dataDir + e.Message.NormalMsg;
                    if (!IsInsideDataDir(dir) || !Directory.Exists(dir))
                        listBoxLog.Items.Insert(0, dir + " :目录不存在");
                    else
                    {
                        string[] files = Directory.GetFiles(dir);
                        foreach (var file in files)
                        {
                            sb.Append(Path.GetFileName(file) + ";");
                        }
                    }
                    // A reply is always sent. It is empty when the directory is missing or outside
                    // dataDir, and otherwise it looks like "a.txt;b.jpg;" with a trailing ';'.
                    lanClient.Commander.SendCommand(e.Host, Consts.Commands.GETDIRFILES, 0, sb.ToString(),
                        string.Empty);
                    break;
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form, treating an empty value as the current directory,
        /// and returns false if either cannot be resolved. A path passes if it equals the root or
        /// starts with the root plus a separator, ignoring case. With root C:\Data, C:\Data\x
        /// passes, C:\DataX\y fails, and C:\Data\..\z resolves to C:\z and fails.
        /// </summary>
        private static bool IsInsideDataDir(string path)
        {
            string sep = Path.DirectorySeparatorChar.ToString();
            string root;
            string full;
            try
            {
                root = Path.GetFullPath(string.IsNullOrEmpty(DbDefine.dataDir) ? "." : DbDefine.dataDir);
                full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            }
            catch
            {
                return false;
            }
            string rootNoSep = root.TrimEnd(Path.DirectorySeparatorChar);
            if (string.Equals(full.TrimEnd(Path.DirectorySeparatorChar), rootNoSep, StringComparison.OrdinalIgnoreCase))
                return true;
            return full.StartsWith(rootNoSep + sep, StringComparison.OrdinalIgnoreCase);
        }

        private void FileTaskManager_ReceiveTaskFinished(object sender, FileTaskEventArgs e)
        {
        }

        private void FileTaskManager_TaskItemProgressChanged(object sender, FileTaskEventArgs e)
        {
        }

        private void FileTaskManager_TaskItemStateChanged(object sender, FileTaskEventArgs e)
        {
        }

        private void OnlineHost(FSLib.IPMessager.Entity.OnlineHost.HostEventArgs e)
        {
            // Skips this server's own announcement, so the grid lists only remote stations.
            if (e.Host == lanClient.Host) return;
            StationStruct station = new StationStruct();
            station.Host = e.Host;
            station.LastLoginDateTime = DateTime.Now;
            station.OperatorerName = e.Host.HostSub.UserName;
            station.StationName = e.Host.HostSub.HostName;
            // The host's NickName is shown as the station type.
            station.StationType = e.Host.NickName;
            station.StationIP = e.Host.HostSub.Ipv4Address.ToString();
            allStation.Add(station);
        }

        private void OfflineHost(FSLib.IPMessager.Entity.OnlineHost.HostEventArgs e)
        {
            // Removes only the first row whose Host matches the departing host.
            StationStruct station = allStation.FirstOrDefault(f => f.Host == e.Host);
            if (station != null)
                allStation.Remove(station);
        }

        private void StopNet()
        {
            // Returns early when no client exists, so it can be called repeatedly or after a
            // failed start.
            if (lanClient == null)
                return;
            lanClient.OffLine();
            lanClient.Dispose();
            lanClient = null;
        }

        public void SendMessageToLan(string text, params Host[] hosts)
        {
            // Sends one plain text message to each host in turn. lanClient must be non-null here.
            foreach (Host host in hosts)
                lanClient.Commander.SendTextMessage(host, text, false, false, false, false);
        }

        #endregion 网络部分

        #region WEB服务器

        private void StartWeb()
        {
            // The port comes from the DataConfig whose Flag matches DataFlag, and defaults to 80
            // when there is none.
            if (!DrateNoConfig.AppConfig.UseBuilt_InWeb) return;
            DataConfig dc =
                DrateNoConfig.AppConfig.DataConfigItems.FirstOrDefault(
                    f => f.Flag == DrateNoConfig.AppConfig.DataFlag);
            int port = 80;
            if (dc != null)
                port = dc.HttpPort;
            string webServer = DbDefine.baseDir + "WebDev.WebServer40.exe";
            string path = DbDefine.baseDir + "Data";

            // Both the web server executable and the Data folder under baseDir must exist;
            // otherwise the web icon shows the error image.
            if (!File.Exists(webServer))
            {
                MessageWindow.Show("Web服务器丢失 " + webServer + " 不存在");
                imageWeb.Source = new System.Windows.Media.Imaging.BitmapImage(
                    new Uri("Pack://application:,,,/DHserver;component/Images/error_24.png"));
            }
            else if (!Directory.Exists(path))
            {
                MessageWindow.Show("Web服务器丢失 " + path + " 不存在");
                imageWeb.Source = new System.Windows.Media.Imaging.BitmapImage(
                    new Uri("Pack://application:,,,/DHserver;component/Images/error_24.png"));
            }
            else
            {
                // A modal message box shows the full command line, and the process starts only
                // after it is dismissed.
                MessageBox.Show(webServer + " /path:\"" + path + "\"  /port:" + port);
                System.Diagnostics.Process.Start(webServer, " /path:\"" + path + "\"  /port:" + port);
                imageWeb.Source =
                    new System.Windows.Media.Imaging.BitmapImage(
                        new Uri("Pack://application:,,,/DHserver;component/Images/right_24.png"));
            }
        }

        private void StopWeb()
        {
            if (!DrateNoConfig.AppConfig.UseBuilt_InWeb) return;
            // Kills every process with this name, including any not started by this window.
            var processes = System.Diagnostics.Process.GetProcessesByName("WebDev.WebServer40");
            foreach (var process in processes)
                process.Kill();
        }

        #endregion WEB服务器

        private void ShowNow()
        {
            Visibility = Visibility.Visible;
            ShowInTaskbar = true;
            Activate();
        }

        private void CloseNow()
        {
            // The flag must be set before Close() so that CloseMe does a real shutdown instead of
            // hiding the window.
            closeMe = true;
            Close();
        }

    }
}
