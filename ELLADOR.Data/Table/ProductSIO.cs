/*
 * Reads and writes stock movement rows in the ProductSIO table, one row per product, store and
 * document line, with the sign of Quantity giving the direction. Insert checks required fields,
 * writes the row with a freshly generated GUID and copies the new Id back onto the object. The two
 * public GetList overloads and GetListOfSales build SQL conditions from their arguments and share
 * the header join and ToList, which turns rows into objects carrying product and store names.
 * GetQuantityIn and GetProductS query the table directly, for one store-product total and for one
 * document's lines.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 商品出入库明细：Quantity 为正是入库，为负是出库。RelatedOrderNO 为所属单据。
    /// 新写入的为 0（在途，未过账）；库存过账后 CPU 把 Enable 置为 1。GuidString 供 POS 离线数据上传时识别。
    /// </summary>
    public sealed class ProductSIO : DataTableS
    {
        private const string tableName = "ProductSIO";

        public enum EnumEnable { 普通 = 0, 启用 = 1 }

        /// <summary>
        /// Returns the validator's status unchanged when required fields fail, and in that case
        /// nothing is written and Id stays as it was.
        /// </summary>
        public EnumDatabaseStatus Insert()
        {
            var s = Validate.VerificationRequiredFields(this);
            if (s != EnumDatabaseStatus.操作成功) return s;
            // GuidString is generated here on every call and is not kept on the object, so
            // inserting the same instance twice gives two rows with different GUIDs. Enable is
            // written as its numeric value and OrderDateTime goes through SqlParts.Date.
            SQLdata.ExecuteNonQuery("insert into ProductSIO(ProductSId,StoreSId,CorSId,Quantity,Price,AveragePrice,Enable,RelatedOrderNO,OrderDateTime,SerialNumber,GuidString)" +
                " values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10)",
                new object[] { ProductSId, StoreSId, CorSId, Quantity, Price, AveragePrice, (long)Enable, RelatedOrderNO, SqlParts.Date(OrderDateTime), SerialNumber, Guid.NewGuid().ToString() });
            // The Id must be read right after the insert so that it belongs to this row.
            this.Id = SQLdata.GetLastInsertId(tableName);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 删除单据的全部出入库明细。
        /// </summary>
        public static void Remove(string orderNO)
        {
            SQLdata.ExecuteNonQuery("delete from ProductSIO where RelatedOrderNO=@p0", new object[] { orderNO });
        }
        /// <summary>
        /// 出库（isOut 为 true）或入库（false）的明细（主界面列表，分页读取）。
        /// </summary>
        public static ObservableCollection<ProductSIO> GetList(bool isOut, params EnumEnable[] enable)
        {
            // Rows with Quantity exactly 0 match neither branch, so they never appear in either
            // the outbound or the inbound list.
            var where = "where ProductSIO.Quantity" + (isOut ? "<0" : ">0");
            var e = FormatArrayToIntIncludeOr(tableName, "Enable", enable);
            // An empty filter string means no Enable restriction, so only the direction condition
            // applies.
            if (e.Length > 0) where += " and " + e;
            return ToList(SQLdata.GetDataRows(tableName, header, where + " order by ProductSIO.Id"));
        }
        /// <summary>
        /// 一段时间内的明细；isOut 为 null 时出入库都取，storeSIds、productSIds 为 null 或空时不限。
        /// </summary>
        public static ObservableCollection<ProductSIO> GetList(DateTime? start, DateTime? end, bool? isOut, long[] storeSIds, long[] productSIds, params EnumEnable[] enable)
        {
            // When isOut is null, no sign condition is passed, so rows of both directions come
            // back, including rows with zero quantity.
            return GetList(start, end, isOut == null ? null : "ProductSIO.Quantity" + (isOut.Value ? "<0" : ">0"), storeSIds, productSIds, enable);
        }
        /// <summary>
        /// 已过账的销售及其退货的明细：POS 零售单与销售订单、销售退货单的出入库（销售数量为负，退货为正）。
        /// </summary>
        public static ObservableCollection<ProductSIO> GetListOfSales(DateTime? start, DateTime? end, long[] storeSIds, long[] productSIds)
        {
            // Selects rows whose RelatedOrderNO is a POS order, or a store order linked to a sales
            // order whose Flag is sales order or sales return. No sign filter is passed, so sales
            // (negative) and returns (positive) arrive together, and only posted rows (Enable =
            // 启用) are included.
            return GetList(start, end, "(ProductSIO.RelatedOrderNO in (select OrderNO from PosOrderS) or ProductSIO.RelatedOrderNO in (select StoreOrderS.OrderNO from StoreOrderS"
                + " join SalesOrderS on SalesOrderS.OrderNO=StoreOrderS.RelatedOrderNO where " + FormatArrayToIntIncludeOr("SalesOrderS", "Flag",
                new[] { SalesOrderS.EnumFlag.销售订单, SalesOrderS.EnumFlag.销售退货单 }) + "))", storeSIds, productSIds, new[] { EnumEnable.启用 });
        }
        private static ObservableCollection<ProductSIO> GetList(DateTime? start, DateTime? end, string condition, long[] storeSIds, long[] productSIds, EnumEnable[] enable)
        {
            // "1=1" gives the join a first term, so the SQL stays valid whichever filters are
            // added; with none, the query is simply "where 1=1".
            var where = new List<string> { "1=1" };
            if (start != null) where.Add("ProductSIO.OrderDateTime>=@p0");
            if (end != null) where.Add("ProductSIO.OrderDateTime<=@p1");
            if (condition != null) where.Add(condition);
            foreach (var f in new[] { FormatArrayToIntIncludeOr(tableName, "StoreSId", storeSIds), FormatArrayToIntIncludeOr(tableName, "ProductSId", productSIds),
                FormatArrayToIntIncludeOr(tableName, "Enable", enable) })
                if (f.Length > 0) where.Add(f);
            // Both parameters are always bound, as null when a bound is missing, but @p0 and @p1
            // appear in the SQL only when that bound was given. Both bounds are inclusive.
            // Example: start set, isOut true, one store gives "1=1 and
            // ProductSIO.OrderDateTime>=@p0 and ProductSIO.Quantity<0 and " followed by the store
            // filter.
            return ToList(SQLdata.GetDataRows("select " + header + "where " + string.Join(" and ", where) + " order by ProductSIO.OrderDateTime",
                new object[] { start == null ? null : SqlParts.Date(start.Value), end == null ? null : SqlParts.Date(end.Value) }));
        }
        /// <summary>
        /// 在途（未过账）的入库数量。
        /// </summary>
        public static double GetQuantityIn(long storeSId, long productSId)
        {
            // Counts only positive quantities that are not yet posted (Enable=0). When no row
            // matches, sum yields NULL, which the next line turns into 0.
            var quantity = SQLdata.ExecuteScalar("select sum(Quantity) from ProductSIO where StoreSId=@p0 and ProductSId=@p1 and Enable=0 and Quantity>0", new object[] { storeSId, productSId });
            return quantity == null || quantity is DBNull ? 0 : Convert.ToDouble(quantity);
        }
        /// <summary>
        /// 单据的商品行：_TempQuantity 为数量的绝对值，_TempPrice 为单价。
        /// </summary>
        public static ObservableCollection<ProductS> GetProductS(string orderNO)
        {
            var coll = new ObservableCollection<ProductS>();
            // Ordering by Id returns the lines in the order they were inserted.
            foreach (DataRow row in SQLdata.GetDataRows("select * from ProductSIO where RelatedOrderNO=@p0 order by Id", new object[] { orderNO }))
            {
                var p = ProductS.GetObject((long)row["StoreSId"], (long)row["ProductSId"]);
                // Lines whose product cannot be loaded for that store are skipped, so the result
                // can be shorter than the document.
                if (p == null) continue;
                // Direction is dropped here, so -5 and 5 both become 5; the caller must know from
                // the document whether the line is outbound or inbound.
                p._TempQuantity = Math.Abs(RowValue.Double(row, "Quantity"));
                p._TempPrice = RowValue.Double(row, "Price");
                p._SerialNumber = row["SerialNumber"] as string;
                coll.Add(p);
            }
            return coll;
        }
        /// <summary>
        /// The trailing space is required because callers append "where ..." directly. The left
        /// joins keep rows whose product or store row is gone, and the name columns are then null.
        /// </summary>
        private const string header = "ProductSIO.*,ProductS.Name as _ProductSName,StoreS.Name as _StoreSName from ProductSIO" +
            " left join ProductS on ProductS.Id=ProductSIO.ProductSId left join StoreS on StoreS.Id=ProductSIO.StoreSId ";
        /// <summary>
        /// Every row passed in must come from a query that selects header, because _ProductSName
        /// and _StoreSName are read by column name.
        /// </summary>
        private static ObservableCollection<ProductSIO> ToList(DataRowCollection rows)
        {
            var coll = new ObservableCollection<ProductSIO>();
            foreach (DataRow row in rows)
                coll.Add(new ProductSIO()
                {
                    Id = (long)row["Id"],
                    ProductSId = (long)row["ProductSId"],
                    StoreSId = (long)row["StoreSId"],
                    CorSId = (long)row["CorSId"],
                    Quantity = RowValue.Double(row, "Quantity"),
                    Price = RowValue.Double(row, "Price"),
                    AveragePrice = RowValue.Double(row, "AveragePrice"),
                    Enable = (EnumEnable)(long)row["Enable"],
                    RelatedOrderNO = row["RelatedOrderNO"] as string,
                    OrderDateTime = RowValue.Date(row, "OrderDateTime"),
                    SerialNumber = row["SerialNumber"] as string,
                    _ProductSName = row["_ProductSName"] as string,
                    _StoreSName = row["_StoreSName"] as string,
                });
            return coll;
        }

        public long ProductSId { get; set; } = -1;
        public long StoreSId { get; set; } = -1;
        public long CorSId { get; set; } = -1;
        public double Quantity { get; set; }
        public double Price { get; set; }
        public double AveragePrice { get; set; }
        public EnumEnable Enable { get; set; }
        public string RelatedOrderNO { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to the time the object was constructed, not the time it is inserted.
        /// </summary>
        public DateTime OrderDateTime { get; set; } = DateTime.Now;
        public string SerialNumber { get; set; } = string.Empty;
        #region 自定义查询字段
        public string _ProductSName { get; private set; }
        public string _StoreSName { get; private set; }
        /// <summary>毛利：(单价 − 成本价) × 出库数量（退货为负）</summary>
        public double _GrossProfit { get { return (Price - AveragePrice) * -Quantity; } }
        #endregion
    }
}
