/*
 * Represents warehouse receipts and issues stored in StoreOrderS, joined to CorS for the partner
 * name. Insert numbers and stores a new order, ShenHe marks it 审核 and lets CPU post it, and ZuoFei
 * leaves voiding entirely to CPU. Each load and save records the stored status in loadedEnable,
 * and validation is always given that stored status rather than one edited since. Product lines
 * are not columns of this table: they are loaded lazily from ProductSIO by order number. Lookups
 * by number, by neighbouring Id and by date range all go through RowToClass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 出入库单。由采购、批发、配送单生成时单号为来源单号 + 4 位流水（仍可按 CG%DD% 等识别），
    /// 否则为 CK + yyMMdd + RK/CK + 4 位流水。商品行为 ProductSIO 中 RelatedOrderNO 为本单号的出入库记录。
    /// </summary>
    public sealed class StoreOrderS : DataTableS, IDataTable, IOrder, ISearch
    {
        public enum EnumFlag
        {
            入库单 = 0,
            出库单 = 1,
        }
        /// <summary>0 评估（待出入库，预付款付清后 PayS 写 0）；审核后已出入库。</summary>
        public enum EnumEnable
        {
            评估 = 0,
            审核 = 1,
            预付款 = 2,
        }
        private const string tableName = "StoreOrderS";
        /// <summary>
        /// The partner name comes from a left join, so an order whose CorSId matches no partner
        /// still loads, with a null _CorSName.
        /// </summary>
        private const string header = "StoreOrderS.*,c.Name as CorSName from StoreOrderS left join CorS c on c.Id=StoreOrderS.CorSId";
        public string TableName { get { return tableName; } }

        public StoreOrderS() { }
        /// <summary>
        /// The flag must be set before Insert because it chooses RK or CK in a new manual order
        /// number.
        /// </summary>
        public StoreOrderS(EnumFlag flag) { this.flag = flag; }

        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // A manual order gets the prefix CK, today's yyMMdd, then CK for outbound or RK for
            // inbound; an order made from a source document uses the source number as its prefix.
            // GetNextOrderNO then builds the full number from that prefix.
            orderNO = GetNextOrderNO(tableName, string.IsNullOrEmpty(relatedOrderNO)
                ? "CK" + DateTime.Now.ToString("yyMMdd") + (flag == EnumFlag.出库单 ? "CK" : "RK") : relatedOrderNO);
            // An owner set by the caller is kept; -1 is replaced only when someone is logged in.
            if (UserSId == -1 && UserS.LoginUser != null) UserSId = UserS.LoginUser.Id;
            this.Id = OrderStockSql.Insert(tableName, "OrderNO,RelatedOrderNO,Flag,Enable,StoreSId,CorSId,OrderDateTime,ArrivalDateTime,Address,NoteNO,Note,UserSId",
                new object[] { orderNO, relatedOrderNO, (long)flag, (long)enable, storeSId, corSId, SqlParts.Date(orderDateTime),
                    SqlParts.Date(arrivalDateTime), address, noteNO, Note, UserSId });
            // After a successful insert the edited status becomes the stored one, so later calls
            // validate against it.
            loadedEnable = enable;
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>出入库：置审核并保存仓库与票号，CPU 按来源单入账并计算库存。</summary>
        public EnumDatabaseStatus ShenHe()
        {
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // The stock-taking check comes before any write, so an order for a locked store is
            // left unchanged.
            if (CheckStoreS.QuantityLocked(storeSId)) return EnumDatabaseStatus.盘点状态禁止出入库;
            enable = EnumEnable.审核;
            // Only these columns are rewritten; Address, ArrivalDateTime and RelatedOrderNO keep
            // their stored values.
            OrderStockSql.Update(tableName, Id, "Enable,StoreSId,CorSId,NoteNO,OrderDateTime,Note",
                new object[] { (long)enable, storeSId, corSId, noteNO, SqlParts.Date(orderDateTime), Note });
            loadedEnable = enable;
            // CPU runs only after the status is saved, so it sees the order as 审核.
            CPU.ShenHe(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>CPU 退回来源单并删除本单及其出入库记录；已有物流时可能被拒绝。</summary>
        public EnumDatabaseStatus ZuoFei()
        {
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Whatever status CPU returns is passed on, including a refusal.
            return CPU.ZuoFei(this);
        }

        public static StoreOrderS GetObject(string orderNO)
        {
            // Returns null when no order has that number, because RowToClass turns a missing row
            // into null.
            return RowToClass(SQLdata.GetDataRow("select " + header + " where StoreOrderS.OrderNO=@p0", new object[] { orderNO }));
        }
        public static StoreOrderS GetPreObject(long id, EnumFlag flag)
        {
            return RowToClass(OrderStockSql.Neighbour(header, tableName, id, (long)flag, false));
        }
        public static StoreOrderS GetNextObject(long id, EnumFlag flag)
        {
            return RowToClass(OrderStockSql.Neighbour(header, tableName, id, (long)flag, true));
        }
        /// <param name="includeAdvance">true 时也列出等待预付款的单据（可作废、尚不能出入库）</param>
        public static ObservableCollection<StoreOrderS> GetList(DateTime? start, DateTime? end, bool includeAdvance, EnumFlag flag, params EnumEnable[] enables)
        {
            // A null enables array is treated as empty; the list is a copy, so adding 预付款 never
            // changes the caller's array.
            var list = new List<EnumEnable>(enables ?? new EnumEnable[0]);
            if (includeAdvance) list.Add(EnumEnable.预付款);
            // Only orders of the one given flag are listed, within the order date range, newest
            // first.
            return ToList(OrderStockSql.Rows(tableName, header, start, end, FormatArrayToIntIncludeOr(tableName, "Flag", new EnumFlag[] { flag }), FormatArrayToIntIncludeOr(tableName, "Enable", list.ToArray())));
        }
        public IList GetListByWhere(string where)
        {
            // The where text is handed as given to FormatSelectSqlString.
            return ToList(SQLdata.GetDataRows(FormatSelectSqlString(header, where)));
        }
        private static ObservableCollection<StoreOrderS> ToList(DataRowCollection rows)
        {
            var coll = new ObservableCollection<StoreOrderS>();
            foreach (DataRow row in rows) coll.Add(RowToClass(row));
            return coll;
        }
        private static StoreOrderS RowToClass(DataRow row)
        {
            if (row == null) return null;
            var o = new StoreOrderS((EnumFlag)(long)row["Flag"])
            {
                Id = (long)row["Id"],
                UserSId = (long)row["UserSId"],
                orderNO = row["OrderNO"] as string,
                relatedOrderNO = row["RelatedOrderNO"] as string,
                enable = (EnumEnable)(long)row["Enable"],
                storeSId = (long)row["StoreSId"],
                corSId = (long)row["CorSId"],
                orderDateTime = RowValue.Date(row, "OrderDateTime"),
                arrivalDateTime = RowValue.Date(row, "ArrivalDateTime"),
                address = row["Address"] as string,
                noteNO = row["NoteNO"] as string,
                Note = row["Note"] as string,
                corSName = row["CorSName"] as string,
            };
            // Records the stored status so that Insert, ShenHe and ZuoFei pass it to Validate.
            o.loadedEnable = o.enable;
            return o;
        }

        private EnumEnable loadedEnable = EnumEnable.评估;
        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } }
        private string relatedOrderNO = string.Empty;
        /// <summary>来源单号（CG 采购、PF 批发、LS 配送），手工单为空。</summary>
        public string RelatedOrderNO { get { return relatedOrderNO; } set { relatedOrderNO = value; } }
        private EnumFlag flag = EnumFlag.入库单;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        private EnumEnable enable = EnumEnable.评估;
        public EnumEnable Enable { get { return enable; } set { enable = value; } }
        private long storeSId = -1;
        public long StoreSId { get { return storeSId; } set { storeSId = value; } }
        private long corSId = -1;
        public long CorSId { get { return corSId; } set { corSId = value; } }
        /// <summary>
        /// New orders default to the time the object is created; ArrivalDateTime does the same.
        /// </summary>
        private DateTime orderDateTime = DateTime.Now;
        public DateTime OrderDateTime { get { return orderDateTime; } set { orderDateTime = value; } }
        private DateTime arrivalDateTime = DateTime.Now;
        public DateTime ArrivalDateTime { get { return arrivalDateTime; } set { arrivalDateTime = value; } }
        private string address = string.Empty;
        public string Address { get { return address; } set { address = value; } }
        private string noteNO = string.Empty;
        /// <summary>票号。</summary>
        public string NoteNO { get { return noteNO; } set { noteNO = value; } }
        private string corSName;
        public string _CorSName { get { return corSName; } }
        private ObservableCollection<ProductS> productSList;
        /// <summary>已保存的单据在首次读取时由出入库记录载入商品行。</summary>
        public ObservableCollection<ProductS> ProductSList
        {
            // Computed once and then cached. An unsaved order (Id -1) gets an empty list; a saved
            // one loads this order number's lines from all stores, looking up stock and cost in
            // its own store, or with null when StoreSId is -1. Changing StoreSId later does not
            // reload the cached list.
            get { return productSList ?? (productSList = Id == -1 ? new ObservableCollection<ProductS>() : OrderStockSql.LinesFromIO(orderNO, storeSId == -1 ? (long?)null : storeSId, null)); }
            set { productSList = value; }
        }
    }
}
