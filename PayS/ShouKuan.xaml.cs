/*
 * Settles a customer's open receivable or payable bills in one pass. Choosing a customer, from the
 * bill passed to Init or later through CorSChanged, runs GetBill. GetBill loads that customer's
 * bills, sets each amount to pay, totals them, marks them all for payment and decides whether the
 * advance-balance checkbox applies. The user may edit per-bill amounts and pick bank and voucher,
 * and Save approves every bill still marked _Pay.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CorS;
using DrateNo.Plugins;
using DrateNo.Utility;
using ELLADOR.Data.Table;
using UniqueS;

namespace PayS
{
    /// <summary>
    /// ShouKuan.xaml 的交互逻辑
    /// </summary>
    public partial class ShouKuan : Window
    {
        #region 变量

        double selectMoney = 0;
        /// <summary>
        /// Row of the first selected grid cell; useInvoice_SelectionChanged writes to it.
        /// </summary>
        ELLADOR.Data.Table.PayS selected = null;
        DataTableText TableText;
        ObservableCollection<ELLADOR.Data.Table.PayS> payS;
        #endregion 变量

        public ShouKuan()
        {
            this.InitializeComponent();
        }

        #region 初始化

        public void Init(DataTableText tableText, ELLADOR.Data.Table.PayS obj)
        {
            InitVar(tableText, obj);
            InitEvent();
        }

        void GetBill()
        {
            // Receivable bills are fetched with the flag 收款单, and payable bills with 付款单.
            payS = ELLADOR.Data.Table.PayS.GetBill(CorSId: customerSinfo1.SelectedObjectId, Flags: TableText == DataTableText.收款单 ? ELLADOR.Data.Table.PayS.EnumFlag.收款单 : ELLADOR.Data.Table.PayS.EnumFlag.付款单);
            dataGridObject.ItemsSource = payS;
            double total = 0;
            foreach (ELLADOR.Data.Table.PayS item in payS)
            {
                // The amount to pay starts at the full bill amount. For example, bills of 100 and
                // 50.5 total 150.5, which is then rounded to the configured decimal places.
                item.RealMoney = item.Money;
                total += item.Money;
            }
            label1Due.Content = Math.Round(total, SysConfig.SysConfigParams.DecimalPlaces);

            // Marks all loaded bills for payment and copies the due total into labelMoney.
            ckbSelectedAll_Checked(null, null);
            buttonOK.IsEnabled = dataGridObject.HasItems;
            if (buttonOK.IsEnabled)
            {
                //客户预收款余额
                var balance = ELLADOR.Data.Table.CorS.GetMoney(customerSinfo1.SelectedObjectId);
                labelCorSMoney.Content = balance;
                // The checkbox is offered only when the balance is above zero for 收款单 or below
                // zero for 付款单. Otherwise, for example with a balance of -30 on a 收款单, it is
                // hidden and unchecked, so Save passes false.
                if ((balance < 0 && TableText == DataTableText.付款单) || (balance > 0 && TableText == DataTableText.收款单))
                    checkBoxCorSMoney.Visibility = Visibility.Visible;
                else
                {
                    checkBoxCorSMoney.Visibility = Visibility.Collapsed;
                    checkBoxCorSMoney.IsChecked = false;
                }
            }
        }

        void InitVar(DataTableText tableText, ELLADOR.Data.Table.PayS obj)
        {
            dataGridObject.ShowHeaderMenu = false;
            TableText = tableText;
            uCUniqueSBank.Init(ELLADOR.Data.Table.UniqueS.EnumFlag.支付方式);
            customerSinfo1.Init(tableText == DataTableText.收款单);

            if (obj != null)
            {
                // The customer id must be set before GetBill, which reads it.
                customerSinfo1.SelectedObjectId = obj.CorSId;
                GetBill();
                uCUniqueSBank.SelectedObjectId = obj.BankId;
            }

            label1.Content = this.Title = tableText.ToString();
        }

        void InitEvent()
        {
            dataGridObject.SelectedCellsChanged += (ss, ee) => SelectedCell();
            buttonOK.Click += (ss, ee) => Save();
            customerSinfo1.CorSChanged += ee => GetBill();
            dataGridObject.CellEditEnding += (ss, ee) => CheckCellEditValue(ee);
        }

        void GetVip()
        {
            GetVip win = new GetVip();
            win.Init();
            win.ShowDialog();
        }
        #endregion 初始化

        #region 事件

        void SelectedCell()
        {
            if (dataGridObject.SelectedCells.Count == 0)
                return;

            selected = dataGridObject.SelectedCells[0].Item as ELLADOR.Data.Table.PayS;
        }

        private void useInvoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the last selected row changes; its UseInvoice becomes true when the chosen
            // item's text contains "是".
            if (selected != null)
                selected.UseInvoice = (sender as ComboBox).SelectedItem.ToString().Contains("是");
        }

        void Save()
        {
            foreach (var item in payS)
            {
                // Unmarked bills are skipped. A failing bill shows its status, but the loop goes
                // on and the window closes after all bills are tried.
                if (!item._Pay)
                    continue;

                item.OrderDateTime = DateTime.Now;
                item.BankId = uCUniqueSBank.SelectedObjectId;
                item.Voucher = textBoxVoucher.Text;
                var status = item.ShenHe((bool)checkBoxCorSMoney.IsChecked);
                if (status != DataTableS.EnumDatabaseStatus.操作成功)
                    MessageWindow.Show(status.ToString());
            }
            this.Close();
        }

        #endregion 事件

        void ckbSelectedAll_Checked(object sender, RoutedEventArgs e)
        {
            if (label1Due.Content == labelMoney.Content)
                return;

            // label1Due.Content must hold a boxed double, which GetBill sets from Math.Round.
            selectMoney = (double)label1Due.Content;
            labelMoney.Content = selectMoney;

            foreach (var item in payS)
                item._Pay = true;
        }

        void CheckCellEditValue(DataGridCellEditEndingEventArgs ee)
        {
            var column = ee.Column as DataGridTextColumn;
            if (column == null)
                return;
            string path = ((Binding)column.Binding).Path.Path;
            double money = 0;
            ELLADOR.Data.Table.PayS bill = ee.Row.Item as ELLADOR.Data.Table.PayS;
            Debug.Assert(bill != null);
            switch (path)
            {
                case "RealMoney":
                    TextBox ctb = (TextBox)ee.EditingElement;
                    // Reverts to the current RealMoney when the text is not a number, is negative,
                    // or the bill is Advance. For example, "80" is kept on a normal bill, "-1" is
                    // reverted, and any value is reverted on an Advance bill.
                    if (!(double.TryParse(ctb.Text, out money) && (money >= 0) && !bill.Advance))
                        ctb.Text = bill.RealMoney.ToString();
                    break;
            }
        }
    }
}
