/*
 * Retail sale screen in which one input box drives the sale through prefix commands, and the page
 * raises events such as Saled, EditProduct and GuaDan for its host to add or remove products, pay
 * or look up held orders. Enter in the box is routed to PressEnter for commands, while
 * PreviewKeyDown handles list navigation and Delete on the product list removes the selected line.
 * The host calls Init to load the column settings and cashbox money and InitOrder to bind the
 * current App.Order. After it handles an event, the host calls OrderFinish, GuaDanFinish and
 * ProductCalcFinish to refresh the labels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using ELLADOR.Data.Table;
using ProductS.UC;
using POS;
using System.Collections;
using Page = System.Windows.Controls.Page;

namespace POS.Templete.StoreTemplete
{
    /// <summary>
    /// PageSale.xaml 的交互逻辑
    /// </summary>
    public partial class PageSale : Page, ISaleTemplete
    {
        public event dSaleToPayEvent Saled;
        public event dEditProduct EditProduct;
        public event dNoParams JiaoBan;
        public event dGuaDan GuaDan;
        public event dZengSong ZengSong;
        public event dNoParams TuiHuo;

        public PageSale()
        {
            InitializeComponent();
            InitUI();
            InitVar();
            InitEvent();
        }


        #region 初始化
        /// <summary>
        /// Applies the app-wide brushes to the page and to the direct Control children of mainGrid
        /// and gridRight, so nested or non-Control elements keep their own colors.
        /// </summary>
        void InitUI()
        {
            Background = App.BackgroundBrush;
            Foreground = App.ForegroundBrush;

            foreach (var child in mainGrid.Children)
            {
                var con = child as Control;
                if (con == null) continue;
                con.Background = App.BackgroundBrush;
                con.Foreground = App.ForegroundBrush;
            }
            foreach (var child in gridRight.Children)
            {
                var con = child as Control;
                if (con == null) continue;
                con.Background = App.BackgroundBrush;
                con.Foreground = App.ForegroundBrush;
            }
        }

        void InitVar()
        {
            if (DrateNoConfig.AppConfig.ShowCashboxMoney == false)
            {
                labelCashboxMoney.Visibility = Visibility.Hidden;
                labelCashboxMoneyTitle.Visibility = Visibility.Hidden;
            }
            // Sets the product list up for display only: no context menu, no added rows, no
            // product picking, full-row selection, and only sellable products.
            productSListInfo1.ShowBodyContexMenu = false;
            productSListInfo1.ShowAverage = false;
            productSListInfo1.EnableText = String.Empty;
            productSListInfo1.CanUserAddRows = false;

            productSListInfo1.CanSelectProduct = false;
            productSListInfo1.SelectionUnit = DataGridSelectionUnit.FullRow;

            productSListInfo1.SetProductSType = ProductS.GetProductS.EnumProductS.可销售商品;
            // Puts the cursor in the input box so that scanning or typing works at once.
            textBoxInput.Focus();
        }

        void InitEvent()
        {
            // PreviewKeyDown sees Delete and the arrow keys before the TextBox processes them, and
            // KeyDown handles Enter commands.
            textBoxInput.KeyDown += (ss, ee) => PressEnter(ee.Key);
            textBoxInput.PreviewKeyDown += (ss, ee) => TextBoxKeyPreviewDown(ee.Key);
            productSListInfo1.KeyUp += (ss, ee) => RemoveSelectedItem(ee);
        }
        #endregion


        #region Event

        /// <summary>
        /// Calls EditProduct without checking for a subscriber, and passes zero quantity and price
        /// because removal needs neither.
        /// </summary>
        void RemoveSelectedItem(KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
                EditProduct(EnumEditProduct.移除, productSListInfo1.GetSelectedObject(), 0, 0);
        }

        /// <summary>
        /// Delete removes the selected line even while the input box has focus. Down and Up stay in
        /// bounds: with 3 items, Down stops at index 2 and Up stops at 0. Right is accepted and
        /// does nothing.
        /// </summary>
        void TextBoxKeyPreviewDown(Key key)
        {
            switch (key)
            {
                case Key.Delete:
                    EditProduct(EnumEditProduct.移除, productSListInfo1.GetSelectedObject(), 0, 0);
                    break;
                case Key.Down:
                    if (productSListInfo1.SelectedIndex + 1 < productSListInfo1.Count)
                        productSListInfo1.SelectedIndex += 1;
                    break;
                case Key.Up:
                    if (productSListInfo1.SelectedIndex > 0)
                        productSListInfo1.SelectedIndex -= 1;
                    break;
                case Key.Right:
                    break;
            }
        }

        /// <summary>
        /// Handles only Enter, and the prefix checks run in order, so any text that matches no
        /// prefix falls through to a product search.
        /// </summary>
        void PressEnter(Key key)
        {
            if (key != Key.Enter) return;
            //支付
            if (string.IsNullOrEmpty(textBoxInput.Text))
            {
                // Paying with an empty list is ignored, and without a Saled subscriber nothing
                // happens.
                if (productSListInfo1.HasItems == false) return;
                if (Saled != null) Saled();
            }
            //改数量
            else if (textBoxInput.Text.StartsWith("++"))
            {
                ChangedQuantity();
                textBoxInput.Clear();
            }
            //改价格
            else if (textBoxInput.Text.StartsWith("--"))
            {
                ChangedPrice();
                textBoxInput.Clear();
            }
            //临时客户
            else if (textBoxInput.Text.StartsWith(".."))
            {
                // The text after ".." is the customer search, and GetCorS clears the box.
                GetCorS(textBoxInput.Text.Remove(0, 2), false);
            }
            //搜索挂单
            else if (textBoxInput.Text.StartsWith("//"))
            {
                // The box is not cleared here, so the held-order search text stays in place.
                if (GuaDan == null) return;
                GuaDan(true, false, textBoxInput.Text.Remove(0, 2));
            }
            else
            {
                // The product lookup uses the trimmed text, while the prefix checks above see the
                // text untrimmed.
                var product = App.GetProductSBySearch(textBoxInput.Text.Trim());
                if (product == null)
                    MessageWindow.Show("商品不存在");
                else
                {
                    EditProduct(EnumEditProduct.添加, product, 0, 0);
                    // The check below selects the top row again whenever the list has items, so
                    // this also happens when the product was not found.
                    productSListInfo1.SelectedIndex = 0;
                }

                if (productSListInfo1.Count > 0) productSListInfo1.SelectedIndex = 0;
                textBoxInput.Clear();
                textBoxInput.Focus();
            }
        }



        private void ChangedQuantity()
        {
            ELLADOR.Data.Table.ProductS product = productSListInfo1.GetSelectedObject();
            if (product == null) return;
            double value = 0;
            // The text after "++" must parse as a number: "++3" gives 3, zero is ignored, and
            // "++-2" becomes 2 through Math.Abs.
            if (!double.TryParse(textBoxInput.Text.Remove(0, 2), out value)) return;
            if (value == 0) return;
            EditProduct(EnumEditProduct.编辑数量, product, Math.Abs(value), 0);
        }

        private void ChangedPrice()
        {
            ELLADOR.Data.Table.ProductS product = productSListInfo1.GetSelectedObject();
            if (product == null) return;
            double value = 0;
            // Parsed like the quantity, but zero is allowed, so "--0" sets a price of 0 and
            // "--12.5" sets 12.5.
            if (!double.TryParse(textBoxInput.Text.Remove(0, 2), out value)) return;
            EditProduct(EnumEditProduct.编辑价格, product, 0, Math.Abs(value));
        }

        /// <summary>
        /// No valid match returns the order's current member, so the labels are cleared only when it
        /// has none; a match writes its Id to the order. Totals are recalculated either way.
        /// </summary>
        void GetCorS(string searchText, bool searchInGuaDan)
        {
            CorS cors = App.GetCorSBySearch(searchText, searchInGuaDan, true);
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
                App.Order.CorSId = cors.Id;
            }
            productSListInfo1.CalcQuantityAndMoneyOnBottom();
        }
        #endregion

        public void Init()
        {
            // Loads the list's column layout from the user's saved UI parameters for this screen,
            // then shows the configured cashbox money.
            productSListInfo1.Init(DrateNoConfig.UserConfig.GetUserUIparams(DataTableText.Pos零售商品编辑));
            labelCashboxMoney.Content = DrateNoConfig.AppConfig.PosCashboxMoney;
        }

        public void InitOrder()
        {
            // Without a current order, the list keeps its previous binding.
            if (App.Order == null) return;
            productSListInfo1.ItemsSource = App.Order.ProductSList;
            // Refreshes the member labels from the order's stored CorSId, with searchInGuaDan set
            // to true.
            GetCorS(App.Order.CorSId.ToString(), true);
        }

        /// <summary>
        /// Write-only property that forwards the store to the product list.
        /// </summary>
        public ELLADOR.Data.Table.StoreS StoreS
        {
            set { productSListInfo1.StoreS = value; }
        }

        public void OrderFinish(PosOrderS order)
        {
            labelPreOrderNO.Content = order.OrderNO;
            labelPreMoney.Content = order.Money;
            // Read again from the configuration so the label shows the amount as it stands after
            // the order.
            labelCashboxMoney.Content = DrateNoConfig.AppConfig.PosCashboxMoney;
        }

        public void GuaDanFinish(IList guaDanList)
        {
            // Shows only how many orders are held.
            labelGuaDan.Content = guaDanList.Count;
        }

        public void ProductCalcFinish()
        {
            // The host calls this after changing product lines so that the footer's quantity and
            // money totals match the lines.
            productSListInfo1.CalcQuantityAndMoneyOnBottom();
        }
    }
}
