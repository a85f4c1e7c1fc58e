/*
 * Plugin entry that opens the purchase order UI for the host's current table. Initialize shows the
 * restocking window modally when TableText is 自动补货. Otherwise it opens MainWindow non-modally,
 * owned by the host's work area, with a flag chosen from the table text. Terminate closes
 * whichever of the two windows was created.
 */
using System.Diagnostics;

using DrateNo.Plugins;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace PurchaseOrderS
{
    internal class PurchaseOrderSExt : Plugin
    {
        public override bool Initialize(IPluginHost host)
        {
            Debug.Assert(host != null);

            // Returning false reports a failed start when no host is given. In debug builds, the
            // assertion above fires first.
            if (host == null)
                return false;

            this.ihost = host;
            // 采购订单 is the default flag; any table text not matched below keeps it.
            ELLADOR.Data.Table.PurchaseOrderS.EnumFlag flag = ELLADOR.Data.Table.PurchaseOrderS.EnumFlag.采购订单;

            if (base.TableText == DataTableText.自动补货)
            {
                autoPurchaseOrderS = new AutoPurchaseOrderS();
                autoPurchaseOrderS.Init(host);
                autoPurchaseOrderS.ShowDialog();
            }
            else
            {
                window = new MainWindow();

                switch (base.TableText)
                {
                    case DataTableText.采购订单:
                        flag = ELLADOR.Data.Table.PurchaseOrderS.EnumFlag.采购订单;
                        break;
                    case DataTableText.采购退货单:
                        flag = ELLADOR.Data.Table.PurchaseOrderS.EnumFlag.采购退货单;
                        break;
                }

                // The plugin's DataTable is passed through an as-cast, so a table of any other
                // type arrives as null.
                window.Init(flag, base.DataTable as ELLADOR.Data.Table.PurchaseOrderS);
                window.Owner = host.WorkAreaWindow;
                window.Show();
            }

            return true;
        }

        public override void Terminate()
        {
            if (this.window != null)
                this.window.Close();

            if (this.autoPurchaseOrderS != null)
                this.autoPurchaseOrderS.Close();
        }

        private DrateNo.Plugins.IPluginHost ihost = null;
        private MainWindow window = null;
        private AutoPurchaseOrderS autoPurchaseOrderS = null;
    }
}
