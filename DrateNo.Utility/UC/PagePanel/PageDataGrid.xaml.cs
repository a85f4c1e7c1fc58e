/*
 * Implements IPagePanel as a flat grid page that hands data and user actions to and from
 * dataGridExt1. Init passes the column settings to the grid and ignores the template arguments.
 * Both data-loading methods simply replace ItemsSource, discarding any group information. Grid
 * activity is relayed as the panel's own events: double-clicks and current-cell changes, previewed
 * commands as ScrollMove, and HyperlinkClickEvent as HyperlinkClick with the selected row. Each
 * event is raised only when it has a subscriber.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ELLADOR.Data.Table;
using DrateNo.Utility.Configuration;

namespace DrateNo.Utility.UC.PagePanel
{
    /// <summary>
    /// 分组/普通列表编辑
    /// </summary>
    public partial class PageDataGrid : Page, IPagePanel
    {
        public PageDataGrid()
        {
            InitializeComponent();

            InitEvent();
        }
        /// <summary>
        /// 双击事件
        /// </summary>
        public event UCPagePanel.dDoubleClickItem ItemDoubleClick;
        /// <summary>
        /// 单击事件
        /// </summary>
        public event UCPagePanel.dClickItem ItemClick;
        /// <summary>
        /// 点击超链接文本
        /// </summary>
        public event UCPagePanel.dHyperlinkClickItem HyperlinkClick;
        /// <summary>
        /// 移动事件
        /// </summary>
        public event UCPagePanel.dScrollMove ScrollMove;

        private void InitEvent()
        {
            dataGridExt1.MouseDoubleClick += (ss, ee) => DataGridExtMouseDoubleClick();
            dataGridExt1.CurrentCellChanged += (ss, ee) => DataGridExtMouseClick();
            // A preview handler sees every command executed on the grid, not only scrolling ones,
            // so ScrollMove is raised for each with the original arguments.
            CommandManager.AddPreviewExecutedHandler(dataGridExt1, OnScorllMove);
        }
        /// <summary>
        /// 双击事件
        /// </summary>
        private void DataGridExtMouseDoubleClick()
        {
            // A double-click with no selected row raises nothing.
            if (dataGridExt1.SelectedItem == null || ItemDoubleClick == null)
                return;
            ItemDoubleClick(dataGridExt1.SelectedItem);
        }
        /// <summary>
        /// 单击事件
        /// </summary>
        private void DataGridExtMouseClick()
        {
            if (ItemClick != null)
                ItemClick(dataGridExt1.CurrentCell);
        }
        private void OnScorllMove(object sender, ExecutedRoutedEventArgs e)
        {
            if (ScrollMove != null)
                ScrollMove(sender, e);
        }
        private void HyperlinkClickEvent(object sender, RoutedEventArgs e)
        {
            if (HyperlinkClick != null)
                HyperlinkClick(dataGridExt1.SelectedItem);
        }
        #region 接口实现
        public void Init(UserUIparams userUIparams, params PageListView.EnumModeTemplete[] templeteName)
        {
            dataGridExt1.Init(userUIparams);
        }
        public void InitHomeData(IList obj)
        {
            dataGridExt1.ItemsSource = obj;
        }
        /// <summary>
        /// The groups argument is ignored; only the items are shown.
        /// </summary>
        public void InitData(IList<GroupS> groups, IList items)
        {
            dataGridExt1.ItemsSource = items;
        }
        public object SelectedItem
        {
            get { return dataGridExt1.SelectedItem; }
        }

        public object SelectedGroupItem
        {
            // A plain grid has no group rows, so this is always null.
            get { return null; }
        }
        public IList SelectedItems
        {
            get { return dataGridExt1.SelectedItems; }
        }
        public Brush BackgroundBrush
        {
            set
            {
                dataGridExt1.Background = value;
            }
        }
        public Brush ForegroundBrush
        {
            set
            {
                dataGridExt1.Foreground = value;
            }
        }
        #endregion
    }
}
