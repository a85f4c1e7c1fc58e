/*
 * Stores apartment buildings with contact details, a floor count, a lift flag and a date kept as
 * 14-digit text. Insert and Update validate against the current status, write the row and notify
 * CPU. ZuoFei marks the row deleted instead of removing it. GetList reads rows whose status is in
 * the given list, or every row when the filter string comes back empty.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 公寓楼；Floor 为楼层数，房间见 RoomS。
    /// </summary>
    public sealed class HouseS : DataTableS, IDataTable
    {
        private const string tableName = "HouseS";
        /// <summary>
        /// Year to second, digits only. The same pattern writes and parses OrderDateTime, so
        /// sub-second parts are dropped, and stored text in any other shape makes ParseExact in
        /// GetList throw.
        /// </summary>
        private const string dateFormat = "yyyyMMddHHmmss";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// Stored in the Enable column: 0 present, 1 deleted; rows are only marked, never removed.
        /// </summary>
        public enum EnumEnable { 未删除 = 0, 删除 = 1 }

        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Lift is written as 1 or 0, and the date as formatted text rather than a date value.
            SQLdata.ExecuteNonQuery("insert into HouseS(Name,Address,Contact,Tel,Floor,Lift,OrderDateTime,Enable,Note) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8)",
                new object[] { name, address, contact, tel, floor, lift ? 1L : 0L, orderDateTime.ToString(dateFormat), (long)enable, Note });
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Enable is not written here; only ZuoFei changes it.
            SQLdata.ExecuteNonQuery("update HouseS set Name=@p0,Address=@p1,Contact=@p2,Tel=@p3,Floor=@p4,Lift=@p5,OrderDateTime=@p6,Note=@p7 where Id=@p8",
                new object[] { name, address, contact, tel, floor, lift ? 1L : 0L, orderDateTime.ToString(dateFormat), Note, this.Id });
            CPU.Update(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            // Validation runs against the status before deletion.
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            SQLdata.ExecuteNonQuery("update HouseS set Enable=@p0 where Id=@p1", new object[] { (long)EnumEnable.删除, this.Id });
            enable = EnumEnable.删除;
            CPU.ZuoFei(this);
            return EnumDatabaseStatus.操作成功;
        }
        public static ObservableCollection<HouseS> GetList(params EnumEnable[] enables)
        {
            string where = FormatArrayToIntIncludeOr(tableName, "Enable", enables);
            var coll = new ObservableCollection<HouseS>();
            // An empty filter string leaves out the where clause, so houses of every status are
            // returned. The Lift column reads as true only when it holds 1.
            foreach (DataRow row in SQLdata.GetDataRows("select * from HouseS" + (where.Length == 0 ? "" : " where " + where) + " order by Id", new object[0]))
                coll.Add(new HouseS()
                {
                    Id = (long)row["Id"],
                    name = row["Name"] as string,
                    address = row["Address"] as string,
                    contact = row["Contact"] as string,
                    tel = row["Tel"] as string,
                    floor = (long)row["Floor"],
                    lift = (long)row["Lift"] == 1,
                    orderDateTime = DateTime.ParseExact((string)row["OrderDateTime"], dateFormat, null),
                    enable = (EnumEnable)(long)row["Enable"],
                    Note = row["Note"] as string,
                });
            return coll;
        }
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; } }
        private string address = string.Empty;
        public string Address { get { return address; } set { address = value; } }
        private string contact = string.Empty;
        public string Contact { get { return contact; } set { contact = value; } }
        private string tel = string.Empty;
        public string Tel { get { return tel; } set { tel = value; } }
        private long floor = 0;
        /// <summary>楼层数，房间的 FloorId 为 1 到 Floor</summary>
        public long Floor { get { return floor; } set { floor = value; } }
        private bool lift = false;
        public bool Lift { get { return lift; } set { lift = value; } }
        /// <summary>
        /// Defaults to the moment the object is created.
        /// </summary>
        private DateTime orderDateTime = DateTime.Now;
        public DateTime OrderDateTime { get { return orderDateTime; } set { orderDateTime = value; } }
        private EnumEnable enable = EnumEnable.未删除;
    }
}
