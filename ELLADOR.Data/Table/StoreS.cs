/*
 * Keeps warehouses and chain shops in StoreS, one table told apart by Flag. Insert and Update
 * validate, then write every column. ZuoFei only sets Enable to 1 and raises CPU's void event.
 * GetList filters by status and kind, GetDefault picks the default warehouse, and both map rows
 * through RowToClass.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 仓库与连锁门店。仓库中只有一个默认仓库（IsDefault）；门店以 ShopFlag 标识。
    /// </summary>
    public sealed class StoreS : DataTableS, IDataTable
    {
        private const string tableName = "StoreS";
        public string TableName { get { return tableName; } }

        public enum EnumFlag { 仓库 = 0, 连锁门店 = 1 }
        /// <summary>
        /// 0 为正常；作废后为 1。
        /// </summary>
        public enum EnumEnable { 未删除 = 0 }

        public EnumDatabaseStatus Insert()
        {
            var s = Validate.VerificationRequiredFields(this);
            if (s != EnumDatabaseStatus.操作成功) return s;
            SQLdata.ExecuteNonQuery("insert into StoreS(Name,Flag,Enable,ShopFlag,IsDefault,Note,Address) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6)",
                new object[] { name, (long)flag, (long)enable, shopFlag, isDefault ? 1L : 0L, Note, address });
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var s = Validate.VerificationRequiredFields(this);
            if (s != EnumDatabaseStatus.操作成功) return s;
            // Placeholders follow array positions, not their order in the text: Id is the seventh
            // value (@p6) and address the eighth (@p7), so the SQL and the array must be changed
            // together.
            SQLdata.ExecuteNonQuery("update StoreS set Name=@p0,Flag=@p1,Enable=@p2,ShopFlag=@p3,IsDefault=@p4,Note=@p5,Address=@p7 where Id=@p6",
                new object[] { name, (long)flag, (long)enable, shopFlag, isDefault ? 1L : 0L, Note, Id, address });
            CPU.ReloadTableListNow(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            // No validation runs. The row is marked 1, which has no named member in EnumEnable, so
            // the in-memory value is set by a cast.
            SQLdata.ExecuteNonQuery("update StoreS set Enable=1 where Id=@p0", new object[] { Id });
            enable = (EnumEnable)1;
            CPU.ZuoFeiEvent(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// isShop 为 null 时取仓库与门店，false 只取仓库，true 只取门店；不给状态时不论状态。
        /// </summary>
        public static ObservableCollection<StoreS> GetList(bool? isShop, params EnumEnable[] enable)
        {
            var where = FormatArrayToIntIncludeOr(null, "Enable", enable);
            // The kind filter is bound to @p0 and is joined to the status condition with and when
            // both exist.
            if (isShop != null) where += (where.Length > 0 ? " and " : "") + "Flag=@p0";
            var coll = new ObservableCollection<StoreS>();
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from StoreS", (where.Length > 0 ? " where " + where : "") + " order by Id",
                new object[] { isShop == true ? (long)EnumFlag.连锁门店 : (long)EnumFlag.仓库 }))
                coll.Add(RowToClass(row));
            return coll;
        }
        /// <summary>
        /// 正常的默认仓库，没有时为 null。
        /// </summary>
        public static StoreS GetDefault()
        {
            // Only warehouses count, not shops, and voided ones are skipped; if several rows are
            // marked default, the lowest Id wins.
            var row = SQLdata.GetDataRow("select * from StoreS where Flag=@p0 and IsDefault=1 and Enable=0 order by Id", new object[] { (long)EnumFlag.仓库 });
            return row == null ? null : RowToClass(row);
        }
        private static StoreS RowToClass(DataRow row)
        {
            return new StoreS()
            {
                Id = (long)row["Id"],
                name = row["Name"] as string,
                flag = (EnumFlag)(long)row["Flag"],
                enable = (EnumEnable)(long)row["Enable"],
                shopFlag = row["ShopFlag"] as string,
                isDefault = RowValue.Bool(row, "IsDefault"),
                Note = row["Note"] as string,
                address = row["Address"] as string,
            };
        }

        private string name = string.Empty;
        /// <summary>
        /// Only Name raises a change notification; the other properties change silently.
        /// </summary>
        public string Name { get { return name; } set { name = value; NotifyPropertyChanged("Name"); } }
        private EnumFlag flag = EnumFlag.仓库;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        private EnumEnable enable = EnumEnable.未删除;
        public EnumEnable Enable { get { return enable; } set { enable = value; } }
        /// <summary>连锁门店标识</summary>
        private string shopFlag = string.Empty;
        public string ShopFlag { get { return shopFlag; } set { shopFlag = value; } }
        private bool isDefault = false;
        public bool IsDefault { get { return isDefault; } set { isDefault = value; } }
        private string address = string.Empty;
        public string Address { get { return address; } set { address = value; } }
    }
}
