/*
 * Stores vehicle records (driving licence, accident claims, repair, insurance, annual inspection)
 * in the CarHealthS table and reads them back with optional filters. Insert and ShenHe first pass
 * the object to required-field validation. They then write the row and update the in-memory state,
 * and only after that hand the object to CPU, so CPU sees the saved Id and the new status. ZuoFei
 * deletes the row and then notifies CPU. Dates are stored as fixed-width yyyyMMddHHmmss strings,
 * which lets the range filters compare them as text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 车辆记录：驾驶证、保养、保险、年检等；OrderNO 为发票号码，DateEnd 为到期日。
    /// </summary>
    public sealed class CarHealthS : DataTableS, IDataTable
    {
        private const string tableName = "CarHealthS";
        /// <summary>
        /// Fourteen fixed-width digits run from year down to second, so string order equals time
        /// order. This is what makes the &gt;= and &lt;= comparisons in GetList work on the stored
        /// text.
        /// </summary>
        private const string dateFormat = "yyyyMMddHHmmss";
        public string TableName { get { return tableName; } }
        public enum EnumFlag { 驾驶证 = 0, 事故赔偿 = 1, 维修保养 = 2, 保险 = 3, 年审记录 = 4 }
        public enum EnumEnable { 登记受理 = 0, 审核 = 1 }

        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // A missing DateEnd is written as null, and GetList turns null or empty back into
            // null. The enums are cast to long to match the integer columns.
            SQLdata.ExecuteNonQuery("insert into CarHealthS(CarSId,CorSId,Flag,Enable,Money,OrderNO,DateEnd,Note) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7)",
                new object[] { carSId, corSId, (long)flag, (long)enable, money, orderNO, dateEnd.HasValue ? dateEnd.Value.ToString(dateFormat) : null, Note });
            // Id is read from the database right after the insert and before CPU.Insert, so CPU
            // receives the saved key.
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 审核：车辆回到空闲，Money 不为 0 时生成付款单；已审核的不能再审核。
        /// </summary>
        public EnumDatabaseStatus ShenHe()
        {
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // This check runs after validation. A second call on an approved record returns
            // 数据已入账_禁止操作 without touching the database or calling CPU again.
            if (enable == EnumEnable.审核) return EnumDatabaseStatus.数据已入账_禁止操作;
            SQLdata.ExecuteNonQuery("update CarHealthS set Enable=@p0 where Id=@p1", new object[] { (long)EnumEnable.审核, this.Id });
            // The field changes only after the update has run, and before CPU.ShenHe, which
            // therefore sees the approved status.
            enable = EnumEnable.审核;
            CPU.ShenHe(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 删除记录；登记受理的记录删除后车辆回到空闲。
        /// </summary>
        public EnumDatabaseStatus ZuoFei()
        {
            // There is no status or validation check, so approved and unapproved records are
            // deleted alike. CPU.Delete still receives the object with its loaded Flag, Enable and
            // CarSId.
            Delete(tableName);
            CPU.Delete(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 到期日在 from 与 to 之间（null 不限）、给定车辆（null 不限）与类别的记录，新的在前。
        /// </summary>
        public static ObservableCollection<CarHealthS> GetList(DateTime? from, DateTime? to, long? carSId, params EnumFlag[] flags)
        {
            var where = new List<string>();
            var values = new List<object>();
            // Each placeholder number is the count of values already added, so the names stay in
            // step with the values array whatever filters are present. For example, with only to
            // and carSId given, the clauses become DateEnd<=@p0 and CarSId=@p1.
            if (from.HasValue) { where.Add("CarHealthS.DateEnd>=@p" + values.Count); values.Add(from.Value.ToString(dateFormat)); }
            if (to.HasValue) { where.Add("CarHealthS.DateEnd<=@p" + values.Count); values.Add(to.Value.ToString(dateFormat)); }
            if (carSId.HasValue) { where.Add("CarHealthS.CarSId=@p" + values.Count); values.Add(carSId.Value); }
            // The flag condition is built by the helper without parameters. When it comes back
            // empty, no flag filter is added, and with no filters at all the query has no where
            // clause.
            string flagWhere = FormatArrayToIntIncludeOr(tableName, "Flag", flags);
            if (flagWhere.Length > 0) where.Add(flagWhere);
            var coll = new ObservableCollection<CarHealthS>();
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from CarHealthS",
                (where.Count == 0 ? "" : " where " + string.Join(" and ", where)) + " order by CarHealthS.Id desc", values.ToArray()))
            {
                // DateEnd is nullable, so a null or empty column gives a null DateEnd instead of a
                // parse error.
                string end = row["DateEnd"] as string;
                coll.Add(new CarHealthS()
                {
                    Id = (long)row["Id"],
                    carSId = (long)row["CarSId"],
                    corSId = (long)row["CorSId"],
                    flag = (EnumFlag)(long)row["Flag"],
                    enable = (EnumEnable)(long)row["Enable"],
                    money = (double)row["Money"],
                    orderNO = row["OrderNO"] as string,
                    dateEnd = string.IsNullOrEmpty(end) ? (DateTime?)null : DateTime.ParseExact(end, dateFormat, null),
                    Note = row["Note"] as string,
                });
            }
            return coll;
        }
        /// <summary>
        /// -1 marks an unset car or customer reference until a value is assigned.
        /// </summary>
        private long carSId = -1;
        public long CarSId { get { return carSId; } set { carSId = value; } }
        private long corSId = -1;
        /// <summary>收款客商，Money 不为 0 时生成付款单</summary>
        public long CorSId { get { return corSId; } set { corSId = value; } }
        private EnumFlag flag = EnumFlag.驾驶证;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        private EnumEnable enable = EnumEnable.登记受理;
        /// <summary>
        /// Read-only: Enable changes only through ShenHe or when a row is loaded.
        /// </summary>
        public EnumEnable Enable { get { return enable; } }
        private double money = 0;
        public double Money { get { return money; } set { money = value; } }
        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } set { orderNO = value; } }
        private DateTime? dateEnd = null;
        public DateTime? DateEnd { get { return dateEnd; } set { dateEnd = value; } }
    }
}
