/*
 * Edits database-wide parameters, application settings, per-user preferences, and operator groups
 * with their permissions, all in one tabbed window. Init hides each tab whose authority is below
 * ReadOnly. Each tab that stays visible is filled by its InitXxx(true), which copies values from
 * sysConfig, DrateNoConfig.AppConfig or DrateNoConfig.UserConfig into the controls. Save calls the
 * same methods with false to copy the controls back, but only for sections where the login user
 * has Edit authority, then persists sysConfig and the app config file. The user tab lists groups,
 * then the users of the chosen group, and builds each user's permission lists from DataTableText
 * ranges switched on by module flags.
 */
using DrateNo.Plugins;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.IO;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using Authority = ELLADOR.Data.Table.UserS.EnumAuthority;

namespace SysConfig
{
    public partial class MainWindow
    {
        /// <summary>
        /// Read from SysConfig.SysConfigParams when the window is constructed; the Init methods
        /// fill controls from it, and Save writes back into it before Update persists it.
        /// </summary>
        private ELLADOR.Data.Table.SysConfig sysConfig = ELLADOR.Data.Table.SysConfig.SysConfigParams;

        /// <summary> 用户组
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ELLADOR.Data.Table.GroupS> groupS
             = new System.Collections.ObjectModel.ObservableCollection<ELLADOR.Data.Table.GroupS>(ELLADOR.Data.Table.GroupS.GetList(ELLADOR.Data.Table.GroupS.EnumFlag.操作员分类, ELLADOR.Data.Table.GroupS.EnumEnable.普通));

        /// <summary> 当前选择的用户组Id
        /// </summary>
        private long selectedGroupId = -1;

        public MainWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(System.Collections.IEnumerable plugins)
        {
            // The plugin list is bound before InitUserConfig(true) wires the grid's selection
            // handler through InitExtension.
            this.dataGridExtExtension.ItemsSource = plugins;

            var user = UserS.LoginUser;
            // Each tab is hidden when the login user's authority for its key is below ReadOnly.
            // Only visible tabs are filled, so a hidden tab's controls keep their XAML defaults.
            if (user.GetAuthority("数据库配置") < Authority.ReadOnly)
            {
                this.tabItemDatabase.Visibility = System.Windows.Visibility.Collapsed;
                this.tabItemModel.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                // The database and module tabs share one authority key, so both are filled or both
                // are hidden.
                InitDatabase(true);
                InitModel(true);
            }

            if (user.GetAuthority(DataTableText.系统配置) < Authority.ReadOnly)
            {
                this.tabItemSys.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                // Application settings are loaded only for users who may at least read system
                // configuration.
                InitAppConfig(true);
            }

            if (user.GetAuthority("用户配置") < Authority.ReadOnly)
            {
                this.tabItemUser.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                // The group list, context menus and user-list events are set up only for users who
                // may read user configuration.
                InitOperatorVar();
            }

            // These three run for every user. InitUserVar must come before InitUserConfig(true),
            // because the language box needs its items before SelectedItem can match the stored
            // language.
            InitUserVar();
            InitUserEvent();
            InitUserConfig(true);

            //用户配置
            this.tabControlAll.SelectedItem = this.tabItemUI;
        }

        /// <summary>
        /// 初始化数据库参数
        /// </summary>
        /// <param name="init"></param>
        private void InitDatabase(bool init)
        {
            // With init true, copies sysConfig into the database tab; with false, copies the
            // controls back. Both branches must cover the same fields, or a shown value would
            // never be saved.
            if (init)
            {
                this.integerUpDownDecimalPlaces.Value = sysConfig.DecimalPlaces;
                this.doubleUpDownScore.Value = sysConfig.ScoreValue;
                this.integerUpDownSearchDataByUserConfig.Value = (int)sysConfig.GroupDataCount;
                this.checkBoxAutoAuditor.IsChecked = sysConfig.AutoAuditor;
                this.checkBoxAutoPost.IsChecked = sysConfig.AutoPost;
                this.checkBoxAutoMoney.IsChecked = sysConfig.AutoMoney;
                this.checkBoxProductRow.IsChecked = sysConfig.ProductRow;
                this.checkBoxPrintAfterSaveOrder.IsChecked = sysConfig.PrintAfterSaveOrder;
                this.checkBoxCanNotDeleteStoreOrderS.IsChecked = sysConfig.CanNotDeleteStoreOrderS;
                // The offline mode integer is used directly as the combo index; the save branch
                // stores the index back unchanged.
                this.comboBox1OfflineSale.SelectedIndex = (int)sysConfig.PosOfflineMode;
                this.checkBoxCoupons.IsChecked = sysConfig.MoreCoupons;
                this.textBoxCompanyAddress.Text = sysConfig.CompanyAddress;
                this.textBoxCompanyEmail.Text = sysConfig.CompanyEmail;
                this.textBoxCompanyFax.Text = sysConfig.CompanyFax;
                this.textBoxCompanyName.Text = sysConfig.CompanyName;
                this.textBoxCompanyTel.Text = sysConfig.CompanyTel;
                this.textBoxCompanyWebSite.Text = sysConfig.CompanyWebSite;

                // Items are added in the order Entry, Model, Power, so SelectedIndex equals the
                // integer value of EditMode; the save branch relies on that same order.
                this.comboBoxEditMode.Items.Add(ELLADOR.Data.Table.SysConfig.EnumEditMode.Entry);
                this.comboBoxEditMode.Items.Add(ELLADOR.Data.Table.SysConfig.EnumEditMode.Model);
                this.comboBoxEditMode.Items.Add(ELLADOR.Data.Table.SysConfig.EnumEditMode.Power);
                this.comboBoxEditMode.SelectedIndex = (int)sysConfig.EditMode;

                // The combo index starts at 0 while JieZhuanMode starts at 1. A stored mode 2
                // selects index 1, and saving index 1 writes mode 2 back.
                this.comboBoxJieZhuan.SelectedIndex = (int)sysConfig.JieZhuanMode - 1;
                this.integerUpDownJieZhuan.Value = (int)sysConfig.JieZhuanRi;
            }
            else
            {
                // A cleared numeric box gives null, and ?? keeps the current value. For example,
                // emptying the decimal places box leaves DecimalPlaces unchanged rather than
                // setting it to zero.
                sysConfig.DecimalPlaces = this.integerUpDownDecimalPlaces.Value ?? sysConfig.DecimalPlaces;
                sysConfig.ScoreValue = this.doubleUpDownScore.Value ?? sysConfig.ScoreValue;
                sysConfig.GroupDataCount = (uint)(this.integerUpDownSearchDataByUserConfig.Value ?? (int)sysConfig.GroupDataCount);
                sysConfig.PosOfflineMode = this.comboBox1OfflineSale.SelectedIndex;
                sysConfig.AutoAuditor = this.checkBoxAutoAuditor.IsChecked.Value;
                sysConfig.AutoPost = this.checkBoxAutoPost.IsChecked.Value;
                sysConfig.AutoMoney = this.checkBoxAutoMoney.IsChecked.Value;
                sysConfig.ProductRow = this.checkBoxProductRow.IsChecked.Value;
                sysConfig.PrintAfterSaveOrder = this.checkBoxPrintAfterSaveOrder.IsChecked.Value;
                sysConfig.CanNotDeleteStoreOrderS = this.checkBoxCanNotDeleteStoreOrderS.IsChecked.Value;
                sysConfig.MoreCoupons = this.checkBoxCoupons.IsChecked.Value;
                // EditMode is saved as the selected index, matching the item order used at load.
                sysConfig.EditMode = this.comboBoxEditMode.SelectedIndex;
                sysConfig.CompanyAddress = this.textBoxCompanyAddress.Text;
                sysConfig.CompanyFax = this.textBoxCompanyFax.Text;
                sysConfig.CompanyName = this.textBoxCompanyName.Text;
                sysConfig.CompanyTel = this.textBoxCompanyTel.Text;
                sysConfig.CompanyWebSite = this.textBoxCompanyWebSite.Text;
                sysConfig.JieZhuanMode = this.comboBoxJieZhuan.SelectedIndex + 1;
                sysConfig.JieZhuanRi = this.integerUpDownJieZhuan.Value ?? sysConfig.JieZhuanRi;
            }
        }

        /// <summary>
        /// Fills or saves the module tab. The init branch also sets which module group boxes are
        /// enabled and attaches the tab's handlers.
        /// </summary>
        private void InitModel(bool init)
        {
            if (init)
            {
                this.checkListBoxModel.DisplayMemberPath = "ModelText";
                this.checkListBoxModel.SelectedMemberPath = "Used";
                // The check list box shows each Model's ModelText and binds its checked state to
                // Used.
                var list = ELLADOR.Data.Table.SysConfig.SysConfigParams.AllModel();
                this.checkListBoxModel.ItemsSource = list;
                foreach (ELLADOR.Data.Table.SysConfig.Model item in list)
                {
                    // Each model's current Used flag is applied once at load, so group boxes of
                    // unused modules start disabled before any click.
                    SetModel(item, item.Used);
                }

                this.checkBoxCarS.IsChecked = sysConfig.CarUsePaySShenHe;
                this.checkBoxLastPurchasePrice.IsChecked = this.sysConfig.LastPurchasePrice;
                this.checkBoxNegativeSales.IsChecked = this.sysConfig.NegativeSales;
                this.checkBoxPosShenHe.IsChecked = this.sysConfig.PosShenHe;
                this.checkBoxLockQuantityWherePandian.IsChecked = this.sysConfig.LockQuantityWherePanDian;
                this.checkBoxCheckBarcode.IsChecked = this.sysConfig.CheckBarcode;

                this.integerUpDownRequestTime.Value = (int)this.sysConfig.RequestTime;
                this.doubleUpDownKaoHeFenShu.Value = this.sysConfig.DefaultKaoHeFenShu;
                this.integerUpDownWeiBaoAlertDay.Value = (int)this.sysConfig.WeiBaoAlertDay;
                this.checkBoxBaoXiuHasSale.IsChecked = this.sysConfig.FanXiuHasSale;

                this.comboBoxMoneyAfterSales.Items.Add(ELLADOR.Data.Table.AfterSaleServiceS.EnumEnable.维护完工);
                this.comboBoxMoneyAfterSales.Items.Add(ELLADOR.Data.Table.AfterSaleServiceS.EnumEnable.回访反馈);
                // SelectedItem is matched against the two EnumEnable values just added; the save
                // branch casts SelectedItem back to that enum.
                this.comboBoxMoneyAfterSales.SelectedItem = this.sysConfig.CalcMoneyAfterSaleServiceS;

                this.integerUpDownMoneyAlertDayFu.Value = (int)this.sysConfig.FuKuanAlertDay;
                this.integerUpDownMoneyAlertDayShou.Value = (int)this.sysConfig.ShouKuanAlertDay;

                // Work start and end are kept in user config as HHmmss text, so 083000 shows as
                // 08:30:00 in the picker; they are written back in the same format.
                this.timePickerStart.Value = DateTime.ParseExact(DrateNoConfig.UserConfig.WorkStart, "HHmmss", null);
                this.timePickerEnd.Value = DateTime.ParseExact(DrateNoConfig.UserConfig.WorkEnd, "HHmmss", null);

                // These handlers are attached only here, so they exist only when the user may read
                // database configuration.
                InitDatabaseParamEvent();
            }
            else
            {
                this.sysConfig.CarUsePaySShenHe = this.checkBoxCarS.IsChecked.Value;
                this.sysConfig.LastPurchasePrice = this.checkBoxLastPurchasePrice.IsChecked.Value;
                this.sysConfig.NegativeSales = this.checkBoxNegativeSales.IsChecked.Value;
                this.sysConfig.PosShenHe = this.checkBoxPosShenHe.IsChecked.Value;
                this.sysConfig.LockQuantityWherePanDian = this.checkBoxLockQuantityWherePandian.IsChecked.Value;
                this.sysConfig.CheckBarcode = this.checkBoxCheckBarcode.IsChecked.Value;
                // Each numeric box left empty keeps its stored value, as in the database tab.
                this.sysConfig.RequestTime = this.integerUpDownRequestTime.Value ?? this.sysConfig.RequestTime;

                this.sysConfig.DefaultKaoHeFenShu = this.doubleUpDownKaoHeFenShu.Value ?? this.sysConfig.DefaultKaoHeFenShu;
                this.sysConfig.WeiBaoAlertDay = this.integerUpDownWeiBaoAlertDay.Value ?? this.sysConfig.WeiBaoAlertDay;
                this.sysConfig.FanXiuHasSale = this.checkBoxBaoXiuHasSale.IsChecked.Value;
                this.sysConfig.CalcMoneyAfterSaleServiceS = (ELLADOR.Data.Table.AfterSaleServiceS.EnumEnable)this.comboBoxMoneyAfterSales.SelectedItem;

                this.sysConfig.FuKuanAlertDay = this.integerUpDownMoneyAlertDayFu.Value ?? this.sysConfig.FuKuanAlertDay;
                this.sysConfig.ShouKuanAlertDay = this.integerUpDownMoneyAlertDayShou.Value ?? this.sysConfig.ShouKuanAlertDay;

                // A cleared picker gives a null Value, and the stored text is kept.
                DrateNoConfig.UserConfig.WorkStart = this.timePickerStart.Value?.ToString("HHmmss") ?? DrateNoConfig.UserConfig.WorkStart;
                DrateNoConfig.UserConfig.WorkEnd = this.timePickerEnd.Value?.ToString("HHmmss") ?? DrateNoConfig.UserConfig.WorkEnd;
            }
        }

        private void InitDatabaseParamEvent()
        {
            // Checking or unchecking a model enables or disables its group box at once.
            this.checkListBoxModel.ItemSelectionChanged += (ss, ee) => SetModel(ee.Item as ELLADOR.Data.Table.SysConfig.Model, ee.IsSelected);
            // OriginalSource is checked because SelectionChanged from selectors inside the tabs
            // bubbles up to the tab control. Only a real tab switch updates the permission button,
            // which is enabled only on the user tab.
            this.tabControlAll.SelectionChanged += (ss, e) => { if (e.OriginalSource == this.tabControlAll) this.buttonAuthority.IsEnabled = this.tabControlAll.SelectedItem == this.tabItemUser; };
        }

        private void SetModel(ELLADOR.Data.Table.SysConfig.Model model, bool used)
        {
            System.Diagnostics.Debug.Assert(model != null);
            // Maps each module to its group box; a ModelText with no case here changes nothing.
            switch (model.ModelText)
            {
                case ELLADOR.Data.Table.SysConfig.EnumModel.Purchase:
                    this.groupBoxPurchase.IsEnabled = used;
                    break;
                case ELLADOR.Data.Table.SysConfig.EnumModel.Store:
                    this.groupBoxStore.IsEnabled = used;
                    break;
                case ELLADOR.Data.Table.SysConfig.EnumModel.Sales:
                    this.groupBoxSales.IsEnabled = used;
                    break;
                case ELLADOR.Data.Table.SysConfig.EnumModel.POS:
                    this.groupBoxPos.IsEnabled = used;
                    break;
                case ELLADOR.Data.Table.SysConfig.EnumModel.AfterSaleService:
                    this.groupBoxAfterSaleService.IsEnabled = used;
                    break;
                case ELLADOR.Data.Table.SysConfig.EnumModel.Car:
                    this.groupBoxCarS.IsEnabled = used;
                    break;
                case ELLADOR.Data.Table.SysConfig.EnumModel.Money:
                    this.groupBoxPayS.IsEnabled = used;
                    break;
                case ELLADOR.Data.Table.SysConfig.EnumModel.WuLiu:
                    this.groupBoxWuLiu.IsEnabled = used;
                    break;
            }
        }

        /// <summary>
        /// 初始化系统参数
        /// </summary>
        /// <param name="init"></param>
        private void InitAppConfig(bool init)
        {
            if (init)
            {
                // Only this host's IPv4 addresses are offered as choices for the local IP.
                var addresses = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());
                foreach (var item in addresses)
                {
                    if (item.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        this.comboBoxIP.Items.Add(item.ToString());
                }
                this.comboBoxIP.Text = DrateNoConfig.AppConfig.LocalIP;
                // Server settings can be edited only when the login user number is root.
                this.groupBoxDhServer.IsEnabled = UserS.LoginUser.UserNO == "root";
                this.integerUpDownServerPort.Value = DrateNoConfig.AppConfig.ServerPort;
                this.integerUpDownReLoadTime.Value = DrateNoConfig.AppConfig.ReloadDataTime;
                this.checkBoxAutoUpdate.IsChecked = DrateNoConfig.AppConfig.CheckUpdate;
                this.checkBoxTabTip.IsChecked = DrateNoConfig.AppConfig.AutoLoadTabTip;
                this.checkBoxAutoRunServer.IsChecked = DrateNoConfig.AppConfig.AutoRunServer;
                this.integerUpDownDelayTime.Value = DrateNoConfig.AppConfig.DelayTime;
                this.integerUpDownSearchThreshold.Value = DrateNoConfig.AppConfig.SearchThreshold;
            }
            else
            {
                // LocalIP takes whatever text is in the box, whether or not it is one of the
                // listed addresses.
                DrateNoConfig.AppConfig.LocalIP = this.comboBoxIP.Text;
                // As elsewhere, an empty numeric box keeps the current app config value.
                DrateNoConfig.AppConfig.ServerPort = this.integerUpDownServerPort.Value ?? DrateNoConfig.AppConfig.ServerPort;
                DrateNoConfig.AppConfig.ReloadDataTime = this.integerUpDownReLoadTime.Value ?? DrateNoConfig.AppConfig.ReloadDataTime;
                DrateNoConfig.AppConfig.CheckUpdate = this.checkBoxAutoUpdate.IsChecked.Value;
                DrateNoConfig.AppConfig.AutoLoadTabTip = this.checkBoxTabTip.IsChecked.Value;
                DrateNoConfig.AppConfig.AutoRunServer = this.checkBoxAutoRunServer.IsChecked.Value;
                DrateNoConfig.AppConfig.DelayTime = this.integerUpDownDelayTime.Value ?? DrateNoConfig.AppConfig.DelayTime;
                DrateNoConfig.AppConfig.SearchThreshold = this.integerUpDownSearchThreshold.Value ?? DrateNoConfig.AppConfig.SearchThreshold;
            }
        }

        /// <summary>
        /// 扩展
        /// </summary>
        private void InitExtension()
        {
            // Shows the selected plugin's description; when the selection is cleared, the last
            // text stays.
            this.dataGridExtExtension.SelectionChanged += (ss, ee) =>
                {
                    if (this.dataGridExtExtension.SelectedItem == null) return;
                    var item = this.dataGridExtExtension.SelectedItem as PluginInfo;
                    this.textBlockExtension.Text = item.Description;
                };

            // Clicking the label opens the extension page with Process.Start.
            this.labelExtension.MouseDown += (ss, ee) => System.Diagnostics.Process.Start("http://www.vendor.example/extension/default.html");
        }

        #region 初始化 用户配置
        private void InitUserVar()
        {
            // Flag names come from Enum.GetNames in declaration order. ScheduleSFlagChanged and
            // ScheduleSImageClick treat selected index 0 to 3 as image slots 0 to 3.
            this.comboBoxScheduleSFlag.ItemsSource = System.Enum.GetNames(typeof(ELLADOR.Data.Table.ScheduleS.EnumFlag));
            // The built-in language always comes first, followed by the file name of each .lng
            // file in the language directory, without its path.
            this.comboBoxLanguage.Items.Add("简体中文");
            var langFiles = System.IO.Directory.GetFiles(DbDefine.langDir, "*.lng", System.IO.SearchOption.TopDirectoryOnly);
            foreach (var item in langFiles)
            {
                this.comboBoxLanguage.Items.Add(System.IO.Path.GetFileName(item));//取文件名
            }
        }

        /// <summary>
        /// Fills or saves per-user settings; the init branch also wires the extension grid through
        /// InitExtension.
        /// </summary>
        private void InitUserConfig(bool init)
        {
            if (init)
            {
                this.checkBoxScheduleS.IsChecked = DrateNoConfig.UserConfig.ScheduleSUseImageForFlag;
                this.checkBoxMessage.IsChecked = DrateNoConfig.UserConfig.ShowMessageWindow;
                this.integerUpDownAlertTimeByUserConfig.Value = DrateNoConfig.UserConfig.AlertTime;
                this.checkBoxSynchronousData.IsChecked = DrateNoConfig.UserConfig.SynchronousData;
                this.textBoxSmtpAddress.Text = DrateNoConfig.UserConfig.EmailSmtp;
                this.textBoxEmailName.Text = DrateNoConfig.UserConfig.EmailName;
                // The company email is filled here as well as in InitDatabase, so the box holds
                // the stored value even when the database tab is hidden. Save compares this box
                // with sysConfig.CompanyEmail.
                this.textBoxCompanyEmail.Text = sysConfig.CompanyEmail;
                this.passwordBoxEmailPwd.Password = DrateNoConfig.UserConfig.EmailPwd;
                this.checkBoxEmailSsl.IsChecked = DrateNoConfig.UserConfig.EmailSsl;
                this.integerUpDownPort.Value = DrateNoConfig.UserConfig.EmailPort;
                // The price choice is stored as the combo index, and saved back the same way.
                this.comboBoxUserProductPrice.SelectedIndex = DrateNoConfig.UserConfig.ProductPrice;
                // If the stored language is not among the items, nothing is selected, and saving
                // then keeps the stored language.
                this.comboBoxLanguage.SelectedItem = DrateNoConfig.UserConfig.Language;//登录系统语言

                // BrushString is parsed as a color string; the save branch writes the picker's
                // color text back to it.
                this.colorPickerAlternatingRowBackground.SelectedColor = (Color)ColorConverter.ConvertFromString(DrateNoConfig.AppConfig.BrushString);

                InitExtension();
            }
            else
            {
                DrateNoConfig.UserConfig.ScheduleSUseImageForFlag = this.checkBoxScheduleS.IsChecked.Value;
                DrateNoConfig.UserConfig.ShowMessageWindow = this.checkBoxMessage.IsChecked.Value;
                DrateNoConfig.UserConfig.AlertTime = this.integerUpDownAlertTimeByUserConfig.Value ?? DrateNoConfig.UserConfig.AlertTime;
                DrateNoConfig.UserConfig.SynchronousData = this.checkBoxSynchronousData.IsChecked.Value;
                DrateNoConfig.UserConfig.EmailSmtp = this.textBoxSmtpAddress.Text;
                DrateNoConfig.UserConfig.EmailName = this.textBoxEmailName.Text;
                DrateNoConfig.UserConfig.EmailPwd = this.passwordBoxEmailPwd.Password;
                DrateNoConfig.UserConfig.EmailSsl = this.checkBoxEmailSsl.IsChecked.Value;
                DrateNoConfig.UserConfig.EmailPort = this.integerUpDownPort.Value ?? DrateNoConfig.UserConfig.EmailPort;
                DrateNoConfig.UserConfig.ProductPrice = this.comboBoxUserProductPrice.SelectedIndex;

                // With no language selected, the stored language is left as it was.
                if (this.comboBoxLanguage.SelectedItem != null)
                    DrateNoConfig.UserConfig.Language = this.comboBoxLanguage.SelectedItem.ToString();

                DrateNoConfig.AppConfig.BrushString = this.colorPickerAlternatingRowBackground.SelectedColorText;
            }
        }

        private void InitUserEvent()
        {
            this.comboBoxScheduleSFlag.SelectionChanged += (ss, ee) => ScheduleSFlagChanged();
            this.buttonScheduleSImage.Click += (ss, ee) => ScheduleSImageClick();
            // Save is bound for every user, so the button works even when all restricted tabs are
            // hidden.
            this.buttonSave.Click += (ss, ee) => Save();
        }

        /// <summary>
        /// ScheduleS标志更改
        /// </summary>
        private void ScheduleSFlagChanged()
        {
            // Shows the image path stored for the selected flag, or the prompt text when that slot
            // is empty. An index outside 0 to 3 leaves the button as it is.
            switch (this.comboBoxScheduleSFlag.SelectedIndex)
            {
                case 0:
                    this.buttonScheduleSImage.Content = string.IsNullOrEmpty(DrateNoConfig.UserConfig.ScheduleImage0) ? "选择图片" : DrateNoConfig.UserConfig.ScheduleImage0;
                    break;
                case 1:
                    this.buttonScheduleSImage.Content = string.IsNullOrEmpty(DrateNoConfig.UserConfig.ScheduleImage1) ? "选择图片" : DrateNoConfig.UserConfig.ScheduleImage1;
                    break;
                case 2:
                    this.buttonScheduleSImage.Content = string.IsNullOrEmpty(DrateNoConfig.UserConfig.ScheduleImage2) ? "选择图片" : DrateNoConfig.UserConfig.ScheduleImage2;
                    break;
                case 3:
                    this.buttonScheduleSImage.Content = string.IsNullOrEmpty(DrateNoConfig.UserConfig.ScheduleImage3) ? "选择图片" : DrateNoConfig.UserConfig.ScheduleImage3;
                    break;
            }
        }

        /// <summary>
        /// ScheduleS图片按钮
        /// </summary>
        private void ScheduleSImageClick()
        {
            // The button shows the chosen file, which is then stored in the slot of the selected
            // flag. If no flag is selected, the path is shown but stored nowhere.
            this.buttonScheduleSImage.Content = FileTools.GetFile(true, ".jpg", ".bmp", ".gif", ".png");
            switch (this.comboBoxScheduleSFlag.SelectedIndex)
            {
                case 0:
                    DrateNoConfig.UserConfig.ScheduleImage0 = this.buttonScheduleSImage.Content.ToString();
                    break;
                case 1:
                    DrateNoConfig.UserConfig.ScheduleImage1 = this.buttonScheduleSImage.Content.ToString();
                    break;
                case 2:
                    DrateNoConfig.UserConfig.ScheduleImage2 = this.buttonScheduleSImage.Content.ToString();
                    break;
                case 3:
                    DrateNoConfig.UserConfig.ScheduleImage3 = this.buttonScheduleSImage.Content.ToString();
                    break;
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void Save()
        {
            // Validation applies only to users who can read database configuration. The email must
            // be non-empty and contain both @ and a dot; failing either shows the message, and
            // nothing is saved.
            if (UserS.LoginUser.GetAuthority("数据库配置") >= Authority.ReadOnly && (string.IsNullOrEmpty(this.textBoxCompanyEmail.Text) || !this.textBoxCompanyEmail.Text.Contains("@") || !this.textBoxCompanyEmail.Text.Contains(".")))
            {
                MessageWindow.Show("电子邮箱不能为空");
            }
            else
            {
                // When the company email or the user's email name differs from the stored value,
                // the new company email is stored and the box is cleared. The empty box later in
                // this method is what starts the mail send.
                if (this.textBoxCompanyEmail.Text != this.sysConfig.CompanyEmail || this.textBoxEmailName.Text != DrateNoConfig.UserConfig.EmailName)//用户电子邮箱被更改
                {
                    this.sysConfig.CompanyEmail = this.textBoxCompanyEmail.Text;
                    this.textBoxCompanyEmail.Clear();//清空电子邮箱
                }

                var login = UserS.LoginUser;
                // Writing back needs Edit authority, which is higher than the ReadOnly needed just
                // to see the tab.
                if (login.GetAuthority("数据库配置") >= Authority.Edit)
                {
                    InitDatabase(false);
                    InitModel(false);

                    // Runs after InitModel(false), so any offline POS mode above 0 forces
                    // NegativeSales on, overriding the check box value just saved.
                    if (ELLADOR.Data.Table.SysConfig.SysConfigParams.PosOfflineMode > 0)
                        ELLADOR.Data.Table.SysConfig.SysConfigParams.NegativeSales = true;

                    // One Update persists both the database and the module settings.
                    this.sysConfig.Update();
                }

                if (login.GetAuthority(DataTableText.系统配置) >= Authority.Edit)
                {
                    InitAppConfig(false);
                    // App settings are written to the application config file only for users with
                    // Edit on system configuration.
                    ConfigSerializer.SaveConfig(DrateNoConfig.AppConfig, DbDefine.appConfigFile, true);
                }

                // User preferences are copied back for every user.
                InitUserConfig(false);

                if (string.IsNullOrEmpty(this.textBoxCompanyEmail.Text))
                {
                    // The mail helper is built from the user email settings just saved.
                    var util = new ELLADOR.Data.Utility { EmailSmtp = DrateNoConfig.UserConfig.EmailSmtp, EmailPort = DrateNoConfig.UserConfig.EmailPort, EmailSsl = DrateNoConfig.UserConfig.EmailSsl, EmailPwd = DrateNoConfig.UserConfig.EmailPwd };
                    Action<string> action = util.SendMail;
                    // BeginInvoke runs SendMail on a thread-pool thread with the email name as its
                    // argument and no callback, so the window closes without waiting for the mail.
                    action.BeginInvoke(this.textBoxEmailName.Text, null, null);//发送邮件
                }

                this.Close();
            }
        }
        #endregion

        #region 初始化 用户
        /* 
         * 用户组
         */
        /// <summary>
        /// 初始化 菜单
        /// </summary>
        private void InitContextMenu()
        {
            // The group list's menu offers add, edit and delete; the user list's menu offers only
            // add and edit.
            var cmGroup = new ContextMenu();
            var miAdd = new MenuItem();
            miAdd.Header = "新增用户组";
            miAdd.Click += (ss, ee) => { NewOperatorGroup(); };
            cmGroup.Items.Add(miAdd);
            var miEdit = new MenuItem();
            miEdit.Header = "编辑用户组";
            miEdit.Click += (ss, ee) => { EditOperatorGroup(); };
            cmGroup.Items.Add(miEdit);
            var miDel = new MenuItem();
            miDel.Header = "删除用户组";
            miDel.Click += (ss, ee) => { DeleteOperatorGroup(); };
            cmGroup.Items.Add(miDel);
            this.listBoxGroup.ContextMenu = cmGroup;

            var cmUser = new ContextMenu();
            var miAddUser = new MenuItem();
            miAddUser.Header = "新增用户";
            miAddUser.Click += (ss, ee) => { NewOperator(); };
            cmUser.Items.Add(miAddUser);
            var miEditUser = new MenuItem();
            miEditUser.Header = "编辑用户";
            miEditUser.Click += (ss, ee) => { EditOperator(); };
            cmUser.Items.Add(miEditUser);
            this.listViewUser.ContextMenu = cmUser;
        }

        private void InitOperatorVar()
        {
            // Both lists show Name and use Id as SelectedValue, which ChangeOperatorGroup casts to
            // long.
            this.listViewUser.DisplayMemberPath = "Name";
            this.listViewUser.SelectedValuePath = "Id";

            this.listBoxGroup.DisplayMemberPath = "Name";
            this.listBoxGroup.SelectedValuePath = "Id";
            // groupS is an ObservableCollection, so a group added by NewOperatorGroup appears
            // without rebinding.
            this.listBoxGroup.ItemsSource = this.groupS;

            InitContextMenu();
            InitOperatorEvent();
        }

        private void InitOperatorEvent()
        {
            // Picking a group loads its users, picking a user rebuilds their permission lists, and
            // the permission button saves them for that user.
            this.listBoxGroup.SelectionChanged += (ss, ee) => ChangeOperatorGroup();
            this.listBoxGroup.MouseDoubleClick += (ss, ee) => EditOperatorGroup();
            this.listViewUser.MouseDoubleClick += (ss, ee) => EditOperator();
            this.listViewUser.SelectionChanged += (ss, ee) => InitOperatorAuthority();
            this.buttonAuthority.Click += (ss, ee) => SaveOperatorAuthority();
        }

        /// <summary>
        /// 更改选择的用户组
        /// </summary>
        private void ChangeOperatorGroup()
        {
            if (this.listBoxGroup.SelectedItem != null)
            {
                // The chosen Id is kept so that adding or editing a user can reload the same
                // group's users.
                this.selectedGroupId = (long)this.listBoxGroup.SelectedValue;
                this.listViewUser.ItemsSource = ELLADOR.Data.Table.UserS.GetList(this.selectedGroupId);
            }
        }

        private void NewOperatorGroup()
        {
            var wgroup = new GroupS.MainWindow();
            wgroup.Init(ELLADOR.Data.Table.GroupS.EnumFlag.操作员分类, null);
            wgroup.ShowDialog();
            // Only a group actually created in the dialog, reported through NewGroupS, is added to
            // the list.
            if (wgroup.NewGroupS != null) this.groupS.Add(wgroup.NewGroupS);
        }

        private void EditOperatorGroup()
        {
            if (this.listBoxGroup.SelectedItem == null) return;
            var wgroup = new GroupS.MainWindow();
            wgroup.Init(ELLADOR.Data.Table.GroupS.EnumFlag.操作员分类, this.listBoxGroup.SelectedItem as ELLADOR.Data.Table.GroupS);
            // The selected group object is passed to the dialog; this method does not reload the
            // list afterwards.
            wgroup.ShowDialog();
        }

        private void DeleteOperatorGroup()
        {
            if (this.listBoxGroup.SelectedItem == null) return;
            ELLADOR.Data.Table.GroupS group = (ELLADOR.Data.Table.GroupS)this.listBoxGroup.SelectedItem;
            // The ZuoFei status is shown as text; the group stays in the list box.
            MessageWindow.Show(group.ZuoFei().ToString());
        }
        /* 
         * 用户组 End
         *
         * 用户
         */
        private void NewOperator()
        {
            var wuser = new WindowUser();
            // Init(null) opens the user dialog for a new user.
            wuser.Init(null);
            wuser.ShowDialog();
            // After the modal dialog closes, the users of the last selected group are reloaded so
            // a new user shows up.
            this.listViewUser.ItemsSource = ELLADOR.Data.Table.UserS.GetList(this.selectedGroupId);
        }

        private void EditOperator()
        {
            if (this.listViewUser.SelectedItem == null) return;
            var wuser = new WindowUser();
            wuser.Init(this.listViewUser.SelectedItem as ELLADOR.Data.Table.UserS);
            wuser.ShowDialog();
            this.listViewUser.ItemsSource = ELLADOR.Data.Table.UserS.GetList(this.selectedGroupId);
        }

        private void DeleteOperator()
        {
            if (this.listViewUser.SelectedItem == null) return;
            MessageWindow.Show(((ELLADOR.Data.Table.UserS)this.listViewUser.SelectedItem).ZuoFei().ToString());
        }

        /// <summary>
        /// 用户切换
        /// </summary>
        private void InitOperatorAuthority()
        {
            if (this.listViewUser.SelectedItem == null) return;
            ELLADOR.Data.Table.UserS row = this.listViewUser.SelectedItem as ELLADOR.Data.Table.UserS;

            // All three permission lists are cleared first, so an 操作员 user shows empty lists with
            // the save button disabled.
            this.uCauthoritySystem.Items.Clear();
            this.uCauthorityPos.Items.Clear();
            this.uCauthorityReport.Items.Clear();

            if (row.Flag == ELLADOR.Data.Table.UserS.EnumFlag.操作员)//supervisor
            {
                this.buttonAuthority.IsEnabled = false;
            }
            else
            {
                this.buttonAuthority.IsEnabled = true;

                // Each SearchAuthority call appends a run of DataTableText values. The base ranges
                // always apply, and each enabled module adds its own ranges.
                System.Collections.Generic.List<DataTableText> listSystem = new System.Collections.Generic.List<DataTableText>();
                System.Collections.Generic.List<DataTableText> listReport = new System.Collections.Generic.List<DataTableText>();
                SearchAuthority(DataTableText.系统配置, DataTableText.房间类型, listSystem);//系统配置~房间类型
                SearchAuthority(DataTableText.会员积分排行表, DataTableText.维修记录表, listReport);//会员积分排行表~维修记录表
                SearchAuthority(DataTableText.商品出入库明细表, DataTableText.商品实时库存表, listReport);//商品出入库明细表~商品实时库存表
                SearchAuthority(DataTableText.商品毛利表, DataTableText.营业额, listReport);//商品毛利表~营业额

                if (this.sysConfig.UsePurchaseOrderS)
                {
                    SearchAuthority(DataTableText.可采购商品, DataTableText.自动补货, listSystem);//可采购商品~自动补货
                    SearchAuthority(DataTableText.采购统计表, DataTableText.采购价格变动情况表, listReport);//采购统计表~采购价格变动情况表
                }

                if (this.sysConfig.UseStoreS)
                {
                    SearchAuthority(DataTableText.仓库商品, DataTableText.盘点单, listSystem);//仓库商品~盘点单
                }

                if (this.sysConfig.UseSalesOrderS)
                {
                    SearchAuthority(DataTableText.可销售商品, DataTableText.赠品出库单, listSystem);//可销售商品~赠品出库单
                    SearchAuthority(DataTableText.销售统计表, DataTableText.销售价格变动情况表, listReport);//销售统计表~销售价格变动情况表
                }

                if (this.sysConfig.UsePos)
                {
                    SearchAuthority(DataTableText.POS机器号, DataTableText.连锁门店, listSystem);//POS机器号~连锁门店
                    SearchAuthority(DataTableText.交班明细表, DataTableText.零售明细表, listReport);//交班明细表~零售明细表
                    // POS permissions use the names of PosS.EnumAuthority, not DataTableText
                    // values, and are filled only when POS is in use.
                    this.uCauthorityPos.Init(row, true, System.Enum.GetNames(typeof(ELLADOR.Data.Table.PosS.EnumAuthority)));
                }

                if (this.sysConfig.UseAfterSaleServiceS)
                {
                    SearchAuthority(DataTableText.客户报修, DataTableText.服务评价, listSystem);//客户报修~服务评价
                    SearchAuthority(DataTableText.售后统计表, DataTableText.故障库, listReport);//售后统计表~故障库
                }

                if (this.sysConfig.UsePayS)
                {
                    SearchAuthority(DataTableText.支付方式, DataTableText.可收支单据, listSystem);//支付方式~可收支单据
                    SearchAuthority(DataTableText.账户余额表, DataTableText.发票明细表, listReport);//账户余额表~发票明细表
                }

                if (this.sysConfig.UseItDbS)
                    SearchAuthority(DataTableText.浏览数据, DataTableText.标记, listSystem);//浏览数据~标记

                if (this.sysConfig.UseProjectS)
                    SearchAuthority(DataTableText.项目列表, DataTableText.任务类型, listSystem);//项目列表~任务类型

                if (this.sysConfig.UseCarS)
                {
                    SearchAuthority(DataTableText.车辆档案, DataTableText.投保记录, listSystem);//车辆档案~投保记录
                    // Start and end are equal, so this adds the single value 车辆成本.
                    SearchAuthority(DataTableText.车辆成本, DataTableText.车辆成本, listReport);//车辆成本
                }

                if (this.sysConfig.UseWuLiuS)
                    SearchAuthority(DataTableText.物流公司, DataTableText.批发物流跟踪, listSystem);//物流公司~批发物流跟踪

                this.uCauthoritySystem.Init(row, false, listSystem.ToArray());//系统
                this.uCauthorityReport.Init(row, true, listReport.ToArray());//报表
                // System and report lists are enabled only for 系统管理用户, and the POS list only for
                // POS操作员; for any other flag these lists stay disabled.
                this.uCauthorityReport.IsEnabled = row.Flag == ELLADOR.Data.Table.UserS.EnumFlag.系统管理用户;//报表管理用户
                this.uCauthoritySystem.IsEnabled = this.uCauthorityReport.IsEnabled;//系统
                this.uCauthorityPos.IsEnabled = row.Flag == ELLADOR.Data.Table.UserS.EnumFlag.POS操作员;//终端为POS功能用户
            }
        }

        /// <summary>
        /// 保存权限
        /// </summary>
        private void SaveOperatorAuthority()
        {
            if (this.listViewUser.SelectedItem == null) return;
            ELLADOR.Data.Table.UserS row = (ELLADOR.Data.Table.UserS)this.listViewUser.SelectedItem;
            // Permissions are rebuilt from scratch out of the three lists, so any entry not shown
            // in a list is removed from the user before UpdateAuthority is called and its status
            // shown.
            row.Authority.Clear();
            foreach (UC.UCauthority.Authority item in this.uCauthoritySystem.Items)
            {
                row.Authority.Add(item.DataTableText, item.EA);
            }
            foreach (UC.UCauthority.Authority item in this.uCauthorityReport.Items)
            {
                row.Authority.Add(item.DataTableText, item.EA);
            }
            foreach (UC.UCauthority.Authority item in this.uCauthorityPos.Items)
            {
                row.Authority.Add(item.DataTableText, item.EA);
            }

            MessageWindow.Show(row.UpdateAuthority().ToString());
        }

        /// <summary>
        /// 查找权限
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="list"></param>
        private void SearchAuthority(DataTableText start, DataTableText end, System.Collections.Generic.List<DataTableText> list)
        {
            // Walks the enum from start to end inclusive, relying on DataTableText declaration
            // order. A start equal to end adds one value, and a start after end adds nothing.
            for (var dt = start; dt <= end; dt++)
                list.Add(dt);
        }
        #endregion
    }
}
