/*
 * Records feedback items on a project, each with a status of normal, done or voided. Insert and
 * Update write the project, operator string and name, while the status changes only through
 * UpdateTo, which ZuoFei uses for voiding. Each write first runs Validate with the status the
 * object currently holds. GetList returns every row regardless of status, newest Id first.
 */
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 项目问题反馈，OperatorerSId 为经办人 Id 串。
    /// </summary>
    public sealed class FeedbackInProjectS : DataTableS, IDataTable
    {
        private const string tableName = "FeedbackInProjectS";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// Stored in the Enable column; the values are 0, 2 and 3, and 1 is not used.
        /// </summary>
        public enum EnumEnable { 正常 = 0, 完成 = 2, 作废 = 3 }

        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            SQLdata.ExecuteNonQuery("insert into FeedbackInProjectS(ProjectSId,OperatorerSId,Name,Enable) values(@p0,@p1,@p2,@p3)",
                new object[] { projectSId, operatorerSId, name, (long)enable });
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// Leaves Enable untouched and sends no CPU notification.
        /// </summary>
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            SQLdata.ExecuteNonQuery("update FeedbackInProjectS set ProjectSId=@p0,OperatorerSId=@p1,Name=@p2 where Id=@p3",
                new object[] { projectSId, operatorerSId, name, this.Id });
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 完成或作废反馈；完成、作废的反馈不能再改。
        /// </summary>
        public EnumDatabaseStatus UpdateTo(EnumEnable newEnable)
        {
            // Validation uses the status before the change. The in-memory enable is switched only
            // after the row is written, so a failed check leaves the object as it was.
            var status = Validate.VerificationRequiredFields(this, (long)enable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            SQLdata.ExecuteNonQuery("update FeedbackInProjectS set Enable=@p0 where Id=@p1", new object[] { (long)newEnable, this.Id });
            enable = newEnable;
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            return UpdateTo(EnumEnable.作废);
        }
        public static ObservableCollection<FeedbackInProjectS> GetList()
        {
            var coll = new ObservableCollection<FeedbackInProjectS>();
            // There is no status filter: normal, done and voided items all come back, newest
            // first.
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from FeedbackInProjectS", " order by FeedbackInProjectS.Id desc"))
                coll.Add(new FeedbackInProjectS()
                {
                    Id = (long)row["Id"],
                    projectSId = (long)row["ProjectSId"],
                    operatorerSId = row["OperatorerSId"] as string,
                    name = row["Name"] as string,
                    enable = (EnumEnable)(long)row["Enable"],
                });
            return coll;
        }
        /// <summary>
        /// Starts at -1 before a project is assigned.
        /// </summary>
        private long projectSId = -1;
        public long ProjectSId { get { return projectSId; } set { projectSId = value; } }
        private string operatorerSId = string.Empty;
        public string OperatorerSId { get { return operatorerSId; } set { operatorerSId = value; } }
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; } }
        /// <summary>
        /// Read-only from outside; set only by loading or by UpdateTo.
        /// </summary>
        private EnumEnable enable = EnumEnable.正常;
        public EnumEnable Enable { get { return enable; } }
    }
}
