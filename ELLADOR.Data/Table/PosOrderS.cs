/*
 * Records point-of-sale sale and return receipts. Each object maps to one PosOrderS row, and CPU
 * does the stock, cash and points bookkeeping once the row is written. A till calls Insert for a
 * new receipt, InsertOffLine replays receipts read from an offline database through
 * RowToClass(row, true), and Update settles an unpaid one. Lists come from one private GetList
 * that joins store, customer and user names. The total comes from the attached product lines when
 * there are any, and otherwise from the stored amount.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// POS 零售单（销售或退货）。商品行记入 ProductSIO，现金与库存由 CPU 记账；
    /// IsPay 为 false 的是记账（未付款）单，结账时 Update。GuidString 供离线上传去重。
    /// </summary>
    public sealed class PosOrderS : DataTableS, IDataTable, IOrder
    {
        /// <summary>
        /// Written as its numeric value (0 sale, 1 return) and read back by casting the stored
        /// long.
        /// </summary>
        public enum EnumFlag { POS销售单 = 0, POS退货单 = 1 }

        private const string tableName = "PosOrderS";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// The order of these names must match Values(): SqlParts.Insert builds the parameters for
        /// them and Values supplies the values by position.
        /// </summary>
        private const string columns = "OrderNO,Flag,CorSId,StoreSId,PosNO,Money,OrderDateTime,UserSId,ZengSongUserSId,IsPay,Note,GuidString";
        /// <summary>
        /// The joined name columns exist only in this main-database select, so RowToClass reads
        /// them only when offLine is false.
        /// </summary>
        private const string select = "PosOrderS.*, StoreS.Name as StoreSName, CorS.Name as CorSName, UserS.Name as UserSName from PosOrderS left join StoreS on StoreS.Id=PosOrderS.StoreSId left join CorS on CorS.Id=PosOrderS.CorSId left join UserS on UserS.Id=PosOrderS.UserSId";
        /// <summary>
        /// Every new object gets a fresh GUID. RowToClass overwrites it with the stored one, so a
        /// receipt replayed from an offline database keeps the GUID that InsertOffLine looks up.
        /// </summary>
        private string guidString = Guid.NewGuid().ToString();

        public PosOrderS() { }
        /// <summary>不访问数据库，可在数据库配置前构造。</summary>
        public PosOrderS(EnumFlag flag) { this.flag = flag; }

        private object[] Values()
        {
            // CorSId and Money are read through their getters. An unset customer (-1) is therefore
            // written as DbDefine.posUserId, and the amount is the line total when lines exist.
            // IsPay is stored as 1 or 0.
            return new object[] { orderNO, (long)flag, CorSId, storeSId, posNO, Money, SqlParts.Date(orderDateTime), UserSId, zengSongUserSId, isPay ? 1L : 0L, Note, guidString };
        }
        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this);
            // On a failed validation nothing is written and CPU is not called.
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Copies the line total into the field so that Money still returns it if the line list
            // is later emptied.
            money = Money;
            // The receipt time is taken at save, not at construction, and it also supplies the
            // date part of the order number.
            orderDateTime = DateTime.Now;
            // Without a logged-in user, UserSId keeps whatever the caller set.
            if (UserS.LoginUser != null) UserSId = UserS.LoginUser.Id;
            // 单号带机器号，前置其长度与“-”：任一收银台的单号头都不是另一台单号的开头，各收银台（离线时各用本地库）的单号互不相同，
            // 上传后按单号取的 ProductSIO 只属于本单。
            orderNO = GetNextOrderNO(tableName, "PS" + orderDateTime.ToString("yyMMdd") + "LS" + posNO.Length + "-" + posNO);
            SQLdata.ExecuteNonQuery(SqlParts.Insert(tableName, columns), Values());
            this.Id = SQLdata.GetLastInsertId(tableName);
            // CPU.Insert runs only after the row is stored and Id holds its new key.
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 上传离线 POS 的单据：行原样写入，库存、现金与积分按已上传的 ProductSIO 记账。
        /// 数据交换器的上传索引在首次上传后少算一行，最后一张单会再送一次：已有同一 GuidString 的单不再记账。
        /// </summary>
        public EnumDatabaseStatus InsertOffLine()
        {
            if (SQLdata.ExecuteScalar("select Id from PosOrderS where GuidString=@p0", new object[] { guidString }) != null)
                return EnumDatabaseStatus.数据已存在_不能重复插入;
            // Unlike Insert, there is no validation and no new number or time: the order number,
            // date and user from the offline database are written as they are.
            SQLdata.ExecuteNonQuery(SqlParts.Insert(tableName, columns), Values());
            this.Id = SQLdata.GetLastInsertId(tableName);
            // productSList is filled before CPU.InsertOffline so the bookkeeping works from the
            // uploaded lines; from here on Money also becomes their sum.
            foreach (var p in ProductSIO.GetProductS(orderNO)) productSList.Add(p);
            CPU.InsertOffline(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 记账单结账。
        /// </summary>
        public EnumDatabaseStatus Update()
        {
            // The flag is set in memory first so CPU.Update sees a paid receipt; only the IsPay
            // column is written.
            isPay = true;
            SQLdata.ExecuteNonQuery("update PosOrderS set IsPay=1 where Id=@p0", new object[] { Id });
            CPU.Update(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            // Voiding is refused: no row changes and CPU is not called.
            return EnumDatabaseStatus.当前项目不支持此功能;
        }

        public static ObservableCollection<PosOrderS> GetList(DateTime start, DateTime end, long[] storeSIds, string[] posNOs, long[] userSIds, EnumFlag[] flags)
        {
            // Store, user and flag arrays each become an OR condition through
            // FormatArrayToIntIncludeOr. Machine numbers are matched with AnyLike rather than by
            // equality.
            return GetList(new SqlWhere().Dates("PosOrderS.OrderDateTime", start, end).Add(FormatArrayToIntIncludeOr(tableName, "StoreSId", storeSIds))
                .AnyLike("PosOrderS.PosNO", posNOs).Add(FormatArrayToIntIncludeOr(tableName, "UserSId", userSIds))
                .Add(FormatArrayToIntIncludeOr(tableName, "Flag", flags)));
        }
        /// <summary>
        /// 未结账的记账单。
        /// </summary>
        public static IList GetListForNoPay(DateTime? start, DateTime? end, long[] corSIds, long[] userSIds)
        {
            // IsPay=0 keeps only unpaid receipts; start and end are nullable here.
            return GetList(new SqlWhere().Add("PosOrderS.IsPay=0").Dates("PosOrderS.OrderDateTime", start, end)
                .Add(FormatArrayToIntIncludeOr(tableName, "CorSId", corSIds)).Add(FormatArrayToIntIncludeOr(tableName, "UserSId", userSIds)));
        }
        private static ObservableCollection<PosOrderS> GetList(SqlWhere where)
        {
            var coll = new ObservableCollection<PosOrderS>();
            // where.Text and where.Values are passed together so the parameter names and values
            // line up. Rows come back in ascending Id order and are mapped with offLine false.
            foreach (DataRow row in SQLdata.GetDataRows(tableName, select, where.Text + " order by PosOrderS.Id", where.Values))
                coll.Add(RowToClass(row, false));
            return coll;
        }
        /// <summary>
        /// offLine 为 true 时行来自离线数据库：不取其 Id，也没有关联名称列。
        /// </summary>
        public static PosOrderS RowToClass(DataRow row, bool offLine)
        {
            if (row == null) return null;
            // Unboxing with (long) and (double) needs the stored values to be exactly those types;
            // any other type throws InvalidCastException.
            var p = new PosOrderS((EnumFlag)(long)row["Flag"])
            {
                orderNO = row["OrderNO"] as string,
                corSId = (long)row["CorSId"],
                storeSId = (long)row["StoreSId"],
                posNO = row["PosNO"] as string,
                money = (double)row["Money"],
                orderDateTime = SqlParts.ToDate(row["OrderDateTime"]) ?? DateTime.MinValue,
                UserSId = (long)row["UserSId"],
                zengSongUserSId = (long)row["ZengSongUserSId"],
                isPay = SqlParts.ToBool(row["IsPay"]),
                Note = row["Note"] as string,
                guidString = row["GuidString"] as string,
            };
            // Offline rows leave Id at its base default, so InsertOffLine takes the new key from
            // the main database.
            if (!offLine)
            {
                p.Id = (long)row["Id"];
                p.storeSName = row["StoreSName"] as string;
                p.corSName = row["CorSName"] as string;
                p._UserSName = row["UserSName"] as string;
            }
            return p;
        }

        private EnumFlag flag = EnumFlag.POS销售单;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        /// <summary>
        /// Readonly and never replaced. Money and InsertOffLine both read this one list.
        /// </summary>
        private readonly ObservableCollection<ProductS> productSList = new ObservableCollection<ProductS>();
        public ObservableCollection<ProductS> ProductSList { get { return productSList; } }
        private readonly ObservableCollection<ProductSInZengSongS> zengSongList = new ObservableCollection<ProductSInZengSongS>();
        public ObservableCollection<ProductSInZengSongS> ZengSongList { get { return zengSongList; } }
        private long zengSongUserSId = -1;
        /// <summary>批准赠送的人，-1 为无赠送。</summary>
        public long ZengSongUserSId { get { return zengSongUserSId; } set { zengSongUserSId = value; } }
        /// <summary>
        /// The field keeps -1; the getter substitutes the retail customer, so callers never see -1.
        /// </summary>
        private long corSId = -1;
        /// <summary>未指定会员时为零售客户（DbDefine.posUserId）。</summary>
        public long CorSId { get { return corSId == -1 ? DbDefine.posUserId : corSId; } set { corSId = value; } }
        private long storeSId = -1;
        public long StoreSId { get { return storeSId; } set { storeSId = value; } }
        private string posNO = string.Empty;
        public string PosNO { get { return posNO; } set { posNO = value; } }
        private double money = 0;
        /// <summary>有商品行时为各行金额之和，否则为存储的金额。</summary>
        public double Money
        {
            get { return productSList.Count == 0 ? money : Math.Round(productSList.Sum(p => p._TempSum), SysConfig.SysConfigParams.DecimalPlaces); }
        }
        /// <summary>计入销售额的金额：退货单为负。</summary>
        public double _SalesMoney { get { return flag == EnumFlag.POS退货单 ? -Money : Money; } }
        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } }
        private DateTime orderDateTime = DateTime.Now;
        public DateTime OrderDateTime { get { return orderDateTime; } }
        /// <summary>
        /// Defaults to true, so a new receipt is paid unless the till sets it to false.
        /// </summary>
        private bool isPay = true;
        /// <summary>false 为记账（未付款）单。</summary>
        public bool IsPay { get { return isPay; } set { isPay = value; } }
        private string storeSName;
        public string _StoreSName { get { return storeSName; } }
        private string corSName;
        public string _CorSName { get { return corSName; } }
    }
}
