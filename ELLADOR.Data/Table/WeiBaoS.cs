/*
 * Reads and writes maintenance contracts in the WeiBaoS table. Insert and Update validate first,
 * passing the last saved Enable. They then write the ten columns from Values, record the new
 * Enable as oldEnable, and hand the object to CPU. ZuoFei asks CPU to delete first and marks the
 * row terminated only if that succeeds. Every static query runs through one private GetList, which
 * joins the customer and service-level names and sets oldEnable from each row. The device list
 * loads lazily by OrderNO on first access.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 维保（外包维护）合同：OrderNO 为合同编号，UniqueSId 为服务级别（其 DoubleValue 为响应小时数）。
    /// 保存时生成收款单，收款单审核后合同生效（CPU.ShenHe）；维保的设备清单在 ProductSInWeiBaoS。
    /// </summary>
    public sealed class WeiBaoS : DataTableS, IDataTable
    {
        public enum EnumFlag { 维护中 = 0 }
        /// <summary>只有评估（0）的合同可以修改。</summary>
        public enum EnumEnable { 评估 = 0, 合同生效 = 1, 合同终止 = 2 }

        private const string tableName = "WeiBaoS";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// Values must list its values in this same order. Update appends Id after the ten values.
        /// </summary>
        private const string columns = "OrderNO,Flag,Enable,CorSId,Money,StartDateTime,EndDateTime,OperaterId,UniqueSId,Note";
        /// <summary>
        /// Left joins keep contracts whose customer or service-level row is missing; the joined
        /// names then come back null.
        /// </summary>
        private const string select = "WeiBaoS.*, CorS.Name as CorSName, UniqueS.Name as UniqueSName from WeiBaoS left join CorS on CorS.Id=WeiBaoS.CorSId left join UniqueS on UniqueS.Id=WeiBaoS.UniqueSId";
        /// <summary>
        /// Holds the Enable as last saved or read, not the edited value. Validate receives it
        /// alongside the object, and it is refreshed after each successful write.
        /// </summary>
        private long oldEnable = 0;

        private object[] Values()
        {
            return new object[] { orderNO, (long)flag, (long)enable, corSId, money, SqlParts.Date(startDateTime), SqlParts.Date(endDateTime), operaterId, uniqueSId, Note };
        }
        public EnumDatabaseStatus Insert()
        {
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            SQLdata.ExecuteNonQuery(SqlParts.Insert(tableName, columns), Values());
            this.Id = SQLdata.GetLastInsertId(tableName);
            // Recorded after the write so that a later Update validates against what is now
            // stored.
            oldEnable = (long)enable;
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus Update()
        {
            var status = Validate.VerificationRequiredFields(this, oldEnable);
            if (status != EnumDatabaseStatus.操作成功) return status;
            // Id goes last, after the ten column values.
            SQLdata.ExecuteNonQuery(SqlParts.Update(tableName, columns), Values().Concat(new object[] { Id }).ToArray());
            oldEnable = (long)enable;
            CPU.Update(this);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 收款单未审核（或没有）时终止合同，未审核的收款单随之删除。
        /// </summary>
        public EnumDatabaseStatus ZuoFei()
        {
            // When CPU refuses, nothing here changes: Enable and the row stay as they were, and
            // the caller gets 数据已入账_禁止操作.
            if (!CPU.Delete(this)) return EnumDatabaseStatus.数据已入账_禁止操作;
            enable = EnumEnable.合同终止;
            // Only the Enable column is written, so other unsaved edits on the object are not
            // stored by this call.
            SQLdata.ExecuteNonQuery("update WeiBaoS set Enable=@p0 where Id=@p1", new object[] { (long)enable, Id });
            oldEnable = (long)enable;
            return EnumDatabaseStatus.操作成功;
        }

        public static ObservableCollection<WeiBaoS> GetList(EnumFlag flag)
        {
            return GetList(new SqlWhere().Add("WeiBaoS.Flag={0}", (long)flag));
        }
        /// <summary>
        /// 未终止、将在 days 天内到期的合同。
        /// </summary>
        public static IEnumerable<WeiBaoS> GetListWhereWillEnd(EnumFlag flag, long days)
        {
            // Dates limits EndDateTime to the span from now to now plus days. For example, days 30
            // lists contracts ending within the next 30 days. The flag and non-terminated filters
            // apply as well.
            return GetList(new SqlWhere().Add("WeiBaoS.Flag={0}", (long)flag).Add("WeiBaoS.Enable<>{0}", (long)EnumEnable.合同终止)
                .Dates("WeiBaoS.EndDateTime", DateTime.Now, DateTime.Now.AddDays(days)));
        }
        /// <summary>
        /// 客商当前有效（未终止且在期内）的合同，没有则为 null。
        /// </summary>
        public static WeiBaoS IsWeiBaoNow(long corSId)
        {
            // Both bounds compare against the same formatted now, so a contract is current when
            // StartDateTime <= now <= EndDateTime. If several match, the highest Id wins, because
            // GetList orders by Id descending.
            var now = SqlParts.Date(DateTime.Now);
            return GetList(new SqlWhere().Add("WeiBaoS.CorSId={0}", corSId).Add("WeiBaoS.Enable<>{0}", (long)EnumEnable.合同终止)
                .Add("WeiBaoS.StartDateTime<={0}", now).Add("WeiBaoS.EndDateTime>={0}", now)).FirstOrDefault();
        }
        /// <summary>
        /// 客商当前合同的服务级别，没有合同则为 null。
        /// </summary>
        public static UniqueS WeiBaoFlag(long corSId)
        {
            var weiBao = IsWeiBaoNow(corSId);
            // The service level is searched by Id in the full 服务级别定义 list. A contract whose
            // UniqueSId matches no entry still yields null.
            return weiBao == null ? null : UniqueS.GetList(UniqueS.EnumFlag.服务级别定义).FirstOrDefault(u => u.Id == weiBao.uniqueSId);
        }
        private static ObservableCollection<WeiBaoS> GetList(SqlWhere where)
        {
            var coll = new ObservableCollection<WeiBaoS>();
            // Newest contracts come first.
            foreach (DataRow row in SQLdata.GetDataRows(tableName, select, where.Text + " order by WeiBaoS.Id desc", where.Values))
            {
                var w = new WeiBaoS
                {
                    Id = (long)row["Id"],
                    orderNO = row["OrderNO"] as string,
                    flag = (EnumFlag)(long)row["Flag"],
                    enable = (EnumEnable)(long)row["Enable"],
                    corSId = (long)row["CorSId"],
                    money = (double)row["Money"],
                    startDateTime = SqlParts.ToDate(row["StartDateTime"]) ?? DateTime.MinValue,
                    endDateTime = SqlParts.ToDate(row["EndDateTime"]) ?? DateTime.MinValue,
                    operaterId = (long)row["OperaterId"],
                    uniqueSId = (long)row["UniqueSId"],
                    Note = row["Note"] as string,
                    corSName = row["CorSName"] as string,
                    uniqueSName = row["UniqueSName"] as string,
                };
                // Set from the loaded Enable so that the first Update after reading validates
                // against the stored state.
                w.oldEnable = (long)w.enable;
                coll.Add(w);
            }
            return coll;
        }

        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } set { orderNO = value; } }
        private EnumFlag flag = EnumFlag.维护中;
        public EnumFlag Flag { get { return flag; } set { flag = value; } }
        private EnumEnable enable = EnumEnable.评估;
        public EnumEnable Enable { get { return enable; } set { enable = value; } }
        private long corSId = -1;
        public long CorSId { get { return corSId; } set { corSId = value; } }
        private double money = 0;
        public double Money { get { return money; } set { money = value; } }
        private DateTime startDateTime = DateTime.Today;
        public DateTime StartDateTime { get { return startDateTime; } set { startDateTime = value; } }
        /// <summary>
        /// A new contract covers one year from today by default.
        /// </summary>
        private DateTime endDateTime = DateTime.Today.AddYears(1);
        public DateTime EndDateTime { get { return endDateTime; } set { endDateTime = value; } }
        private long operaterId = -1;
        public long OperaterId { get { return operaterId; } set { operaterId = value; } }
        private long uniqueSId = -1;
        public long UniqueSId { get { return uniqueSId; } set { uniqueSId = value; } }
        private ObservableCollection<ProductSInWeiBaoS> productInWeiBaoSList;
        public ObservableCollection<ProductSInWeiBaoS> ProductInWeiBaoSList
        {
            get
            {
                // Loaded once and cached. A new contract (Id -1) gets an empty list; otherwise the
                // devices are fetched by OrderNO. Changing OrderNO after the first read therefore
                // does not reload the list.
                if (productInWeiBaoSList == null)
                    productInWeiBaoSList = Id == -1 ? new ObservableCollection<ProductSInWeiBaoS>() : ProductSInWeiBaoS.GetList(orderNO);
                return productInWeiBaoSList;
            }
        }
        private string corSName;
        /// <summary>
        /// Filled only when the object comes from GetList; null on new objects.
        /// </summary>
        public string _CorSName { get { return corSName; } }
        private string uniqueSName;
        public string _UniqueSName { get { return uniqueSName; } }
    }
}
