/*
 * Stores apartment rooms in RoomS and reads them back per building. Insert and Update write every
 * field, storing the three yes/no flags as 1 or 0, and Insert also hands the object to CPU. Update
 * leaves Enable unchanged. ZuoFei marks a room as 删除 instead of removing the row, so the row stays
 * in the table. The status field is private and is set only by its initializer, on load and by
 * ZuoFei.
 */
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 公寓房间，属于 HouseSId 的第 FloorId 层（从 1 起）。
    /// </summary>
    public sealed class RoomS : DataTableS, IDataTable
    {
        private const string tableName = "RoomS";
        public string TableName { get { return tableName; } }
        public enum EnumEnable { 未删除 = 0, 自用 = 1, 删除 = 2 }

        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Booleans go in as 1L or 0L; GetList reads them back by comparing with 1, so any
            // other stored number reads as false.
            SQLdata.ExecuteNonQuery("insert into RoomS(HouseSId,FloorId,Name,RoomTypeId,Direction,RoomArea,HaveBalcony,HaveKitchen,HaveToilet,FixedCost,OtherExpenses,OtherDevice,Enable,Note) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13)",
                new object[] { houseSId, floorId, name, roomTypeId, direction, roomArea, haveBalcony ? 1L : 0L, haveKitchen ? 1L : 0L, haveToilet ? 1L : 0L, fixedCost, otherExpenses, otherDevice, (long)enable, Note });
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Enable is not written here, so editing a room keeps its status; only ZuoFei changes
            // it.
            SQLdata.ExecuteNonQuery("update RoomS set HouseSId=@p0,FloorId=@p1,Name=@p2,RoomTypeId=@p3,Direction=@p4,RoomArea=@p5,HaveBalcony=@p6,HaveKitchen=@p7,HaveToilet=@p8,FixedCost=@p9,OtherExpenses=@p10,OtherDevice=@p11,Note=@p12 where Id=@p13",
                new object[] { houseSId, floorId, name, roomTypeId, direction, roomArea, haveBalcony ? 1L : 0L, haveKitchen ? 1L : 0L, haveToilet ? 1L : 0L, fixedCost, otherExpenses, otherDevice, Note, this.Id });
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            // Validates against the current status before marking the room deleted.
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Soft delete: the row keeps its Id and data, and only Enable becomes 删除.
            SQLdata.ExecuteNonQuery("update RoomS set Enable=@p0 where Id=@p1", new object[] { (long)EnumEnable.删除, this.Id });
            // The in-memory status follows the stored one.
            enable = EnumEnable.删除;
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 一栋楼的房间，floor 为 null 或小于 1 时取全部楼层；按楼层、名称排列。
        /// </summary>
        public static ObservableCollection<RoomS> GetList(long houseSId, long? floor, params EnumEnable[] enables)
        {
            string where = " where RoomS.HouseSId=@p0";
            // Example: floor 3 adds FloorId=@p1 and the values become houseSId and 3; floor null,
            // 0 or -2 leaves only @p0, so rooms on all floors are returned.
            if (floor.HasValue && floor.Value > 0) where += " and RoomS.FloorId=@p1";
            string enableWhere = FormatArrayToIntIncludeOr(tableName, "Enable", enables);
            // When the status text is empty, no status condition is added and rooms of every
            // status are returned.
            if (enableWhere.Length > 0) where += " and " + enableWhere;
            var coll = new ObservableCollection<RoomS>();
            // The value array repeats the floor test above, so @p1 is supplied exactly when the
            // text uses it.
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from RoomS", where + " order by RoomS.FloorId,RoomS.Name", floor.HasValue && floor.Value > 0 ? new object[] { houseSId, floor.Value } : new object[] { houseSId }))
                coll.Add(new RoomS()
                {
                    Id = (long)row["Id"],
                    houseSId = (long)row["HouseSId"],
                    floorId = (long)row["FloorId"],
                    name = row["Name"] as string,
                    roomTypeId = (long)row["RoomTypeId"],
                    direction = row["Direction"] as string,
                    roomArea = (double)row["RoomArea"],
                    haveBalcony = (long)row["HaveBalcony"] == 1,
                    haveKitchen = (long)row["HaveKitchen"] == 1,
                    haveToilet = (long)row["HaveToilet"] == 1,
                    fixedCost = row["FixedCost"] as string,
                    otherExpenses = row["OtherExpenses"] as string,
                    otherDevice = row["OtherDevice"] as string,
                    enable = (EnumEnable)(long)row["Enable"],
                    Note = row["Note"] as string,
                });
            return coll;
        }
        private long houseSId = -1;
        public long HouseSId { get { return houseSId; } set { houseSId = value; } }
        /// <summary>
        /// 0 until set; GetList treats a floor below 1 as no floor filter.
        /// </summary>
        private long floorId = 0;
        public long FloorId { get { return floorId; } set { floorId = value; } }
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; } }
        private long roomTypeId = -1;
        public long RoomTypeId { get { return roomTypeId; } set { roomTypeId = value; } }
        private string direction = string.Empty;
        public string Direction { get { return direction; } set { direction = value; } }
        private double roomArea = 0;
        public double RoomArea { get { return roomArea; } set { roomArea = value; } }
        private bool haveBalcony = false;
        public bool HaveBalcony { get { return haveBalcony; } set { haveBalcony = value; } }
        private bool haveKitchen = false;
        public bool HaveKitchen { get { return haveKitchen; } set { haveKitchen = value; } }
        private bool haveToilet = false;
        public bool HaveToilet { get { return haveToilet; } set { haveToilet = value; } }
        private string fixedCost = string.Empty;
        /// <summary>固定费用，UniqueS 的 Id 串</summary>
        public string FixedCost { get { return fixedCost; } set { fixedCost = value; } }
        private string otherExpenses = string.Empty;
        /// <summary>其它费用，UniqueS 的 Id 串</summary>
        public string OtherExpenses { get { return otherExpenses; } set { otherExpenses = value; } }
        private string otherDevice = string.Empty;
        public string OtherDevice { get { return otherDevice; } set { otherDevice = value; } }
        private EnumEnable enable = EnumEnable.未删除;
    }
}
