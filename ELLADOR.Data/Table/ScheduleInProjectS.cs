/*
 * Keeps project tasks in the ScheduleInProjectS table and maps each row to an object whose dates
 * are stored as 14-digit yyyyMMddHHmmss text. Insert and Update first pass the object to Validate
 * with its current status, then write values bound by position to @p0, @p1 and so on. Insert also
 * reads back the new Id and hands the object to CPU. The status has no public setter and changes
 * only through UpdateTo, which ZuoFei calls with 作废. GetList loads every task, newest Id first,
 * and turns the stored text back into nullable dates.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 项目任务：ScheduleId 为任务阶段（UniqueS），OperatorerSId 为经办人 Id 串。
    /// </summary>
    public sealed class ScheduleInProjectS : DataTableS, IDataTable
    {
        private const string tableName = "ScheduleInProjectS";
        private const string dateFormat = "yyyyMMddHHmmss";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// 项目作废时未完成（非 2）的任务置为作废（3）。
        /// </summary>
        public enum EnumEnable { 正常 = 0, 完成 = 2, 作废 = 3 }

        public EnumDatabaseStatus Insert()
        {
            // Validation is given the current status as a number; on any result other than success
            // nothing is written and that result is returned.
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            SQLdata.ExecuteNonQuery("insert into ScheduleInProjectS(ProjectSId,ScheduleId,OperatorerSId,Name,StartDateTime,EndDateTime,Enable) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6)",
                new object[] { projectSId, scheduleId, operatorerSId, name, DateText(startDateTime), DateText(endDateTime), (long)enable });
            // The Id is read from the database after the insert, so CPU.Insert runs only once the
            // object carries its assigned Id.
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Enable is not in the column list, so Update never changes status and status changes
            // must go through UpdateTo. The Id is bound last, as @p6.
            SQLdata.ExecuteNonQuery("update ScheduleInProjectS set ProjectSId=@p0,ScheduleId=@p1,OperatorerSId=@p2,Name=@p3,StartDateTime=@p4,EndDateTime=@p5 where Id=@p6",
                new object[] { projectSId, scheduleId, operatorerSId, name, DateText(startDateTime), DateText(endDateTime), this.Id });
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 完成或作废任务；完成、作废的任务不能再改。
        /// </summary>
        public EnumDatabaseStatus UpdateTo(EnumEnable newEnable)
        {
            // The check uses the status held before the change; enable is set in memory only after
            // the database write, so if the write throws the object keeps its old status.
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            SQLdata.ExecuteNonQuery("update ScheduleInProjectS set Enable=@p0 where Id=@p1", new object[] { (long)newEnable, this.Id });
            enable = newEnable;
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            return UpdateTo(EnumEnable.作废);
        }
        public static ObservableCollection<ScheduleInProjectS> GetList()
        {
            var coll = new ObservableCollection<ScheduleInProjectS>();
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from ScheduleInProjectS", " order by ScheduleInProjectS.Id desc"))
                coll.Add(new ScheduleInProjectS()
                {
                    Id = (long)row["Id"],
                    projectSId = (long)row["ProjectSId"],
                    scheduleId = (long)row["ScheduleId"],
                    operatorerSId = row["OperatorerSId"] as string,
                    name = row["Name"] as string,
                    startDateTime = ToDate(row["StartDateTime"]),
                    endDateTime = ToDate(row["EndDateTime"]),
                    enable = (EnumEnable)(long)row["Enable"],
                });
            return coll;
        }
        private static string DateText(DateTime? date)
        {
            // A missing date is written as null rather than empty text; for example, a task with
            // no end date binds null to @p5.
            return date.HasValue ? date.Value.ToString(dateFormat) : null;
        }
        private static DateTime? ToDate(object value)
        {
            string text = value as string;
            // Null, DBNull and empty text all give null; any other text must match the 14-digit
            // format exactly, otherwise ParseExact throws and GetList fails.
            return string.IsNullOrEmpty(text) ? (DateTime?)null : DateTime.ParseExact(text, dateFormat, null);
        }
        /// <summary>
        /// -1 marks a task not yet linked to a project; scheduleId uses the same default.
        /// </summary>
        private long projectSId = -1;
        public long ProjectSId { get { return projectSId; } set { projectSId = value; } }
        private long scheduleId = -1;
        public long ScheduleId { get { return scheduleId; } set { scheduleId = value; } }
        private string operatorerSId = string.Empty;
        public string OperatorerSId { get { return operatorerSId; } set { operatorerSId = value; } }
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; } }
        private DateTime? startDateTime = null;
        public DateTime? StartDateTime { get { return startDateTime; } set { startDateTime = value; } }
        private DateTime? endDateTime = null;
        public DateTime? EndDateTime { get { return endDateTime; } set { endDateTime = value; } }
        /// <summary>
        /// New tasks start as 正常 (0); only UpdateTo and GetList set this field.
        /// </summary>
        private EnumEnable enable = EnumEnable.正常;
        public EnumEnable Enable { get { return enable; } }
    }
}
