/*
 * Handles stock-count orders: a header row in CheckStoreS plus product lines in
 * ProductSInCheckStoreS, linked by order number. Insert refuses a store that is already being
 * counted when the lock setting is on, then numbers the order, saves the header and calls
 * CPU.Insert. Update and ShenHe hand the object to CPU after validation, and ShenHe first stores
 * status 1. ZuoFei deletes the lines, then the header. loadedEnable mirrors the status last read
 * from or written to the database, and is what validation and the concurrency check compare
 * against.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 仓库盘点单：单号 CK + yyMMdd + PD + 4 位流水。Enable 0 为盘点中；审核即结束盘点，
    /// 把仓库中各商品数量改为盘点数。
    /// </summary>
    public sealed class CheckStoreS : DataTableS, IDataTable, IOrder
    {
        /// <summary>
        /// Only the approved value is named; 0, the default of both status fields, means counting
        /// is still open.
        /// </summary>
        public enum EnumEnable
        {
            审核 = 1,
        }
        private const string tableName = "CheckStoreS";
        public string TableName { get { return tableName; } }

        /// <summary>开始盘点：保存单据，CPU 写入各商品行。</summary>
        public EnumDatabaseStatus Insert()
        {
            // Validation is given the status last known from the database, not the in-memory one.
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Checked before numbering, so a refused count uses no order number.
            if (QuantityLocked(storeSId)) return EnumDatabaseStatus.当前盘点仓库已开始或盘点日期错误;
            // The prefix carries the current day in yyMMdd form, and GetNextOrderNO appends the
            // serial after it. The resulting number is also the key of the product lines.
            orderNO = GetNextOrderNO(tableName, "CK" + DateTime.Now.ToString("yyMMdd") + "PD");
            // A count with no user yet is assigned to the logged-in user; if nobody is logged in,
            // UserSId stays -1.
            if (UserSId == -1 && UserS.LoginUser != null) UserSId = UserS.LoginUser.Id;
            this.Id = OrderStockSql.Insert(tableName, "OrderNO,Enable,StoreSId,OrderDateTime,Note,UserSId",
                new object[] { orderNO, (long)enable, storeSId, SqlParts.Date(orderDateTime), Note, UserSId });
            // After the save, the database holds the status just written, so loadedEnable follows
            // it.
            loadedEnable = enable;
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>保存盘点数（按商品行 Id）。</summary>
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Nothing is written to the header here; the order is only handed to CPU.Update after
            // validation.
            CPU.Update(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>结束盘点：置审核，CPU 把库存数量改为盘点数。</summary>
        public EnumDatabaseStatus ShenHe()
        {
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // There is no already-approved check. The status is set, saved, mirrored into
            // loadedEnable, and only then handed to CPU.ShenHe.
            enable = EnumEnable.审核;
            OrderStockSql.Update(tableName, Id, "Enable", new object[] { (long)enable });
            loadedEnable = enable;
            CPU.ShenHe(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>盘点中的单据连同商品行删除；已结束的不能作废。</summary>
        public EnumDatabaseStatus ZuoFei()
        {
            // If the stored Enable differs from the value loaded, the order was changed elsewhere,
            // and the call stops before deleting anything.
            if (Validate.EnableIsChanged(tableName, Id, (long)loadedEnable)) return EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            if (enable == EnumEnable.审核) return EnumDatabaseStatus.数据已入账_禁止操作;
            // Product lines go first, matched by order number, then the header row is removed
            // through Delete.
            SQLdata.ExecuteNonQuery("delete from ProductSInCheckStoreS where OrderNO=@p0", new object[] { orderNO });
            Delete(tableName);
            CPU.ZuoFeiEvent(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>系统参数“盘点时锁定库存”开启且该仓库有未结束的盘点时，库存数量不能变动。</summary>
        internal static bool QuantityLocked(long storeSId)
        {
            // && short-circuits: with the setting off, no query runs and nothing is locked. With
            // it on, any open (Enable 0) order for the same store counts.
            return SysConfig.SysConfigParams.LockQuantityWherePanDian &&
                SQLdata.ExecuteScalar("select Id from CheckStoreS where StoreSId=@p0 and Enable=0", new object[] { storeSId }) != null;
        }
        public static ObservableCollection<CheckStoreS> GetList(DateTime? start, DateTime? end, int[] enables)
        {
            var coll = new ObservableCollection<CheckStoreS>();
            // Date range and status filtering are delegated to OrderStockSql.Rows, with the status
            // condition built by FormatArrayToIntIncludeOr.
            foreach (DataRow row in OrderStockSql.Rows(tableName, "CheckStoreS.* from CheckStoreS", start, end, FormatArrayToIntIncludeOr(tableName, "Enable", enables)))
            {
                var o = new CheckStoreS()
                {
                    Id = (long)row["Id"],
                    UserSId = (long)row["UserSId"],
                    orderNO = row["OrderNO"] as string,
                    enable = (EnumEnable)(long)row["Enable"],
                    storeSId = (long)row["StoreSId"],
                    orderDateTime = RowValue.Date(row, "OrderDateTime"),
                    Note = row["Note"] as string,
                };
                // Each loaded order starts with loadedEnable equal to its stored status, which
                // ZuoFei later compares with the database.
                o.loadedEnable = o.enable;
                coll.Add(o);
            }
            return coll;
        }

        /// <summary>
        /// The status as last known in the database, compared by validation and by EnableIsChanged.
        /// </summary>
        private EnumEnable loadedEnable = 0;
        private string orderNO = string.Empty;
        /// <summary>
        /// No setter: the number is assigned only by Insert or when a row is loaded.
        /// </summary>
        public string OrderNO { get { return orderNO; } }
        private EnumEnable enable = 0;
        public EnumEnable Enable { get { return enable; } }
        private long storeSId = -1;
        public long StoreSId { get { return storeSId; } set { storeSId = value; } }
        private DateTime orderDateTime = DateTime.Now;
        public DateTime OrderDateTime { get { return orderDateTime; } set { orderDateTime = value; } }
        private ObservableCollection<ProductSInCheckStoreS> productSList;
        /// <summary>已保存的单据在首次读取时载入商品行（带各行 Id）。</summary>
        public ObservableCollection<ProductSInCheckStoreS> ProductSList
        {
            // A new order (Id -1) gets an empty list to fill. A saved order loads its lines by
            // order number on first read, and later reads return that same collection.
            get { return productSList ?? (productSList = Id == -1 ? new ObservableCollection<ProductSInCheckStoreS>() : ProductSInCheckStoreS.GetList(orderNO)); }
        }
    }

    /// <summary>
    /// 盘点单商品行：账面数量与平均成本取自开始盘点时，QuantityNew 为盘点数。
    /// </summary>
    public sealed class ProductSInCheckStoreS : DataTableS
    {
        internal EnumDatabaseStatus Insert()
        {
            // The counted quantity is written as a long, next to the book quantity and average
            // cost.
            this.Id = OrderStockSql.Insert("ProductSInCheckStoreS", "OrderNO,ProductSId,QuantityOld,QuantityNew,AveragePrice",
                new object[] { orderNO, productSId, quantityOld, (long)quantityNew, averagePrice });
            return EnumDatabaseStatus.操作成功;
        }
        internal static ObservableCollection<ProductSInCheckStoreS> GetList(string orderNO)
        {
            var coll = new ObservableCollection<ProductSInCheckStoreS>();
            foreach (DataRow row in SQLdata.GetDataRows("select * from ProductSInCheckStoreS where OrderNO=@p0 order by Id", new object[] { orderNO }))
                coll.Add(new ProductSInCheckStoreS()
                {
                    Id = (long)row["Id"],
                    orderNO = row["OrderNO"] as string,
                    productSId = (long)row["ProductSId"],
                    quantityOld = (double)row["QuantityOld"],
                    quantityNew = Convert.ToUInt64(row["QuantityNew"]),
                    averagePrice = (double)row["AveragePrice"],
                });
            return coll;
        }
        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } set { orderNO = value; } }
        private long productSId = -1;
        public long ProductSId { get { return productSId; } set { productSId = value; } }
        /// <summary>
        /// The book quantity is a double, unlike the unsigned counted quantity.
        /// </summary>
        private double quantityOld = 0;
        public double QuantityOld { get { return quantityOld; } set { quantityOld = value; } }
        private ulong quantityNew = 0;
        /// <summary>盘点数，无符号。</summary>
        public ulong QuantityNew { get { return quantityNew; } set { quantityNew = value; } }
        private double averagePrice = 0;
        public double AveragePrice { get { return averagePrice; } set { averagePrice = value; } }
    }
}
