/*
 * Keeps car dispatch orders through registration, departure, return and voiding. Dates are stored
 * as fixed 14-digit strings in dateFormat; every save writes them and GetList parses them back.
 * Insert writes every column, while Update rewrites the booking fields but leaves the state,
 * return date and return mileage alone. Update(EnumUpdate) records the return and ends the order,
 * and ZuoFei marks it void. Each write validates first and then notifies CPU.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 出车单：预订（登记受理）、发车、还车（结束）。
    /// </summary>
    public sealed class CarDriveS : DataTableS, IDataTable
    {
        private const string tableName = "CarDriveS";
        /// <summary>
        /// The format is fixed-width with the year first, so stored strings sort and compare in
        /// time order. The &gt;= and &lt;= filters in GetList rely on this.
        /// </summary>
        private const string dateFormat = "yyyyMMddHHmmss";
        public string TableName { get { return tableName; } }
        public enum EnumEnable { 登记受理 = 0, 发车 = 1, 结束 = 2, 作废 = 3 }
        /// <summary>
        /// 租车方式：None 为简单模式，其余按日、时、月计租。
        /// </summary>
        public enum EnumFlag { None, Day, Hour, Month }

        public EnumDatabaseStatus Insert()
        {
            // Validation receives the current enable; ZuoFei and Update(EnumUpdate) change that
            // value only after their write.
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Enable is written as the current state (登记受理 for a new order), and DateEnd is
            // written as null when no return date is set.
            SQLdata.ExecuteNonQuery("insert into CarDriveS(CarSId,OperatorerSId,CorSId,Flag,Enable,Note,DateStart,DatePlan,DateEnd,MileageStart,MileageEnd,Money,Deposit) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12)",
                new object[] { carSId, operatorerSId, corSId, (long)flag, (long)enable, Note, dateStart.ToString(dateFormat), datePlan.ToString(dateFormat),
                    dateEnd.HasValue ? dateEnd.Value.ToString(dateFormat) : null, mileageStart, mileageEnd, money, deposit });
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Enable, DateEnd and MileageEnd are not part of this statement, so a general edit
            // never changes the state or the return data.
            SQLdata.ExecuteNonQuery("update CarDriveS set CarSId=@p0,OperatorerSId=@p1,CorSId=@p2,Flag=@p3,Note=@p4,DateStart=@p5,DatePlan=@p6,MileageStart=@p7,Money=@p8,Deposit=@p9 where Id=@p10",
                new object[] { carSId, operatorerSId, corSId, (long)flag, Note, dateStart.ToString(dateFormat), datePlan.ToString(dateFormat), mileageStart, money, deposit, this.Id });
            CPU.Update(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 还车：只写还车日期与还车里程，出车单结束，车辆回到空闲。
        /// </summary>
        public EnumDatabaseStatus Update(EnumUpdate update)
        {
            // Only Mileage_DateEnd is handled; any other value returns 当前项目不支持此功能 without
            // validating or writing.
            switch (update)
            {
                case EnumUpdate.Mileage_DateEnd:
                    {
                        var status = Validate.VerificationRequiredFields(this, (long)enable);
                        if (status != EnumDatabaseStatus.操作成功) return status;
                        // The state is written as 结束 directly, whatever enable held before.
                        SQLdata.ExecuteNonQuery("update CarDriveS set DateEnd=@p0,MileageEnd=@p1,Enable=@p2 where Id=@p3",
                            new object[] { dateEnd.HasValue ? dateEnd.Value.ToString(dateFormat) : null, mileageEnd, (long)EnumEnable.结束, this.Id });
                        // The in-memory state changes only after the write succeeds, so CPU.ShenHe
                        // then sees the ended order.
                        enable = EnumEnable.结束;
                        CPU.ShenHe(this);
                        return EnumDatabaseStatus.操作成功;
                    }
                default:
                    return EnumDatabaseStatus.当前项目不支持此功能;
            }
        }
        public EnumDatabaseStatus ZuoFei()
        {
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Only the state column is written; all other fields keep their stored values.
            SQLdata.ExecuteNonQuery("update CarDriveS set Enable=@p0 where Id=@p1", new object[] { (long)EnumEnable.作废, this.Id });
            CPU.ZuoFei(this);
            // This is set after CPU.ZuoFei, so during that call the object still holds its
            // previous state.
            enable = EnumEnable.作废;
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 出车日期在 from 与 to 之间（null 不限）、状态为给定之一的出车单，新的在前。
        /// </summary>
        public static ObservableCollection<CarDriveS> GetList(DateTime? from, DateTime? to, params EnumEnable[] enables)
        {
            var where = new List<string>();
            var values = new List<object>();
            // Parameter names follow values.Count, so they are numbered from @p0 whichever bounds
            // are given. For example, when only to is set, the condition is DateStart<=@p0.
            if (from.HasValue) { where.Add("CarDriveS.DateStart>=@p" + values.Count); values.Add(from.Value.ToString(dateFormat)); }
            if (to.HasValue) { where.Add("CarDriveS.DateStart<=@p" + values.Count); values.Add(to.Value.ToString(dateFormat)); }
            string enableWhere = FormatArrayToIntIncludeOr(tableName, "Enable", enables);
            // The state filter is appended only when it is non-empty.
            if (enableWhere.Length > 0) where.Add(enableWhere);
            var coll = new ObservableCollection<CarDriveS>();
            // Conditions are joined with and; when there are none, only the ordering remains, with
            // the highest Id first.
            foreach (DataRow row in SQLdata.GetDataRows(tableName,
                "CarDriveS.*,CarS.Name as CarName,UserS.Name as OperatorerSName,CorS.Name as CorSName from CarDriveS left join CarS on CarS.Id=CarDriveS.CarSId left join UserS on UserS.Id=CarDriveS.OperatorerSId left join CorS on CorS.Id=CarDriveS.CorSId",
                (where.Count == 0 ? "" : " where " + string.Join(" and ", where)) + " order by CarDriveS.Id desc", values.ToArray()))
            {
                // Reading with as means an empty DateEnd column gives null rather than failing the
                // cast.
                string end = row["DateEnd"] as string;
                // DateStart and DatePlan are cast to string and parsed with ParseExact, so each
                // must hold the exact 14-digit layout. An empty DateEnd becomes null. Names from
                // the left joins are null when the car, operator or customer row is absent.
                coll.Add(new CarDriveS()
                {
                    Id = (long)row["Id"],
                    carSId = (long)row["CarSId"],
                    operatorerSId = (long)row["OperatorerSId"],
                    corSId = (long)row["CorSId"],
                    flag = (EnumFlag)(long)row["Flag"],
                    enable = (EnumEnable)(long)row["Enable"],
                    Note = row["Note"] as string,
                    dateStart = DateTime.ParseExact((string)row["DateStart"], dateFormat, null),
                    datePlan = DateTime.ParseExact((string)row["DatePlan"], dateFormat, null),
                    dateEnd = string.IsNullOrEmpty(end) ? (DateTime?)null : DateTime.ParseExact(end, dateFormat, null),
                    mileageStart = (double)row["MileageStart"],
                    mileageEnd = (double)row["MileageEnd"],
                    money = (double)row["Money"],
                    deposit = (double)row["Deposit"],
                    carName = row["CarName"] as string,
                    operatorerSName = row["OperatorerSName"] as string,
                    corSName = row["CorSName"] as string,
                });
            }
            return coll;
        }
        private long carSId = -1;
        public long CarSId { get { return carSId; } set { carSId = value; } }
        private long operatorerSId = -1;
        public long OperatorerSId { get { return operatorerSId; } set { operatorerSId = value; } }
        private long corSId = -1;
        public long CorSId { get { return corSId; } set { corSId = value; } }
        private EnumFlag flag = EnumFlag.None;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        private EnumEnable enable = EnumEnable.登记受理;
        /// <summary>
        /// Unlike the other order classes, Enable has a public setter here, and Insert writes
        /// whatever value it holds.
        /// </summary>
        public EnumEnable Enable { get { return enable; } set { enable = value; } }
        private DateTime dateStart = DateTime.Now;
        public DateTime DateStart { get { return dateStart; } set { dateStart = value; } }
        private DateTime datePlan = DateTime.Now;
        public DateTime DatePlan { get { return datePlan; } set { datePlan = value; } }
        private DateTime? dateEnd = null;
        public DateTime? DateEnd { get { return dateEnd; } set { dateEnd = value; } }
        private double mileageStart = 0;
        public double MileageStart { get { return mileageStart; } set { mileageStart = value; } }
        private double money = 0;
        public double Money { get { return money; } set { money = value; } }
        private double deposit = 0;
        public double Deposit { get { return deposit; } set { deposit = value; } }
        #region 自定义查询字段
        private double mileageEnd = 0;
        /// <summary>还车里程，只由 Update(EnumUpdate.Mileage_DateEnd) 写入</summary>
        public double _MileageEnd { get { return mileageEnd; } set { mileageEnd = value; } }
        private string carName;
        public string _CarName { get { return carName; } }
        private string operatorerSName;
        public string _OperatorerSName { get { return operatorerSName; } }
        private string corSName;
        public string _CorSName { get { return corSName; } }
        #endregion
    }
}
