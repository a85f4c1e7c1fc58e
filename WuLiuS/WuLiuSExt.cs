/*
 * Handles only the three logistics-tracking TableText values and returns false for any other. It
 * opens WindowWuLiu modally on the passed WuLiuS record. If none is passed, it uses a new record
 * whose Flag is parsed from TableText and whose RelatedOrderNO comes from a string Tag.
 */
using DrateNo.Plugins;
using DrateNo.Utility;

namespace WuLiuS
{
    using WuLiuSTable = ELLADOR.Data.Table.WuLiuS;

    /// <summary>
    /// 物流跟踪插件: 新建(Tag 为关联单号)或修改所传物流记录
    /// </summary>
    public class WuLiuSExt : Plugin
    {
        public override bool Initialize(IPluginHost host)
        {
            if (host == null) return false;
            var order = DataTable as WuLiuSTable;
            switch (TableText)
            {
                case DataTableText.采购物流跟踪:
                case DataTableText.仓库物流跟踪:
                case DataTableText.批发物流跟踪:
                    if (order == null)
                    {
                        // Enum.Parse throws if _EnumFlag has no member named like the matched
                        // TableText value.
                        order = new WuLiuSTable() { Flag = (WuLiuSTable._EnumFlag)System.Enum.Parse(typeof(WuLiuSTable._EnumFlag), TableText.ToString()) };
                        if (Tag is string) order.RelatedOrderNO = (string)Tag;
                    }
                    var win = new WindowWuLiu();
                    win.Owner = host.WorkAreaWindow;
                    win.Init(order);
                    // ShowDialog blocks, so Initialize returns true only after the window is
                    // closed.
                    win.ShowDialog();
                    return true;
                default:
                    return false;
            }
        }
    }
}
