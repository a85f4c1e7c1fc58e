/*
 * Reads and writes rows of the UniqueS table, where each row is one value of a basic-data list
 * chosen by Flag. Insert, Update and ZuoFei first pass the object and its last saved state
 * (oldEnable) to Validate. They then write the row, bring oldEnable in line with Enable and notify
 * CPU of the change. Static queries turn rows into objects through RowToClass, which also records
 * the loaded state in oldEnable.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 基础资料的取值：单位、品牌、产地、银行账户、会员类型、会计科目等，以 Flag 区分。
    /// DoubleValue 为银行账户余额等数值，BoolValue 为会员类型是否启用等开关，StringValue 为科目编号等文本。
    /// </summary>
    public sealed class UniqueS : DataTableS, IDataTable
    {
        private const string tableName = "UniqueS";
        /// <summary>
        /// The same name is used in the SQL and passed to GetLastInsertId.
        /// </summary>
        public string TableName { get { return tableName; } }

        /// <summary>
        /// 资料种类，名称与菜单的 DataTableText 名称相同（WorkArea 以 Enum.Parse 取得）；
        /// 5 为支付方式（现金行即其中之一），16 为会员类型；
        /// 数据交换把 0、5、11、12、16、17 带到 POS。
        /// </summary>
        public enum EnumFlag
        {
            计量单位 = 0,
            区域 = 1,
            客户性质 = 2,
            发票定义 = 3,
            会计科目 = 4,
            支付方式 = 5,
            维修对象 = 6,
            维修类型 = 7,
            客户提供资料 = 8,
            服务评价 = 9,
            回访反馈 = 10,
            产地 = 11,
            品牌 = 12,
            服务级别定义 = 13,
            房间类型 = 14,
            公寓固定费用 = 15,
            会员分类 = 16,
            货架 = 17,
            行 = 18,
            公寓仪表费用 = 19,
            标记 = 20,
            任务类型 = 21,
            任务阶段名称 = 22,
            LinkManS = 23, ProductTypeS = 24, 商品校验 = 25, CheckResultS = 26, MeiYeMoney = 27, DiaoDianMoney = 28,
            PCMoney = 29, CaiWuS = 30, PayItemS = 33,
        }
        /// <summary>
        /// 0 为普通；作废后为 1。
        /// </summary>
        public enum EnumEnable { 普通 = 0 }
        /// <summary>
        /// 会计科目的种类，值为科目编号的首位数字。
        /// </summary>
        public enum EnumKeMuType { 其它收入 = 3, 其它费用 = 4 }

        public UniqueS() { }
        /// <summary>
        /// Sets the kind for a new row. Flag has no setter and Update never writes it, so the kind
        /// is fixed once the row is inserted.
        /// </summary>
        public UniqueS(EnumFlag flag) { this.flag = flag; }

        public EnumDatabaseStatus Insert()
        {
            // oldEnable is the state as last saved or loaded, so Validate sees both that state and
            // the current Enable.
            var s = Validate.VerificationRequiredFields(this, (long)oldEnable);
            if (s != EnumDatabaseStatus.操作成功) return s;
            // BoolValue is stored as 1 or 0, and the values follow the column list from @p0 to
            // @p6.
            SQLdata.ExecuteNonQuery("insert into UniqueS(Name,Flag,Enable,DoubleValue,BoolValue,StringValue,Note) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6)",
                new object[] { name, (long)flag, (long)enable, doubleValue, boolValue ? 1L : 0L, stringValue, Note });
            this.Id = SQLdata.GetLastInsertId(tableName);
            // Brought in line only after the write, so a failed validation leaves the saved state
            // unchanged.
            oldEnable = enable;
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var s = Validate.VerificationRequiredFields(this, (long)oldEnable);
            if (s != EnumDatabaseStatus.操作成功) return s;
            SQLdata.ExecuteNonQuery("update UniqueS set Name=@p0,Enable=@p1,DoubleValue=@p2,BoolValue=@p3,StringValue=@p4,Note=@p5 where Id=@p6",
                new object[] { name, (long)enable, doubleValue, boolValue ? 1L : 0L, stringValue, Note, Id });
            oldEnable = enable;
            CPU.ReloadTableListNow(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 作废：Enable 置为 1。现金账户不可作废（见 Validate）。
        /// </summary>
        public EnumDatabaseStatus ZuoFei()
        {
            // Validation runs before the write, so Validate still sees the state from before
            // voiding.
            var s = Validate.VerificationRequiredFields(this, (long)oldEnable);
            if (s != EnumDatabaseStatus.操作成功) return s;
            // Only Enable is written; any other unsaved edits on the object stay unsaved.
            SQLdata.ExecuteNonQuery("update UniqueS set Enable=1 where Id=@p0", new object[] { Id });
            // Both values become 1, a state with no named EnumEnable member, so later validation
            // sees the row as voided.
            enable = oldEnable = (EnumEnable)1;
            CPU.ZuoFeiEvent(this);
            return EnumDatabaseStatus.操作成功;
        }

        /// <summary>
        /// 不给状态时不论状态。
        /// </summary>
        public static ObservableCollection<UniqueS> GetList(EnumFlag flag, params EnumEnable[] enable)
        {
            // When no state is given the helper's condition is empty and the query filters on Flag
            // alone; otherwise the Enable condition is joined on with "and".
            var where = FormatArrayToIntIncludeOr(null, "Enable", enable);
            return ToList(SQLdata.GetDataRows(tableName, "* from UniqueS", "where Flag=@p0" + (where.Length > 0 ? " and " + where : "") + " order by Id",
                new object[] { (long)flag }));
        }
        /// <summary>
        /// 某一种类的会计科目（科目编号以该种类的数字开头），按编号排列；includeDisabled 为 false 时只取正常的科目。
        /// </summary>
        public static ObservableCollection<UniqueS> GetListForKeMu(bool includeDisabled, EnumKeMuType type)
        {
            // The type's number plus "%" becomes the LIKE pattern, so 其它费用 (4) gives "4%" and
            // matches codes such as "4101". Sorting is by the code as text, so "4101" comes before
            // "42".
            return ToList(SQLdata.GetDataRows("select * from UniqueS where Flag=@p0 and StringValue like @p1" + (includeDisabled ? "" : " and Enable=0") + " order by StringValue",
                new object[] { (long)EnumFlag.会计科目, (int)type + "%" }));
        }
        private static ObservableCollection<UniqueS> ToList(DataRowCollection rows)
        {
            var coll = new ObservableCollection<UniqueS>();
            foreach (DataRow row in rows)
                coll.Add(RowToClass(row));
            return coll;
        }
        /// <summary>
        /// Flag and Enable are read as long before the enum cast, so those columns must come back
        /// as 64-bit integers.
        /// </summary>
        private static UniqueS RowToClass(DataRow row)
        {
            var u = new UniqueS()
            {
                Id = (long)row["Id"],
                name = row["Name"] as string,
                flag = (EnumFlag)(long)row["Flag"],
                enable = (EnumEnable)(long)row["Enable"],
                doubleValue = RowValue.Double(row, "DoubleValue"),
                boolValue = RowValue.Bool(row, "BoolValue"),
                stringValue = row["StringValue"] as string,
                Note = row["Note"] as string,
            };
            // Records the stored state so the next Validate call compares against it.
            u.oldEnable = u.enable;
            return u;
        }

        private EnumEnable oldEnable = EnumEnable.普通;
        private string name = string.Empty;
        /// <summary>
        /// Only Name raises a change notification; the other setters do not.
        /// </summary>
        public string Name { get { return name; } set { name = value; NotifyPropertyChanged("Name"); } }
        private EnumFlag flag;
        public EnumFlag Flag { get { return flag; } }
        private EnumEnable enable = EnumEnable.普通;
        public EnumEnable Enable { get { return enable; } set { enable = value; } }
        private double doubleValue = 0;
        public double DoubleValue { get { return doubleValue; } set { doubleValue = value; } }
        private bool boolValue = false;
        public bool BoolValue { get { return boolValue; } set { boolValue = value; } }
        private string stringValue = string.Empty;
        public string StringValue { get { return stringValue; } set { stringValue = value; } }
        #region 自定义查询字段
        /// <summary>科目的显示名称：编号 名称</summary>
        public string _Name { get { return stringValue + " " + name; } }
        #endregion
    }
}
