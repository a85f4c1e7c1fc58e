/*
 * Records period closings, each with a date and a note. Insert writes one and notifies CPU, and
 * GetTheStart reads the earliest by Id as the opening record.
 */
using System;
using System.Data;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 结转（月结）记录：OrderDateTime 为结转的日期。第一条为开账。
    /// </summary>
    public sealed class JieZhuanS : DataTableS
    {
        private const string tableName = "JieZhuanS";

        public EnumDatabaseStatus Insert()
        {
            SQLdata.ExecuteNonQuery("insert into JieZhuanS(OrderDateTime,Note) values(@p0,@p1)", new object[] { SqlParts.Date(orderDateTime), Note });
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 第一条结转记录（开账），没有时为 null（系统未开账）。
        /// </summary>
        public static JieZhuanS GetTheStart()
        {
            // Rows are sorted by ascending Id, so the row taken is the earliest inserted; an empty
            // table gives null.
            var row = SQLdata.GetDataRow("select * from JieZhuanS order by Id", new object[0]);
            if (row == null) return null;
            return new JieZhuanS() { Id = (long)row["Id"], orderDateTime = RowValue.Date(row, "OrderDateTime"), Note = row["Note"] as string };
        }
        /// <summary>
        /// Defaults to the time the object is created.
        /// </summary>
        private DateTime orderDateTime = DateTime.Now;
        public DateTime OrderDateTime { get { return orderDateTime; } set { orderDateTime = value; } }
    }
}
