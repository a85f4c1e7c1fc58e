/*
 * Maintains customers, suppliers, members and logistics firms in the CorS table, together with
 * contact people kept as UserS rows linked by CorSId. Each write validates against oldEnable, the
 * status last loaded or saved. Insert and UpdateCorSInfo save the contacts once the Id is known.
 * Insert then calls CPU.Insert, Update calls CPU.ReloadTableListNow, and ZuoFei sets Enable to 1
 * and calls CPU.ZuoFeiEvent. Queries select through one joined header and map rows with
 * RowToClass, which also records oldEnable.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 客商：客户、供应商、会员与物流公司。Money 为往来余额，VipRemainIntegral 为会员积分，两者由 CPU 维护。
    /// </summary>
    public sealed class CorS : DataTableS, IDataTable
    {
        private const string tableName = "CorS";
        public string TableName { get { return tableName; } }

        /// <summary>
        /// 客商种类；会员是 VipUsed=1 的客户。
        /// </summary>
        public enum EnumFlag
        {
            /// <summary>
            /// Stored as the integer value: writes and the GetWuLiuList filter cast the flag to
            /// long, and RowToClass casts the column back.
            /// </summary>
            客户 = 0,
            供应商 = 1,
            客户和供应商 = 2,
            物流公司 = 3,
        }
        /// <summary>
        /// 0 为正常；作废后为 1。
        /// </summary>
        public enum EnumEnable { 作用中 = 0 }

        #region 写入
        public EnumDatabaseStatus Insert()
        {
            // oldEnable, not enable, is given to validation, so the check uses the status as
            // saved.
            var s = Validate.VerificationRequiredFields(this, (long)oldEnable);
            if (s != EnumDatabaseStatus.操作成功) return s;
            SQLdata.ExecuteNonQuery("insert into CorS(Code,Name,GroupSId,Flag,Enable,Tel,Address,AreaSId,KeHuXingZhi,VipUsed,VipNO,VipUniqueSId,VipDateStart,VipDateEnd,Note)" +
                " values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14)", Values());
            this.Id = SQLdata.GetLastInsertId(tableName);
            // After the insert, the saved status equals the in-memory one.
            oldEnable = enable;
            // Runs after Id is assigned, so each new contact is linked to the new row.
            SaveContacts();
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var s = Validate.VerificationRequiredFields(this, (long)oldEnable);
            if (s != EnumDatabaseStatus.操作成功) return s;
            // Id is appended after the fifteen values, so it binds to @p15 in the where clause.
            var values = new System.Collections.Generic.List<object>(Values()) { Id };
            SQLdata.ExecuteNonQuery("update CorS set Code=@p0,Name=@p1,GroupSId=@p2,Flag=@p3,Enable=@p4,Tel=@p5,Address=@p6,AreaSId=@p7,KeHuXingZhi=@p8," +
                "VipUsed=@p9,VipNO=@p10,VipUniqueSId=@p11,VipDateStart=@p12,VipDateEnd=@p13,Note=@p14 where Id=@p15", values.ToArray());
            oldEnable = enable;
            // Update refreshes through ReloadTableListNow and does not save contacts.
            CPU.ReloadTableListNow(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 保存名称、电话、地址、区域、客户性质与联系人（新联系人插入，原有的更新）。
        /// </summary>
        public EnumDatabaseStatus UpdateCorSInfo()
        {
            var s = Validate.VerificationRequiredFields(this, (long)oldEnable);
            if (s != EnumDatabaseStatus.操作成功) return s;
            // Only these five columns are touched; code, flag, group, status and member fields
            // keep their stored values.
            SQLdata.ExecuteNonQuery("update CorS set Name=@p0,Tel=@p1,Address=@p2,AreaSId=@p3,KeHuXingZhi=@p4 where Id=@p5",
                new object[] { name, tel, address, areaSId, keHuXingZhi, Id });
            return SaveContacts();
        }
        private EnumDatabaseStatus SaveContacts()
        {
            // A null field means AllContact was never read, so no contacts were loaded or edited
            // and none are written.
            if (allContact == null) return EnumDatabaseStatus.操作成功;
            foreach (var u in allContact)
            {
                // Every contact is rebound to this customer and given the 客商 flag before saving,
                // whatever it held before.
                u.CorSId = Id;
                u.Flag = UserS.EnumFlag.客商;
                // Id -1 means not yet saved, so Insert runs; otherwise Update. The first failure
                // returns at once, and contacts already saved stay saved.
                var s = u.Id == -1 ? u.Insert() : u.Update();
                if (s != EnumDatabaseStatus.操作成功) return s;
            }
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            // There is no validation or status check: the row is marked with status 1 rather than
            // deleted, and a second call writes 1 again.
            SQLdata.ExecuteNonQuery("update CorS set Enable=1 where Id=@p0", new object[] { Id });
            enable = oldEnable = (EnumEnable)1;
            CPU.ZuoFeiEvent(this);
            return EnumDatabaseStatus.操作成功;
        }
        private object[] Values()
        {
            // Bools and enums become longs. Dates go through SqlParts.Date, including the
            // DateTime.MinValue default of an unset membership.
            return new object[] { code, name, groupSId, (long)flag, (long)enable, tel, address, areaSId, keHuXingZhi, vipUsed ? 1L : 0L, vipNO, vipUniqueSId,
                SqlParts.Date(vipDateStart), SqlParts.Date(vipDateEnd), Note };
        }
        /// <summary>
        /// 会员卡号为空，或已被其它客商使用。
        /// </summary>
        public bool IsVipNOExist(string vipNO)
        {
            // A null or empty number counts as taken, so callers treat it as unusable.
            if (string.IsNullOrEmpty(vipNO)) return true;
            // Excluding its own Id lets a customer keep its card number on re-save. A new customer
            // (Id -1) is compared with every row.
            return SQLdata.ExecuteScalar("select Id from CorS where VipNO=@p0 and Id<>@p1", new object[] { vipNO, Id }) != null;
        }
        #endregion

        #region 查询
        /// <summary>
        /// The left join keeps a customer without a matching member category, with a null
        /// _VipUniqueSName. The trailing space lets a where clause follow directly.
        /// </summary>
        private const string header = "CorS.*,UniqueS.Name as _VipUniqueSName from CorS left join UniqueS on UniqueS.Id=CorS.VipUniqueSId ";
        private const string search = "(CorS.Name like @p0 or CorS.Code like @p0 or CorS.Tel like @p0 or CorS.PinYinL like @p0 or CorS.PinYinS like @p0)";

        public static CorS GetObject(long id)
        {
            var rows = SQLdata.GetDataRows("select " + header + "where CorS.Id=@p0", new object[] { id });
            // No matching row gives null rather than an exception.
            return rows.Count == 0 ? null : RowToClass(rows[0]);
        }
        /// <summary>
        /// 按名称、编号、电话或拼音查找；groupSId 为 null 时不论分类。
        /// </summary>
        public static ObservableCollection<CorS> GetList(string searchText, long? groupSId, EnumEnable enable, params EnumFlag[] flags)
        {
            // Placeholders are fixed by position: @p0 is the search pattern, @p1 the status, @p2
            // the group. All three values are always passed even when a clause is absent; with no
            // search text the pattern is just %%.
            var where = "where CorS.Enable=@p1";
            if (!string.IsNullOrEmpty(searchText)) where += " and " + search;
            if (groupSId != null) where += " and CorS.GroupSId=@p2";
            // Empty flags add no flag condition.
            var f = FormatArrayToIntIncludeOr(tableName, "Flag", flags);
            if (f.Length > 0) where += " and " + f;
            return ToList(SQLdata.GetDataRows("select " + header + where + " order by CorS.Id",
                new object[] { "%" + searchText + "%", (long)enable, groupSId ?? -1L }));
        }
        /// <summary>
        /// 按状态值与种类值取列表（主界面列表，分页读取）。
        /// </summary>
        public static ObservableCollection<CorS> GetList(string searchText, int[] enables, int[] flags)
        {
            // The two helper conditions are joined with and only when both are present. For
            // example, enables {0} with empty flags leaves just the status condition, and when
            // both are empty Query receives an empty string and lists every row.
            var where = FormatArrayToIntIncludeOr(tableName, "Enable", enables);
            var f = FormatArrayToIntIncludeOr(tableName, "Flag", flags);
            if (f.Length > 0) where += (where.Length > 0 ? " and " : "") + f;
            return Query(where, searchText);
        }
        /// <summary>
        /// 正常的会员（主界面列表，分页读取）。
        /// </summary>
        public static ObservableCollection<CorS> GetVipList()
        {
            return Query("CorS.Enable=0 and CorS.VipUsed=1", null);
        }
        /// <summary>
        /// 查找会员：exact 为 true 时按会员卡号精确查找，否则按卡号、名称、电话或拼音模糊查找。
        /// </summary>
        public static ObservableCollection<CorS> GetVipList(string searchText, bool exact)
        {
            // The non-exact path goes through Query, which also matches the member number with
            // like.
            if (!exact) return Query("CorS.Enable=0 and CorS.VipUsed=1", searchText);
            // An exact match on VipNO with no wildcards; an unknown number gives an empty list.
            return ToList(SQLdata.GetDataRows("select " + header + "where CorS.Enable=0 and CorS.VipUsed=1 and CorS.VipNO=@p0 order by CorS.Id",
                new object[] { searchText }));
        }
        /// <summary>
        /// 正常的物流公司。
        /// </summary>
        public static ObservableCollection<CorS> GetWuLiuList()
        {
            // Uses the same three-argument GetDataRows form as Query's unfiltered path, with the
            // flag bound as a long.
            return ToList(SQLdata.GetDataRows(tableName, header, "where CorS.Enable=0 and CorS.Flag=@p0 order by CorS.Id", new object[] { (long)EnumFlag.物流公司 }));
        }
        /// <summary>
        /// 客商的往来余额，找不到时为 0。
        /// </summary>
        public static double GetMoney(long corSId)
        {
            var balance = SQLdata.ExecuteScalar("select Money from CorS where Id=@p0", new object[] { corSId });
            return balance == null || balance is DBNull ? 0 : Convert.ToDouble(balance);
        }
        /// <summary>
        /// 没有查找文本时分页读取；有查找文本时（会员卡号、名称、编号、电话、拼音）一次读取。
        /// </summary>
        private static ObservableCollection<CorS> Query(string where, string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
                return ToList(SQLdata.GetDataRows(tableName, header, (where.Length > 0 ? "where " + where : "") + " order by CorS.Id"));
            // search.Substring(1) drops the opening parenthesis so that the member number joins
            // the same or-group. The tail then reads (CorS.VipNO like @p0 or CorS.Name like @p0 or
            // ... CorS.PinYinS like @p0).
            return ToList(SQLdata.GetDataRows("select " + header + "where " + (where.Length > 0 ? where + " and " : "") +
                "(CorS.VipNO like @p0 or " + search.Substring(1) + " order by CorS.Id", new object[] { "%" + searchText + "%" }));
        }
        private static ObservableCollection<CorS> ToList(DataRowCollection rows)
        {
            var coll = new ObservableCollection<CorS>();
            foreach (DataRow row in rows)
                coll.Add(RowToClass(row));
            return coll;
        }
        private static CorS RowToClass(DataRow row)
        {
            // Id, group, flag, status, area and member category are unboxed directly and must be
            // non-null. Money, the member flag, dates and points go through RowValue helpers
            // instead.
            var c = new CorS()
            {
                Id = (long)row["Id"],
                code = row["Code"] as string,
                name = row["Name"] as string,
                groupSId = (long)row["GroupSId"],
                flag = (EnumFlag)(long)row["Flag"],
                enable = (EnumEnable)(long)row["Enable"],
                tel = row["Tel"] as string,
                address = row["Address"] as string,
                areaSId = (long)row["AreaSId"],
                keHuXingZhi = row["KeHuXingZhi"] as string,
                money = RowValue.Double(row, "Money"),
                vipUsed = RowValue.Bool(row, "VipUsed"),
                vipNO = row["VipNO"] as string,
                vipUniqueSId = (long)row["VipUniqueSId"],
                vipDateStart = RowValue.Date(row, "VipDateStart"),
                vipDateEnd = RowValue.Date(row, "VipDateEnd"),
                vipRemainIntegral = RowValue.Double(row, "VipRemainIntegral"),
                vipUniqueSName = row["_VipUniqueSName"] as string,
                Note = row["Note"] as string,
            };
            // Marks the loaded status as the saved one for later validation.
            c.oldEnable = c.enable;
            return c;
        }
        #endregion

        /// <summary>
        /// The status as last read or written, kept apart from enable so that validation compares
        /// against the database state.
        /// </summary>
        private EnumEnable oldEnable = EnumEnable.作用中;
        private string code = string.Empty;
        /// <summary>
        /// Only Code, Name, Tel and Address raise property change notifications; the other setters
        /// do not.
        /// </summary>
        public string Code { get { return code; } set { code = value; NotifyPropertyChanged("Code"); } }
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; NotifyPropertyChanged("Name"); } }
        private long groupSId = -1;
        public long GroupSId { get { return groupSId; } set { groupSId = value; } }
        private EnumFlag flag = EnumFlag.客户;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        private EnumEnable enable = EnumEnable.作用中;
        public EnumEnable Enable { get { return enable; } set { enable = value; } }
        private string tel = string.Empty;
        public string Tel { get { return tel; } set { tel = value; NotifyPropertyChanged("Tel"); } }
        private string address = string.Empty;
        public string Address { get { return address; } set { address = value; NotifyPropertyChanged("Address"); } }
        /// <summary>区域（UniqueS 单区域）</summary>
        private long areaSId = -1;
        public long AreaSId { get { return areaSId; } set { areaSId = value; } }
        /// <summary>客户性质：以逗号分隔的 UniqueS（范围）Id</summary>
        private string keHuXingZhi = string.Empty;
        public string KeHuXingZhi { get { return keHuXingZhi; } set { keHuXingZhi = value; } }
        private double money = 0;
        /// <summary>
        /// Read-only and set only from a loaded row, so the in-memory value does not change after
        /// writes made here.
        /// </summary>
        public double Money { get { return money; } }
        private bool vipUsed = false;
        public bool VipUsed { get { return vipUsed; } set { vipUsed = value; } }
        private string vipNO = string.Empty;
        public string VipNO { get { return vipNO; } set { vipNO = value; } }
        /// <summary>会员类型（UniqueS 会员分类）</summary>
        private long vipUniqueSId = -1;
        public long VipUniqueSId { get { return vipUniqueSId; } set { vipUniqueSId = value; } }
        /// <summary>
        /// MinValue marks an unset member date and is written through SqlParts.Date like any other
        /// date.
        /// </summary>
        private DateTime vipDateStart = DateTime.MinValue;
        public DateTime VipDateStart { get { return vipDateStart; } set { vipDateStart = value; } }
        private DateTime vipDateEnd = DateTime.MinValue;
        public DateTime VipDateEnd { get { return vipDateEnd; } set { vipDateEnd = value; } }
        private double vipRemainIntegral = 0;
        public double VipRemainIntegral { get { return vipRemainIntegral; } }
        private ObservableCollection<UserS> allContact;
        /// <summary>联系人，首次读取时载入</summary>
        public ObservableCollection<UserS> AllContact
        {
            // A new customer (Id -1) gets an empty list, while a saved one loads its contacts
            // once. SaveContacts then writes that same collection.
            get { return allContact ?? (allContact = Id == -1 ? new ObservableCollection<UserS>() : UserS.GetListForCorS(Id)); }
        }
        #region 自定义查询字段
        private string vipUniqueSName;
        /// <summary>
        /// Filled only from the join column in header, so it is null for an object that was not
        /// loaded.
        /// </summary>
        public string _VipUniqueSName { get { return vipUniqueSName; } }
        #endregion
    }
}
