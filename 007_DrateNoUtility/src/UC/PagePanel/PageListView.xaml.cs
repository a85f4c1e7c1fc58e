using System.Windows;
using System.Windows.Controls;
using DATA = ELLADOR.Data.Table;
namespace DrateNo.Utility.UC.PagePanel
{
    /// <summary>
    /// PageListViewExt.xaml 的交互逻辑
    /// </summary>
    public partial class PageListViewExt : Page
    {
        /// <summary>
        /// This page shows a ListViewExt on the left and a ListView filling the remaining width.
        /// </summary>
        public PageListViewExt()
        {
            InitializeComponent();
        }
    }
}
