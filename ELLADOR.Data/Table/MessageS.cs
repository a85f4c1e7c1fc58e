/*
 * Stores messages from one user Id to another, with a title, a time kept as 14-digit text and a
 * note. Insert writes a message with no validation and no CPU notice. GetList reads one receiver's
 * messages, newest Id first. The underscore-prefixed properties are not columns; callers fill them
 * when showing a message.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace ELLADOR.Data.Table
{
    /// <summary>
    /// 系统消息：Sender 发给 Receiver 的一条消息。
    /// </summary>
    public sealed class MessageS : DataTableS
    {
        private const string tableName = "MessageS";

        /// <summary>
        /// The time is written with the same pattern that GetList parses, so milliseconds are lost
        /// and the round trip is exact only to the second.
        /// </summary>
        internal EnumDatabaseStatus Insert()
        {
            SQLdata.ExecuteNonQuery("insert into MessageS(Sender,Receiver,Name,OrderDateTime,Note) values(@p0,@p1,@p2,@p3,@p4)",
                new object[] { sender, receiver, name, orderDateTime.ToString("yyyyMMddHHmmss"), Note });
            this.Id = SQLdata.GetLastInsertId(tableName);
            return EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// 发给 userSId 的消息，新的在前。
        /// </summary>
        public static ObservableCollection<MessageS> GetList(long userSId)
        {
            var coll = new ObservableCollection<MessageS>();
            // Ordering is by Id, not by OrderDateTime, so a message given an earlier time but
            // inserted later still comes first.
            foreach (DataRow row in SQLdata.GetDataRows(tableName, "* from MessageS", "where Receiver=@p0 order by Id desc", new object[] { userSId }))
                coll.Add(new MessageS
                {
                    Id = (long)row["Id"],
                    sender = (long)row["Sender"],
                    receiver = (long)row["Receiver"],
                    name = row["Name"] as string,
                    orderDateTime = DateTime.ParseExact((string)row["OrderDateTime"], "yyyyMMddHHmmss", null),
                    Note = row["Note"] as string,
                });
            return coll;
        }
        private long sender = -1;
        public long Sender { get { return sender; } set { sender = value; } }
        private long receiver = -1;
        public long Receiver { get { return receiver; } set { receiver = value; } }
        private string name = string.Empty;
        public string Name { get { return name; } set { name = value; } }
        private DateTime orderDateTime = DateTime.Now;
        public DateTime OrderDateTime { get { return orderDateTime; } set { orderDateTime = value; } }
        #region 自定义查询字段
        /// <summary>
        /// GetList does not load this; it stays null until set.
        /// </summary>
        private string tag;
        /// <summary>打开消息所用的插件文件名</summary>
        public string _Tag { get { return tag; } set { tag = value; } }
        private object table;
        /// <summary>消息所指的记录</summary>
        public object _Table { get { return table; } set { table = value; } }
        #endregion
    }
}
