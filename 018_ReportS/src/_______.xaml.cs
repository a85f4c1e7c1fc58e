using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ReportS
{
    /// <summary>
    /// 积分消费明细表.xaml 的交互逻辑
    /// </summary>
    public partial class 积分消费明细表 : Window
    {
        public 积分消费明细表()
        {
            InitializeComponent();
        }
    }
}
