/*
 * A touch-screen sales page made of three parts: product tiles in a paged panel, a list of the
 * current order's lines, and a numeric keypad that types into a text box. A mode chosen with the
 * quantity, price or member buttons decides how ButtonOKClick uses the typed text: it edits the
 * selected line, looks up a member, or searches for a product and adds it. Requests to add, edit
 * or remove lines are raised through the EditProduct event. The mode field is state shared across
 * these methods, and Clear resets it after each confirm and before checkout. Init configures the
 * list and the panel and loads the tiles; InitOrder then binds the list to App.Order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using DrateNo.Utility;
using DrateNo.Utility.UC;
using DrateNo.Utility.Configuration;

using ELLADOR.Data.Table;
using static ProductS.GetProductS;

namespace POS.Templete.TouchTempleteS
{
    using GroupS = ELLADOR.Data.Table.GroupS;
    /// <summary>
    /// PageSale.xaml 的交互逻辑
    /// </summary>
    public partial class PageSale : Page, ISaleTemplete,IPayTemplete
    {
        /// <summary>
        /// Member names double as button captions, because SelectMode parses the caption text into
        /// this enum; NULL means plain product search.
        /// </summary>
        private enum EnumMode { NULL, 数量, 价格, 会员 }

        /// <summary>
        /// Current keypad mode, set by SelectMode and put back to NULL by Clear.
        /// </summary>
        private EnumMode mode = EnumMode.NULL;
        /// <summary>
        /// Tiles for the panel's home view, filled by InitData either from a configured id list or
        /// from a product count.
        /// </summary>
        private ObservableCollection<ELLADOR.Data.Table.ProductS> customProductSList = new ObservableCollection<ELLADOR.Data.Table.ProductS>();

        public event dSaleToPayEvent Saled;
        public event dZengSong ZengSong;
        public event dEditProduct EditProduct;
        public event dNoParams JiaoBan;
        public event dGuaDan GuaDan;
        public event dNoParams TuiHuo;
        public event dPayToSaleEvent Payed;

        /// <summary>
        /// InitVar must run after InitializeComponent because it styles named controls that the
        /// XAML creates.
        /// </summary>
        public PageSale()
        {
            InitializeComponent();
            InitVar();
            InitEvent();
        }

        private void InitVar()
        {
            this.Background = App.BackgroundBrush;
            this.Foreground = App.ForegroundBrush;

            // Only direct children of mainGrid that derive from Control get the theme brushes;
            // panels and other plain elements are skipped.
            foreach (UIElement uc in mainGrid.Children)
            {
                Control control = uc as Control;
                if (control != null)
                {
                    control.Background = App.BackgroundBrush;
                    control.Foreground = App.ForegroundBrush;
                }
            }

            productSListInfo1.Background = this.Background;
            productSListInfo1.Foreground = this.Foreground;
            productSListInfo1.ShowBodyContexMenu = false;
            productSListInfo1.ShowAverage = false;
            productSListInfo1.EnableText = String.Empty;
            productSListInfo1.CanUserAddRows = false;
            productSListInfo1.CanSelectProduct = false;
            productSListInfo1.SelectionUnit = DataGridSelectionUnit.FullRow;
            productSListInfo1.SetProductSType = EnumProductS.可销售商品;

            uCPagePanel1.HideLieBiao = true;
            uCPagePanel1.Background = this.Background;
            uCPagePanel1.Foreground = this.Foreground;
            uCPagePanel1.FontSize = DrateNoConfig.AppConfig.PosProductFontSize;
        }

        private void InitEvent()
        {
            textBoxInput.KeyDown += textBoxInput_KeyDown;

            this.uCPagePanel1.ItemDoubleClick += ee => UCPagePanelItemDoubleClick(ee);

            this.buttonSaled.Click += (ss, ee) => SaleToPay();
            this.buttonQuantity.Click += (ss, ee) => SelectMode(buttonQuantity);
            this.buttonPrice.Click += (ss, ee) => SelectMode(buttonPrice);
            this.buttonVIP.Click += (ss, ee) => SelectMode(buttonVIP);
            this.buttonOK.Click += (ss, ee) => ButtonOKClick();

            // Each press appends to the existing text, so a number is built one key at a time;
            // buttonDelete clears the whole entry, not one character.
            this.button0.Click += (ss, ee) => textBoxInput.AppendText("0");
            this.button1.Click += (ss, ee) => textBoxInput.AppendText("1");
            this.button2.Click += (ss, ee) => textBoxInput.AppendText("2");
            this.button3.Click += (ss, ee) => textBoxInput.AppendText("3");
            this.button4.Click += (ss, ee) => textBoxInput.AppendText("4");
            this.button5.Click += (ss, ee) => textBoxInput.AppendText("5");
            this.button6.Click += (ss, ee) => textBoxInput.AppendText("6");
            this.button7.Click += (ss, ee) => textBoxInput.AppendText("7");
            this.button8.Click += (ss, ee) => textBoxInput.AppendText("8");
            this.button9.Click += (ss, ee) => textBoxInput.AppendText("9");
            this.buttonDote.Click += (ss, ee) => textBoxInput.AppendText(".");
            this.buttonDelete.Click += (ss, ee) => textBoxInput.Clear();

            this.buttonRemoveRow.Click += (ss, ee) => RemoveProduct();

            this.buttonNew.Click += (ss, ee) => NewOrder();
            this.buttonConfig.Click += (ss, ee) => App.SysConfig();
            this.buttonClose.Click += (ss, ee) => App.Close();
            this.buttonLogoff.Click += (ss, ee) => App.LogOff(true);
        }

        /// <summary>
        /// Enter in the text box confirms exactly as buttonOK does.
        /// </summary>
        private void textBoxInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ButtonOKClick();
        }

        /// <summary>
        /// Raises a removal for the currently selected line, passing 1 and 0 as the event's numeric
        /// arguments.
        /// </summary>
        private void RemoveProduct()
        {
            EditProduct(EnumEditProduct.移除, this.productSListInfo1.GetSelectedObject(), 1,0);
        }

        private void InitData()
        {
            //商品
            this.uCPagePanel1.LoadData(GroupS.GetList(GroupS.EnumFlag.商品分类,GroupS.EnumEnable.普通), ELLADOR.Data.Table.ProductS.GetListForPos(App.Pos.StoreSId, String.Empty));

            // Mode 0 shows a hand-picked id list; any other value asks for the number of products
            // given by PosProductSCount.
            if (DrateNoConfig.AppConfig.PosProductSMode == 0)
            {
                //首页显示的点
                if (!String.IsNullOrEmpty(DrateNoConfig.AppConfig.PosCustomProductS))
                {
                    List<Int64> list = new List<Int64>();
                    // Every comma-separated token must be numeric, because Int64.Parse throws on
                    // an empty token such as the one a trailing comma in "12,40," produces.
                    foreach (String id in DrateNoConfig.AppConfig.PosCustomProductS.Split(','))
                        list.Add(Int64.Parse(id));
                    // A null lookup becomes an empty collection; when the id setting is empty,
                    // customProductSList keeps its earlier value.
                    customProductSList = ELLADOR.Data.Table.ProductS.GetListInStoreSById(App.Pos.StoreSId, list.ToArray()) ?? new ObservableCollection<ELLADOR.Data.Table.ProductS>();
                }
                this.uCPagePanel1.HomeData = customProductSList;
            }
            else
            {
                customProductSList = ELLADOR.Data.Table.ProductS.GetListForPos(App.Pos.StoreSId,DrateNoConfig.AppConfig.PosProductSCount);
                this.uCPagePanel1.HomeData = customProductSList;
            }
        }

        /// <summary>
        /// The pressed button is disabled to mark the active mode, and Clear re-enables all three.
        /// A caption of "数量" maps to EnumMode.数量; a caption that matches no member makes Enum.Parse
        /// throw.
        /// </summary>
        private void SelectMode(Button btn)
        {
            btn.IsEnabled = false;
            mode = (EnumMode)Enum.Parse(typeof(EnumMode), btn.Content.ToString());
        }

        /// <summary>
        /// An empty order is refused; otherwise the keypad state is reset, Saled is raised, and a
        /// new PagePay is shown inside the panel's frame.
        /// </summary>
        private void SaleToPay()
        {
            if (!this.productSListInfo1.HasItems)
            {
                MessageWindow.Show("商品列表不能为空");
                return;
            }

            Clear();

            if (Saled != null)
                Saled();

            PagePay pagePay = new PagePay();
            this.uCPagePanel1.Frame.Navigate(pagePay);
            // Both the payed and the cancel outcome return the panel to its previous view; only
            // this handler forwards the amount and flag to this page's Payed subscribers.
            pagePay.Payed += (double money, bool payed) =>
            {
                if (Payed != null)
                    Payed(money, payed);
                this.uCPagePanel1.ReturnLastViewState();
            };

            pagePay.Cancel += (ss, ee) =>
            {
                this.uCPagePanel1.ReturnLastViewState();
            };
        }

        private void ButtonOKClick()
        {
            Debug.Assert(EditProduct != null);

            Double quantity;
            Double price;
            switch (mode)
            {
                // The member lookup runs with searchInGuaDan set to false.
                case EnumMode.会员:
                    GetCorS(textBoxInput.Text, false);
                    break;
                case EnumMode.价格:
                    price = 0;
                    // An empty or malformed entry leaves the selected line's price unchanged.
                    if (double.TryParse(textBoxInput.Text,out price))
                        EditProduct(EnumEditProduct.编辑价格, productSListInfo1.GetSelectedObject(), 0, Math.Abs( price) );
                    break;
                case EnumMode.数量:
                    quantity = 0;
                    double.TryParse(textBoxInput.Text, out quantity);
                    // An empty or unparsable entry leaves quantity at 0, which becomes 1, so confirming
                    // with no digits sets the quantity to one; a typed "-3" is sent as 3 because
                    // of Math.Abs.
                    if (quantity == 0)
                        quantity = 1;
                    EditProduct(EnumEditProduct.编辑数量, productSListInfo1.GetSelectedObject(), Math.Abs(quantity), 0);
                    break;
                // In search mode the text is a product search term; empty text does nothing except
                // the final Clear.
                default:
                    if (String.IsNullOrEmpty(textBoxInput.Text))
                        break;
                    ELLADOR.Data.Table.ProductS product = App.GetProductSBySearch(textBoxInput.Text.Trim());
                    if (product == null)
                        MessageWindow.Show("商品不存在");
                    else
                    {
                        EditProduct(EnumEditProduct.添加, product, 1, 0);
                        productSListInfo1.SelectedIndex = 0;
                    }
                    // Whenever the list has rows, the selection moves to the first row, even after
                    // a failed search.
                    if (productSListInfo1.Count > 0)
                        productSListInfo1.SelectedIndex = 0;
                    break;
            }

            // The mode resets after every confirmation, so each quantity, price or member entry
            // needs its mode button pressed again.
            Clear();
            textBoxInput.Focus();
        }

        /// <summary>
        /// Returns the page to search mode with all three mode buttons enabled and an empty entry.
        /// </summary>
        private void Clear()
        {
            mode = EnumMode.NULL;
            this.buttonQuantity.IsEnabled = this.buttonPrice.IsEnabled = this.buttonVIP.IsEnabled = true;
            textBoxInput.Clear();
        }

        /// <summary>
        /// A tile double-click raises the quantity of a product that is already in the list by one;
        /// otherwise the product is added with quantity 1.
        /// </summary>
        private void UCPagePanelItemDoubleClick(Object item)
        {
            Debug.Assert(EditProduct != null, "商品编辑事件不能为空");
          
            var product = item as ELLADOR.Data.Table.ProductS;
            Debug.Assert(product != null);

            if (productSListInfo1.ItemsSource.Contains(product))
                EditProduct(EnumEditProduct.编辑数量, product, product._TempQuantity += 1, product._TempPrice);
            else
            {
                // A new line gets its price from InitPrice(null) and a temp quantity of 1, which
                // matches the quantity passed in the add.
                product.InitPrice(null);
                product._TempQuantity = 1;
                EditProduct(EnumEditProduct.添加, product, 1,0);
            }
            productSListInfo1.SelectedIndex = 0;
            if (productSListInfo1.Count > 0)
                productSListInfo1.SelectedIndex = 0;
        }

        /// <summary>
        /// Replaces App.Order with a fresh sales order, then rebinds the list and the member labels
        /// to it.
        /// </summary>
        private void NewOrder()
        {
            App.Order = new PosOrderS(PosOrderS.EnumFlag.POS销售单);
            InitOrder();
        }

        private void GetCorS(String searchText, Boolean searchInGuaDan)
        {
            // The text box is cleared; when no valid member is found the search returns the
            // order's current member, so the labels are emptied only when the order has none.
            var cor = App.GetCorSBySearch(searchText, searchInGuaDan, true);
            this.textBoxInput.Clear();
            if (cor == null)
            {
                this.labelVipNO.Content = String.Empty;
                this.labelRemainIntegral.Content = String.Empty;
            }
            else
            {
                this.labelVipNO.Content = cor.VipNO;
                this.labelRemainIntegral.Content = cor.VipRemainIntegral;
                // Only a found member is written to the order.
                App.Order.CorSId = cor.Id;
            }
        }

        #region [ ISaleTemplete ]

        /// <summary>
        /// Shows the cash box money, loads the user's saved UI parameters, initialises the list and
        /// the panel, enables or disables settings, and loads the tiles.
        /// </summary>
        public void Init()
        {
            this.labelCashboxMoney.Content = DrateNoConfig.AppConfig.PosCashboxMoney;

            UserUIparams uiParams = DrateNoConfig.UserConfig.GetUserUIparams(DataTableText.Pos零售商品编辑触摸屏简版);
            // The shared parameters are switched to thumbnail mode before both the list and the
            // panel are initialised with them.
            uiParams.Mode = UCPagePanel.EnumMode.缩略图;
            this.productSListInfo1.Init(uiParams);

            // Show modes 1 and 2 pick single-column templates; any other value falls back to the
            // two-column staggered template.
            switch (DrateNoConfig.AppConfig.PosProductShowMode)
            {
                case 1:
                    this.uCPagePanel1.Init(uiParams, DrateNo.Utility.UC.PagePanel.PageListView.EnumModeTemplete.模板3单列样式2);
                    break;
                case 2:
                    this.uCPagePanel1.Init(uiParams, DrateNo.Utility.UC.PagePanel.PageListView.EnumModeTemplete.模板2单列样式1);
                    break;
                default:
                    this.uCPagePanel1.Init(uiParams, DrateNo.Utility.UC.PagePanel.PageListView.EnumModeTemplete.模板1双列交错样式);
                    break;
            }

            // Settings stay available unless the login user has no authority for system
            // settings.
            this.buttonConfig.IsEnabled = UserS.LoginUser.GetAuthority(PosS.EnumAuthority.系统设置) != UserS.EnumAuthority.None;

            InitData();
        }

        /// <summary>
        /// Does nothing when there is no current order. The order's CorSId, as text, is used as the
        /// search term with searchInGuaDan set to true, so the member labels follow the order.
        /// </summary>
        public void InitOrder()
        {
            if (App.Order == null)
                return;
            this.productSListInfo1.ItemsSource = App.Order.ProductSList;
            GetCorS(App.Order.CorSId.ToString(), true);
        }

        /// <summary>
        /// Write-only; the value is passed on only to the line list.
        /// </summary>
        public ELLADOR.Data.Table.StoreS StoreS
        {
            set
            {
                this.productSListInfo1.StoreS = value;
            }
        }

        #endregion

        #region [ IPayTemplete ]

        /// <summary>
        /// When an order finishes, only the cash box figure is refreshed; the order argument is not
        /// read.
        /// </summary>
        public void OrderFinish(PosOrderS order)
        {
            labelCashboxMoney.Content = DrateNoConfig.AppConfig.PosCashboxMoney;
        }

        public void GuaDanFinish(System.Collections.IList guaDanList)
        {
            
        }

        public void ProductCalcFinish()
        {
            
        }

        #endregion
    }
}
