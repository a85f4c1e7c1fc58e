/*
 * Maps rows of the PromotionS table to objects that can be inserted, voided or listed. Insert
 * fills in a missing order number, validates the object together with oldEnable, writes the
 * columns from Values, then reads back the new Id before handing the object to CPU. ZuoFei
 * validates first, then changes only the Enable column and brings oldEnable in line with it.
 * GetList copies each matching row straight into the fields and sets oldEnable from the loaded
 * Enable, so later validation sees the state that was read.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 促销方案：消费金额在 MoneyMin~MoneyMax 之间时赠送（FlagValue 为赠品 Id 列表）或折扣（FlagValue 为折扣率）。
    /// </summary>
    public sealed class PromotionS : DataTableS, IDataTable
    {
        public enum EnumFlag { 赠送 = 0, 折扣 = 1 }
        public enum EnumEnable { 普通 = 0, 作废 = 1 }

        private const string tableName = "PromotionS";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// Values returns the fields in this same column order, so keep the two aligned when adding
        /// or moving a column.
        /// </summary>
        private const string columns = "OrderNO,Name,StartDateTime,EndDateTime,MoneyMin,MoneyMax,Flag,FlagValue,VipList,ProductSIdList,Enable,Note";
        /// <summary>
        /// Holds Enable as last read or written and is passed to validation; a new object starts at
        /// 0, which is 普通.
        /// </summary>
        private long oldEnable = 0;

        private object[] Values()
        {
            return new object[] { orderNO, name, SqlParts.Date(startDateTime), SqlParts.Date(endDateTime), moneyMin, moneyMax, (long)flag, flagValue, vipList, productSIdList, (long)enable, Note };
        }
        public EnumDatabaseStatus Insert()
        {
            // Only an empty number is generated, so loaded rows keep theirs; the prefix is CX, the
            // current date as yyMMdd, then FA.
            if (string.IsNullOrEmpty(orderNO)) orderNO = GetNextOrderNO(tableName, "CX" + DateTime.Now.ToString("yyMMdd") + "FA");
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            SQLdata.ExecuteNonQuery(SqlParts.Insert(tableName, columns), Values());
            // The Id is read back before CPU.Insert so that call gets the stored row's Id rather
            // than the default.
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Validation above runs against the old state; Enable is switched to 作废 (1) only
            // afterwards, so the update writes 1.
            enable = EnumEnable.作废;
            SQLdata.ExecuteNonQuery("update PromotionS set Enable=@p0 where Id=@p1", new object[] { (long)enable, Id });
            // Synced only after the update succeeds, so later validation sees the voided state.
            oldEnable = (long)enable;
            CPU.ZuoFei(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 给定状态、有效期与 start~end（null 不限）相交的方案。
        /// </summary>
        public static ObservableCollection<PromotionS> GetList(DateTime? start, DateTime? end, EnumEnable enable)
        {
            var where = new SqlWhere().Add("Enable={0}", (long)enable);
            // Overlap test: a plan from A to B matches when B >= start and A <= end; a plan ending
            // on day 10 is dropped when start is day 11.
            if (start.HasValue) where.Add("EndDateTime>={0}", SqlParts.Date(start));
            if (end.HasValue) where.Add("StartDateTime<={0}", SqlParts.Date(end));
            var coll = new ObservableCollection<PromotionS>();
            // Rows come newest first because of the descending Id order.
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from PromotionS", where.Text + " order by Id desc", where.Values))
            {
                var p = new PromotionS
                {
                    Id = (long)row["Id"],
                    orderNO = row["OrderNO"] as string,
                    name = row["Name"] as string,
                    startDateTime = SqlParts.ToDate(row["StartDateTime"]) ?? DateTime.MinValue,
                    endDateTime = SqlParts.ToDate(row["EndDateTime"]) ?? DateTime.MinValue,
                    moneyMin = (double)row["MoneyMin"],
                    moneyMax = (double)row["MoneyMax"],
                    flag = (EnumFlag)(long)row["Flag"],
                    flagValue = row["FlagValue"] as string,
                    vipList = row["VipList"] as string,
                    productSIdList = row["ProductSIdList"] as string,
                    enable = (EnumEnable)(long)row["Enable"],
                    Note = row["Note"] as string,
                };
                p.oldEnable = (long)p.enable;
                coll.Add(p);
            }
            return coll;
        }

        private string orderNO = string.Empty;
        /// <summary>
        /// OrderNO and Enable have no setter; only Insert, ZuoFei and GetList change them.
        /// </summary>
        public string OrderNO { get { return orderNO; } }
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; } }
        private DateTime startDateTime = DateTime.Today;
        public DateTime StartDateTime { get { return startDateTime; } set { startDateTime = value; } }
        private DateTime endDateTime = DateTime.Today.AddMonths(1);
        public DateTime EndDateTime { get { return endDateTime; } set { endDateTime = value; } }
        private double moneyMin = 0;
        public double MoneyMin { get { return moneyMin; } set { moneyMin = value; } }
        private double moneyMax = 0;
        public double MoneyMax { get { return moneyMax; } set { moneyMax = value; } }
        private EnumFlag flag = EnumFlag.赠送;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        private string flagValue = string.Empty;
        public string FlagValue { get { return flagValue; } set { flagValue = value; } }
        private string vipList = string.Empty;
        public string VipList { get { return vipList; } set { vipList = value; } }
        private string productSIdList = string.Empty;
        public string ProductSIdList { get { return productSIdList; } set { productSIdList = value; } }
        private EnumEnable enable = EnumEnable.普通;
        public EnumEnable Enable { get { return enable; } }
    }
}
