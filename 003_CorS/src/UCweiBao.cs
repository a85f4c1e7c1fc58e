using System;
using System.Windows.Controls;

namespace CorS
{
    /// <summary>
    /// 维保合同：有效期与服务级别
    /// </summary>
    public class UCweiBao : UserControl
    {
        private readonly TextBlock textBlock = new TextBlock();

        public UCweiBao()
        {
            Content = textBlock;
        }

        public void SetDate(DateTime start, DateTime end, string levelName)
        {
            textBlock.Text = "维保合同 " + start.ToShortDateString() + " 至 " + end.ToShortDateString() + "，级别：" + levelName;
        }
    }
}
