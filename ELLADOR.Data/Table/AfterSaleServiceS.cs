/*
 * Persists after-sale service orders and moves them through their numbered steps. Every write
 * first validates against oldEnable, the step as loaded or as last written. Insert adds a new row
 * and reads back its Id. Update and Update(step) both rewrite all 31 columns through Write, but
 * only Update(step) changes the step and calls CPU.ShenHe after CPU.Update. ZuoFei is Update(step)
 * with the 作废 step. The public GetList overloads build a SqlWhere and share one private loader,
 * which joins in the customer and evaluation names.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 售后服务单，按步骤前进：客户报修 → 售后派单 → 维护完工 → 回访反馈 → 员工评价（或作废）。
    /// 到达系统设置 CalcMoneyAfterSaleServiceS 的步骤时由 CPU 生成收款单。
    /// </summary>
    public sealed class AfterSaleServiceS : DataTableS, IDataTable, IOrder
    {
        /// <summary>值即 Update(step) 的步骤号。</summary>
        public enum EnumEnable { 客户报修 = 0, 售后派单 = 1, 维护完工 = 2, 回访反馈 = 3, 员工评价 = 4, 作废 = 5 }

        private const string tableName = "AfterSaleServiceS";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// Insert and Write share this column list. Values must return its items in exactly this
        /// order and count (31), because parameters are matched by position.
        /// </summary>
        private const string columns = "OrderNO,Enable,CorSId,OrderDateTime,BaoXiuDateTime,ArrivalDateTime,WeiXiuDuiXiang,WeiXiuLeiXing,KeHuTiGongZiLiao,GuZhangMiaoShu,JiXing,JiShenHao,GuanLianDanHao,CorSContactsName,CorSContactsPhone,First,XiaDanUserSId,WanChengDateTime,JieJueFangFa,FuWuFei,JiaoTongFei,FuWuPingJia,RelatedBill,HuiFangDateTime,HuiFangUserSId,FuWuFeiHeShi,KeHuPingJiaHeShi,KeHuYiJian,KaoHeFenShu,KaoHeYiJian,Note";
        /// <summary>
        /// Holds the step as loaded from the database or as last written by Write. Every validation
        /// call passes this value rather than the current enable.
        /// </summary>
        private long oldEnable = 0;

        private object[] Values()
        {
            // First is stored as 1 or 0 and the step as its long value, and dates go through
            // SqlParts.Date. WanChengDateTime and HuiFangDateTime may be null here.
            return new object[] { orderNO, (long)enable, corSId, SqlParts.Date(orderDateTime), SqlParts.Date(baoXiuDateTime), SqlParts.Date(arrivalDateTime),
                weiXiuDuiXiang, weiXiuLeiXing, keHuTiGongZiLiao, guZhangMiaoShu, jiXing, jiShenHao, guanLianDanHao, corSContactsName, corSContactsPhone,
                first ? 1L : 0L, xiaDanUserSId, SqlParts.Date(wanChengDateTime), jieJueFangFa, fuWuFei, jiaoTongFei, fuWuPingJia, relatedBill,
                SqlParts.Date(huiFangDateTime), huiFangUserSId, fuWuFeiHeShi, keHuPingJiaHeShi, keHuYiJian, kaoHeFenShu, kaoHeYiJian, Note };
        }
        /// <summary>
        /// Returns the validation status without writing anything when validation fails; otherwise
        /// it creates the row and returns 操作成功.
        /// </summary>
        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // The date part of the number is today's date, not orderDateTime.
            orderNO = GetNextOrderNO(tableName, "SH" + DateTime.Now.ToString("yyMMdd") + "FW");
            SQLdata.ExecuteNonQuery(SqlParts.Insert(tableName, columns), Values());
            // Id is set only after the row exists, so the CPU.Insert below runs with that Id.
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            Write();
            CPU.Update(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 保存并进入步骤 step（见 EnumEnable），到达收费步骤时生成收款单。
        /// </summary>
        public EnumDatabaseStatus Update(int step)
        {
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // The step is assigned after validation, so validation sees the step the record had.
            // For example, Update(2) on a 售后派单 record validates at step 1 and then writes 维护完工.
            enable = (EnumEnable)step;
            Write();
            // CPU.Update runs before CPU.ShenHe, so the saved row already carries the new step
            // when ShenHe is called.
            CPU.Update(this);
            CPU.ShenHe(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            // Voiding uses the same save path with step 5, so required fields are validated and
            // CPU.ShenHe also runs for a voided order.
            return Update((int)EnumEnable.作废);
        }
        private void Write()
        {
            // Id is appended after the 31 column values, which makes it the last parameter of the
            // generated update.
            SQLdata.ExecuteNonQuery(SqlParts.Update(tableName, columns), Values().Concat(new object[] { Id }).ToArray());
            // This is updated only after the row is written, so a write that throws leaves the
            // previous step as the baseline.
            oldEnable = (long)enable;
        }

        /// <summary>
        /// 客商 corSId（null 不限）的、状态为 enableValues 之一的服务单。
        /// </summary>
        public static ObservableCollection<AfterSaleServiceS> GetList(long? corSId, int[] enableValues)
        {
            // Enable values arrive here as plain integers; for example, {0, 1} selects orders at
            // 客户报修 and 售后派单.
            var where = new SqlWhere().Add(FormatArrayToIntIncludeOr(tableName, "Enable", enableValues));
            // The customer filter is added only when corSId has a value.
            if (corSId.HasValue) where.Add("AfterSaleServiceS.CorSId={0}", corSId.Value);
            return GetList(where);
        }
        /// <summary>
        /// 报修日期在 start~end、客商 corSId（null 不限）的、给定状态的服务单。
        /// </summary>
        public static ObservableCollection<AfterSaleServiceS> GetList(DateTime? start, DateTime? end, long? corSId, EnumEnable[] enables)
        {
            // This overload filters by the repair-report date (BaoXiuDateTime), not by
            // OrderDateTime.
            var where = new SqlWhere().Dates("AfterSaleServiceS.BaoXiuDateTime", start, end).Add(FormatArrayToIntIncludeOr(tableName, "Enable", enables));
            if (corSId.HasValue) where.Add("AfterSaleServiceS.CorSId={0}", corSId.Value);
            return GetList(where);
        }
        /// <summary>
        /// Both public filters use this loader; where.Text carries the conditions and where.Values
        /// their parameters.
        /// </summary>
        private static ObservableCollection<AfterSaleServiceS> GetList(SqlWhere where)
        {
            var coll = new ObservableCollection<AfterSaleServiceS>();
            // The left joins keep orders whose customer or evaluation entry is absent; the joined
            // names then come back null. Results are ordered with the highest Id first.
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "AfterSaleServiceS.*, CorS.Name as CorSName, UniqueS.Name as FuWuPingJiaName from AfterSaleServiceS left join CorS on CorS.Id=AfterSaleServiceS.CorSId left join UniqueS on UniqueS.Id=AfterSaleServiceS.FuWuPingJia",
                where.Text + " order by AfterSaleServiceS.Id desc", where.Values))
            {
                // Enable is stored as a long and cast to the enum, so 3 becomes 回访反馈. Non-nullable
                // dates fall back to DateTime.MinValue when empty, while WanChengDateTime and
                // HuiFangDateTime stay null. First is read back from the 1 or 0 written by Values.
                // Money and score columns are cast to double, so a value of another type throws.
                var a = new AfterSaleServiceS
                {
                    Id = (long)row["Id"],
                    orderNO = row["OrderNO"] as string,
                    enable = (EnumEnable)(long)row["Enable"],
                    corSId = (long)row["CorSId"],
                    orderDateTime = SqlParts.ToDate(row["OrderDateTime"]) ?? DateTime.MinValue,
                    baoXiuDateTime = SqlParts.ToDate(row["BaoXiuDateTime"]) ?? DateTime.MinValue,
                    arrivalDateTime = SqlParts.ToDate(row["ArrivalDateTime"]) ?? DateTime.MinValue,
                    weiXiuDuiXiang = (long)row["WeiXiuDuiXiang"],
                    weiXiuLeiXing = (long)row["WeiXiuLeiXing"],
                    keHuTiGongZiLiao = (long)row["KeHuTiGongZiLiao"],
                    guZhangMiaoShu = row["GuZhangMiaoShu"] as string,
                    jiXing = row["JiXing"] as string,
                    jiShenHao = row["JiShenHao"] as string,
                    guanLianDanHao = row["GuanLianDanHao"] as string,
                    corSContactsName = row["CorSContactsName"] as string,
                    corSContactsPhone = row["CorSContactsPhone"] as string,
                    first = SqlParts.ToBool(row["First"]),
                    xiaDanUserSId = (long)row["XiaDanUserSId"],
                    wanChengDateTime = SqlParts.ToDate(row["WanChengDateTime"]),
                    jieJueFangFa = row["JieJueFangFa"] as string,
                    fuWuFei = (double)row["FuWuFei"],
                    jiaoTongFei = (double)row["JiaoTongFei"],
                    fuWuPingJia = (long)row["FuWuPingJia"],
                    relatedBill = row["RelatedBill"] as string,
                    huiFangDateTime = SqlParts.ToDate(row["HuiFangDateTime"]),
                    huiFangUserSId = (long)row["HuiFangUserSId"],
                    fuWuFeiHeShi = (double)row["FuWuFeiHeShi"],
                    keHuPingJiaHeShi = (long)row["KeHuPingJiaHeShi"],
                    keHuYiJian = row["KeHuYiJian"] as string,
                    kaoHeFenShu = (double)row["KaoHeFenShu"],
                    kaoHeYiJian = row["KaoHeYiJian"] as string,
                    Note = row["Note"] as string,
                    corSName = row["CorSName"] as string,
                    fuWuPingJiaName = row["FuWuPingJiaName"] as string,
                };
                // Sets the baseline for later saves of this object to the step just read.
                a.oldEnable = (long)a.enable;
                coll.Add(a);
            }
            return coll;
        }

        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } }
        /// <summary>
        /// New orders start at 客户报修. The public property has no setter, so the step changes only
        /// through Update(step) or ZuoFei.
        /// </summary>
        private EnumEnable enable = EnumEnable.客户报修;
        public EnumEnable Enable { get { return enable; } }
        private long corSId = -1;
        public long CorSId { get { return corSId; } set { corSId = value; } }
        private DateTime orderDateTime = DateTime.Now;
        public DateTime OrderDateTime { get { return orderDateTime; } set { orderDateTime = value; } }
        private DateTime baoXiuDateTime = DateTime.Now;
        public DateTime BaoXiuDateTime { get { return baoXiuDateTime; } set { baoXiuDateTime = value; } }
        private DateTime arrivalDateTime = DateTime.Now;
        public DateTime ArrivalDateTime { get { return arrivalDateTime; } set { arrivalDateTime = value; } }
        /// <summary>完工时记下的到达时间，与 ArrivalDateTime 为同一值。</summary>
        public DateTime DaoDaDateTime { get { return arrivalDateTime; } set { arrivalDateTime = value; } }
        private long weiXiuDuiXiang = -1;
        public long WeiXiuDuiXiang { get { return weiXiuDuiXiang; } set { weiXiuDuiXiang = value; } }
        private long weiXiuLeiXing = -1;
        public long WeiXiuLeiXing { get { return weiXiuLeiXing; } set { weiXiuLeiXing = value; } }
        private long keHuTiGongZiLiao = -1;
        public long KeHuTiGongZiLiao { get { return keHuTiGongZiLiao; } set { keHuTiGongZiLiao = value; } }
        private string guZhangMiaoShu = string.Empty;
        public string GuZhangMiaoShu { get { return guZhangMiaoShu; } set { guZhangMiaoShu = value; } }
        private string jiXing = string.Empty;
        public string JiXing { get { return jiXing; } set { jiXing = value; } }
        private string jiShenHao = string.Empty;
        public string JiShenHao { get { return jiShenHao; } set { jiShenHao = value; } }
        private string guanLianDanHao = string.Empty;
        public string GuanLianDanHao { get { return guanLianDanHao; } set { guanLianDanHao = value; } }
        private string corSContactsName = string.Empty;
        public string CorSContactsName { get { return corSContactsName; } set { corSContactsName = value; } }
        private string corSContactsPhone = string.Empty;
        public string CorSContactsPhone { get { return corSContactsPhone; } set { corSContactsPhone = value; } }
        private bool first = false;
        public bool First { get { return first; } set { first = value; } }
        private long xiaDanUserSId = -1;
        public long XiaDanUserSId { get { return xiaDanUserSId; } set { xiaDanUserSId = value; } }
        /// <summary>
        /// The completion time stays null until it is set; unlike the non-nullable dates, it is
        /// never given a default.
        /// </summary>
        private DateTime? wanChengDateTime = null;
        public DateTime? WanChengDateTime { get { return wanChengDateTime; } set { wanChengDateTime = value; } }
        private string jieJueFangFa = string.Empty;
        public string JieJueFangFa { get { return jieJueFangFa; } set { jieJueFangFa = value; } }
        private double fuWuFei = 0;
        public double FuWuFei { get { return fuWuFei; } set { fuWuFei = value; } }
        private double jiaoTongFei = 0;
        public double JiaoTongFei { get { return jiaoTongFei; } set { jiaoTongFei = value; } }
        private long fuWuPingJia = -1;
        public long FuWuPingJia { get { return fuWuPingJia; } set { fuWuPingJia = value; } }
        private string relatedBill = string.Empty;
        public string RelatedBill { get { return relatedBill; } set { relatedBill = value; } }
        private DateTime? huiFangDateTime = null;
        public DateTime? HuiFangDateTime { get { return huiFangDateTime; } set { huiFangDateTime = value; } }
        private long huiFangUserSId = -1;
        public long HuiFangUserSId { get { return huiFangUserSId; } set { huiFangUserSId = value; } }
        private double fuWuFeiHeShi = 0;
        public double FuWuFeiHeShi { get { return fuWuFeiHeShi; } set { fuWuFeiHeShi = value; } }
        private long keHuPingJiaHeShi = -1;
        public long KeHuPingJiaHeShi { get { return keHuPingJiaHeShi; } set { keHuPingJiaHeShi = value; } }
        private string keHuYiJian = string.Empty;
        public string KeHuYiJian { get { return keHuYiJian; } set { keHuYiJian = value; } }
        private double kaoHeFenShu = 0;
        public double KaoHeFenShu { get { return kaoHeFenShu; } set { kaoHeFenShu = value; } }
        private string kaoHeYiJian = string.Empty;
        public string KaoHeYiJian { get { return kaoHeYiJian; } set { kaoHeYiJian = value; } }
        private string corSName;
        /// <summary>
        /// Only GetList fills this, from the customer join; Values never writes it.
        /// </summary>
        public string _CorSName { get { return corSName; } }
        private string fuWuPingJiaName;
        /// <summary>
        /// Name of the UniqueS entry referenced by FuWuPingJia; it is filled only when the order is
        /// loaded by GetList.
        /// </summary>
        public string _FuWuPingJiaName { get { return fuWuPingJiaName; } }
        private string weiBaoFlag;
        /// <summary>客户当前维保合同的服务级别名称（消息列表用，不存库）。</summary>
        public string _WeiBaoFlag { get { return weiBaoFlag; } set { weiBaoFlag = value; } }
    }
}
