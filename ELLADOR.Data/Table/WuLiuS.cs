/*
 * Stores shipment tracking rows in the WuLiuS table. Insert validates, fills UserSId from the
 * logged-in user when unset, inserts through OrderStockSql and then passes the object to CPU.
 * Update validates, calls CPU, then inserts the row again carrying its existing Id. ZuoFei leaves
 * all the work to CPU. Reads go through RowToClass, which maps one row, and ToList, which maps a
 * row collection.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 物流记录：OrderNO 为承运单号（手工录入），RelatedOrderNO 为采购/批发单号，CorSId 为物流公司。
    /// 运费生成付款单，以 _FullOrderNO 关联。
    /// </summary>
    public sealed class WuLiuS : DataTableS, IDataTable, IOrder, ISearch
    {
        /// <summary>名称与物流菜单的 DataTableText 名称相同，由 WorkArea 以 Enum.Parse 取得。</summary>
        public enum _EnumFlag
        {
            采购物流跟踪 = 0,
            仓库物流跟踪 = 1,
            批发物流跟踪 = 2,
        }
        /// <summary>只有已发货的记录可以修改；关联的出入库单审核后 CPU 写 1。</summary>
        public enum EnumEnable
        {
            已发货 = 0,
        }
        private const string tableName = "WuLiuS";
        /// <summary>
        /// Reads select only WuLiuS columns, with no joins.
        /// </summary>
        private const string header = "WuLiuS.* from WuLiuS";
        /// <summary>
        /// Values must follow this order. Update puts Id in front of both the column list and the
        /// values.
        /// </summary>
        private const string columns = "OrderNO,RelatedOrderNO,Flag,Enable,CorSId,Money,OrderDateTime,Http,Note,UserSId";
        public string TableName { get { return tableName; } }

        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Only an unset UserSId (-1) is replaced, and only when someone is logged in;
            // otherwise -1 is stored.
            if (UserSId == -1 && UserS.LoginUser != null) UserSId = UserS.LoginUser.Id;
            // The new Id comes back from OrderStockSql.Insert itself rather than from a separate
            // last-Id lookup.
            this.Id = OrderStockSql.Insert(tableName, columns, Values());
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>CPU 撤销原运费并删去本行后重新登记运费，本行以原 Id 重新写入。</summary>
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this);
            if (status != EnumDatabaseStatus.操作成功) return status;
            CPU.Update(this);
            // The insert reuses the object's current Id, so a record keeps the same Id across
            // edits.
            OrderStockSql.Insert(tableName, "Id," + columns, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(new object[] { Id }, Values())));
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>CPU 删除未审核的运费或为已审核的运费开退款，并删除本行。</summary>
        public EnumDatabaseStatus ZuoFei()
        {
            // Returns 操作成功 whatever CPU.ZuoFei does, unless that call throws.
            CPU.ZuoFei(this);
            return EnumDatabaseStatus.操作成功;
        }
        private object[] Values()
        {
            return new object[] { orderNO, relatedOrderNO, (long)flag, (long)enable, corSId, money, SqlParts.Date(orderDateTime), http, Note, UserSId };
        }
        public static WuLiuS GetObjectByRelatedOrderNO(string relatedOrderNO)
        {
            // A null row from GetDataRow gives a null result.
            return RowToClass(SQLdata.GetDataRow("select " + header + " where WuLiuS.RelatedOrderNO=@p0", new object[] { relatedOrderNO }));
        }
        public static ObservableCollection<WuLiuS> GetList(_EnumFlag flag)
        {
            // The single flag is passed as a one-element array to FormatArrayToIntIncludeOr, which
            // builds the Flag condition.
            return ToList(OrderStockSql.Rows(tableName, header, null, null, FormatArrayToIntIncludeOr(tableName, "Flag", new _EnumFlag[] { flag })));
        }
        public IList GetListByWhere(string where)
        {
            // where is passed as SQL text to FormatSelectSqlString, with no parameter values.
            return ToList(SQLdata.GetDataRows(FormatSelectSqlString(header, where)));
        }
        private static ObservableCollection<WuLiuS> ToList(DataRowCollection rows)
        {
            var coll = new ObservableCollection<WuLiuS>();
            foreach (DataRow row in rows) coll.Add(RowToClass(row));
            return coll;
        }
        private static WuLiuS RowToClass(DataRow row)
        {
            // Lets single-row lookups return null when nothing matched.
            if (row == null) return null;
            return new WuLiuS()
            {
                Id = (long)row["Id"],
                UserSId = (long)row["UserSId"],
                orderNO = row["OrderNO"] as string,
                relatedOrderNO = row["RelatedOrderNO"] as string,
                flag = (_EnumFlag)(long)row["Flag"],
                enable = (EnumEnable)(long)row["Enable"],
                corSId = (long)row["CorSId"],
                money = (double)row["Money"],
                orderDateTime = RowValue.Date(row, "OrderDateTime"),
                http = row["Http"] as string,
                Note = row["Note"] as string,
            };
        }
        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } set { orderNO = value; } }
        private string relatedOrderNO = string.Empty;
        public string RelatedOrderNO { get { return relatedOrderNO; } set { relatedOrderNO = value; } }
        /// <summary>运费付款单的关联单号。</summary>
        public string _FullOrderNO { get { return "WL" + orderNO; } }
        private _EnumFlag flag = _EnumFlag.采购物流跟踪;
        public _EnumFlag Flag { get { return flag; } set { flag = value; } }
        private EnumEnable enable = EnumEnable.已发货;
        /// <summary>
        /// There is no setter, so Enable changes only by reading a row back; new records start as
        /// 已发货.
        /// </summary>
        public EnumEnable Enable { get { return enable; } }
        private long corSId = -1;
        public long CorSId { get { return corSId; } set { corSId = value; } }
        private double money = 0;
        /// <summary>运费；大于 0 时生成付款单。</summary>
        public double Money { get { return money; } set { money = value; } }
        private DateTime orderDateTime = DateTime.Now;
        public DateTime OrderDateTime { get { return orderDateTime; } set { orderDateTime = value; } }
        private string http = string.Empty;
        /// <summary>物流跟踪网址。</summary>
        public string _Http { get { return http; } set { http = value; } }
    }
}
