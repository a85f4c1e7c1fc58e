/*
 * Builds a sales gross-profit report for a date range, the stores ticked in a check combo box and
 * an optional product selection. The constructor fills the store list and wires two buttons: the
 * product button saves the chosen product ids, and the OK button runs FillData with those ids.
 * FillData copies each sales record into a grid row, appends a totals row, and passes the rows and
 * a printable date-range caption to the grid control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DrateNo.Utility;
using ELLADOR.Data.Table;
using static ELLADOR.Data.Table.SysConfig;
using ReportS.UC;

namespace ReportS
{
    public partial class 商品毛利表
    {

        /// <summary>
        /// Stays null until the product button is clicked, and is passed unchanged to the sales
        /// query.
        /// </summary>
        long[] productS = null;
        public 商品毛利表()
        {
            InitializeComponent();
            // In a designer, the store list is not loaded and no events are wired.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            InitVar();
            InitEvent();
        }


        public void InitVar()
        {
            this.checkComboBoxStoreS.DisplayMemberPath = "Name";
            this.checkComboBoxStoreS.ValueMemberPath = "Id";
            this.checkComboBoxStoreS.ItemsSource = MainWindow.allStoreS;


            this.uCdataGrid1.HideChart = true;
            this.uCdataGrid1.dataGridExt1.LastRowBlod = true;
        }

        private void InitEvent()
        {
            // Each click replaces any earlier product selection.
            buttonProductS.Click += (ss, ee) => productS = MainWindow.GetProductSId(ProductS.GetProductS.EnumProductS.全部);
            buttonOK.Click += (ss, ee) => FillData();
        }


        void FillData()
        {
            List<TempClass> list = new List<TempClass>();

            // The selected store values are turned into a long array before querying.
            foreach (var item in ProductSIO.GetListOfSales(uCDateTime1.StartDateTime, uCDateTime1.EndDateTime, NormalUtility.FormatStringToInt64(checkComboBoxStoreS.SelectedValue), productS))
            {

                TempClass row = new TempClass();
                row._GrossProfit = item._GrossProfit;
                row._ProductSName = item._ProductSName;
                row._StoreSName = item._StoreSName;
                row.AveragePrice = item.AveragePrice;
                // The record's Price goes into WholesalePrice; PurchasePrice and _OrderTypeName
                // are left at their defaults.
                row.WholesalePrice = item.Price;
                row.OrderDateTime = item.OrderDateTime;
                row.OrderNO = item.RelatedOrderNO;
                row.Quantity = item.Quantity;
                list.Add(row);
            }
            // Every summed column, AveragePrice included, is rounded to the configured decimal
            // places; for example, 1.25 + 2.5 with one place gives 3.8.
            TempClass total = new TempClass() { _ProductSName = "合计", WholesalePrice = Math.Round(list.Sum(w => w.WholesalePrice), SysConfigParams.DecimalPlaces), Quantity = Math.Round(list.Sum(q => q.Quantity), SysConfigParams.DecimalPlaces), AveragePrice = Math.Round(list.Sum(w => w.AveragePrice), SysConfigParams.DecimalPlaces) };
            // The totals row's gross profit is the rounded sum of the rows' gross profit.
            total._GrossProfit = Math.Round(list.Sum(g => g._GrossProfit), SysConfigParams.DecimalPlaces);
            // The totals row must stay last, because the grid bolds its last row.
            list.Add(total);


            uCdataGrid1.Init(DataTableText.商品毛利表, list);
            // The caption reads as start date, the literal 至, then end date, each formatted as
            // yyyy-MM-dd.
            uCdataGrid1.OtherObjectForPrint = new OtherClass { DateTimeStartToEnd = uCDateTime1.StartDateTime.ToString("yyyy-MM-dd 至 ") + uCDateTime1.EndDateTime .ToString("yyyy-MM-dd")};
        }

        public class TempClass
        {
            public double AveragePrice { get; set; }
            public double PurchasePrice { get; set; }
            public double WholesalePrice { get; set; }
            public double Quantity { get; set; }

            public string OrderNO { get; set; }
            public DateTime? OrderDateTime { get; set; }

            public string _ProductSName { get; set; }
            public string _StoreSName { get; set; }
            public string _OrderTypeName { get; set; }

            public double _GrossProfit { get; set; }


        }
        public class OtherClass
        {
            public string DateTimeStartToEnd { get; set; }
        }

    }
}
