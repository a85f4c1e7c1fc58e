/*
 * Payment page that shows the order total on load, recomputes the change as the tendered amount is
 * edited, and raises Payed with that amount so the host can finish the sale. Cancel lets the host
 * leave without paying. Outside retail mode the same layout serves refunds, with only the labels
 * changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility;
using ELLADOR.Data.Table;
using POS;
using Page = System.Windows.Controls.Page;

namespace POS.Templete.TouchTempleteS
{
    /// <summary>
    /// PagePay.xaml 的交互逻辑
    /// </summary>
    public partial class PagePay : Page
    {
        public event dPayToSaleEvent Payed;
        public event EventHandler Cancel;

        public PagePay()
        {
            InitializeComponent();
            InitVar();
            InitEvent();
        }

        private void InitVar()
        {
            Background = App.BackgroundBrush;
            Foreground = App.ForegroundBrush;
            // Only the direct Control children of mainGrid are recolored.
            foreach (var child in mainGrid.Children)
            {
                var con = child as Control;
                if (con == null) continue;
                con.Background = App.BackgroundBrush;
                con.Foreground = App.ForegroundBrush;
            }
        }

        public void InitEvent()
        {
            doubleUpDownPay.ValueChanged += (ss, ee) => ChangeMoney();
            buttonPay.Click += (ss, ee) => Pay();
            Loaded += (ss, ee) => ThisOnLoad();
            buttonCanel.Click += (ss, ee) => CancelPay();
        }

        private void CancelPay()
        {
            // Raised with a null sender and null args, so handlers cannot rely on either.
            if (Cancel != null) Cancel(null, null);
        }

        private void ThisOnLoad()
        {
            // Both branches preload the order total as the tendered amount, and the other branch
            // only relabels the fields for a refund.
            if (App.Mode == EnumMode.零售模式)
            {
                labelSum.Content = App.Order.Money;
                doubleUpDownPay.Value = App.Order.Money;
            }
            else
            {
                label1.Content = "应退款";
                label2.Content = "已退款";
                labelSum.Content = App.Order.Money;
                doubleUpDownPay.Value = App.Order.Money;
            }
            doubleUpDownPay.Focus();
            App.OpenLed();
        }

        private void ChangeMoney()
        {
            double money = doubleUpDownPay.Value.HasValue ? doubleUpDownPay.Value.Value : 0;
            // Change is rounded to the configured decimal places: 100 tendered on 87.456 with 2
            // places gives 12.54. Underpayment shows 0, not a negative amount.
            money = Math.Round(money - App.Order.Money, SysConfig.SysConfigParams.DecimalPlaces);
            labelBack.Content = money > 0 ? money : 0;
        }

        /// <summary>
        /// 支付按钮
        /// </summary>
        public void Pay()
        {
            if (doubleUpDownPay.Value.HasValue)
            {
                // Underpayment is rejected, and an exact amount is allowed.
                if (doubleUpDownPay.Value.Value < App.Order.Money)
                {
                    MessageWindow.Show("注意", "收款金额低于账单金额.");
                    return;
                }
                // Without a Payed subscriber, nothing happens and the LED display is not updated.
                if (Payed == null) return;
                // labelBack holds the change that ChangeMoney computed for the current value.
                App.ShowLed(doubleUpDownPay.Value.ToString(), labelBack.Content.ToString());
                Payed(doubleUpDownPay.Value.Value, true);
            }
            else MessageWindow.Show("请输入收款金额");
        }
    }
}
