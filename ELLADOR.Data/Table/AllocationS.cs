/*
 * Stores warehouse transfer orders and moves them from 普通 to 审核. Insert and Update write the
 * header row through OrderStockSql. ShenHe first checks that neither store is locked for stock
 * counting and then writes only Enable. ZuoFei deletes an unapproved order together with its stock
 * movement records. loadedEnable records the state last read or written and is passed to every
 * check, and CPU is notified after each successful write.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 仓库调拨单：单号 CK + yyMMdd + DB + 4 位流水。每个商品在 ProductSIO 记两行：调入仓库的入库与调出仓库的出库。
    /// </summary>
    public sealed class AllocationS : DataTableS, IDataTable, IOrder
    {
        /// <summary>审核及以后的状态禁止修改与再次审核。</summary>
        public enum EnumEnable
        {
            普通 = 0,
            审核 = 1,
        }
        private const string tableName = "AllocationS";
        /// <summary>
        /// Values returns its items in this order, and Update writes all seven columns, Enable
        /// included.
        /// </summary>
        private const string columns = "OrderNO,Enable,StoreSInId,StoreSOutId,OrderDateTime,Note,UserSId";
        public string TableName { get { return tableName; } }

        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            orderNO = GetNextOrderNO(tableName, "CK" + DateTime.Now.ToString("yyMMdd") + "DB");
            if (UserSId == -1 && UserS.LoginUser != null) UserSId = UserS.LoginUser.Id;
            this.Id = OrderStockSql.Insert(tableName, columns, Values());
            // The saved state becomes the baseline for later validation.
            loadedEnable = enable;
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            OrderStockSql.Update(tableName, Id, columns, Values());
            CPU.Update(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>置审核，CPU 把库存由调出仓库移到调入仓库。</summary>
        public EnumDatabaseStatus ShenHe()
        {
            var status = Validate.VerificationRequiredFields(this, (long)loadedEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // A lock on either store blocks approval. The check runs before Enable changes, so a
            // blocked order stays 普通 both in memory and in the row.
            if (CheckStoreS.QuantityLocked(storeSOutId) || CheckStoreS.QuantityLocked(storeSInId)) return EnumDatabaseStatus.盘点状态禁止出入库;
            enable = EnumEnable.审核;
            // Only Enable is written; any other edits made to the object since the last save are
            // not stored by this call.
            OrderStockSql.Update(tableName, Id, "Enable", new object[] { (long)enable });
            loadedEnable = enable;
            CPU.ShenHe(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>未审核的调拨单连同其出入库记录删除；已审核的库存已移动，不能作废。</summary>
        public EnumDatabaseStatus ZuoFei()
        {
            // The stored-state check runs first, so an order changed elsewhere is rejected before
            // its own state is examined.
            if (Validate.EnableIsChanged(tableName, Id, (long)loadedEnable)) return EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            if (enable != EnumEnable.普通) return EnumDatabaseStatus.数据已入账_禁止操作;
            // Movement records are removed by order number before the header row is deleted.
            ProductSIO.Remove(orderNO);
            Delete(tableName);
            CPU.ZuoFeiEvent(this);
            return EnumDatabaseStatus.操作成功;
        }
        private object[] Values()
        {
            return new object[] { orderNO, (long)enable, storeSInId, storeSOutId, SqlParts.Date(orderDateTime), Note, UserSId };
        }
        public static ObservableCollection<AllocationS> GetList(DateTime? start, DateTime? end, params EnumEnable[] enables)
        {
            var coll = new ObservableCollection<AllocationS>();
            // Because of params, callers may pass no states; the filter text is whatever
            // FormatArrayToIntIncludeOr returns for that array.
            foreach (DataRow row in OrderStockSql.Rows(tableName, "AllocationS.* from AllocationS", start, end, FormatArrayToIntIncludeOr(tableName, "Enable", enables)))
            {
                var o = new AllocationS()
                {
                    Id = (long)row["Id"],
                    UserSId = (long)row["UserSId"],
                    orderNO = row["OrderNO"] as string,
                    enable = (EnumEnable)(long)row["Enable"],
                    storeSInId = (long)row["StoreSInId"],
                    storeSOutId = (long)row["StoreSOutId"],
                    orderDateTime = RowValue.Date(row, "OrderDateTime"),
                    Note = row["Note"] as string,
                };
                // Each loaded order starts with its stored state as the baseline.
                o.loadedEnable = o.enable;
                coll.Add(o);
            }
            return coll;
        }

        /// <summary>
        /// New orders default to 普通; only Insert, ShenHe and GetList change this field.
        /// </summary>
        private EnumEnable loadedEnable = EnumEnable.普通;
        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } }
        private EnumEnable enable = EnumEnable.普通;
        public EnumEnable Enable { get { return enable; } }
        private long storeSInId = -1;
        public long StoreSInId { get { return storeSInId; } set { storeSInId = value; } }
        private long storeSOutId = -1;
        public long StoreSOutId { get { return storeSOutId; } set { storeSOutId = value; } }
        private DateTime orderDateTime = DateTime.Now;
        public DateTime OrderDateTime { get { return orderDateTime; } set { orderDateTime = value; } }
        private ObservableCollection<ProductS> productSList;
        /// <summary>已保存的单据在首次读取时由调入仓库的入库记录载入商品行（成本取调出仓库）。</summary>
        public ObservableCollection<ProductS> ProductSList
        {
            get { return productSList ?? (productSList = Id == -1 ? new ObservableCollection<ProductS>() : OrderStockSql.LinesFromIO(orderNO, storeSOutId, storeSInId)); }
            // Assigning replaces the cached lines, and the getter then returns them without
            // reloading.
            set { productSList = value; }
        }
    }
}
