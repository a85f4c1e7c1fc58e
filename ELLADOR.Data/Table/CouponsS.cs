/*
 * Stores discount coupons, one row per coupon number, and issues or voids them in runs of numbers.
 * Insert and the range ZuoFei both expand a start and end number through Numbers, which falls back
 * to the start number alone when the two do not form a valid run. Insert writes every number with
 * the same name, amount, dates and product list held in the object, so one object describes a
 * whole batch. ZuoFei(DateTime) voids expired coupons in bulk, and GetList loads rows into objects
 * whose oldEnable matches the stored status.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 优惠券：每张一行，OrderNO 为券号。按号段成批发放与作废。
    /// </summary>
    public sealed class CouponsS : DataTableS, IDataTable
    {
        /// <summary>
        /// Stored in the Enable column: 0 usable, 1 voided.
        /// </summary>
        public enum EnumEnable { 可用 = 0, 作废 = 1 }

        private const string tableName = "CouponsS";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// Status as last read from the table, passed to Validate by Insert; new objects start at
        /// 0.
        /// </summary>
        private long oldEnable = 0;

        /// <summary>
        /// 发放 noStart~noEnd 号段（同前缀，末尾数字递增，位数取 noStart 的）；noEnd 为空时只发一张。
        /// </summary>
        public EnumDatabaseStatus Insert(string noStart, string noEnd)
        {
            if (string.IsNullOrEmpty(noStart)) return EnumDatabaseStatus.单号不能为空;
            // Fields are checked once for the whole batch, before any row is written.
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // orderNO and Id are overwritten on each pass, so afterwards the object holds the last
            // number issued and the Id of its row.
            foreach (var no in Numbers(noStart, noEnd))
            {
                orderNO = no;
                SQLdata.ExecuteNonQuery("insert into CouponsS(OrderNO,Name,Money,StartDateTime,EndDateTime,IsScore,ProductSIdList,Enable,Note) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8)",
                    new object[] { orderNO, name, money, SqlParts.Date(startDateTime), SqlParts.Date(endDateTime), isScore ? 1L : 0L, productSIdList, (long)enable, Note });
                this.Id = SQLdata.GetLastInsertId(tableName);
            }
            // CPU is notified once for the batch, with the object carrying the last number.
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 作废 noStart~noEnd 号段的券。
        /// </summary>
        public EnumDatabaseStatus ZuoFei(string noStart, string noEnd)
        {
            if (string.IsNullOrEmpty(noStart)) return EnumDatabaseStatus.单号不能为空;
            // Each number is updated separately; numbers in the run that have no row match
            // nothing.
            foreach (var no in Numbers(noStart, noEnd))
                SQLdata.ExecuteNonQuery("update CouponsS set Enable=@p0 where OrderNO=@p1", new object[] { (long)EnumEnable.作废, no });
            // Only this object's in-memory status changes; other loaded objects from the run keep
            // their old Enable.
            enable = EnumEnable.作废;
            CPU.ZuoFei(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 作废到期日早于 time 的所有可用券。
        /// </summary>
        public EnumDatabaseStatus ZuoFei(DateTime time)
        {
            // Only usable coupons whose end date is strictly before time are changed. This
            // object's own Enable is left as it is.
            SQLdata.ExecuteNonQuery("update CouponsS set Enable=@p0 where Enable=@p1 and EndDateTime<@p2",
                new object[] { (long)EnumEnable.作废, (long)EnumEnable.可用, SqlParts.Date(time) });
            CPU.ZuoFei(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            // With equal start and end, Numbers yields the one number, so only this coupon is
            // voided. An empty OrderNO returns 单号不能为空.
            return ZuoFei(orderNO, orderNO);
        }
        /// <summary>
        /// Splits a number into a prefix and a trailing run of digits. Example: A0098 to A0102
        /// gives prefix A and 98 to 102, each padded to noStart's 4 digits: A0098, A0099, A0100,
        /// A0101, A0102. Padding never shortens, so A99 to A101 gives A99, A100, A101.
        /// </summary>
        private static IEnumerable<string> Numbers(string noStart, string noEnd)
        {
            int i = noStart.Length, j = string.IsNullOrEmpty(noEnd) ? 0 : noEnd.Length;
            while (i > 0 && char.IsDigit(noStart[i - 1])) i--;
            while (j > 0 && char.IsDigit(noEnd[j - 1])) j--;
            long first, last;
            // Any of these yields noStart alone: empty noEnd, no trailing digits in noStart,
            // different prefixes, a digit run too long for long, or an end below the start.
            if (string.IsNullOrEmpty(noEnd) || i == noStart.Length || noStart.Substring(0, i) != noEnd.Substring(0, j)
                || !long.TryParse(noStart.Substring(i), out first) || !long.TryParse(noEnd.Substring(j), out last) || last < first)
            {
                yield return noStart;
                yield break;
            }
            for (var n = first; n <= last; n++)
                yield return noStart.Substring(0, i) + n.ToString().PadLeft(noStart.Length - i, '0');
        }
        /// <summary>
        /// 给定状态、有效期与 start~end（null 不限）相交的券。
        /// </summary>
        public static ObservableCollection<CouponsS> GetList(DateTime? start, DateTime? end, EnumEnable enable)
        {
            // Keeps coupons whose validity overlaps the period. A coupon that ends before start or
            // begins after end is left out; with start on day 1 and end on day 10, a coupon valid
            // from day 5 to day 20 is kept.
            var where = new SqlWhere().Add("Enable={0}", (long)enable);
            if (start.HasValue) where.Add("EndDateTime>={0}", SqlParts.Date(start));
            if (end.HasValue) where.Add("StartDateTime<={0}", SqlParts.Date(end));
            var coll = new ObservableCollection<CouponsS>();
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from CouponsS", where.Text + " order by OrderNO", where.Values))
            {
                var c = new CouponsS
                {
                    Id = (long)row["Id"],
                    orderNO = row["OrderNO"] as string,
                    name = row["Name"] as string,
                    money = (double)row["Money"],
                    startDateTime = SqlParts.ToDate(row["StartDateTime"]) ?? DateTime.MinValue,
                    endDateTime = SqlParts.ToDate(row["EndDateTime"]) ?? DateTime.MinValue,
                    isScore = SqlParts.ToBool(row["IsScore"]),
                    productSIdList = row["ProductSIdList"] as string,
                    enable = (EnumEnable)(long)row["Enable"],
                    Note = row["Note"] as string,
                };
                // The loaded status becomes the baseline that Insert passes to Validate.
                c.oldEnable = (long)c.enable;
                coll.Add(c);
            }
            return coll;
        }

        /// <summary>
        /// Set only by Insert and GetList; there is no public setter.
        /// </summary>
        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } }
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; } }
        private double money = 0;
        public double Money { get { return money; } set { money = value; } }
        private DateTime startDateTime = DateTime.Today;
        public DateTime StartDateTime { get { return startDateTime; } set { startDateTime = value; } }
        private DateTime endDateTime = DateTime.Today.AddMonths(1);
        public DateTime EndDateTime { get { return endDateTime; } set { endDateTime = value; } }
        private bool isScore = false;
        public bool IsScore { get { return isScore; } set { isScore = value; } }
        private string productSIdList = string.Empty;
        public string ProductSIdList { get { return productSIdList; } set { productSIdList = value; } }
        private EnumEnable enable = EnumEnable.可用;
        public EnumEnable Enable { get { return enable; } }
    }
}
