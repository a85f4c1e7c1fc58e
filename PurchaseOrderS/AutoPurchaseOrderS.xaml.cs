/*
 * Builds restocking suggestions for the stores ticked in a check combo box and turns the
 * quantities the user confirms into a new purchase order. Init must be called after construction:
 * it keeps the host, fills the store list, adds the grid columns and wires the buttons. The auto
 * button clears the shared items collection and refills it by one of two rules, picked by radio
 * button: recent stock movements or configured stock limits. The grid shows items directly and
 * lets only the confirmed quantity be edited. The build button copies every row with a nonzero
 * confirmed quantity into a 采购订单 order and opens it in MainWindow.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;

using DrateNo.Plugins;
using DrateNo.Utility;

using ELLADOR.Data.Table;

namespace PurchaseOrderS
{
    /// <summary>
    /// 自动补货单.xaml 的交互逻辑
    /// </summary>
    public partial class AutoPurchaseOrderS : Window
    {
        private IPluginHost host = null;
        /// <summary>
        /// Rows shown by the grid. InitDataGrid makes this the ItemsSource, so the Clear and Add
        /// calls in CalcAll, Calc1 and Calc2 update the grid without rebinding. BuildOrder reads it
        /// to make the order.
        /// </summary>
        private ObservableCollection<BindingProperty> items = new ObservableCollection<BindingProperty>();

        public AutoPurchaseOrderS()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Must run once after the constructor and before the window is shown, because the store
        /// list, grid columns and button handlers are only set up here.
        /// </summary>
        public void Init(IPluginHost host)
        {
            this.host = host;

            InitVar();
            InitEvent();
        }

        private void InitVar()
        {
            // ValueMemberPath is Id, so the combo's SelectedValue carries the ticked store ids,
            // which GetStoreSId splits on commas.
            this.checkComboBoxStore.ItemsSource = ELLADOR.Data.Table.StoreS.GetList(false, new ELLADOR.Data.Table.StoreS.EnumEnable[1]);
            this.checkComboBoxStore.DisplayMemberPath = "Name";
            this.checkComboBoxStore.ValueMemberPath = "Id";

            this.InitDataGrid();
        }

        private void InitEvent()
        {
            // This check runs before the cell's edit is committed, so a value it rejects is undone
            // in the editor before it reaches QuantityConfirm.
            this.productSListInfoObject.CellEditEnding += (ss, ee) => CheckCellEditValue(ee);
            this.buttonAuto.Click += (ss, ee) => CalcAll();
            this.buttonBuildOrder.Click += (ss, ee) => BuildOrder();
        }

        /// <summary>
        /// Accepts any text that parses as a double of zero or more, and otherwise calls
        /// TextBox.Undo to revert the editor's last change. For example, "12.5" and "0" pass, while
        /// "abc" and "-3" are undone. Editors that are not text boxes are ignored.
        /// </summary>
        private void CheckCellEditValue(System.Windows.Controls.DataGridCellEditEndingEventArgs ee)
        {
            var tb = ee.EditingElement as System.Windows.Controls.TextBox;
            if (tb == null)
                return;

            double quantity = 0;

            if (!double.TryParse(tb.Text, out quantity))
                tb.Undo();
            else if (quantity < 0)
                tb.Undo();
        }

        /// <summary>
        /// Needs a prior auto calculation. Rows whose confirmed quantity is zero are dropped. Each
        /// other row reloads its product and stores the confirmed amount in the product's
        /// _TempQuantity.
        /// </summary>
        private void BuildOrder()
        {
            if (items.Count==0)
            {
                MessageWindow.Show("请生成自动补货");
                return;
            }

            var order = new ELLADOR.Data.Table.PurchaseOrderS(ELLADOR.Data.Table.PurchaseOrderS.EnumFlag.采购订单);
            var ps_list = new ObservableCollection<ELLADOR.Data.Table.ProductS>();

            foreach (var item in items)
            {
                if (item.QuantityConfirm == 0)
                    continue;

                var ps = ELLADOR.Data.Table.ProductS.GetObject(null, item.ProductSId);
                ps._TempQuantity = item.QuantityConfirm;

                ps_list.Add(ps);
            }

            // Reached when every row was confirmed as zero, for example after the user zeroed all
            // suggestions.
            if (ps_list.Count == 0)
            {
                MessageWindow.Show("没有可补货的商品");
                return;
            }

            order.ProductSList = ps_list;

            var window = new MainWindow();
            window.Init(ELLADOR.Data.Table.PurchaseOrderS.EnumFlag.采购订单, order);

            // This window closes before the order window opens modally, so the suggestion list is
            // gone while the order editor is shown.
            this.Close();

            window.ShowDialog();
        }

        private void CalcAll()
        {
            if (string.IsNullOrEmpty(this.checkComboBoxStore.Text))
            {
                MessageWindow.Show("请选择仓库");
                return;
            }

            // Clearing first means the duplicate checks in Calc1 and Calc2 only see rows from this
            // run. Each calculation returns at once unless its radio button is checked.
            items.Clear();

            Calc1();
            Calc2();
        }

        /// <summary>
        /// Movement rule: reads movements for the selected stores over the last N days, with N
        /// taken from the day up-down control. It suggests restocking the product's summed movement
        /// total minus what is already in transit.
        /// </summary>
        private void Calc1()
        {
            if (this.radioButton1.IsChecked != true)
                return;

            var sio_list = ProductSIO.GetList(
                DateTime.Now.AddDays(-this.integerUpDownDay.Value.Value),
                DateTime.Now,
                true,
                GetStoreSId(),
                null
                , ProductSIO.EnumEnable.启用
                );

            foreach (var movement in sio_list)
            {
                // One row per product. The first movement seen for a product fixes the row's
                // store, and later movements only add to its total.
                if (this.items.Count(f => f.ProductSId == movement.ProductSId) >= 1)
                    continue;

                ELLADOR.Data.Table.ProductS product = ELLADOR.Data.Table.ProductS.GetObject(null, movement.ProductSId);
                Debug.Assert(product != null);

                BindingProperty prop = new BindingProperty();

                prop.ProductSId = movement.ProductSId;
                prop.StoreSId = movement.StoreSId;
                prop.Barcode = product.Barcode;
                prop.Brand = product._BrandName;
                prop.Code = product.Code;
                prop.Place = product._PlaceName;
                prop.ProductSName = product.Name;
                prop.Standard = product.Standard;
                prop.UniqueS = product._UnitName;
                prop.StoreSName = product.GetNameById("StoreS", movement.StoreSId);

                double total = 0;

                //取一段时间内卖出的数量
                var sio_list2 = sio_list.Where(f => f.ProductSId == movement.ProductSId);
                // Subtracting flips the sign of each quantity, so movements of -5, -3 and +2 give
                // a total of 6. Movements of this product from all selected stores are counted.
                foreach (var item in sio_list2)
                {
                    total -= item.Quantity;
                }

                // Stock and in-transit amounts are looked up for the row's store only. Stock is
                // shown in the grid but does not enter the suggestion below.
                prop.Quantity = ProductSInStoreS.GetQuantity(movement.ProductSId, new long[] { movement.StoreSId });
                prop.QuantityIn = ProductSIO.GetQuantityIn(movement.StoreSId, movement.ProductSId);

                // The suggestion is total minus in-transit, floored at zero. A total of 6 with 2
                // in transit suggests 4, while 8 in transit suggests 0.
                if (prop.QuantityIn >= total)
                    prop.QuantitySuggest = 0;
                else
                    prop.QuantitySuggest = total - prop.QuantityIn;

                // The editable amount starts equal to the suggestion. All fields are set before
                // Add because BindingProperty raises no change notifications.
                prop.QuantityConfirm = prop.QuantitySuggest;

                items.Add(prop);
            }
        }

        /// <summary>
        /// Limit rule: takes the stock records returned by GetListWhereSetQuantityMax for the
        /// selected stores and fills each product up to a target level.
        /// </summary>
        private void Calc2()
        {
            if (this.radioButton2.IsChecked != true)
                return;

            var list = ProductSInStoreS.GetListWhereSetQuantityMax(GetStoreSId());

            foreach (var stock in list)
            {
                // As in Calc1, only the first record for a product makes a row.
                if (this.items.Count(f => f.ProductSId == stock.ProductSId) >= 1)
                    continue;

                ELLADOR.Data.Table.ProductS product = ELLADOR.Data.Table.ProductS.GetObject(null, stock.ProductSId);
                Debug.Assert(product != null);

                BindingProperty prop = new BindingProperty();

                prop.ProductSId = stock.ProductSId;
                prop.StoreSId = stock.StoreSId;
                prop.Barcode = product.Barcode;
                prop.Brand = product._BrandName;
                prop.Code = product.Code;
                prop.Place = product._PlaceName;
                prop.ProductSName = product.Name;
                prop.Standard = product.Standard;
                prop.UniqueS = product._UnitName;
                prop.StoreSName = product.GetNameById("StoreS", stock.StoreSId);

                // The target is half the gap between the maximum and the minimum, so a max of 100
                // and a min of 20 give 40.
                double target = (stock.QuantityMax - stock.QuantityMin) / 2;

                prop.Quantity = ProductSInStoreS.GetQuantity(stock.ProductSId, new long[] { stock.StoreSId });
                prop.QuantityIn = ProductSIO.GetQuantityIn(stock.StoreSId, stock.ProductSId);

                // The suggestion fills the gap between the target and stock plus in-transit. A
                // target of 40 with stock 25 and 5 in transit suggests 10. When stock plus
                // in-transit exceeds the target, the suggestion is 0.
                if ((prop.QuantityIn + prop.Quantity) > target)
                    prop.QuantitySuggest = 0;
                else
                    prop.QuantitySuggest = target - prop.QuantityIn - prop.Quantity;

                prop.QuantityConfirm = prop.QuantitySuggest;

                items.Add(prop);
            }
        }

        /// <summary>
        /// Turns the combo's comma-separated SelectedValue into store ids, so "3,7" becomes {3, 7}.
        /// Each part must parse as a long.
        /// </summary>
        private long[] GetStoreSId()
        {
            ObservableCollection<long> list = new ObservableCollection<long>();

            var parts = this.checkComboBoxStore.SelectedValue.Split(new char[] { ',' });
            for (int i = 0; i < parts.Length; i++)
            {
                var item = parts[i];
                list.Add(long.Parse(item));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Columns are built in code and bound to BindingProperty properties by name. Only 补货数量
        /// (QuantityConfirm) is editable, and CheckCellEditValue checks that edit.
        /// </summary>
        private void InitDataGrid()
        {
            this.productSListInfoObject.Columns.Add(
                //封装数据源[Binding]，如果使用了ItemsSource，则需要使用Binding定义绑定关系
                new System.Windows.Controls.DataGridTextColumn() { IsReadOnly = true,
                    Binding = new System.Windows.Data.Binding("StoreSName"), Header = "仓库" });
            this.productSListInfoObject.Columns.Add(
                //封装数据源[Binding]，如果使用了ItemsSource，则需要使用Binding定义绑定关系
                new System.Windows.Controls.DataGridTextColumn() { IsReadOnly = true,
                    Binding = new System.Windows.Data.Binding("Quantity"), Header = "库存" });
            this.productSListInfoObject.Columns.Add(
                //封装数据源[Binding]，如果使用了ItemsSource，则需要使用Binding定义绑定关系
                new System.Windows.Controls.DataGridTextColumn() { IsReadOnly = true,
                    Binding = new System.Windows.Data.Binding("QuantityIn"), Header = "在途数量" });
            this.productSListInfoObject.Columns.Add(
                //封装数据源[Binding]，如果使用了ItemsSource，则需要使用Binding定义绑定关系
                new System.Windows.Controls.DataGridTextColumn() { IsReadOnly = true,
                    Binding = new System.Windows.Data.Binding("QuantitySuggest"), Header = "建议补货数量" });
            this.productSListInfoObject.Columns.Add(
                //封装数据源[Binding]，如果使用了ItemsSource，则需要使用Binding定义绑定关系
                new System.Windows.Controls.DataGridTextColumn() { IsReadOnly = false,
                    Binding = new System.Windows.Data.Binding("QuantityConfirm"), Header = "补货数量" });

            this.productSListInfoObject.Columns.Add(
                //封装数据源[Binding]，如果使用了ItemsSource，则需要使用Binding定义绑定关系
                new System.Windows.Controls.DataGridTextColumn() { IsReadOnly = true,
                    Binding = new System.Windows.Data.Binding("ProductSName"), Header = "名称" });
            this.productSListInfoObject.Columns.Add(
                //封装数据源[Binding]，如果使用了ItemsSource，则需要使用Binding定义绑定关系
                new System.Windows.Controls.DataGridTextColumn() { IsReadOnly = true,
                    Binding = new System.Windows.Data.Binding("Code"), Header = "编码" });
            this.productSListInfoObject.Columns.Add(
                //封装数据源[Binding]，如果使用了ItemsSource，则需要使用Binding定义绑定关系
                new System.Windows.Controls.DataGridTextColumn() { IsReadOnly = true,
                    Binding = new System.Windows.Data.Binding("Barcode"), Header = "条码" });
            this.productSListInfoObject.Columns.Add(
                //封装数据源[Binding]，如果使用了ItemsSource，则需要使用Binding定义绑定关系
                new System.Windows.Controls.DataGridTextColumn() { IsReadOnly = true,
                    Binding = new System.Windows.Data.Binding("UniqueS"), Header = "单位" });
            this.productSListInfoObject.Columns.Add(
                //封装数据源[Binding]，如果使用了ItemsSource，则需要使用Binding定义绑定关系
                new System.Windows.Controls.DataGridTextColumn() { IsReadOnly = true,
                    Binding = new System.Windows.Data.Binding("Standard"), Header = "规格" });
            this.productSListInfoObject.Columns.Add(
                //封装数据源[Binding]，如果使用了ItemsSource，则需要使用Binding定义绑定关系
                new System.Windows.Controls.DataGridTextColumn() { IsReadOnly = true,
                    Binding = new System.Windows.Data.Binding("Place"), Header = "产地" });
            this.productSListInfoObject.Columns.Add(
                //封装数据源[Binding]，如果使用了ItemsSource，则需要使用Binding定义绑定关系
                new System.Windows.Controls.DataGridTextColumn() { IsReadOnly = true,
                    Binding = new System.Windows.Data.Binding("Brand"), Header = "品牌" });

            this.productSListInfoObject.ItemsSource = this.items;
        }
    }

    /// <summary>
    /// One grid row: a product in one store, with its stock, in-transit, suggested and confirmed
    /// quantities, plus display text copied from the product. The properties are plain get/set with
    /// no change notification.
    /// </summary>
    public class BindingProperty
    {
        private long _StoreSId;
        private string _StoreSName;
        private double _Quantity;
        private double _QuantityIn;
        private double _QuantitySuggest;
        private double _QuantityConfirm;

        private long _ProductSId;
        private string _ProductSName;
        private string _Code;
        private string _Barcode;
        private string _UniqueS;
        private string _Standard;
        private string _Place;
        private string _Brand;

        public long StoreSId { get => _StoreSId; set => _StoreSId=value; }
        public string StoreSName { get => _StoreSName; set => _StoreSName=value; }
        public double Quantity { get => _Quantity; set => _Quantity=value; }
        public double QuantityIn { get => _QuantityIn; set => _QuantityIn=value; }
        public double QuantitySuggest { get => _QuantitySuggest; set => _QuantitySuggest=value; }
        public double QuantityConfirm { get => _QuantityConfirm; set => _QuantityConfirm=value; }

        public long ProductSId { get => _ProductSId; set => _ProductSId=value; }
        public string ProductSName { get => _ProductSName; set => _ProductSName=value; }
        public string Code { get => _Code; set => _Code=value; }
        public string Barcode { get => _Barcode; set => _Barcode=value; }
        public string UniqueS { get => _UniqueS; set => _UniqueS=value; }
        public string Standard { get => _Standard; set => _Standard=value; }
        public string Place { get => _Place; set => _Place=value; }
        public string Brand { get => _Brand; set => _Brand=value; }
    }
}
