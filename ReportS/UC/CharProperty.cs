/*
 * Carries one chart series with its title and the property path it plots. UCdataGrid.Init applies
 * both to the series and binds it to the shared data.
 */
using System.Windows.Controls.DataVisualization.Charting;

namespace ReportS.UC
{
    /// <summary>
    /// 报表图表的一个系列：ValueName 为数值的属性名，ValueTitle 为系列标题
    /// </summary>
    public class CharProperty
    {
        public DataPointSeries Series { get; set; }
        public string ValueTitle { get; set; }
        public string ValueName { get; set; }
    }
}
