/*
 * A WPF point-of-sale sale page. It takes product searches from a keypad and text box, adds
 * products from a double-click on the product panel, and shows order lines bound to
 * App.Order.ProductSList. Every change to an order line goes out through the EditProduct event,
 * and CalcMoney then writes the rounded line total into the pay box, whose ValueChanged refreshes
 * the change label. The quantity, price and customer buttons set a one-shot mode that
 * ButtonOKClick uses and Clear resets. SaleToPay raises Saled and then runs Pay, which checks the
 * amount before raising Payed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DrateNo.Utility.Configuration;
using ELLADOR.Data.Table;
using ProductS.UC;
using DrateNo.Utility.UC;
using DrateNo.Utility.UC.PagePanel;
using static ELLADOR.Data.Table.SysConfig;
using System.Collections.ObjectModel;
using DrateNo.Utility;
using System.Diagnostics;

namespace POS.Templete.WuJinTemplete
{
    using ProductS = ELLADOR.Data.Table.ProductS;
    using StoreS = ELLADOR.Data.Table.StoreS;
    using GroupS = ELLADOR.Data.Table.GroupS;

    /// <summary>
    /// PageSale.xaml 的交互逻辑
    /// </summary>
    public partial class PageSale : Page, ISaleTemplete, IPayTemplete
    {
        /// <summary>
        /// Member names must match the Content text of the mode buttons exactly, because SelectMode
        /// turns that text into a value with Enum.Parse; NULL means input is treated as a product
        /// search.
        /// </summary>
        private enum EnumMode
        {
            NULL,
            数量,
            价格,
            客户
        }

        /// <summary>
        /// A one-shot mode chosen by a mode button; ButtonOKClick, SaleToPay and Clear reset it to
        /// NULL.
        /// </summary>
        private EnumMode mode = EnumMode.NULL;
        /// <summary>
        /// Products for the panel's home page; InitData fills it from configured IDs or from the
        /// first products for the store.
        /// </summary>
        private ObservableCollection<ProductS> customProductSList = new ObservableCollection<ProductS>();

        /// <summary>
        /// The page never edits the order list itself; changes and payment go out through these
        /// events, and each button handler checks its own event for a subscriber, except
        /// EditProduct and Saled.
        /// </summary>
        public event dSaleToPayEvent Saled;
        public event dZengSong ZengSong;
        public event dEditProduct EditProduct;
        public event dNoParams JiaoBan;
        public event dGuaDan GuaDan;
        public event dNoParams TuiHuo;
        public event dPayToSaleEvent Payed;

        public PageSale()
        {
            InitializeComponent();
            // In the designer, App-dependent setup is skipped so the page can render.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            InitVar();
            InitEvent();
        }

        private void InitVar()
        {
            this.Background = App.BackgroundBrush;
            this.Foreground = App.ForegroundBrush;
            // Only Control children get the app brushes, and the customer name element is skipped
            // so it keeps its own colors.
            foreach (var item in mainGrid.Children)
            {
                if (item as Control != null)
                {
                    if ((item as Control).Name == "textBlockCorS") continue;
                    (item as Control).Background = App.BackgroundBrush;
                    (item as Control).Foreground = App.ForegroundBrush;
                }
            }
            this.labelCashboxMoney.Foreground = App.ForegroundBrush;
            this.productSListInfo1.Background = Brushes.Green;
            this.productSListInfo1.Foreground = this.Foreground;
            this.productSListInfo1.ShowBodyContexMenu = false;
            this.productSListInfo1.ShowAverage = false;
            this.productSListInfo1.EnableText = string.Empty;
            this.productSListInfo1.CanUserAddRows = false;
            this.productSListInfo1.CanSelectProduct = false;
            this.productSListInfo1.SelectionUnit = DataGridSelectionUnit.FullRow;

            // The order list accepts every product type.
            this.productSListInfo1.SetProductSType = global::ProductS.GetProductS.EnumProductS.全部;

            this.uCPagePanel1.HideLieBiao = true;
            this.uCPagePanel1.Background = Background;
            this.uCPagePanel1.Foreground = Foreground;
            this.uCPagePanel1.FontSize = DrateNoConfig.AppConfig.PosProductFontSize;
        }
        private void InitEvent()
        {
            // Because CalcMoney sets this value, every total change also refreshes the change
            // label through ChangeMoney.
            this.doubleUpDownPay.ValueChanged += (ss, ee) => ChangeMoney();
            this.textBoxInput.KeyDown += new KeyEventHandler(textBoxInput_KeyDown);
            this.uCPagePanel1.ItemDoubleClick += new UCPagePanel.dDoubleClickItem((ee) => UCPagePanelItemDoubleClick(ee));
            this.buttonSaled.Click += (ss, ee) => SaleToPay();
            this.buttonQuantity.Click += (ss, ee) => SelectMode(this.buttonQuantity);
            this.buttonPrice.Click += (ss, ee) => SelectMode(this.buttonPrice);
            this.buttonVIP.Click += (ss, ee) => SelectMode(this.buttonVIP);
            this.buttonOK.Click += (ss, ee) => ButtonOKClick();

            // Keypad buttons append to the input box; the delete button clears the whole entry,
            // not one character.
            this.button0.Click += (ss, ee) => this.textBoxInput.AppendText("0");
            this.button1.Click += (ss, ee) => this.textBoxInput.AppendText("1");
            this.button2.Click += (ss, ee) => this.textBoxInput.AppendText("2");
            this.button3.Click += (ss, ee) => this.textBoxInput.AppendText("3");
            this.button4.Click += (ss, ee) => this.textBoxInput.AppendText("4");
            this.button5.Click += (ss, ee) => this.textBoxInput.AppendText("5");
            this.button6.Click += (ss, ee) => this.textBoxInput.AppendText("6");
            this.button7.Click += (ss, ee) => this.textBoxInput.AppendText("7");
            this.button8.Click += (ss, ee) => this.textBoxInput.AppendText("8");
            this.button9.Click += (ss, ee) => this.textBoxInput.AppendText("9");
            this.buttonDote.Click += (ss, ee) => this.textBoxInput.AppendText(".");
            this.buttonDelete.Click += (ss, ee) => this.textBoxInput.Clear();
            this.buttonRemoveRow.Click += (ss, ee) => RemoveProduct();
            this.buttonZengSong.Click += (ss, ee) => ZengSongClick();
            this.buttonGuaDan.Click += (ss, ee) => GuaDanNow();

            this.buttonNew.Click += (ss, ee) => NewOrder();
            this.buttonConfig.Click += (ss, ee) => App.SysConfig();
            this.buttonTuiHuo.Click += (ss, ee) => TuiHuoNow();
            this.buttonClose.Click += (ss, ee) => App.Close();
            this.buttonLogoff.Click += (ss, ee) => App.LogOff(true);

            this.buttonPayMode.Click += (ss, ee) => App.ChangedPayMode();
        }

        void textBoxInput_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter works the same as the OK button.
            if (e.Key == Key.Return)
                ButtonOKClick();
        }

        private void RemoveProduct()
        {
            // The selected line is sent out for removal, then the totals are recalculated.
            this.EditProduct(EnumEditProduct.移除, this.productSListInfo1.GetSelectedObject(), 1, 0);
            CalcMoney();
        }

        private void InitData()
        {
            // The panel gets the enabled product categories and all POS products for the store,
            // using an empty search string.
            this.uCPagePanel1.LoadData(GroupS.GetList(GroupS.EnumFlag.商品分类, GroupS.EnumEnable.普通),
                ProductS.GetListForPos(App.Pos.StoreSId, string.Empty));

            // With mode 0 the home page shows products from a configured comma-separated ID list,
            // for example "12,34" gives IDs 12 and 34; any other mode shows the first
            // PosProductSCount products.
            if (DrateNoConfig.AppConfig.PosProductSMode == 0)
            {
                if (!string.IsNullOrEmpty(DrateNoConfig.AppConfig.PosCustomProductS))
                {
                    List<long> goodsIds = new List<long>();
                    foreach (var item in (DrateNoConfig.AppConfig.PosCustomProductS.Split(',')))
                    {
                        // Each entry must be a valid long, or long.Parse throws.
                        goodsIds.Add(long.Parse(item));
                    }
                    // A null lookup result becomes an empty collection; an empty ID setting leaves
                    // the previous list in place.
                    this.customProductSList =
                        ProductS.GetListInStoreSById(App.Pos.StoreSId, goodsIds.ToArray()) ??
                        new ObservableCollection<ProductS>();
                }
                this.uCPagePanel1.HomeData = this.customProductSList;
            }
            else
            {
                this.customProductSList =
                ProductS.GetListForPos(App.Pos.StoreSId, DrateNoConfig.AppConfig.PosProductSCount);
                this.uCPagePanel1.HomeData = this.customProductSList;
            }
        }

        private void SelectMode(Button btn)
        {
            // The disabled button marks the active mode; Clear enables all three again, and if a
            // second mode button is pressed, the last one wins.
            btn.IsEnabled = false;
            this.mode = (EnumMode)Enum.Parse(typeof(EnumMode), btn.Content.ToString());
            this.textBoxInput.Focus();
        }

        private void SaleToPay()
        {
            // A sale with no lines is refused with a message.
            if (!this.productSListInfo1.HasItems)
            {
                MessageWindow.Show("商品列表不能为空");
                return;
            }
            // Any pending mode and input are cleared before payment starts.
            Clear();
            //进入付款模式
            if (this.Saled != null)
                Saled();
            App.OpenLed();
            // Pay may stop at its checks, in which case Payed is not raised.
            Pay();
        }

        private void ButtonOKClick()
        {
            Debug.Assert(this.EditProduct != null);
            switch (this.mode)
            {
                case EnumMode.数量:
                    //编辑当前选中行的数量
                    double quantity = 0;
                    double.TryParse(this.textBoxInput.Text, out quantity);
                    // Empty, unparsable or zero input counts as 1, and the sign is dropped, so
                    // "-3" sets quantity 3.
                    if (quantity == 0) quantity = 1;
                    this.EditProduct(EnumEditProduct.编辑数量, this.productSListInfo1.GetSelectedObject(), Math.Abs(quantity), 0);
                    break;
                case EnumMode.价格:
                    //编辑当前选中行的价格
                    double price = 0;
                    // An empty or unparsable entry leaves the line unchanged, and a negative entry
                    // is made positive.
                    if (double.TryParse(this.textBoxInput.Text, out price))
                        this.EditProduct(EnumEditProduct.编辑价格, this.productSListInfo1.GetSelectedObject(), 0, Math.Abs(price));
                    break;
                case EnumMode.客户:
                    // Customer mode searches with the typed text and does not search held orders.
                    GetCorS(this.textBoxInput.Text, false);
                    break;
                default:
                    // In search mode an empty entry adds nothing, but the common reset and total
                    // recalculation below still run.
                    if (string.IsNullOrEmpty(this.textBoxInput.Text)) break;
                    // Leading and trailing spaces are trimmed before the product lookup.
                    ProductS product = App.GetProductSBySearch(this.textBoxInput.Text.Trim());
                    if (product == null) MessageWindow.Show("商品不存在");
                    else
                    {
                        this.EditProduct(EnumEditProduct.添加, product, 1, 0);
                        this.productSListInfo1.SelectedIndex = 0;
                    }
                    // The first row is selected whenever the list has items, even when the search
                    // found nothing.
                    if (this.productSListInfo1.Count > 0)
                        this.productSListInfo1.SelectedIndex = 0;
                    break;
            }
            // After every OK the mode is reset, the input cleared and focused, and the totals
            // recomputed.
            Clear();
            this.textBoxInput.Focus();
            CalcMoney();
        }

        private void Clear()
        {
            this.mode = EnumMode.NULL;
            this.buttonQuantity.IsEnabled = true;
            this.buttonPrice.IsEnabled = true;
            this.buttonVIP.IsEnabled = true;
            this.textBoxInput.Clear();
        }

        void UCPagePanelItemDoubleClick(object item)
        {
            //双击商品,加入一个商品
            Debug.Assert(this.EditProduct != null, "商品编辑事件不能为空");
            ProductS product = item as ProductS;
            // Panel items are expected to be ProductS objects.
            Debug.Assert(product != null);
            // A panel product new to the order is reset to its price with a quantity of 1 before it
            // is added, so repeated double-clicks add one unit each.
            if (!this.productSListInfo1.ItemsSource.Contains(product))
            {
                product.InitPrice(null);
                product._TempQuantity = 1;
            }

            this.EditProduct(EnumEditProduct.添加, product, 1, 0);
            this.productSListInfo1.SelectedIndex = 0;
            if (this.productSListInfo1.Count > 0)
                this.productSListInfo1.SelectedIndex = 0;
            CalcMoney();
        }
        private void JiaoBanNow()
        {
            if (JiaoBan != null)
                JiaoBan();
        }
        private void GuaDanNow()
        {
            if (GuaDan == null) return;
            // A non-empty entry is passed on with both flags false; an empty entry sends the
            // second flag true and no text. The input is cleared afterwards in both cases.
            if (!string.IsNullOrEmpty(this.textBoxInput.Text))
                GuaDan(false, false, this.textBoxInput.Text);
            else
                GuaDan(false, true, null);
            this.textBoxInput.Clear();
        }
        private void TuiHuoNow()
        {
            if (TuiHuo != null)
                TuiHuo();
        }
        private void ZengSongClick()
        {
            if (ZengSong != null)
                ZengSong();
        }
        private void NewOrder()
        {
            // A fresh sale order replaces App.Order, and InitOrder rebinds the list and the
            // customer display to it.
            App.Order = new PosOrderS(PosOrderS.EnumFlag.POS销售单);
            InitOrder();
        }

        private void GetCorS(string searchText, bool searchInGuaDan)
        {
            // searchInGuaDan is passed to the search unchanged; the third argument is always false
            // here.
            CorS cors = App.GetCorSBySearch(searchText, searchInGuaDan, false);
            // The input is cleared even when no customer is found; the search then returns the
            // order's current customer, and the shown name is blanked only when it has none.
            this.textBoxInput.Clear();
            if (cors == null)
                this.textBlockCorS.Text = string.Empty;
            else
            {
                this.textBlockCorS.Text = cors.Name;
                // Only a found customer is written to the order's CorSId.
                App.Order.CorSId = cors.Id;
            }
        }

        private void CalcMoney()
        {
            // Sum of each line's _TempSum rounded to the configured decimal places, for example
            // 10.126 + 2 with 2 places gives 12.13; this becomes the default amount received.
            this.doubleUpDownPay.Value =
                Math.Round(productSListInfo1.ItemsSource.Sum(f => f._TempSum),
                SysConfigParams.DecimalPlaces);
            // The sum label shows the same rounded value as the pay box.
            this.labelSum.Content = this.doubleUpDownPay.Value;
        }

        private void ChangeMoney()
        {
            // An empty pay box counts as 0.
            double money = this.doubleUpDownPay.Value.HasValue ? this.doubleUpDownPay.Value.Value : 0;
            // Change is the amount received minus the order money, rounded; it shows 0 when not
            // positive, so paying 100 for 87.5 shows 12.5 and paying 80 shows 0.
            money = Math.Round(money - App.Order.Money, SysConfigParams.DecimalPlaces);
            this.labelBack.Content = (money > 0 ? money : 0);
        }
        public void Pay()
        {
            // Payment needs an amount that is at least the order money; otherwise a message is
            // shown and nothing is raised.
            if (!this.doubleUpDownPay.Value.HasValue)
            {
                MessageWindow.Show("请输入收款金额");
                return;
            }
            if (this.doubleUpDownPay.Value.Value < App.Order.Money)
            {
                MessageWindow.Show("注意", "收款金额低于账单金额.");
                return;
            }
            // With no Payed subscriber the method returns after the checks, without updating the
            // LED.
            if (this.Payed == null) return;
            //进入后台订单处理
            App.ShowLed(this.doubleUpDownPay.Value.ToString(), this.labelBack.Content.ToString());
            this.Payed(this.doubleUpDownPay.Value.Value, true);
        }
        public void Init()
        {
            this.labelCashboxMoney.Content = DrateNoConfig.AppConfig.PosCashboxMoney;
            // UI settings are read for the POS order table, and the mode is forced to 缩略图 for both
            // the list and the panel.
            UserUIparams uip = DrateNoConfig.UserConfig.GetUserUIparams(DataTableText.TABLE_PosOrderS_NAME);
            uip.Mode = UCPagePanel.EnumMode.缩略图;

            this.productSListInfo1.Init(uip);
            // PosProductShowMode 1 selects 模式3, 2 selects 模式2, and any other value selects 模式1.
            switch (DrateNoConfig.AppConfig.PosProductShowMode)
            {
                case 1: this.uCPagePanel1.Init(uip, PageListView.EnumModeTemplete.模式3); break;
                case 2: this.uCPagePanel1.Init(uip, PageListView.EnumModeTemplete.模式2); break;
                default: this.uCPagePanel1.Init(uip, PageListView.EnumModeTemplete.模式1); break;
            }
            // Each restricted button stays enabled for every authority level except None.
            this.buttonGuaDan.IsEnabled = UserS.LoginUser.GetAuthority(PosS.EnumAuthority.挂单) != UserS.EnumAuthority.None;
            this.buttonConfig.IsEnabled = UserS.LoginUser.GetAuthority(PosS.EnumAuthority.系统设置) != UserS.EnumAuthority.None;
            this.buttonTuiHuo.IsEnabled = UserS.LoginUser.GetAuthority(PosS.EnumAuthority.退货) != UserS.EnumAuthority.None;
            // Panel and home data load only after the controls have been configured.
            InitData();
        }
        public void InitOrder()
        {
            // With no current order nothing is bound and the customer display is left as it is.
            if (App.Order == null) return;
            this.productSListInfo1.ItemsSource = App.Order.ProductSList;
            // An empty search that includes held orders refreshes the customer name for the bound
            // order.
            GetCorS(string.Empty, true);
        }
        /// <summary>
        /// Write-only; the store is passed straight to the order list control.
        /// </summary>
        public StoreS StoreS { set { this.productSListInfo1.StoreS = value; } }
        public void OrderFinish(PosOrderS order)
        {
            // Once an order is finished, only the cash box amount is refreshed here.
            this.labelCashboxMoney.Content = DrateNoConfig.AppConfig.PosCashboxMoney;
        }
        public void GuaDanFinish(System.Collections.IList guaDanList)
        {
        }
        public void ProductCalcFinish()
        {
        }
    }
}
