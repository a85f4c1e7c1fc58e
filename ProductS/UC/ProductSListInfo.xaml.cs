/*
 * Edits a list of product rows in a data grid and keeps quantity, money and average-cost totals in
 * a bottom panel. The backing ObservableCollection is bound through ItemsSource, which
 * recalculates the totals on each collection change while the bottom panel is shown, or through
 * ItemsSourceNoCalc, which does not recalculate. Rows enter from a product picker window (opened
 * by double-click or by typing in a Name, Code or Barcode cell), from a file import, or from
 * callers through InsertItem. Cell edits are normalized when they end, and a _TempPrice edit is
 * passed on to callers through TempPriceEdited. Setting StoreS removes rows that lack stock unless
 * a store is optional or negative sales are allowed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace ProductS.UC
{
    /// <summary>
    /// 产品列表信息界面
    /// </summary>
    public partial class ProductSListInfo : UserControl
    {
        /// <summary>
        /// The backing list shared by the grid, the totals, the row moves, the context menu actions
        /// and the store check; InitVar starts it as an empty collection so Count and HasItems work
        /// before ItemsSource is set.
        /// </summary>
        private ObservableCollection<ELLADOR.Data.Table.ProductS> productSinObject = null;

        /// <summary>
        /// The text box of the cell being edited. It is shared by CellEditBegin, CellEditEnding and
        /// the picker's Closed handler, and it is reset to null when an edit ends or the picker
        /// closes.
        /// </summary>
        private TextBox editTextBox = null;
        /// <summary>
        /// The one open product picker, or null when none is open; ShowGetProductS reuses it while
        /// it is set instead of opening a second one.
        /// </summary>
        private GetProductS getProductSWindow = null;
        private bool showAverage = false;
        private bool showQuantity = false;
        private bool canSelectProduct = true;
        /// <summary>
        /// When true, the stock check on a store change is skipped; the constructor takes its
        /// default from the system configuration.
        /// </summary>
        private bool canNegativeSales = false;
        private bool showBottom = true;
        /// <summary>
        /// When true, the picker and the import refuse to run without a store, and a store change
        /// checks the rows against that store's stock.
        /// </summary>
        private bool mustHasStoreS = true;
        private ELLADOR.Data.Table.StoreS storeS = null;

        /// <summary>
        /// The handler receives the grid's edit-ending arguments after the local text normalization
        /// in CellEditEnding has run.
        /// </summary>
        public delegate void dTempValueEdited(DataGridCellEditEndingEventArgs ee);
        public event dTempValueEdited TempPriceEdited;

        public ProductSListInfo()
        {
            // In the designer the runtime setup is skipped, so the system configuration and data
            // access are not reached there. InitVar runs first because the menu and the event
            // handlers work on the collection that it creates.
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this)) { return; }

            InitVar();

            InitMenu();

            InitEvent();
        }

        /// <summary>
        /// 列表项目个数
        /// </summary>
        public int Count { get { return this.productSinObject.Count; } }

        /// <summary>
        /// 设置产品类别
        /// </summary>
        public GetProductS.EnumProductS SetProductSType { get; set; }
        /// <summary>
        /// 获取或设置 ItemsSource，从集合中创建列表项。
        /// </summary>
        public ObservableCollection<ELLADOR.Data.Table.ProductS> ItemsSource
        {
            get
            {
                return this.productSinObject;
            }
            set
            {
                // Each assignment subscribes the recalculation handler to the new collection,
                // binds it to the grid and refreshes the totals.
                InitDataGridObjectItemSources(value);
            }
        }

        /// <summary>
        /// 获取或设置 ItemsSource，从集合中创建列表项。<para>但不触发重新计算数量与金额值</para>
        /// </summary>
        public System.Collections.IEnumerable ItemsSourceNoCalc
        {
            get
            {
                return this.dataGridObject.ItemsSource;
            }

            set
            {
                // The stored collection follows the shown list (empty when it holds no products),
                // so counts, moves, clear and import act on it; the totals are not recalculated.
                this.productSinObject = value as ObservableCollection<ELLADOR.Data.Table.ProductS> ?? new ObservableCollection<ELLADOR.Data.Table.ProductS>();
                this.dataGridObject.ItemsSource = value;
            }
        }

        /// <summary>
        /// 显示均价列
        /// </summary>
        public bool ShowAverage
        {
            get { return showAverage; }
            // Only the visibility changes here; the average total is filled in on the next call to
            // CalcQuantityAndMoneyOnBottom.
            set
            {
                showAverage = value;
                if (showAverage)
                {
                    SumAverageMoney.Visibility = System.Windows.Visibility.Visible;
                    SumAverageMoneyText.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    SumAverageMoney.Visibility = System.Windows.Visibility.Hidden;
                    SumAverageMoneyText.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// 显示数量列
        /// </summary>
        public bool ShowQuantity
        {
            get { return showQuantity; }
            set
            {
                showQuantity = value;
                if (showQuantity)
                {
                    SumQuantity.Visibility = System.Windows.Visibility.Visible;
                    SumQuantityText.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    SumQuantity.Visibility = System.Windows.Visibility.Hidden;
                    SumQuantityText.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// 是否可以选择产品
        /// </summary>
        public bool CanSelectProduct
        {
            get { return canSelectProduct; }
            // Only read by the double-click handler; typing in the Name, Code or Barcode cells
            // still opens the picker.
            set
            {
                canSelectProduct = value;
            }
        }

        /// <summary>
        /// 允许负数销售,将不进行库存量的检查
        /// </summary>
        public bool CanNegativeSales
        {
            get { return this.canNegativeSales; }
            set { this.canNegativeSales = value; }
        }

        /// <summary>
        /// 取得底层的控件
        /// </summary>
        public DrateNo.Utility.UC.DataGridExt DataGrid { get { return this.dataGridObject; } }

        /// <summary>
        /// 是否显示财务金额
        /// </summary>
        public bool ShowSumMoney
        {
            get { return this.SumMoney.Visibility == System.Windows.Visibility.Visible; }
            set
            {
                this.SumMoney.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                this.SumMoneyText.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// 是否显示底部总计Panel
        /// </summary>
        public bool ShowBottom
        {
            get { return this.showBottom; }
            // Hiding also stops CalcQuantityAndMoneyOnBottom, which returns early while showBottom
            // is false.
            set
            {
                this.showBottom = value;

                this.ShowSumMoney = value;

                this.SumQuantity.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                this.SumQuantityText.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;

                // Shown again: the Auto columns removed on hiding come back, one per total text as
                // laid out, and the totals, not computed while hidden, are brought up to date.
                if (value)
                {
                    while (this.gridAll.ColumnDefinitions.Count < this.gridAll.Children.Count) this.gridAll.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    this.CalcQuantityAndMoneyOnBottom();
                    return;
                }
                while (this.gridAll.RowDefinitions.Count > 0) this.gridAll.RowDefinitions.RemoveAt(0);
                while (this.gridAll.ColumnDefinitions.Count > 0) this.gridAll.ColumnDefinitions.RemoveAt(0);
            }
        }

        /// <summary>
        /// 是否显示表体上下文菜单
        /// </summary>
        public bool ShowBodyContexMenu { set { this.dataGridObject.ShowBodyMenu = value; } }

        /// <summary>
        /// 是否必需存在仓库
        /// </summary>
        public bool MustHasStoreS
        {
            get { return mustHasStoreS; }
            set { mustHasStoreS = value; }
        }

        /// <summary>
        /// 库房
        /// </summary>
        public ELLADOR.Data.Table.StoreS StoreS
        {
            // Write-only. The store is saved before ChangedStoreS runs, so the picker and the
            // import opened afterwards use the new store.
            set
            {
                this.storeS = value;

                this.ChangedStoreS(value);
            }
        }


        /// <summary>
        /// 底部左侧的提示文本
        /// </summary>
        public string EnableText { set { labelEnable.Content = value; } }

        /// <summary>
        /// 表体的上下文菜单
        /// </summary>
        public ContextMenu BodyMenu { get { return this.dataGridObject.BodyMenu; } }

        /// <summary>
        /// 判断当前是否有项目存在
        /// </summary>
        public bool HasItems
        {
            // A list that holds only the placeholder row counts as empty. For example, one row
            // with Id -1 gives false, while one row with Id 5 or two rows of any Id give true.
            get
            {
                if (this.productSinObject.Count == 1 && productSinObject[0].Id == -1)
                    return false;

                return this.productSinObject.Count == 0 ? false : true;
            }
        }

        /// <summary>
        /// 获取或设置一个值，该值指示数据网格的内容是否可以编辑。
        /// </summary>
        public bool IsReadOnly
        {
            get { return dataGridObject.IsReadOnly; }
            // Each MenuItem is turned off when the grid becomes read-only, and separators are left
            // as they are.
            set
            {
                dataGridObject.IsReadOnly = value;
                if (!this.BodyMenu.HasItems) return;
                foreach (var item in this.BodyMenu.Items)
                {
                    if (item is MenuItem) (item as Control).IsEnabled = !value;
                }
                //导出菜单始终允许
                (BodyMenu.Items[BodyMenu.Items.Count - 1] as MenuItem).IsEnabled = true;
            }
        }

        /// <summary>
        /// 获取或设置当前选择的第一个项索引。
        /// </summary>
        public int SelectedIndex { get { return this.dataGridObject.SelectedIndex; } set { if (this.SelectionUnit == DataGridSelectionUnit.FullRow) this.dataGridObject.SelectedIndex = value; } }

        /// <summary>
        /// 获取或设置一个值，该值指示用户是否可以将 System.Windows.Controls.DataGrid
        /// 添加到 System.Windows.Controls.DataGrid 的源中。
        /// </summary>
        public bool CanUserAddRows { get { return this.dataGridObject.CanUserAddRows; } set { this.dataGridObject.CanUserAddRows = value; } }

        /// <summary>
        /// 获取或设置数据网格上的当前选择模式。
        /// </summary>
        public DataGridSelectionUnit SelectionUnit { get { return this.dataGridObject.SelectionUnit; } set { this.dataGridObject.SelectionUnit = value; } }
        /// <summary>
        /// 取得当前选择的对象
        /// </summary>
        /// <returns></returns>
        public ELLADOR.Data.Table.ProductS GetSelectedObject()
        {
            // Returns null when the list is empty or holds only the placeholder row, and also when
            // the selection is not a product.
            if (!this.HasItems) return null;
            return this.dataGridObject.SelectedObject() as ELLADOR.Data.Table.ProductS;
        }
        /// <summary>
        /// 添加一个项目
        /// </summary>
        /// <param name="product"></param>
        public void InsertItem(int index, ELLADOR.Data.Table.ProductS product)
        {
            Debug.Assert(product != null);
            Debug.Assert(product._TempQuantity != 0d);
            this.productSinObject.Insert(index, product);
        }

        public void Init(UserUIparams userParams)
        {
            this.dataGridObject.Init(userParams);
        }

        /// <summary>
        /// 重新设定当前列表中的所有商品的数量为指定的新值
        /// </summary>
        /// <param name="newQuantity"></param>
        public void ResetAllProductQuantity(double newQuantity)
        {
            Debug.Assert(this.productSinObject != null);
            foreach (var item in productSinObject)
            {
                item._TempQuantity = newQuantity;
            }

            this.CalcQuantityAndMoneyOnBottom();
        }

        /// <summary>
        /// 初始化变量
        /// </summary>
        private void InitVar()
        {
            this.canNegativeSales = SysConfig.SysConfigParams.NegativeSales;
            this.labelEnable.Content = string.Empty;

            this.dataGridObject.ShowBodyMenu = true;

            InitDataGridObjectItemSources(new ObservableCollection<ELLADOR.Data.Table.ProductS>());
        }

        /// <summary>
        /// 初始化事件
        /// </summary>
        private void InitEvent()
        {
            // A double-click opens the full picker, and editing starts the typed search. Up and
            // Down in PreviewKeyDown move the selected row, and because the key is not marked
            // handled the grid's own keyboard navigation also runs.
            this.dataGridObject.MouseDoubleClick += (ss, ee) => DataGridMouseDoubleClick(ee);
            this.dataGridObject.PreparingCellForEdit += (ss, ee) => CellEditBegin(ee);
            this.dataGridObject.CellEditEnding += (ss, ee) => CellEditEnding(ee);
            this.dataGridObject.InitializingNewItem += DataGrid_InitializingNewItem;
            this.dataGridObject.PreviewKeyDown += (ss, ee) => MoveSelectedObject(ee.Key);

        }

        /// <summary>
        /// 上下移动当前选择的对象
        /// </summary>
        /// <param name="key"></param>
        private void MoveSelectedObject(Key key)
        {
            // Other keys are ignored.
            switch (key)
            {
                case Key.Up: this.UpSelectedRow(); break;
                case Key.Down: this.DownSelectedRow(); break;
            }
        }
        /// <summary>
        /// 向上移动当前选择的对象
        /// </summary>
        private void UpSelectedRow()
        {
            // Nothing happens when no product is selected or the row is already at the top (index
            // 0). Move raises CollectionChanged, so the totals are recalculated but their values
            // stay the same.
            var curr = this.GetSelectedObject();
            if (curr is null) return;
            var indx = this.productSinObject.IndexOf(curr);
            if (indx == 0) return;

            this.productSinObject.Move(indx, indx - 1);
            this.DataGrid.CurrentCell = new DataGridCellInfo(this.dataGridObject.GetCell(indx, 0));
        }
        private void DownSelectedRow()
        {
            var curr = this.GetSelectedObject();
            if (curr is null) return;
            var indx = this.productSinObject.IndexOf(curr);
            // The bottom boundary: with 4 rows, a row at index 3 stays where it is.
            if (indx == this.productSinObject.Count - 1) return;

            this.productSinObject.Move(indx, indx + 1);
            this.DataGrid.CurrentCell = new DataGridCellInfo(this.dataGridObject.GetCell(indx, 0));
        }

        /// <summary>
        /// 当新增空行时,如果没有选择任何数据,进行错误处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
            // When the user starts a new row and two or more rows carry Id -1, the last row in the
            // collection is removed.
            if (productSinObject.Where(f => f.Id == -1).Count() > 1)
            {
                productSinObject.RemoveAt(productSinObject.Count - 1);
            }
        }

        /// <summary>
        ///初始化 每一个自定义 DataGridColumn 的 ItemsSources
        /// </summary>
        private void InitDataGridObjectItemSources(ObservableCollection<ELLADOR.Data.Table.ProductS> items)
        {
            productSinObject = items;

            // A null collection is bound without a subscription.
            if (productSinObject != null)
                productSinObject.CollectionChanged += (ss, ee) => ItemsChanged(ss, ee);

            this.dataGridObject.ItemsSource = this.productSinObject;
            this.CalcQuantityAndMoneyOnBottom();
        }

        /// <summary>
        /// 控件的 ItemSource 数据发生变化
        /// </summary>
        /// <param name="ss"></param>
        /// <param name="ee"></param>
        private void ItemsChanged(object ss, System.Collections.Specialized.NotifyCollectionChangedEventArgs ee)
        {
            this.CalcQuantityAndMoneyOnBottom();
        }


        /// <summary>
        /// 表体双击
        /// </summary>
        /// <param name="ee"></param>
        private void DataGridMouseDoubleClick(MouseButtonEventArgs ee)
        {
            if (this.IsReadOnly) return;
            if (!this.canSelectProduct) return;

            // Clicks that land on a TextBlock, such as a cell's text, do not open the picker;
            // other clicks open it modally in full mode.
            if (ee.OriginalSource is TextBlock is false)
            {
                this.ShowGetProductS(false);
            }
        }

        /// <summary>
        /// 表格某单元格开始编辑前的事件
        /// </summary>
        /// <param name="ee"></param>
        private void CellEditBegin(DataGridPreparingCellForEditEventArgs ee)
        {
            // Only text columns with a Binding path are handled. The editing text box is kept in
            // editTextBox so CellEditEnding can normalize its text.
            if (!(ee.Column is DataGridTextColumn col)) return;

            var bindingPath = (col.Binding as System.Windows.Data.Binding).Path.Path;

            this.editTextBox = ee.EditingElement as TextBox;
            if (this.editTextBox is null) return;

            switch (bindingPath)
            {
                case "Name":
                case "Code":
                case "Barcode":
                    // For the lookup columns each text change drives a search. UndoLimit 0 turns
                    // off undo history for this editor.
                    this.editTextBox.UndoLimit = 0;
                    this.editTextBox.TextChanged += (s, e) =>
                    {
                        if (this.editTextBox is null)
                        {
                            return;
                        }
                        // Clearing the cell closes the picker, so the next character typed opens a
                        // new one.
                        if (string.IsNullOrEmpty(this.editTextBox.Text))
                        {
                            if (!(this.getProductSWindow is null))
                            {
                                this.getProductSWindow.Close();
                                this.getProductSWindow = null;
                            }
                            return;
                        }
                        // Returns false when a required store is missing, in which case no search
                        // is run.
                        if (!this.ShowGetProductS(true)) return;

                        // The mini picker is shown without blocking, so focus is put back on the
                        // cell and typing can continue there.
                        this.getProductSWindow.SearchText(this.editTextBox.Text, null);
                        this.editTextBox.Focus();
                    };
                    break;
            }
        }

        /// <summary>
        /// 表格某单元格结束编辑前的事件
        /// </summary>
        /// <param name="ee"></param>
        private void CellEditEnding(DataGridCellEditEndingEventArgs ee)
        {
            if (!(ee.Column is DataGridTextColumn col)) return;

            var bindingPath = (col.Binding as System.Windows.Data.Binding).Path.Path;

            var val = 0d;

            // Falls back to the grid's editor when CellEditBegin did not store one or the picker's
            // Closed handler has already cleared it.
            if (this.editTextBox is null) this.editTextBox = ee.EditingElement as TextBox;

            switch (bindingPath)
            {
                case "_TempPrice":
                case "_AveragePrice":
                    // Text that does not parse becomes 0. For example, "abc" is shown as "0" and
                    // "12.50" as "12.5".
                    double.TryParse(editTextBox.Text, out val);
                    editTextBox.Text = val.ToString();
                    this.CalcQuantityAndMoneyOnBottom();
                    break;
                case "_TempQuantity":
                    // 如果数量不是数字,立即新设为 0
                    if (!double.TryParse(editTextBox.Text, out val))
                    {
                        this.editTextBox.Text = "0";
                    }
                    else
                    {
                        if (val == 0) editTextBox.Text = "0";
                        else
                        {
                            //负数的情况下,需要检查存量是否够
                            if (val < 0 && val + ((ELLADOR.Data.Table.ProductS)ee.Row.Item)._Quantity < 0)
                                MessageWindow.Show("库存不足");
                            this.editTextBox.Text = val.ToString();
                        }
                    }
                    break;
                case "Name":
                case "Code":
                case "Barcode":
                    // Ending an edit in a lookup cell closes any mini picker that is still open.
                    if (!(this.getProductSWindow is null))
                    {
                        this.getProductSWindow.Close();
                        this.getProductSWindow = null;
                    }
                    break;
            }

            //把 Id == - 1 放在最后再做清除处理
            var delItems = this.productSinObject.Where(f => f.Id == -1);
            // This runs after the switch, so placeholder rows are pruned only once the
            // column-specific handling has finished.
            for (int i = 1; i < delItems.Count(); i++)
            {
                this.productSinObject.Remove(delItems.First());
            }

            // Cleared so that the next edit starts without the old editor.
            this.editTextBox = null;

            this.CheckEvent(bindingPath, ee);
        }

        /// <summary>
        /// 处理某些需要外部类需要额外处理的事件
        /// </summary>
        /// <param name="bindingName"></param>
        /// <param name="ee"></param>
        private void CheckEvent(string bindingName, DataGridCellEditEndingEventArgs ee)
        {
            switch (bindingName)
            {
                // Only _TempPrice is passed on to callers; _AverageePrice edits raise no event.
                case "_TempPrice":
                    if (this.TempPriceEdited != null) this.TempPriceEdited(ee);
                    break;
            }
        }

        /// <summary>
        /// 弹出选择产品窗口
        /// </summary>
        /// <returns></returns>
        private bool ShowGetProductS(bool mini)
        {
            // A picker that is already open is reused, which lets every keystroke in a lookup cell
            // search the same window.
            if (!(this.getProductSWindow is null)) return true;

            if (this.mustHasStoreS && this.storeS is null)
            {
                MessageWindow.Show(ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus.仓库验证失败.ToString());
                return false;
            }

            if (this.getProductSWindow is null)
            {
                this.getProductSWindow = new GetProductS();
                // When the picker closes with a selection, mini mode first removes the row being
                // typed into, and then each chosen product is inserted at index 0. This reverses
                // the order: choosing A and then B leaves B at the top. The state is cleared and
                // the pending cell edit is cancelled.
                this.getProductSWindow.Closed += (s, e) =>
                {
                    //选择了商品
                    if (!(this.getProductSWindow.Selected is null))
                    {
                        //mini 模式先删除当前项目
                        if (mini) this.dataGridObject.RemoveSelectedItem();

                        //逐个增加到列表
                        foreach (var item in this.getProductSWindow.Selected) this.InsertItem(0, item);
                    }

                    this.getProductSWindow = null;
                    this.editTextBox = null;
                    this.dataGridObject.CancelEdit();
                };

                // The picker is limited to the configured product type and the current store.
                this.getProductSWindow.Init(this.SetProductSType, this.storeS);

                this.getProductSWindow.IsMini = mini;


                // The window position is computed from two pointer positions and shifted 300 units
                // to the right.
                var cPoint = Mouse.GetPosition(this);
                var dPoint = PointToScreen(Mouse.GetPosition(dataGridObject));
                this.getProductSWindow.Left = dPoint.X - cPoint.X + 300;
                this.getProductSWindow.Top = dPoint.Y - cPoint.Y;
            }

            // Mini mode returns right away so typing continues. Full mode blocks until the window
            // closes, and by then the Closed handler has already added the rows.
            if (mini) this.getProductSWindow.Show();
            else this.getProductSWindow.ShowDialog();

            return true;
        }

        /// <summary>
        /// 重新计算底部总计数量和金额
        /// </summary>
        public void CalcQuantityAndMoneyOnBottom()
        {
            // Public so that callers can refresh the totals after changing item values directly.
            // While the bottom is hidden nothing is computed; showing it again recalculates.
            if (!showBottom) return;

            //总量必须计算
            var sumQ = 0d;
            var sumM = 0d;

            // Item property changes are not tracked, so these sums reflect the values at the time
            // of the call. Rows with quantity 2 and sum 10 plus quantity 3 and sum 4.5 give 5 and
            // 14.5.
            foreach (var f in this.productSinObject)
            {
                sumQ += f._TempQuantity;
                sumM += f._TempSum;
            }

            this.SumQuantity.Text = sumQ.ToString();
            this.SumMoney.Text = sumM.ToString();

            if (!showAverage) return;

            var sumAverage = 0d;
            // The average-cost total is the sum of quantity times average price. With the rows (2,
            // 4) and (3, 1.5) it comes to 8 + 4.5 = 12.5.
            foreach (var f in this.productSinObject)
                sumAverage += f._TempQuantity * f._AveragePrice;

            this.SumAverageMoney.Text = sumAverage.ToString();
        }

        /// <summary>
        /// 库房发生变化,重置当前的数量
        /// </summary>
        /// <param name="store"></param>
        private void ChangedStoreS(StoreS store)
        {
            // Nothing is checked when a store is optional or negative stock is allowed.
            if (!this.mustHasStoreS || this.canNegativeSales) return;

            // Without a valid store the list is emptied, because there is no stock left to check
            // against.
            if (store is null || store.Id == -1) { this.productSinObject.Clear(); return; }

            // For example, if the check returns {5, 7} for rows with Id 5, 7 and 9, then row 9 is
            // removed unless it is flagged deleted.
            var ids = ELLADOR.Data.Table.ProductSInStoreS.CheckQuantity(store.Id, this.productSinObject.ToArray());
            if (!(ids is null))
            {
                // The stock check returns the ids with enough stock; every row not flagged deleted
                // whose Id is not among them is removed.
                foreach (var product in this.productSinObject.Where(f => f.Flag != ELLADOR.Data.Table.ProductS.EnumFlag.Del && !ids.Contains(f.Id)).ToList())
                    this.productSinObject.Remove(product);
            }

            // The list is bound again and its quantities are loaded for the new store.
            this.dataGridObject.ItemsSource = this.productSinObject;
            ELLADOR.Data.Table.ProductS.InitQuantity(this.productSinObject, store.Id);
        }

        /// <summary>
        /// 初始化菜单
        /// </summary>
        private void InitMenu()
        {
            // The order here sets the menu indices, and IsReadOnly relies on the export item being
            // last.
            this.dataGridObject.BodyMenu.Items.Add(this.NewRow());
            this.dataGridObject.BodyMenu.Items.Add(this.RemoveAllRow());
            this.dataGridObject.BodyMenu.Items.Add(new Separator());
            this.dataGridObject.BodyMenu.Items.Add(this.UpRow());
            this.dataGridObject.BodyMenu.Items.Add(this.DownRow());
            this.dataGridObject.BodyMenu.Items.Add(new Separator());
            this.dataGridObject.BodyMenu.Items.Add(this.DaoRu());
            this.dataGridObject.BodyMenu.Items.Add(this.DaoChu());
        }

        private MenuItem UpRow()
        {
            var item = new MenuItem();
            item.Header = "向上移↑";
            item.Click += (ss, ee) => this.UpSelectedRow();
            return item;
        }
        private MenuItem DownRow()
        {
            var item = new MenuItem();
            item.Header = "向下移↓";
            item.Click += (ss, ee) => this.DownSelectedRow();
            return item;
        }

        /// <summary>
        /// 新增一行
        /// </summary>
        /// <returns></returns>
        private MenuItem NewRow()
        {
            var item = new MenuItem();
            item.Header = "新增行";
            item.Click += (ss, ee) =>
            {
            };
            return item;
        }
        /// <summary>
        /// 删除所有内容
        /// </summary>
        /// <returns></returns>
        private MenuItem RemoveAllRow()
        {
            var item = new MenuItem();
            item.Header = "清空";
            // Clear raises a reset notification, so the totals drop to 0.
            item.Click += (ss, ee) => { this.productSinObject.Clear(); };
            return item;
        }

        /// <summary>
        /// 导入数据文件
        /// </summary>
        /// <returns></returns>
        private MenuItem DaoRu()
        {
            var item = new MenuItem();
            item.Header = "导入数据";
            item.Click += (ss, ee) =>
            {
                // Import uses the same store requirement as the picker, because product lookups
                // are made in the context of the store.
                if (this.mustHasStoreS && this.storeS is null)
                {
                    MessageWindow.Show(ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus.仓库验证失败.ToString());
                    return;
                }

                var file = new DrateNo.Utility.IO.FileTools();
                var daTable = file.ImportFileToDataTable(typeof(ELLADOR.Data.Table.ProductS).Name, string.Empty);
                // A null table ends the import without a message.
                if (daTable is null) return;

                // All three key columns must be present, even when only one of them holds a value
                // in a given row.
                if (!daTable.Columns.Contains("Id") || !daTable.Columns.Contains("Code") || !daTable.Columns.Contains("Barcode"))
                {
                    MessageWindow.Show("数据表列名不正确，请检查文件首行是否包含 Id/Code/Barcode 列头");
                    return;
                }

                //Id/Code/Barcode
                foreach (System.Data.DataRow dr in daTable.Rows)
                {
                    // Cells that are not strings are read as null, so that row falls through to
                    // the next key or is skipped.
                    var productS = GetProductSbyDaoRu(dr["Id"] as string, dr["Code"] as string, dr["Barcode"] as string);
                    if (productS is null) continue;

                    //强制刷新数量和价格值
                    var dNumber = productS._TempPrice;
                    // The product's own price is kept unless the file has a _TempPrice column with
                    // a value that parses.
                    if (daTable.Columns.Contains("_TempPrice"))
                        if (double.TryParse(dr["_TempPrice"].ToString(), out dNumber)) productS._TempPrice = dNumber;

                    // The quantity is reset here so that a failed parse leaves the product's own
                    // _TempQuantity unchanged.
                    dNumber = 0;
                    if (daTable.Columns.Contains("_TempQuantity"))
                        if (double.TryParse(dr["_TempQuantity"].ToString(), out dNumber)) productS._TempQuantity = dNumber;

                    if (daTable.Columns.Contains("Note"))
                        productS.Note = (dr["Note"] as string);

                    // Each Add raises CollectionChanged, so the totals are recalculated once per
                    // imported row.
                    this.productSinObject.Add(productS);
                }
            };
            return item;
        }

        /// <summary>
        /// 取得导入时候的 productS
        /// </summary>
        /// <param name="id"></param>
        /// <param name="code"></param>
        /// <param name="barCode"></param>
        private ELLADOR.Data.Table.ProductS GetProductSbyDaoRu(string id, string code, string barCode)
        {
            ELLADOR.Data.Table.ProductS productS = null;

            long lId = -1;
            long? storeId = null;
            if (!(this.storeS is null)) storeId = this.storeS.Id;

            // The lookup order is Id, then Code, then Barcode. An Id is used only when it parses
            // and is not -1; for example, Id "abc" with Code "P01" looks the product up by its
            // code. storeId stays null when no store is set.
            if (!string.IsNullOrEmpty(id) && long.TryParse(id, out lId) && lId != -1) productS = ELLADOR.Data.Table.ProductS.GetObject(storeId, lId);
            else if (!string.IsNullOrEmpty(code)) productS = ELLADOR.Data.Table.ProductS.GetObject(storeId, code);
            else if (!string.IsNullOrEmpty(barCode)) productS = ELLADOR.Data.Table.ProductS.GetObject(storeId, barCode);

            return productS;
        }

        /// <summary>
        /// 导出数据文件
        /// </summary>
        /// <returns></returns>
        private MenuItem DaoChu()
        {
            var item = new MenuItem();
            item.Header = "导出数据";
            item.Click += (ss, ee) =>
            {
                var file = new DrateNo.Utility.IO.FileTools();
                // Export stays enabled even when the grid is read-only.
                file.ExportDataGridToFile(this.dataGridObject, string.Empty);
            };
            return item;
        }


    }
}
