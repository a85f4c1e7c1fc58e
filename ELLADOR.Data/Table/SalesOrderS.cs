/*
 * Persists wholesale documents and moves them through their statuses. Insert numbers the order by
 * kind, fills in the creator from the login user when unset, writes every column through
 * OrderStockSql and hands the object to CPU; Update rewrites all columns. Status changes run
 * through UpdateTo: asking for 审核 validates, chooses between 预付款 and 审核, records the auditor and
 * calls CPU, while any other status is written straight by UpdateEnable. loadedEnable tracks the
 * stored status for validation and for the concurrency check in ZuoFei.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 批发（销售）单据。单号 PF + yyMMdd + DD/TH/ZP/XJ + 4 位流水；商品行存于 ProductSInOrderS（Flag=批发单）。
    /// 审核后生成出入库单，出入库单审核时本单入账。
    /// </summary>
    public sealed class SalesOrderS : DataTableS, IDataTable, IOrder, ISearch
    {
        /// <summary>单据种类，名称与菜单的 DataTableText 名称相同。</summary>
        public enum EnumFlag
        {
            销售订单 = 0,
            销售退货单 = 1,
            赠品出库单 = 2,
            销售询价单 = 3,
            禁用 = 4,
        }
        /// <summary>0 草稿；1 审核（预付款收妥后 PayS 写 1）；3 作废（出入库单作废且有预付款时写 3）。</summary>
        public enum EnumEnable
        {
            未审核 = 0,
            审核 = 1,
            预付款 = 2,
            作废 = 3,
            入账 = 4,
        }
        private const string tableName = "SalesOrderS";
        /// <summary>
        /// Also joins the partner's phone, exposed as _CorSTel; left joins keep orders without a
        /// matching partner or user.
        /// </summary>
        private const string header = "SalesOrderS.*,c.Name as CorSName,c.Tel as CorSTel,o.Name as OperatorerSName,u.Name as UserSName from SalesOrderS" +
            " left join CorS c on c.Id=SalesOrderS.CorSId left join UserS o on o.Id=SalesOrderS.OperatorerSId left join UserS u on u.Id=SalesOrderS.UserSId";
        /// <summary>
        /// Same order as the array from Values; VipId and BaoXiu are stored, and there is no
        /// StoreSId column on this table.
        /// </summary>
        private const string columns = "OrderNO,Flag,Enable,Advance,Money,CorSId,OrderDateTime,ArrivalDateTime,AuditorUserSId,OperatorerSId,Address,InvoiceType,VipId,BaoXiu,Note,UserSId";
        public string TableName { get { return tableName; } }

        public SalesOrderS() { }
        /// <summary>
        /// The kind is fixed at construction; the parameterless constructor gives 销售订单 (0).
        /// </summary>
        public SalesOrderS(EnumFlag flag) { this.flag = flag; }

        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Example: 销售退货单 gives TH, while 销售订单 and 禁用 both fall through to DD.
            string type = flag == EnumFlag.销售退货单 ? "TH" : flag == EnumFlag.赠品出库单 ? "ZP" : flag == EnumFlag.销售询价单 ? "XJ" : "DD";
            orderNO = GetNextOrderNO(tableName, "PF" + DateTime.Now.ToString("yyMMdd") + type);
            // An unset creator becomes the logged-in user; with nobody logged in, it stays -1.
            if (UserSId == -1 && UserS.LoginUser != null) UserSId = UserS.LoginUser.Id;
            this.Id = OrderStockSql.Insert(tableName, columns, Values());
            // loadedEnable catches up only once the row is written.
            loadedEnable = enable;
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Writes Enable from memory along with everything else; loadedEnable is left
            // unchanged.
            OrderStockSql.Update(tableName, Id, columns, Values());
            CPU.Update(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// Asks UpdateTo for 审核, which may end in 预付款 instead.
        /// </summary>
        public EnumDatabaseStatus ShenHe() { return UpdateTo(EnumEnable.审核); }
        /// <summary>
        /// 审核：有预付款的销售订单进入预付款状态，其它进入审核状态，再由 CPU 生成出入库单（询价单不生成）。
        /// 其它状态只写状态。
        /// </summary>
        public EnumDatabaseStatus UpdateTo(EnumEnable enable)
        {
            // Any other target skips validation and CPU; 入账, for example, is simply stored.
            if (enable != EnumEnable.审核) return UpdateEnable(enable);
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Example: a 销售订单 with advance 300 becomes 预付款; with advance 0, or any other kind, it
            // becomes 审核.
            this.enable = flag == EnumFlag.销售订单 && advance != 0 ? EnumEnable.预付款 : EnumEnable.审核;
            // Only status and auditor are saved; other unsaved edits on the object stay unsaved.
            OrderStockSql.Update(tableName, Id, "Enable,AuditorUserSId", new object[] { (long)this.enable, auditorUserSId });
            loadedEnable = this.enable;
            CPU.ShenHe(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            // Stops if the stored status no longer equals loadedEnable, meaning the row changed
            // elsewhere.
            if (Validate.EnableIsChanged(tableName, Id, (long)loadedEnable)) return EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            // Checked on the in-memory status; 未审核, 预付款 and 作废 may go on.
            if (enable == EnumEnable.审核 || enable == EnumEnable.入账) return EnumDatabaseStatus.数据已入账_禁止操作;
            // CPU acts while the object still shows its old status, and the status is written
            // afterwards.
            CPU.ZuoFei(this);
            UpdateEnable(EnumEnable.作废);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>只写状态，不验证也不经 CPU。</summary>
        public EnumDatabaseStatus UpdateEnable(EnumEnable enable)
        {
            // The parameter hides the field, hence this.enable; both fields move so later checks
            // accept the new state.
            this.enable = loadedEnable = enable;
            OrderStockSql.Update(tableName, Id, "Enable", new object[] { (long)enable });
            return EnumDatabaseStatus.操作成功;
        }
        private object[] Values()
        {
            money = 0;
            foreach (ProductS p in ProductSList) if (p.Id != -1) money += p._TempQuantity * p._TempPrice;
            return new object[] { orderNO, (long)flag, (long)enable, advance, money, corSId, SqlParts.Date(orderDateTime), SqlParts.Date(arrivalDateTime),
                auditorUserSId, operatorerSId, address, invoiceType, vipId, baoXiu, Note, UserSId };
        }

        public static SalesOrderS GetObject(string orderNO)
        {
            // null when no row comes back.
            return RowToClass(SQLdata.GetDataRow("select " + header + " where SalesOrderS.OrderNO=@p0", new object[] { orderNO }));
        }
        /// <param name="enables">null 不限状态</param>
        public static ObservableCollection<SalesOrderS> GetList(DateTime? start, DateTime? end, EnumFlag[] flags, EnumEnable[] enables)
        {
            // Each filter array becomes condition text on its own column, and OrderStockSql
            // applies the date range.
            return ToList(OrderStockSql.Rows(tableName, header, start, end, FormatArrayToIntIncludeOr(tableName, "Flag", flags), FormatArrayToIntIncludeOr(tableName, "Enable", enables)));
        }
        /// <summary>仓库按其出入库单（RelatedOrderNO 为本单号）的仓库过滤。</summary>
        public static ObservableCollection<SalesOrderS> GetList(DateTime start, DateTime end, int[] flags, int[] enables, int[] storeSIds, int[] corSIds)
        {
            // No table prefix: the column belongs to StoreOrderS inside the subquery below.
            string stores = FormatArrayToIntIncludeOr("", "StoreSId", storeSIds);
            // Keeps orders whose number appears as RelatedOrderNO on a stock document in the
            // listed stores; with no stores, null is passed in place of that condition.
            return ToList(OrderStockSql.Rows(tableName, header, start, end, FormatArrayToIntIncludeOr(tableName, "Flag", flags), FormatArrayToIntIncludeOr(tableName, "Enable", enables),
                stores == string.Empty ? null : "SalesOrderS.OrderNO in (select RelatedOrderNO from StoreOrderS where " + stores + ")", FormatArrayToIntIncludeOr(tableName, "CorSId", corSIds)));
        }
        public IList GetListByWhere(string where)
        {
            // The where text follows the shared header, so it may use SalesOrderS and the c, o and
            // u aliases.
            return ToList(SQLdata.GetDataRows(FormatSelectSqlString(header, where)));
        }
        private static ObservableCollection<SalesOrderS> ToList(DataRowCollection rows)
        {
            var coll = new ObservableCollection<SalesOrderS>();
            foreach (DataRow row in rows) coll.Add(RowToClass(row));
            return coll;
        }
        private static SalesOrderS RowToClass(DataRow row)
        {
            if (row == null) return null;
            // The flag is passed to the constructor because the readonly field cannot be set in
            // the initializer.
            var o = new SalesOrderS((EnumFlag)(long)row["Flag"])
            {
                Id = (long)row["Id"],
                UserSId = (long)row["UserSId"],
                orderNO = row["OrderNO"] as string,
                enable = (EnumEnable)(long)row["Enable"],
                advance = (double)row["Advance"],
                money = (double)row["Money"],
                corSId = (long)row["CorSId"],
                orderDateTime = RowValue.Date(row, "OrderDateTime"),
                arrivalDateTime = RowValue.Date(row, "ArrivalDateTime"),
                auditorUserSId = (long)row["AuditorUserSId"],
                operatorerSId = (long)row["OperatorerSId"],
                address = row["Address"] as string,
                invoiceType = (long)row["InvoiceType"],
                vipId = (long)row["VipId"],
                baoXiu = (double)row["BaoXiu"],
                Note = row["Note"] as string,
                _UserSName = row["UserSName"] as string,
                corSName = row["CorSName"] as string,
                corSTel = row["CorSTel"] as string,
                operatorerSName = row["OperatorerSName"] as string,
            };
            // The loaded status counts as the stored one.
            o.loadedEnable = o.enable;
            return o;
        }

        private EnumEnable loadedEnable = EnumEnable.未审核;
        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } }
        private readonly EnumFlag flag;
        public EnumFlag Flag { get { return flag; } }
        public string _FlagText { get { return flag.ToString(); } }
        private EnumEnable enable = EnumEnable.未审核;
        public EnumEnable Enable { get { return enable; } set { enable = value; } }
        private ObservableCollection<ProductS> productSList;
        /// <summary>已保存的单据在首次读取时载入商品行。</summary>
        public ObservableCollection<ProductS> ProductSList
        {
            // Lines are loaded with no store argument; an unsaved order gets an empty list.
            get { return productSList ?? (productSList = Id == -1 ? new ObservableCollection<ProductS>() : ProductSInOrderS.GetProductS(orderNO, null)); }
            set { productSList = value; }
        }
        private double advance = 0;
        public double Advance { get { return advance; } set { advance = value; } }
        private double money = 0;
        /// <summary>保存时按商品行 数量×单价 合计。</summary>
        public double Money { get { return money; } }
        private long corSId = -1;
        public long CorSId { get { return corSId; } set { corSId = value; } }
        private DateTime orderDateTime = DateTime.Now;
        public DateTime OrderDateTime { get { return orderDateTime; } set { orderDateTime = value; } }
        private DateTime arrivalDateTime = DateTime.Now;
        public DateTime ArrivalDateTime { get { return arrivalDateTime; } set { arrivalDateTime = value; } }
        private long auditorUserSId = -1;
        public long AuditorUserSId { get { return auditorUserSId; } set { auditorUserSId = value; } }
        private long operatorerSId = -1;
        public long OperatorerSId { get { return operatorerSId; } set { operatorerSId = value; } }
        private string address = string.Empty;
        public string Address { get { return address; } set { address = value; } }
        private long invoiceType = -1;
        /// <summary>-1 为不开发票。</summary>
        public long InvoiceType { get { return invoiceType; } set { invoiceType = value; } }
        private long vipId = -1;
        public long VipId { get { return vipId; } set { vipId = value; } }
        private double baoXiu = 0;
        /// <summary>保修天数。</summary>
        public double BaoXiu { get { return baoXiu; } set { baoXiu = value; } }
        private string corSName;
        public string _CorSName { get { return corSName; } }
        private string corSTel;
        /// <summary>
        /// Join columns filled only when a row is loaded; they are null on a new object.
        /// </summary>
        public string _CorSTel { get { return corSTel; } }
        private string operatorerSName;
        public string _OperatorerSName { get { return operatorerSName; } }
    }
}
