/*
 * Saves bank deposit and withdrawal orders whose detail lines are kept as XML in one column.
 * Insert numbers the order, validates it, serializes the lines with a shared XmlSerializer, writes
 * the row and then notifies CPU. GetList reads rows by date and deserializes each DetailText back
 * into that order's collection. Voiding reports the action as unsupported.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using ELLADOR.Data.Interface;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 银行存取款单：每条明细从转出账户转到转入账户，余额在 UniqueS.DoubleValue。
    /// 明细以 XML 存在 DetailText 列。
    /// </summary>
    public sealed class BankMoneyS : DataTableS, IDataTable, IOrder
    {
        /// <summary>
        /// 一条存取款明细。
        /// </summary>
        public class DetailTextClass
        {
            public string Name { get; set; }
            public long BankIdIn { get; set; } = -1;
            public long BankIdOut { get; set; } = -1;
            public double Money { get; set; }
            public string Note { get; set; }
            /// <summary>
            /// Each read of a bank name runs its own scalar query, so a list of n lines bound to
            /// both names issues 2n queries.
            /// </summary>
            public string _BankNameIn { get { return BankName(BankIdIn); } }
            public string _BankNameOut { get { return BankName(BankIdOut); } }
            private static string BankName(long id)
            {
                return SQLdata.ExecuteScalar("select Name from UniqueS where Id=@p0", new object[] { id }) as string;
            }
        }

        private const string tableName = "BankMoneyS";
        public string TableName { get { return tableName; } }
        /// <summary>
        /// Built once for List&lt;DetailTextClass&gt;, the same type that Insert writes and GetList
        /// reads.
        /// </summary>
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<DetailTextClass>));

        public EnumDatabaseStatus Insert()
        {
            // The date in the number comes from orderDateTime, unlike the orders that are numbered
            // from the current day.
            orderNO = GetNextOrderNO(tableName, "ZJ" + orderDateTime.ToString("yyMMdd") + "YH");
            var status = Validate.VerificationRequiredFields(this, 0);
            if (status != EnumDatabaseStatus.操作成功) return status;
            var text = new StringWriter();
            // The lines are copied into a List because the serializer was built for that type, not
            // for ObservableCollection.
            serializer.Serialize(text, new List<DetailTextClass>(detailText));
            SQLdata.ExecuteNonQuery("insert into BankMoneyS(OrderNO,OrderDateTime,DetailText,Note) values(@p0,@p1,@p2,@p3)",
                new object[] { orderNO, SqlParts.Date(orderDateTime), text.ToString(), Note });
            this.Id = SQLdata.GetLastInsertId(tableName);
            CPU.Insert(this);
            return EnumDatabaseStatus.操作成功;
        }
        public EnumDatabaseStatus ZuoFei()
        {
            return EnumDatabaseStatus.当前项目不支持此功能;
        }
        public static ObservableCollection<BankMoneyS> GetList(DateTime? start, DateTime? end)
        {
            var where = new SqlWhere().Dates("OrderDateTime", start, end);
            var coll = new ObservableCollection<BankMoneyS>();
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from BankMoneyS", where.Text + " order by Id desc", where.Values))
            {
                var b = new BankMoneyS
                {
                    Id = (long)row["Id"],
                    orderNO = row["OrderNO"] as string,
                    orderDateTime = SqlParts.ToDate(row["OrderDateTime"]) ?? DateTime.MinValue,
                    Note = row["Note"] as string,
                };
                var text = row["DetailText"] as string;
                // An empty or null DetailText leaves the order with no lines instead of failing to
                // parse.
                if (!string.IsNullOrEmpty(text))
                    foreach (var d in (List<DetailTextClass>)serializer.Deserialize(new StringReader(text)))
                        b.detailText.Add(d);
                coll.Add(b);
            }
            return coll;
        }

        private string orderNO = string.Empty;
        public string OrderNO { get { return orderNO; } }
        private DateTime orderDateTime = DateTime.Now;
        public DateTime OrderDateTime { get { return orderDateTime; } set { orderDateTime = value; } }
        /// <summary>
        /// The collection is readonly and filled in place, so bindings to _DetailText keep the same
        /// collection.
        /// </summary>
        private readonly ObservableCollection<DetailTextClass> detailText = new ObservableCollection<DetailTextClass>();
        public ObservableCollection<DetailTextClass> _DetailText { get { return detailText; } }
    }
}
