/*
 * Keeps one cashier shift. The constructor only records the user and captures the start time.
 * Update writes the shift: the first call inserts it whole with its GUID, and later calls change
 * only the end time, end money and note.
 */
using System;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 收银员的班次：开班时间、交班时间与交班金额。EndDateTime 为空的班次尚未交班。
    /// GuidString 供离线上传去重。
    /// </summary>
    public sealed class PosShiftS : DataTableS
    {
        private const string tableName = "PosShiftS";
        private readonly string guidString = Guid.NewGuid().ToString();

        /// <summary>
        /// 为收银员开一个班次（不访问数据库）。
        /// </summary>
        public PosShiftS(long userSId)
        {
            UserSId = userSId;
        }
        /// <summary>
        /// 交班：未存过的班次连同开班时间一起写入。
        /// </summary>
        public DataTableS.EnumDatabaseStatus Update()
        {
            // Id -1 is taken as not yet stored, so the first hand-over inserts the row.
            if (Id == -1)
            {
                SQLdata.ExecuteNonQuery("insert into PosShiftS(UserSId,StartDateTime,EndDateTime,EndMoney,Note,GuidString) values(@p0,@p1,@p2,@p3,@p4,@p5)",
                    new object[] { UserSId, SqlParts.Date(startDateTime), SqlParts.Date(endDateTime), endMoney, Note, guidString });
                this.Id = SQLdata.GetLastInsertId(tableName);
            }
            else
                SQLdata.ExecuteNonQuery("update PosShiftS set EndDateTime=@p0,EndMoney=@p1,Note=@p2 where Id=@p3",
                    new object[] { SqlParts.Date(endDateTime), endMoney, Note, Id });
            return EnumDatabaseStatus.操作成功;
        }

        /// <summary>
        /// The moment of construction is the shift start.
        /// </summary>
        private DateTime startDateTime = DateTime.Now;
        public DateTime StartDateTime { get { return startDateTime; } }
        private DateTime? endDateTime = null;
        public DateTime? EndDateTime { get { return endDateTime; } set { endDateTime = value; } }
        private double endMoney = 0;
        public double EndMoney { get { return endMoney; } set { endMoney = value; } }
    }
}
