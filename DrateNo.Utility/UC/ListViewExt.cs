/*
 * A single-selection ListView that scrolls each newly selected item into view; clearing the
 * selection leaves the scroll position alone.
 */
using System.Windows.Controls;

namespace DrateNo.Utility.UC
{
    /// <summary>
    /// 分组列表：单选的 ListView，选中项保持在可见区域
    /// </summary>
    public class ListViewExt : ListView
    {
        public ListViewExt()
        {
            SelectionMode = SelectionMode.Single;
            SelectionChanged += (ss, ee) => { if (SelectedItem != null) ScrollIntoView(SelectedItem); };
        }
    }
}
