/*
 * Keeps classification trees for several kinds of records in one table, told apart by Flag and
 * linked to a parent through GroupSId. Insert, Update and ZuoFei each write the row and then
 * notify CPU, each through a different call. oldEnable holds the status last read or written and
 * is what Validate checks against; every write path brings it back in step with enable. GetList
 * filters by kind and, optionally, by status, in Id order.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 分类树：操作员、客商、商品与设备的分类。GroupSId 为上级分类，-1 为根。
    /// </summary>
    public sealed class GroupS : DataTableS, IDataTable
    {
        private const string tableName = "GroupS";
        public string TableName { get { return tableName; } }

        /// <summary>
        /// 分类的种类，名称与菜单的 DataTableText 名称相同（WorkArea 以 Enum.Parse 取得）；数据交换把 Flag=0 或 1 的分类带到 POS。
        /// </summary>
        public enum EnumFlag
        {
            /// <summary>
            /// These numbers are what the Flag column stores, so changing one would reassign
            /// existing rows to another kind.
            /// </summary>
            商品分类 = 0,
            客商分类 = 1,
            操作员分类 = 2,
            设备分类 = 3,
        }
        /// <summary>
        /// 0 为普通；作废后为 1。
        /// </summary>
        public enum EnumEnable { 普通 = 0 }

        public GroupS() { }
        /// <summary>
        /// Flag has no setter, so the kind is fixed here or on loading, and Update never writes
        /// Flag.
        /// </summary>
        public GroupS(EnumFlag flag) { this.flag = flag; }

        public EnumDatabaseStatus Insert()
        {
            var s = Validate.VerificationRequiredFields(this, (long)oldEnable);
            if (s != EnumDatabaseStatus.操作成功) return s;
            SQLdata.ExecuteNonQuery("insert into GroupS(Name,Flag,Enable,GroupSId,UploadFile,Note) values(@p0,@p1,@p2,@p3,@p4,@p5)",
                new object[] { name, (long)flag, (long)enable, groupSId, uploadFile, Note });
            this.Id = SQLdata.GetLastInsertId(tableName);
            oldEnable = enable;
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var s = Validate.VerificationRequiredFields(this, (long)oldEnable);
            if (s != EnumDatabaseStatus.操作成功) return s;
            SQLdata.ExecuteNonQuery("update GroupS set Name=@p0,Enable=@p1,GroupSId=@p2,UploadFile=@p3,Note=@p4 where Id=@p5",
                new object[] { name, (long)enable, groupSId, uploadFile, Note, Id });
            oldEnable = enable;
            // Update asks CPU to reload its lists at once instead of sending an update notice.
            CPU.ReloadTableListNow(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 作废：Enable 置为 1，之后按启用状态取的列表不再含它。
        /// </summary>
        public EnumDatabaseStatus ZuoFei()
        {
            // No validation step runs here: the row is voided whatever its stored status.
            SQLdata.ExecuteNonQuery("update GroupS set Enable=1 where Id=@p0", new object[] { Id });
            // Both fields change together, so a later Insert or Update validates against the
            // voided state.
            enable = oldEnable = (EnumEnable)1;
            CPU.ZuoFeiEvent(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// enable 为 null 时不论状态。
        /// </summary>
        public static ObservableCollection<GroupS> GetList(EnumFlag flag, EnumEnable? enable)
        {
            var coll = new ObservableCollection<GroupS>();
            // A null enable drops the status condition, so voided groups are included.
            var rows = enable == null
                ? SQLdata.GetDataRows(tableName, "* from GroupS", "where Flag=@p0 order by Id", new object[] { (long)flag })
                : SQLdata.GetDataRows(tableName, "* from GroupS", "where Flag=@p0 and Enable=@p1 order by Id", new object[] { (long)flag, (long)enable.Value });
            foreach (DataRow row in rows)
                coll.Add(RowToClass(row));
            return coll;
        }
        private static GroupS RowToClass(DataRow row)
        {
            var g = new GroupS()
            {
                Id = (long)row["Id"],
                name = row["Name"] as string,
                flag = (EnumFlag)(long)row["Flag"],
                enable = (EnumEnable)(long)row["Enable"],
                groupSId = (long)row["GroupSId"],
                uploadFile = row["UploadFile"] as string,
                Note = row["Note"] as string,
            };
            // The loaded status becomes the baseline for the next validated write.
            g.oldEnable = g.enable;
            return g;
        }

        private EnumEnable oldEnable = EnumEnable.普通;
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; NotifyPropertyChanged("Name"); } }
        private EnumFlag flag;
        public EnumFlag Flag { get { return flag; } }
        private EnumEnable enable = EnumEnable.普通;
        public EnumEnable Enable { get { return enable; } set { enable = value; } }
        private long groupSId = -1;
        public long GroupSId { get { return groupSId; } set { groupSId = value; NotifyPropertyChanged("GroupSId"); } }
        private string uploadFile = string.Empty;
        public string UploadFile { get { return uploadFile; } set { uploadFile = value; } }
    }
}
