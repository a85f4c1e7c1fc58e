/*
 * Opens the after-sale window that fits the plugin's table and keeps it so Terminate can close it.
 * Initialize branches on TableText. The four repair tables go to RepairCorS, and 外包合同 goes to
 * ITweiBao. Every other table is treated as an AfterSaleServiceS order, and its Enable stage picks
 * the window. Each window is owned by the host's work area window and shown modeless, so
 * Initialize returns right after Show.
 */
using DrateNo.Plugins;
using DrateNo.Utility;
using System.Windows;

namespace AfterSaleServiceS
{
    class AfterSaleServiceSExt : Plugin
    {
        /// <summary>
        /// A single Initialize call sets at most one of these three fields, and Terminate closes
        /// whichever of them are non-null.
        /// </summary>
        private Window form = null;
        private ITweiBao weiBao = null;
        private RepairCorS repairCorS = null;

        public override bool Initialize(IPluginHost host)
        {
            switch (base.TableText)
            {
                case DataTableText.客户坏件取回:
                case DataTableText.供应商坏件返回:
                case DataTableText.客户坏件送修:
                case DataTableText.供应商坏件送修:
                    repairCorS = new RepairCorS();
                    repairCorS.Init(base.TableText, this.DataTable as ELLADOR.Data.Table.RepairS);
                    repairCorS.Owner = host.WorkAreaWindow;
                    repairCorS.Show();
                    break;
                case DataTableText.外包合同:
                    weiBao = new ITweiBao();
                    weiBao.Init(this.DataTable as ELLADOR.Data.Table.WeiBaoS);
                    weiBao.Owner = host.WorkAreaWindow;
                    weiBao.Show();
                    break;
                case DataTableText.客户报修:
                default:
                    var order = this.DataTable as ELLADOR.Data.Table.AfterSaleServiceS;
                    // When there is no order, BaoZhang is opened with null.
                    if (order == null)
                        form = new BaoZhang(null);
                    else
                    {
                        switch (order.Enable)
                        {
                            case ELLADOR.Data.Table.AfterSaleServiceS.EnumEnable.客户报修:
                                // A 客户报修 order opens in BaoZhang only when Tag is the string
                                // "Edit"; any other Tag, including null, opens XiaDan.
                                if (this.Tag != null && this.Tag.ToString() == "Edit")
                                    form = new BaoZhang(order);
                                else
                                    form = new XiaDan(order);
                                break;
                            case ELLADOR.Data.Table.AfterSaleServiceS.EnumEnable.售后派单:
                                form = new WanGong(order);
                                break;
                            case ELLADOR.Data.Table.AfterSaleServiceS.EnumEnable.维护完工:
                                form = new FanKui(order);
                                break;
                            case ELLADOR.Data.Table.AfterSaleServiceS.EnumEnable.回访反馈:
                                form = new PingJia(order);
                                break;
                            default:
                                // Any other stage returns false before a window is created, so
                                // nothing is shown and Terminate finds form still null.
                                return false;
                        }
                    }
                    form.Owner = host.WorkAreaWindow;
                    form.Show();
                    break;
            }

            return true;
        }
        public override void Terminate()
        {
            if (form != null) form.Close();
            if (weiBao != null) weiBao.Close();
            if (repairCorS != null) repairCorS.Close();
        }
    }
}
