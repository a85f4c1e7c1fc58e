/*
 * Plugin entry point that opens the window matching base.TableText for the record in
 * base.DataTable. BankMoney and OtherBill open modeless and are owned by the host's work area
 * window. ShouKuan and WindowInvoice open modally, so Initialize waits until they close. Each
 * created window is kept in a field so Terminate can close it.
 */
using System.Diagnostics;
using DrateNo.Plugins;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace PayS
{
    class PaySExt : Plugin
    {
        #region 变量

        IPluginHost m_host = null;
        ShouKuan sk = null;
        OtherBill other = null;
        WindowInvoice invoice = null;
        BankMoney bm = null;

        #endregion 变量

        #region 基类函数

        /// <summary>
        /// Returns false only for a null host. Every other case returns true, including table types
        /// that do nothing.
        /// </summary>
        public override bool Initialize(IPluginHost host)
        {
            Debug.Assert(host != null);
            if (host == null)
                return false;
            m_host = host;
            switch (base.TableText)
            {
                case DataTableText.POS账单:
                    PosOrderS pos = base.DataTable as PosOrderS;
                    Debug.Assert(pos != null);
                    // A POS账单 is updated only after the user confirms its order number; on No
                    // nothing is written.
                    if (MessageWindow.Show("", "确定结账单号:" + pos.OrderNO + "吗?", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                        pos.Update();
                    break;

                case DataTableText.银行存取款:
                    bm = new BankMoney();
                    bm.Init(base.DataTable as BankMoneyS);
                    bm.Owner = host.WorkAreaWindow;
                    bm.Show();
                    break;
                // Both bill types share ShouKuan, which uses the passed TableText to choose which
                // bills to load.
                case DataTableText.收款单:
                case DataTableText.付款单:
                    sk = new ShouKuan();
                    sk.Init(base.TableText, base.DataTable as ELLADOR.Data.Table.PayS);
                    sk.ShowDialog();
                    break;
                case DataTableText.其它费用支出单:
                case DataTableText.其它费用收入单:

                    other = new OtherBill();
                    other.Init(base.TableText, base.DataTable as ELLADOR.Data.Table.PayS);
                    other.Owner = host.WorkAreaWindow;
                    other.Show();
                    break;

                case DataTableText.未开具发票:
                case DataTableText.未收取发票:
                    invoice = new WindowInvoice();
                    invoice.Init(base.DataTable as ELLADOR.Data.Table.PayS);
                    invoice.ShowDialog();
                    break;

                case DataTableText.POS单据:
                    break;
                case DataTableText.会员单据:
                    break;
            }

            return true;
        }

        public override void Terminate()
        {
            // Only windows opened by this instance are non-null, so each check closes just those.
            if (bm != null)
                bm.Close();
            if (sk != null)
                sk.Close();
            if (other != null)
                other.Close();
            if (invoice != null)
                invoice.Close();
        }

        #endregion 基类函数

    }
}
