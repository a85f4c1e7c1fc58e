/*
 * Code-behind for a page that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace DrateNo.Utility.UC.PagePanel
{
    /// <summary>
    /// PageStackPanel.xaml 的交互逻辑
    /// </summary>
    public partial class PageStackPanel : Page
    {
        public PageStackPanel()
        {
            InitializeComponent();
        }
    }
}
