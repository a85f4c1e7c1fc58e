/*
 * Runs a POS register inside one frame. Init checks that this machine is registered and usable,
 * restores the window and starts a 20-second timer, then ShowLogin picks a template and loads its
 * pages by type name. After login, Logined opens a shift and wires the sale page's events to
 * handlers that change the shared App.Order: adding lines, suspending and retrieving orders,
 * switching to returns, and marking gifts. Payed inserts the order, updates the cash box and
 * prints a receipt. NewOrder then replaces App.Order and tells the page to rebind.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.Print;
using ELLADOR.Data;
using ELLADOR.Data.Table;

namespace POS
{
    using ProductS = ELLADOR.Data.Table.ProductS;

    /// <summary>
    /// POS 主窗口：按 AppConfig.PosTempleteName 选用适合本机类型的模板，承载其登录页与销售页，
    /// 处理模板的事件（商品编辑、结账、挂单、退货、赠送、交班），完成订单并开始新单。
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// ShowLogin reads this list at each login. App.AllTemplete can replace it, and a
        /// replacement takes effect at the next login.
        /// </summary>
        private List<TempleteDefine> allTemplete = new List<TempleteDefine>();
        public List<TempleteDefine> AllTemplete
        {
            get { return allTemplete; }
            set { allTemplete = value; }
        }

        private TempleteDefine templete;
        /// <summary>
        /// salePage and sale are the same page object, and both are null while the login page is
        /// shown. TimedJiaoBan relies on that to stay idle before login.
        /// </summary>
        private Page salePage;
        private ISaleTemplete sale;
        /// <summary>挂起的订单</summary>
        private readonly List<PosOrderS> guaDanList = new List<PosOrderS>();
        /// <summary>付款方式：false 现金，true 记账（订单 IsPay 为 false）</summary>
        private bool onAccount = false;
        /// <summary>
        /// TimedJiaoBan compares the time to the minute, so three ticks per minute make sure the
        /// configured minute is not skipped.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(20) };
        /// <summary>
        /// MinValue means no timed handover has happened yet. The field is set to today's date so
        /// the handover runs at most once a day.
        /// </summary>
        private DateTime lastTimedJiaoBan = DateTime.MinValue;

        public MainWindow()
        {
            InitializeComponent();
            // Back entries are removed on every navigation, so the frame keeps no history of
            // earlier login, sale or pay pages.
            frame1.Navigated += (ss, ee) => { while (frame1.CanGoBack) frame1.RemoveBackEntry(); };
        }

        public void Init()
        {
            // 新机器首次启动时登记自己（PosShenHe 打开时须在工作区审核），只有普通状态的机器可用。
            App.Pos = PosS.GetOrInsert(DrateNoConfig.AppConfig.PosNO);
            if (App.Pos == null || App.Pos.Enable != PosS.EnumEnable.普通)
            {
                MessageWindow.Show("机器号 " + DrateNoConfig.AppConfig.PosNO + " 不存在、未审核或已停用.");
                Environment.Exit(0);
            }
            // All four templates have the retail flag, so ShowLogin finds a template only on a
            // machine whose Flag is 零售.
            allTemplete = new List<TempleteDefine>
            {
                new TempleteDefine { Text = "超市收银(键盘)", Name = "StoreTemplete", PosFlag = PosS.EnumFlag.零售, IsTouch = false },
                new TempleteDefine { Text = "触摸屏", Name = "TouchTemplete", PosFlag = PosS.EnumFlag.零售, IsTouch = true },
                new TempleteDefine { Text = "触摸屏简版", Name = "TouchTempleteS", PosFlag = PosS.EnumFlag.零售, IsTouch = true },
                new TempleteDefine { Text = "五金", Name = "WuJinTemplete", PosFlag = PosS.EnumFlag.零售, IsTouch = true },
            };
            var cfg = DrateNoConfig.AppConfig;
            if (cfg.PosFullScreen) { WindowStyle = WindowStyle.None; WindowState = WindowState.Maximized; }
            else { Left = cfg.PosLeft; Top = cfg.PosTop; Width = cfg.PosWidth; Height = cfg.PosHeight; }

            // Making this the application's main window means App.GetProductSBySearch can use it
            // as the owner of its selection dialog.
            Application.Current.MainWindow = this;
            Closed += (ss, ee) => Application.Current.Shutdown();
            timer.Tick += (ss, ee) => TimedJiaoBan();
            timer.Start();
            ShowLogin();
        }

        #region 登录
        /// <summary>
        /// 每次登录前重新读取模板与颜色，设置窗口的修改在注销后生效。没有登录页的模板用触摸屏模板的登录页。
        /// </summary>
        private void ShowLogin()
        {
            // Clearing the user and the sale page returns the window to a logged-out state before
            // the login page is shown.
            UserS.LoginUser = null;
            sale = null;
            salePage = null;
            var list = allTemplete.Where(f => f.PosFlag == App.Pos.Flag).ToList();
            // If no template matches the configured name, the first template for this machine's
            // flag is used. For a retail machine that is StoreTemplete.
            templete = list.FirstOrDefault(f => f.Name == DrateNoConfig.AppConfig.PosTempleteName) ?? list.FirstOrDefault();
            if (templete == null)
            {
                MessageWindow.Show("没有适用于 " + App.Pos.Flag + " 的模板");
                Environment.Exit(0);
            }
            var converter = new BrushConverter();
            App.BackgroundBrush = (Brush)converter.ConvertFromString(DrateNoConfig.AppConfig.PosBackgroundColor);
            App.ForegroundBrush = (Brush)converter.ConvertFromString(DrateNoConfig.AppConfig.PosForegroundColor);
            Background = App.BackgroundBrush;

            // CreatePage returns null when the template has no PageLogin type, and the as-cast
            // gives null when the page is not an ILoginTemplete. In both cases the touch-screen
            // login page is used.
            var login = (CreatePage("PageLogin") as ILoginTemplete) ?? new Templete.TouchTemplete.PageLogin();
            login.Logined += Logined;
            frame1.Navigate(login);
            ShowTitle();
        }

        private object CreatePage(string className)
        {
            // For example, template WuJinTemplete and class PageSale look up
            // POS.Templete.WuJinTemplete.PageSale in this assembly.
            var type = GetType().Assembly.GetType("POS.Templete." + templete.Name + "." + className);
            return type == null ? null : Activator.CreateInstance(type);
        }

        /// <summary>
        /// 登录后开班（设定钱箱金额）；同一收银员注销后再登录时沿用未交班的班次。
        /// </summary>
        private void Logined(UserS user, EnumMode mode)
        {
            UserS.LoginUser = user;
            DrateNoConfig.UserConfig = ConfigSerializer.LoadUserConfig(user.Id);
            App.Mode = mode;
            // A new shift is opened only when none is open or another cashier logs in. If the same
            // cashier logs back in, the open shift continues.
            if (App.CurrentShift == null || App.CurrentShift.UserSId != user.Id)
            {
                var jiaoBanWindow = new JiaoBanWindow { Owner = this };
                jiaoBanWindow.Init(true, false);
                jiaoBanWindow.ShowDialog();
                // If the dialog is cancelled, the login page stays and nobody is logged in.
                if (!jiaoBanWindow.Ensure)
                {
                    UserS.LoginUser = null;
                    return;
                }
                App.CurrentShift = new PosShiftS(user.Id);
            }
            SaveConfig();

            salePage = (Page)CreatePage("PageSale");
            sale = (ISaleTemplete)salePage;
            // A new sale page is created at each login, so its events are wired again here. Pages
            // that implement IPayTemplete also raise Payed themselves.
            sale.EditProduct += EditProduct;
            sale.Saled += Saled;
            sale.GuaDan += GuaDan;
            sale.TuiHuo += TuiHuo;
            sale.ZengSong += ZengSong;
            sale.JiaoBan += () => JiaoBan(false);
            var pay = sale as IPayTemplete;
            if (pay != null) pay.Payed += Payed;
            sale.StoreS = StoreS.GetList(null).FirstOrDefault(f => f.Id == App.Pos.StoreSId);
            sale.Init();
            // NewOrder gives the page a fresh order before it is shown. guaDanList is not cleared
            // at logoff, so orders suspended before logoff are handed back here.
            NewOrder();
            sale.GuaDanFinish(guaDanList);
            frame1.Navigate(salePage);
            ShowTitle();
        }
        #endregion

        #region 订单
        private void NewOrder()
        {
            // The order's flag follows the current mode, and it is stamped with this machine's
            // number and store.
            App.Order = new PosOrderS(App.Mode == EnumMode.退货模式 ? PosOrderS.EnumFlag.POS退货单 : PosOrderS.EnumFlag.POS销售单)
            {
                PosNO = App.Pos.PosNO,
                StoreSId = App.Pos.StoreSId,
            };
            sale.InitOrder();
        }

        /// <summary>
        /// 添加已有的商品时累加数量；新行按当前会员定价并放在首行。
        /// </summary>
        private void EditProduct(EnumEditProduct edit, ProductS product, double quantity, double price)
        {
            if (product == null) return;
            var list = App.Order.ProductSList;
            switch (edit)
            {
                case EnumEditProduct.添加:
                    // A quantity of zero or less is treated as 1.
                    if (quantity <= 0) quantity = 1;
                    // Only untagged lines are merged. For example, adding product 5 twice gives
                    // one line with quantity 2, but after that line is marked as a gift, the next
                    // add creates a new line.
                    var line = list.FirstOrDefault(f => f.Id == product.Id && f._Tag == null);
                    if (line != null)
                        line._TempQuantity += quantity;
                    else
                    {
                        product.InitPrice(App.Vip);
                        product._TempQuantity = quantity;
                        // New lines go first, so ZengSong, which uses the first line, acts on the
                        // product most recently added as a new line.
                        list.Insert(0, product);
                    }
                    break;
                case EnumEditProduct.移除:
                    list.Remove(product);
                    break;
                case EnumEditProduct.编辑数量:
                    product._TempQuantity = quantity;
                    break;
                case EnumEditProduct.编辑价格:
                    product._TempPrice = price;
                    break;
            }
            // The page recalculates after every kind of edit.
            sale.ProductCalcFinish();
        }

        /// <summary>
        /// 自带收银的模板（IPayTemplete）自己收款；其余模板显示收银页。
        /// </summary>
        private void Saled()
        {
            if (sale is IPayTemplete) return;
            var pay = new Templete.TouchTempleteS.PagePay();
            pay.Payed += Payed;
            // Cancelling returns to the sale page and leaves the order unchanged.
            pay.Cancel += (ss, ee) => frame1.Navigate(salePage);
            frame1.Navigate(pay);
        }

        /// <summary>
        /// 保存订单（离线时存入本地库，由数据交换器上传），更新钱箱，打印小票，开始新单。
        /// </summary>
        private void Payed(double payMoney, bool isPayed)
        {
            var order = App.Order;
            // An on-account sale needs a real customer, not the default POS customer.
            if (onAccount && order.CorSId == DbDefine.posUserId)
            {
                MessageWindow.Show("记账须选择客户");
                return;
            }
            // The order is stamped again because it may have come back from the suspended list or
            // changed mode since it was created.
            order.PosNO = App.Pos.PosNO;
            order.StoreSId = App.Pos.StoreSId;
            order.Flag = App.Mode == EnumMode.退货模式 ? PosOrderS.EnumFlag.POS退货单 : PosOrderS.EnumFlag.POS销售单;
            order.IsPay = isPayed && !onAccount;
            // The gift list is rebuilt from the lines tagged as gifts each time, so retrying after
            // a failed insert does not add the gifts twice.
            order.ZengSongList.Clear();
            foreach (var gift in order.ProductSList.Where(f => Equals(f._Tag, "赠送")))
                order.ZengSongList.Add(new ProductSInZengSongS { ProductSId = gift.Id, Quantity = gift._TempQuantity });
            var status = order.Insert();
            // On failure the order stays current, so it can be paid again.
            if (status != DataTableS.EnumDatabaseStatus.操作成功)
            {
                MessageWindow.Show(status.ToString());
                return;
            }
            if (order.IsPay)
                DrateNoConfig.AppConfig.PosCashboxMoney += order.Flag == PosOrderS.EnumFlag.POS销售单 ? order.Money : -order.Money;
            SaveConfig();

            // The copy count is looked up for the default printer. If that printer has no entry,
            // nothing is printed.
            var printer = DrateNoConfig.AppConfig.PrinterCount.FirstOrDefault(f => f.PrinterName == new PrinterSettings().PrinterName);
            for (int i = 0; printer != null && i < printer.PrintCount; i++)
                PrintForm.ShowPrint(order, DataTableText.POS单据, "POS单据.frx");

            sale.OrderFinish(order);
            NewOrder();
            // After payment on the separate pay page, the window returns to the sale page.
            if (frame1.Content != salePage) frame1.Navigate(salePage);
        }

        /// <summary>
        /// 挂单：有商品时以输入的文字为备注挂起当前单；取单：按备注或最后挂起的单取回。
        /// </summary>
        private void GuaDan(bool isTemp, bool addOrRemove, string note)
        {
            // A null note never matches a suspended order.
            var found = note == null ? null : guaDanList.FirstOrDefault(f => f.Note == note);
            // A note that matches a suspended order retrieves it even when a suspend was asked
            // for. For example, a second suspend with note A brings back the order suspended as A.
            if (addOrRemove || found != null)
            {
                // With no match, the order suspended last is retrieved.
                var order = found ?? guaDanList.LastOrDefault();
                if (order == null) { MessageWindow.Show("没有挂单"); return; }
                // Retrieval is refused while the current order has lines. An empty current order
                // is simply replaced.
                if (App.Order.ProductSList.Count > 0) { MessageWindow.Show("请先完成或挂起当前订单"); return; }
                guaDanList.Remove(order);
                App.Order = order;
                sale.InitOrder();
                sale.ProductCalcFinish();
            }
            else
            {
                if (App.Order.ProductSList.Count == 0) { MessageWindow.Show("当前订单没有商品"); return; }
                // The note becomes the key for retrieving this order later. An order with a null
                // note can only come back as the last one suspended.
                App.Order.Note = note;
                guaDanList.Add(App.Order);
                NewOrder();
            }
            sale.GuaDanFinish(guaDanList);
        }

        /// <summary>
        /// 在零售与退货模式间切换，当前单随之成为销售单或退货单。
        /// </summary>
        private void TuiHuo()
        {
            App.Mode = App.Mode == EnumMode.退货模式 ? EnumMode.零售模式 : EnumMode.退货模式;
            // The current order changes between a sale and a return along with the mode.
            App.Order.Flag = App.Mode == EnumMode.退货模式 ? PosOrderS.EnumFlag.POS退货单 : PosOrderS.EnumFlag.POS销售单;
            ShowTitle();
        }

        /// <summary>
        /// 赠送首行（刚加入的商品）：价格为 0，结账时记入赠送明细，批准人为当前收银员。
        /// </summary>
        private void ZengSong()
        {
            var product = App.Order.ProductSList.FirstOrDefault();
            if (product == null) return;
            // Tagged lines are neither merged by EditProduct nor repriced when App.Vip changes.
            product._Tag = "赠送";
            product._TempPrice = 0;
            App.Order.ZengSongUserSId = UserS.LoginUser.Id;
            sale.ProductCalcFinish();
        }

        public void ChangedPayMode()
        {
            // App.ChangedPayMode calls this only in retail mode.
            onAccount = !onAccount;
            ShowTitle();
        }
        #endregion

        #region 交班
        /// <summary>
        /// 交班后打印交班单（PosIsPrintJiaoBan）并回到登录页。
        /// </summary>
        private void JiaoBan(bool force)
        {
            if (App.CurrentShift == null) return;
            var jiaoBanWindow = new JiaoBanWindow { Owner = this };
            // force is true only for the timed handover.
            jiaoBanWindow.Init(false, force);
            jiaoBanWindow.ShowDialog();
            // If the handover is cancelled, the cashier stays logged in and the shift stays open.
            if (!jiaoBanWindow.Ensure) return;
            SaveConfig();
            if (DrateNoConfig.AppConfig.PosIsPrintJiaoBan)
                PrintForm.ShowPrint(App.CurrentShift, DataTableText.交班明细表, "交班单.frx");
            // Clearing the shift makes the next login open a new one.
            App.CurrentShift = null;
            ShowLogin();
        }

        /// <summary>
        /// 定时交班：到 PosJiaoBan（HHmm）时强制交班，每天一次。
        /// </summary>
        private void TimedJiaoBan()
        {
            string time = DrateNoConfig.AppConfig.PosJiaoBan;
            // For example, with PosJiaoBan set to 2230, a tick at 22:30:05 starts the handover,
            // and a tick at 22:30:25 is blocked because today is already recorded.
            if (string.IsNullOrEmpty(time) || sale == null || lastTimedJiaoBan == DateTime.Today || DateTime.Now.ToString("HHmm") != time) return;
            // The date is recorded before the modal dialog opens, because timer ticks still run
            // during ShowDialog. Cancelling therefore still uses up today's timed handover.
            lastTimedJiaoBan = DateTime.Today;
            JiaoBan(true);
        }
        #endregion

        public void CloseThis()
        {
            SaveConfig();
            Close();
        }

        public void LogOff(bool confirm)
        {
            if (confirm && MessageWindow.Show("注销", "确定注销当前用户?", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
            SaveConfig();
            ShowLogin();
        }

        private void ShowTitle()
        {
            // The title shows the machine number, then the user and mode once someone is logged
            // in, plus markers for on-account and offline.
            Title = "POS " + App.Pos.PosNO + (UserS.LoginUser == null ? "" : " " + UserS.LoginUser.Name + " " + App.Mode + (onAccount ? " 记账" : ""))
                + (App.OffLine ? " [离线]" : "");
        }

        private void SaveConfig()
        {
            var cfg = DrateNoConfig.AppConfig;
            // The window position and size are stored only in a normal, non-full-screen window, so
            // maximized or full-screen sizes never replace the saved position and size.
            if (WindowState == WindowState.Normal && !cfg.PosFullScreen)
            {
                cfg.PosLeft = Left; cfg.PosTop = Top; cfg.PosWidth = Width; cfg.PosHeight = Height;
            }
            ConfigSerializer.SaveConfig(cfg, DbDefine.appConfigFile, true);
        }
    }
}
