using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 单据商品明细：采购单、批发单、配送单、库存单价调整表的商品行，以 RelatedOrderNO 关联单据。
    /// 明细不在原处修改，CPU 先删后插。
    /// </summary>
    public sealed class ProductSInOrderS : DataTableS
    {
        public enum EnumFlag
        {
            采购单 = 0,
            批发单 = 1,
            配送单 = 2,
            库存单价调整表 = 3,
        }
        internal EnumDatabaseStatus Insert()
        {
            this.Id = OrderStockSql.Insert("ProductSInOrderS", "Flag,Price,ProductSId,Quantity,RelatedOrderNO",
                new object[] { (long)flag, price, productSId, quantity, relatedOrderNO });
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 单据的商品行还原为 ProductS：_TempPrice、_TempQuantity 取自明细，其余取自商品（storeSId 给出库存与成本）。
        /// </summary>
        internal static ObservableCollection<ProductS> GetProductS(string relatedOrderNO, long? storeSId)
        {
            var coll = new ObservableCollection<ProductS>();
            foreach (DataRow row in SQLdata.GetDataRows("select ProductSId,Price,Quantity from ProductSInOrderS where RelatedOrderNO=@p0 order by Id", new object[] { relatedOrderNO }))
            {
                var p = ProductS.GetObject(storeSId, (long)row["ProductSId"]);
                if (p == null) continue;
                p._TempPrice = (double)row["Price"];
                p._TempQuantity = (double)row["Quantity"];
                coll.Add(p);
            }
            return coll;
        }
        private EnumFlag flag = EnumFlag.采购单;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        private double price = 0;
        public double Price { get { return price; } set { price = value; } }
        private long productSId = -1;
        public long ProductSId { get { return productSId; } set { productSId = value; } }
        private double quantity = 0;
        public double Quantity { get { return quantity; } set { quantity = value; } }
        private string relatedOrderNO = string.Empty;
        public string RelatedOrderNO { get { return relatedOrderNO; } set { relatedOrderNO = value; } }
    }

    /// <summary>
    /// 单据表共用的取数与写数：日期存为 yyyyMMddHHmmss 文本，值一律以 @p0, @p1, ... 参数传入。
    /// </summary>
    internal static class OrderStockSql
    {
        internal const string DateFormat = "yyyyMMddHHmmss";
        internal static string Text(DateTime d) { return d.ToString(DateFormat); }
        internal static DateTime Date(object o)
        {
            DateTime d;
            return DateTime.TryParseExact(o as string, DateFormat, null, System.Globalization.DateTimeStyles.None, out d) ? d : DateTime.MinValue;
        }
        /// <summary>插入一行，返回新 Id。</summary>
        internal static long Insert(string table, string columns, object[] values)
        {
            var names = new string[values.Length];
            for (int i = 0; i < names.Length; i++) names[i] = "@p" + i;
            SQLdata.ExecuteNonQuery("insert into " + table + " (" + columns + ") values (" + string.Join(",", names) + ")", values);
            return SQLdata.GetLastInsertId(table);
        }
        /// <summary>按 Id 改写给出的列。</summary>
        internal static void Update(string table, long id, string columns, object[] values)
        {
            var cols = columns.Split(',');
            var sets = new string[cols.Length];
            var all = new object[cols.Length + 1];
            for (int i = 0; i < cols.Length; i++) { sets[i] = cols[i] + "=@p" + i; all[i] = values[i]; }
            all[cols.Length] = id;
            SQLdata.ExecuteNonQuery("update " + table + " set " + string.Join(",", sets) + " where Id=@p" + cols.Length, all);
        }
        /// <summary>
        /// select + 表头（主表别名 t），按单据日期（null 不限）及其余条件过滤，新的在前。
        /// </summary>
        internal static DataRowCollection Rows(string header, DateTime? start, DateTime? end, params string[] conditions)
        {
            var values = new List<object>();
            var where = new List<string>();
            if (start.HasValue) { where.Add("t.OrderDateTime>=@p" + values.Count); values.Add(Text(start.Value)); }
            if (end.HasValue) { where.Add("t.OrderDateTime<=@p" + values.Count); values.Add(Text(end.Value)); }
            foreach (var c in conditions)
                if (!string.IsNullOrEmpty(c)) where.Add(c);
            return SQLdata.GetDataRows("select " + header + (where.Count == 0 ? "" : " where " + string.Join(" and ", where)) + " order by t.Id desc", values.ToArray());
        }
        /// <summary>与 id 相邻的同类单据（next 为后一条，否则前一条；id 为 -1 时前一条即最新一条）。</summary>
        internal static DataRow Neighbour(string header, string table, long id, long flag, bool next)
        {
            return SQLdata.GetDataRow("select " + header + " where t.Id=(select " + (next ? "min" : "max") + "(Id) from " + table +
                " where Id" + (next ? ">" : "<") + "@p0 and Flag=@p1)", new object[] { (!next && id == -1) ? long.MaxValue : id, flag });
        }
        /// <summary>
        /// 出入库单的商品行取自 ProductSIO（RelatedOrderNO 为单号）；onlyStoreSId 只取该仓库的行，
        /// lookupStoreSId 给出商品的库存与成本。
        /// </summary>
        internal static ObservableCollection<ProductS> LinesFromIO(string orderNO, long? lookupStoreSId, long? onlyStoreSId)
        {
            var coll = new ObservableCollection<ProductS>();
            foreach (DataRow row in SQLdata.GetDataRows("select ProductSId,Price,Quantity from ProductSIO where RelatedOrderNO=@p0" +
                (onlyStoreSId.HasValue ? " and StoreSId=@p1" : "") + " order by Id",
                onlyStoreSId.HasValue ? new object[] { orderNO, onlyStoreSId.Value } : new object[] { orderNO }))
            {
                var p = ProductS.GetObject(lookupStoreSId, (long)row["ProductSId"]);
                if (p == null) continue;
                p._TempPrice = (double)row["Price"];
                p._TempQuantity = Math.Abs((double)row["Quantity"]);
                coll.Add(p);
            }
            return coll;
        }
    }
}
