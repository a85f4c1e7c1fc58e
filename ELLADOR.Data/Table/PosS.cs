/*
 * Registers POS terminals by machine number, each with a store, a kind and an Enable state.
 * GetOrInsert looks a number up and registers it in the default store when it is absent. Insert
 * chooses the starting state from the PosShenHe setting. Later state changes go through UpdateTo,
 * which ZuoFei uses to disable a machine. oldEnable mirrors the state last read or written and is
 * passed to validation.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// POS 机器（收银台）：机器号、所属仓库与状态。
    /// </summary>
    public sealed class PosS : DataTableS, IDataTable
    {
        public enum EnumEnable { 普通 = 0, 需审核 = 1, 停用 = 2 }
        public enum EnumFlag { 零售 = 0, 餐饮 = 1 }
        /// <summary>POS 端的功能权限，由 UserS.GetAuthority 查询。</summary>
        public enum EnumAuthority { 系统管理, 系统设置, 挂单, 退货 }

        private const string tableName = "PosS";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// 0 before any save, which equals 普通.
        /// </summary>
        private long oldEnable = 0;

        /// <summary>
        /// 新机器在系统设置 PosShenHe 打开时须审核后才能使用。
        /// </summary>
        public EnumDatabaseStatus Insert()
        {
            // Overrides any state the caller set. Example: with PosShenHe on, a new machine starts
            // as 需审核.
            enable = SysConfig.SysConfigParams.PosShenHe ? EnumEnable.需审核 : EnumEnable.普通;
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // The values are bound in the same order as the column list.
            SQLdata.ExecuteNonQuery("insert into PosS(PosNO,StoreSId,Flag,Enable,Note) values(@p0,@p1,@p2,@p3,@p4)",
                new object[] { posNO, storeSId, (long)flag, (long)enable, Note });
            this.Id = SQLdata.GetLastInsertId(tableName);
            // The saved state becomes the validation baseline.
            oldEnable = (long)enable;
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus UpdateTo(EnumEnable value)
        {
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Only Enable is written, and unlike Insert no CPU call follows.
            SQLdata.ExecuteNonQuery("update PosS set Enable=@p0 where Id=@p1", new object[] { (long)value, Id });
            enable = value;
            oldEnable = (long)value;
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            // Disabling keeps the row, so the machine number stays registered.
            return UpdateTo(EnumEnable.停用);
        }
        public static PosS GetObject(string posNO)
        {
            // RowToClass turns a null row into null.
            return RowToClass(SQLdata.GetDataRow("select * from PosS where PosNO=@p0", new object[] { posNO }));
        }
        /// <summary>
        /// 本机的机器：机器号未登记时在默认仓库登记（见 Insert），登记失败或没有机器号时为 null。
        /// </summary>
        public static PosS GetOrInsert(string posNO)
        {
            var pos = GetObject(posNO);
            // An empty number returns the lookup result without registering anything.
            if (pos != null || string.IsNullOrEmpty(posNO)) return pos;
            var store = StoreS.GetDefault();
            // Without a default store, StoreSId stays -1 and is left for validation to judge.
            pos = new PosS { posNO = posNO, storeSId = store == null ? -1 : store.Id };
            // A failed insert gives null, the same result as an empty machine number.
            return pos.Insert() == EnumDatabaseStatus.操作成功 ? pos : null;
        }
        /// <summary>
        /// 给定状态的机器；不给状态时取全部。
        /// </summary>
        public static ObservableCollection<PosS> GetList(params EnumEnable[] enables)
        {
            var coll = new ObservableCollection<PosS>();
            // No states given yields an empty condition, so there is no where clause and every
            // machine is returned in PosNO order.
            var where = FormatArrayToIntIncludeOr(tableName, "Enable", enables);
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from PosS", (where.Length == 0 ? "" : " where " + where) + " order by PosNO", new object[0]))
                coll.Add(RowToClass(row));
            return coll;
        }
        private static PosS RowToClass(DataRow row)
        {
            if (row == null) return null;
            var p = new PosS
            {
                Id = (long)row["Id"],
                posNO = row["PosNO"] as string,
                storeSId = (long)row["StoreSId"],
                flag = (EnumFlag)(long)row["Flag"],
                enable = (EnumEnable)(long)row["Enable"],
                Note = row["Note"] as string,
            };
            // Without this, validation on a loaded machine would compare against 0.
            p.oldEnable = (long)p.enable;
            return p;
        }

        private string posNO = string.Empty;
        public string PosNO { get { return posNO; } set { posNO = value; } }
        private long storeSId = -1;
        public long StoreSId { get { return storeSId; } set { storeSId = value; } }
        private EnumFlag flag = EnumFlag.零售;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        private EnumEnable enable = EnumEnable.普通;
        public EnumEnable Enable { get { return enable; } }
    }
}
