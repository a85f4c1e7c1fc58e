/*
 * Runs a product picker window: the caller calls Init with a picker type and an optional store,
 * and the type decides which price and quantity columns show and which query SearchText runs.
 * Searches start from the text box (Enter), a click on the group tree, or the zero-quantity
 * checkbox, and each one replaces the grid's ItemsSource. Double-clicking grid rows or using 全选
 * adds products to the selected collection, which is bound to listBox1 and exposed through
 * Selected for the caller to read. In mini mode, or with the 单选 type, one double-click adds a
 * product and closes the window.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Data;
using System.Collections.ObjectModel;
using GroupS.GroupSUtility;
using ProductS.Properties;

namespace ProductS
{
    using ELLADOR.Data.Table;

    /// <summary>
    /// 获取商品编号
    /// </summary>
    public partial class GetProductS : Window
    {
        /// <summary>
        /// Grid margin captured in Init, so InitIsMini can put it back when mini mode is turned off
        /// after it had zeroed the margin.
        /// </summary>
        private Thickness dataGridObjectMargin;

        /// <summary>
        /// The same collection listBox1 shows, so products added or removed in the window are what
        /// the caller reads after the window closes.
        /// </summary>
        public ObservableCollection<ProductS> Selected
        {
            get { return this.selected; }
        }

        //产品类型
        private EnumProductS productType = EnumProductS.可销售商品;
        //仓库
        private StoreS storeS = null;

        /// <summary>
        /// 产品可获取类型
        /// </summary>
        public enum EnumProductS
        {
            /// <summary>
            /// 可采购的商品
            /// </summary>
            可采购商品 = 0,
            /// <summary>
            /// 库存调价单的商品
            /// </summary>
            库存调价单商品 = 1,
            /// <summary>
            /// 可销售的商品
            /// </summary>
            可销售商品 = 2,
            /// <summary>
            /// 调拨单的商品
            /// </summary>
            调拨单商品 = 3,
            /// <summary>
            /// 询价单的商品
            /// </summary>
            询价单商品 = 4,
            /// <summary>
            /// 全部正常的商品
            /// </summary>
            全部 = 5,
            /// <summary>
            /// 全部正常的商品，双击选定一个即关闭
            /// </summary>
            单选 = 6,
        }
        /// <summary>
        /// Window size captured in Init and restored by InitIsMini when leaving mini mode, which
        /// itself forces 400x150.
        /// </summary>
        private double thisWidth = 0;
        private double thisHeight = 0;
        /// <summary>
        /// Reassigned on every search, often to a deferred LINQ query, so its filters only run when
        /// the grid enumerates it.
        /// </summary>
        private IEnumerable<ProductS> searchRows = new ObservableCollection<ProductS>();
        private ObservableCollection<ProductS> selected = new ObservableCollection<ProductS>();
        private ObservableCollection<ProductS> selectedProductS = new ObservableCollection<ProductS>();

        public GetProductS()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 初始化 
        /// </summary>
        /// <param name="productType">仓库商品类型</param>
        /// <param name="storeS">可选择；仓库</param>
        public void Init(EnumProductS productType, StoreS storeS)
        {
            // Stores the type and store that SearchText reads on every later search.
            this.productType = productType;
            this.storeS = storeS;
            thisWidth = this.Width;
            thisHeight = this.Height;
            dataGridObjectMargin = dataGridObject.Margin;
            this.Title += " - " + productType.ToString();

            //如果是商品调拨单则不显示数量列
            switch (productType)
            {
                // Sales pickers hide the purchase price, purchase pickers hide the POS price, and
                // every other type hides the quantity column.
                case EnumProductS.可销售商品:
                    this.purchasePrice.Visibility = Visibility.Collapsed;
                    break;
                case EnumProductS.可采购商品:
                    this.posPrice.Visibility = Visibility.Collapsed;
                    break;
                case EnumProductS.调拨单商品:
                    // Transfer pickers force the zero-quantity box on and lock it; SearchText
                    // filters transfers to positive stock whatever the box says.
                    this.checkBoxZeroQuantity.IsChecked = true;
                    this.checkBoxZeroQuantity.IsEnabled = false;
                    this.quantity.Visibility = Visibility.Collapsed;
                    break;
                default:
                    this.quantity.Visibility = Visibility.Collapsed;
                    break;
            }

            // New-product button works only when the login user's authority for this picker type
            // ranks above Review.
            this.buttonNew.IsEnabled = UserS.LoginUser.GetAuthority(productType) > UserS.EnumAuthority.Review;

            //商店情况下，需要记录商店
            if (storeS != null)
            {
                //库存不能为负时(出库生效)，默认不显示库存小于0的商品;库存可以扣负的则显示
                this.checkBoxZeroQuantity.IsChecked = !SysConfig.SysConfigParams.NegativeSales;
                this.Title += " ( " + storeS.Name + " )";
            }


            //绑定搜索出的商品
            this.listBox1.ItemsSource = selected;
            this.listBox1.DisplayMemberPath = "Name";
            textBox1.Focus();
            // The grid starts bound to the empty collection and shows nothing until the first
            // search.
            this.dataGridObject.ItemsSource = searchRows;
            InitGroup();
            // InitEvent adds handlers on every call, so calling Init twice on one window would
            // make each action run twice.
            InitEvent();
        }

        /// <summary>
        /// 按组搜索
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="groupId"></param>
        public void SearchText(string searchText, long? groupId)
        {

            // Each picker type chooses its own product source; the group filter, grid binding and
            // button state after the switch apply to all types.
            switch (productType)
            {
                case EnumProductS.可采购商品:
                    searchRows = ProductS.GetListBySearch(ProductS.EnumFlag.可采购, null, searchText, true);
                    break;
                case EnumProductS.可销售商品:
                    //库存不能扣负时显示本店库存商品和无库存的商品
                    if (storeS != null && !SysConfig.SysConfigParams.NegativeSales)
                    {
                        // With a store that forbids negative sales, the list is that store's
                        // stock, optionally only rows with quantity above 0, followed by the
                        // no-stock products for that store. Example: stock A=3, B=0 with the box
                        // checked gives A plus the no-stock items.
                        searchRows = ProductS.GetListInStoreSBySearch(storeS.Id, searchText);
                        if (checkBoxZeroQuantity.IsChecked.Value) searchRows = searchRows.Where(f => f._Quantity > 0);
                        searchRows = searchRows.Concat(ProductS.GetListBySearch(ProductS.EnumFlag.免库存, storeS.Id, null, true));
                    }
                    else
                        searchRows = ProductS.GetListBySearch(ProductS.EnumFlag.可销售, null, searchText, true);
                    break;
                case EnumProductS.库存调价单商品:
                    {
                        // Stock-adjustment and transfer types need a store; in a release build the
                        // assert is gone and storeS.Id is read directly.
                        Debug.Assert(storeS != null);
                        searchRows = ProductS.GetListInStoreSBySearch(storeS.Id, searchText);
                        if (checkBoxZeroQuantity.IsChecked.Value) searchRows = searchRows.Where(f => f._Quantity > 0);
                    }
                    break;
                case EnumProductS.调拨单商品:
                    Debug.Assert(storeS != null);
                    searchRows = ProductS.GetListInStoreSBySearch(storeS.Id, searchText).Where(f => f._Quantity > 0);
                    break;
                case EnumProductS.询价单商品:
                    searchRows = ProductS.GetListInStoreSBySearch(null, null);
                    break;
                case EnumProductS.全部:
                case EnumProductS.单选:
                    searchRows = ProductS.GetListInStoreSBySearch(storeS == null ? (long?)null : storeS.Id, searchText);
                    break;
            }
            //按组查找
            if (groupId != null && searchRows != null) searchRows = searchRows.Where(f => f.GroupSId == groupId);
            this.dataGridObject.ItemsSource = searchRows;
            if (!IsMini)
            {
                textBox1.Clear();
                // Outside mini mode the text box is cleared after each search, and 全选 is enabled
                // only when the grid received at least one row.
                buttonAll.IsEnabled = this.dataGridObject.HasItems;
            }

        }

        /// <summary>
        /// 初始化事件
        /// </summary>
        private void InitEvent()
        {
            //全选
            this.buttonAll.Click += (ss, ee) => SelectAllProductS();
            //如果复选检查激活则按组搜索没有库存商品
            this.checkBoxZeroQuantity.Click += (ss, ee) => HideProductSWhereQuantityIsZero();
            //按某个组搜索
            this.treeView1.MouseLeftButtonUp += (ss, ee) => SearchProductS();
            //回车按产品名搜索
            this.textBox1.KeyDown += (ss, ee) => { if (ee.Key == Key.Return) SearchText(textBox1.Text, null); };
            //在搜索结果里双击后把此商品加到当前选择商品中
            this.dataGridObject.MouseDoubleClick += (ss, ee) => AddProductInSelectedProductS();
            //双击去除当前选择商品
            this.listBox1.MouseDoubleClick += (ss, ee) => RemoveProductInSelectedProductS();
            //新建商品
            this.buttonNew.Click += (ss, ee) => NewProduct();
            //选择完毕关闭窗口
            this.buttonOK.Click += (ss, ee) => Close();
        }

        /// <summary>
        /// 是否为小窗口模式
        /// </summary>
        public bool IsMini
        {
            // Setting this reapplies the layout at once through InitIsMini.
            get { return this.isMini; }
            set 
            { 
                this.isMini = value;
                InitIsMini();
            }
        }
        private bool isMini = false;

        /// <summary>
        /// 在最小化窗口的情况下，显示只能显示搜索结果的窗口
        /// </summary>
        private void InitIsMini()
        {
            // Normal mode shows the tree, search box, selected list and buttons again and restores
            // the size and margin saved in Init.
            if (!isMini)
            {
                this.WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;
                treeView1.Visibility = System.Windows.Visibility.Visible;
                label2.Visibility = System.Windows.Visibility.Visible;
                treeView1.Visibility = System.Windows.Visibility.Visible;
                label1.Visibility = System.Windows.Visibility.Visible;
                textBox1.Visibility = System.Windows.Visibility.Visible;
                buttonNew.Visibility = System.Windows.Visibility.Visible;
                buttonOK.Visibility = System.Windows.Visibility.Visible;
                listBox1.Visibility = System.Windows.Visibility.Visible;
                checkBoxZeroQuantity.Visibility = System.Windows.Visibility.Visible;
                buttonAll.Visibility = System.Windows.Visibility.Visible;
                this.dataGridObject.Margin = dataGridObjectMargin;
                this.Width = this.thisWidth;
                this.Height = this.thisHeight;
            }
            else
            {
                // Mini mode keeps only the result grid, in a 400x150 tool window with no grid
                // margin.
                this.WindowStyle = System.Windows.WindowStyle.ToolWindow;
                treeView1.Visibility = System.Windows.Visibility.Hidden;
                label2.Visibility = System.Windows.Visibility.Hidden;
                treeView1.Visibility = System.Windows.Visibility.Hidden;
                label1.Visibility = System.Windows.Visibility.Hidden;
                textBox1.Visibility = System.Windows.Visibility.Hidden;
                buttonNew.Visibility = System.Windows.Visibility.Hidden;
                buttonOK.Visibility = System.Windows.Visibility.Hidden;
                listBox1.Visibility = System.Windows.Visibility.Hidden;
                checkBoxZeroQuantity.Visibility = System.Windows.Visibility.Hidden;
                buttonAll.Visibility = System.Windows.Visibility.Hidden;
                this.dataGridObject.Margin = new Thickness(0, 0, 0, 0);
                this.Width = 400;
                this.Height = 150;
            }
        }

        /// <summary>
        /// 初始化组结构
        /// </summary>
        private void InitGroup()
        {
            // Builds the tree from one flat group list; groups whose GroupSId is -1 are the roots
            // and FindGroup attaches the rest under them.
            ObservableCollection<GroupSBinding> groupSBindings = new ObservableCollection<GroupSBinding>();
            // Only groups flagged 商品分类 in the 普通 state are loaded, whatever the picker type.
            ObservableCollection<GroupS> groupS = new ObservableCollection<GroupS>(GroupS.GetList(GroupS.EnumFlag.商品分类, GroupS.EnumEnable.普通));
            //顶级组
            //获取顶级组成员，获取此组的下级组再获取下级组的下级组
            GroupSBinding topGroup;
            // Example: groups 1 (parent -1), 2 (parent 1) and 3 (parent 2) become the chain 1 > 2
            // > 3; a group whose parent is not in the list is never placed.
            foreach (GroupS group in groupS.Where(f => f.GroupSId == -1))
            {
                topGroup = new GroupSBinding { Id = group.Id, Name = group.Name, GroupSId = group.GroupSId, GroupSBindings = new List<GroupSBinding>() };
                groupSBindings.Add(topGroup);
                FindGroup(topGroup, groupS);
            }
            this.treeView1.ItemsSource = groupSBindings;
        }

        /// <summary>
        /// 寻找子级组
        /// </summary>
        /// <param name="group"></param>
        private void FindGroup(GroupSBinding group, ObservableCollection<GroupS> allGroup)
        {
            // Recurses depth-first, adding each child under its parent before looking for that
            // child's own children.
            var children = allGroup.Where(f => f.GroupSId == group.Id);
            if (children == null) return;
            GroupSBinding groupSBinding;
            foreach (GroupS groupS in children)
            {
                groupSBinding = new GroupSBinding { Id = groupS.Id, Name = groupS.Name, GroupSId = groupS.GroupSId, GroupSBindings = new List<GroupSBinding>() };
                group.GroupSBindings.Add(groupSBinding);
                FindGroup(groupSBinding, allGroup);
            }
        }

        /// <summary>
        /// 复选未激活全选商品，激活则移除库存小于0的商品
        /// </summary>
        private void HideProductSWhereQuantityIsZero()
        {
            // Reruns the search with empty text and the current tree group so the checkbox change
            // takes effect at once.
            if (this.treeView1.SelectedItem == null) SearchText(string.Empty, null);
            else SearchText(string.Empty, ((GroupSBinding)treeView1.SelectedItem).Id);
        }

        /// <summary>
        /// 搜到结果
        /// </summary>
        private void SearchProductS()
        {
            // A click on the tree that leaves no item selected does not start a search.
            if (this.treeView1.SelectedItem == null) return;
            long groupId = ((GroupSBinding)treeView1.SelectedItem).Id;
            SearchText(string.Empty, groupId);
        }

        /// <summary>
        /// 将选择的商品加入选择列表中
        /// </summary>
        private void AddProductInSelectedProductS()
        {
            // Double-clicking an empty part of the grid, where no row is selected, does nothing.
            if (this.dataGridObject.SelectedItem == null) return;
            ProductS productS = dataGridObject.SelectedItem as ProductS;
            // In mini mode and for 单选 one double-click returns the product and closes. It skips the duplicate
            // check and the _TempQuantity assignment.
            if (IsMini || productType == EnumProductS.单选)
            {
                Selected.Add(productS);
                this.Close();
            }
            else AddProductSToSelected(productS);
        }

        /// <summary>
        /// 移除当前选择商品
        /// </summary>
        private void RemoveProductInSelectedProductS()
        {
            // Only removes from the selection; the product stays in the search results.
            if (this.listBox1.SelectedItem != null) selected.Remove((ProductS)listBox1.SelectedItem);
        }

        /// <summary>
        /// 新建产品
        /// </summary>
        private void NewProduct()
        {
            // Opens the product editor as a modal window with null passed to Init; control returns
            // here only after it closes.
            MainWindow mw = new MainWindow();
            mw.Init(null);
            mw.ShowDialog();
        }

        /// <summary>
        /// 全选商品
        /// </summary>
        private void SelectAllProductS()
        {
            // Adds every row currently in the grid, meaning the result after the group and
            // quantity filters; products already selected are skipped.
            foreach (ProductS product in this.dataGridObject.Items) AddProductSToSelected(product);
        }

        /// <summary>
        /// 处理选择列表，判断是否已经存在，不存在则加入否则跳过
        /// </summary>
        /// <param name="product"></param>
        private void AddProductSToSelected(ProductS product)
        {
            // Duplicates are found by Id, not by object reference, so the same product from a
            // later search is skipped as well.
            if (selected.FirstOrDefault(f => f.Id == product.Id) == null)
            {
                // Sets _TempQuantity on the product object itself, the same instance shown in the
                // grid row.
                product._TempQuantity = -1;
                selected.Add(product);
            }
        }
    }
}
