/*
 * Plugin entry point that opens the window matching the host's TableText for base.DataTable. Order
 * windows for receipts, issues, counts and transfers open modelessly, owned by the host's
 * work-area window. The price-adjustment and store windows open modally, so Initialize returns
 * only after they close. Each window is kept in a field so Terminate can close whichever were
 * opened.
 */
using System.Windows;  //Window
using System.Windows.Controls;//Button
using System.Configuration;//ConfigurationManager
using ELLADOR.Data.Table;//ProductSIO
using DrateNo.Plugins; //IPluginHost
using DrateNo.Utility;

namespace StoreS
{
    public class StoreSExt:Plugin 
    {
        private MainWindow mainWin = null;
        private StoreSIO ioWin = null;
        private DiaoBo diaoBo = null;
        private KuCunTiaoJia kuCunTiaoJia = null;
        private PanDian panDian = null;

        private IPluginHost ihost = null;
        public override bool Initialize(IPluginHost host)
        {
            System.Diagnostics.Debug.Assert(host != null);
            // Debug.Assert only acts in debug builds, so release builds still get false here; any
            // other outcome, including an unmatched TableText, returns true.
            if (host == null) return false;
            ihost = host;

            switch (base.TableText)
            {
                case DataTableText.非采购入库单:
                case DataTableText.非销售出库单:
                case DataTableText.仓库单据出库单:
                case DataTableText.仓库单据入库单:
                    ioWin = new StoreSIO(host);
                    // DataTable is the stock order itself; it may be null, which StoreSIO treats
                    // as a new order.
                    StoreOrderS order = base.DataTable as StoreOrderS;
                    // Init also receives the TableText, since StoreSIO picks the order kind and
                    // layout from it.
                    ioWin.Init(order, base.TableText);
                    ioWin.Owner = (Window)host.WorkAreaWindow;
                    ioWin.Show();
                    break;


                case DataTableText.盘点单:
                    panDian = new PanDian();
                    panDian.Init(base.DataTable as CheckStoreS);
                    panDian.Owner = (Window)host.WorkAreaWindow;
                    panDian.Show();
                    break;
                case DataTableText.调拨单:
                    diaoBo = new DiaoBo();
                    diaoBo.Init(base.DataTable as AllocationS);
                    diaoBo.Owner = (Window)host.WorkAreaWindow;
                    diaoBo.Show();
                    break;
                case DataTableText.库存调价单:
                    kuCunTiaoJia = new KuCunTiaoJia();
                    kuCunTiaoJia.Init(base.DataTable as AdjustAveragePriceS);
                    // No Owner is set here, and ShowDialog blocks until the window is closed.
                    kuCunTiaoJia.ShowDialog();
                    break;

                case DataTableText.仓库:
                case DataTableText.连锁门店:
                    mainWin = new MainWindow();
                    mainWin.Init(base.DataTable as ELLADOR.Data.Table.StoreS,base.TableText);
                    mainWin.ShowDialog();
                    break;
                case DataTableText.仓库商品入库单:
                case DataTableText.仓库商品出库单:
                    // The product-line lists reuse the same order window as the order lists, so
                    // both end up in ioWin.
                    ioWin = new StoreSIO(host);
                    // A product line carries its stock order's number as its related order
                    // number, and the stock order is loaded from it.
                    ProductSIO productLine = base.DataTable as ProductSIO;
                    System.Diagnostics.Debug.Assert(productLine != null);
                    StoreOrderS storeOrder = StoreOrderS.GetObject(productLine.RelatedOrderNO);
                    ioWin.Init(storeOrder, base.TableText);
                    ioWin.Owner = (Window)host.WorkAreaWindow;
                    ioWin.Show();
                    break;
                default: break;
            }
            
            return true;
        }

        public override void Terminate()
        {
            // Fields are never cleared, so Close is called on each window Initialize created,
            // whether or not it is still open.
            if (mainWin != null) mainWin.Close();
            if (ioWin != null) ioWin.Close();
            if (panDian != null) panDian.Close();
            if (kuCunTiaoJia != null) kuCunTiaoJia.Close();
            if (diaoBo != null) diaoBo.Close();
        }
    }
}
