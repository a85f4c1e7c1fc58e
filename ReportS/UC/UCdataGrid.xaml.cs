/*
 * Report view that shows one data set in a grid and, optionally, a chart. Init reloads the grid
 * layout only when the table text changes, turns the data into a list once, and binds every
 * CharProperty series to that list on a shared independent axis. ShowChart resizes the chart row
 * and toggles the splitter, and HideChart forces the chart off. Print prints either the grid alone
 * or a DataSet with extra tables first.
 */
using System.Collections;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.IO;
using DrateNo.Utility.Print;

namespace ReportS.UC
{
    /// <summary>
    /// 报表的表格与图表：表格按用户的 DataTableText 布局显示数据，图表每个 CharProperty 一个系列
    /// </summary>
    public partial class UCdataGrid : UserControl
    {
        /// <summary>图表横轴依次取数据项的这些属性之一</summary>
        private static readonly string[] independentPaths = { "_Name", "Name", "_ProductSName", "OrderDateTime", "_OrderDateTime", "OrderNO" };
        /// <summary>
        /// Remembered by Init so Print can pass the same layout key.
        /// </summary>
        private DataTableText tableText = DataTableText.Null;
        private bool hideChart = false;

        public UCdataGrid()
        {
            InitializeComponent();
            buttonPrint.Click += (ss, ee) => Print();
            buttonExport.Click += (ss, ee) => new FileTools().ExportDataGridToFile(dataGridExt1);
            toggleButtonChart.Click += (ss, ee) => ShowChart(toggleButtonChart.IsChecked == true);
        }

        /// <summary>为 true 时不显示图表</summary>
        public bool HideChart
        {
            get { return hideChart; }
            set
            {
                hideChart = value;
                toggleButtonChart.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                // Hiding collapses the chart row at once. Unhiding only shows the toggle, and the
                // chart waits for a click or the next Init.
                if (value) ShowChart(false);
            }
        }

        /// <summary>打印时在表格前打印的其它数据（如日期范围）</summary>
        public object OtherObjectForPrint { get; set; }

        public void Init(DataTableText tableText, IEnumerable data, params CharProperty[] chars)
        {
            Init(tableText, data, true, chars);
        }

        /// <param name="showChart">为 true 时立即显示图表，否则按“图表”再显示</param>
        public void Init(DataTableText tableText, IEnumerable data, bool showChart, params CharProperty[] chars)
        {
            this.tableText = tableText;
            // Grid columns are rebuilt only for a new table text, so refreshing the same report
            // keeps the user's layout.
            if (dataGridExt1.UserParams == null || dataGridExt1.UserParams.TableText != tableText)
                dataGridExt1.Init(DrateNoConfig.UserConfig.GetUserUIparams(tableText));
            // 查询只执行一次，表格与图表共用结果
            IList list = data as IList ?? new ArrayList(data == null ? new object[0] : data.Cast<object>().ToArray());
            dataGridExt1.ItemsSource = list;

            // The axis property is the first name in independentPaths that the first item's type
            // has. For example, an item with Name and OrderNO but no _Name uses Name. An empty
            // list or no match leaves it null.
            string independent = list.Count == 0 ? null : independentPaths.FirstOrDefault(p => list[0].GetType().GetProperty(p) != null);
            chart1.Series.Clear();
            foreach (CharProperty c in chars)
            {
                c.Series.Title = c.ValueTitle;
                c.Series.DependentValuePath = c.ValueName;
                c.Series.IndependentValuePath = independent;
                c.Series.ItemsSource = list;
                chart1.Series.Add(c.Series);
            }
            // With no series the toggle is disabled and the chart stays hidden.
            toggleButtonChart.IsEnabled = chars.Length > 0;
            // The chart opens only if it was requested, there is at least one series, and
            // HideChart is off.
            ShowChart(showChart && chars.Length > 0 && !hideChart);
        }

        private void ShowChart(bool show)
        {
            toggleButtonChart.IsChecked = show;
            // A star height gives the chart the remaining space, while zero hides the row but
            // keeps the chart's series.
            rowChart.Height = show ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
            gridSplitter1.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Print()
        {
            // Without extra data the grid is printed directly.
            if (OtherObjectForPrint == null)
            {
                PrintForm.ShowPrint(dataGridExt1, tableText, null);
                return;
            }
            DataSet ds = new DataSet();
            // The DataSet holds the extra object's tables, followed by a table built from the
            // grid.
            ds.Tables.AddRange(PrintForm.GetDataTable(OtherObjectForPrint));
            ds.Tables.Add(PrintForm.GridTable(dataGridExt1));
            PrintForm.ShowPrint(ds, tableText, null);
        }
    }
}
