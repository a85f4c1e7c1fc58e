/*
 * Window whose search button fetches records for the selected date-time range and shows them in
 * the grid.
 */
using DrateNo.Utility;
using ELLADOR.Data.Table;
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
            // The range is read on each click, so later date changes take effect.
            buttonSearch.Click += (ss, ee) => uCdataGrid1.Init(DataTableText.积分消费明细表, VipIO.GetList(uCDateTime1.StartDateTime, uCDateTime1.EndDateTime));
        }
    }
}
