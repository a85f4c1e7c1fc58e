/*
 * Dialog that either opens a cash session or hands over a shift, keeping the cashbox amount in the
 * app configuration. Init must run before the window is shown, because it picks the mode and loads
 * the amounts. Save then either sets the configured cashbox amount to the entered value, or
 * subtracts the withdrawal and closes out App.CurrentShift. Ensure tells the caller whether Save
 * ran, and canClose keeps a forced dialog open until Save finishes.
 */
using System;
using System.Windows;
using DrateNo.Utility.Configuration;

namespace POS
{
    public partial class JiaoBanWindow : Window
    {
        #region 变量

        /// <summary>
        /// Init resets this to false and only Save sets it to true, so the caller can tell a
        /// confirmed dialog from one closed any other way.
        /// </summary>
        public bool Ensure { get; set; }

        /// <summary>
        /// canClose starts true, Init with force clears it, and only Save sets it back.
        /// </summary>
        private bool startWork = true, canClose = true;

        #endregion

        #region 构造函数
        public JiaoBanWindow()
        {
            InitializeComponent();
            InitEvent();
        }
        #endregion
        public void Init(bool start, bool force)
        {
            Ensure = false;
            startWork = start;
            if (force)
            {
                Title = "强制交班";
                canClose = false;
            }
            // A forced start ends up titled "开始收款" because this title overwrites the forced one,
            // and only canClose keeps the forced effect.
            if (start)
            {
                Title = "开始收款";
                labelMoneySumTitle.Visibility = Visibility.Hidden;
                labelMoneySum.Visibility = Visibility.Hidden;
                doubleUpDownMoney.Maximum = double.PositiveInfinity;
                doubleUpDownMoney.Value = DrateNoConfig.AppConfig.PosCashboxMoney;
            }
            else
            {
                Title = "交班";
                labelMoneyTitle.Content = "取款金额";
                if (!DrateNoConfig.AppConfig.ShowCashboxMoney)
                    labelMoneySum.Visibility = Visibility.Hidden;
                labelMoneySum.Content = DrateNoConfig.AppConfig.PosCashboxMoney;
                // Caps the withdrawal at the configured cashbox amount: with 500 in the box, up to
                // 500 can be taken.
                doubleUpDownMoney.Maximum = DrateNoConfig.AppConfig.PosCashboxMoney;
                doubleUpDownMoney.Value = DrateNoConfig.AppConfig.PosCashboxMoney;
            }
        }

        private void InitEvent()
        {
            buttonSave.Click += (ss, ee) => Save();
            // While canClose is false, every close attempt is cancelled, including the title-bar
            // close button.
            Closing += (ss, ee) => ee.Cancel = !canClose;
        }

        private void Save()
        {
            Ensure = true;

            // Empty input counts as 0, so starting records 0 in the box and a handover withdraws
            // nothing.
            if (!doubleUpDownMoney.Value.HasValue)
                doubleUpDownMoney.Value = 0;
            if (startWork)
                DrateNoConfig.AppConfig.PosCashboxMoney = doubleUpDownMoney.Value.Value;
            else
            {
                // With 500 in the box and 200 entered, 300 is left, and EndMoney stores the 200
                // taken, not the remainder.
                DrateNoConfig.AppConfig.PosCashboxMoney = DrateNoConfig.AppConfig.PosCashboxMoney - doubleUpDownMoney.Value.Value;
                App.CurrentShift.EndMoney = doubleUpDownMoney.Value.Value;
                App.CurrentShift.EndDateTime = DateTime.Now;
                App.CurrentShift.Update();
            }

            // This must be set before Close, otherwise the Closing handler would cancel a forced
            // dialog's close.
            canClose = true;
            Close();
        }
    }
}
