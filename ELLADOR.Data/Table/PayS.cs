/*
 * Models receipt, payment, other-income and other-expense documents, each moving from evaluation
 * to audited or voided. Insert numbers and writes a new document. Receipts and payments stop
 * there, while the other-fee kinds take their amount from detail lines and are audited at once
 * through ShenHe. ShenHe rewrites every column and lets CPU post the document. oldEnable tracks
 * the status known to be stored and is checked by Validate and ZuoFei. Every read goes through one
 * joined select and RowToClass, newest Id first, with SqlWhere building the filters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 收付款单：由各单据经 CPU.NewPayS 生成（评估），审核时记入银行或客商余额；
    /// 其它费用收入单/支出单由明细组成，保存即审核。
    /// </summary>
    public sealed class PayS : DataTableS, IDataTable
    {
        /// <summary>
        /// Flag values are stored in the Flag column and also index the number-prefix array in
        /// Insert.
        /// </summary>
        public enum EnumFlag { 收款单 = 0, 付款单 = 1, 其它费用收入单 = 2, 其它费用支出单 = 3 }
        /// <summary>评估=0 为未审核（CPU 以 (long)评估 比较 Enable 列）。</summary>
        public enum EnumEnable { 评估 = 0, 审核 = 1, 作废 = 2 }

        private const string tableName = "PayS";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// Values() returns its items in this same order; keep the two in step when adding a
        /// column.
        /// </summary>
        private const string columns = "OrderNO,Flag,Enable,CorSId,Money,RealMoney,RelatedOrderNO,RelatedOrderDateTime,OrderDateTime,UseInvoice,Invoice,InvoiceType,InvoiceDateTime,Advance,AccountingSubjects,BankId,Voucher,Note";
        /// <summary>
        /// Left joins keep documents whose customer or bank row is missing; their names then read
        /// as null.
        /// </summary>
        private const string select = "PayS.*, CorS.Name as CorSName, UniqueS.Name as BankName from PayS left join CorS on CorS.Id=PayS.CorSId left join UniqueS on UniqueS.Id=PayS.BankId";
        /// <summary>
        /// Status last read or written; starts at 0 (evaluation) for new documents.
        /// </summary>
        private long oldEnable = 0;

        public PayS() { }
        public PayS(EnumFlag flag) { this.flag = flag; }

        /// <summary>
        /// Returns 18 values, one per name in columns; dates pass through SqlParts.Date and
        /// booleans become 1 or 0.
        /// </summary>
        private object[] Values()
        {
            return new object[] { orderNO, (long)flag, (long)enable, corSId, money, realMoney, relatedOrderNO, SqlParts.Date(relatedOrderDateTime),
                SqlParts.Date(orderDateTime), useInvoice ? 1L : 0L, invoice, invoiceType, SqlParts.Date(invoiceDateTime), advance ? 1L : 0L,
                accountingSubjects, bankId, voucher, Note };
        }

        /// <summary>
        /// 其它费用收入单/支出单的金额为明细之和，保存后即按所选银行审核。
        /// </summary>
        public EnumDatabaseStatus Insert()
        {
            var other = flag == EnumFlag.其它费用收入单 || flag == EnumFlag.其它费用支出单;
            // For the other-fee kinds, any Money set by hand is replaced by the detail total; with
            // no lines it becomes 0.
            if (other) money = _PayDetail.Sum(d => d.Money);
            if (string.IsNullOrEmpty(orderNO))
                orderNO = GetNextOrderNO(tableName, "ZJ" + DateTime.Now.ToString("yyMMdd") + new[] { "SK", "FK", "QS", "QZ" }[(int)flag]);
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            // The check runs after numbering, so a failed check still leaves the new number in the
            // object.
            if (status != EnumDatabaseStatus.操作成功) return status;
            SQLdata.ExecuteNonQuery(SqlParts.Insert(tableName, columns), Values());
            this.Id = SQLdata.GetLastInsertId(tableName);
            oldEnable = (long)enable;
            CPU.Insert(this);
            // Receipts and payments stay in evaluation until ShenHe is called separately.
            if (!other) return EnumDatabaseStatus.操作成功;
            if (orderDateTime == null) orderDateTime = DateTime.Now;
            // The whole total counts as paid before auditing, and no customer balance is used.
            RealMoney = money;
            return ShenHe(false);
        }
        /// <summary>
        /// 审核：记下日期、实收付金额、银行与凭证，再由 CPU 记账。
        /// </summary>
        public EnumDatabaseStatus ShenHe(bool useCorSMoney)
        {
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // enable changes only after validation passes; a failed check leaves the document as
            // it was.
            enable = EnumEnable.审核;
            if (orderDateTime == null) orderDateTime = DateTime.Now;
            // Rewrites all columns, with Id appended as the last parameter to match the row, so
            // any edits made since loading are saved along with the audit.
            SQLdata.ExecuteNonQuery(SqlParts.Update(tableName, columns), Values().Concat(new object[] { Id }).ToArray());
            oldEnable = (long)enable;
            // CPU posts the document after the row is stored; useCorSMoney is passed straight
            // through.
            CPU.ShenHe(this, useCorSMoney);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus UpdateInvoice()
        {
            // Changes only the invoice fields, so it works in any status and sends no CPU notice.
            SQLdata.ExecuteNonQuery("update PayS set UseInvoice=@p0,Invoice=@p1,InvoiceType=@p2,InvoiceDateTime=@p3 where Id=@p4",
                new object[] { useInvoice ? 1L : 0L, invoice, invoiceType, SqlParts.Date(invoiceDateTime), Id });
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 已审核的单据不能作废；其余置为作废。
        /// </summary>
        public EnumDatabaseStatus ZuoFei()
        {
            // Judged by oldEnable rather than enable, so setting Enable on the object cannot get
            // past this check.
            if (oldEnable == (long)EnumEnable.审核) return EnumDatabaseStatus.数据已入账_禁止操作;
            // Compares the stored status with oldEnable to catch a change by another user since
            // loading.
            if (Validate.EnableIsChanged(tableName, Id, oldEnable)) return EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            enable = EnumEnable.作废;
            // No CPU notice is sent.
            SQLdata.ExecuteNonQuery("update PayS set Enable=@p0 where Id=@p1", new object[] { (long)enable, Id });
            oldEnable = (long)enable;
            return EnumDatabaseStatus.操作成功;
        }

        public static PayS GetObjectByRelatedOrderNO(string relatedOrderNO)
        {
            // Several documents can share a related number; the newest by Id is returned, and null
            // when none match.
            var row = SQLdata.GetDataRow("select " + select + " where PayS.RelatedOrderNO=@p0 order by PayS.Id desc", new object[] { relatedOrderNO });
            return row == null ? null : RowToClass(row);
        }
        /// <summary>
        /// 客商未审核的单据（收款或付款）。
        /// </summary>
        public static ObservableCollection<PayS> GetBill(long CorSId, EnumFlag Flags)
        {
            // Only documents still in evaluation, for one customer and one kind, newest first.
            return GetList(new SqlWhere().Add("PayS.Enable={0}", (long)EnumEnable.评估).Add("PayS.CorSId={0}", CorSId).Add("PayS.Flag={0}", (long)Flags));
        }
        /// <summary>
        /// 按关联单据日期取某类单据；enables 为空时不限状态。
        /// </summary>
        public static IList GetList(DateTime? start, DateTime? end, EnumFlag flag, int[] enables)
        {
            // The dates bound RelatedOrderDateTime, the source document's date, not the audit
            // date.
            return GetList(new SqlWhere().Dates("PayS.RelatedOrderDateTime", start, end).Add("PayS.Flag={0}", (long)flag)
                .Add(FormatArrayToIntIncludeOr(tableName, "Enable", enables)));
        }
        /// <summary>
        /// 报表用：不含状态 notEnable 的单据，按银行、客商、类别筛选（空数组不限）。
        /// </summary>
        public static IList GetList(EnumEnable notEnable, DateTime? start, DateTime? end, long[] bankIds, long[] corSIds, EnumFlag[] flags)
        {
            // Excludes one status and, like the other lists, filters by the source document's
            // date.
            return GetList(new SqlWhere().Add("PayS.Enable<>{0}", (long)notEnable).Dates("PayS.RelatedOrderDateTime", start, end)
                .Add(FormatArrayToIntIncludeOr(tableName, "BankId", bankIds)).Add(FormatArrayToIntIncludeOr(tableName, "CorSId", corSIds))
                .Add(FormatArrayToIntIncludeOr(tableName, "Flag", flags)));
        }
        /// <summary>
        /// 未审核的付款单（fuKuan）或收款单；overdue 时只取关联日期已超过系统设置的提醒天数者。
        /// </summary>
        public IEnumerable<PayS> GetList(bool fuKuan, bool overdue)
        {
            var where = new SqlWhere().Add("PayS.Enable={0}", (long)EnumEnable.评估).Add("PayS.Flag={0}", (long)(fuKuan ? EnumFlag.付款单 : EnumFlag.收款单));
            if (overdue)
                where.Add("PayS.RelatedOrderDateTime<{0}", SqlParts.Date(DateTime.Now.AddDays(-(fuKuan ? SysConfig.SysConfigParams.FuKuanAlertDay : SysConfig.SysConfigParams.ShouKuanAlertDay))));
            return GetList(where);
        }
        /// <summary>
        /// 需开票的单据：hasInvoice 为 false 时取尚未登记发票号的。
        /// </summary>
        public static IList GetListAboutInvoice(DateTime? start, DateTime? end, EnumFlag flag, bool hasInvoice)
        {
            // Voided documents are excluded; with hasInvoice false, an empty or null Invoice
            // counts as not yet registered.
            return GetList(new SqlWhere().Dates("PayS.RelatedOrderDateTime", start, end).Add("PayS.Flag={0}", (long)flag).Add("PayS.UseInvoice=1")
                .Add("PayS.Enable<>{0}", (long)EnumEnable.作废).Add(hasInvoice ? "PayS.Invoice<>''" : "(PayS.Invoice='' or PayS.Invoice is null)"));
        }
        private static ObservableCollection<PayS> GetList(SqlWhere where)
        {
            var coll = new ObservableCollection<PayS>();
            // Every list read passes through here: one joined select, newest Id first.
            foreach (DataRow row in SQLdata.GetDataRows(tableName, select, where.Text + " order by PayS.Id desc", where.Values))
                coll.Add(RowToClass(row));
            return coll;
        }
        private static PayS RowToClass(DataRow row)
        {
            // Flag is set through the constructor. Missing dates read as DateTime.MinValue, except
            // OrderDateTime, which stays null while a document is unaudited.
            var p = new PayS((EnumFlag)(long)row["Flag"])
            {
                Id = (long)row["Id"],
                orderNO = row["OrderNO"] as string,
                enable = (EnumEnable)(long)row["Enable"],
                corSId = (long)row["CorSId"],
                money = (double)row["Money"],
                realMoney = (double)row["RealMoney"],
                relatedOrderNO = row["RelatedOrderNO"] as string,
                relatedOrderDateTime = SqlParts.ToDate(row["RelatedOrderDateTime"]) ?? DateTime.MinValue,
                orderDateTime = SqlParts.ToDate(row["OrderDateTime"]),
                useInvoice = SqlParts.ToBool(row["UseInvoice"]),
                invoice = row["Invoice"] as string,
                invoiceType = (long)row["InvoiceType"],
                invoiceDateTime = SqlParts.ToDate(row["InvoiceDateTime"]) ?? DateTime.MinValue,
                advance = SqlParts.ToBool(row["Advance"]),
                accountingSubjects = row["AccountingSubjects"] as string,
                bankId = (long)row["BankId"],
                voucher = row["Voucher"] as string,
                Note = row["Note"] as string,
                _CorSName = row["CorSName"] as string,
                _BankName = row["BankName"] as string,
            };
            // The loaded status becomes the baseline for Validate and ZuoFei.
            p.oldEnable = (long)p.enable;
            return p;
        }

        private EnumFlag flag = EnumFlag.收款单;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        private EnumEnable enable = EnumEnable.评估;
        public EnumEnable Enable { get { return enable; } set { enable = value; } }
        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } }
        private long corSId = -1;
        public long CorSId { get { return corSId; } set { corSId = value; } }
        private double money = 0;
        public double Money { get { return money; } set { money = value; } }
        private double realMoney = 0;
        public double RealMoney { get { return realMoney; } set { realMoney = value; NotifyPropertyChanged("RealMoney"); } }
        private string relatedOrderNO = string.Empty;
        public string RelatedOrderNO { get { return relatedOrderNO; } set { relatedOrderNO = value; } }
        private DateTime relatedOrderDateTime = DateTime.Now;
        public DateTime RelatedOrderDateTime { get { return relatedOrderDateTime; } set { relatedOrderDateTime = value; } }
        private DateTime? orderDateTime = null;
        /// <summary>审核日期，未审核为 null。</summary>
        public DateTime? OrderDateTime { get { return orderDateTime; } set { orderDateTime = value; } }
        private bool useInvoice = false;
        public bool UseInvoice { get { return useInvoice; } set { useInvoice = value; } }
        private string invoice = string.Empty;
        public string Invoice { get { return invoice; } set { invoice = value; } }
        private long invoiceType = -1;
        public long InvoiceType { get { return invoiceType; } set { invoiceType = value; } }
        private DateTime invoiceDateTime = DateTime.MinValue;
        public DateTime InvoiceDateTime { get { return invoiceDateTime; } set { invoiceDateTime = value; } }
        private bool advance = false;
        public bool Advance { get { return advance; } set { advance = value; } }
        private string accountingSubjects = string.Empty;
        public string AccountingSubjects { get { return accountingSubjects; } set { accountingSubjects = value; } }
        private long bankId = -1;
        public long BankId { get { return bankId; } set { bankId = value; } }
        private string voucher = string.Empty;
        public string Voucher { get { return voucher; } set { voucher = value; } }
        private ObservableCollection<DetailInPayS> payDetail;
        /// <summary>其它费用单的明细；已保存的单据从 DetailInPayS 读取。</summary>
        public ObservableCollection<DetailInPayS> _PayDetail
        {
            get
            {
                // Built once and cached. An object whose Id is -1 gets an empty list to fill; a
                // saved one reads the lines whose RelatedOrderNO equals this OrderNO. Later
                // changes to the table are not seen until a new object is loaded.
                if (payDetail == null)
                    payDetail = Id == -1 ? new ObservableCollection<DetailInPayS>() : DetailInPayS.GetList(orderNO);
                return payDetail;
            }
        }
        private bool pay = false;
        /// <summary>收付款窗口中的勾选（不存库）。</summary>
        public bool _Pay { get { return pay; } set { pay = value; NotifyPropertyChanged("_Pay"); } }
        /// <summary>
        /// Filled from the joined CorS name on load and never written back.
        /// </summary>
        private string corSName;
        public string _CorSName { get { return corSName; } set { corSName = value; } }
        private string bankName;
        public string _BankName { get { return bankName; } set { bankName = value; } }
    }
}
