/*
 * Stores the logged-in user's to-do notes in ScheduleS, each with a flag from 0 to 3 and free
 * text. Insert and Update validate first, then run parameterised SQL. Insert stamps the owner from
 * the logged-in user and registers the object with CPU, while Update rewrites only the flag and
 * the note and asks CPU to reload the list. GetList reads one user's notes, newest first, and
 * voiding is not supported.
 */
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 我的日程：登录用户的待办事项，内容在 Note 中，Flag 为标志（可显示为图片 _Flag）。
    /// </summary>
    public sealed class ScheduleS : DataTableS, IDataTable
    {
        private const string tableName = "ScheduleS";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// 顺序即值 0 到 3，对应用户设置的标志图片 ScheduleImage0 到 ScheduleImage3。
        /// </summary>
        public enum EnumFlag { 普通 = 0, 重要 = 1, 紧急 = 2, 完成 = 3 }

        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this, 0);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // The owner always comes from the logged-in user and replaces any UserSId set before
            // the call.
            UserSId = UserS.LoginUser.Id;
            SQLdata.ExecuteNonQuery("insert into ScheduleS(UserSId,Flag,Note) values(@p0,@p1,@p2)", new object[] { UserSId, (long)flag, Note });
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 改写已有一条的标志与内容。
        /// </summary>
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, 0);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // The owner column is not written, so an item cannot be moved to another user here.
            SQLdata.ExecuteNonQuery("update ScheduleS set Flag=@p0,Note=@p1 where Id=@p2", new object[] { (long)flag, Note, Id });
            CPU.ReloadTableListNow(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            // Nothing is written; callers always get 当前项目不支持此功能.
            return EnumDatabaseStatus.当前项目不支持此功能;
        }
        public static ObservableCollection<ScheduleS> GetList(long userSId)
        {
            var coll = new ObservableCollection<ScheduleS>();
            // Only rows owned by userSId are returned, highest Id first; _Flag is not read from
            // the row and stays null until it is set.
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from ScheduleS", " where ScheduleS.UserSId=@p0 order by ScheduleS.Id desc", new object[] { userSId }))
                coll.Add(new ScheduleS()
                {
                    Id = (long)row["Id"],
                    UserSId = (long)row["UserSId"],
                    flag = (EnumFlag)(long)row["Flag"],
                    Note = row["Note"] as string,
                });
            return coll;
        }
        private EnumFlag flag = EnumFlag.普通;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        #region 自定义查询字段
        /// <summary>
        /// This is not a table column: Insert and Update never write it.
        /// </summary>
        private string flagImage;
        /// <summary>标志图片的路径</summary>
        public string _Flag { get { return flagImage; } set { flagImage = value; } }
        #endregion
    }
}
