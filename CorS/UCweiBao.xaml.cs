/*
 * Shows a maintenance contract as one line of text with its start and end dates and its service
 * level.
 */
using System;
using System.Windows.Controls;

namespace CorS
{
    /// <summary>
    /// 维保合同：有效期与服务级别
    /// </summary>
    public partial class UCweiBao : UserControl
    {
        public UCweiBao()
        {
            InitializeComponent();
        }

        public void SetDate(DateTime start, DateTime end, string levelName)
        {
            // Dates use the current culture's short date format.
            textBlock.Text = "维保合同 " + start.ToShortDateString() + " 至 " + end.ToShortDateString() + "，级别：" + levelName;
        }
    }
}
