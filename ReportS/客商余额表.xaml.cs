/*
 * Builds a balance chart for every counterparty whose CorS.Money is nonzero. When the window
 * loads, it reads Name and Money for those rows and splits each signed amount into one of two
 * non-negative columns. It then hands the list to uCdataGrid1 with one column series per side.
 */
using DrateNo.Utility;
using ELLADOR.Data;
using ReportS.UC;
using System.Collections.Generic;
using System.Data;
using System.Windows;

namespace ReportS
{
    /// <summary>
    /// 客商余额表.xaml 的交互逻辑
    /// </summary>
    public partial class 客商余额表: Window
    {
        #region void

        public 客商余额表()
        {
            InitializeComponent();
            // Loading the data is deferred to the Loaded event, so the query and grid setup run
            // only after InitializeComponent has built uCdataGrid1.
            this.Loaded += (ss, ee) => InitVar();
        }

        private void InitVar()
        {
            List<Money> list = new List<Money>();
            var rows = SQLdata.GetDataRows("select Name,Money from CorS where Money<>0");
            Money money;
            foreach (DataRow item in rows)
            {
                money = new Money();
                money.Name = item["Name"] as string;
                // The sign of Money chooses the column and the magnitude is stored, so -120 gives
                // MoneyF = 120 with MoneyZ left at 0, and 80 gives MoneyZ = 80. Because the query
                // drops zero balances, each row fills exactly one side.
                if ((double)item["Money"] > 0)
                    money.MoneyZ = System.Math.Abs((double)item["Money"]);
                else
                    money.MoneyF = System.Math.Abs((double)item["Money"]);
                list.Add(money);
            }
            // The ValueName strings must match the Money property names, because each series binds
            // its values by that name.
            this.uCdataGrid1.Init(DataTableText.客商余额表, list
             , new CharProperty { Series = new System.Windows.Controls.DataVisualization.Charting.ColumnSeries(), ValueTitle = "己方欠款", ValueName = "MoneyZ" }
            , new CharProperty { Series = new System.Windows.Controls.DataVisualization.Charting.ColumnSeries(), ValueTitle = "客商欠款", ValueName = "MoneyF" });
        }

        #endregion

        /// <summary>
        /// 一个客商的余额：MoneyZ 己方欠款，MoneyF 客商欠款
        /// </summary>
        class Money
        {
            public string Name { get; set; }
            public double MoneyZ { get; set; }
            public double MoneyF { get; set; }
        }
    }
}
