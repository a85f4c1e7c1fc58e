/*
 * Holds the list-layout state of UserUIparams and derives a default column layout from TableText.
 * GetListViewBinding maps each known table to one compact spec string, parses it into
 * DataGridColumnHeaderBinding objects in spec order, and makes sure at least one column is
 * searchable; tables it does not know get an empty list. Columns reads and writes the stored list
 * directly with no defaulting, so a list read back replaces it as a whole.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace DrateNo.Utility
{
    public partial class UserUIparams
    {
        private int viewMode = 0;
        private double chartSplitLineHeight = 0;
        private string chartColumnSeriesName = string.Empty;
        /// <summary>
        /// Starts null, and nothing here fills it, so reading Columns on a fresh instance gives
        /// null, not the GetListViewBinding defaults.
        /// </summary>
        private List<DataGridColumnHeaderBinding> items = null;
        private string sortName = string.Empty;
        private ListSortDirection sortDirection = ListSortDirection.Ascending;

        /// <summary>
        /// XmlSerializer 读 Items 时会把存下的列追加到 Items 懒加载出的默认列后面，
        /// 所以列设置经 Columns 保存和读回，Items 不写入文件
        /// </summary>
        public bool ShouldSerializeItems() { return false; }
        /// <summary>
        /// A plain pass-through to items: the serializer sets it with the whole saved list and gets
        /// it on save, with no merging against default columns.
        /// </summary>
        public List<DataGridColumnHeaderBinding> Columns
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// 各列表默认的列：“字段:列头[:e]”，e 为可编辑
        /// </summary>
        private const string 商品编辑列 = "Code:编号,Barcode:条码,Name:名称,_TempQuantity:数量:e,_TempPrice:单价:e,_TempSum:金额,Note:备注";
        /// <summary>
        /// Entries are split on ',' and then ':', so neither character may appear in a field name
        /// or header. The first part is the binding path, the second the header, and any third part
        /// makes the column editable; field names, including the underscore-prefixed ones, are
        /// bound exactly as written.
        /// </summary>
        private const string 单据列 = "OrderNO:单号,OrderDateTime:日期,_CorSName:客商,Money:金额,Note:备注";
        private const string 单号列 = "OrderNO:单号,OrderDateTime:日期,Note:备注";
        private const string 资料列 = "Code:编号,Name:名称,Note:备注";
        private const string 名称列 = "Name:名称,Note:备注";
        /// <summary>盘点界面的行（PanDian.TempClass），盘点数可编辑</summary>
        private const string 盘点列 = "_Code:编号,_Barcode:条码,_Name:名称,_Standard:规格,_UnitName:单位,_BrandName:品牌,_PlaceName:产地,_QuantityOld:账面数量,_QuantityNew:盘点数量:e";
        private const string 出入库单列 = "OrderNO:单号,OrderDateTime:日期,_CorSName:客商,Note:备注";
        /// <summary>
        /// Flag and Note are none of Name, Code or OrderNO, so both columns end up searchable.
        /// </summary>
        private const string 待办事项列 = "Flag:标志,Note:内容";
        private const string 消息列 = "OrderDateTime:日期,Name:标题,Note:内容";
        private const string 促销列 = "OrderNO:编号,Name:名称,StartDateTime:开始日期,EndDateTime:结束日期,Note:备注";
        private const string 房间列 = "Name:房号,FloorId:楼层,RoomArea:面积,Direction:朝向,Note:备注";
        private const string 设备列 = "Code:编号,Name:名称,Model:型号,Standard:规格,Quantity:数量,PurchaseDate:购买日期,Note:备注";
        /// <summary>
        /// There is no Name, Code or OrderNO field, so all four columns become searchable.
        /// </summary>
        private const string POS机器列 = "PosNO:机器号,Flag:种类,Enable:状态,Note:备注";
        private const string 项目列 = "OrderNO:编号,Name:名称,Money:金额,StartDateTime:开始日期,EndDateTime:结束日期,Enable:状态,Note:备注";
        private const string 任务列 = "Name:名称,StartDateTime:开始日期,EndDateTime:结束日期,Enable:状态,Note:备注";
        private const string 反馈列 = "Name:问题,Enable:状态,Note:备注";
        /// <summary>
        /// OrderNO is headed 承运单号 and RelatedOrderNO 单号; only OrderNO is a search column, since the
        /// match is on the exact field name.
        /// </summary>
        private const string 物流列 = "OrderNO:承运单号,RelatedOrderNO:单号,OrderDateTime:日期,Money:运费,Note:备注";
        private const string POS账单列 = "OrderNO:单号,OrderDateTime:日期,_CorSName:客商,_StoreSName:门店,PosNO:机器号,Note:备注";
        private const string 车辆列 = "Name:车辆,RentDay:日租金,RentHour:时租金,RentMonth:月租金,Enable:状态,Note:备注";
        private const string 行车列 = "_CarName:车辆,_CorSName:客户,_OperatorerSName:驾驶员,DateStart:出车日期,DatePlan:预计还车,DateEnd:还车日期,Money:金额,Enable:状态,Note:备注";
        private const string 车辆费用列 = "OrderNO:票号,Money:金额,Enable:状态,Note:备注";
        /// <summary>
        /// RelatedOrderNO is not OrderNO, and there is no Name or Code column, so every column of
        /// this layout is searchable.
        /// </summary>
        private const string 商品出入库列 = "RelatedOrderNO:单号,OrderDateTime:日期,_ProductSName:商品,_StoreSName:仓库,Quantity:数量,Price:单价,SerialNumber:序列号,Note:备注";
        private const string 合同列 = "OrderNO:合同号,_CorSName:客户,_UniqueSName:服务级别,StartDateTime:开始日期,EndDateTime:结束日期,Money:金额,Note:备注";
        private const string 坏件列 = "OrderNO:单号,StartDateTime:送修日期,EndDateTime:返回日期,Money:金额,Note:备注";

        /// <summary>
        /// 当前 TableText 的默认列，没有可检索的列时全部可检索；没有默认列的表返回空表（表格按数据自动生成列）
        /// </summary>
        public List<DataGridColumnHeaderBinding> GetListViewBinding()
        {
            string spec;
            // Each case only picks a spec string, and the parsing below is shared. A table missing
            // from this switch drops to default and gets an empty list, so giving a table a fixed
            // layout means adding its case to the matching group.
            switch (TableText)
            {
                // Item-editing grids share one layout in which only _TempQuantity and _TempPrice
                // carry :e and are editable, while Code and Name are searchable.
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
                    // 盘点列 uses _Code and _Name, which are not the exact names Name, Code or
                    // OrderNO, so every stocktake column becomes searchable; only _QuantityNew is
                    // editable.
                    spec = 盘点列;
                    break;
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
                case DataTableText.收款单:
                case DataTableText.付款单:
                case DataTableText.其它费用支出单:
                case DataTableText.其它费用收入单:
                case DataTableText.资金借出单:
                case DataTableText.资金借入单:
                case DataTableText.PurchaseOrderSFromOrderS:
                case DataTableText.PurchaseOrderS:
                case DataTableText.SalesOrderListS:
                case DataTableText.SalesOrderS:
                case DataTableText.SalesOrderSForCreate:
                case DataTableText.未开具发票:
                case DataTableText.未收取发票:
                    spec = 单据列;
                    break;
                case DataTableText.调拨单:
                case DataTableText.库存调价单:
                case DataTableText.盘点单:
                case DataTableText.银行存取款:
                    spec = 单号列;
                    break;
                case DataTableText.操作员:
                case DataTableText.供应商:
                case DataTableText.客户:
                case DataTableText.会员资料:
                case DataTableText.产地:
                case DataTableText.仓库商品:
                case DataTableText.可采购商品:
                case DataTableText.可销售商品:
                case DataTableText.POS禁售商品:
                case DataTableText.物料清单:
                case DataTableText.可采购物料清单:
                case DataTableText.可销售物料清单:
                case DataTableText.物流公司:
                    spec = 资料列;
                    break;
                case DataTableText.客商分类:
                case DataTableText.会员分类:
                case DataTableText.品牌:
                case DataTableText.计量单位:
                case DataTableText.商品分类:
                case DataTableText.仓库:
                case DataTableText.连锁门店:
                case DataTableText.设备分类:
                case DataTableText.LinkManS:
                case DataTableText.ProductTypeS:
                case DataTableText.商品校验:
                case DataTableText.CheckResultS:
                case DataTableText.MeiYeMoney:
                case DataTableText.DiaoDianMoney:
                case DataTableText.PCMoney:
                case DataTableText.标记:
                case DataTableText.任务阶段名称:
                case DataTableText.服务级别定义:
                case DataTableText.CaiWuS:
                case DataTableText.区域:
                case DataTableText.维修对象:
                case DataTableText.维修类型:
                case DataTableText.客户提供资料:
                case DataTableText.服务评价:
                case DataTableText.支付方式:
                case DataTableText.PayItemS:
                case DataTableText.会计科目:
                    spec = 名称列;
                    break;
                case DataTableText.仓库单据入库单:
                case DataTableText.仓库单据出库单:
                case DataTableText.非采购入库单:
                case DataTableText.非销售出库单:
                case DataTableText.客户报修:
                case DataTableText.售后派单:
                case DataTableText.维护完工:
                case DataTableText.回访反馈:
                    spec = 出入库单列;
                    break;
                case DataTableText.待办事项:
                    spec = 待办事项列;
                    break;
                case DataTableText.我的消息:
                    spec = 消息列;
                    break;
                case DataTableText.优惠券:
                case DataTableText.促销方案:
                    spec = 促销列;
                    break;
                case DataTableText.公寓:
                case DataTableText.楼层:
                    spec = 房间列;
                    break;
                case DataTableText.硬件:
                case DataTableText.软件:
                    spec = 设备列;
                    break;
                case DataTableText.POS机器号:
                    spec = POS机器列;
                    break;
                case DataTableText.项目列表:
                    spec = 项目列;
                    break;
                case DataTableText.任务跟踪:
                    spec = 任务列;
                    break;
                case DataTableText.问题反馈:
                    spec = 反馈列;
                    break;
                case DataTableText.采购物流跟踪:
                case DataTableText.仓库物流跟踪:
                case DataTableText.批发物流跟踪:
                    spec = 物流列;
                    break;
                case DataTableText.POS账单:
                    spec = POS账单列;
                    break;
                case DataTableText.车辆档案:
                    spec = 车辆列;
                    break;
                case DataTableText.预订车辆:
                case DataTableText.行车记录:
                    spec = 行车列;
                    break;
                case DataTableText.油票记录:
                case DataTableText.违章处罚:
                case DataTableText.事故赔偿:
                case DataTableText.维修保养:
                case DataTableText.投保记录:
                case DataTableText.年审记录:
                    spec = 车辆费用列;
                    break;
                case DataTableText.仓库商品入库单:
                case DataTableText.仓库商品出库单:
                    spec = 商品出入库列;
                    break;
                case DataTableText.外包合同:
                    spec = 合同列;
                    break;
                case DataTableText.客户坏件送修:
                case DataTableText.客户坏件取回:
                case DataTableText.供应商坏件送修:
                case DataTableText.供应商坏件返回:
                    spec = 坏件列;
                    break;
                // Returns a new empty list rather than null, so callers can test Count without a
                // null check.
                default:
                    return new List<DataGridColumnHeaderBinding>();
            }
            List<DataGridColumnHeaderBinding> list = new List<DataGridColumnHeaderBinding>();
            // Each entry must have at least a field and a header, because parts[1] is read
            // unconditionally; an empty entry, such as one left by a trailing comma, would throw
            // IndexOutOfRangeException here.
            foreach (string column in spec.Split(','))
            {
                string[] parts = column.Split(':');
                // Index is the count before adding, which is the entry's position in the spec.
                // Example from 商品编辑列: "_TempQuantity:数量:e" gives BindingName _TempQuantity, Header
                // 数量, IsReadOnly false (three parts), Index 3 (after Code, Barcode and Name) and
                // CanSearch false; "Name:名称" gives Index 2, read-only and searchable.
                list.Add(new DataGridColumnHeaderBinding { BindingName = parts[0], Header = parts[1], IsReadOnly = parts.Length < 3, Index = list.Count, CanSearch = parts[0] == "Name" || parts[0] == "Code" || parts[0] == "OrderNO" });
            }
            // Ensures at least one searchable column for any non-empty layout: 行车列 has none of
            // Name, Code or OrderNO, so all nine of its columns are marked searchable.
            if (!list.Exists(f => f.CanSearch))
                list.ForEach(f => f.CanSearch = true);
            // A new list is built on every call, so a caller's changes do not carry into later
            // calls.
            return list;
        }
    }
}
