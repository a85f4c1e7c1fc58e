/*
 * Plugin entry that opens the product window modally for the product and bill-of-material menus.
 * It passes the current row and a flag that is true for the bill-of-material menus and SetmealS.
 * Terminate runs after the window closes. Any other menu returns true without opening a window.
 */
using DrateNo.Utility;
using DrateNo.Plugins;

namespace ProductS
{
    /// <summary>
    /// ProductS外挂：商品资料与物料清单（套餐 SetmealS 即可销售的物料清单）
    /// </summary>
    public class ProductSExt : Plugin
    {
        private MainWindow window = null;

        public override bool Initialize(IPluginHost host)
        {
            if (host == null) return false;
            switch (this.TableText)
            {
                case DataTableText.可采购商品:
                case DataTableText.可销售商品:
                case DataTableText.仓库商品:
                case DataTableText.物料清单:
                case DataTableText.可采购物料清单:
                case DataTableText.可销售物料清单:
                case DataTableText.SetmealS:
                    window = new MainWindow();
                    // The second argument switches the window to bill-of-material mode. For 可采购商品,
                    // for example, it is false.
                    window.Init(DataTable as ELLADOR.Data.Table.ProductS, TableText == DataTableText.物料清单 || TableText == DataTableText.可采购物料清单 || TableText == DataTableText.可销售物料清单 || TableText == DataTableText.SetmealS);
                    window.ShowDialog();
                    break;
            }
            // Runs after ShowDialog has returned, so the user has already closed the window.
            Terminate();
            return true;
        }

        public override void Terminate()
        {
            if (window != null) window.Close();
        }
    }
}
