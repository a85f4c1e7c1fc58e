/*
 * Extends the WPF DataGrid so that its columns come from a list of column settings
 * (`UserUIparams.Items`), and adds a right-click header menu and a right-click body menu. Setting
 * `UserParams` runs `InitColumns`, which first writes the current widths and display indexes back
 * to the old settings list. It then rebuilds the grid columns and one header-menu item per
 * setting, in `Index` order. A right-click stores the clicked bound column. `GetColumnBinding`
 * uses that column's binding path to find its settings entry, and the search flag, text alignment
 * and visibility items all change that entry. Sorting stores the sort column and direction in the
 * same parameter object.
 */
using DrateNo.Utility.Configuration;
using NPOI.HSSF.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Markup;
using System.Xml.Linq;
using System.Collections;
using System.Runtime.CompilerServices;

namespace DrateNo.Utility.UC
{
    public class DataGridExt : DataGrid
    {
        /// <summary>
        /// Holds only the "移除选中行" item built by `InitBodyMenu`; callers can add more items through
        /// `BodyMenu`.
        /// </summary>
        private ContextMenu contextMenuOnBody = new ContextMenu();
        /// <summary>
        /// Its first three items are fixed (search toggle, separator, alignment submenu).
        /// `InitColumns` removes only the items after them, and the `Opened` handler relies on
        /// `Items[0]` being the search toggle.
        /// </summary>
        private ContextMenu contexMenuOnHeader = new ContextMenu();
        /// <summary>
        /// Static, so the comparer is created by the first grid that runs `InitColumns` and shared
        /// by all later instances.
        /// </summary>
        private static Comparison<DataGridColumnHeaderBinding> compare;
        /// <summary>
        /// Set on each right-click: the clicked header's column, or null for the body or for
        /// template columns, which are not `DataGridBoundColumn`.
        /// </summary>
        private DataGridBoundColumn selectedDataGridBoundColumn = null;
        /// <summary>
        /// The settings list itself, not a copy: visibility, width, index, alignment and search
        /// changes are written straight into its entries.
        /// </summary>
        private List<DataGridColumnHeaderBinding> columns = null;
        private bool lastRowBlod = false;
        private UserUIparams userParams = null;
        private bool showBodyMenu = false;
        private bool showHeaderMenu = true;
        public DataGridExt() {
            // In the designer the constructor stops here, so no styles, brush or menus are set up.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            ResourceDictionary dictionary = new ResourceDictionary();
            // Merges the library's `Generic.xaml`; `ColumnTextAlign` and `AddColumn` look up their
            // element styles by key in these resources.
            dictionary.Source = new Uri(@"Pack://application:,,,/DrateNo.Utility;Component/themes/Generic.xaml");
            this.Resources.MergedDictionaries.Add(dictionary);//引用样式
            this.CanUserDeleteRows = false;
            this.AlternationCount = 1;
            System.Windows.Media.BrushConverter brushConverter = new System.Windows.Media.BrushConverter();
            // `ConvertFromString` throws if the configured brush string is not a valid brush.
            if (brushConverter.CanConvertFrom(typeof(string)))
                AlternatingRowBackground = (Brush)brushConverter.ConvertFromString(DrateNoConfig.AppConfig.BrushString);
            this.AllowDrop = true;
            InitMenu();
            InitEvent();
        }
        private void InitEvent() {
            // Refreshes the search check mark each time the header menu opens, because one menu
            // instance is shared by all columns.
            contexMenuOnHeader.Opened += new RoutedEventHandler(contexMenuOnHeader_Opened);
        }
        void contexMenuOnHeader_Opened(object sender, RoutedEventArgs e) {
            DataGridColumnHeaderBinding columnBinding = GetColumnBinding();
            if (columnBinding == null) return;
            MenuItem search = (MenuItem)contexMenuOnHeader.Items[0];
            search.IsChecked = columnBinding.CanSearch;
        }
        protected override void OnLoadingRow(DataGridRowEventArgs e) {
            base.OnLoadingRow(e);
            //显示行号
            int index = e.Row.GetIndex() + 1;
            // Row headers show a 1-based number: the container at index 0 shows 1.
            e.Row.Header = index;
            //最后一行设置成加粗显示，可以放在说明当前行是合并行
            if (lastRowBlod) e.Row.FontWeight = (index == this.Items.Count ? FontWeights.Bold : FontWeights.Normal);
            //是否为首次维修
            ELLADOR.Data.Table.AfterSaleServiceS item = e.Row.Item as ELLADOR.Data.Table.AfterSaleServiceS;
            // Only sets red for first-time items and never resets it, so a row that showed such an
            // item keeps the red foreground.
            if (item != null && item.First) e.Row.Foreground = Brushes.Red;
        }
        /// <summary>
        /// 右键菜单
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e) {
            // Walks up the visual tree from the clicked element to decide whether the click landed
            // on a column header.
            base.OnMouseRightButtonUp(e);
            DependencyObject source = e.OriginalSource as DependencyObject;
            while (source != null && !(source is DataGridColumnHeader))
                source = VisualTreeHelper.GetParent(source);
            DataGridColumnHeader dch = source as DataGridColumnHeader;
            if (dch != null) {
                selectedDataGridBoundColumn = dch.Column as DataGridBoundColumn;
                // When the matching flag is off, `ContextMenu` is not changed, so whichever menu
                // was assigned earlier stays on the grid.
                if (showHeaderMenu)
                    this.ContextMenu = contexMenuOnHeader;
            } else {
                selectedDataGridBoundColumn = null;
                if (showBodyMenu) this.ContextMenu = contextMenuOnBody;
            }
        }
        protected override void OnSorting(DataGridSortingEventArgs eventArgs) {
            base.OnSorting(eventArgs);
            // Without user parameters the sort is applied but not remembered.
            if (userParams == null) return;
            try
            {
                //保存当前排序
                userParams.SortName = eventArgs.Column.SortMemberPath;
                // Read after the base call; when the column reports no direction, `Descending` is
                // stored.
                userParams.SortDirection = eventArgs.Column.SortDirection.HasValue ? eventArgs.Column.SortDirection.Value : ListSortDirection.Descending;
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }
        public bool LastRowBlod {
            set { lastRowBlod = value; }
        }
        /// <summary>
        /// 设置后可自动保存设置，并可通过菜单修改多选可视的列
        /// </summary>
        public UserUIparams UserParams {
            get { return userParams; }
            set {
                userParams = value;
                // A null value throws here, because `value.Items` is read at once.
                InitColumns(value.Items);
            }
        }
        /// <summary>
        /// 当右键菜单在Body上时，是否显示菜单（默认情况下，当右键在Header上是显示菜单）
        /// 该属性可以控制右键在Body上是否显示菜单
        /// </summary>
        public bool ShowBodyMenu {
            get { return showBodyMenu; }
            set { showBodyMenu = value; }
        }
        /// <summary>
        /// 当右键菜单在Header上时，是否显示菜单（默认情况下，当右键在Header上是显示菜单）
        /// 该属性可以控制右键在Header上是否显示菜单
        /// </summary>
        public bool ShowHeaderMenu {
            get { return showHeaderMenu; }
            set { showHeaderMenu = value; }
        }
        /// <summary>
        /// 是否可通过表头菜单设置列的可见性（即表头菜单）
        /// </summary>
        public bool EnableColumnVisibility {
            // Shares the `showHeaderMenu` field with `ShowHeaderMenu`, so both properties read and
            // write the same flag.
            get { return showHeaderMenu; }
            set { showHeaderMenu = value; }
        }
        /// <summary>
        /// 是否显示表格内容上的右键菜单
        /// </summary>
        public bool EnableDataGridContextMenu {
            // Shares the `showBodyMenu` field with `ShowBodyMenu`.
            get { return showBodyMenu; }
            set { showBodyMenu = value; }
        }
        public ContextMenu BodyMenu {
            get { return contextMenuOnBody; }
        }
        public void Init(UserUIparams userParams) {
            UserParams = userParams;
        }
       
        public DataGridColumn GetColumn(string bindingName) {
            // Matches on the binding path, not the header text; returns null when no path matches.
            // Template columns (progress bar, image) and hyperlink columns, whose Binding is left
            // unset, never match.
            return Columns.FirstOrDefault(f => f is DataGridBoundColumn && ((DataGridBoundColumn)f).Binding is Binding && ((Binding)((DataGridBoundColumn)f).Binding).Path.Path == bindingName);
        }
        /// <summary>
        /// 获取指定的Cell，必要时滚动条移动到该单元格上
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        public DataGridCell GetCell(int rowIndex, int columnIndex) {
            try
            {
                // `GetRow` may scroll so that a virtualized row gets a container. Any exception,
                // including an out-of-range index or a missing cells presenter, is caught below
                // and turned into null.
                DataGridRow row = GetRow(rowIndex);
                if (row != null) {
                    DataGridCellsPresenter presenter = this.GetVisualChild<DataGridCellsPresenter>(row);
                    DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
                    if (cell == null) {
                        // The cell may not exist yet under column virtualization; scrolling to it
                        // creates it so the second lookup can succeed.
                        ScrollIntoView(row, Columns[columnIndex]);
                        cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
                    }
                    return cell;
                }
            }
            catch { return null; }
            return null;
        }
        public DataGridRow GetRow(int rowIndex) {
            // The lookup returns null for rows that have no container because they are virtualized
            // off screen. The layout update and scroll create the row before the second lookup.
            DataGridRow row = (DataGridRow)ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (row == null) {
                UpdateLayout();
                // An index outside `Items` throws here; this method does not catch it.
                ScrollIntoView(this.Items[rowIndex]);
                row = (DataGridRow)ItemContainerGenerator.ContainerFromIndex(rowIndex);
            }
            return row;
        }
        /// <summary>
        /// Depth-first search that returns the first descendant of type T in child order. It
        /// returns null (the default) when the subtree has none.
        /// </summary>
        public T GetVisualChild<T>(Visual parent) where T : Visual {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++) {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null) {
                    child = GetVisualChild<T>(v);
                }
                if (child != null) {
                    break;
                }
            }
            return child;
        }
        #region 菜单栏
        /// <summary>
        /// 初始化菜单
        /// </summary>
        private void InitMenu() {
            ///当前菜单
            /// <summary>是否搜索</summary>
            MenuItem search = new MenuItem();
            search.IsCheckable = true;
            search.Header = "可搜索";
            search.Click += (ss, ee) =>
            {
                DataGridColumnHeaderBinding ColumnBinding = GetColumnBinding();
                // Flips the entry's `CanSearch` and shows the new value as the check mark. Nothing
                // happens when no settings entry matches the clicked column.
                if (ColumnBinding != null) search.IsChecked = ColumnBinding.CanSearch = !ColumnBinding.CanSearch;
            };
            contexMenuOnHeader.Items.Add(search);
            contexMenuOnHeader.Items.Add(new Separator());
            ///表格内容的排布方式
            MenuItem textAlign = new MenuItem();
            textAlign.Header = "内容布局";
            textAlign.IsCheckable = false;
            contexMenuOnHeader.Items.Add(textAlign);
            textAlign.Items.Add(InitBuJuMenu("左对齐"));
            textAlign.Items.Add(InitBuJuMenu("居中"));
            textAlign.Items.Add(InitBuJuMenu("右对齐"));
            InitBodyMenu();
        }
        /// <summary>
        /// 布局菜单的单个项
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        private MenuItem InitBuJuMenu(string header) {
            MenuItem item = new MenuItem();
            item.Header = header;
            item.IsCheckable = false;
            item.Click += (ss, ee) =>
            {
                // The header text itself is passed on and used as the resource key of the
                // alignment style.
                ColumnTextAlign(header);
            };
            return item;
        }
        /// <summary>
        /// 初始化Body菜单
        /// </summary>
        private void InitBodyMenu() {
            MenuItem deleteMenu = new MenuItem();
            ///移除选中行
            deleteMenu.Header = "移除选中行";
            deleteMenu.Click += (ss, ee) => RemoveSelectedItem();
            BodyMenu.Items.Add(deleteMenu);
        }
        public void RemoveSelectedItem() {
            // Removes the item from the source collection, which must be an `IList`. A null
            // `ItemsSource` or another collection type throws, and a fixed-size list throws on
            // `Remove`.
            if (SelectedObject() != null) ((IList)ItemsSource).Remove(SelectedObject());
        }
        public object SelectedObject() {
            if (this.SelectedItem != null) return this.SelectedItem;
            else {
                // With cell selection `SelectedItem` can be null, so the row of the first selected
                // cell is used instead.
                if (SelectedCells != null && SelectedCells.Count > 0) return SelectedCells[0].Item;
                else return null;
            }
        }
        /// <summary>
        /// 设置所选择的列的表格文本对齐方式
        /// </summary>
        /// <param name="header">对齐方式（左对齐、居中、右对齐）</param>
        private void ColumnTextAlign(string header) {
            if (selectedDataGridBoundColumn == null) return;
            DataGridColumnHeaderBinding columnBinding = GetColumnBinding();
            if (columnBinding == null) return;
            // Stores the key so that `AddColumn` applies the same style when the columns are
            // rebuilt.
            columnBinding.StyleKey = header;
            // A key missing from the resources gives null, which clears the column's element
            // style.
            selectedDataGridBoundColumn.ElementStyle = this.Resources[header] as Style;
        }
        #endregion
        #region 动态列的初始化
        /// <summary>
        /// 根据用户参数初始化表格列，设置列是否显示，如果没有则默认显示
        /// </summary>
        /// <param name="columns"></param>
        private void InitColumns(List<DataGridColumnHeaderBinding> columns) {
            //保持更改表头时保存列的宽度等设置
            SaveDataGridColumnsWidthAndIndex();
            //首先清空表格列
            this.Columns.Clear();
            ///移除掉可以设置表头列是否显示的菜单项
            while (this.contexMenuOnHeader.Items.Count > 3)
                this.contexMenuOnHeader.Items.RemoveAt(3);
            // Only checked in debug builds; a null list fails at the next member access in release
            // builds.
            Debug.Assert(columns != null);
            this.columns = columns;
            // 有列设置时只显示这些列，没有时按数据自动生成
            this.AutoGenerateColumns = columns.Count == 0;
            if (compare == null)
                compare = delegate (DataGridColumnHeaderBinding l, DataGridColumnHeaderBinding r)
                {
                    if (l.Index < r.Index) return -1;
                    else if (l.Index == r.Index) return 0;
                    else return 1;
                };
            // Sorts the caller's list in place by `Index`, ascending. `List.Sort` is not stable,
            // so entries with equal `Index` may change their relative order.
            columns.Sort(compare);
            foreach (DataGridColumnHeaderBinding item in columns)
            {
                MenuItem itemMenu = new MenuItem() { Header = item.Header, IsChecked = item.Visible, Tag = item };
                this.contexMenuOnHeader.Items.Add(itemMenu);
                // The menu item is not checkable, so the handler flips the check mark itself and
                // keeps it in step with `Visible`.
                itemMenu.Click += (ss, ee) =>
                {
                    MenuItem mi = (MenuItem)ss;
                    mi.IsChecked = !mi.IsChecked;
                    DataGridColumnHeaderBinding dataGridHeader = (DataGridColumnHeaderBinding)mi.Tag;
                    dataGridHeader.Visible = !dataGridHeader.Visible;
                    // The grid column is found by its header, as image, progress-bar and hyperlink
                    // columns have no Binding to match.
                    if (!dataGridHeader.Visible)
                        this.Columns.Remove(this.Columns.Where(f => Equals(f.Header, dataGridHeader.Header)).FirstOrDefault());
                    else AddColumn(dataGridHeader);
                };
                // Hidden entries get a menu item but no grid column.
                if (item.Visible) AddColumn(item);
            }
        }
        private void AddColumn(DataGridColumnHeaderBinding item) {
            // `ColumnType` picks the column kind; any unlisted value, including null, gives a text
            // column.
            switch (item.ColumnType) {
                case "ProgressBar":
                    {
                        DataGridTemplateColumn column = new DataGridTemplateColumn();
                        column.Header = item.Header;
                        // A width of 0 means no saved width, so the column keeps its default
                        // width.
                        if (item.Width != 0) column.Width = item.Width;
                        XNamespace ns = @"http://schemas.microsoft.com/winfx/2006/xaml/presentation";
                        XName _DataTemplate = ns + "DataTemplate";
                        XElement root = new XElement(
                            _DataTemplate,
                            new XAttribute("xmlns", @"http://schemas.microsoft.com/winfx/2006/xaml/presentation"),
                            //创建<ProgressBar Value="{Binding ...}" Minimum="0" Maximum="1"/>节点
                            new XElement(ns + "ProgressBar", new XAttribute("Value", "{Binding " + item.BindingName + "}"),
                                new XAttribute("Minimum", "0"), new XAttribute("Maximum", "1")
                            )
                        );

                        var reader = root.CreateReader();
                        // The template is built as XAML text in the presentation namespace and
                        // parsed at runtime. This lets the binding path come from the settings
                        // entry.
                        column.CellTemplate = XamlReader.Load(reader) as DataTemplate;
                        this.Columns.Add(column);
                    }
                    break;
                case "CheckBox":
                    {
                        DataGridCheckBoxColumn column = new DataGridCheckBoxColumn();//CheckBox
                        if (item.Width != 0) column.Width = item.Width;
                        column.IsReadOnly = item.IsReadOnly;
                        column.Header = item.Header;
                        column.Binding = new Binding(item.BindingName);
                        this.Columns.Add(column);
                    }
                    break;
                case "Image":
                    {
                        DataGridTemplateColumn column = new DataGridTemplateColumn();
                        column.Header = item.Header;
                        if (item.Width != 0) column.Width = item.Width;
                        XNamespace ns = @"http://schemas.microsoft.com/winfx/2006/xaml/presentation";
                        XName _DataTemplate = ns + "DataTemplate";
                        XElement root = new XElement(
                            _DataTemplate,
                            new XAttribute("xmlns", @"http://schemas.microsoft.com/winfx/2006/xaml/presentation"),
                            new XElement(
                                ns + "Image",
                                new XAttribute("Source", "{Binding " + item.BindingName + "}"),
                                new XAttribute("Stretch", "Fill"),
                                new XAttribute("Width", column.Width),
                                new XAttribute("Height", column.Width))
                            );

                        var reader = root.CreateReader();
                        column.CellTemplate = XamlReader.Load(reader) as DataTemplate;
                        this.Columns.Add(column);
                    }
                    break;
                case "Hyperlink":
                    {
                        DataGridHyperlinkColumn column = new DataGridHyperlinkColumn();
                        if (item.Width != 0) column.Width = item.Width;
                        column.ElementStyle = this.Resources[item.StyleKey] as Style;
                        column.IsReadOnly = item.IsReadOnly;
                        column.Header = item.Header;
                        // Binding (NavigateUri) stays unset: a click raises Hyperlink.Click, which
                        // PageDataGrid passes on, while a NavigateUri would navigate its Frame away.
                        column.ContentBinding = new Binding(item.ContentBindingName);
                        this.Columns.Add(column);
                    }
                    break;
                default:
                    {
                        DataGridTextColumn column = new DataGridTextColumn();
                        if (item.Width != 0) column.Width = item.Width;
                        column.ElementStyle = this.Resources[item.StyleKey] as Style;
                        column.IsReadOnly = item.IsReadOnly;
                        column.Header = item.Header;
                        column.Binding = new Binding(item.BindingName);
                        this.Columns.Add(column);
                    }
                    break;
            }
            // Stores the column count after the add, which gives a 1-based position: the third
            // column added gets `Index` 3. The next `InitColumns` sorts on this value unless the
            // save step has overwritten it with the 0-based `DisplayIndex`.
            item.Index = this.Columns.Count;
        }
        /// <summary>
        /// 增加一列
        /// </summary>
        /// <param name="header"></param>
        /// <param name="binding"></param>
        /// <param name="isReadOnly"></param>
        public void AddColumn(string header, string binding, bool isReadOnly) {
            DataGridTextColumn column = new DataGridTextColumn();
            column.IsReadOnly = isReadOnly;
            column.Header = header;
            column.Binding = new Binding(binding);
            // Columns added this way have no settings entry, so they get no visibility menu item
            // and their width is not saved.
            this.Columns.Add(column);
        }
        private void SaveDataGridColumnsWidthAndIndex() {
            // Nothing is saved before the first settings list is set or when there is no user
            // configuration.
            if (columns == null || DrateNoConfig.UserConfig == null) return;
            // Each grid column's width and display index go to the list entry with its header;
            // hidden entries have no grid column, and auto-generated columns no entry.
            for (int i = 0; i < Columns.Count; i++) {
                DataGridColumn dcol = Columns[i];
                DataGridColumnHeaderBinding col = columns.Find(f => Equals(f.Header, dcol.Header));
                if (col == null) continue;
                // `ActualWidth` is the rendered width, so a star or auto column comes back as a
                // fixed pixel width the next time it is built.
                col.Width = dcol.ActualWidth;
                col.Index = dcol.DisplayIndex;
            }
        }
        private DataGridColumnHeaderBinding GetColumnBinding() {
            // A hyperlink column has no Binding (only ContentBinding), so no entry is found for it
            // and its search and alignment items do nothing.
            if (selectedDataGridBoundColumn == null || !(selectedDataGridBoundColumn.Binding is Binding) || columns == null) return null;
            // Returns the first entry whose `BindingName` equals the selected column's binding
            // path, or null when there is none.
            return columns.Find(f => f.BindingName == ((Binding)selectedDataGridBoundColumn.Binding).Path.Path);
        }
        #endregion
    }
}
