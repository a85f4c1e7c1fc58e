/*
 * Records fuel purchases in the CarOilS table using the same write order: validate, write, set the
 * in-memory state, then call CPU. Approval is a one-way switch of Enable from 0 to 1 that refuses
 * repeats. Voiding is refused, and GetList reads records within a date range, newest Id first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 加油记录；OrderNO 为发票号码。
    /// </summary>
    public sealed class CarOilS : DataTableS, IDataTable
    {
        private const string tableName = "CarOilS";
        private const string dateFormat = "yyyyMMddHHmmss";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// A plain long status rather than an enum: ShenHe and the in-memory check use the literal
        /// values 0 and 1.
        /// </summary>
        private long enable = 0;
        /// <summary>0 登记，1 已审核</summary>
        public long Enable { get { return enable; } }

        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this, enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // OrderDateTime is always written, formatted as yyyyMMddHHmmss, so every row saved
            // here has a date that GetList can parse.
            SQLdata.ExecuteNonQuery("insert into CarOilS(CarSId,CorSId,Money,OrderNO,OrderDateTime,Enable,Note) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6)",
                new object[] { carSId, corSId, money, orderNO, orderDateTime.ToString(dateFormat), enable, Note });
            // Set before CPU.Insert so that CPU works with the saved key.
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 审核：生成付款单；已审核的不能再审核。
        /// </summary>
        public EnumDatabaseStatus ShenHe()
        {
            var status = Validate.VerificationRequiredFields(this, enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // A record already at 1 is refused with 数据已入账_禁止操作, and neither the database nor CPU
            // is touched.
            if (enable == 1) return EnumDatabaseStatus.数据已入账_禁止操作;
            // 1L keeps the parameter a long, matching the integer column and the long field.
            SQLdata.ExecuteNonQuery("update CarOilS set Enable=@p0 where Id=@p1", new object[] { 1L, this.Id });
            enable = 1;
            CPU.ShenHe(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            // Refuses every call; the row stays in the table.
            return EnumDatabaseStatus.当前项目不支持此功能;
        }
        /// <summary>
        /// 日期在 from 与 to 之间（null 不限）的记录，新的在前。
        /// </summary>
        public static ObservableCollection<CarOilS> GetList(DateTime? from, DateTime? to)
        {
            var where = new List<string>();
            var values = new List<object>();
            // Placeholders follow values.Count, so with only to given the clause reads
            // OrderDateTime<=@p0. The bounds compare as text, which matches time order because of
            // the fixed-width format.
            if (from.HasValue) { where.Add("CarOilS.OrderDateTime>=@p" + values.Count); values.Add(from.Value.ToString(dateFormat)); }
            if (to.HasValue) { where.Add("CarOilS.OrderDateTime<=@p" + values.Count); values.Add(to.Value.ToString(dateFormat)); }
            var coll = new ObservableCollection<CarOilS>();
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from CarOilS",
                (where.Count == 0 ? "" : " where " + string.Join(" and ", where)) + " order by CarOilS.Id desc", values.ToArray()))
                coll.Add(new CarOilS()
                {
                    Id = (long)row["Id"],
                    carSId = (long)row["CarSId"],
                    corSId = (long)row["CorSId"],
                    money = (double)row["Money"],
                    orderNO = row["OrderNO"] as string,
                    orderDateTime = DateTime.ParseExact((string)row["OrderDateTime"], dateFormat, null),
                    enable = (long)row["Enable"],
                    Note = row["Note"] as string,
                });
            return coll;
        }
        private long carSId = -1;
        public long CarSId { get { return carSId; } set { carSId = value; } }
        private long corSId = -1;
        public long CorSId { get { return corSId; } set { corSId = value; } }
        private double money = 0;
        public double Money { get { return money; } set { money = value; } }
        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } set { orderNO = value; } }
        /// <summary>
        /// Defaults to the moment the object is constructed, so a new record is dated now unless
        /// the caller sets another date.
        /// </summary>
        private DateTime orderDateTime = DateTime.Now;
        public DateTime OrderDateTime { get { return orderDateTime; } set { orderDateTime = value; } }
    }
}
