/*
 * Saves stock unit-price adjustment orders and reads them back. Insert validates the order,
 * numbers it from the current date, fills in the logged-in user when UserSId is still unset,
 * writes the header row through OrderStockSql and then notifies CPU. There is no update path, and
 * ZuoFei always reports the action as unsupported. GetList rebuilds order headers from rows, and
 * ProductSList loads the product lines lazily on first read.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 库存单价调整表：单号 CK + yyMMdd + TJ + 4 位流水；商品行存于 ProductSInOrderS（Flag=库存单价调整表），
    /// 保存即把该仓库商品的平均成本改为行单价，保存后不再修改。
    /// </summary>
    public sealed class AdjustAveragePriceS : DataTableS, IDataTable, IOrder
    {
        private const string tableName = "AdjustAveragePriceS";
        public string TableName { get { return tableName; } }

        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // The date part of the number comes from DateTime.Now, not from orderDateTime, so an
            // order backdated to an earlier day still carries today's date in its number.
            orderNO = GetNextOrderNO(tableName, "CK" + DateTime.Now.ToString("yyMMdd") + "TJ");
            if (UserSId == -1 && UserS.LoginUser != null) UserSId = UserS.LoginUser.Id;
            this.Id = OrderStockSql.Insert(tableName, "OrderNO,StoreSId,OrderDateTime,Note,UserSId",
                new object[] { orderNO, storeSId, SqlParts.Date(orderDateTime), Note, UserSId });
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            return EnumDatabaseStatus.当前项目不支持此功能;
        }
        /// <param name="storeSId">null 不限仓库</param>
        public static ObservableCollection<AdjustAveragePriceS> GetList(DateTime? start, DateTime? end, long? storeSId)
        {
            var coll = new ObservableCollection<AdjustAveragePriceS>();
            // The store filter is built only when storeSId has a value; passing null limits the
            // query by dates alone.
            foreach (DataRow row in OrderStockSql.Rows(tableName, "AdjustAveragePriceS.* from AdjustAveragePriceS", start, end, storeSId.HasValue ? FormatArrayToIntIncludeOr(tableName, "StoreSId", new long[] { storeSId.Value }) : null))
                coll.Add(new AdjustAveragePriceS()
                {
                    Id = (long)row["Id"],
                    UserSId = (long)row["UserSId"],
                    orderNO = row["OrderNO"] as string,
                    storeSId = (long)row["StoreSId"],
                    orderDateTime = RowValue.Date(row, "OrderDateTime"),
                    Note = row["Note"] as string,
                });
            return coll;
        }
        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } }
        private long storeSId = -1;
        public long StoreSId { get { return storeSId; } set { storeSId = value; } }
        private DateTime orderDateTime = DateTime.Now;
        public DateTime OrderDateTime { get { return orderDateTime; } set { orderDateTime = value; } }
        private ObservableCollection<ProductS> productSList;
        public ObservableCollection<ProductS> ProductSList
        {
            // The lines are loaded once and cached. Id == -1 marks an unsaved order, which gets an
            // empty list; otherwise the lines are fetched by order number and store. Later reads
            // return the same collection even if the database changes.
            get { return productSList ?? (productSList = Id == -1 ? new ObservableCollection<ProductS>() : ProductSInOrderS.GetProductS(orderNO, storeSId)); }
        }
    }
}
