/*
 * Plugin entry that opens the POS editor matching TableText, owned by the host's work area. It
 * shows a text prompt for a product's banned-sale note, the cashier list of a POS machine, or the
 * request/delivery order window. It returns false only for a null host or when the passed row is
 * not the type that case needs. Other table texts do nothing and return true.
 */
using DrateNo.Plugins;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace PosUtility
{
    /// <summary>
    /// PosUtility外挂：POS禁售商品（商品行）、POS操作员（POS机器行）、POS请货单与POS配送单
    /// </summary>
    public class PosUtilityExt : Plugin
    {
        public override bool Initialize(IPluginHost host)
        {
            if (host == null) return false;
            switch (this.TableText)
            {
                case DataTableText.POS禁售商品:
                    var product = DataTable as ProductS;
                    if (product == null) return false;
                    // 禁售标记为一段说明文字；空文字即移出禁售列表
                    var input = new TextInputWindow { Owner = host.WorkAreaWindow };
                    input.Init("POS禁售 " + product.Name + "（清空即移出禁售列表）", "禁售");
                    input.ShowDialog();
                    // A null GetText skips the update. Otherwise the status returned by
                    // UpdatePosCanNotUseList is shown as text.
                    if (input.GetText != null)
                        MessageWindow.Show(product.UpdatePosCanNotUseList(input.GetText).ToString());
                    break;
                case DataTableText.POS操作员:
                    var pos = DataTable as PosS;
                    if (pos == null) return false;
                    var shouYinYuan = new ShouYinYuan { Owner = host.WorkAreaWindow };
                    shouYinYuan.Init(pos);
                    shouYinYuan.ShowDialog();
                    break;
                case DataTableText.POS请货单:
                case DataTableText.POS配送单:
                    var qingHuoDan = new QingHuoDan { Owner = host.WorkAreaWindow };
                    // Without a passed order, both menus open a new delivery order, including the
                    // request-order menu.
                    qingHuoDan.Init(DataTable as PosRequestS ?? new PosRequestS(PosRequestS.EnumFlag.配送单));
                    qingHuoDan.ShowDialog();
                    break;
            }
            return true;
        }
    }
}
