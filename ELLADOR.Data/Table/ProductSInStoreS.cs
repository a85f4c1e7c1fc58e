/*
 * Keeps one stock row per product and store in ProductSInStoreS, holding quantity, average cost
 * and the lower and upper limits. Insert and Update are called from inside the assembly: Update
 * finds the row by the product and store pair and rewrites only quantity and cost, while
 * UpdateQuantityLimit rewrites only the limits. List reads go through Rows, which adds the product
 * name and a computed score. Single-row reads go through GetObject and RowToClass and leave those
 * two values empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 商品在各仓库的库存：每个 (ProductSId, StoreSId) 一行，数量与移动平均成本由 CPU 计算。
    /// </summary>
    public sealed class ProductSInStoreS : DataTableS
    {
        private const string tableName = "ProductSInStoreS";
        internal EnumDatabaseStatus Insert()
        {
            this.Id = OrderStockSql.Insert(tableName, "ProductSId,StoreSId,Quantity,AveragePrice,QuantityMax,QuantityMin",
                new object[] { productSId, storeSId, quantity, averagePrice, quantityMax, quantityMin });
            return EnumDatabaseStatus.操作成功;
        }
        internal EnumDatabaseStatus Update()
        {
            // The row is matched by product and store rather than by Id, and the limits are not
            // touched. If the pair has no row, nothing is updated and success is still returned.
            SQLdata.ExecuteNonQuery("update ProductSInStoreS set Quantity=@p0,AveragePrice=@p1 where ProductSId=@p2 and StoreSId=@p3",
                new object[] { quantity, averagePrice, productSId, storeSId });
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>保存商品在仓库的库存下限与上限；没有库存行时新建（数量为 0）。</summary>
        public static EnumDatabaseStatus UpdateQuantityLimit(long productSId, long storeSId, double quantityMin, double quantityMax)
        {
            var p = GetObject(productSId, storeSId);
            // A new row gets quantity and average cost 0 from the field defaults, along with the
            // given limits.
            if (p == null) return new ProductSInStoreS { productSId = productSId, storeSId = storeSId, quantityMin = quantityMin, quantityMax = quantityMax }.Insert();
            SQLdata.ExecuteNonQuery("update ProductSInStoreS set QuantityMin=@p0,QuantityMax=@p1 where Id=@p2", new object[] { quantityMin, quantityMax, p.Id });
            return EnumDatabaseStatus.操作成功;
        }
        internal static ProductSInStoreS GetObject(long productSId, long storeSId)
        {
            // RowToClass returns null when no row exists for the pair.
            return RowToClass(SQLdata.GetDataRow("select * from ProductSInStoreS where ProductSId=@p0 and StoreSId=@p1", new object[] { productSId, storeSId }));
        }
        /// <summary>没有库存行时为 0。</summary>
        internal static double GetAveragePrice(long productSId, long storeSId)
        {
            var p = GetObject(productSId, storeSId);
            return p == null ? 0 : p.averagePrice;
        }
        /// <summary>各仓库数量之和。</summary>
        public static double GetQuantity(long productSId, long[] storeSIds)
        {
            var sum = 0.0;
            // Adds up the rows for this product across the given stores; for example, 5 in one
            // store and 3 in another give 8. With no rows the total is 0.
            foreach (var p in GetList(storeSIds, new long[] { productSId })) sum += p.quantity;
            return sum;
        }
        /// <summary>设了库存上限的行。</summary>
        public static IEnumerable<ProductSInStoreS> GetListWhereSetQuantityMax(long[] storeSIds)
        {
            // The store filter is built with an empty table prefix, and Rows drops it when it is
            // empty, leaving only QuantityMax>0.
            return Rows("QuantityMax>0", FormatArrayToIntIncludeOr("", "StoreSId", storeSIds));
        }
        /// <summary>库存足够商品行数量的商品 Id。</summary>
        public static List<long> CheckQuantity(long storeSId, ProductS[] lines)
        {
            var ids = new List<long>();
            foreach (var p in lines)
            {
                var stock = GetObject(p.Id, storeSId);
                // Equal stock counts as enough; with stock 4, a line for 4 is included and a line
                // for 5 is not. A product with no stock row in the store is never included.
                if (stock != null && stock.quantity >= p._TempQuantity) ids.Add(p.Id);
            }
            return ids;
        }
        /// <param name="productSIds">null 不限商品</param>
        public static IEnumerable<ProductSInStoreS> GetList(long[] storeSIds, long[] productSIds)
        {
            // An empty filter string is dropped in Rows, so an empty or null array puts no limit
            // on that column.
            return Rows(FormatArrayToIntIncludeOr("", "StoreSId", storeSIds), FormatArrayToIntIncludeOr("", "ProductSId", productSIds));
        }
        private static ObservableCollection<ProductSInStoreS> Rows(params string[] conditions)
        {
            var where = new List<string>();
            // Null or empty conditions are skipped; if none remain, no where clause is added and
            // all stock rows are returned.
            foreach (var c in conditions) if (!string.IsNullOrEmpty(c)) where.Add(c);
            var coll = new ObservableCollection<ProductSInStoreS>();
            foreach (DataRow row in SQLdata.GetDataRows("select ProductSInStoreS.*, ProductS.Name as ProductSName, ProductS.IsScore, ProductS.SalesPrice from ProductSInStoreS"
                + " left join ProductS on ProductS.Id=ProductSInStoreS.ProductSId" + (where.Count == 0 ? "" : " where " + string.Join(" and ", where)), new object[0]))
            {
                var p = RowToClass(row);
                p._ProductSName = row["ProductSName"] as string;
                // 同 CPU 计算会员积分：计积分的商品按销售价除以积分比例
                p.Score = RowValue.Bool(row, "IsScore") ? RowValue.Double(row, "SalesPrice") / SysConfig.SysConfigParams.ScoreValue : 0;
                coll.Add(p);
            }
            return coll;
        }
        private static ProductSInStoreS RowToClass(DataRow row)
        {
            if (row == null) return null;
            // Quantity, AveragePrice, QuantityMax and QuantityMin are unboxed straight to double,
            // so these columns must be non-null floating values.
            return new ProductSInStoreS()
            {
                Id = (long)row["Id"],
                productSId = (long)row["ProductSId"],
                storeSId = (long)row["StoreSId"],
                quantity = (double)row["Quantity"],
                averagePrice = (double)row["AveragePrice"],
                quantityMax = (double)row["QuantityMax"],
                quantityMin = (double)row["QuantityMin"],
            };
        }
        private long productSId = -1;
        public long ProductSId { get { return productSId; } set { productSId = value; } }
        private long storeSId = -1;
        public long StoreSId { get { return storeSId; } set { storeSId = value; } }
        private double quantity = 0;
        public double Quantity { get { return quantity; } set { quantity = value; } }
        private double averagePrice = 0;
        public double AveragePrice { get { return averagePrice; } set { averagePrice = value; } }
        private double quantityMax = 0;
        /// <summary>
        /// There is no setter; the limits are set only from a loaded row or when
        /// UpdateQuantityLimit creates a new row.
        /// </summary>
        public double QuantityMax { get { return quantityMax; } }
        private double quantityMin = 0;
        public double QuantityMin { get { return quantityMin; } }
        /// <summary>
        /// Filled only by Rows, so an object from GetObject has a null name and a score of 0.
        /// </summary>
        public string _ProductSName { get; private set; }
        /// <summary>按销售价售出一件所得的会员积分，不计积分的商品为 0。</summary>
        public double Score { get; private set; }
    }
}
