/*
 * Runs the touch-screen sales page. It styles the keypad and command buttons and wires them up,
 * loads product groups and a home product set into the paging panel, and binds the current order's
 * lines to the product grid. Keypad input works through a small mode state: the quantity, price or
 * member button sets the mode, and OK or Enter then applies the typed text to the selected line or
 * to the member, or, with no mode set, searches for a product and adds it. Line edits, payment,
 * hold, return, gift and shift actions are raised as events for the host to handle. The
 * constructor styles and wires the controls, Init applies settings, permissions and data, and
 * InitOrder rebinds after the order object is replaced.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ELLADOR.Data.Table;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.UC;
using DrateNo.Utility.UC.PagePanel;
using ELLADOR.Data;
using Xceed.Wpf.Toolkit;

namespace POS.Templete.TouchTemplete
{
    using GroupS = ELLADOR.Data.Table.GroupS;
    /// <summary>
    /// 销售界面[触摸屏版]
    /// </summary>
    public partial class PageSale : Page, ISaleTemplete
    {
        #region EnumMode 模式
        /// <summary>
        /// 选择不同
        /// </summary>
        private enum EnumMode
        {
            /// <summary>
            /// NULL is the resting mode, in which OK treats the input as a product search. The
            /// other names must match the Content text of the quantity, price and member buttons
            /// exactly, because SelectMode parses the button caption into this enum.
            /// </summary>
            NULL,
            数量,
            价格,
            会员
        }
        #endregion

        #region 定义字段
        /// <summary>
        /// Current keypad mode. SelectMode sets it, and Clear puts it back to NULL after every OK,
        /// after payment and after each member lookup path that calls Clear.
        /// </summary>
        EnumMode mode = EnumMode.NULL;

        /// <summary>
        /// 首页商品列表
        /// </summary>
        private ObservableCollection<ELLADOR.Data.Table.ProductS> customProductSList = new ObservableCollection<ELLADOR.Data.Table.ProductS>();

        #endregion

        #region 委托和事件
        /// <summary>
        /// These events are raised for the host to act on. Saled, JiaoBan, GuaDan, TuiHuo and
        /// ZengSong are null-checked before they are raised, but EditProduct is invoked directly,
        /// so a handler is expected to be attached before lines are edited.
        /// </summary>
        public event dSaleToPayEvent Saled;
        public event dZengSong ZengSong;
        public event dEditProduct EditProduct;
        public event dNoParams JiaoBan;
        public event dGuaDan GuaDan;
        public event dNoParams TuiHuo;
        #endregion

        #region 构造方法
        /// <summary>
        /// InitializeComponent has to run first, because InitVar and InitEvent both use the named
        /// XAML controls it creates.
        /// </summary>
        public PageSale()
        {
            InitializeComponent();
            InitVar();
            InitEvent();
        }
        #endregion

        #region 初始化
        /// <summary>
        /// Settings are applied before InitData loads products, so the panels already have their
        /// display template when data arrives.
        /// </summary>
        public void Init()
        {
            labelCashboxMoney.Content = DrateNoConfig.AppConfig.PosCashboxMoney;//收银钱箱金额

            //商品列表初始化
            //商品列表配置
            UserUIparams uiparams = DrateNoConfig.UserConfig.GetUserUIparams(DataTableText.POS_商品选择列表);
            // The product panel shows grouped thumbnails.
            uiparams.Mode = UCPagePanel.EnumMode.缩略图;
            // The grid and the paging panel share the same uiparams object, so the Mode set above
            // reaches both.
            productSListInfo1.Init(uiparams);

            //商品分组配置
            switch (DrateNoConfig.AppConfig.PosProductShowMode)
            {
                // PosProductShowMode picks the item template: 1 gives image tiles, 2 gives
                // buttons, and any other value, 0 included, falls back to text.
                case 1:
                    uCPagePanel1.Init(uiparams, PageListView.EnumModeTemplete.图片模版);
                    break;
                case 2:
                    uCPagePanel1.Init(uiparams, PageListView.EnumModeTemplete.按钮模版);
                    break;
                default:
                    uCPagePanel1.Init(uiparams, PageListView.EnumModeTemplete.文字模版);
                    break;
            }

            // Hold, settings and return are disabled only when the user's authority is explicitly
            // None.
            buttonGuaDan.IsEnabled = (UserS.LoginUser.GetAuthority(PosS.EnumAuthority.挂单) != UserS.EnumAuthority.None);
            buttonConfig.IsEnabled = (UserS.LoginUser.GetAuthority(PosS.EnumAuthority.系统设置) != UserS.EnumAuthority.None);
            buttonTuiHuo.IsEnabled = (UserS.LoginUser.GetAuthority(PosS.EnumAuthority.退货) != UserS.EnumAuthority.None);

            InitData();
        }
        /// <summary>
        /// 初始化订单
        /// </summary>
        public void InitOrder()
        {
            // With no order there is nothing to bind, and the grid keeps its previous source.
            if (App.Order == null) return;
            //商品列表
            productSListInfo1.ItemsSource = App.Order.ProductSList;
            // Passes the stored member id as search text with the hold-search flag set, so the
            // member labels are refreshed for a loaded or new order.
            GetCorS(App.Order.CorSId.ToString(), true);
        }
        /// <summary>
        /// 门店
        /// </summary>
        public ELLADOR.Data.Table.StoreS StoreS
        {
            // Write-only. It forwards the store to the grid, which uses it when looking up
            // products.
            set { productSListInfo1.StoreS = value; }
        }
        /// <summary>
        /// 订单完成事件
        /// </summary>
        public void OrderFinish(PosOrderS order)
        {
            // Only the cashbox amount is refreshed here after a sale completes.
            labelCashboxMoney.Content = DrateNoConfig.AppConfig.PosCashboxMoney;
        }
        /// <summary>
        /// 挂单，取单完成事件
        /// </summary>
        public void GuaDanFinish(IList guaDanList)
        { }
        /// <summary>
        /// 商品金额计算完成事件
        /// </summary>
        public void ProductCalcFinish()
        { }
        /// <summary>
        /// Only direct children of mainGrid that are Controls get restyled. Elements nested inside
        /// panels keep their own brushes.
        /// </summary>
        private void InitVar()
        {
            //控件基础样式
            this.Background = App.BackgroundBrush;
            this.Foreground = App.ForegroundBrush;

            foreach (UIElement ctrl in mainGrid.Children)
            {
                var fe = ctrl as Control;
                if (fe != null)
                {
                    // The match is by Name, so these two buttons keep the colours set in the XAML.
                    if (fe.Name == buttonSaled.Name || fe.Name == buttonRemoveRow.Name) continue;//取消预览样式
                    fe.Background = App.BackgroundBrush;
                    fe.Foreground = App.ForegroundBrush;
                }
            }

            //商品列表
            productSListInfo1.Background = this.Background;
            productSListInfo1.Foreground = this.Foreground;
            productSListInfo1.ShowBodyContexMenu = false;
            productSListInfo1.ShowAverage = false;
            productSListInfo1.EnableText = string.Empty;
            productSListInfo1.CanUserAddRows = false;
            productSListInfo1.CanSelectProduct = false;
            productSListInfo1.SelectionUnit = DataGridSelectionUnit.FullRow;
            // The grid is read-only for typing: rows come only from the edit events, and lookups
            // are limited to sellable products.
            productSListInfo1.SetProductSType = ProductS.GetProductS.EnumProductS.可销售商品;

            //商品分组
            uCPagePanel1.HideLieBiao = true;
            uCPagePanel1.Background = this.Background;
            uCPagePanel1.Foreground = this.Foreground;
            uCPagePanel1.FontSize = DrateNoConfig.AppConfig.PosProductFontSize;
        }
        private void InitEvent()
        {
            // Enter in the input box does the same thing as the OK button.
            textBoxInput.KeyDown += new System.Windows.Input.KeyEventHandler(textBoxInput_KeyDown);
            // Each double-click on a product tile adds one unit of that product, or raises the
            // quantity if it is already in the order.
            uCPagePanel1.ItemDoubleClick += new UCPagePanel.dDoubleClickItem((object ee) => UCPagePanelItemDoubleClick(ee));
            buttonSaled.Click += new RoutedEventHandler((ss, ee) => SaleToPay());

            buttonQuantity.Click += new RoutedEventHandler((ss, ee) => SelectMode(buttonQuantity));//修改数量
            buttonPrice.Click += new RoutedEventHandler((ss, ee) => SelectMode(buttonPrice));//修改价格
            buttonVIP.Click += new RoutedEventHandler((ss, ee) => SelectMode(buttonVIP));//修改会员
            buttonOK.Click += new RoutedEventHandler((ss, ee) => this.ButtonOKClick());//输入框回车

            // Digit and dot buttons append to any existing text. Nothing limits it to one decimal
            // point, so a value that fails to parse is handled later in ButtonOKClick.
            button0.Click += new RoutedEventHandler((ss, ee) => textBoxInput.AppendText("0"));
            button1.Click += new RoutedEventHandler((ss, ee) => textBoxInput.AppendText("1"));
            button2.Click += new RoutedEventHandler((ss, ee) => textBoxInput.AppendText("2"));
            button3.Click += new RoutedEventHandler((ss, ee) => textBoxInput.AppendText("3"));
            button4.Click += new RoutedEventHandler((ss, ee) => textBoxInput.AppendText("4"));
            button5.Click += new RoutedEventHandler((ss, ee) => textBoxInput.AppendText("5"));
            button6.Click += new RoutedEventHandler((ss, ee) => textBoxInput.AppendText("6"));
            button7.Click += new RoutedEventHandler((ss, ee) => textBoxInput.AppendText("7"));
            button8.Click += new RoutedEventHandler((ss, ee) => textBoxInput.AppendText("8"));
            button9.Click += new RoutedEventHandler((ss, ee) => textBoxInput.AppendText("9"));
            buttonDote.Click += new RoutedEventHandler((ss, ee) => textBoxInput.AppendText("."));
            buttonDelete.Click += new RoutedEventHandler((ss, ee) => textBoxInput.Clear());//清空输入框

            buttonRemoveRow.Click += new RoutedEventHandler((ss, ee) => RemoveProduct());//作废当前选行

            //商品指令
            buttonZengSong.Click += new RoutedEventHandler((ss, ee) => ZengSongClick());
            buttonGuaDan.Click += new RoutedEventHandler((ss, ee) => GuaDanNow());
            buttonNew.Click += new RoutedEventHandler((ss, ee) => NewOrder());
            buttonJiaoBan.Click += new RoutedEventHandler((ss, ee) => JiaoBanNow());
            buttonConfig.Click += new RoutedEventHandler((ss, ee) => App.SysConfig());
            buttonTuiHuo.Click += new RoutedEventHandler((ss, ee) => TuiHuoNow());
            // Close and log-off go straight to App and raise none of this page's events.
            buttonClose.Click += new RoutedEventHandler((ss, ee) => App.Close());
            buttonLogoff.Click += new RoutedEventHandler((ss, ee) => App.LogOff(true));
        }
        #endregion
        #region private
        private void textBoxInput_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Return triggers OK; every other key is left to the text box.
            if (e.Key == System.Windows.Input.Key.Return)//回车
                ButtonOKClick();
        }
        /// <summary>
        /// 作废当前行
        /// </summary>
        private void RemoveProduct()
        {
            //移除当前选择行
            this.EditProduct(EnumEditProduct.移除, productSListInfo1.GetSelectedObject(), 1, 0);
        }
        /// <summary>
        /// 初始化数据缓存
        /// </summary>
        private void InitData()
        {
            //加载商品分类列表
            uCPagePanel1.LoadData(GroupS.GetList(GroupS.EnumFlag.商品分类, GroupS.EnumEnable.普通),
                ELLADOR.Data.Table.ProductS.GetListForPos(App.Pos.StoreSId, string.Empty));//加载所有商品

            //创建首页
            //自定义首页，按配置加载
            if (DrateNoConfig.AppConfig.PosProductSMode == 0)
            {
                // Mode 0 builds the home page from a comma-separated id list in config. Each entry
                // must parse as a long, or long.Parse throws. An empty setting keeps whatever list
                // is already held, which starts out as an empty collection.
                if (!string.IsNullOrEmpty(DrateNoConfig.AppConfig.PosCustomProductS))
                {
                    List<long> ids = new List<long>();
                    string[] str = DrateNoConfig.AppConfig.PosCustomProductS.Split(',');
                    foreach (var item in str)
                    {
                        ids.Add(long.Parse(item));
                    }
                    // A null lookup result is replaced with an empty collection, so HomeData is
                    // never set to null on this path.
                    customProductSList = ELLADOR.Data.Table.ProductS.GetListInStoreSById(App.Pos.StoreSId, ids.ToArray())
                        ?? new ObservableCollection<ELLADOR.Data.Table.ProductS>();
                }
                uCPagePanel1.HomeData = customProductSList;
            }
            else//服务端配置，直接加载，销量最高的商品
            {
                // Any mode other than 0 asks for PosProductSCount products from the store list
                // instead.
                customProductSList = ELLADOR.Data.Table.ProductS.GetListForPos(App.Pos.StoreSId, DrateNoConfig.AppConfig.PosProductSCount);
                uCPagePanel1.HomeData = customProductSList;
            }
        }
        /// <summary>
        /// Only the pressed button is disabled, as a visual cue. Pressing another mode button
        /// simply switches the mode, and Clear re-enables all three.
        /// </summary>
        private void SelectMode(Button btn)
        {
            btn.IsEnabled = false;
            mode = (EnumMode)Enum.Parse(typeof(EnumMode), btn.Content.ToString());
        }
        /// <summary>
        /// 转到收银窗口
        /// </summary>
        private void SaleToPay()
        {
            // Payment is not started for an empty order, and the keypad state is left as it is.
            if (!productSListInfo1.HasItems) return;

            // Input and mode are reset before Saled is raised, so a half-entered value cannot
            // carry over into the payment step.
            Clear();
            if (this.Saled != null)
                this.Saled();
        }
        private void ButtonOKClick()
        {
            Debug.Assert(this.EditProduct != null);

            // Each branch reads the same input box. What the text means depends on mode alone.
            switch (mode)
            {
                case EnumMode.会员:
                    GetCorS(textBoxInput.Text, false);
                    break;
                case EnumMode.价格:
                    double dPrice = 0;
                    // An empty or unparsable price leaves the line unchanged, and a negative one is
                    // made positive. Quantity is passed as 0 because the edit handler receives only
                    // the price for this action.
                    if (double.TryParse(textBoxInput.Text, out dPrice))
                        this.EditProduct(EnumEditProduct.编辑价格, productSListInfo1.GetSelectedObject(), 0, Math.Abs(dPrice));
                    break;
                // An empty, unparsable or zero entry counts as 1, and a negative one is made
                // positive: "0" gives 1, "-3" gives 3, "2.5" gives 2.5.
                case EnumMode.数量:
                    double dQuantity = 0;
                    double.TryParse(textBoxInput.Text, out dQuantity);
                    if (dQuantity == 0)
                        dQuantity = 1;

                    this.EditProduct(EnumEditProduct.编辑数量, productSListInfo1.GetSelectedObject(), Math.Abs(dQuantity), 0);
                    break;
                default:
                    // With no mode set, empty input does nothing apart from the reset below.
                    // Otherwise the trimmed text is used to search for one product.
                    if (string.IsNullOrEmpty(textBoxInput.Text))
                    {
                        break;
                    }
                    else
                    {
                        ELLADOR.Data.Table.ProductS product = App.GetProductSBySearch(textBoxInput.Text.Trim());

                        if (product == null)
                            MessageWindow.Show("商品不存在");
                        else
                        {
                            // A found product is added as one unit, and the first row is selected
                            // so that later quantity or price edits apply to it.
                            this.EditProduct(EnumEditProduct.添加, product, 1, 0);
                            productSListInfo1.SelectedIndex = 0;
                        }
                    }

                    // The first row is reselected on both branches, so a failed search still
                    // leaves a row selected for the next edit.
                    if (productSListInfo1.Count > 0)
                        productSListInfo1.SelectedIndex = 0;
                    break;
            }
            // Every mode ends here, so each OK press is a single action, after which the keypad
            // goes back to product search.
            Clear();
            textBoxInput.Focus();
        }
        private void Clear()
        {
            // Resets all mode state in one place. ButtonOKClick and SaleToPay both rely on this.
            mode = EnumMode.NULL;
            buttonQuantity.IsEnabled = true;
            buttonPrice.IsEnabled = true;
            buttonVIP.IsEnabled = true;

            textBoxInput.Clear();
        }
        /// <summary>
        /// 双击选择连击，双击前增加数量
        /// </summary>
        private void UCPagePanelItemDoubleClick(object item)
        {
            Debug.Assert(this.EditProduct != null, "商品编辑事件不能为空");
            // Tiles are expected to carry ProductS items. Any other type becomes null here.
            var product = item as ELLADOR.Data.Table.ProductS;
            Debug.Assert(product != null);

            //增加数量
            if (productSListInfo1.ItemsSource.Contains(product))
                this.EditProduct(EnumEditProduct.编辑数量, product, product._TempQuantity = product._TempQuantity + 1, 0);
            else
            {
                //初始化原始价格
                product.InitPrice(null);

                //清空增加的数量
                product._TempQuantity = 1;
                this.EditProduct(EnumEditProduct.添加, product, 1, 0);
            }

            //选中首行
            productSListInfo1.SelectedIndex = 0;
            // The first row is selected whether the product was added or increased.
            if (productSListInfo1.Count > 0)
                productSListInfo1.SelectedIndex = 0;
        }
        private void JiaoBanNow()
        {
            if (this.JiaoBan != null)
                this.JiaoBan();
        }
        private void GuaDanNow()
        {
            if (this.GuaDan == null) return;
            // Typed text means the current order is held under that text. Empty input means a held
            // order is retrieved instead.
            if (!string.IsNullOrEmpty(textBoxInput.Text))//挂单
                this.GuaDan(true, false, textBoxInput.Text);
            else//取单
                this.GuaDan(true, true, null);

            // The input box is cleared, but the mode and mode buttons are left unchanged.
            textBoxInput.Clear();
        }
        private void TuiHuoNow()
        {
            if (this.TuiHuo != null)
                this.TuiHuo();
        }
        private void ZengSongClick()
        {
            if (this.ZengSong != null)
                this.ZengSong();
        }
        private void NewOrder()
        {
            // Replaces the global order with an empty POS sale order, then rebinds the grid and
            // member labels to it.
            App.Order = new PosOrderS(PosOrderS.EnumFlag.POS销售单);
            InitOrder();
        }
        private void GetCorS(string searchText, bool searchInGuaDan)
        {
            // The lookup result replaces the member shown; when no valid member is found the
            // order's current member is returned, and the labels are blanked only when it has none.
            CorS cors = App.GetCorSBySearch(searchText, searchInGuaDan, true);
            // The search text is cleared whatever the outcome, including when this is called from
            // InitOrder.
            textBoxInput.Clear();

            if (cors == null)
            {
                labelVipNO.Content = string.Empty;
                labelRemainIntegral.Content = string.Empty;
            }
            else
            {
                labelVipNO.Content = cors.VipNO;
                labelRemainIntegral.Content = cors.VipRemainIntegral;
                // Only a found member is written to App.Order, so App.Order must already exist
                // when this runs.
                App.Order.CorSId = cors.Id;
            }
        }
        #endregion
    }
}
