/*
 * Produces a retail sales summary from POS orders. InitVar fills the multi-select filter boxes
 * (POS number, store, user, order type), and InitEvent wires the grouping radio buttons and the
 * search button. Search turns the selections into query arguments and fetches orders through
 * PosOrderS.GetList. Filter then groups them by the checked radio button, adding up _SalesMoney
 * per group into TempClass rows. These rows are shown in uCdataGrid1 with a single line series.
 */
using DrateNo.Utility;
using ELLADOR.Data.Table;
using ReportS.UC;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

namespace ReportS
{
    /// <summary>
    /// 零售统计表.xaml 的交互逻辑
    /// </summary>
    public partial class 零售统计表 : Window
    {
        /// <summary>
        /// Holds one aggregated output row: the group label and the summed sales. The line series
        /// finds _Money by name, so renaming it breaks the chart.
        /// </summary>
        class TempClass
        {
            public string _Name { get; set; }
            public double _Money { get; set; }
        }

        public 零售统计表()
        {
            InitializeComponent();
            // InitVar runs before InitEvent, so the filter boxes are populated before InitEvent
            // checks the default radio button.
            InitVar();
            InitEvent();
        }

        private void InitVar()
        {
            this.checkComboBoxPosNO.ItemsSource = PosS.GetList(PosS.EnumEnable.停用, PosS.EnumEnable.普通);
            this.checkComboBoxPosNO.DisplayMemberPath = "PosNO";
            // Both display and value use PosNO, so SelectedValue is a comma-joined list of POS
            // number strings that Search splits directly.
            this.checkComboBoxPosNO.ValueMemberPath = "PosNO";

            this.checkComboBoxStore.ItemsSource = MainWindow.allStoreS;
            this.checkComboBoxStore.DisplayMemberPath = "Name";
            this.checkComboBoxStore.ValueMemberPath = "Id";

            this.checkComboBoxUser.ItemsSource = UserS.GetList(null, UserS.EnumFlag.POS操作员);
            this.checkComboBoxUser.DisplayMemberPath = "Name";
            this.checkComboBoxUser.ValueMemberPath = "Id";

            // The type box lists the enum's names, so every selectable text can be turned back
            // into a value with Enum.Parse in Search.
            this.checkComboBoxType.ItemsSource = Enum.GetNames(typeof(PosOrderS.EnumFlag));
        }

        private void InitEvent()
        {
            // Every grouping button runs the same handler, so CanFilterByDate is true only while
            // date grouping is selected.
            this.radioButtonFlag.Checked += (ss, ee) => this.uCDateTime1.CanFilterByDate = this.radioButtonDate.IsChecked.Value;
            this.radioButtonStoreS.Checked += (ss, ee) => this.uCDateTime1.CanFilterByDate = this.radioButtonDate.IsChecked.Value;
            this.radioButtonUserS.Checked += (ss, ee) => this.uCDateTime1.CanFilterByDate = this.radioButtonDate.IsChecked.Value;
            this.radioButtonPosNO.Checked += (ss, ee) => this.uCDateTime1.CanFilterByDate = this.radioButtonDate.IsChecked.Value;
            this.radioButtonDate.Checked += (ss, ee) => this.uCDateTime1.CanFilterByDate = this.radioButtonDate.IsChecked.Value;
            // This is set after the handlers are attached, so the Checked event fires and the
            // window starts with date grouping and CanFilterByDate already true.
            this.radioButtonDate.IsChecked = true;

            this.buttonOK.Click += (ss, ee) => Search();
        }

        private void Search()
        {
            #region GetConditon

            // With nothing selected, posNOs stays null and flags stays empty, and GetList receives
            // them that way.
            string[] posNOs = null;
            if (!string.IsNullOrEmpty(this.checkComboBoxPosNO.SelectedValue))
                posNOs = this.checkComboBoxPosNO.SelectedValue.Split(',');

            List<PosOrderS.EnumFlag> flags = new List<PosOrderS.EnumFlag>();
            if (!string.IsNullOrEmpty(this.checkComboBoxType.SelectedValue))
            {
                string[] types = this.checkComboBoxType.SelectedValue.Split(',');
                foreach (var t in types)
                    flags.Add((PosOrderS.EnumFlag)Enum.Parse(typeof(PosOrderS.EnumFlag), t));
            }

            #endregion

            var list = PosOrderS.GetList(this.uCDateTime1.StartDateTime, this.uCDateTime1.EndDateTime
                , NormalUtility.FormatStringToInt64(this.checkComboBoxStore.SelectedValue)
                , posNOs
                , NormalUtility.FormatStringToInt64(this.checkComboBoxUser.SelectedValue)
                , flags.ToArray());

            Filter(list);
        }

        private void Filter(ObservableCollection<PosOrderS> obj)
        {
            IEnumerable<TempClass> rows = null;

            // The checks run in a fixed order, and the final else sends anything not matched above
            // to date grouping.
            if (this.radioButtonFlag.IsChecked.Value) rows = FilterByFlag(obj);
            else if (this.radioButtonStoreS.IsChecked.Value) rows = FilterByStoreS(obj);
            else if (this.radioButtonUserS.IsChecked.Value) rows = FilterByUserS(obj);
            else if (this.radioButtonPosNO.IsChecked.Value) rows = FilterByPosNO(obj);
            else rows = FilterByDate(obj);
            this.uCdataGrid1.Init(DataTableText.零售统计表, rows, true
            , new CharProperty { Series = new LineSeries(), ValueTitle = "金额", ValueName = "_Money" });
        }

        private List<TempClass> FilterByFlag(ObservableCollection<PosOrderS> obj)
        {
            List<TempClass> list = new List<TempClass>();
            // Each pass takes one order per distinct Flag as the group representative, then sums
            // _SalesMoney over all orders with that Flag. For example, orders X:10, Y:5, X:7 give
            // the rows X=17 and Y=5.
            foreach (var ps in obj.Distinct(new NormalUtility.Compare<PosOrderS>((x, y) => x.Flag == y.Flag)))
            {
                TempClass row = new TempClass();
                row._Name = ps.Flag.ToString();
                row._Money = obj.Where(w => w.Flag == ps.Flag).Sum(f => f._SalesMoney);

                list.Add(row);
            }
            return list;
        }

        private List<TempClass> FilterByStoreS(ObservableCollection<PosOrderS> obj)
        {
            List<TempClass> list = new List<TempClass>();
            foreach (var ps in obj.Distinct(new NormalUtility.Compare<PosOrderS>((x, y) => x.StoreSId == y.StoreSId)))
            {
                TempClass row = new TempClass();
                // The label comes from the representative order, so if orders with the same
                // StoreSId carry different _StoreSName values, the first one seen is shown.
                row._Name = ps._StoreSName;
                row._Money = obj.Where(w => w.StoreSId == ps.StoreSId).Sum(f => f._SalesMoney);
                list.Add(row);
            }
            return list;
        }

        private List<TempClass> FilterByUserS(ObservableCollection<PosOrderS> obj)
        {
            List<TempClass> list = new List<TempClass>();
            foreach (var ps in obj.Distinct(new NormalUtility.Compare<PosOrderS>((x, y) => x.UserSId == y.UserSId)))
            {
                TempClass row = new TempClass();
                // This works the same way as grouping by store, but keys on UserSId and labels
                // each row with _UserSName.
                row._Name = ps._UserSName;
                row._Money = obj.Where(w => w.UserSId == ps.UserSId).Sum(f => f._SalesMoney);
                list.Add(row);
            }
            return list;
        }

        private List<TempClass> FilterByPosNO(ObservableCollection<PosOrderS> obj)
        {
            List<TempClass> list = new List<TempClass>();
            foreach (var ps in obj.Distinct(new NormalUtility.Compare<PosOrderS>((x, y) => x.PosNO == y.PosNO)))
            {
                TempClass row = new TempClass();
                // POS numbers are compared as strings, so two values that differ in any character
                // form separate groups.
                row._Name = ps.PosNO;
                row._Money = obj.Where(w => w.PosNO == ps.PosNO).Sum(f => f._SalesMoney);
                list.Add(row);
            }
            return list;
        }

        private List<TempClass> FilterByDate(ObservableCollection<PosOrderS> obj)
        {
            List<TempClass> list = new List<TempClass>();
            // The date control does the bucketing and returns key-to-orders pairs. A null result
            // produces an empty list, and the grid is still initialised with it.
            var dic = this.uCDateTime1.FilterData(obj);
            if (dic != null)
            {
                TempClass row;
                foreach (var item in dic)
                {
                    row = new TempClass();
                    row._Name = item.Key;
                    foreach (PosOrderS ps in item.Value)
                        row._Money += ps._SalesMoney;
                    list.Add(row);
                }
            }
            return list;
        }
    }
}
