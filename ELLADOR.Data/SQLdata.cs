/*
 * Wraps one process-wide database connection, either SQLite or Microsoft SQL Server, behind static
 * methods that run SQL text and return tables, rows, scalars or affected-row counts. Assigning
 * SqlConfig drives startup: it creates the SQLite file from an embedded script if it is absent,
 * opens the connection for the configured type, seeds default rows when SysConfig has none, and
 * then loads cached ids and settings into DbDefine. After that, each query method dispatches on
 * SqlConfig.DataType. Each database type has one shared command object, and every call overwrites
 * its text and parameters. Paged and single-row helpers build dialect-specific SQL (top for MSSQL,
 * limit for SQLite) and hand it to the same table fetchers. On failure a method shows a message
 * box or writes a log entry, then returns null, -1 or an empty table, or rethrows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using ELLADOR.Data.Table;

namespace ELLADOR.Data
{
    ///<summary>
    ///与指定的真实数据库打交道
    ///</summary>
    public sealed class SQLdata
    {

        #region 变量
        /// <summary>
        /// Holds one set of connection settings. For MSSQL the constructor also builds the
        /// connection string. For SQLite the connection string stays empty and InitSqlData later
        /// uses Db as the file data source.
        /// </summary>
        public class SqlString{
            private DataType dataType = DataType.SQLITE;
            private string ipOrName = string.Empty;
            private string db = string.Empty;
            private int httpPort = 80;
            private bool isConnection = false;
            private string cs = string.Empty;
            private string userName;
            private string passWord;
            private int portNumber;
            private int timeOutValue;

            /// <summary>
            /// 返回连接字符串
            /// </summary>
            /// <param name="dataType">类型</param>
            /// <param name="serverIpOrName">如果是IP则以IP方式连接服务器</param>
            /// <param name="dbName">当前平台调用的数据库</param>
            /// <param name="port">数据库端口</param>
            /// <param name="user">只在mssql有用，数据库账户</param>
            /// <param name="password">只在mssql有用，数据库密码</param>
            /// <param name="timeOut"></param>
            /// <param name="httpPort"></param>
            public SqlString(DataType dataType, string serverIpOrName, string dbName, int port, string user, string password, int timeOut,int httpPort)
            {
              // An empty or null dbName stops the constructor here. Every field then keeps its
              // default: SQLite type, empty server name and connection string, null credentials,
              // zero port and timeout, and HTTP port 80.
              if(string.IsNullOrEmpty(dbName)) return;
                ipOrName = serverIpOrName;
                this.db = dbName;
                this.dataType = dataType;
                TimeOut = timeOut;
                User = user;
                Password = password;
                Port = port;
                this.httpPort = httpPort;
                switch (dataType)
                {
                    // No string is built for SQLite; InitSqlData builds its own from Db.
                    case DataType.SQLITE:
                        
                        break;

                    case DataType.MSSQL:
                        // For example, server "srv", port 1433 and Db "shop" give "Data
                        // Source=srv,1433;initial catalog=shop;User ID=…;Password=…". A port of 0
                        // adds no ",port" part. TimeOut and HttpPort never enter the string.
                        cs = "Data Source=" + this.IPorName + (port == 0 ? "" : ("," + Port)) + ";initial catalog=" + Db + ";User ID=" + User + ";Password=" + Password;
                        break;
                }
            }
            /// <summary>
            /// http端口
            /// </summary>
            public int HttpPort
            {
                get
                {
                    return httpPort;
                }
                set
                {
                    httpPort = value;
                }
            }
            public DataType DataType
            {
                get
                {
                    return this.dataType;
                }
            }
            public string User
            {
                get { return userName; }
                set { userName = value; }
            }
            public string Password
            {
                get { return passWord; }
                set { passWord = value; }
            }
            public int Port
            {
                get { return portNumber; }
                set { portNumber = value; }
            }

            /// <summary>
            /// 返回IP或者名字
            /// </summary>
            public string IPorName
            {
                get
                {
                    return ipOrName;
                }
            }
            /// <summary>
            /// 数据库名称
            /// </summary>
            public string Db
            {
                get
                {
                    return this.db;
                }
            }
            /// <summary>
            /// 是否连接成功。
            /// </summary>
            public bool IsConnection
            {
                // Set to true by InitSqlData after the connection opens; nothing in this class
                // sets it back to false.
                get
                {
                    return this.isConnection;
                }
                set
                {
                    isConnection = value;
                }
            }

            public int TimeOut { get { return timeOutValue; } set { timeOutValue = value; } }
            /// <summary>
            /// 连接的字符串
            /// </summary>
            public string ConnectionString
            {
                get
                {
                    return this.cs;
                }
                // Replacing the value overrides the string built in the constructor; only the
                // MSSQL branch of InitSqlData reads it.
                set
                {
                    this.cs = value;
                }
            }

        }
        /// <summary>
        /// Shared connection and command state for the active configuration. Assigning SqlConfig
        /// again creates new objects in place of these.
        /// </summary>
        private static SQLiteConnection conSqlite;
        private static SQLiteCommand cmdSqlite;
        private static SqlConnection connMssql=null;
        private static SqlCommand cmdMssql=null;
        /// <summary>
        /// Most query methods read sql.DataType without a null check, so SqlConfig must be assigned
        /// before they are used.
        /// </summary>
        private static SqlString sql = null;
        #endregion

        #region 属性

        /// <summary>
        /// 设置连接字符串。
        /// </summary>
        public static SqlString SqlConfig
        {
            get
            {
                return sql;
            }
            set
            {
                // Order matters here. The config is stored first because every later step reads
                // it. If the connection cannot be opened, the setter stops before seeding, leaving
                // IsConnection false. InitSqlVar runs last because it reads rows that InitDb
                // creates on a fresh database, such as the CorS row with code 000001.
                sql = value;
                // This runs for every database type, because it checks only DbDefine.dbFile.
                CreateSqliteDb();
                if (!InitSqlData()) return;
                // ExecuteScalar returns null both for an empty SysConfig table and for a failed
                // query, since it catches the error. Either case leads to InitDb seeding the
                // database.
                var sysConfigId=ExecuteScalar("select Id from SysConfig");
                if(sysConfigId==null)
                    InitDb();
                InitSqlVar();
            }
        }


        #endregion

        #region 初始化关联数据




        /// <summary>
        /// Opens the connection for the configured type and returns false only when the MSSQL open
        /// fails. Every other type takes the SQLite branch, which uses sql.Db as the file data
        /// source. Exceptions from that Open are not caught here and reach the SqlConfig setter's
        /// caller.
        /// </summary>
        private static bool InitSqlData()
        {
            switch (sql.DataType)
            {

                case DataType.MSSQL:
                    connMssql = new SqlConnection(sql.ConnectionString);
                    cmdMssql = new SqlCommand();
                    cmdMssql.Connection = connMssql;
                    if (!SqlOpen())
                        return false;
                    break;
                default:
                    conSqlite = new SQLiteConnection();
                    cmdSqlite = new SQLiteCommand();
                    SQLiteConnectionStringBuilder scb = new SQLiteConnectionStringBuilder();
                    scb.DataSource = sql.Db;
                    conSqlite.ConnectionString = scb.ToString();
                    conSqlite.Open();
                    cmdSqlite.Connection = conSqlite;
                    break;
            }
            // Reached only after the open has succeeded.
            sql.IsConnection = true;
            return true;
        }
        /// <summary>
        /// 打开数据库
        /// </summary>
        /// <returns></returns>
        private static bool SqlOpen()
        {
            // Returns false when no configuration has been set.
            if (sql == null) return false;
            try
            {
                // Opens only when the connection is not already open, so the connection stays open
                // between calls. Each MSSQL query path calls this first.
                if (connMssql.State != ConnectionState.Open)
                    connMssql.Open();
                return true;
            }
            catch (Exception e)
            {
                // A failed open closes the connection and disposes the shared command before
                // showing the error to the user.
                SqlClose();
                MessageBox.Show(sql.IPorName + " 数据库连接错误 - 服务器打开失败：" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        private static void SqlClose()
        {
            // Null checks are needed because either object may not have been created yet.
            if (connMssql != null)
            {
                connMssql.Close();
            }
            if (cmdMssql != null)
            {
                cmdMssql.Dispose();
            }
        }

        #endregion

        #region 对象
        /// <summary>
        /// 执行 sql 。允许执行修改和删除对象。
        /// </summary>
        /// <param name="sqlString"></param>
        /// <returns>受影响的行数；无法打开数据库时返回 -1。</returns>
        public static int ExecuteNonQuery(string sqlString)
        {
            // Returns the affected-row count. It returns -1 only when the MSSQL connection cannot
            // open. Any other error is shown, then wrapped and rethrown, so callers must catch it.
            // Every type other than MSSQL runs on the SQLite command.
            try
            {
                switch (sql.DataType)
                {
                    case DataType.MSSQL:
                        if (!SqlOpen())
                            return -1;
                        cmdMssql.CommandText = sqlString;
                        return cmdMssql.ExecuteNonQuery();

                    default:
                        cmdSqlite.CommandText = sqlString;
                        return cmdSqlite.ExecuteNonQuery();

                }

            }
            catch (Exception e)
            {
                MessageBox.Show(sqlString + "\r\nExecuteNonQuery\r\n" + e.Message);
                throw new Exception("ExecuteNonQuery", e);
            }
        }


        /// <summary>
        /// 执行多条sql
        /// </summary>
        /// <param name="sqlStrings"></param>
        public static void ExecuteNonQuery(params string[] sqlStrings)
        {
            // A null or empty array does nothing.
            if (sqlStrings == null || sqlStrings.Length == 0) return;
            // Unlike the single-statement overload, errors here are shown and swallowed, and the
            // method returns normally.
            try
            {
                switch (sql.DataType)
                {
                    case DataType.MSSQL:
                        if (!SqlOpen())
                            return;
                        // MSSQL statements run one by one with no transaction, so statements
                        // before a failing one stay applied.
                        foreach (var item in sqlStrings)
                        {
                            cmdMssql.CommandText = item;
                            cmdMssql.ExecuteNonQuery();
                        }

                        break;

                    default:
                        cmdSqlite.Parameters.Add(cmdSqlite.CreateParameter());
                        // SQLite statements share one transaction. Either all of them commit, or
                        // the first failure rolls back the earlier ones and the exception is
                        // rethrown to the outer catch.
                        DbTransaction tran = conSqlite.BeginTransaction();
                        {

                            try
                            {
                                for (int i = 0; i < sqlStrings.Length; i++)
                                {
                                    cmdSqlite.CommandText = sqlStrings[i];
                                    cmdSqlite.Parameters[0].Value = i.ToString();
                                    cmdSqlite.ExecuteNonQuery();
                                }
                                tran.Commit();
                            }
                            catch
                            {
                                tran.Rollback();
                                throw;
                            }


                        }
                        break;
                } return;

            }
            catch (Exception e)
            {
                MessageBox.Show("public static void ExecuteNonQuery(params string[] sqlStrings)  " + e.Message);
            }
        }
        /// <summary>
        /// 执行 sql。返回一个一个对象。
        /// </summary>
        /// <param name="sqlString"></param>
        /// <returns></returns>
        public static object ExecuteScalar(string sqlString)
        {
            // Returns the first column of the first row. It returns null when the MSSQL open
            // fails, when the query throws (after a message), or when the result set is empty.
            try
            {
                switch (sql.DataType)
                {
                    case DataType.MSSQL:
                        if (!SqlOpen())
                            return null;
                        cmdMssql.CommandText = sqlString;
                        return cmdMssql.ExecuteScalar();

                    // SQLite is an explicit case here. Any other type falls through to the assert
                    // and returns null.
                    case DataType.SQLITE:
                        cmdSqlite.CommandText = sqlString;
                        return cmdSqlite.ExecuteScalar();

                }
                Debug.Assert(false);
                return null;
            }
            catch (Exception e)
            {
                MessageBox.Show(sqlString + "\r\nExecuteScalar\r\n" + e.Message);
                return null;
            }

        }

        /// <summary>
        /// 执行带参数的 sql，values 依次绑定到 @p0, @p1, ...
        /// </summary>
        public static int ExecuteNonQuery(string sqlString, object[] values)
        {
            try
            {
                // ParamCommand binds values to @p0, @p1 and so on on the shared command.
                var cmd = ParamCommand(sqlString, values);
                if (cmd == null) return -1;
                // Parameters are cleared in finally, even on failure, so they do not stay on the
                // shared command for the next call.
                try { return cmd.ExecuteNonQuery(); } finally { cmd.Parameters.Clear(); }
            }
            catch (Exception e)
            {
                MessageBox.Show(sqlString + "\r\nExecuteNonQuery\r\n" + e.Message);
                throw new Exception("ExecuteNonQuery", e);
            }
        }
        /// <summary>
        /// 执行带参数的 sql，返回第一行第一列。
        /// </summary>
        public static object ExecuteScalar(string sqlString, object[] values)
        {
            try
            {
                var cmd = ParamCommand(sqlString, values);
                if (cmd == null) return null;
                // Clearing in finally keeps the shared command free of these parameters after the
                // call.
                try { return cmd.ExecuteScalar(); } finally { cmd.Parameters.Clear(); }
            }
            catch (Exception e)
            {
                MessageBox.Show(sqlString + "\r\nExecuteScalar\r\n" + e.Message);
                return null;
            }
        }
        /// <summary>
        /// Returns null for an empty result. GetDataTable always returns a table, so no null check
        /// on the rows is needed.
        /// </summary>
        public static DataRow GetDataRow(string sqlString, object[] values)
        {
            var dataRows = GetDataRows(sqlString, values);
            if (dataRows.Count == 0) return null;
            return dataRows[0];
        }
        public static DataRowCollection GetDataRows(string sqlString, object[] values)
        {
            return GetDataTable(sqlString, values).Rows;
        }
        /// <summary>
        /// Never returns null. An empty table can mean no rows, an MSSQL open failure, or a logged
        /// error.
        /// </summary>
        public static DataTable GetDataTable(string sqlString, object[] values)
        {
            DataTable dt = new DataTable();
            try
            {
                var cmd = ParamCommand(sqlString, values);
                if (cmd == null) return dt;
                try
                {
                    // The adapter type follows the runtime type of the shared command that
                    // ParamCommand returned.
                    using (DbDataAdapter da = cmd is SqlCommand ? (DbDataAdapter)new SqlDataAdapter((SqlCommand)cmd) : new SQLiteDataAdapter((SQLiteCommand)cmd))
                        da.Fill(dt);
                }
                finally { cmd.Parameters.Clear(); }
            }
            catch (Exception e)
            {
                // Errors are logged, not shown, and the table filled so far is still returned.
                ErrorS.WriteLogFile(sqlString + "\r\nGetDataTable\r\n" + e.Message);
            }
            return dt;
        }
        /// <summary>
        /// 取共用的命令对象，写入 sql 并把 values 绑定到 @p0, @p1, ...；无法打开数据库时返回 null。
        /// </summary>
        private static DbCommand ParamCommand(string sqlString, object[] values)
        {
            // Picks the shared command for the configured type; any type other than MSSQL uses the
            // SQLite command.
            DbCommand cmd;
            if (sql.DataType == DataType.MSSQL)
            {
                if (!SqlOpen()) return null;
                cmd = cmdMssql;
            }
            else cmd = cmdSqlite;
            // Clears parameters left by an earlier call before binding the new values.
            cmd.Parameters.Clear();
            cmd.CommandText = sqlString;
            if (values != null)
                for (int i = 0; i < values.Length; i++)
                {
                    var p = cmd.CreateParameter();
                    p.ParameterName = "@p" + i;
                    // A null entry becomes DBNull.Value, so it is sent as SQL NULL. For example,
                    // values {5, null} bind @p0=5 and @p1=NULL.
                    p.Value = values[i] ?? DBNull.Value;
                    cmd.Parameters.Add(p);
                }
            return cmd;
        }


        #endregion

        #region 仅用于6大库

        /// <summary>
        /// Returns the first row ordered by the table's Id. SqlHeader follows select and whereSql
        /// follows it, so together they must form the rest of the query before order by. For
        /// example, tableName "T", SqlHeader "T.* from T", whereSql "where T.Enable=0" and ascById
        /// false give MSSQL "select  top 1 T.* from T where T.Enable=0 order by T.Id desc". SQLite
        /// gets the same query without top and with " limit 1" appended.
        /// </summary>
        internal static DataRow GetDataRow(string tableName,string SqlHeader,string whereSql, bool ascById)
        {
            StringBuilder sb = new StringBuilder();
            switch (sql.DataType)
            {
                case DataType.MSSQL:
                    sb.Append("select  top 1 " + SqlHeader);
                    sb.Append(" " + whereSql);
                    sb.Append(" order by "+tableName+".Id "+ (ascById?"asc":"desc"));
                    break;
                case DataType.SQLITE:
                    sb.Append("select " +SqlHeader);
                    sb.Append(" " + whereSql);
                    sb.Append(" order by " + tableName + ".Id " + (ascById ? "asc" : "desc") + " limit 1");
                    break;
           
                default:
                    Debug.Assert(false);
                    break;
            }
            var dataRows= GetDataRows(sb.ToString());
            if (dataRows == null) return null;
            if (dataRows.Count == 0) return null;else 
                return dataRows[0];
        }
        /// <summary>
        /// 按给顶字段取数
        /// </summary>
        /// <param name="sqlString">不要包含 order by </param>
        /// <param name="orderBy">如 Name,不要包含 asc 或者 desc</param>
        /// <param name="asc"></param>
        /// <returns></returns>
        public static DataRow GetDataRow(string sqlString, string orderBy, bool asc)
        {
            // An empty orderBy runs sqlString unchanged and returns its first row.
            if (string.IsNullOrEmpty(orderBy)) return GetDataRow(sqlString);
            Debug.Assert(!sqlString.Contains(" order by "));
            StringBuilder sb = new StringBuilder(sqlString.Trim());
            switch (sql.DataType)
            {
                case DataType.MSSQL:
                    // Removes the first six characters of the trimmed text, so sqlString must
                    // begin with "select". For example, "select Name from T" with orderBy "Name"
                    // and asc true becomes "select  top 1  Name from T order by Name asc".
                    sb.Remove(0, 6);
                    sb.Insert(0, "select  top 1 ");
                    sb.Append(" order by " +( string.IsNullOrEmpty(orderBy)?" Id ":orderBy) + (asc ? " asc" : " desc"));
                    break;
                case DataType.SQLITE:
                    // For SQLite, the same example becomes "select Name from T order by Name asc
                    // limit 1".
                    sb.Append(" order by " +( string.IsNullOrEmpty(orderBy)?" Id ":orderBy )+ (asc ? " asc" : " desc") + " limit 1");
                    break;

                default:
                    Debug.Assert(false);
                    break;
            }
            
            return GetDataRow(sb.ToString());
        }
        /// <summary>
        /// 执行 sql 语句，返回结果集的第一行。
        /// </summary>
        /// <param name="sqlString">要执行的 sql 语句</param>
        /// <returns></returns>
        public static DataRow GetDataRow(string sqlString)
        {
            // Returns the first row, or null when the query yields no rows or fails.
            var dataRows = GetDataRows(sqlString);
            if (dataRows == null) return null;
            if (dataRows.Count == 0) return null;
            return dataRows[0 ];
        }



        /// <summary>
        /// 执行 sql 语句，返回结果集 。
        /// </summary>
        /// <param name="sqlString">要执行的 sql 语句</param>
        /// <returns></returns>
        public static DataRowCollection GetDataRows(string sqlString)
        {
            return GetDataTable(sqlString).Rows;
        }
        /// <summary>
        /// 执行 sql 语句，返回结果集 。
        /// </summary>
        /// <param name="sqlString">要执行的 sql 语句</param>
        /// <returns></returns>
        public static DataTable GetDataTable(string sqlString)
        {
            // Any type other than MSSQL is read through SQLite.
            switch (sql.DataType)
            {
                case DataType.MSSQL:
                    return GetTableMssql(sqlString);

                default:
                   return GetTableSqlite(sqlString);
            }
        }

        #region    最后
        /// <summary>
        /// 工作区读取列表时为 true，其间的分页读取只取一页（起始行 SysConfig._Temp_uint）；其它时候取全部。
        /// </summary>
        public static bool Paging { get; set; }
        /// <summary>
        /// 按系统设置的分组数量分页取数。
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="whereSql"></param>
        /// <param name="values">依次绑定到 whereSql 中的 @p0, @p1, ...；null 时不绑定</param>
        /// <returns></returns>
        internal static DataRowCollection GetDataRows(string tableName, string SqlHeader, string whereSql, object[] values = null)
        {
            // With Paging off, or a GroupDataCount of 0, count 0 is passed and every row comes
            // back. Otherwise the query reads one page of GroupDataCount rows starting at
            // _Temp_uint.
            if (!Paging) return GetDataRows(tableName, SqlHeader, whereSql, 0, 0, values);
            if (SysConfig.SysConfigParams.GroupDataCount != 0)
                return GetDataRows(tableName, SqlHeader, whereSql,
                   SysConfig.SysConfigParams._Temp_uint, SysConfig.SysConfigParams.GroupDataCount, values);
            else
                return GetDataRows(tableName, SqlHeader, whereSql, 0, 0, values);
        }


        /// <summary>
        /// 分页取数，count 为 0 时取全部。
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="whereSql">条件，含order by</param>
        /// <returns></returns>
        internal static DataRowCollection GetDataRows(string tableName, string SqlHeader, string whereSql,uint index,uint count, object[] values = null)
        {
            Debug.Assert(!string.IsNullOrEmpty(tableName));
            Debug.Assert(!string.IsNullOrEmpty(SqlHeader));
            StringBuilder sb = new StringBuilder();
            switch (sql.DataType)
            {
                case DataType.MSSQL:
                    // For MSSQL the page size goes into a top clause; count 0 adds none.
                    sb.Append("select " + ((count == 0) ? " " : (" top " + count + " ")) + SqlHeader);
                    break;
                case DataType.SQLITE:
                    sb.Append("select " + SqlHeader);
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
            sb.Append("  ");
            // With count 0, whereSql is appended as given and index is ignored.
            if (count == 0)
            {
                sb.Append(whereSql);

            }
            else
            {
                switch (sql.DataType)
                {

                    case DataType.MSSQL:
                        if (string.IsNullOrEmpty(whereSql))
                        {
                            // Without a filter, the first index ids are skipped through "not in".
                            // For example, index 40 and count 20 give "select  top 20 … where T.Id
                            // not in (select top 40 T.Id from T)".
                            sb.Append(" where " + tableName + ".Id not in (select top " + index + " " + tableName + ".Id from " + tableName + ")");
                        }
                        else
                        {
                            // The filter is split at the first whitespace-led "order by" so the
                            // "not in" condition can go before the ordering. The filter gets "and"
                            // if it already contains the word where, otherwise "where". For
                            // example, "where T.Flag=1 order by T.Id" with index 40 becomes "where
                            // T.Flag=1 and T.Id not in (select top 40 T.Id from T where T.Flag=1
                            // order by T.Id) order by T.Id".
                            var orderByMatch = System.Text.RegularExpressions.Regex.Match(whereSql, @"\sorder\s+by\s+", RegexOptions.IgnoreCase);
                            var filter = orderByMatch.Success ? whereSql.Substring(0, orderByMatch.Index) : whereSql;
                            sb.Append(filter);
                            sb.Append((Regex.IsMatch(filter, @"\bwhere\b", RegexOptions.IgnoreCase) ? " and " : " where ") + tableName + ".Id not in (select top " + index + " " + tableName + ".Id from " + tableName + " " +
                                      whereSql + ")");
                            if (orderByMatch.Success) sb.Append(whereSql.Substring(orderByMatch.Index));
                        }
                        break; 
                    case DataType.SQLITE:
                        sb.Append(whereSql);
                        // SQLite's "limit index,count" skips index rows and returns the next count
                        // rows. For example, 40,20 returns rows 41 to 60.
                        sb.Append(" limit " + index + "," + count);
                        break;

                    default:
                        Debug.Assert(false);
                        break;
                }
            }
            // When values are given, the parameterized path binds the @p placeholders in whereSql;
            // otherwise the text runs as is.
            return values == null ? GetDataRows(sb.ToString()) : GetDataRows(sb.ToString(), values);
        }


        /// <summary>
        /// Uses its own adapter on conSqlite rather than the shared command, so cmdSqlite's text
        /// and parameters are left as they were.
        /// </summary>
        private static DataTable GetTableSqlite(string sqlString)
        {
            SQLiteDataAdapter da = new SQLiteDataAdapter(sqlString, conSqlite);
            DataTable dt = new DataTable();
            try
            {
                da.Fill(dt);
            }
            catch (Exception e)
            {
                // Errors are logged, and the table is returned however far it was filled.
                ErrorS.WriteLogFile(sqlString + "\r\nGetTableSqlite\r\n" + e.Message);
            }
            finally
            {
                da.Dispose();
            }
            return dt;
        }

        /// <summary>
        /// Fills through the shared MSSQL command, overwriting its text. It returns an empty table
        /// when the connection cannot open or the query fails.
        /// </summary>
        private static DataTable GetTableMssql(string sqlString)
        {
            Debug.Assert(sql.DataType == DataType.MSSQL);
            DataTable dt = new DataTable();
            SqlDataAdapter sda;
            if (sql == null) return dt;

            if (!SqlOpen()) return dt;
            using (sda = new SqlDataAdapter(cmdMssql))
            {
                try
                {
                    cmdMssql.CommandText = sqlString;
                    sda.Fill(dt);
                }
                catch (Exception e)
                {
                    ErrorS.WriteLogFile(sqlString + "\r\nGetTableMssql\r\n" + e.Message);
                }
            }
            return dt;
        }



        #endregion





        /// <summary>
        /// 返回最新插入的ID
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static long GetLastInsertId(string tableName)
        {
            // Both branches go through ExecuteScalar, so a failed query gives null here and the
            // method returns -1.
            object valInsert = null;
            switch (sql.DataType)
            {
                case DataType.MSSQL:
                    // IDENT_CURRENT reports the last identity generated for the named table in any
                    // session. Single quotes are doubled so the name stays inside the string
                    // literal.
                    valInsert = ExecuteScalar("SELECT IDENT_CURRENT('" + (tableName ?? string.Empty).Replace("'", "''") + "')");
                    break;
                case DataType.SQLITE:
                    // last_insert_rowid is tracked per connection and ignores tableName. It
                    // reports the rowid of the latest insert made through conSqlite into any
                    // table.
                    valInsert = ExecuteScalar("SELECT last_insert_rowid()");
                    break;
                
                default:
                    Debug.Assert(false);
                    break;
            }
            if (valInsert == null) return -1;
            return long.Parse(valInsert.ToString());
        }
        #endregion

        #region 创建数据库


        /// <summary>
        /// 创建 sqlite 数据库文件并建表
        /// </summary>
        private static void CreateSqliteDb()
        {
            // Does nothing if the file already exists, so the script runs only when the file is
            // first created.
            if (File.Exists(DbDefine.dbFile)) return;
            SQLiteConnection.CreateFile(DbDefine.dbFile);
            // These locals shadow the static connection and command, which stay untouched; the
            // locals are disposed at the end.
            SQLiteConnection conSqlite = new SQLiteConnection();
            SQLiteCommand cmdSqlite = new SQLiteCommand();

            SQLiteConnectionStringBuilder scb = new SQLiteConnectionStringBuilder();
            scb.DataSource = DbDefine.dbFile;
            conSqlite.ConnectionString = scb.ToString();
            conSqlite.Open();
            cmdSqlite.Connection = conSqlite;

            Assembly ass = Assembly.GetExecutingAssembly();
            TextReader tr =
               new StreamReader(ass.GetManifestResourceStream("ELLADOR.Data.Script.sqlite.txt"));
            string line;
            // Each script line runs as a separate statement, so one statement cannot span lines.
            while ((line = tr.ReadLine()) != null)
            {
                cmdSqlite.CommandText = line;
                cmdSqlite.ExecuteNonQuery();
            }
            tr.Dispose();
            cmdSqlite.Dispose();
            conSqlite.Dispose();
        }
        /// <summary>
        /// 添加表
        /// </summary>
        private static void CreateMssqlDb()
        {
            // Forwards to the method that creates the drateNo database.
            CreateMssqlDbForDouble();
        }

        /// <summary>
        /// 创建 drateNo 数据库并执行建表脚本。
        /// </summary>
        private static void CreateMssqlDbForDouble()
        {
            // Needs the shared MSSQL connection open; otherwise it returns without doing anything.
            if (!SqlOpen()) return;

            string mdfDir = DbDefine.baseDir;
            // Data and log files go into DbDefine.baseDir by plain concatenation, so the directory
            // must end with a separator. Both files start at SIZE = 1 (megabytes by default in
            // T-SQL) and grow by 10%.
            StringBuilder creator = new StringBuilder(
                "CREATE DATABASE [drateNo]  ON (NAME = N'drateNo_Data', FILENAME =N'" + mdfDir +
                    "drateNo_Data.MDF' , SIZE = 1, FILEGROWTH = 10%) LOG ON (NAME = N'drateNo_Log',FILENAME =N'" +
                    mdfDir + "drateNo_Log.LDF' , SIZE = 1, FILEGROWTH = 10%)");
            cmdMssql.CommandText = creator.ToString();
            cmdMssql.ExecuteNonQuery();
            Assembly ass = Assembly.GetExecutingAssembly();
            TextReader tr =
               new StreamReader(ass.GetManifestResourceStream("ELLADOR.Data.Script.mssql.txt"));
            // Unlike the SQLite script, the whole MSSQL script is sent as one command text.
            creator.Clear().Append(tr.ReadToEnd());

            cmdMssql.CommandText = creator.ToString();
            cmdMssql.ExecuteNonQuery();
            tr.Dispose();
        }
        /// <summary>
        /// 初始化数据库。
        /// </summary>
        private static void InitDb()
        {
            // Seeds a fresh database in dependency order. Groups are inserted first, because their
            // Id is read afterwards for the CorS row and the root user.
            GroupS adminGroup = new GroupS(GroupS.EnumFlag.操作员分类);
            adminGroup.Name = "管理员组";
            adminGroup.Insert();

            GroupS cashierGroup = new GroupS(GroupS.EnumFlag.操作员分类);
            cashierGroup.Name = "收银员组";
            cashierGroup.Insert();

            GroupS defaultCorSGroup = new GroupS(GroupS.EnumFlag.客商分类);
            defaultCorSGroup.Name = "未命名客商分类";
            defaultCorSGroup.Insert();

            GroupS retailGroup = new GroupS(GroupS.EnumFlag.客商分类);
            retailGroup.Name = "零售客户";
            retailGroup.Insert();

            // InitSqlVar later looks up this CorS row by code 000001 as the point-of-sale
            // customer.
            ExecuteNonQuery("insert into CorS(Code,Name,GroupSId,Enable,Flag) values('000001','零售客户',"+retailGroup.Id + ",0,0)");

            GroupS defaultProductGroup = new GroupS(GroupS.EnumFlag.商品分类);
            defaultProductGroup.Name = "未命名商品分类";
            defaultProductGroup.Insert();

            var us = new UserS(UserS.EnumFlag.操作员);
            us.UserNO = "root";
            us.Name = "系统管理员";
            us.GroupSId = adminGroup.Id;
            us.Enable = UserS.EnumEnable.启用;
            us.Insert();

            var sc = new SysConfig();
            sc.AutoMoney =false;
            sc.ScoreValue = 1;
            sc.WeiBaoAlertDay = 30;
            sc.RequestTime = 24;
            sc.Ver = "50.3";
            sc.AutoAuditor = false;
            sc.AutoPost = false;
            sc.DecimalPlaces = 2;
            sc.DefaultKaoHeFenShu = 10;
            sc.LastPurchasePrice = true;
            sc.NegativeSales = false;
            sc.EditMode = 0;
            sc.CalcMoneyAfterSaleServiceS = AfterSaleServiceS.EnumEnable.维护完工;
            sc.Note = "总店";
            // Once this row exists, the SysConfig check in the SqlConfig setter no longer triggers
            // seeding.
            sc.Insert();

            List<string> iniSql = new List<string>();

            Assembly ass = Assembly.GetExecutingAssembly();
            TextReader tr =
                new StreamReader(ass.GetManifestResourceStream("ELLADOR.Data.Script.DefaultData.txt"));
            string line;
            while ((line = tr.ReadLine()) != null) iniSql.Add(line);
            // An empty default-data script adds no statements, so nothing more is run.
            if (iniSql.Count == 0) return;
            // Runs through the multi-statement overload. On SQLite that means one transaction, and
            // errors there are shown rather than thrown.
            ExecuteNonQuery(iniSql.ToArray());
        }

        internal static void InitSqlVar()
        {



            // The direct cast on the next lines requires the scalar to be boxed as a long.
            var posUserId = ExecuteScalar("select Id from CorS where Code like '000001'");
            Debug.Assert(posUserId != null);
            DbDefine.posUserId = (long )posUserId;

            
            
            

            // Takes the JieZhuanS row with the highest Id. Its OrderDateTime must be text in the
            // 14-digit yyyyMMddHHmmss form, and with no rows jieZhuan is null.
            var dr = SQLdata.GetDataRow("select OrderDateTime from JieZhuanS ","Id",false) ;
            if(dr!=null)
                DbDefine.jieZhuan = DateTime.ParseExact(dr[0] as string, "yyyyMMddHHmmss", null);
            else
                DbDefine.jieZhuan=null;
            DbDefine.jieZhuanStart =JieZhuanS.GetTheStart();
            // Looks up the UniqueS row with Flag 5 and the given name; this cast also requires a
            // boxed long.
            DbDefine.cashBankId = (long)ExecuteScalar("select Id from UniqueS where Flag=5 and Name like'现金'");
            DbDefine.mediaFileDirForClient =Utility.GetFilePathStart( "", "");
            // Runs last and sets DbDefine.systemName from the company name in
            // SysConfig.SysConfigParams.
            WhoAreYou();
        }
        /// <summary>
        /// 删除配置目录下除 drateNo.xml 以外的文件
        /// </summary>
        private static void ClearConfig()
        {
            // Only files directly in the directory are listed. Any path containing "drateNo.xml"
            // is kept, because the test matches the full path.
            string[] files = Directory.GetFiles(DbDefine.appConfigDir);
            foreach (var item in files)
            {
                if (item.Contains("drateNo.xml")) continue;
                try
                {
                    // A file that cannot be deleted is skipped silently and stays in place.
                    File.Delete(item);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// 根据公司名称确定系统名称
        /// </summary>
        internal static void WhoAreYou()
        {
            // The configured CompanyName must match one of these two names exactly, case included.
            // A match sets systemName to that entry's ToString(); otherwise the fixed
            // community-edition label is used.
            List<Company> cs = new List<Company>{
              new           Company{Name="华皓商业管理系统",Flag=VerInfo.开发版},
             
                new Company{Name="prinoria",Flag=VerInfo.高级版}
            };
            var s =  cs.Find(f=>f.Name==SysConfig.SysConfigParams.CompanyName);
            if (s == null)
            {
                DbDefine.systemName = "华皓商业管理系统 - （社区版）";
            }
            else
            {
                DbDefine.systemName = s.ToString();
            }



        }
        #endregion
    }
}
