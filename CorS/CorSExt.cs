/*
 * Plugin entry that opens a modal editor chosen by the table kind and returns true after that
 * editor is closed. Initialize keeps the host, shows MainWindow for logistics companies, customers
 * and suppliers, or WindowVip for member data, then calls Terminate, which closes whichever window
 * it created.
 */
using System.Data;
using DrateNo.Utility;
using ELLADOR.Data.Table;
using DrateNo.Plugins;

namespace CorS
{
    using CorS = ELLADOR.Data.Table.CorS;

    /// <summary>
    /// CorS外挂
    /// </summary>
    public class CorSExt : Plugin
    {
        private IPluginHost m_host = null;
        private MainWindow window = null;
        private WindowVip vip = null;

        /// <summary>
        /// 初始化插件
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public override bool Initialize(IPluginHost host)
        {

            // The assert fires only in debug builds; release builds reach the null check and
            // report failure by returning false.
            System.Diagnostics.Debug.Assert(host != null);
            if (host == null) return false;

            m_host = host;

            // TableText picks the window. Logistics companies and customers share MainWindow, and only
            // 客户 passes true as the first argument.
            switch (this.TableText)
            { 
                case DataTableText.物流公司:
                case DataTableText.客户:
                    window = new MainWindow();
                    window.Init(TableText == DataTableText.客户  , DataTable as CorS);
                    window.ShowDialog();
                    break;
                case DataTableText.供应商:
                    window = new MainWindow();
                    // Suppliers also use MainWindow, with false as the first argument; this is the
                    // only case that passes a third argument, true.
                    window.Init(false, DataTable as CorS,true);
                    window.ShowDialog();
                    break;
                case DataTableText.会员资料:
                    vip = new WindowVip();
                    vip.Init(DataTable as CorS);
                    vip.ShowDialog();
                    break;
                // Other table kinds open nothing, but Initialize still calls Terminate and returns
                // true.
                default:
                    break;
            }
            // ShowDialog blocks, so Terminate runs only after the user has closed the dialog.
            Terminate();

            return true;
        }

        /// <summary>
        /// 结束插件
        /// </summary>
        public override void Terminate()
        {
            if (window != null) window.Close();
            if (vip != null) vip.Close();

        }

    }
}
