using DrateNo.Plugins;
using DrateNo.Utility;

namespace SalesOrderS
{
    internal class SalesOrderSExt : Plugin
    {
        /// <summary>
        /// Every sales menu (销售订单, SalesOrderListS, SalesOrderS, SalesOrderSForCreate) lists orders of the
        /// flag 销售订单, so New opens a new 销售订单; Edit and double-click show the passed order as is.
        /// The window opens modeless, owned by the host's work area.
        /// </summary>
        public override bool Initialize(IPluginHost host)
        {
            if (host == null)
                return false;

            window = new MainWindow();
            window.Init(ELLADOR.Data.Table.SalesOrderS.EnumFlag.销售订单, base.DataTable as ELLADOR.Data.Table.SalesOrderS);
            window.Owner = host.WorkAreaWindow;
            window.Show();
            return true;
        }

        public override void Terminate()
        {
            if (this.window != null)
                this.window.Close();
        }

        private MainWindow window = null;
    }
}
