/*
 * Records changes to member points. Insert writes one row with a freshly generated GUID string and
 * then reads back its Id. GetList reads the rows whose OrderDateTime falls in a range and returns
 * them as an observable collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 会员积分的变动，由 CPU 在销售时写入。GuidString 供 POS 离线数据上传时识别。
    /// </summary>
    public sealed class VipIO : DataTableS
    {
        private const string tableName = "VipIO";

        /// <summary>
        /// 评估：销售单的积分待收款审核后入账；入账：已计入会员积分。
        /// </summary>
        public enum EnumEnable { 评估 = 0, 入账 = 1 }

        public EnumDatabaseStatus Insert()
        {
            // Enable is stored as its long value and the date goes through SqlParts.Date. The GUID
            // is made anew on each insert and is not kept on the object, and GetList does not read
            // it back.
            SQLdata.ExecuteNonQuery("insert into VipIO(CorSId,VipIntegral,Enable,OrderNO,OrderDateTime,GuidString) values(@p0,@p1,@p2,@p3,@p4,@p5)",
                new object[] { CorSId, VipIntegral, (long)Enable, OrderNO, SqlParts.Date(OrderDateTime), Guid.NewGuid().ToString() });
            // Id is taken from the last inserted row of the table, so nothing may insert into
            // VipIO between these two calls.
            this.Id = SQLdata.GetLastInsertId(tableName);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>一段时间内的积分变动，按时间排列。</summary>
        public static ObservableCollection<VipIO> GetList(DateTime start, DateTime end)
        {
            var where = new SqlWhere().Dates("OrderDateTime", start, end);
            var coll = new ObservableCollection<VipIO>();
            // Sorting on Id after OrderDateTime keeps rows with the same time in insertion order.
            // Enable is cast straight from the stored long.
            foreach (DataRow row in SQLdata.GetDataRows("select * from VipIO" + where.Text + " order by OrderDateTime, Id", where.Values))
                coll.Add(new VipIO
                {
                    Id = (long)row["Id"],
                    CorSId = (long)row["CorSId"],
                    VipIntegral = RowValue.Double(row, "VipIntegral"),
                    Enable = (EnumEnable)(long)row["Enable"],
                    OrderNO = row["OrderNO"] as string,
                    OrderDateTime = RowValue.Date(row, "OrderDateTime"),
                });
            return coll;
        }
        public long CorSId { get; set; } = -1;
        public EnumEnable Enable { get; set; }
        public DateTime OrderDateTime { get; set; } = DateTime.Now;
        public string OrderNO { get; set; } = string.Empty;
        public double VipIntegral { get; set; }
    }
}
