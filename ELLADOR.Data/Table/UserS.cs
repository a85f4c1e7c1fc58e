/*
 * Reads and writes rows of the UserS table and holds each user's per-function authority. The
 * authority dictionary is stored in one text column as name=level pairs joined by ";".
 * AuthorityText builds that text, and ParseAuthority reads it back when RowToClass builds an
 * object. Insert writes the authority with the rest of the row, but Update leaves it alone, so
 * authority changes are saved through UpdateAuthority. All queries share one select that joins the
 * group name, and list queries leave voided users (Enable 2) out unless the caller names the
 * states itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 用户：主程序的操作员、POS 收银员与客商的联系人。
    /// </summary>
    public sealed class UserS : DataTableS, IDataTable
    {
        private const string tableName = "UserS";
        public string TableName { get { return tableName; } }

        /// <summary>
        /// 用户种类。0 为操作员（root 所属，拥有全部权限）；1 为系统管理用户，即主程序的用户；
        /// 2 为 POS 收银员（数据交换按 Flag=2 下载）；3 为客商的联系人；4 为不登录的系统配置用户。
        /// None 只用作登录窗口的参数。
        /// </summary>
        public enum EnumFlag
        {
            None = -1,
            操作员 = 0,
            系统管理用户 = 1,
            POS操作员 = 2,
            客商 = 3,
            系统配置用户 = 4,
        }
        /// <summary>
        /// 0 为启用，1 为停用；作废的用户为 2，不再列出。
        /// </summary>
        public enum EnumEnable { 启用 = 0, 否 = 1 }
        /// <summary>
        /// 权限由低到高。
        /// </summary>
        public enum EnumAuthority { None = 0, ReadOnly = 1, Edit = 2, Review = 3, 删除 = 4 }
        /// <summary>
        /// 单据的审核状态值。
        /// </summary>
        public enum EnumExamined { 已审核 = 1 }

        public UserS() { }
        /// <summary>
        /// Sets the kind for a new user; unlike UniqueS, Flag can also be changed later and Update
        /// writes it.
        /// </summary>
        public UserS(EnumFlag flag) { this.flag = flag; }

        /// <summary>
        /// 当前登录的用户，未登录时为 null。
        /// </summary>
        public static UserS LoginUser { get; set; }

        #region 写入
        public EnumDatabaseStatus Insert()
        {
            // oldEnable is the state as last saved or loaded, passed so Validate can compare it
            // with the current Enable.
            var s = Validate.VerificationRequiredFields(this, (long)oldEnable);
            if (s != EnumDatabaseStatus.操作成功) return s;
            // Authority is saved here as the text from AuthorityText, for example "Sales=2;POS=1".
            SQLdata.ExecuteNonQuery("insert into UserS(UserNO,Password,Name,Phone,Address,GroupSId,CorSId,Flag,Enable,Authority,Note) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10)",
                new object[] { userNO, password, name, phone, address, groupSId, corSId, (long)flag, (long)enable, AuthorityText(), Note });
            this.Id = SQLdata.GetLastInsertId(tableName);
            // Updated only after a successful write, so a rejected save keeps the old state for
            // the next check.
            oldEnable = enable;
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var s = Validate.VerificationRequiredFields(this, (long)oldEnable);
            if (s != EnumDatabaseStatus.操作成功) return s;
            // The Authority column is not in this statement; UpdateAuthority saves it.
            SQLdata.ExecuteNonQuery("update UserS set UserNO=@p0,Password=@p1,Name=@p2,Phone=@p3,Address=@p4,GroupSId=@p5,CorSId=@p6,Flag=@p7,Enable=@p8,Note=@p9 where Id=@p10",
                new object[] { userNO, password, name, phone, address, groupSId, corSId, (long)flag, (long)enable, Note, Id });
            oldEnable = enable;
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            // No validation runs before voiding. The value 2 has no named EnumEnable member, and
            // the list queries filter it out with Enable<>2.
            SQLdata.ExecuteNonQuery("update UserS set Enable=2 where Id=@p0", new object[] { Id });
            enable = oldEnable = (EnumEnable)2;
            CPU.ZuoFeiEvent(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 保存 Authority 的全部内容。
        /// </summary>
        public EnumDatabaseStatus UpdateAuthority()
        {
            // Writes only the Authority column, so the row must already exist under this Id.
            SQLdata.ExecuteNonQuery("update UserS set Authority=@p0 where Id=@p1", new object[] { AuthorityText(), Id });
            return EnumDatabaseStatus.操作成功;
        }
        #endregion

        #region 权限
        /// <summary>
        /// Holds the levels keyed by function name; ParseAuthority clears and refills it when a row
        /// is loaded.
        /// </summary>
        private Dictionary<string, EnumAuthority> authority = new Dictionary<string, EnumAuthority>();
        /// <summary>
        /// 功能名称（菜单、POS 功能等枚举成员的名称）到权限的对照。
        /// </summary>
        public Dictionary<string, EnumAuthority> Authority { get { return authority; } }
        /// <summary>
        /// 系统管理用户拥有全部权限；其余用户取 Authority 中该名称的权限，没有则为 None。
        /// </summary>
        public EnumAuthority GetAuthority(Enum item) { return GetAuthority(item.ToString()); }
        public EnumAuthority GetAuthority(string name)
        {
            // Only Flag 操作员 short-circuits to 删除, the highest level, whatever the dictionary
            // holds; every other kind, 系统管理用户 included, goes through the lookup.
            if (flag == EnumFlag.操作员) return EnumAuthority.删除;
            EnumAuthority a;
            // A null name, or a name with no entry, gives None, the lowest level.
            return name != null && authority.TryGetValue(name, out a) ? a : EnumAuthority.None;
        }
        /// <summary>
        /// 保存格式：名称=值;名称=值
        /// </summary>
        private string AuthorityText()
        {
            // Each entry becomes name=number, so Edit on Sales and ReadOnly on POS give
            // "Sales=2;POS=1"; an empty dictionary gives an empty string.
            return string.Join(";", authority.Select(f => f.Key + "=" + (int)f.Value));
        }
        private void ParseAuthority(string text)
        {
            // Clears first, so an empty or null text leaves the user with no entries rather than
            // old ones.
            authority.Clear();
            if (string.IsNullOrEmpty(text)) return;
            foreach (var item in text.Split(';'))
            {
                // The last '=' splits the name from the level, so a name containing '=' keeps
                // everything before the final one.
                var i = item.LastIndexOf('=');
                int level;
                // An entry needs a non-empty name and an integer level. For example, "A=2;B=x;=3"
                // keeps only A at Edit, and a repeated name keeps its last level.
                if (i > 0 && int.TryParse(item.Substring(i + 1), out level))
                    authority[item.Substring(0, i)] = (EnumAuthority)level;
            }
        }
        #endregion

        #region 查询
        /// <summary>
        /// The left join keeps users without a group, whose _GroupSName is then null; the trailing
        /// space lets callers append "where" directly.
        /// </summary>
        private const string selectHeader = "select u.*,g.Name as _GroupSName from UserS u left join GroupS g on g.Id=u.GroupSId ";

        /// <summary>
        /// 账号与密码都相符的启用用户，否则为 null。
        /// </summary>
        public static UserS GetObject(string account, string password)
        {
            // A null password is matched as an empty string, and only users with Enable 0 can
            // match. When no row matches, RowToClass turns the missing row into null.
            return RowToClass(SQLdata.GetDataRow(selectHeader + "where u.UserNO=@p0 and u.Password=@p1 and u.Enable=0", new object[] { account, password ?? string.Empty }));
        }
        public static UserS GetObject(long id)
        {
            // No Enable filter is applied, so a voided or stopped user can still be loaded by Id.
            return RowToClass(SQLdata.GetDataRow(selectHeader + "where u.Id=@p0", new object[] { id }));
        }
        /// <summary>
        /// 可登录主程序的启用用户：系统管理用户与操作员。
        /// </summary>
        public static ObservableCollection<UserS> GetLoginUserForDrateNo()
        {
            // Covers both kinds that log into the main program, with Enable 0 only.
            return ToList(SQLdata.GetDataRows(selectHeader + "where u.Enable=0 and (u.Flag=@p0 or u.Flag=@p1) order by u.Id",
                new object[] { (long)EnumFlag.操作员, (long)EnumFlag.系统管理用户 }));
        }
        /// <summary>
        /// 可登录 POS 的启用收银员。
        /// </summary>
        public static ObservableCollection<UserS> GetLoginUserForPos(string posNO)
        {
            // Sorted by user number rather than by Id.
            return ToList(SQLdata.GetDataRows(selectHeader + "where u.Enable=0 and u.Flag=@p0 order by u.UserNO", new object[] { (long)EnumFlag.POS操作员 }));
        }
        /// <summary>
        /// 分类下未作废的用户。
        /// </summary>
        public static ObservableCollection<UserS> GetList(long groupSId)
        {
            // Excludes only voided users, so stopped users (Enable 1) are still listed.
            return ToList(SQLdata.GetDataRows(selectHeader + "where u.GroupSId=@p0 and u.Enable<>2 order by u.Id", new object[] { groupSId }));
        }
        /// <summary>
        /// 指定种类的用户；enable 为 null 时取未作废的全部。
        /// </summary>
        public static ObservableCollection<UserS> GetList(EnumEnable? enable, params EnumFlag[] flags)
        {
            // With no flags the helper's condition is empty and the joining "and" is skipped.
            var where = FormatArrayToIntIncludeOr("u", "Flag", flags);
            if (where.Length > 0) where += " and ";
            where += enable == null ? "u.Enable<>2" : "u.Enable=@p0";
            // The parameter array matches the where clause: it is empty when enable is null, and
            // otherwise holds the state as @p0, so enable 启用 binds 0.
            return ToList(SQLdata.GetDataRows(selectHeader + "where " + where + " order by u.Id", enable == null ? new object[0] : new object[] { (long)enable.Value }));
        }
        /// <summary>
        /// 客商的联系人；不给状态时取未作废的全部。
        /// </summary>
        public static ObservableCollection<UserS> GetListForCorS(long corSId, params EnumEnable[] enable)
        {
            var where = FormatArrayToIntIncludeOr("u", "Enable", enable);
            // The kind is always 客商; when no states are given, every non-voided contact of the
            // CorS is returned.
            return ToList(SQLdata.GetDataRows(selectHeader + "where u.CorSId=@p0 and u.Flag=@p1 and " + (where.Length > 0 ? where : "u.Enable<>2") + " order by u.Id",
                new object[] { corSId, (long)EnumFlag.客商 }));
        }
        private static ObservableCollection<UserS> ToList(DataRowCollection rows)
        {
            var coll = new ObservableCollection<UserS>();
            foreach (DataRow row in rows)
                coll.Add(RowToClass(row));
            return coll;
        }
        private static UserS RowToClass(DataRow row)
        {
            // Lets GetObject return null when no row matched.
            if (row == null) return null;
            // GroupSId, CorSId, Flag and Enable are cast straight to long, so they must not be
            // NULL; a NULL password becomes an empty string.
            var u = new UserS()
            {
                Id = (long)row["Id"],
                userNO = row["UserNO"] as string,
                password = row["Password"] as string ?? string.Empty,
                name = row["Name"] as string,
                phone = row["Phone"] as string,
                address = row["Address"] as string,
                groupSId = (long)row["GroupSId"],
                corSId = (long)row["CorSId"],
                flag = (EnumFlag)(long)row["Flag"],
                enable = (EnumEnable)(long)row["Enable"],
                Note = row["Note"] as string,
                groupSName = row["_GroupSName"] as string,
            };
            // Records the loaded state for the next Validate call.
            u.oldEnable = u.enable;
            // Parsed after the initializer, so the dictionary filled is the one owned by this new
            // object.
            u.ParseAuthority(row["Authority"] as string);
            return u;
        }
        #endregion

        private EnumEnable oldEnable = EnumEnable.启用;
        private string userNO = string.Empty;
        public string UserNO { get { return userNO; } set { userNO = value; NotifyPropertyChanged("UserNO"); } }
        private string password = string.Empty;
        public string Password { get { return password; } set { password = value; } }
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; NotifyPropertyChanged("Name"); } }
        private string phone = string.Empty;
        public string Phone { get { return phone; } set { phone = value; } }
        private string address = string.Empty;
        public string Address { get { return address; } set { address = value; } }
        /// <summary>
        /// New users start at -1 here and in CorSId, and Insert stores that value unless it is set
        /// first.
        /// </summary>
        private long groupSId = -1;
        public long GroupSId { get { return groupSId; } set { groupSId = value; } }
        private long corSId = -1;
        public long CorSId { get { return corSId; } set { corSId = value; } }
        /// <summary>
        /// New users default to 系统管理用户, the kind that logs into the main program.
        /// </summary>
        private EnumFlag flag = EnumFlag.系统管理用户;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        private EnumEnable enable = EnumEnable.启用;
        public EnumEnable Enable { get { return enable; } set { enable = value; } }
        #region 自定义查询字段
        private string groupSName;
        /// <summary>
        /// Filled only from the joined group name in RowToClass, so it is null for new objects and
        /// for users without a group.
        /// </summary>
        public string _GroupSName { get { return groupSName; } }
        /// <summary>
        /// POS 登录框显示的名称：编号 姓名。
        /// </summary>
        public string _LoginName { get { return userNO + " " + name; } }
        #endregion
    }
}
