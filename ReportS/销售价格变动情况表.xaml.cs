/*
 * Builds a sales price change report. FillData reads the sales orders in the date range for the
 * checked stores and CorS entries and turns each order line into a row. It can narrow the rows to
 * the products chosen in the dialog, then keeps only the rows where a product's price differs from
 * the row before it. The productS field is set by buttonProductS and read when buttonSearch is
 * clicked.
 */
using DrateNo.Utility;
using ELLADOR.Data.Table;
using static ProductS.GetProductS;
using ProductS.OtherWindow;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace ReportS
{
    /// <summary>
    /// 销售价格变动情况表.xaml 的交互逻辑
    /// </summary>
    public partial class 销售价格变动情况表 : Window
    {
        /// <summary>
        /// Null until products are chosen. Any non-null array, even an empty one, limits the rows
        /// to the ids it holds.
        /// </summary>
        long[] productS = null;

        public 销售价格变动情况表()
        {
            this.InitializeComponent();
             // The designer returns here, so no lists are loaded and no events are wired.
             if (DesignerProperties.GetIsInDesignMode(this)) return;
            this.InitVar();
            this.InitEvent();
        }

        public void InitVar()
        {
            this.checkComboBoxStoreS.DisplayMemberPath = "Name";
            this.checkComboBoxStoreS.ValueMemberPath = "Id";
            this.checkComboBoxStoreS.ItemsSource = MainWindow.allStoreS;
            this.checkComboBoxCorS.DisplayMemberPath = "Name";
            this.checkComboBoxCorS.ValueMemberPath = "Id";
            this.checkComboBoxCorS.ItemsSource = MainWindow.allCorS;
        }

        private void InitEvent()
        {
            // Only sellable products (可销售商品) are offered, and a new pick replaces the previous
            // one.
            this.buttonProductS.Click += (ss, ee) => this.productS = MainWindow.GetProductSId(EnumProductS.可销售商品);
            this.buttonSearch.Click += (ss, ee) => this.FillData();
        }

        private void FillData()
        {
            List<int> storeIdAs = new List<int>();
            List<int> corIdAs = new List<int> ();

            // Emptiness is tested on the displayed Text, while the ids come from SelectedValue.
            // That value is split at commas and each piece is parsed with int.Parse. When nothing
            // is checked, the list is left empty.
            if (!string.IsNullOrEmpty(this.checkComboBoxStoreS.Text))
                foreach (string str in this.checkComboBoxStoreS.SelectedValue.Split(','))
                    storeIdAs.Add(int.Parse(str));
            if (!string.IsNullOrEmpty(this.checkComboBoxCorS.Text))
                foreach (string str in this.checkComboBoxCorS.SelectedValue.Split(','))
                    corIdAs.Add(int.Parse(str));

            List<TempClass> prices = new List<TempClass>();
            // Only examined or posted sales orders are read, and empty store or customer arrays are passed
            // through when nothing is checked.
            foreach (var order in SalesOrderS.GetList(uCDateTime1.StartDateTime, uCDateTime1.EndDateTime, new int[] { (int)SalesOrderS.EnumFlag.销售订单}, new int[] { (int)UserS.EnumExamined.已审核, (int)SalesOrderS.EnumEnable.入账 }, storeIdAs.ToArray(), corIdAs.ToArray() ))
            {
                foreach(var product in order.ProductSList  )
                {
                    // Each order line becomes one row. Id and _ProductSId both receive the product
                    // id: Id is used for sorting and comparing, and _ProductSId for the product
                    // filter.
                    TempClass item = new TempClass();
                    item._ProductSId = product.Id;
                    item.Id = product.Id;
                    item._CorSName = order._CorSName;
                    item._Money = product._TempPrice;
                    item._OrderDateTime = order.OrderDateTime;
                    item._ProductSName = product.Name;
                    item._OperatorerSName = order._OperatorerSName;
                    prices.Add(item);
                }
            }
            // Filtering happens first, so only the chosen products' rows take part in the change
            // detection.
            if (this.productS != null)
                prices = prices.FindAll(f =>  this.productS.Contains(f._ProductSId));

            List<TempClass> changes = new List<TempClass>();
            if (prices.Count > 0)
            {
                // Sorts by product id, descending, and the rows of one product by date.
                prices.Sort((TempClass f1, TempClass f2) =>
                {
                    if (f1.Id < f2.Id)
                        return 1;
                    else if (f1.Id == f2.Id)
                        return f1._OrderDateTime.CompareTo(f2._OrderDateTime);
                    else
                        return -1;
                });

                // The first sorted row is always kept. After that, each row is compared with the
                // one before it and kept only when the product or the price differs. Example:
                // product 4 sold at 20, 22, 22 by date, then product 2 at 15, gives 4@20, 4@22 and
                // 2@15. A same-price sale to another customer is dropped.
                changes.Add(prices[0]);
                int count = prices.Count - 1;
                for (int i = 0; i < count; i++)
                {
                    TempClass aTempClass = prices[i];
                    TempClass bTempClass = prices[i + 1];

                    if (aTempClass.Id == bTempClass.Id && aTempClass._Money  == bTempClass._Money)
                    {

                    }
                    else
                        changes.Add(bTempClass);
                }
            }

            // An empty CharProperty array is passed, so no chart properties are set for this grid.
            this.uCdataGrid1.Init(DataTableText.销售价格变动情况表, changes, false, new UC.CharProperty[0]);
        }

        /// <summary>
        /// Row type for the report, built from an order and one of its product lines.
        /// </summary>
        class TempClass
        {
            public long Id { get; set; }
            public long _ProductSId { get; set; }
            public string _ProductSName { get; set; }
            public double _Money { get; set; }
            public string _CorSName { get; set; }
            public DateTime _OrderDateTime { get; set; }
            public string _OperatorerSName { get; set; }
        }
    }
}
