/*
 * Hosts the main workspace window of a plugin-driven business application: after a login it builds
 * a top module menu, a left tree of MenuItemBinding nodes and a central page panel, and wires
 * toolbar buttons, timers, network and data-change events. Choosing a module calls TopMenuClick,
 * which fills the tree. Choosing a tree node sets the shared selectedMenu and calls
 * TreeViewNodeClick, which configures the panel and calls BeginBindData to query records for the
 * node's DataTableText. Most actions open a plugin DLL named by the node through
 * PluginManager.LoadPlugin. Paging state lives in SysConfigParams._Temp_uint: zero means a fresh
 * first page, and non-zero means the next page is appended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.Net;
using DrateNo.Utility.Login;
using DrateNo.Utility.Print;
using DrateNo.Utility.Search;
using DrateNo.Utility.IO;
using FSLib.IPMessager.Entity;
using System.Collections.ObjectModel;
using DrateNo.Plugins;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using ELLADOR.Data.Interface;
namespace DrateNo
{
    /// <summary>
    /// WorkArea.xaml 的交互逻辑
    /// </summary>
    public partial class WorkArea : Window
    {
        /// <summary>
        /// Floating message window owned by the workspace. InitMessageForm sizes and shows it once
        /// the window has loaded, and MessageFormClose copies its size back into the user
        /// configuration.
        /// </summary>
        MessageForm messageForm = new MessageForm();

        /// <summary>
        /// Vertical offset of the grid's scroll viewer seen on the previous LineDown command.
        /// uCPagePanel1_ScrollMove compares against it to tell that the view could not scroll any
        /// further.
        /// </summary>
        private double scrollVerticalOffset = 0;

        /// <summary>
        /// Cached system configuration, filled by InitSysVar. AddWuLiu and GetMessageS read it, so
        /// InitSysVar has to run before any module menu or message list is built.
        /// </summary>
        ELLADOR.Data.Table.SysConfig sysConfig = null;

        /// <summary>
        /// Tree node currently chosen in the left menu. The toolbar, page panel and paging handlers
        /// all read its DllFile, TableText, Tag and UserParams, and it stays null until the first
        /// node is selected.
        /// </summary>
        public MenuItemBinding selectedMenu = null;

        /// <summary>
        /// Loads plugin DLLs on demand. InitPlugin gives it a host only after Init has returned,
        /// because that call is queued on the dispatcher.
        /// </summary>
        DrateNo.Plugins.PluginManager pluginManager = new DrateNo.Plugins.PluginManager();


        /// <summary>
        /// 获取插件管理器
        /// </summary>
        public DrateNo.Plugins.PluginManager PluginManager
        {
            // Returns the same manager that every LoadPlugin call in this window uses.
            get { return pluginManager; }
        }
        /// <summary>
        /// 获取顶部菜单
        /// </summary>
        public System.Windows.Controls.Menu ITopMenu
        {
            get { return TopMenu; }
        }
        /// <summary>
        /// 获取底部菜单
        /// </summary>
        public System.Windows.Controls.Menu IBottomMenu
        {
            get { return bottomMenu; }
        }

        /// <summary>
        /// Only builds the XAML controls. Nothing is logged in, loaded or wired until Init is
        /// called.
        /// </summary>
        public WorkArea()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 启动工作区
        /// </summary>
        public void Init()
        {
            // Login comes first because almost every later step reads UserS.LoginUser. A failed or
            // cancelled login ends the process with exit code 0 before any window state is built.
            if (!LoginUtility.ShowLoginWindowSuccess(ELLADOR.Data.Table.UserS.EnumFlag.None))    // 登入失败
            {
                System.Environment.Exit(0);     // 退出
                return;
            }
            // InitSysVar caches sysConfig and hooks the window events that position the message
            // form, so it precedes the menu and tree builders that depend on sysConfig.
            InitSysVar();
            // Without a JieZhuan value the top module menu is left empty and only a notice is
            // shown. The rest of the workspace is still wired, so messages and tools remain
            // usable.
            if (!ELLADOR.Data.DbDefine.JieZhuan.HasValue)
                MessageWindow.Show("系统未开账");
            else
                InitMenu();
            InitToolBar();            // 初始化顶部工具栏
            InitTreeView();       // 初始化左侧 树状菜单
            InitPagePanel();     // 初始化主工作界面
            InitAlertMessage();
            InitCpuEvent();
            InitCheckDateIsChangedEvent();
            InitRefreshDataEvent();

            // Runs before InitNet and LoadMessage so the schedule grid's Flag column already
            // reflects the image-or-text preference when data is first bound.
            LoadUserUIparams();
            InitNet();
            // Queued on the dispatcher rather than called directly, so plugin loading happens
            // after Init returns and the window's own setup has finished.
            this.Dispatcher.BeginInvoke((Action)InitPlugin);
            // Opens the workspace on the message module with its first entry selected.
            LoadMessage();
        }

        /// <summary>
        /// Selects the message module and its first child node and loads that node's data. LoginOff
        /// also calls it after a re-login.
        /// </summary>
        private void LoadMessage()
        {
            TopMenuClick(ELLADOR.Data.Table.SysConfig.EnumModel.Message);  // 客服中心
            // TopMenuClick(Message) binds a list holding only the AddMessageS root, so Items[0] is
            // that root. SubItems[0] is its first child the user is allowed to see, because
            // AddMenuItem adds nothing for EnumAuthority.None.
            MenuItemBinding mib = this.treeViewLeftMenu.Items[0] as MenuItemBinding;
            selectedMenu = mib.SubItems[0];
            // Called directly because assigning selectedMenu does not select the tree item, so the
            // MouseUp handler set up in InitTreeView would not fire.
            TreeViewNodeClick();
        }

        private void InitNet()
        {
            NetUtility.StartNet();       // 启动IPMessage通道
            // Host online and offline events each append a line to the message form and refresh
            // the network icon. Received text messages are appended as sender name and text.
            NetUtility.LanClient.OnlineHost.HostOnline += (ss, ee) => OnlineHost(ee);
            NetUtility.LanClient.OnlineHost.HostOffline += (ss, ee) => OfflineHost(ee);
            NetUtility.LanClient.Commander.TextMessageReceived += (ss, ee) => TextMessageReceived(ee);
        }


        /// <summary>
        /// 初始化 工具栏
        /// </summary>
        private void InitToolBarTopUI()
        {
            {
                // Template parts exist only after the template is applied, which is why
                // InitToolBar calls this from the toolbar's Loaded event. FindName returns null
                // when the template lacks a part, and in that case the change is skipped.
                FrameworkElement element = this.toolBarTop.Template.FindName("OverflowGrid", this.toolBarTop) as FrameworkElement;
                if (element != null)
                {
                    // Collapsing the overflow grid hides the overflow toggle, so all buttons stay
                    // in the main panel.
                    element.Visibility = Visibility.Collapsed;
                }
            }
            {
                FrameworkElement element = this.toolBarTop.Template.FindName("MainPanelBorder", this.toolBarTop) as FrameworkElement;
                if (element != null)
                {
                    // Clearing the margin lets the main panel fill the toolbar from edge to edge.
                    element.Margin = new Thickness();
                }
            }
        }
        private void InitSysVar()
        {
            sysConfig = ELLADOR.Data.Table.SysConfig.SysConfigParams;
            ELLADOR.Data.Table.StoreS.GetDefault();

            this.Title = ELLADOR.Data.DbDefine.SystemName;

            // Closing the window runs ThisClose, which stops networking and plugins and saves both
            // configurations.
            this.Closed += (s, ee) => ThisClose();

            // Size, load and move events all reposition the message form, so it stays attached to
            // the workspace's right edge. The Loaded hook also sets the form up the first time.
            this.SizeChanged += (ss, ee) => MessageFormLocation();
            this.Loaded += (ss, ee) => InitMessageForm();
            this.LocationChanged += (ss, ee) => MessageFormLocation();
        }


        private void InitPlugin()
        {
            //创建插件主机
            DefaultPluginHost host = new DefaultPluginHost();
            //初始化系统主机
            host.Initialize(this);   // 将工作区实例 主机插件ps：this
            // The host is given this window first, and the manager is initialized with that host
            // before LoadAllExtension runs, since extensions are loaded through the manager.
            pluginManager.Initialize(host);   // 初始化插件管理器
            //载入扩展功能，可多个
            this.pluginManager.LoadAllExtension();                      // 载入外路扩展插件
        }
        /// <summary>
        /// 工作区 底部提示告警
        /// </summary>
        private void InitAlertMessage()
        {
            new System.Windows.Forms.Timer()
            {
                // The interval is in milliseconds, so AlertTime is read as minutes: an AlertTime
                // of 5 gives 5 × 60000 = 300000 ms.
                Interval = DrateNoConfig.UserConfig.AlertTime * 60000
            }.Start();
        }

        /// <summary>
        /// 加载顶部模块菜单
        /// </summary>
        private void InitMenu()
        {
            // Adds one top menu item per model that is both marked for the menu and in use. Models
            // failing either flag are skipped.
            foreach (ELLADOR.Data.Table.SysConfig.Model model in ELLADOR.Data.Table.SysConfig.SysConfigParams.AllModel())
            {
                if (!model.MenuShow || !model.Used)
                    continue;
                MenuItem mi = new MenuItem();
                mi.Header = model.ModelText;
                mi.Tag = model.ModelText;
                mi.Click += (ss, ee) => TopMenuClick((ELLADOR.Data.Table.SysConfig.EnumModel)mi.Tag);
                TopMenu.Items.Add(mi);
            }
        }

        private void InitTreeView()
        {
            // The selection is acted on at MouseUp, and only when the selected object is a
            // MenuItemBinding different from selectedMenu. Clicking the current node again
            // therefore does not reload its data.
            this.treeViewLeftMenu.MouseUp += (ss, ee) =>
                {
                    if (this.treeViewLeftMenu.SelectedItems.Count == 0)
                        return;
                    MenuItemBinding item = this.treeViewLeftMenu.SelectedItems[0] as MenuItemBinding;
                    if (item == null)
                        return;
                    if (item == selectedMenu)
                        return;
                    selectedMenu = item;
                    TreeViewNodeClick();
                };
        }

        private void InitPagePanel()
        {
            // Panel events route back here: view mode changes are stored in the node's UserParams,
            // a double-click opens or toggles the selected record, and hyperlink clicks open URLs.
            this.uCPagePanel1.ModeChanged += (ss, ee) => PagePanelModeChanged(ee);
            this.uCPagePanel1.ItemDoubleClick += (ss) => PagePanelItemDoubleClick();
            this.uCPagePanel1.HyperlinkClick += (ee) => PagePanelItemClick(ee);

            // Scroll commands from the panel drive the append-on-scroll paging in
            // uCPagePanel1_ScrollMove.
            this.uCPagePanel1.ScrollMove += new DrateNo.Utility.UC.UCPagePanel.dScrollMove(uCPagePanel1_ScrollMove);
        }

        void uCPagePanel1_ScrollMove(object sender, ExecutedRoutedEventArgs e)
        {
            // A GroupDataCount of zero means paging is off, so scrolling never requests more rows.
            if (ELLADOR.Data.Table.SysConfig.SysConfigParams.GroupDataCount == 0)
                return;
            RoutedCommand rc = (RoutedCommand)e.Command;
            // Only the LineDown command is examined. Other scroll commands leave the stored offset
            // untouched.
            if (rc.Name == "LineDown")
            {
                ScrollViewerAutomationPeer peer;
                // The source is treated as a ListView, or otherwise as a DataGrid. In either case
                // the automation peer's Scroll pattern yields the peer of the inner ScrollViewer,
                // whose Owner is the viewer itself.
                if (e.Source is ListView)
                {
                    var listpeer = new ListViewAutomationPeer(e.Source as ListView);
                    peer = listpeer.GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer;
                }
                else
                {
                    var gridpeer = new DataGridAutomationPeer(e.Source as DataGrid);
                    peer = gridpeer.GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer;
                }

                ScrollViewer control;
                control = (ScrollViewer)peer.Owner;
                // If a LineDown leaves the offset where the previous one left it, the view is
                // already at the bottom and the next page is requested. Otherwise the new offset
                // is recorded for the next comparison.
                if (control.VerticalOffset == scrollVerticalOffset)
                {
                    // An offset below 1 means the list has not scrolled at all, for example
                    // because it fits in view. In that case no page is fetched.
                    if (control.VerticalOffset < 1)
                        return;
                    // Advancing the shared counter by one page size makes BeginBindData append
                    // instead of replace. With GroupDataCount 50 the counter goes 0, 50, 100 on
                    // successive bottoms, and any non-zero value means add rows.
                    ELLADOR.Data.Table.SysConfig.SysConfigParams._Temp_uint += ELLADOR.Data.Table.SysConfig.SysConfigParams.GroupDataCount;
                    BeginBindData(true);
                }
                else
                    scrollVerticalOffset = control.VerticalOffset;
            }
        }
        private void InitToolBar()
        {
            // 修复工具栏溢出
            this.toolBarTop.Loaded += (ss, ee) => InitToolBarTopUI();
            //按钮 的 事件
            this.buttonNew.Click += (ss, ee) => NewObj();                  // 新建      
            // Button handlers read selectedMenu when they are clicked, not when they are attached,
            // so they act on whichever tree node is current at that moment.
            this.buttonSearch.Click += (ss, ee) => SearchObjByWindow();         // 搜索
            // Every keystroke filters again. Clearing the box reloads from the database instead of
            // filtering.
            this.textBoxSearch.TextChanged += (ss, ee) => SearchObjByText();    // 快捷搜索

            this.buttonHelp.Click += (ss, ee) => OpenHelp();
            this.button_import.Click += (ss, ee) => EventImport();      // 导入
            this.button_Export.Click += (ss, ee) => EventExport();      // 导出
            this.button_zuofei.Click += (ss, ee) => EventZuoFei();      // 注销
            this.button_print.Click += (ss, ee) => Print();        // 打印
            this.button_printList.Click += (ss, ee) => PrintList();   // 打印列表
            // Refresh reloads from the first page and discards any appended pages.
            this.button_refresh.Click += (ss, ee) => BeginBindData();    // 刷新

            this.button_edit.Click += (ss, ee) => EditObj();    // 编辑

            // The expander header shows the logged-in user's group name.
            this.expanderConfig.Header = ELLADOR.Data.Table.UserS.LoginUser._GroupSName;
            this.expanderConfig.Expanded += (ss, ee) => ExpanderConfigOpen();
            // The expander collapses as soon as the mouse leaves it, so it works as a hover panel.
            this.expanderConfig.MouseLeave += (ss, ee) => ExpanderConfigClose();
            this.buttonAppConfig.Click += (ss, ee) => OpenSysconfig();
            this.buttonLogoff.Click += (ss, ee) => LoginOff();             // 退出
            this.buttonPrintConfig.Click += (ss, ee) => PrintConfig();     //打印机
            this.buttonCalc.Click += (ss, ee) => OpenCalc();
        }



        void LoadUserUIparams()
        {
            // Finds the user's grid layout for 待办事项. If the user has none, nothing changes.
            var scheduleParams = DrateNoConfig.UserConfig.DataGridBinding.Find(f => f.TableText == DataTableText.待办事项);
            if (scheduleParams != null)
            {
                // Contains matches both "Flag" and "_Flag", so the column is found whichever
                // binding an earlier run saved, and the preference can be switched either way.
                var flagColumn = scheduleParams.Items.Find(f => f.BindingName.Contains("Flag"));
                if (flagColumn != null)
                {
                    // With images on, the column binds to _Flag and is typed "Image";
                    // BeginBindData fills _Flag with one of four configured images per ScheduleS
                    // flag. With images off, the column binds to the raw Flag with the default
                    // column type.
                    flagColumn.BindingName = DrateNoConfig.UserConfig.ScheduleSUseImageForFlag ? "_Flag" : "Flag";
                    flagColumn.ColumnType = DrateNoConfig.UserConfig.ScheduleSUseImageForFlag ? "Image" : "";
                }
            }
        }
        DispatcherTimer timer;
        private void InitRefreshDataEvent()
        {
            // Auto-refresh is set up only for intervals above 60 seconds. A value of 60 or less
            // leaves it off entirely.
            if (DrateNoConfig.AppConfig.ReloadDataTime <= 60)
                return;
            timer = new DispatcherTimer();
            // ReloadDataTime is in seconds, so 300 gives a five-minute TimeSpan. Each tick reloads
            // the current node from its first page.
            timer.Interval = new TimeSpan(0, 0, DrateNoConfig.AppConfig.ReloadDataTime);
            timer.Tick += (ss, ee) => BeginBindData();
            timer.Start();
        }
        private void InitCpuEvent()
        {
            // CPU raises these static events when records change. Insert and reload may change the
            // tree itself, while ShenHe only needs the grid reloaded.
            CPU.InsertTableObject += new CPU.TableObject(CPU_InsertTableObject);
            CPU.ShenHeTableObject += new CPU.TableObject(CPU_ShenHeTableObject);
            CPU.ReloadTableList += new CPU.TableObject(CPU_ReloadTableList);
        }

        private void InitCheckDateIsChangedEvent()
        {
            // When the system clock changes and today's date no longer matches the last login
            // date, the user is logged off and must log in again.
            Microsoft.Win32.SystemEvents.TimeChanged += (object ss, EventArgs ee) =>
            {
                if (DateTime.Now.Date != ELLADOR.Data.Table.SysConfig.SysConfigParams.LastLoginDate.Date)
                    LoginOff();
            };
        }
        void CPU_ShenHeTableObject(IDataTable table)
        {
            BeginBindData();
        }

        void CPU_InsertTableObject(IDataTable table)
        {
            // Nodes with MustRefreshSubItem build their children from data, as the house tree
            // does. After an insert, the Home module tree is therefore rebuilt before the grid is
            // reloaded.
            if (selectedMenu.MustRefreshSubItem)
                TopMenuClick(ELLADOR.Data.Table.SysConfig.EnumModel.Home);
            BeginBindData();
        }
        void CPU_ReloadTableList(IDataTable table)
        {
            // Same rebuild-then-reload sequence as CPU_InsertTableObject.
            if (selectedMenu.MustRefreshSubItem)
                TopMenuClick(ELLADOR.Data.Table.SysConfig.EnumModel.Home);
            BeginBindData();
        }

        /// <summary>
        /// 物流
        /// </summary>
        private void WuLiu(StoreOrderS order)
        {
            // The WuLiuS plugin opens only when logistics is enabled and the user has more than
            // read-only authority on 仓库物流跟踪. The order number is passed as its last argument.
            if (ELLADOR.Data.Table.SysConfig.SysConfigParams.UseWuLiuS && ELLADOR.Data.Table.UserS.LoginUser.GetAuthority(DataTableText.仓库物流跟踪) > ELLADOR.Data.Table.UserS.EnumAuthority.ReadOnly)
                pluginManager.LoadPlugin(ELLADOR.Data.DbDefine.baseDir + "WuLiuS.dll", null, DataTableText.仓库物流跟踪, null, order.OrderNO);
        }

        #region 关闭及消息窗口
        private void ThisClose()
        {
            // Networking is closed first so no more LAN events reach the message form while it
            // closes.
            NetUtility.CloseNet();
            // Order matters: MessageFormClose copies the message form's size into UserConfig, so
            // it has to run before the user configuration is saved below.
            MessageFormClose();
            pluginManager.UnloadAllExtension();
            // User settings are saved under the logged-in user's id. Application settings,
            // including any print configuration added by PrintConfig, go to the app config file.
            ConfigSerializer.SaveConfig(DrateNoConfig.UserConfig, ELLADOR.Data.Table.UserS.LoginUser.Id);
            ConfigSerializer.SaveConfig(DrateNoConfig.AppConfig, ELLADOR.Data.DbDefine.appConfigFile, true);
        }

        private void InitMessageForm()
        {
            // Owning the form keeps it above the workspace and tied to it. The size saved in the
            // last session is restored before the form is placed.
            messageForm.Owner = this;
            messageForm.Width = DrateNoConfig.UserConfig.MessageFormWidth;
            messageForm.Height = DrateNoConfig.UserConfig.MessageFormHeight;
            // ShowMessageForm respects ShowMessageWindow, so the form may stay hidden while it is
            // still positioned and still receiving messages.
            ShowMessageForm();
            MessageFormLocation();
        }

        private void MessageFormClose()
        {
            if (messageForm == null)
                return;
            // Saving the size here is what lets InitMessageForm restore it in the next session.
            DrateNoConfig.UserConfig.MessageFormWidth = messageForm.Width;
            DrateNoConfig.UserConfig.MessageFormHeight = messageForm.Height;
            messageForm.Close();
        }

        private void MessageFormLocation()
        {
            if (messageForm == null)
                return;
            // When the workspace is maximized, the form is placed against the primary screen. For
            // example, a 1920-wide, 1040-high area and a 300×400 form give Left = 1620 and Top =
            // (1040 − 400) / 2 = 320.
            if (this.WindowState == WindowState.Maximized)
            {
                messageForm.Left = SystemParameters.FullPrimaryScreenWidth - messageForm.Width;
                messageForm.Top = (SystemParameters.FullPrimaryScreenHeight - messageForm.Height) / 2;
            }
            else
            {
                // Otherwise the form's right edge lines up with the window's right edge, and the
                // form is centred vertically on the window. A window at Left 100, Top 50, sized
                // 1200×1000, with a 300×400 form, gives Left 1000 and Top 350.
                messageForm.Left = this.Width - messageForm.Width + this.Left;
                messageForm.Top = (this.Height - messageForm.Height) / 2 + this.Top;
            }
        }

        private void HideMessageForm()
        {
            messageForm.Hide();
        }

        private void ShowMessageForm()
        {
            if (DrateNoConfig.UserConfig.ShowMessageWindow)
                messageForm.Show();
        }

        private void TextMessageReceived(MessageEventArgs e)
        {
            // Each received LAN text message becomes one line showing the sender name and the
            // text.
            messageForm.AddMessage(e.Message.UserName + "：" + e.Message.NormalMsg);
        }

        private void OnlineHost(FSLib.IPMessager.Entity.OnlineHost.HostEventArgs e)
        {
            messageForm.AddMessage(e.Host.NickName + " 上线");
            // Every online or offline event rechecks NetUtility.ServerHost, so the icon tracks
            // whether a server host is currently known.
            CheckDHserver();
        }

        private void OfflineHost(FSLib.IPMessager.Entity.OnlineHost.HostEventArgs e)
        {
            messageForm.AddMessage(e.Host.NickName + " 下线");
            CheckDHserver();
        }

        private void CheckDHserver()
        {
            // Both images are loaded from this assembly's resources through pack URIs. A non-null
            // ServerHost shows the connected icon.
            if (NetUtility.ServerHost != null)
                netState.ImageSource = new BitmapImage(new Uri("Pack://application:,,,/DrateNo;component/Images/yesnet_64.png"));
            else
                netState.ImageSource = new BitmapImage(new Uri("Pack://application:,,,/DrateNo;component/Images/nonet_64.png"));
        }
        #endregion

        /// <summary>
        /// 加载左侧菜单
        /// </summary>
        /// <param name="mode"></param>
        internal void TopMenuClick(SysConfig.EnumModel mode)
        {
            // Each call builds fresh MenuItemBinding objects, so the tree reflects current
            // authority and configuration. selectedMenu keeps pointing at the previous node until
            // the user picks a new one.
            List<MenuItemBinding> items = new List<MenuItemBinding>();
            UserS user = UserS.LoginUser;
            // Each module lists its root nodes in display order. Shared roots such as
            // AddCustomerSMenu appear under several modules, and a mode without a case leaves the
            // tree empty.
            switch (mode)
            {
                case SysConfig.EnumModel.Home:
                    items.Add(AddHouse());
                    items.Add(AddHouseMoney());
                    items.Add(AddCustomerSMenu());
                    items.Add(AddHouseStatue());
                    break;
                case SysConfig.EnumModel.ITdb:   // 信息资料
                    items.Add(AddITdbGroup());
                    items.Add(AddITdbOther());
                    break;
                case SysConfig.EnumModel.Project:
                    items.Add(AddProjectSMenu());
                    items.Add(AddCustomerSMenu());
                    items.Add(AddSchedule());
                    break;
                case SysConfig.EnumModel.Message:       //客服中心
                    items.Add(AddMessageS());
                    break;
                case SysConfig.EnumModel.Purchase:
                    items.Add(AddPurchaseMenu());
                    items.Add(AddSupplierSMenu());
                    items.Add(AddProductSMenu(DataTableText.可采购商品));
                    items.Add(AddWuLiu(DataTableText.采购物流跟踪));
                    break;
                case SysConfig.EnumModel.Store:
                    items.Add(AddStoreSMenu1());
                    items.Add(AddStoreSMenu2());
                    items.Add(AddStore());
                    items.Add(AddProductSMenu(DataTableText.仓库商品));
                    items.Add(AddWuLiu(DataTableText.仓库物流跟踪));
                    break;
                case SysConfig.EnumModel.Sales:
                    items.Add(AddSalesMenu());
                    items.Add(AddCustomerSMenu());
                    items.Add(AddProductSMenu(DataTableText.可销售商品));
                    items.Add(AddVipMenu());
                    items.Add(AddWuLiu(DataTableText.批发物流跟踪));
                    break;
                case SysConfig.EnumModel.POS:
                    items.Add(AddPosMenu());
                    items.Add(AddLianSuoMenu());
                    items.Add(AddCustomerSMenu());
                    items.Add(AddProductSMenu(DataTableText.可销售商品));
                    items.Add(AddVipMenu());
                    items.Add(AddCouponsMenu());
                    break;
                case SysConfig.EnumModel.AfterSaleService:
                    items.Add(AddAfterSaleServiceS());
                    items.Add(AddIT());
                    items.Add(AddRepairS());
                    items.Add(AddServiceSandRepairS());
                    items.Add(AddSupplierSMenu());
                    items.Add(AddCustomerSMenu());
                    break;
                case SysConfig.EnumModel.Money:
                    items.Add(AddMoney1());
                    items.Add(AddMoney3());
                    items.Add(AddInvoice());
                    break;
                case SysConfig.EnumModel.Report:
                    // The report module is an external program. It is started with the user number
                    // and password as two quoted arguments, and the method returns without
                    // touching the current tree.
                    System.Diagnostics.Process.Start(ELLADOR.Data.DbDefine.baseDir + "ReportS.exe ", QuoteArgument(ELLADOR.Data.Table.UserS.LoginUser.UserNO) + " " + QuoteArgument(ELLADOR.Data.Table.UserS.LoginUser.Password));
                    return;
                case SysConfig.EnumModel.Car:
                    items.Add(AddCar());
                    items.Add(AddCar2());
                    items.Add(AddCustomerSMenu());
                    break;
            }

            // Builders return null when a whole section is disabled, as AddWuLiu does with
            // logistics off. Those entries are dropped before binding.
            items.RemoveAll(f => f == null);

            // Assigning ItemsSource replaces the whole tree at once.
            this.treeViewLeftMenu.ItemsSource = items;
        }

        /// <summary>
        /// Wraps a value in double quotes using the backslash rules of the Windows command line, so
        /// a value containing spaces, quotes or backslashes reaches the started program as one
        /// argument. A null value becomes an empty string, which gives an empty quoted argument.
        /// </summary>
        private static string QuoteArgument(object value)
        {
            string text = Convert.ToString(value) ?? string.Empty;
            StringBuilder sb = new StringBuilder("\"");
            // Backslashes are counted instead of written, because their meaning depends on the
            // character that follows them.
            int backslashes = 0;
            foreach (char c in text)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Before a quote, each pending backslash is doubled and one more is added to
                // escape the quote. For example, a\"b becomes a\\\"b.
                if (c == '"')
                    sb.Append('\\', backslashes * 2 + 1).Append('"');
                else
                    sb.Append('\\', backslashes).Append(c);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so the closing quote is not escaped. For example,
            // c:\dir\ becomes "c:\dir\\".
            sb.Append('\\', backslashes * 2).Append('"');
            return sb.ToString();
        }
        #region 菜单
        /// <summary>
        /// Builds the house tree from data: one 公寓 node per house not deleted, and under it one 楼层
        /// node per floor numbered 1 to house.Floor. Authority is passed as Edit, so these nodes
        /// appear for every user, and CanNew is then forced off.
        /// </summary>
        private MenuItemBinding AddHouse()
        {
            // MustRefreshSubItem marks this root so that inserts and reloads rebuild the Home
            // tree. TreeViewNodeClick only enables New for it rather than loading a grid.
            MenuItemBinding root = new MenuItemBinding() { Name = "房屋管理", DllFile = "HouseS.dll", MustRefreshSubItem = true };
            foreach (var house in ELLADOR.Data.Table.HouseS.GetList(ELLADOR.Data.Table.HouseS.EnumEnable.未删除))
            {
                var item1 = AddMenuItem(root, "HouseS.dll", DataTableText.公寓, null, ELLADOR.Data.Table.UserS.EnumAuthority.Edit, true);
                item1.Name = house.Name;
                item1.CanNew = false;
                // The house id, a long, is the Tag that BeginBindData casts back to list this
                // house's rooms, and that NewObj passes to the plugin.
                item1.Tag = house.Id;
                for (int i = 1; i <= house.Floor; i++)
                {
                    var item2 = AddMenuItem(item1, "HouseS.dll", DataTableText.楼层, null, ELLADOR.Data.Table.UserS.EnumAuthority.Edit, true);
                    item2.Name = "第" + i + "层";
                    item2.CanNew = false;
                    // The floor Tag joins house id and floor number with a dot: house 7, floor 3
                    // gives "7.3", which BeginBindData splits to query that floor's rooms. A house
                    // whose Floor is 0 gets no floor nodes.
                    item2.Tag = house.Id + "." + i;
                }
            }
            return root;
        }
        private MenuItemBinding AddHouseMoney()
        {
            MenuItemBinding root = new MenuItemBinding() { Name = "费用管理" };
            // Passing Edit explicitly bypasses the user's own authority for these three entries,
            // so they always appear and always allow New.
            AddMenuItem(root, "UniqueS.dll", DataTableText.PCMoney, null, ELLADOR.Data.Table.UserS.EnumAuthority.Edit, true);            // 电脑
            AddMenuItem(root, "UniqueS.dll", DataTableText.MeiYeMoney, null, ELLADOR.Data.Table.UserS.EnumAuthority.Edit, true);            // 煤业
            AddMenuItem(root, "UniqueS.dll", DataTableText.DiaoDianMoney, null, ELLADOR.Data.Table.UserS.EnumAuthority.Edit, true);            // 吊点
            return root;
        }
        private MenuItemBinding AddHouseStatue()
        {
            MenuItemBinding root = new MenuItemBinding() { Name = "房屋及费用状态" };
            AddMenuItem(root, "HouseS.dll", DataTableText.PCMoneyS, null, ELLADOR.Data.Table.UserS.EnumAuthority.Edit, true);            // 电脑
            AddMenuItem(root, "HouseS.dll", DataTableText.MeiYeMoneyS, null, ELLADOR.Data.Table.UserS.EnumAuthority.Edit, true);            // 煤业
            AddMenuItem(root, "HouseS.dll", DataTableText.DiaoDianMoneyS, null, ELLADOR.Data.Table.UserS.EnumAuthority.Edit, true);            // 吊点
            return root;
        }

        private MenuItemBinding AddITdbGroup()
        {
            MenuItemBinding item = new MenuItemBinding() { Name = "设备资料" };
            var item1 = AddMenuItem(item, "ItDbS.dll", DataTableText.硬件, null, ELLADOR.Data.Table.UserS.EnumAuthority.Edit, true);
            // The context menu is attached only when the user may see the 硬件 entry. AddMenuItem
            // returns null otherwise.
            if (item1 != null)
            {
                item1.ContextMenuItems = new List<System.Windows.Controls.MenuItem>();
                var mi = new MenuItem() { Header = "网络设备搜索" };
                // Both context actions open the ItDbS plugin with an empty argument and differ
                // only in the DataTableText passed.
                mi.Click += (ss, ee) => pluginManager.LoadPlugin(ELLADOR.Data.DbDefine.baseDir + "ItDbS.dll", string.Empty, DataTableText.Null);
                item1.ContextMenuItems.Add(mi);
                var mi2 = new MenuItem() { Header = "按订单导入" };
                mi2.Click += (ss, ee) => pluginManager.LoadPlugin(ELLADOR.Data.DbDefine.baseDir + "ItDbS.dll", string.Empty, DataTableText.采购订单);
                item1.ContextMenuItems.Add(mi2);
            }
            AddMenuItem(item, "ItDbS.dll", DataTableText.软件, null, ELLADOR.Data.Table.UserS.EnumAuthority.Edit, true);

            AddMenuItem(item, "GroupS.dll", DataTableText.设备分类, null, ELLADOR.Data.Table.UserS.EnumAuthority.Edit, true);
            AddMenuItem(item, "UniqueS.dll", DataTableText.标记, null, ELLADOR.Data.Table.UserS.EnumAuthority.Edit, true);
            return item;
        }
        private MenuItemBinding AddITdbOther()
        {
            MenuItemBinding item = new MenuItemBinding() { Name = "其它" };
            // This overload takes canNew as false, so the entry never enables New whatever the
            // user's authority.
            AddMenuItem(item, "ItDbS.dll", DataTableText.ITdbSchedule, false);
            return item;
        }
        private MenuItemBinding AddMessageS()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "消息中心"
            };
            // Messages cannot be created from the toolbar. 待办事项 carries the ScheduleS table name,
            // which EventImport uses to create rows.
            AddMenuItem(item, "MessageS.dll", DataTableText.我的消息, null, ELLADOR.Data.Table.UserS.EnumAuthority.Edit, false);
            AddMenuItem(item, "MessageS.dll", DataTableText.待办事项, "ScheduleS", ELLADOR.Data.Table.UserS.EnumAuthority.Edit, true);
            return item;
        }
        private MenuItemBinding AddProjectSMenu()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "项目管理"
            };
            AddMenuItem(item, "ProjectS.dll", DataTableText.项目列表, true);
            AddMenuItem(item, "ProjectS.dll", DataTableText.任务跟踪, "ScheduleInProjectS", true);
            AddMenuItem(item, "ProjectS.dll", DataTableText.问题反馈, "FeedbackInProjectS", true);
            return item;
        }
        private MenuItemBinding AddSchedule()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "项目计划"
            };
            AddMenuItem(item, "UniqueS.dll", DataTableText.任务阶段名称, true);
            return item;
        }
        private MenuItemBinding AddPurchaseMenu()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "采购单据",
            };
            AddMenuItem(item, "PurchaseOrderS.dll", DataTableText.采购订单, true);
            AddMenuItem(item, "PurchaseOrderS.dll", DataTableText.PurchaseOrderSFromOrderS, true);
            AddMenuItem(item, "PurchaseOrderS.dll", DataTableText.PurchaseOrderS, true);
            AddMenuItem(item, "PurchaseOrderS.dll", DataTableText.自动补货, true);
            return item;
        }
        private MenuItemBinding AddSalesMenu()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "批发单据",
            };
            AddMenuItem(item, "SalesOrderS.dll", DataTableText.SalesOrderListS, true);
            AddMenuItem(item, "SalesOrderS.dll", DataTableText.销售订单, true);
            AddMenuItem(item, "SalesOrderS.dll", DataTableText.SalesOrderS, true);
            AddMenuItem(item, "SalesOrderS.dll", DataTableText.SalesOrderSForCreate, true);
            return item;
        }

        private MenuItemBinding AddPosMenu()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "零售终端"
            };
            // POS machine entries get a context action that edits the cashier list of the selected
            // machine.
            var mib = AddMenuItem(item, "PosUtility.dll", DataTableText.POS机器号, false);
            if (mib != null)
            {
                mib.ContextMenuItems = new List<System.Windows.Controls.MenuItem>();
                编辑收银员列表(mib);
            }

            AddMenuItem(item, "PosUtility.dll", DataTableText.POS禁售商品, false);
            return item;
        }

        private MenuItemBinding AddLianSuoMenu()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "连锁门店"
            };
            AddMenuItem(item, "StoreS.dll", DataTableText.连锁门店, true);
            AddMenuItem(item, "PosUtility.dll", DataTableText.POS请货单, false);
            AddMenuItem(item, "PosUtility.dll", DataTableText.POS配送单, true);
            return item;
        }
        private MenuItemBinding AddSupplierSMenu()
        {
            MenuItemBinding menu = new MenuItemBinding()
            {
                Name = "供应商资料"
            };
            AddMenuItem(menu, "CorS.dll", DataTableText.供应商, true);
            AddMenuItem(menu, "GroupS.dll", DataTableText.客商分类, true);
            AddMenuItem(menu, "UniqueS.dll", DataTableText.LinkManS, true);
            AddMenuItem(menu, "UniqueS.dll", DataTableText.CaiWuS, true);
            return menu;
        }
        private MenuItemBinding AddCustomerSMenu()
        {
            MenuItemBinding menu = new MenuItemBinding()
            {
                Name = "客户资料"
            };
            // Customer entries get the merge action, which merges the first of two selected
            // records into the second.
            var mi1 = AddMenuItem(menu, "CorS.dll", DataTableText.客户, true);
            if (mi1 != null)
            {
                mi1.ContextMenuItems = new List<System.Windows.Controls.MenuItem>();
                合并已选项目(mi1);
            }
            AddMenuItem(menu, "GroupS.dll", DataTableText.客商分类, true);
            AddMenuItem(menu, "UniqueS.dll", DataTableText.LinkManS, true);
            AddMenuItem(menu, "UniqueS.dll", DataTableText.CaiWuS, true);
            return menu;
        }
        private MenuItemBinding AddVipMenu()
        {
            MenuItemBinding menu = new MenuItemBinding()
            {
                Name = "会员信息"
            };
            AddMenuItem(menu, "CorS.dll", DataTableText.会员资料, true);
            AddMenuItem(menu, "UniqueS.dll", DataTableText.会员分类, true);
            return menu;
        }

        private MenuItemBinding AddCouponsMenu()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "促销管理"
            };
            AddMenuItem(item, "PromotionS.dll", DataTableText.优惠券, true);
            AddMenuItem(item, "PromotionS.dll", DataTableText.促销方案, true);
            return item;
        }
        private MenuItemBinding AddProductSMenu(DataTableText tableText)
        {
            MenuItemBinding menu = new MenuItemBinding()
            {
                Name = "商品资料"
            };
            // The bill-of-materials entry and the product entry come first, in an order that
            // depends on the module. The entries after the switch are common to every module.
            switch (tableText)
            {
                case DataTableText.可采购商品:
                    {
                        AddMenuItem(menu, "ProductS.dll", DataTableText.可采购物料清单, true);
                        AddMenuItem(menu, "ProductS.dll", tableText, true);
                        break;
                    }
                case DataTableText.可销售商品:
                    {
                        AddMenuItem(menu, "ProductS.dll", DataTableText.可销售物料清单, true);
                        var mi2 = AddMenuItem(menu, "ProductS.dll", tableText, true);
                        if (mi2 != null)
                        {
                            mi2.ContextMenuItems = new List<System.Windows.Controls.MenuItem>();
                            // The POS block action is offered only when POS is enabled. The merge
                            // action is always added.
                            if (ELLADOR.Data.Table.SysConfig.SysConfigParams.UsePos)
                                POS禁售列表(mi2);
                            合并已选项目(mi2);
                        }
                        break;
                    }
                default:
                    {
                        AddMenuItem(menu, "ProductS.dll", tableText, true);
                        AddMenuItem(menu, "ProductS.dll", DataTableText.物料清单, true);
                        break;
                    }
            }
            AddMenuItem(menu, "GroupS.dll", DataTableText.商品分类, true);
            AddMenuItem(menu, "UniqueS.dll", DataTableText.品牌, true);
            AddMenuItem(menu, "UniqueS.dll", DataTableText.ProductTypeS, true);
            AddMenuItem(menu, "UniqueS.dll", DataTableText.商品校验, true);
            AddMenuItem(menu, "UniqueS.dll", DataTableText.CheckResultS, true);
            AddMenuItem(menu, "UniqueS.dll", DataTableText.计量单位, true);
            AddMenuItem(menu, "ProductS.dll", DataTableText.SetmealS, true);
            return menu;
        }
        private MenuItemBinding AddStoreSMenu1()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "单据出入库"
            };
            AddMenuItem(item, "StoreS.dll", DataTableText.仓库单据出库单, "StoreOrderS", false);
            AddMenuItem(item, "StoreS.dll", DataTableText.仓库单据入库单, "StoreOrderS", false);
            AddMenuItem(item, "StoreS.dll", DataTableText.非销售出库单, "StoreOrderS", true);
            AddMenuItem(item, "StoreS.dll", DataTableText.非采购入库单, "StoreOrderS", true);
            return item;
        }
        private MenuItemBinding AddStoreSMenu2()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "商品出入库"
            };
            AddMenuItem(item, "StoreS.dll", DataTableText.仓库商品入库单, "StoreOrderS", false);
            AddMenuItem(item, "StoreS.dll", DataTableText.仓库商品出库单, "StoreOrderS", false);
            return item;
        }

        private MenuItemBinding AddStore()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "仓库资料"
            };
            AddMenuItem(item, "StoreS.dll", DataTableText.调拨单, true);
            AddMenuItem(item, "StoreS.dll", DataTableText.库存调价单, true);
            AddMenuItem(item, "StoreS.dll", DataTableText.盘点单, true);
            AddMenuItem(item, "StoreS.dll", DataTableText.仓库, true);
            return item;
        }
        private MenuItemBinding AddAfterSaleServiceS()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "客服中心"
            };
            AddMenuItem(item, "AfterSaleServiceS.dll", DataTableText.客户报修, true);
            AddMenuItem(item, "AfterSaleServiceS.dll", DataTableText.售后派单, true);
            AddMenuItem(item, "AfterSaleServiceS.dll", DataTableText.维护完工, true);
            AddMenuItem(item, "AfterSaleServiceS.dll", DataTableText.回访反馈, true);
            return item;
        }
        private MenuItemBinding AddIT()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "外包服务"
            };
            AddMenuItem(item, "AfterSaleServiceS.dll", DataTableText.外包合同, "WeiBaoS", true);
            AddMenuItem(item, "UniqueS.dll", DataTableText.服务级别定义, true);
            return item;
        }
        private MenuItemBinding AddRepairS()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "坏件保修"
            };
            AddMenuItem(item, "AfterSaleServiceS.dll", DataTableText.客户坏件送修, true);
            AddMenuItem(item, "AfterSaleServiceS.dll", DataTableText.供应商坏件送修, true);
            return item;
        }
        private MenuItemBinding AddServiceSandRepairS()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "维护资料"
            };
            AddMenuItem(item, "UniqueS.dll", DataTableText.区域, true);
            AddMenuItem(item, "UniqueS.dll", DataTableText.维修对象, true);
            AddMenuItem(item, "UniqueS.dll", DataTableText.维修类型, true);
            AddMenuItem(item, "UniqueS.dll", DataTableText.客户提供资料, true);
            AddMenuItem(item, "UniqueS.dll", DataTableText.服务评价, true);
            return item;
        }
        private MenuItemBinding AddMoney3()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "账务资料"
            };
            AddMenuItem(item, "UniqueS.dll", DataTableText.支付方式, true);
            AddMenuItem(item, "UniqueS.dll", DataTableText.会计科目, true);
            AddMenuItem(item, "UniqueS.dll", DataTableText.PayItemS, true);
            return item;
        }
        private MenuItemBinding AddMoney2()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "凭证"
            };
            AddMenuItem(item, "PayS.dll", DataTableText.录入凭证, true);
            return item;
        }
        private MenuItemBinding AddMoney1()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "结算单"
            };
            AddMenuItem(item, "PayS.dll", DataTableText.付款单, true);
            AddMenuItem(item, "PayS.dll", DataTableText.收款单, true);
            AddMenuItem(item, "PayS.dll", DataTableText.其它费用支出单, true);
            AddMenuItem(item, "PayS.dll", DataTableText.其它费用收入单, true);
            // The POS bill entry exists only when POS is enabled.
            if (ELLADOR.Data.Table.SysConfig.SysConfigParams.UsePos)
                AddMenuItem(item, "PayS.dll", DataTableText.POS账单, "PosOrderS", false);
            AddMenuItem(item, "PayS.dll", DataTableText.银行存取款, "BankMoneyS", true);
            return item;
        }
        private MenuItemBinding AddInvoice()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "发票管理"
            };
            AddMenuItem(item, "PayS.dll", DataTableText.未开具发票, false);
            AddMenuItem(item, "PayS.dll", DataTableText.未收取发票, false);
            return item;
        }
        /// <summary>
        /// 车辆
        /// </summary>
        /// <returns></returns>
        private MenuItemBinding AddCar()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "车辆管理"
            };
            AddMenuItem(item, "CarS.dll", DataTableText.车辆档案, true);
            AddMenuItem(item, "CarS.dll", DataTableText.预订车辆, "CarDriveS", true);
            AddMenuItem(item, "CarS.dll", DataTableText.行车记录, "CarDriveS", true);
            AddMenuItem(item, "CarS.dll", DataTableText.油票记录, "CarOilS", true);
            return item;
        }
        private MenuItemBinding AddCar2()
        {
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "车辆维护"
            };
            AddMenuItem(item, "CarS.dll", DataTableText.违章处罚, "CarHealthS", true);
            AddMenuItem(item, "CarS.dll", DataTableText.事故赔偿, "CarHealthS", true);
            AddMenuItem(item, "CarS.dll", DataTableText.维修保养, "CarHealthS", true);
            AddMenuItem(item, "CarS.dll", DataTableText.投保记录, "CarHealthS", true);
            AddMenuItem(item, "CarS.dll", DataTableText.年审记录, "CarHealthS", true);
            return item;
        }
        private MenuItemBinding AddWuLiu(DataTableText tableText)
        {
            // Returns null when logistics is off, and TopMenuClick strips null roots.
            if (!sysConfig.UseWuLiuS)
                return null;
            MenuItemBinding item = new MenuItemBinding()
            {
                Name = "物流管理",
            };
            // Only the tracking entry matching the module is added. Any other value adds only the
            // logistics company list.
            switch (tableText)
            {
                case DataTableText.采购物流跟踪:
                    AddMenuItem(item, "WuLiuS.dll", DataTableText.采购物流跟踪, true);
                    break;
                case DataTableText.仓库物流跟踪:
                    AddMenuItem(item, "WuLiuS.dll", DataTableText.仓库物流跟踪, true);
                    break;
                case DataTableText.批发物流跟踪:
                    AddMenuItem(item, "WuLiuS.dll", DataTableText.批发物流跟踪, true);
                    break;
                default:
                    break;
            }
            AddMenuItem(item, "CorS.dll", DataTableText.物流公司, true);
            return item;
        }
        #endregion

        #region 菜单生成
        /// <summary>
        /// This overload returns nothing, so callers using it cannot attach context menus to the
        /// new entry.
        /// </summary>
        private void AddMenuItem(MenuItemBinding items, string dllFile, DataTableText tableText, string tableName, bool canNew = true)
        {
            AddMenuItem(items, dllFile, tableText, tableName, ELLADOR.Data.Table.UserS.LoginUser.GetAuthority(tableText), canNew);
        }
        private MenuItemBinding AddMenuItem(MenuItemBinding items, string dllFile, DataTableText tableText, bool canNew = true)
        {
            return AddMenuItem(items, dllFile, tableText, null, ELLADOR.Data.Table.UserS.LoginUser.GetAuthority(tableText), canNew);

        }
        private MenuItemBinding AddMenuItem(MenuItemBinding items, string dllFile, DataTableText tableText, DrateNo.Utility.UC.PagePanel.PageListView.EnumModeTemplete tem, bool canNew = true)
        {
            // Sets the data template only when the entry was actually created.
            var menuItem = AddMenuItem(items, dllFile, tableText, null, ELLADOR.Data.Table.UserS.LoginUser.GetAuthority(tableText), canNew);
            if (menuItem != null)
                menuItem.DataTempleteName = tem;
            return menuItem;
        }

        /// <summary>
        /// Every overload funnels into this one. An authority of None hides the entry by returning
        /// null and adding nothing. New is allowed only when authority is above ReadOnly and the
        /// caller allows it: ReadOnly with canNew true gives false, Edit with canNew false gives
        /// false, and Edit with canNew true gives true.
        /// </summary>
        private MenuItemBinding AddMenuItem(MenuItemBinding items, string dllFile, DataTableText tableText, string tableName, ELLADOR.Data.Table.UserS.EnumAuthority haveAuthority, bool canNew = true)
        {
            if (haveAuthority == ELLADOR.Data.Table.UserS.EnumAuthority.None)
                return null;
            MenuItemBinding subsubMenu = new MenuItemBinding()
            {
                DllFile = dllFile,
                TableText = tableText,
                TableName = tableName,
                CanNew = (haveAuthority > ELLADOR.Data.Table.UserS.EnumAuthority.ReadOnly),
            };
            subsubMenu.CanNew &= canNew;
            // The child is appended to the given parent's SubItems, so call order fixes display
            // order.
            items.SubItems.Add(subsubMenu);
            return subsubMenu;
        }

        private void POS禁售列表(MenuItemBinding mib)
        {
            var mi = new MenuItem() { Header = "添加到POS禁售列表" };
            mi.Click += (ss, ee) =>
            {
                // Nothing happens without a selection. The selection is passed as ProductS, which
                // yields null for other types.
                if (uCPagePanel1.SelectedItem == null) return;

                PluginManager.LoadPlugin(ELLADOR.Data.DbDefine.baseDir + "PosUtility.dll", null, DataTableText.POS禁售商品, uCPagePanel1.SelectedItem as ProductS);
            };
            mib.ContextMenuItems.Add(mi);
        }
        private void 合并已选项目(MenuItemBinding mib)
        {
            var mi = new MenuItem() { Header = "合并已选项目" };
            mi.Click += (ss, ee) =>
            {
                // Exactly two records must be selected. The first is merged into the second.
                if (uCPagePanel1.SelectedItems.Count != 2)
                {
                    MessageWindow.Show("请选择两个项目,第一个项目将会合并到第二个项目.");
                    return;
                }

                IDataTable table = (IDataTable)uCPagePanel1.SelectedItems[0];
                IDataTable target = (IDataTable)uCPagePanel1.SelectedItems[1];

                if (MessageWindow.Show("", "确定要合并吗?", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    return;
                ELLADOR.Data.Utility utility = new ELLADOR.Data.Utility();
                // MergeProperty receives the column name built from the table name plus "Id",
                // together with the source and target ids. Afterwards the first record's row is
                // deleted by its id.
                utility.MergeProperty(table.TableName + "Id", table.Id, target.Id);
                SQLdata.ExecuteNonQuery("delete from " + table.TableName + " where Id=" + table.Id);
                MessageWindow.Show(ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus.操作成功.ToString());
            };
            mib.ContextMenuItems.Add(mi);
        }

        private void 编辑收银员列表(MenuItemBinding mib)
        {
            var mi = new MenuItem() { Header = "编辑收银员列表" };
            mi.Click += (ss, ee) =>
            {
                // Nothing happens without a selection. The selection is passed as PosS, which
                // yields null for other types.
                if (uCPagePanel1.SelectedItem == null) return;

                PluginManager.LoadPlugin(ELLADOR.Data.DbDefine.baseDir + "PosUtility.dll", null, DataTableText.POS操作员, uCPagePanel1.SelectedItem as PosS);
            };
            mib.ContextMenuItems.Add(mi);
        }
        #endregion
        #region 工具栏 事件
        /// <summary>
        /// 顶部工具栏
        /// </summary>
        private void NewObj()
        {
            // Without a selected node, New does nothing.
            if (selectedMenu == null)
                return;
            // Clearing DataTable tells the plugin there is no existing record. The node's Tag,
            // which is a house id for house nodes, is passed as the extra argument.
            selectedMenu.DataTable = null;
            // dllFile 可被替换; Args 为空; obj ,基表 做为参数 传入，修改东西 不需要 经过 该类
            this.pluginManager.LoadPlugin(ELLADOR.Data.DbDefine.baseDir + selectedMenu.DllFile, null, selectedMenu.TableText, selectedMenu.DataTable, selectedMenu.Tag);
        }
        private void EditObj()
        {
            // The selected record is stored on the node and passed with the "Edit" argument. A
            // selection that is not a DataTableS is passed as null.
            selectedMenu.DataTable = uCPagePanel1.SelectedItem as DataTableS;
            this.pluginManager.LoadPlugin(ELLADOR.Data.DbDefine.baseDir + selectedMenu.DllFile, null, selectedMenu.TableText, selectedMenu.DataTable, "Edit");
        }
        /// <summary>
        /// 窗口 搜索对象
        /// </summary>
        private void SearchObjByWindow()
        {
            if (selectedMenu == null)
                return;
            var ws = new WindowSearch();
            // The dialog gets the node and the runtime type of the currently loaded item
            // collection. When nothing is loaded, the type is null.
            ws.Init(selectedMenu, uCPagePanel1.Items?.GetType());
            ws.ShowDialog();
            // When the dialog leaves Items null, the current grid is kept. Otherwise the results
            // replace it, without group headers.
            if (ws.Items != null)
                uCPagePanel1.LoadData(null, ws.Items);
        }
        /// <summary>
        /// 工具条 关键字 搜索对象
        /// </summary>
        private void SearchObjByText()
        {
            if (selectedMenu == null)
                return;
            // An empty box restores the unfiltered first page from the database.
            if (string.IsNullOrEmpty(this.textBoxSearch.Text))
            {
                BeginBindData();
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                // Builds a comma list of the columns marked searchable, such as "Name,Code,".
                // Splitting it yields those names plus a trailing empty entry.
                selectedMenu.UserParams.Items.ForEach(f =>
                    {
                        if (f.CanSearch)
                            sb.Append(f.BindingName + ",");
                    });

                DrateNo.Utility.Search.SearchUtility su = new DrateNo.Utility.Search.SearchUtility();
                // Filtering runs over the items already in the panel, so only pages loaded so far
                // are searched.
                uCPagePanel1.LoadData(null, su.Search(uCPagePanel1.Items, this.textBoxSearch.Text, sb.ToString().Split(',')));
            }
        }

        private void OpenHelp()
        {
            System.Diagnostics.Process.Start("http://www.softvendor.example/download.html");
        }
        /// <summary>
        /// 工具栏 导入
        /// </summary>
        private void EventImport()
        {
            FileTools ft = new FileTools();
            if (selectedMenu == null)
                return;
            // The file is read into a DataTable for the node's TableName. A null result means
            // nothing is imported.
            var imported = ft.ImportFileToDataTable(selectedMenu.TableName);
            if (imported == null) return;
            int err = 0;
            int ok = 0;
            FileTools tools = new FileTools();
            foreach (System.Data.DataRow row in imported.Rows)
            {
                var obj = tools.CreateInstance(selectedMenu.TableName);
                // Each row gets a new object of the table's type, and every public property whose
                // name matches a column is copied.
                foreach (var property in obj.GetType().GetProperties())
                {
                    if (!imported.Columns.Contains(property.Name)) continue;
                    try
                    {
                        // Only string, long, double and bool properties are converted; others keep
                        // their defaults. A conversion error is swallowed, which leaves that
                        // property unset while the row is still inserted.
                        switch (property.PropertyType.ToString())
                        {
                            case "System.String":
                                property.SetValue(obj, row[property.Name], null);
                                break;
                            case "System.Int64":
                                property.SetValue(obj, Convert.ToInt64(row[property.Name]), null);
                                break;
                            case "System.Double":
                                property.SetValue(obj, Convert.ToDouble(row[property.Name]), null);
                                break;
                            case "System.Boolean":
                                property.SetValue(obj, Convert.ToBoolean(row[property.Name]), null);
                                break;
                            default:
                                break;
                        }
                    }
                    catch
                    { }
                }
                // Each row is inserted on its own, and the counts drive the summary. For example,
                // 10 rows with 8 successes report 8 imported and 2 failed.
                DataTableS.EnumDatabaseStatus res = obj.Insert();
                if (res == DataTableS.EnumDatabaseStatus.操作成功)
                    ok++;
                else
                    err++;
            }
            MessageWindow.Show(ok + " 条数据导入成功," + err + " 条数据导入失败.");
        }

        /// <summary>
        /// 工具栏 导出
        /// </summary>
        private void EventExport()
        {
            FileTools ft = new FileTools();
            ft.ExportDataGridToFile(this.uCPagePanel1.DataGridObj);
        }
        /// <summary>
        /// 工具栏 注销
        /// </summary>
        private void EventZuoFei()
        {
            // ZuoFei requires at least Edit authority on the node.
            if (selectedMenu.Authority < ELLADOR.Data.Table.UserS.EnumAuthority.Edit)
            {
                MessageWindow.Show("权限不足");
                return;
            }
            if (MessageWindow.Show("", "确定要作废选中项目吗?", MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            switch (selectedMenu.TableText)
            {
                // For the POS block list, the selected product's UpdatePosCanNotUseList is called
                // with string.Empty instead of calling ZuoFei.
                case DataTableText.POS禁售商品:
                    var obj = uCPagePanel1.SelectedItem as ProductS;
                    if (obj != null)
                    {
                        obj.UpdatePosCanNotUseList(string.Empty);
                    }
                    break;
                default:
                    // Other tables call ZuoFei on the selection and show the returned status. A
                    // selection that is not an IDataTable is skipped.
                    var table = uCPagePanel1.SelectedItem as IDataTable;
                    if (table != null)
                        MessageWindow.Show(table.ZuoFei().ToString());
                    break;
            }
            // After confirmation, the grid is reloaded from its first page in every case.
            BeginBindData();
        }
        #endregion
        #region 工具栏_辅助元素 事件

        private void ExpanderConfigOpen()
        {
            this.expanderConfig.Cursor = Cursors.Hand;
        }

        private void ExpanderConfigClose()
        {
            this.expanderConfig.Cursor = Cursors.Arrow;
            this.expanderConfig.IsExpanded = false;
        }

        private void OpenSysconfig()
        {
            this.pluginManager.LoadPlugin(ELLADOR.Data.DbDefine.baseDir + "SysConfig.dll", null, DataTableText.系统配置);
        }
        /// <summary>
        /// 工具栏 退出
        /// </summary>
        private void LoginOff()
        {

            // The user is taken offline and the message form is hidden before the window hides.
            NetUtility.LanClient.OffLine();

            HideMessageForm();
            // User settings are saved under the outgoing user's id before the next login replaces
            // LoginUser.
            ConfigSerializer.SaveConfig(DrateNoConfig.UserConfig, ELLADOR.Data.Table.UserS.LoginUser.Id);
            this.Hide();

            // A failed login exits the process, as in Init.
            if (!LoginUtility.ShowLoginWindowSuccess(ELLADOR.Data.Table.UserS.EnumFlag.None))    // 登入失败
            {
                System.Environment.Exit(0);     // 退出
                return;
            }
            ShowMessageForm();
            // Networking restarts and the message module is reopened for the new user before the
            // window is shown again.
            NetUtility.StartNet();       // 启动IPMessage通道
            LoadMessage();
            this.Show();
        }

        /// <summary>
        /// 页打印配置
        /// </summary>
        private void PrintConfig()
        {
            var window = new DrateNo.Utility.Print.PrintConfig();
            // Print settings are kept per table, keyed by the node's TableText name. A missing
            // entry is created and added to AppConfig, so ThisClose saves it.
            var config = DrateNoConfig.AppConfig.PrintConfigItems.FirstOrDefault(f => f.TableText == selectedMenu.TableText.ToString());
            if (config == null)
                DrateNoConfig.AppConfig.PrintConfigItems.Add(config = new DrateNo.Utility.Configuration.PrintConfig() { TableText = selectedMenu.TableText.ToString() });
            window.Init(config);
            window.ShowDialog();
        }

        /// <summary>
        /// 计算器
        /// </summary>
        private void OpenCalc()
        {
            System.Diagnostics.Process.Start("calc.exe");
        }

        #endregion
        #region 打印、导出事件

        /// <summary>
        /// 打印表单
        /// </summary>
        private void Print()
        {
            // Only selections implementing IOrder can be printed as a form.
            var order = this.uCPagePanel1.SelectedItem as IOrder;
            if (order == null)
            {
                MessageWindow.Show("请选择需要打印的单据");
            }
            else
                DrateNo.Utility.Print.PrintForm.ShowPrint(uCPagePanel1.SelectedItem as IDataTable, selectedMenu.TableText, string.Empty);
        }
        /// <summary>
        /// 打印列表
        /// </summary>
        private void PrintList()
        {
            this.uCPagePanel1.Mode = DrateNo.Utility.UC.UCPagePanel.EnumMode.列表;
            DrateNo.Utility.Print.PrintForm.ShowPrintList(this.uCPagePanel1.DataGridObj);
        }
        #endregion
        #region PagePanel 事件
        private void PagePanelItemClick(object item)
        {
            // Hyperlink clicks open the record's URL through the shell for logistics tracking
            // entries (_Http) and project entries (Url). Other tables ignore them.
            switch (selectedMenu.TableText)
            {
                case DataTableText.采购物流跟踪:
                case DataTableText.仓库物流跟踪:
                case DataTableText.批发物流跟踪:
                    var wuLiu = item as WuLiuS;
                    if (wuLiu != null)
                        System.Diagnostics.Process.Start(wuLiu._Http);
                    break;
                case DataTableText.项目列表:
                    var project = item as ProjectS;
                    if (project != null)
                        System.Diagnostics.Process.Start(project.Url);
                    break;
                default:
                    break;
            }
        }
        private void PagePanelItemDoubleClick()
        {
            switch (selectedMenu.TableText)
            {
                // For POS machines, a double-click changes state after confirmation: 普通 goes to
                // 停用, while 需审核 and 停用 both go to 普通.
                case DataTableText.POS机器号:
                    PosS ps = uCPagePanel1.SelectedItem as PosS;
                    switch (ps.Enable)
                    {
                        case PosS.EnumEnable.普通:
                            if (MessageWindow.Show("", "确定要停用 " + ps.PosNO + " 吗?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                ps.UpdateTo(PosS.EnumEnable.停用);
                            break;
                        case PosS.EnumEnable.需审核:
                            if (MessageWindow.Show("", "确定要审核 " + ps.PosNO + " 吗?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                ps.UpdateTo(PosS.EnumEnable.普通);
                            break;
                        case PosS.EnumEnable.停用:
                            if (MessageWindow.Show("", "确定要启用 " + ps.PosNO + " 吗?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                ps.UpdateTo(PosS.EnumEnable.普通);
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    // Other tables open the node's plugin with the selected record and the node's
                    // Tag.
                    selectedMenu.DataTable = uCPagePanel1.SelectedItem as DataTableS;
                    PluginManager.LoadPlugin(ELLADOR.Data.DbDefine.baseDir + selectedMenu.DllFile, null, selectedMenu.TableText, selectedMenu.DataTable, selectedMenu.Tag);
                    break;
            }

        }
        private void PagePanelModeChanged(DrateNo.Utility.UC.UCPagePanel.EnumMode ee)
        {
            // The chosen view mode is written into the node's UserParams, which are passed to
            // uCPagePanel1.Init whenever the node is selected again.
            if (selectedMenu != null)
                selectedMenu.UserParams.Mode = ee;
        }

        void TreeViewNodeClick()
        {
            // Group roots have no DllFile, so clicking them does nothing.
            if (string.IsNullOrEmpty(selectedMenu.DllFile))
                return;
            // Roots that rebuild their children, such as the house root, only enable New. No grid
            // is loaded for them.
            if (selectedMenu.MustRefreshSubItem)
                buttonNew.IsEnabled = true;
            else
            {
                ConfigDataGridTopWhenSelectedMenuChanged();     // 选择菜单后 配置数据网格 顶层
                ConfigUCPagePanelWhenSelectedMenuChanged();     // 选择菜单后 配置主区域； 类型为PagePanel

                // The page counter is reset so the load starts from the first page and replaces
                // the grid.
                ELLADOR.Data.Table.SysConfig.SysConfigParams._Temp_uint = 0;
                BeginBindData();
            }
        }
        private void ConfigDataGridTopWhenSelectedMenuChanged()
        {
            if (selectedMenu == null)
                buttonNew.IsEnabled = false;
            else
                this.buttonNew.IsEnabled = selectedMenu.CanNew;
        }
        private void ConfigUCPagePanelWhenSelectedMenuChanged()
        {
            // The panel's context menu is rebuilt from the node's own items. Clearing first
            // removes the previous node's items, so each MenuItem has only one parent at a time.
            this.uCPagePanel1.ContextMenu.Items.Clear();
            if (selectedMenu.ContextMenuItems != null)
                foreach (var x in selectedMenu.ContextMenuItems)
                    this.uCPagePanel1.ContextMenu.Items.Add(x);

            // Init applies the node's saved column layout and mode together with its data
            // template.
            this.uCPagePanel1.Init(selectedMenu.UserParams, selectedMenu.DataTempleteName);
        }
        #endregion
        /// <summary>
        /// 绑定 树状菜单 的数据网格
        /// </summary>
        /// <param name="nextPage">滚动到底时读取下一页并追加；其它时候从第一页重新读取</param>
        private void BeginBindData(bool nextPage = false)
        {
            if (selectedMenu == null) return;
            // Any call except a scroll-driven next page restarts at the first page.
            if (!nextPage) ELLADOR.Data.Table.SysConfig.SysConfigParams._Temp_uint = 0;
            IList objItems = null;
            // Paging is switched on only around the query switch and off again afterwards.
            // GetMessageS switches it off earlier, so its alert queries run unpaged.
            SQLdata.Paging = true;
            #region load
            // Each DataTableText maps to one query. A value without a case leaves objItems null.
            switch (selectedMenu.TableText)
            {
                case DataTableText.优惠券:
                    objItems = CouponsS.GetList(null, null, CouponsS.EnumEnable.可用);
                    break;
                case DataTableText.促销方案:
                    objItems = PromotionS.GetList(null, null, PromotionS.EnumEnable.普通);
                    break;
                case DataTableText.我的消息:
                    objItems = GetMessageS();
                    break;
                case DataTableText.待办事项:
                    var schedule = ScheduleS.GetList(ELLADOR.Data.Table.UserS.LoginUser.Id);
                    foreach (var scheduleItem in schedule)
                    {
                        switch (scheduleItem.Flag)
                        {
                            case ScheduleS.EnumFlag.普通:
                                // Each schedule item's _Flag gets the configured image for its
                                // flag, which the image column set up by LoadUserUIparams
                                // displays. Flags outside these four keep their current _Flag.
                                scheduleItem._Flag = DrateNoConfig.UserConfig.ScheduleImage0;
                                break;
                            case ScheduleS.EnumFlag.重要:
                                scheduleItem._Flag = DrateNoConfig.UserConfig.ScheduleImage1;
                                break;
                            case ScheduleS.EnumFlag.紧急:
                                scheduleItem._Flag = DrateNoConfig.UserConfig.ScheduleImage2;
                                break;
                            case ScheduleS.EnumFlag.完成:
                                scheduleItem._Flag = DrateNoConfig.UserConfig.ScheduleImage3;
                                break;
                        }
                    }
                    objItems = schedule;
                    break;
                case DataTableText.公寓:
                    // The house node's Tag holds the house id as a long.
                    objItems = RoomS.GetList((long)selectedMenu.Tag, null, RoomS.EnumEnable.未删除, RoomS.EnumEnable.自用);
                    break;
                case DataTableText.楼层:
                    // A floor Tag such as "7.3" splits into house 7 and floor 3.
                    var houseAndFloor = selectedMenu.Tag.ToString().Split('.');
                    objItems = RoomS.GetList(long.Parse(houseAndFloor[0]), long.Parse(houseAndFloor[1]), RoomS.EnumEnable.未删除, RoomS.EnumEnable.自用);
                    break;
                case DataTableText.硬件:
                    objItems = ItDbS.GetList(ItDbS.EnumFlag.物理设备, ItDbS.EnumEnable.None, ItDbS.EnumEnable.启用, ItDbS.EnumEnable.自用);
                    break;
                case DataTableText.软件:
                    objItems = ItDbS.GetList(ItDbS.EnumFlag.软件, ItDbS.EnumEnable.None, ItDbS.EnumEnable.启用, ItDbS.EnumEnable.自用);
                    break;
                case DataTableText.POS机器号:
                    objItems = PosS.GetList();
                    break;
                case DataTableText.POS禁售商品:
                    objItems = ProductS.GetListWherePosCanNotUsed();
                    break;
                case DataTableText.连锁门店:
                    objItems = StoreS.GetList(true, StoreS.EnumEnable.未删除);
                    break;
                case DataTableText.POS请货单:
                    objItems = PosRequestS.GetList(PosRequestS.EnumFlag.请货单, null, PosRequestS.EnumEnable.已审核);
                    break;
                case DataTableText.POS配送单:
                    objItems = PosRequestS.GetList(PosRequestS.EnumFlag.配送单, null, PosRequestS.EnumEnable.未审核, PosRequestS.EnumEnable.已审核);
                    break;
                case DataTableText.项目列表:
                    objItems = ProjectS.GetList(ProjectS.EnumEnable.正常开启, ProjectS.EnumEnable.已完工, ProjectS.EnumEnable.已验收);
                    break;
                case DataTableText.任务跟踪:
                    objItems = ScheduleInProjectS.GetList();
                    break;
                case DataTableText.问题反馈:
                    objItems = FeedbackInProjectS.GetList();
                    break;
                case DataTableText.采购物流跟踪:
                case DataTableText.仓库物流跟踪:
                case DataTableText.批发物流跟踪:
                    // Several cases convert the DataTableText name into another enum with
                    // Enum.Parse, so that enum must have a member spelled exactly like the
                    // DataTableText member. For example, 采购物流跟踪 maps to WuLiuS._EnumFlag.采购物流跟踪.
                    objItems = WuLiuS.GetList((WuLiuS._EnumFlag)Enum.Parse(typeof(WuLiuS._EnumFlag), selectedMenu.TableText.ToString()));
                    break;
                case DataTableText.物流公司:
                    objItems = CorS.GetWuLiuList();
                    break;
                case DataTableText.银行存取款:
                    // Date-limited lists start one month before now. Run on 31 March,
                    // AddMonths(-1) gives the last day of February.
                    objItems = BankMoneyS.GetList(DateTime.Now.AddMonths(-1), null);
                    break;
                case DataTableText.付款单:
                case DataTableText.收款单:
                    objItems = PayS.GetList(null, null, (PayS.EnumFlag)Enum.Parse(typeof(PayS.EnumFlag), selectedMenu.TableText.ToString()), new int[] { 0 });
                    break;
                case DataTableText.其它费用支出单:
                case DataTableText.其它费用收入单:
                    objItems = PayS.GetList(DateTime.Now.AddMonths(-1), null, (PayS.EnumFlag)Enum.Parse(typeof(PayS.EnumFlag), selectedMenu.TableText.ToString()), null);
                    break;
                case DataTableText.未收取发票:
                    objItems = PayS.GetListAboutInvoice(null, null, PayS.EnumFlag.付款单, false);
                    break;
                case DataTableText.未开具发票:
                    objItems = PayS.GetListAboutInvoice(null, null, PayS.EnumFlag.收款单, false);
                    break;
                case DataTableText.POS账单:
                    objItems = PosOrderS.GetListForNoPay(null, null, null, null);
                    break;
                case DataTableText.车辆档案:
                    objItems = CarS.GetList();
                    break;
                case DataTableText.预订车辆:
                    objItems = CarDriveS.GetList(DateTime.Now.AddMonths(-1), null, CarDriveS.EnumEnable.登记受理);
                    break;
                case DataTableText.行车记录:
                    objItems = CarDriveS.GetList(DateTime.Now.AddMonths(-1), null, CarDriveS.EnumEnable.发车, CarDriveS.EnumEnable.结束);
                    break;
                case DataTableText.油票记录:
                    objItems = CarOilS.GetList(DateTime.Now.AddMonths(-1), null);
                    break;
                case DataTableText.违章处罚:
                    objItems = CarHealthS.GetList(DateTime.Now.AddMonths(-1), null, null, CarHealthS.EnumFlag.驾驶证);
                    break;
                case DataTableText.事故赔偿:
                    objItems = CarHealthS.GetList(DateTime.Now.AddMonths(-1), null, null, CarHealthS.EnumFlag.事故赔偿);
                    break;
                case DataTableText.维修保养:
                    objItems = CarHealthS.GetList(DateTime.Now.AddMonths(-1), null, null, CarHealthS.EnumFlag.维修保养);
                    break;
                case DataTableText.投保记录:
                    objItems = CarHealthS.GetList(DateTime.Now.AddMonths(-1), null, null, CarHealthS.EnumFlag.保险);
                    break;
                case DataTableText.年审记录:
                    objItems = CarHealthS.GetList(DateTime.Now.AddMonths(-1), null, null, CarHealthS.EnumFlag.年审记录);
                    break;
                case DataTableText.调拨单:
                    objItems = AllocationS.GetList(null, null, AllocationS.EnumEnable.普通);
                    break;
                case DataTableText.库存调价单:
                    objItems = AdjustAveragePriceS.GetList(null, null, null);
                    break;
                case DataTableText.盘点单:
                    objItems = CheckStoreS.GetList(null, null, new int[] { 0 });
                    break;
                case DataTableText.仓库单据出库单:
                    objItems = StoreOrderS.GetList(null, null, true, StoreOrderS.EnumFlag.出库单, StoreOrderS.EnumEnable.评估);
                    break;
                case DataTableText.仓库单据入库单:
                    objItems = StoreOrderS.GetList(null, null, true, StoreOrderS.EnumFlag.入库单, StoreOrderS.EnumEnable.评估);
                    break;
                case DataTableText.非销售出库单:
                    objItems = StoreOrderS.GetList(null, null, false, StoreOrderS.EnumFlag.出库单, StoreOrderS.EnumEnable.评估);
                    break;
                case DataTableText.非采购入库单:
                    objItems = StoreOrderS.GetList(null, null, false, StoreOrderS.EnumFlag.入库单, StoreOrderS.EnumEnable.评估);
                    break;
                case DataTableText.仓库商品入库单:
                    objItems = ProductSIO.GetList(false, ProductSIO.EnumEnable.普通);
                    break;
                case DataTableText.仓库商品出库单:
                    objItems = ProductSIO.GetList(true, ProductSIO.EnumEnable.普通);
                    break;
                case DataTableText.仓库:
                    objItems = StoreS.GetList(false, StoreS.EnumEnable.未删除);
                    break;
                case DataTableText.仓库商品:
                    objItems = ProductS.GetList(null, new int[] { 0, 1, 2 }, null, false);
                    break;
                case DataTableText.物料清单:
                    objItems = ProductS.GetWuLiaoList(null, null);
                    break;
                case DataTableText.可销售商品:
                    objItems = ProductS.GetList(null, new int[] { 0, 1, 3, 4 }, null, false);
                    break;
                case DataTableText.可销售物料清单:
                case DataTableText.SetmealS:
                    objItems = ProductS.GetWuLiaoList(null, true);
                    break;
                case DataTableText.可采购商品:
                    objItems = ProductS.GetList(null, new int[] { 0, 2 }, null, false);
                    break;
                case DataTableText.可采购物料清单:
                    objItems = ProductS.GetWuLiaoList(null, false);
                    break;
                case DataTableText.供应商:
                    objItems = CorS.GetList(null, new int[] { 0 }, new Int32[] { 1, 2 });
                    break;
                case DataTableText.客户:
                    objItems = CorS.GetList(null, new int[] { 0 }, new Int32[] { 0, 2 });
                    break;
                case DataTableText.会员资料:
                    objItems = CorS.GetVipList();
                    break;
                case DataTableText.客商分类:
                case DataTableText.商品分类:
                case DataTableText.设备分类:
                    objItems = GroupS.GetList((GroupS.EnumFlag)Enum.Parse(typeof(GroupS.EnumFlag), selectedMenu.TableText.ToString()), GroupS.EnumEnable.普通);
                    break;
                case DataTableText.会员分类:
                case DataTableText.LinkManS:
                case DataTableText.ProductTypeS:
                case DataTableText.商品校验:
                case DataTableText.CheckResultS:
                case DataTableText.计量单位:
                case DataTableText.品牌:
                case DataTableText.MeiYeMoney:
                case DataTableText.DiaoDianMoney:
                case DataTableText.PCMoney:
                case DataTableText.标记:
                case DataTableText.任务阶段名称:
                case DataTableText.服务级别定义:
                case DataTableText.CaiWuS:
                case DataTableText.区域:
                case DataTableText.维修对象:
                case DataTableText.维修类型:
                case DataTableText.客户提供资料:
                case DataTableText.服务评价:
                case DataTableText.支付方式:
                case DataTableText.PayItemS:
                case DataTableText.会计科目:
                    objItems = UniqueS.GetList((UniqueS.EnumFlag)Enum.Parse(typeof(UniqueS.EnumFlag), selectedMenu.TableText.ToString()), UniqueS.EnumEnable.普通);
                    break;
                case DataTableText.采购订单:
                    objItems = PurchaseOrderS.GetList(null, null, new PurchaseOrderS.EnumFlag[] { PurchaseOrderS.EnumFlag.采购订单 }, new PurchaseOrderS.EnumEnable[] { PurchaseOrderS.EnumEnable.未审核, PurchaseOrderS.EnumEnable.审核, PurchaseOrderS.EnumEnable.入账 });
                    break;
                case DataTableText.PurchaseOrderSFromOrderS:
                    objItems = PurchaseOrderS.GetList(null, null, new PurchaseOrderS.EnumFlag[] { PurchaseOrderS.EnumFlag.采购订单 }, new PurchaseOrderS.EnumEnable[] { PurchaseOrderS.EnumEnable.未审核, PurchaseOrderS.EnumEnable.入账 });
                    break;
                case DataTableText.PurchaseOrderS:
                    objItems = PurchaseOrderS.GetList(null, null, new PurchaseOrderS.EnumFlag[] { PurchaseOrderS.EnumFlag.采购订单 }, new PurchaseOrderS.EnumEnable[] { PurchaseOrderS.EnumEnable.未审核, PurchaseOrderS.EnumEnable.入账 });
                    break;
                case DataTableText.销售订单:
                    objItems = SalesOrderS.GetList(null, null, new SalesOrderS.EnumFlag[] { SalesOrderS.EnumFlag.销售订单 }, new SalesOrderS.EnumEnable[] { SalesOrderS.EnumEnable.未审核, SalesOrderS.EnumEnable.审核, SalesOrderS.EnumEnable.入账 });
                    break;
                case DataTableText.SalesOrderListS:
                    objItems = SalesOrderS.GetList(null, null, new SalesOrderS.EnumFlag[] { SalesOrderS.EnumFlag.销售订单 }, null);
                    break;
                case DataTableText.SalesOrderS:
                    objItems = SalesOrderS.GetList(null, null, new SalesOrderS.EnumFlag[] { SalesOrderS.EnumFlag.销售订单 }, new SalesOrderS.EnumEnable[] { SalesOrderS.EnumEnable.未审核, SalesOrderS.EnumEnable.入账 });
                    break;
                case DataTableText.SalesOrderSForCreate:
                    objItems = SalesOrderS.GetList(null, null, new SalesOrderS.EnumFlag[] { SalesOrderS.EnumFlag.销售订单 }, new SalesOrderS.EnumEnable[] { SalesOrderS.EnumEnable.未审核, SalesOrderS.EnumEnable.入账 });
                    break;
                case DataTableText.客户报修:
                    // Each after-sale case passes, as a one-element array, the numeric value of
                    // the AfterSaleServiceS.EnumEnable member named like the node.
                    objItems = AfterSaleServiceS.GetList(null, new int[] { Convert.ToInt32(Enum.Parse(typeof(AfterSaleServiceS.EnumEnable), selectedMenu.TableText.ToString())) });
                    break;
                case DataTableText.售后派单:
                    objItems = AfterSaleServiceS.GetList(null, new int[] { Convert.ToInt32(Enum.Parse(typeof(AfterSaleServiceS.EnumEnable), selectedMenu.TableText.ToString())) });
                    break;
                case DataTableText.维护完工:
                    objItems = AfterSaleServiceS.GetList(null, new int[] { Convert.ToInt32(Enum.Parse(typeof(AfterSaleServiceS.EnumEnable), selectedMenu.TableText.ToString())) });
                    break;
                case DataTableText.回访反馈:
                    objItems = AfterSaleServiceS.GetList(null, new int[] { Convert.ToInt32(Enum.Parse(typeof(AfterSaleServiceS.EnumEnable), selectedMenu.TableText.ToString())) });
                    break;
                case DataTableText.外包合同:
                    objItems = WeiBaoS.GetList(WeiBaoS.EnumFlag.维护中);
                    break;
                case DataTableText.客户坏件送修:
                case DataTableText.供应商坏件送修:
                case DataTableText.客户坏件取回:
                case DataTableText.供应商坏件返回:
                    objItems = RepairS.GetList(null, null, new RepairS.EnumEnable[] { (RepairS.EnumEnable)Enum.Parse(typeof(RepairS.EnumEnable), selectedMenu.TableText.ToString()) });
                    break;
                default:
                    break;
            }
            #endregion
            SQLdata.Paging = false;
            // A zero counter means a fresh load: the grid is replaced and the group list for this
            // table is supplied. A non-zero counter means a next page: the current items are
            // copied into an ArrayList, the new page is appended, and the combined list is loaded
            // without a group list.
            if (ELLADOR.Data.Table.SysConfig.SysConfigParams._Temp_uint == 0)
                this.uCPagePanel1.Dispatcher.Invoke((Action)(() => this.uCPagePanel1.LoadData(GetGroupItems(), objItems)));
            else
            {
                var objs = new ArrayList(this.uCPagePanel1.Items);
                objs.AddRange(objItems);
                this.uCPagePanel1.Dispatcher.Invoke((Action)(() => this.uCPagePanel1.LoadData(null, objs)));
            }
        }
        private IList<ELLADOR.Data.Table.GroupS> GetGroupItems()
        {
            // Group headers are supplied only with the first page. Appended pages return null.
            if (ELLADOR.Data.Table.SysConfig.SysConfigParams._Temp_uint != 0)
                return null;

            IList<ELLADOR.Data.Table.GroupS> group = null;
            // Customer and supplier lists group by 客商分类, product lists by 商品分类 and devices by
            // 设备分类. Other tables get no grouping.
            switch (selectedMenu.TableText)
            {
                case DataTableText.客商分类:
                case DataTableText.供应商:
                case DataTableText.客户:
                case DataTableText.会员资料:
                    group = ELLADOR.Data.Table.GroupS.GetList(ELLADOR.Data.Table.GroupS.EnumFlag.客商分类, ELLADOR.Data.Table.GroupS.EnumEnable.普通);
                    break;
                case DataTableText.商品分类:
                    group = ELLADOR.Data.Table.GroupS.GetList(ELLADOR.Data.Table.GroupS.EnumFlag.商品分类, ELLADOR.Data.Table.GroupS.EnumEnable.普通);
                    break;
                case DataTableText.设备分类:
                    group = ELLADOR.Data.Table.GroupS.GetList(ELLADOR.Data.Table.GroupS.EnumFlag.设备分类, ELLADOR.Data.Table.GroupS.EnumEnable.普通);
                    break;
                case DataTableText.仓库商品:
                case DataTableText.物料清单:
                case DataTableText.可采购商品:
                case DataTableText.可采购物料清单:
                case DataTableText.可销售商品:
                case DataTableText.可销售物料清单:
                case DataTableText.SetmealS:
                    group = ELLADOR.Data.Table.GroupS.GetList(ELLADOR.Data.Table.GroupS.EnumFlag.商品分类, ELLADOR.Data.Table.GroupS.EnumEnable.普通);
                    break;
                default:
                    break;
            }
            return group;
        }

        IList GetMessageS()
        {
            // Returns null unless the node is 我的消息.
            if (selectedMenu == null || selectedMenu.TableText != DataTableText.我的消息)
                return null;
            ObservableCollection<MessageS> allMessageS = ELLADOR.Data.Table.MessageS.GetList(ELLADOR.Data.Table.UserS.LoginUser.Id);  // 读取系统消息表
            // Paging is switched off right after the message query, so the alert queries below run
            // unpaged.
            SQLdata.Paging = false;     // 提醒不分页，只随第一页列出
            // On later pages only the stored messages are returned. The generated alerts are added
            // with the first page only.
            if (ELLADOR.Data.Table.SysConfig.SysConfigParams._Temp_uint != 0)
                return allMessageS;

            // With after-sale enabled, each request still in the 客户报修 state is checked against a
            // deadline.
            if (sysConfig.UseAfterSaleServiceS)
            {
                var requests = AfterSaleServiceS.GetList(null, null, null, new AfterSaleServiceS.EnumEnable[] { AfterSaleServiceS.EnumEnable.客户报修 });
                double hours;
                foreach (var request in requests)
                {
                    // The allowed hours come from the customer's maintenance contract level (its
                    // DoubleValue) when one exists, and from sysConfig.RequestTime otherwise. With
                    // 4 hours, a request reported at 09:00 becomes an alert once the time passes
                    // 13:00.
                    var weiBaoFlag = WeiBaoS.WeiBaoFlag(request.CorSId);
                    if (weiBaoFlag != null)
                    {
                        hours = weiBaoFlag.DoubleValue;
                        request._WeiBaoFlag = weiBaoFlag.Name;
                    }
                    else
                        hours = sysConfig.RequestTime;
                    // Each generated alert names the plugin DLL in _Tag and carries its record in
                    // _Table, alongside the stored messages.
                    if (request.BaoXiuDateTime.AddHours(hours) < DateTime.Now)
                        allMessageS.Add(new MessageS() { _Tag = "AfterSaleServiceS.dll", _Table = request, OrderDateTime = request.BaoXiuDateTime, Name = request._CorSName + " 售后超期未派单" });
                }

                // A WeiBaoAlertDay of 0 turns off contract-expiry alerts. Otherwise, the 维护中
                // contracts that GetListWhereWillEnd returns for that day count are listed.
                if (sysConfig.WeiBaoAlertDay != 0)
                    foreach (var weiBao in WeiBaoS.GetListWhereWillEnd(WeiBaoS.EnumFlag.维护中, sysConfig.WeiBaoAlertDay))
                        allMessageS.Add(new MessageS() { _Tag = "AfterSaleServiceS.dll", _Table = weiBao, OrderDateTime = weiBao.EndDateTime, Name = weiBao._CorSName + " 维保即将到期" });
            }
            if (sysConfig.UsePayS)
            {

                PayS pay = new PayS();
                // Overdue payment alerts come from two PayS queries that differ in their first
                // argument. Each alert is stamped with the current time and carries the PayS.dll
                // tag and its record.
                pay.GetList(true, true).ToList().ForEach(f => allMessageS.Add(new MessageS() { _Tag = "PayS.dll", _Table = f, OrderDateTime = DateTime.Now, Name = f._CorSName + " 超期未付款" }));
                pay.GetList(false, true).ToList().ForEach(f => allMessageS.Add(new MessageS() { _Tag = "PayS.dll", _Table = f, OrderDateTime = DateTime.Now, Name = f._CorSName + " 超期未收款" }));
            }
            return allMessageS;
        }


    }
}
