/*
 * Keeps vehicles in the CarS table: name, hourly, daily and monthly rent, and a status enum. The
 * type offers insert but no update, and ZuoFei refuses. Cars are read back through GetList or
 * GetObject, which both map rows with RowToClass.
 */
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 车辆。Enable 是车辆当前的状态，由出车单（CarDriveS）和车辆记录（CarHealthS）写入。
    /// </summary>
    public sealed class CarS : DataTableS, IDataTable
    {
        private const string tableName = "CarS";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// 0 空闲，1 已预订，2 事故或维修，3 年审（值由 CPU 写入）。
        /// </summary>
        public enum EnumEnable { Init = 0, Plan = 1, Repair = 2, Drive = 3 }

        public EnumDatabaseStatus Insert()
        {
            // Validation receives the current status as a long, and a non-success result stops
            // before any write.
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            SQLdata.ExecuteNonQuery("insert into CarS(Name,RentDay,RentHour,RentMonth,Enable) values(@p0,@p1,@p2,@p3,@p4)",
                new object[] { name, rentDay, rentHour, rentMonth, (long)enable });
            // Id is fetched after the insert so that CPU.Insert receives the saved key.
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 车辆不作废，其状态随出车单和车辆记录变化。
        /// </summary>
        public EnumDatabaseStatus ZuoFei()
        {
            // Refuses every call, so a car row stays in the table.
            return EnumDatabaseStatus.当前项目不支持此功能;
        }
        /// <summary>
        /// 给定状态之一的车辆，不给状态时取全部。
        /// </summary>
        public static ObservableCollection<CarS> GetList(params EnumEnable[] enables)
        {
            var coll = new ObservableCollection<CarS>();
            // An empty enables array yields an empty condition and returns all cars. Otherwise
            // only cars whose Enable is one of the given values are returned, ordered by Id
            // ascending.
            string where = FormatArrayToIntIncludeOr(tableName, "Enable", enables);
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from CarS", (where.Length == 0 ? "" : " where " + where) + " order by CarS.Id"))
                coll.Add(RowToClass(row));
            return coll;
        }
        /// <summary>
        /// 不存在时为 null。
        /// </summary>
        public static CarS GetObject(long id)
        {
            // If GetDataRow returns null for a missing Id, RowToClass passes it through as null.
            return RowToClass(SQLdata.GetDataRow("select * from CarS where Id=@p0", new object[] { id }));
        }
        private static CarS RowToClass(DataRow row)
        {
            // This guard lets GetObject return null for a missing car instead of throwing.
            if (row == null) return null;
            return new CarS()
            {
                Id = (long)row["Id"],
                name = row["Name"] as string,
                rentDay = (double)row["RentDay"],
                rentHour = (double)row["RentHour"],
                rentMonth = (double)row["RentMonth"],
                enable = (EnumEnable)(long)row["Enable"],
            };
        }
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; } }
        private double rentDay = 0;
        public double RentDay { get { return rentDay; } set { rentDay = value; } }
        private double rentHour = 0;
        public double RentHour { get { return rentHour; } set { rentHour = value; } }
        private double rentMonth = 0;
        public double RentMonth { get { return rentMonth; } set { rentMonth = value; } }
        private EnumEnable enable = EnumEnable.Init;
        /// <summary>
        /// Public setter, unlike the read-only Enable of the record tables. In this type a changed
        /// value reaches the database only through Insert.
        /// </summary>
        public EnumEnable Enable { get { return enable; } set { enable = value; } }
    }
}
