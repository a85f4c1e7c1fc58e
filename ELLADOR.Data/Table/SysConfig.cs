/*
 * Keeps the program's one row of system parameters in memory and maps it to and from the SysConfig
 * table. The static SysConfigParams property loads the row once per database configuration and
 * caches it. Insert and Update build their SQL from the columns array and bind Values() by
 * position, so the two must keep the same order and length (39 entries each). Module switches live
 * in a per-instance list, written to the Model column as the comma-joined numbers of the used
 * modules and read back by RowToClass. The Use… properties read that list directly, so they show
 * unsaved changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 系统参数：数据库中唯一的一行，由 SQLdata.InitDb 建立。
    /// </summary>
    public sealed class SysConfig : DataTableS
    {
        private const string tableName = "SysConfig";

        /// <summary>
        /// 系统模块。
        /// </summary>
        public enum EnumModel
        {
            Message = 0, Purchase = 1, Store = 2, Sales = 3, POS = 4, AfterSaleService = 5,
            Money = 6, Car = 7, Home = 8, ITdb = 9, Project = 10, WuLiu = 11, Report = 12,
        }
        /// <summary>
        /// 修改他人录入的数据：0 不限制，1 同部门，2 仅本人（见 DataTableS.HaveAuthority）。
        /// </summary>
        public enum EnumEditMode { Entry = 0, Model = 1, Power = 2 }

        /// <summary>
        /// 一个系统模块及其是否启用；MenuShow 为是否在顶部菜单中显示。
        /// </summary>
        public sealed class Model
        {
            /// <summary>
            /// Only code in this class can create a Model, and each SysConfig builds its own
            /// thirteen, one per EnumModel member.
            /// </summary>
            internal Model(EnumModel modelText, bool used) { ModelText = modelText; Used = used; }
            public EnumModel ModelText { get; private set; }
            public bool Used { get; set; }
            /// <summary>
            /// Only the WuLiu module is kept off the top menu; every other module shows, whether it
            /// is used or not.
            /// </summary>
            public bool MenuShow { get { return ModelText != EnumModel.WuLiu; } }
        }

        /// <summary>
        /// Cached instance shared by all callers; Insert clears it so the next read reloads.
        /// </summary>
        private static SysConfig sysConfigParams;
        /// <summary>
        /// The configuration the cache was loaded for; it is set only after a row was actually
        /// read, so a default instance never counts as loaded.
        /// </summary>
        private static SQLdata.SqlString loadedFor;
        /// <summary>
        /// 当前数据库的参数行，首次读取时载入并缓存；换了数据库连接会重新载入。行尚不存在时给出默认值且不缓存。
        /// </summary>
        public static SysConfig SysConfigParams
        {
            get
            {
                // Reloads when nothing is cached, or when SQLdata.SqlConfig no longer equals the
                // configuration of the last load, as judged by the != of SQLdata.SqlString.
                if (sysConfigParams == null || loadedFor != SQLdata.SqlConfig)
                {
                    // With no configuration no query runs; otherwise the row with the lowest Id is
                    // taken, so any further rows are ignored.
                    var row = SQLdata.SqlConfig == null ? null : SQLdata.GetDataRow("select * from SysConfig order by Id", new object[0]);
                    // Before the row exists, each read builds a fresh default object with all
                    // modules used and leaves loadedFor unchanged. The next read therefore queries
                    // again, and changes made to a default object are not kept.
                    if (row == null) return sysConfigParams = new SysConfig();
                    sysConfigParams = RowToClass(row);
                    // Recorded only here, so a later read under the same configuration returns the
                    // cached object without a query.
                    loadedFor = SQLdata.SqlConfig;
                }
                return sysConfigParams;
            }
        }

        public EnumDatabaseStatus Insert()
        {
            // Column i is bound to @pi, so with 39 columns the parameters run from @p0 to @p38 and
            // take their values in order from Values().
            SQLdata.ExecuteNonQuery("insert into SysConfig(" + string.Join(",", columns) + ") values(" +
                string.Join(",", columns.Select((f, i) => "@p" + i)) + ")", Values());
            // Id must be set before Update or UpdateLastLoginDate, which both filter on it.
            this.Id = SQLdata.GetLastInsertId(tableName);
            // Drops the cache so the next SysConfigParams read loads the row just written;
            // loadedFor may already match, so clearing the object is what forces the reload.
            sysConfigParams = null;
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            // The Id is appended after the 39 column values, so it is bound as @p39, the number
            // given by columns.Length.
            var values = Values().ToList();
            values.Add(Id);
            // The cache is not cleared here; SysConfigParams keeps returning the instance it
            // already holds.
            SQLdata.ExecuteNonQuery("update SysConfig set " + string.Join(",", columns.Select((f, i) => f + "=@p" + i)) +
                " where Id=@p" + columns.Length, values.ToArray());
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus UpdateLastLoginDate(DateTime date)
        {
            // The in-memory value is set first so this object matches the row. Only this column is
            // written, and the date goes through SqlParts.Date as it does in Values().
            LastLoginDate = date;
            SQLdata.ExecuteNonQuery("update SysConfig set LastLoginDate=@p0 where Id=@p1", new object[] { SqlParts.Date(date), Id });
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 全部模块，依菜单顺序。Used 的修改在 Update 时保存。
        /// </summary>
        public IEnumerable<Model> AllModel() { return models; }

        /// <summary>
        /// Column names in the order Insert and Update bind them; each needs its value at the same
        /// index in Values().
        /// </summary>
        private static readonly string[] columns = {
            "Ver", "DecimalPlaces", "ScoreValue", "GroupDataCount", "AutoAuditor", "AutoPost", "AutoMoney", "ProductRow", "PrintAfterSaveOrder",
            "MoreCoupons", "CanNotDeleteStoreOrderS", "PosOfflineMode", "CompanyName", "CompanyAddress", "CompanyFax", "CompanyTel",
            "CompanyWebSite", "CompanyEmail", "EditMode", "JieZhuanMode", "JieZhuanRi", "CarUsePaySShenHe", "LastPurchasePrice",
            "NegativeSales", "PosShenHe", "LockQuantityWherePanDian", "CheckBarcode", "RequestTime", "DefaultKaoHeFenShu",
            "WeiBaoAlertDay", "FanXiuHasSale", "CalcMoneyAfterSaleServiceS", "FuKuanAlertDay", "ShouKuanAlertDay", "LastLoginDate",
            "ForceVerificationDate", "UseCarRentS", "Model", "Note" };
        /// <summary>
        /// Booleans are stored as 1 or 0, GroupDataCount is widened to long and the enum is stored
        /// as its number. The Model entry lists the used modules' numbers: with Message, Sales and
        /// Report used it is "0,3,12", and with none used it is an empty string.
        /// </summary>
        private object[] Values()
        {
            return new object[] {
                Ver, DecimalPlaces, ScoreValue, (long)GroupDataCount, B(AutoAuditor), B(AutoPost), B(AutoMoney), B(ProductRow), B(PrintAfterSaveOrder),
                B(MoreCoupons), B(CanNotDeleteStoreOrderS), PosOfflineMode, CompanyName, CompanyAddress, CompanyFax, CompanyTel,
                CompanyWebSite, CompanyEmail, EditMode, JieZhuanMode, JieZhuanRi, B(CarUsePaySShenHe), B(LastPurchasePrice),
                B(NegativeSales), B(PosShenHe), B(LockQuantityWherePanDian), B(CheckBarcode), RequestTime, DefaultKaoHeFenShu,
                WeiBaoAlertDay, B(FanXiuHasSale), Convert.ToInt64(CalcMoneyAfterSaleServiceS), FuKuanAlertDay, ShouKuanAlertDay, SqlParts.Date(LastLoginDate),
                B(ForceVerificationDate), B(UseCarRentS), string.Join(",", models.Where(f => f.Used).Select(f => (int)f.ModelText)), Note };
        }
        /// <summary>
        /// Turns a flag into the 1 or 0 integer stored in the table.
        /// </summary>
        private static long B(bool b) { return b ? 1 : 0; }

        /// <summary>
        /// Expects the row to hold Id and every column named in columns; Id is cast straight to
        /// long.
        /// </summary>
        private static SysConfig RowToClass(DataRow row)
        {
            // A null Model value becomes an empty string, which splits into one empty entry and so
            // matches no module.
            var used = ((row["Model"] as string) ?? string.Empty).Split(',');
            // Starts from a new object, so its module list begins with every module used until the
            // loop below overwrites each flag.
            var c = new SysConfig()
            {
                Id = (long)row["Id"],
                Ver = row["Ver"] as string,
                DecimalPlaces = (int)RowValue.Long(row, "DecimalPlaces"),
                ScoreValue = RowValue.Double(row, "ScoreValue"),
                GroupDataCount = (uint)RowValue.Long(row, "GroupDataCount"),
                AutoAuditor = RowValue.Bool(row, "AutoAuditor"),
                AutoPost = RowValue.Bool(row, "AutoPost"),
                AutoMoney = RowValue.Bool(row, "AutoMoney"),
                ProductRow = RowValue.Bool(row, "ProductRow"),
                PrintAfterSaveOrder = RowValue.Bool(row, "PrintAfterSaveOrder"),
                MoreCoupons = RowValue.Bool(row, "MoreCoupons"),
                CanNotDeleteStoreOrderS = RowValue.Bool(row, "CanNotDeleteStoreOrderS"),
                PosOfflineMode = RowValue.Long(row, "PosOfflineMode"),
                CompanyName = row["CompanyName"] as string,
                CompanyAddress = row["CompanyAddress"] as string,
                CompanyFax = row["CompanyFax"] as string,
                CompanyTel = row["CompanyTel"] as string,
                CompanyWebSite = row["CompanyWebSite"] as string,
                CompanyEmail = row["CompanyEmail"] as string,
                EditMode = RowValue.Long(row, "EditMode"),
                JieZhuanMode = RowValue.Long(row, "JieZhuanMode"),
                JieZhuanRi = RowValue.Long(row, "JieZhuanRi"),
                CarUsePaySShenHe = RowValue.Bool(row, "CarUsePaySShenHe"),
                LastPurchasePrice = RowValue.Bool(row, "LastPurchasePrice"),
                NegativeSales = RowValue.Bool(row, "NegativeSales"),
                PosShenHe = RowValue.Bool(row, "PosShenHe"),
                LockQuantityWherePanDian = RowValue.Bool(row, "LockQuantityWherePanDian"),
                CheckBarcode = RowValue.Bool(row, "CheckBarcode"),
                RequestTime = RowValue.Long(row, "RequestTime"),
                DefaultKaoHeFenShu = RowValue.Double(row, "DefaultKaoHeFenShu"),
                WeiBaoAlertDay = RowValue.Long(row, "WeiBaoAlertDay"),
                FanXiuHasSale = RowValue.Bool(row, "FanXiuHasSale"),
                CalcMoneyAfterSaleServiceS = (AfterSaleServiceS.EnumEnable)(int)RowValue.Long(row, "CalcMoneyAfterSaleServiceS"),
                FuKuanAlertDay = RowValue.Long(row, "FuKuanAlertDay"),
                ShouKuanAlertDay = RowValue.Long(row, "ShouKuanAlertDay"),
                LastLoginDate = RowValue.Date(row, "LastLoginDate"),
                ForceVerificationDate = RowValue.Bool(row, "ForceVerificationDate"),
                UseCarRentS = RowValue.Bool(row, "UseCarRentS"),
                Note = row["Note"] as string,
            };
            // A module counts as used only when its number appears as an exact entry, so "0,3,12"
            // turns on Message, Sales and Report and turns every other module off.
            foreach (var m in c.models)
                m.Used = used.Contains(((int)m.ModelText).ToString());
            return c;
        }

        /// <summary>
        /// 新建的参数行启用全部模块。
        /// </summary>
        private readonly List<Model> models = new[] {
            EnumModel.Message, EnumModel.Purchase, EnumModel.Store, EnumModel.Sales, EnumModel.POS, EnumModel.AfterSaleService,
            EnumModel.Money, EnumModel.Car, EnumModel.Home, EnumModel.ITdb, EnumModel.Project, EnumModel.WuLiu, EnumModel.Report
        }.Select(f => new Model(f, true)).ToList();
        /// <summary>
        /// The list holds all thirteen EnumModel members in menu order, so First finds a match for
        /// every defined value.
        /// </summary>
        private bool Used(EnumModel m) { return models.First(f => f.ModelText == m).Used; }

        public string Ver { get; set; } = string.Empty;
        /// <summary>金额保留的小数位数</summary>
        public int DecimalPlaces { get; set; }
        /// <summary>每一积分所需的消费金额</summary>
        public double ScoreValue { get; set; }
        /// <summary>列表每次读取的行数，0 为不分页</summary>
        public uint GroupDataCount { get; set; }
        /// <summary>分页读取的起始行，不保存</summary>
        public uint _Temp_uint { get; set; }
        public bool AutoAuditor { get; set; }
        public bool AutoPost { get; set; }
        public bool AutoMoney { get; set; }
        public bool ProductRow { get; set; }
        public bool PrintAfterSaveOrder { get; set; }
        public bool MoreCoupons { get; set; }
        public bool CanNotDeleteStoreOrderS { get; set; }
        /// <summary>0 为在线销售，大于 0 为离线销售</summary>
        public long PosOfflineMode { get; set; }
        public string CompanyName { get; set; } = string.Empty;
        public string CompanyAddress { get; set; } = string.Empty;
        public string CompanyFax { get; set; } = string.Empty;
        public string CompanyTel { get; set; } = string.Empty;
        public string CompanyWebSite { get; set; } = string.Empty;
        public string CompanyEmail { get; set; } = string.Empty;
        /// <summary>见 EnumEditMode</summary>
        public long EditMode { get; set; }
        /// <summary>1 每月 JieZhuanRi 日结转，2 任意日期结转，其它为不结转</summary>
        public long JieZhuanMode { get; set; }
        public long JieZhuanRi { get; set; }
        public bool CarUsePaySShenHe { get; set; }
        public bool LastPurchasePrice { get; set; }
        public bool NegativeSales { get; set; }
        public bool PosShenHe { get; set; }
        public bool LockQuantityWherePanDian { get; set; }
        public bool CheckBarcode { get; set; }
        /// <summary>售后超期未派单的小时数</summary>
        public long RequestTime { get; set; }
        public double DefaultKaoHeFenShu { get; set; }
        /// <summary>维保到期前提醒的天数，0 为不提醒</summary>
        public long WeiBaoAlertDay { get; set; }
        public bool FanXiuHasSale { get; set; }
        public AfterSaleServiceS.EnumEnable CalcMoneyAfterSaleServiceS { get; set; }
        public long FuKuanAlertDay { get; set; }
        public long ShouKuanAlertDay { get; set; }
        /// <summary>
        /// Changed only by RowToClass and UpdateLastLoginDate.
        /// </summary>
        public DateTime LastLoginDate { get; private set; }
        public bool ForceVerificationDate { get; set; }
        public bool UseCarRentS { get; set; }

        /// <summary>
        /// Each Use… property reads the current Used flag of one module, so a change made through
        /// AllModel shows here before Update saves it.
        /// </summary>
        public bool UsePos { get { return Used(EnumModel.POS); } }
        public bool UseWuLiuS { get { return Used(EnumModel.WuLiu); } }
        public bool UseAfterSaleServiceS { get { return Used(EnumModel.AfterSaleService); } }
        public bool UsePayS { get { return Used(EnumModel.Money); } }
        public bool UseSalesOrderS { get { return Used(EnumModel.Sales); } }
        public bool UsePurchaseOrderS { get { return Used(EnumModel.Purchase); } }
        public bool UseStoreS { get { return Used(EnumModel.Store); } }
        public bool UseItDbS { get { return Used(EnumModel.ITdb); } }
        public bool UseProjectS { get { return Used(EnumModel.Project); } }
        public bool UseCarS { get { return Used(EnumModel.Car); } }
    }
}
