/*
 * Holds the per-view UI settings as one object: the bound table text, the main view mode, chart
 * layout choices, grid column bindings and sort settings. Mode is only a typed wrapper over the
 * ViewMode integer, and is excluded from XML serialization so that only the integer is written.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace DrateNo.Utility
{
    /// <summary>
    /// UI集参数集合
    /// </summary>
    public partial class UserUIparams
    {
        private DataTableText tableText;
        /// <summary>
        /// 界面上绑定的控件关联数据库表bh
        /// </summary>
        public DataTableText TableText
        {
            get { return tableText; }
            set { tableText = value; }
        }

        /// <summary>
        /// 当前主界面的视图方式
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public UC.UCPagePanel.EnumMode Mode
        {
            // Casts the stored integer straight to the enum without checking it, so any integer
            // read back from XML round-trips unchanged.
            get { return (UC.UCPagePanel.EnumMode)ViewMode; }
            set { ViewMode = (int)value; }
        }

        /// <summary>
        /// 当前主界面的视图方式整形值
        /// </summary>
        public int ViewMode
        {
            get { return viewMode; }
            set { viewMode = value; }
        }

        /// <summary>
        /// 上次拖动后的图表上面部份高度
        /// </summary>
        public double ChartSplitLineHeight
        {
            get { return chartSplitLineHeight; }
            set { chartSplitLineHeight = value; }
        }

        /// <summary>
        /// 图表视图，哪个系列在上面
        /// </summary>
        public string ChartColumnSeriesName
        {
            get { return chartColumnSeriesName; }
            set { chartColumnSeriesName = value; }
        }


        /// <summary>
        /// 当前表里的字段，以拥影响Grid界面设置
        /// </summary>
        public List<DataGridColumnHeaderBinding> Items
        {
            get
            {
                // Built lazily on first read; setting Items to null makes the next read call
                // GetListViewBinding again.
                if (items == null)
                    items = GetListViewBinding();
                return items;
            }
            set { items = value; }
        }

        /// <summary>
        /// 排列字段
        /// </summary>
        public string SortName
        {
            // SortName and SortDirection are stored separately, and nothing here checks that
            // SortName matches an entry in Items.
            get { return sortName; }
            set { sortName = value; }
        }

        /// <summary>
        /// 排列方式
        /// </summary>
        public ListSortDirection SortDirection
        {
            get { return sortDirection; }
            set { sortDirection = value; }
        }
    }
}
