/*
 * Exchanges data between a remote MSSQL server and the local SQLite file DbDefine.dbFile, working
 * from a hidden window. At startup and on each timer tick, it first replaces local lookup tables
 * with server rows in one local transaction. It then uploads local offline records not yet sent,
 * keeping a per-table position in dataIndex that is saved as the config's PosOffLineDataIndex. The
 * SQLite connection fields are opened by LoadLocalDbFile and released by DisposeLocalDbFile around
 * each use. Closing only hides the window unless the exit menu is used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ELLADOR.Data;
using System.Data.SQLite;
using System.Data;
using ELLADOR.Data.Table;
using PosUtility;
using DrateNo.Utility;
using System.Timers;
using System.Diagnostics;
using System.Resources;
using System.Collections;
using System.Data.Common;
using DrateNo.Utility.Net;
using DataExchange.Properties;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.Login;

namespace DataExchange
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Valid only between LoadLocalDbFile and DisposeLocalDbFile. Every method that reads or
        /// writes SQLite opens and releases them itself.
        /// </summary>
        private SQLiteConnection conSqlite;
        private SQLiteCommand cmdSqlite;

        private bool canClose = false;
        private DataConfig dataConfig = null;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so UI updates from the
        /// exchange go through the Dispatcher.
        /// </summary>
        private Timer timerData = null;

        /// <summary>
        /// Maps a table name to its upload position. Rows are read back with Id greater than this
        /// value, and a missing table counts as -1.
        /// </summary>
        private Dictionary<string, int> dataIndex = new Dictionary<string, int>();

        public MainWindow()
        {
            InitializeComponent();

            InitVar();
            // The first exchange runs in the constructor on the UI thread. The timer starts in
            // InitVar but gets its Elapsed handler only in InitEvent; the first tick is still
            // minutes away.
            RefreshDataNow();
            InitEvent();
        }

        private void InitVar()
        {
            dataConfig = DrateNoConfig.AppConfig.DataConfigItems.FirstOrDefault(f => f.Flag == DrateNoConfig.AppConfig.DataFlag);
            // With no matching DataConfig, no timer is created, and RefreshDataNow does nothing.
            if (dataConfig == null)
            {
                this.listBoxLog.Items.Add(DateTime.Now + ":请重启数据交换器");
                return;
            }

            this.listBoxLog.Items.Add(DateTime.Now + ":数据交换器启动");
            this.labelTime.Content = "下次数据交换时间为：" + DateTime.Now.AddMinutes(DrateNoConfig.AppConfig.DataExchangeTime);

            if (!string.IsNullOrEmpty(dataConfig.PosOffLineDataIndex))
            {
                // The stored format is "Table:Id;Table:Id;". The empty piece after the trailing
                // ';' is skipped, and pieces without exactly one ':' are ignored. A repeated table
                // name makes Dictionary.Add throw.
                foreach (var entry in dataConfig.PosOffLineDataIndex.Split(';'))
                {
                    if (string.IsNullOrEmpty(entry))
                        continue;
                    var tableAndId = entry.Split(':');
                    if (tableAndId.Length == 2)
                    {
                        int id = -1;
                        var parsed = int.TryParse(tableAndId[1], out id);
                        // The assert works only in debug builds. In a release build a failed parse
                        // leaves id at 0, since TryParse overwrites the -1.
                        Debug.Assert(parsed);

                        this.dataIndex.Add(tableAndId[0], id);
                    }
                }
            }

            timerData = new Timer();
            // Converts minutes to milliseconds; for example, 30 minutes gives 1,800,000.
            timerData.Interval = DrateNoConfig.AppConfig.DataExchangeTime * 60 * 1000;
            timerData.Enabled = true;
            timerData.Start();

            this.Hide();

            //设置自动启动
            WindowsUtility.SetStartWithWindows(true, DbDefine.baseDir + "DataExchange.exe");
        }

        private void InitEvent()
        {
            if (timerData != null)
                timerData.Elapsed += new ElapsedEventHandler((ss, ee) => RefreshDataNow());

            this.Closing += new System.ComponentModel.CancelEventHandler((ss, ee) => CloseThis(ee));
            this.显示MenuItem.Click += new RoutedEventHandler((ss, ee) => this.Show());
            this.退出MenuItem.Click += new RoutedEventHandler((ss, ee) => CloseNow());
            this.系统配置MenuItem.Click += new RoutedEventHandler((ss, ee) => ShowConfig());
            this.数据检查MenuItem.Click += new RoutedEventHandler((ss, ee) => CheckData());
            this.请货单MenuItem.Click += new RoutedEventHandler((ss, ee) => BuildPosRequest());

            this.buttonRefresh.Click += new RoutedEventHandler((ss, ee) => RefreshDataNow());
        }

        private void BuildPosRequest()
        {
            // Each request needs a fresh login, and LoginUser is cleared again after the dialog
            // closes.
            UserS.LoginUser = LoginUtility.MiniLogin();
            if (UserS.LoginUser == null)
            {
                MessageWindow.Show("请登录");
                return;
            }

            DrateNoConfig.UserConfig = ConfigSerializer.LoadUserConfig(UserS.LoginUser.Id);

            // Looks up the POS record for this machine's configured PosNO before opening the
            // request form.
            var pos = PosS.GetObject(DrateNoConfig.AppConfig.PosNO);
            Debug.Assert(pos != null);

            var w = new QingHuoDan();
            w.Init(pos);
            w.ShowDialog();

            UserS.LoginUser = null;
        }

        private void CheckData()
        {
            LoadLocalDbFile();

            // count(*) always returns one row, so the message appears whenever the query succeeds,
            // even with 0.
            this.cmdSqlite.CommandText = "select count(*) from PosShiftS where EndDateTime not like '' order by Id desc limit 50 ";
            var count = cmdSqlite.ExecuteScalar();

            DisposeLocalDbFile();

            if (count != null)
                MessageBox.Show("交班记录存在 " + count.ToString() + " 条异常");
        }

        private void RefreshDataNow()
        {
            if (dataConfig == null)
                return;

            // Download comes first. The upload step runs only if the local database file exists
            // afterwards.
            DownloadServerData();
            if (File.Exists(DbDefine.dbFile))
                StartTimer();
        }

        private void ShowConfig()
        {
            var w = new MainConfig();
            w.Init();
            w.ShowDialog();
        }

        private void StartTimer()
        {
            // BackupRemote is empty, so this step does nothing.
            BackupRemote();
            //上传离线数据
            UploadOfflineData();

            //时间提示
            labelTime.Dispatcher.Invoke(new Action(() =>
            {
                labelTime.Content = "下次数据交换时间为：" + DateTime.Now.AddMinutes(DrateNoConfig.AppConfig.DataExchangeTime);
            }));
        }

        private void CloseNow()
        {
            this.canClose = true;
            this.Close();
        }

        private void CloseThis(System.ComponentModel.CancelEventArgs ee)
        {
            // Only CloseNow sets canClose. Any other close is cancelled and the window is hidden.
            if (this.canClose)
                return;

            ee.Cancel = true;
            this.Hide();
        }

        private void LoadLocalDbFile()
        {
            this.conSqlite = new SQLiteConnection();
            this.cmdSqlite = new SQLiteCommand();

            var cssb = new SQLiteConnectionStringBuilder();
            // The connection string holds only the file path.
            cssb.DataSource = DbDefine.dbFile;
            this.conSqlite.ConnectionString = cssb.ToString();
            this.conSqlite.Open();
            this.cmdSqlite.Connection = conSqlite;
        }
        private void DisposeLocalDbFile()
        {
            this.cmdSqlite.Dispose();
            this.conSqlite.Close();
            this.conSqlite.Dispose();
        }

        private bool CheckServerSuccess()
        {
            // Probes the server's address and port within the configured timeout, and logs a
            // failure.
            var connected = NetUtility.TestConnection(dataConfig.DataAddress, dataConfig.Port, dataConfig.TimeOut);
            if (!connected)
                AddLog(DateTime.Now + ":远程服务器连接失败");

            return connected;
        }

        private void BackupRemote()
        {
        }

        private void DownloadServerData()
        {
            // Only an MSSQL configuration is downloaded. Enum.Parse throws if DataType is not a
            // DataType name.
            if ((DataType)Enum.Parse(typeof(DataType), dataConfig.DataType) != DataType.MSSQL)
                return;

            if (!CheckServerSuccess())
                return;

            //组装SQL语句
            SQLdata.SqlConfig = new SQLdata.SqlString((DataType)Enum.Parse(typeof(DataType), dataConfig.DataType),
                            dataConfig.DataAddress, dataConfig.DataName,
                            dataConfig.Port, dataConfig.DataUser, dataConfig.DataPassword, dataConfig.TimeOut, dataConfig.HttpPort);

            var sqlStrings = new List<string>();

            // Each table gets a delete of the whole local table, followed by inserts of the chosen
            // server rows with their server Ids.
            sqlStrings.Add("delete from CorS  ");
            sqlStrings.AddRange(FormatTableToSql("CorS", SQLdata.GetDataTable("select * from CorS where Enable=0 and (Flag=0 or Flag=2)")));

            sqlStrings.Add("delete from StoreS  ");
            sqlStrings.AddRange(FormatTableToSql("StoreS", SQLdata.GetDataTable("select * from StoreS where Enable=0 ")));

            sqlStrings.Add("delete from ProductS  ");
            sqlStrings.AddRange(FormatTableToSql("ProductS", SQLdata.GetDataTable("select * from ProductS where Enable=0 and (Flag=0 or Flag=1)")));

            sqlStrings.Add("delete from ProductSInStoreS ");
            // Stock rows are limited to the store of this POS, and the PosS copy keeps only this
            // POS's record.
            sqlStrings.AddRange(FormatTableToSql("ProductSInStoreS", SQLdata.GetDataTable("select * from ProductSInStoreS where StoreSId in (select StoreSId from PosS where PosNO like '" + EscapeSql(DrateNoConfig.AppConfig.PosNO) + "')")));

            sqlStrings.Add("delete from GroupS ");
            sqlStrings.AddRange(FormatTableToSql("GroupS", SQLdata.GetDataTable("select * from GroupS where Enable=0 and  (Flag=0 or Flag=1)")));

            sqlStrings.Add("delete from SysConfig  ");
            sqlStrings.AddRange(FormatTableToSql("SysConfig", SQLdata.GetDataTable("select * from SysConfig")));

            sqlStrings.Add("delete from UserS  ");
            sqlStrings.AddRange(FormatTableToSql("UserS", SQLdata.GetDataTable("select * from UserS where Enable=0 and  Flag=2 ")));

            sqlStrings.Add("delete from UniqueS  ");
            sqlStrings.AddRange(FormatTableToSql("UniqueS", SQLdata.GetDataTable("select * from UniqueS where Enable=0 and (Flag=0 or Flag=5 or Flag=11 or Flag=12 or Flag=16 or Flag=17)")));//款号


            sqlStrings.Add("delete from PosS  ");
            sqlStrings.AddRange(FormatTableToSql("PosS", SQLdata.GetDataTable("select * from PosS where PosNO like '" + EscapeSql(DrateNoConfig.AppConfig.PosNO) + "'")));

            LoadLocalDbFile();
            this.cmdSqlite.Parameters.Add(this.cmdSqlite.CreateParameter());
            // All deletes and inserts run in one transaction. Any failure rolls everything back,
            // so the local tables stay as they were.
            var tran = this.conSqlite.BeginTransaction();
            try
            {
                for (int i = 0; i < sqlStrings.Count; i++)
                {
                    this.cmdSqlite.CommandText = sqlStrings[i];
                    this.cmdSqlite.Parameters[0].Value = i.ToString();
                    this.cmdSqlite.ExecuteNonQuery();
                }

                tran.Commit();

                AddLog(DateTime.Now + ":远程数据下载->成功");
            }
            catch (Exception ee)
            {
                AddLog(DateTime.Now + ":远程数据库下载失败->" + ee.Message);
                tran.Rollback();
            }
            finally
            {
                tran.Dispose();

                // Runs after both commit and rollback, while the command is still open. It reads
                // PosOfflineMode from whatever SysConfig the local file now holds.
                SavePosOffLineMode();

                DisposeLocalDbFile();
            }
        }

        //上传交班记录
        //上传ProductSIO\ProductSInZengSongS\VipIO
        //再上传PosOrderS
        private void UploadOfflineData()
        {
            // Reads all the data from SQLite and closes the file before sending anything.
            // Non-order tables are uploaded and checked first. Orders go only if that check
            // passes, and are checked separately.
            if (!CheckServerSuccess())
                return;

            LoadLocalDbFile();

            var list = new List<_SqlClass>();
            //先上传交班记录
            list.Add(GetSqlClassData("PosShiftS", "select * from PosShiftS where EndDateTime not like '' order by Id desc limit 0,50"));

            var id = GetPosOfflineDataIndex("ProductSIO");
            list.Add(GetSqlClassData("ProductSIO", "select * from ProductSIO where Id>" + id));
            id = GetPosOfflineDataIndex("ProductSInZengSongS");
            list.Add(GetSqlClassData("ProductSInZengSongS", "select * from ProductSInZengSongS where Id>" + id));
            id = GetPosOfflineDataIndex("VipIO");
            list.Add(GetSqlClassData("VipIO", "select * from VipIO where Id>" + id));
            id = GetPosOfflineDataIndex("PosOrderS");
            list.Add(GetSqlClassData("PosOrderS", "select * from PosOrderS where Id>" + id));

            DisposeLocalDbFile();

            //上传除PosOrderS外的数据
            var sqlClassNoPosOrders = list.Where(f => f.TableName != "PosOrderS");
            UploadSqlClassDataButPosOrder(sqlClassNoPosOrders);
            if (CheckUploadSqlClassData(sqlClassNoPosOrders))//上传成功才上传PosOrder
            {
                //上传PosOrder数据
                var posOrderClass = list.Where(f => f.TableName == "PosOrderS");
                // The list always holds a PosOrderS entry, so FirstOrDefault is never null here.
                UploadPosOrderClassData(posOrderClass.FirstOrDefault());
                CheckUploadSqlClassData(posOrderClass);
            }

            // Saves the config once more, after all position updates.
            ConfigSerializer.SaveConfig(DrateNoConfig.AppConfig, DbDefine.appConfigFile, true);
        }

        /// <summary>
        /// Builds one batch per table from local rows. Rows with an empty GuidString are skipped
        /// entirely. Each statement inserts without the Id column, only when the server has no row
        /// with that GUID. The GUIDs become a quoted list for an IN check; for example, two rows
        /// give 'g1','g2'.
        /// </summary>
        private _SqlClass GetSqlClassData(string tableName, string sql)
        {
            var sqlClass = new _SqlClass();

            sqlClass.TableName = tableName;
            sqlClass.Table = GetLocalTable(sql);

            var guidString = new StringBuilder();
            var orderNO = new StringBuilder();
            foreach (DataRow row in sqlClass.Table.Rows)
            {
                var guid = row["GuidString"] as string;
                if (string.IsNullOrEmpty(guid))
                    continue;

                guidString.Append("\'" + EscapeSql(guid) + "\',");

                // OrderNOList is filled only for tables that have an OrderNO column.
                if (sqlClass.Table.Columns.Contains("OrderNO"))
                    orderNO.Append("\'" + EscapeSql(row["OrderNO"].ToString()) + "\',");

                var sbName = new StringBuilder("if  not exists (select Id from " + tableName + " where GuidString like '" + EscapeSql(guid) + "')  insert into " + tableName + "(");
                var sbValue = new StringBuilder(" values (");
                FormatRowToSqlString(sqlClass.Table.Columns, row, ref sbName, ref sbValue, false);
                sqlClass.UploadData.Add(sbName.ToString() + sbValue.ToString());
            }

            // Removes the trailing comma when at least one GUID was added.
            if (guidString.Length > 0)
                guidString.Remove(guidString.Length - 1, 1);
            if (orderNO.Length > 0)
                orderNO.Remove(orderNO.Length - 1, 1);

            sqlClass.GuidStringList = guidString.ToString();
            sqlClass.OrderNOList = orderNO.ToString();

            return sqlClass;
        }

        private void UploadSqlClassDataButPosOrder(IEnumerable sqlClasses)
        {
            foreach (_SqlClass sc in sqlClasses)
            {
                // Sends each table's statements together as one ExecuteNonQuery array call.
                SQLdata.ExecuteNonQuery(sc.UploadData.ToArray());
            }
        }

        //确认上传成功
        private bool CheckUploadSqlClassData(IEnumerable sqlClasses)
        {
            var allUploaded = true;

            foreach (_SqlClass sc in sqlClasses)
            {
                if (string.IsNullOrEmpty(sc.GuidStringList))
                {
                    AddLog(DateTime.Now + ":" + sc.TableName + "->" + "没有可上传数据");
                }
                else if (SQLdata.ExecuteScalar("select Id from " + sc.TableName + " where  cast(GuidString as varchar(50)) in (" + sc.GuidStringList + ")") == null)
                {   
                    allUploaded = false;

                    sc.UploadSuccess = false;
                    AddLog(DateTime.Now + ":" + sc.TableName + "->" + "上传失败");
                }
                else
                {
                    sc.UploadSuccess = true;
                    // On success the position moves forward by the number of statements sent for
                    // this table.
                    UpdatePosOfflineDataIndex(sc.TableName, GetPosOfflineDataIndex(sc.TableName) + sc.UploadData.Count);
                    AddLog(DateTime.Now + ":" + sc.TableName + "->" + "上传成功");
                }
            }

            return allUploaded;
        }

        private void UploadPosOrderClassData(_SqlClass posOrderClass)
        {
            // Every local order row is sent, with or without a GuidString. The check afterwards
            // looks only at rows that had one.
            foreach (DataRow row in posOrderClass.Table.Rows)
            {
                var posOrder = PosOrderS.RowToClass(row, true);
                posOrder.InsertOffLine();
            }
        }

        /// <summary>
        /// Keeps the Id column, so the local copies carry the server's Ids.
        /// </summary>
        private List<string> FormatTableToSql(string tableName, DataTable table)
        {
            var list = new List<string>();
            foreach (DataRow row in table.Rows)
            {
                var sbName = new StringBuilder("insert into " + tableName + "(");
                var sbValue = new StringBuilder(" values (");

                FormatRowToSqlString(table.Columns, row, ref sbName, ref sbValue, true);
                list.Add(sbName.ToString() + sbValue.ToString());
            }
            return list;
        }

        private DataTable GetLocalTable(string sqlString)
        {
            var adapter = new SQLiteDataAdapter(sqlString, conSqlite);
            var table = new DataTable();
            try
            {
                adapter.Fill(table);
            }
            catch
            {
                // A failed query is logged and an empty table is returned, which callers treat the
                // same as no rows.
                AddLog(DateTime.Now + ":" + sqlString + "->" + "异常");
            }
            finally
            {
                adapter.Dispose();
            }
            return table;
        }

        private void FormatRowToSqlString(DataColumnCollection dcc, DataRow row, ref StringBuilder sbName, ref StringBuilder sbValue, bool containsId)
        {
            foreach (DataColumn dc in dcc)
            {
                // Skips columns named with the _E_ prefix, and also skips Id when containsId is
                // false.
                if (dc.ColumnName.StartsWith("_E_") || (!containsId && dc.ColumnName == "Id"))//这 这个字段在本地没起作用
                    continue;
                sbName.Append(dc.ColumnName + ",");
                // String values are quoted with single quotes doubled. A NULL string becomes ''
                // because DBNull.ToString() is empty. Other types are written with ToString, or as
                // null for DBNull.
                if (dc.DataType == typeof(String))
                    sbValue.Append("\'" + EscapeSql(row[dc].ToString()) + "\',");
                else
                    sbValue.Append((row[dc] is DBNull ? "null" : row[dc]) + ",");
            }
            // Removes the trailing comma from both lists before closing the brackets.
            sbName.Remove(sbName.Length - 1, 1);
            sbValue.Remove(sbValue.Length - 1, 1);
            sbName.Append(")");
            sbValue.Append(")");
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote; for example, it's becomes it''s. null is returned as
            // null.
            return value == null ? null : value.Replace("'", "''");
        }

        private void AddLog(string text)
        {
            // Invoke runs the insert on the UI thread synchronously, so this can be called from
            // the timer thread. The text also goes to the log file.
            this.listBoxLog.Dispatcher.Invoke(new Action(() =>
            {
                this.listBoxLog.Items.Insert(0, text);
            }));

            ErrorS.WriteLogFile(text);
        }

        private void SavePosOffLineMode()
        {
            //下载完成后
            //存储OfflineMode
            this.cmdSqlite.CommandText = "select PosOfflineMode from SysConfig";
            var value = this.cmdSqlite.ExecuteScalar();
            try
            {
                // A NULL value converts to 0. A value that cannot convert also ends as 0, through
                // the catch.
                DrateNoConfig.AppConfig.PosOfflineMode = Convert.ToInt32(value);
            }
            catch
            {
                DrateNoConfig.AppConfig.PosOfflineMode = 0;
            }

            ConfigSerializer.SaveConfig(DrateNoConfig.AppConfig, DbDefine.appConfigFile, true);
        }

        /// <summary>
        /// Updates the position and rewrites the whole config string. For example, {ProductSIO:12,
        /// VipIO:3} becomes "ProductSIO:12;VipIO:3;", and the trailing ';' is skipped by InitVar.
        /// The config file is saved on each call.
        /// </summary>
        private void UpdatePosOfflineDataIndex(string tableName, int id)
        {
            if (this.dataIndex.ContainsKey(tableName))
                this.dataIndex[tableName] = id;
            else
                this.dataIndex.Add(tableName, id);

            var sb = new StringBuilder();
            foreach (var kv in this.dataIndex)
            {
                sb.Append(kv.Key + ":" + kv.Value + ";");
            }

            this.dataConfig.PosOffLineDataIndex = sb.ToString();
            ConfigSerializer.SaveConfig(DrateNoConfig.AppConfig, DbDefine.appConfigFile, true);
        }

        private int GetPosOfflineDataIndex(string tableName)
        {
            if (this.dataIndex.ContainsKey(tableName))
                return this.dataIndex[tableName];
            else
                return -1;
        }


        /// <summary>
        /// Holds one table's upload batch: the local rows, their insert statements, the GUID and
        /// OrderNO lists, and the result of the check.
        /// </summary>
        private class _SqlClass
        {
            public string TableName { get; set; }
            public string OrderNOList { get; set; }
            public string GuidStringList { get; set; }
            public bool UploadSuccess { get; set; }
            public DataTable Table { get; set; }
            private List<string> uploadData = new List<string>();
            public List<string> UploadData { get { return uploadData; } set { uploadData = value; } }
        }//简单的记录类
    }
}
