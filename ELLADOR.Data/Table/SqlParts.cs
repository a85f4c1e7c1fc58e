/*
 * Builds the parameterised SQL used by the order and stock tables and reads typed values back from
 * data rows. SqlParts turns a comma-separated column list into insert and update text with
 * placeholders @p0, @p1 and so on in column order, and it fixes the 14-digit date text format.
 * SqlWhere collects conditions together with their values so that each placeholder number matches
 * the value's position in Values. OrderStockSql combines these with SQLdata calls to insert,
 * update, list and step between orders and to load their lines, while RowValue supplies defaults
 * for empty columns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 参数化语句的拼装：列名以逗号分隔，值依次绑定到 @p0, @p1, ...；日期存为 yyyyMMddHHmmss 文本。
    /// </summary>
    internal static class SqlParts
    {
        internal const string DateFormat = "yyyyMMddHHmmss";
        internal static string Insert(string table, string columns)
        {
            // Example: table "T" with columns "Name,Flag" gives "insert into T(Name,Flag)
            // values(@p0,@p1)"; the values array must follow the same column order.
            return "insert into " + table + "(" + columns + ") values(" + string.Join(",", columns.Split(',').Select((c, i) => "@p" + i)) + ")";
        }
        /// <summary>Id 绑定在最后一个参数。</summary>
        internal static string Update(string table, string columns)
        {
            var cols = columns.Split(',');
            // Example: "Enable,Note" gives "update T set Enable=@p0,Note=@p1 where Id=@p2"; with n
            // columns the Id binds to @pn, which OrderStockSql.Update supplies by appending it to
            // the values.
            return "update " + table + " set " + string.Join(",", cols.Select((c, i) => c + "=@p" + i)) + " where Id=@p" + cols.Length;
        }
        /// <summary>
        /// A missing date becomes empty text, not null. The format is fixed-width from year down to
        /// second, so comparing these texts as strings orders them the same way as the times.
        /// </summary>
        internal static string Date(DateTime? value) { return value.HasValue ? value.Value.ToString(DateFormat) : string.Empty; }
        internal static DateTime? ToDate(object value)
        {
            DateTime d;
            // Non-text values and text in any other format give null instead of throwing.
            return DateTime.TryParseExact(value as string, DateFormat, null, DateTimeStyles.None, out d) ? d : (DateTime?)null;
        }
        /// <summary>
        /// DBNull counts as false and any non-zero number counts as true, so both 1 and -1 read as
        /// true.
        /// </summary>
        internal static bool ToBool(object value) { return !(value is DBNull) && Convert.ToInt64(value) != 0; }
    }

    /// <summary>
    /// where 子句：条件中的 {0} 换成下一个参数名。空条件忽略。
    /// </summary>
    internal sealed class SqlWhere
    {
        /// <summary>
        /// Conditions and values are kept apart; the number of values already held decides the next
        /// placeholder name.
        /// </summary>
        private readonly List<string> parts = new List<string>();
        private readonly List<object> values = new List<object>();
        internal SqlWhere Add(string condition)
        {
            // This overload takes no value, so any placeholder written into the condition would
            // not line up with Values.
            if (!string.IsNullOrEmpty(condition)) parts.Add(condition);
            return this;
        }
        internal SqlWhere Add(string condition, object value)
        {
            // Example: after two values have been added, Add("Price>{0}", x) stores "Price>@p2"
            // and x becomes the third value.
            parts.Add(string.Format(condition, "@p" + values.Count));
            values.Add(value);
            return this;
        }
        /// <summary>列 like 任一非空文本；都为空时忽略。</summary>
        internal SqlWhere AnyLike(string column, IEnumerable<string> items)
        {
            var ors = new List<string>();
            if (items != null)
                foreach (var v in items)
                    if (!string.IsNullOrEmpty(v)) { ors.Add(column + " like @p" + values.Count); values.Add(v); }
            // The brackets keep the or-list as one term when it is joined to other conditions with
            // and. Example: column "Name", items {"a%", "", "b%"} and no earlier values give
            // "(Name like @p0 or Name like @p1)". If no item is usable, Add ignores the null
            // condition.
            return Add(ors.Count == 0 ? null : "(" + string.Join(" or ", ors) + ")");
        }
        internal SqlWhere Dates(string column, DateTime? start, DateTime? end)
        {
            // Both bounds are inclusive and compare date text, so they work because stored dates
            // use the same fixed-width format. A null bound adds nothing.
            if (start.HasValue) Add(column + ">={0}", SqlParts.Date(start));
            if (end.HasValue) Add(column + "<={0}", SqlParts.Date(end));
            return this;
        }
        /// <summary>
        /// The text starts with a space so it can follow a from clause directly; with no conditions
        /// it is empty.
        /// </summary>
        internal string Text { get { return parts.Count == 0 ? string.Empty : " where " + string.Join(" and ", parts); } }
        internal object[] Values { get { return values.ToArray(); } }
    }


    /// <summary>
    /// 读取数据行的值：整数列为 Int64，实数列为 Double，日期以 yyyyMMddHHmmss 文本保存。
    /// </summary>
    internal static class RowValue
    {
        /// <summary>
        /// An empty column reads as -1, the same default the table classes give their id fields.
        /// </summary>
        internal static long Long(DataRow row, string col) { var v = row[col]; return v is DBNull ? -1 : Convert.ToInt64(v); }
        internal static double Double(DataRow row, string col) { var v = row[col]; return v is DBNull ? 0 : Convert.ToDouble(v); }
        internal static bool Bool(DataRow row, string col) { return SqlParts.ToBool(row[col]); }
        internal static DateTime Date(DataRow row, string col)
        {
            DateTime d;
            // Unlike SqlParts.ToDate, an unreadable date gives DateTime.MinValue, which suits
            // non-nullable DateTime properties.
            return DateTime.TryParseExact(row[col] as string, SqlParts.DateFormat, null, DateTimeStyles.None, out d) ? d : DateTime.MinValue;
        }
    }


    /// <summary>
    /// 单据表共用的取数与写数：语句由 SqlParts 拼装，值一律以参数传入。
    /// </summary>
    internal static class OrderStockSql
    {
        /// <summary>插入一行，返回新 Id。</summary>
        internal static long Insert(string table, string columns, object[] values)
        {
            SQLdata.ExecuteNonQuery(SqlParts.Insert(table, columns), values);
            return SQLdata.GetLastInsertId(table);
        }
        /// <summary>按 Id 改写给出的列。</summary>
        internal static void Update(string table, long id, string columns, object[] values)
        {
            // The id goes after the column values so it binds to the last placeholder, which
            // SqlParts.Update puts in the where clause.
            SQLdata.ExecuteNonQuery(SqlParts.Update(table, columns), values.Concat(new object[] { id }).ToArray());
        }
        /// <summary>
        /// select + 表头（主表以表名 table 出现，查询窗口的“表名.列名”条件才能用），按单据日期（null 不限）及其余条件过滤，新的在前；
        /// 工作区的列表分页读取。
        /// </summary>
        internal static DataRowCollection Rows(string table, string header, DateTime? start, DateTime? end, params string[] conditions)
        {
            // When the date bounds are given they take @p0 and @p1. The extra conditions take no
            // values, so the numbering stays in step, and empty conditions are dropped.
            var where = new SqlWhere().Dates(table + ".OrderDateTime", start, end);
            foreach (var c in conditions) where.Add(c);
            return SQLdata.GetDataRows(table, header, where.Text + " order by " + table + ".Id desc", where.Values);
        }
        /// <summary>与 id 相邻的同类单据（next 为后一条，否则前一条；id 为 -1 时前一条即最新一条）。</summary>
        internal static DataRow Neighbour(string header, string table, long id, long flag, bool next)
        {
            // For next, the smallest larger Id with the same Flag is chosen; otherwise the largest
            // smaller one. When none exists the subquery is null and no row matches. Example: Ids
            // 3, 5 and 9 with the same flag and id 5 give 9 for next and 3 for previous; with id
            // -1 and previous, long.MaxValue makes the newest, 9, come back.
            return SQLdata.GetDataRow("select " + header + " where " + table + ".Id=(select " + (next ? "min" : "max") + "(Id) from " + table +
                " where Id" + (next ? ">" : "<") + "@p0 and Flag=@p1)", new object[] { (!next && id == -1) ? long.MaxValue : id, flag });
        }
        /// <summary>
        /// 出入库单的商品行取自 ProductSIO（RelatedOrderNO 为单号）；onlyStoreSId 只取该仓库的行，
        /// lookupStoreSId 给出商品的库存与成本。
        /// </summary>
        internal static ObservableCollection<ProductS> LinesFromIO(string orderNO, long? lookupStoreSId, long? onlyStoreSId)
        {
            var coll = new ObservableCollection<ProductS>();
            // The store filter adds @p1 only when onlyStoreSId is given, and the value array is
            // built to match. Lines are read in Id order.
            foreach (DataRow row in SQLdata.GetDataRows("select ProductSId,Price,Quantity from ProductSIO where RelatedOrderNO=@p0" +
                (onlyStoreSId.HasValue ? " and StoreSId=@p1" : "") + " order by Id",
                onlyStoreSId.HasValue ? new object[] { orderNO, onlyStoreSId.Value } : new object[] { orderNO }))
            {
                var p = ProductS.GetObject(lookupStoreSId, (long)row["ProductSId"]);
                // Products that GetObject cannot find are left out of the list.
                if (p == null) continue;
                p._TempPrice = (double)row["Price"];
                // The sign of the stored quantity is dropped, so every line shows a positive
                // quantity.
                p._TempQuantity = Math.Abs((double)row["Quantity"]);
                coll.Add(p);
            }
            return coll;
        }
    }
}
