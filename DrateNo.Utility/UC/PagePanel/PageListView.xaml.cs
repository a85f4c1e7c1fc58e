/*
 * Shows items in two lists. Choosing a group on the left filters the right list to items whose
 * GroupSId property equals that group's Id, and no selection shows every item. Init picks the
 * DataTemplate for each list by enum name, falling back to the body template when a named resource
 * is missing. InitData stores the full item list that the filtering reads from. Double-click,
 * selection and previewed commands on the right list are re-raised through the page's own events
 * for the host to subscribe to.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DATA = ELLADOR.Data.Table;
namespace DrateNo.Utility.UC.PagePanel
{
    /// <summary>
    /// 缩略图视图：左边分组（ListViewExt），右边按模版显示的项目（ListView）
    /// </summary>
    public partial class PageListView : Page, IPagePanel
    {
        /// <summary>
        /// 数据模版名称，即本页资源中 DataTemplate 的键
        /// </summary>
        public enum EnumModeTemplete
        {
            /// <summary>
            /// For the group list Init swaps Null for the header template. For the item list it is
            /// looked up by name like any other value.
            /// </summary>
            Null,
            HeaderItemTemplateHaveImgAndText,
            BodyItemTemplateHaveImgAndText,
            图片模版,
            按钮模版,
            文字模版,
            模式1,
            模式2,
            模式3,
            模板1双列交错样式,
            模板2单列样式1,
            模板3单列样式2
        }

        /// <summary>
        /// The full, unfiltered list from InitData, which ShowGroupItems filters again on every
        /// group change. InitHomeData does not touch it.
        /// </summary>
        private IList items = null;

        public PageListView()
        {
            InitializeComponent();
            InitEvent();
        }

        public event UCPagePanel.dDoubleClickItem ItemDoubleClick;
        public event UCPagePanel.dClickItem ItemClick;
        public event UCPagePanel.dHyperlinkClickItem HyperlinkClick;
        public event UCPagePanel.dScrollMove ScrollMove;

        private void InitEvent()
        {
            listViewRight.MouseDoubleClick += (ss, ee) =>
            {
                if (listViewRight.SelectedItem != null && ItemDoubleClick != null)
                    ItemDoubleClick(listViewRight.SelectedItem);
            };
            listViewRight.SelectionChanged += (ss, ee) =>
            {
                // The item is wrapped in a DataGridCellInfo with no column, so handlers shared
                // with the grid view get the same argument type.
                if (listViewRight.SelectedItem != null && ItemClick != null)
                    ItemClick(new DataGridCellInfo(listViewRight.SelectedItem, null));
            };
            listViewExtLeft.SelectionChanged += (ss, ee) => ShowGroupItems();
            // Every command previewed on the right list is forwarded, not only scrolling.
            CommandManager.AddPreviewExecutedHandler(listViewRight, (ss, ee) => { if (ScrollMove != null) ScrollMove(ss, ee); });
        }

        /// <summary>
        /// 显示所选分组的项目（项目的 GroupSId 等于分组 Id），未选分组时显示全部
        /// </summary>
        private void ShowGroupItems()
        {
            DATA.GroupS group = listViewExtLeft.SelectedItem as DATA.GroupS;
            if (group == null || items == null)
            {
                listViewRight.ItemsSource = items;
                return;
            }
            // Reflection lets any item type with a GroupSId property take part; items without it
            // are left out. The value is widened to a long before being compared with group.Id.
            // ToList makes the shown list a snapshot taken at selection time.
            listViewRight.ItemsSource = items.Cast<object>().Where(f =>
            {
                var pi = f.GetType().GetProperty("GroupSId");
                return pi != null && object.Equals(System.Convert.ToInt64(pi.GetValue(f, null)), group.Id);
            }).ToList();
        }

        private DataTemplate GetTemplate(EnumModeTemplete name)
        {
            // TryFindResource returns null when the name is missing. The fallback uses
            // FindResource, which throws if the body template is also missing.
            return (TryFindResource(name.ToString()) ?? FindResource(EnumModeTemplete.BodyItemTemplateHaveImgAndText.ToString())) as DataTemplate;
        }

        #region 接口实现
        public void Init(UserUIparams userUIparams, params EnumModeTemplete[] templeteName)
        {
            // [0] 分组模版，[1] 项目模版；只给一个时它是项目模版
            EnumModeTemplete header = templeteName.Length > 1 ? templeteName[0] : EnumModeTemplete.HeaderItemTemplateHaveImgAndText;
            // With three or more names, [0] is the header and the last is the body, and the ones
            // in between are ignored. With none, both lists use the default templates.
            EnumModeTemplete body = templeteName.Length > 0 ? templeteName[templeteName.Length - 1] : EnumModeTemplete.BodyItemTemplateHaveImgAndText;
            listViewExtLeft.ItemTemplate = GetTemplate(header == EnumModeTemplete.Null ? EnumModeTemplete.HeaderItemTemplateHaveImgAndText : header);
            listViewRight.ItemTemplate = GetTemplate(body);
        }
        public void InitHomeData(IList obj)
        {
            // If a group was selected, clearing it fires SelectionChanged and ShowGroupItems sets
            // the stored items first. The next line then replaces them with the home list.
            listViewExtLeft.SelectedItem = null;
            listViewRight.ItemsSource = obj;
        }
        public void InitData(IList<DATA.GroupS> groups, IList items)
        {
            this.items = items;
            // Null groups hide the left list. With nothing selected, ShowGroupItems then shows all
            // items.
            listViewExtLeft.Visibility = groups == null ? Visibility.Collapsed : Visibility.Visible;
            listViewExtLeft.ItemsSource = groups;
            ShowGroupItems();
        }
        public object SelectedItem
        {
            get { return listViewRight.SelectedItem; }
        }
        public object SelectedGroupItem
        {
            get { return listViewExtLeft.SelectedItem; }
        }
        public IList SelectedItems
        {
            get { return listViewRight.SelectedItems; }
        }
        public Brush BackgroundBrush
        {
            set { listViewExtLeft.Background = listViewRight.Background = value; }
        }
        public Brush ForegroundBrush
        {
            set { listViewExtLeft.Foreground = listViewRight.Foreground = value; }
        }
        #endregion
    }
}
