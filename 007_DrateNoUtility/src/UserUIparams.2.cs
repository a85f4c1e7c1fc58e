using System.Collections.Generic;
using System.ComponentModel;

namespace DrateNo.Utility
{
    public partial class UserUIparams
    {
        private int viewMode = 0;
        private double chartSplitLineHeight = 0;
        private string chartColumnSeriesName = string.Empty;
        private List<DataGridColumnHeaderBinding> items = null;
        private string sortName = string.Empty;
        private ListSortDirection lsd = ListSortDirection.Ascending;

        /// <summary>
        /// XmlSerializer 读 Items 时会把存下的列追加到 Items 懒加载出的默认列后面，
        /// 所以列设置经 Columns 保存和读回，Items 不写入文件
        /// </summary>
        public bool ShouldSerializeItems() { return false; }
        public List<DataGridColumnHeaderBinding> Columns
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// 各列表默认的列：“字段:列头[:e]”，e 为可编辑
        /// </summary>
        private const string 商品编辑列 = "Code:编号,Barcode:条码,Name:名称,_TempQuantity:数量:e,_TempPrice:单价:e,_TempSum:金额,Note:备注";
        private const string 单据列 = "OrderNO:单号,OrderDateTime:日期,_CorSName:客商,Money:金额,Note:备注";
        private const string 资料列 = "Code:编号,Name:名称,Note:备注";
        /// <summary>盘点界面的行（PanDian.TempClass），盘点数可编辑</summary>
        private const string 盘点列 = "_Code:编号,_Barcode:条码,_Name:名称,_Standard:规格,_UnitName:单位,_BrandName:品牌,_PlaceName:产地,_QuantityOld:账面数量,_QuantityNew:盘点数量:e";

        /// <summary>
        /// 当前 TableText 的默认列；没有默认列的表返回空表（表格按数据自动生成列）
        /// </summary>
        public List<DataGridColumnHeaderBinding> GetListViewBinding()
        {
            string spec;
            switch (TableText)
            {
                case DataTableText.Pos零售商品编辑:
                case DataTableText.Pos零售商品编辑触摸屏简版:
                case DataTableText.赠品商品编辑:
                case DataTableText.采购单据商品编辑:
                case DataTableText.销售单据商品编辑:
                case DataTableText.销售询价单商品编辑:
                case DataTableText.物料清单商品编辑:
                case DataTableText.仓库单据商品编辑:
                case DataTableText.库存调价单商品编辑:
                case DataTableText.仓库调拨单商品编辑:
                case DataTableText.盘点单据商品编辑:
                case DataTableText.请货单商品编辑:
                case DataTableText.配送单商品编辑:
                    spec = 商品编辑列;
                    break;
                case DataTableText.盘点准备单:
                    spec = 盘点列;
                    break;
                case DataTableText.仓库单据入库单:
                case DataTableText.仓库单据出库单:
                case DataTableText.非采购入库单:
                case DataTableText.非销售出库单:
                case DataTableText.调拨单:
                case DataTableText.库存调价单:
                case DataTableText.盘点单:
                case DataTableText.采购询价单:
                case DataTableText.采购订单:
                case DataTableText.采购退货单:
                case DataTableText.赠品入库单:
                case DataTableText.销售询价单:
                case DataTableText.销售订单:
                case DataTableText.销售退货单:
                case DataTableText.赠品出库单:
                case DataTableText.POS请货单:
                case DataTableText.POS配送单:
                case DataTableText.客户报修:
                case DataTableText.售后派单:
                case DataTableText.收款单:
                case DataTableText.付款单:
                case DataTableText.其它费用支出单:
                case DataTableText.其它费用收入单:
                case DataTableText.资金借出单:
                case DataTableText.资金借入单:
                case DataTableText.银行存取款:
                    spec = 单据列;
                    break;
                case DataTableText.操作员:
                case DataTableText.客商分类:
                case DataTableText.供应商:
                case DataTableText.客户:
                case DataTableText.会员资料:
                case DataTableText.会员分类:
                case DataTableText.产地:
                case DataTableText.品牌:
                case DataTableText.计量单位:
                case DataTableText.商品分类:
                case DataTableText.仓库商品:
                case DataTableText.仓库:
                case DataTableText.可采购商品:
                case DataTableText.可销售商品:
                case DataTableText.POS禁售商品:
                case DataTableText.连锁门店:
                    spec = 资料列;
                    break;
                default:
                    return new List<DataGridColumnHeaderBinding>();
            }
            List<DataGridColumnHeaderBinding> list = new List<DataGridColumnHeaderBinding>();
            foreach (string column in spec.Split(','))
            {
                string[] s = column.Split(':');
                list.Add(new DataGridColumnHeaderBinding { BindingName = s[0], Header = s[1], IsReadOnly = s.Length < 3, Index = list.Count, CanSearch = s[0] == "Name" || s[0] == "Code" || s[0] == "OrderNO" });
            }
            return list;
        }
    }
}
