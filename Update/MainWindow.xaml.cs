/*
 * Upgrades database schemas and writes a report dictionary file. The Start button asks for a
 * backup confirmation, then upgrades the configured database and after that the local SQLite file.
 * Each upgrade reads SysConfig.Ver and runs it through chained version steps; these steps append
 * ALTER statements to the shared sqlString list, which UpdateNow then executes along with a final
 * version write. The other button reflects over a fixed set of table classes and writes their
 * columns as XML to dic.frd.
 */
using System;
using System.Windows;
using ELLADOR.Data.Table;
using System.Collections.Generic;
using DrateNo.Utility.Configuration;
using System.Linq;
using System.Windows.Controls;
using System.Diagnostics;
using System.Text;
using System.IO;
using ELLADOR.Data;
using DrateNo.Utility;
using System.Reflection;

namespace Update
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Shared statement buffer that UpdateNow clears, the version steps fill and UpdateNow
        /// executes in order, so the steps are only meaningful when called from UpdateNow.
        /// </summary>
        private readonly List<string> sqlString = new List<string>();
        public MainWindow()
        {
            InitializeComponent();
            InitEvent(); 
        }
       
        /// <summary>
        /// A step acts only when ver equals its start version, and it then advances ver, so a 50.1
        /// database moves 50.1 → 50.2 here and on to 50.3 in Update502.
        /// </summary>
        private void Update501(ref string ver)
        {
            if (ver == "50.1")
            {
                sqlString.Add("ALTER TABLE ProjectS ADD Url text");
                ver = "50.2";
            }
        }

        /// <summary>
        /// Picks SQL types from the global SqlConfig, so the caller must set SqlConfig before this
        /// runs.
        /// </summary>
        private void Update502(ref string ver)
        {
            if (ver == "50.2")
            {
                // Column types differ per engine: SQL Server and MySql take the same types.
                switch (SQLdata.SqlConfig.DataType)
                {
                    case DataType.MSSQL:
                    case DataType.MySql:
                        sqlString.Add("ALTER TABLE ProductS ADD RackId bigint");
                        sqlString.Add("ALTER TABLE ProductS ADD RowId bigint");
                        sqlString.Add("ALTER TABLE ProductS ADD Volume float");
                        sqlString.Add("ALTER TABLE ProductS ADD GrossWeight float");
                        sqlString.Add("ALTER TABLE ProductS ADD NetWeight float");
                        break;
                    case DataType.SQLITE:
                        sqlString.Add("ALTER TABLE ProductS ADD RackId INTEGER");
                        sqlString.Add("ALTER TABLE ProductS ADD RowId INTEGER");
                        sqlString.Add("ALTER TABLE ProductS ADD Volume REAL");
                        sqlString.Add("ALTER TABLE ProductS ADD GrossWeight REAL");
                        sqlString.Add("ALTER TABLE ProductS ADD NetWeight REAL");
                        break;
                }
                ver = "50.3";
            }
        }

        private void InitEvent()
        {
            buttonStart.Click += (ss, ee) => UpdateAll();          
            buttonFrd.Click += (ss, ee) => BuildFrd();
        }
      
        private void UpdateNow()
        {
            // Cleared so that statements built for the previous connection (UpdateCurrent runs
            // before UpdateLocal) are not executed again.
            sqlString.Clear(); 
            // Debug.Assert only checks in debug builds; a null result would still fail at
            // ToString.
            object ver = SQLdata.ExecuteScalar("select Ver from SysConfig");
            Debug.Assert(ver != null);
            string verStr = ver.ToString(); 
            // Steps must run in ascending order; swapping these would leave a 50.1 database at
            // 50.2 after one run.
            Update501(ref verStr);
            Update502(ref verStr);
            // The version write is always appended last, with single quotes doubled for the SQL
            // literal.
            sqlString.Add("update SysConfig set Ver='" + verStr.Replace("'", "''") + "'");

            // Example: a database already at 50.3 matches no step, so the list holds only the
            // version write, and nothing is executed.
            if (sqlString.Count == 1)
            {
                MessageBox.Show("没有可用的更新");
            }
            else
            {
                // Statements run in list order, so column additions come before the new version is
                // stored.
                foreach (string sql in sqlString)
                    SQLdata.ExecuteNonQuery(sql);
                MessageBox.Show("更新完成");
            }
            
        }

        private void UpdateAll()
        {
            // Answering No cancels the whole run; Yes upgrades the configured database first and
            // then the local file.
            if (MessageBox.Show("数据库即将被更新？你已经做好备份了吗？", "", MessageBoxButton.YesNo) == MessageBoxResult.No) return;
            UpdateCurrent();
            UpdateLocal();
        }

        private void UpdateCurrent()
        { 
            // With no configured connection, a local SQLite entry is added so the lookup below can
            // still find one.
            if (DrateNoConfig.AppConfig.DataConfigItems.Count == 0)
            {
                DrateNoConfig.AppConfig.DataConfigItems.Add(new DataConfig
                {
                    DataType = DataType.SQLITE.ToString(),
                    Flag = DataType.SQLITE.ToString(),
                    DataAddress = DbDefine.dbFile
                });
            }

            // The entry is matched by Flag against DataFlag; if no entry matches, including the
            // default SQLite one, data is null.
            DataConfig data = DrateNoConfig.AppConfig.DataConfigItems.
                FirstOrDefault(f => f.Flag == DrateNoConfig.AppConfig.DataFlag);

            if (data == null)
            {
                MessageWindow.Show("数据库配置为空");
                return;
            }

            // Enum.Parse throws if the stored DataType is not a DataType member name. The global
            // SqlConfig must be replaced before UpdateNow, which reads it through SQLdata.
            SQLdata.SqlConfig = new SQLdata.SqlString((DataType)Enum.Parse(typeof(DataType), data.DataType),
                data.DataAddress,
                data.DataName,
                data.Port, data.DataUser, data.DataPassword, data.TimeOut, data.HttpPort);

            UpdateNow();
        }
       
        private void UpdateLocal()
        {
            // Local upgrade always targets the SQLite file DbDefine.dbFile, whatever the
            // configuration holds.
            SQLdata.SqlConfig = new SQLdata.SqlString(DataType.SQLITE, string.Empty, DbDefine.dbFile, 0, null, null, 0, 80);
            UpdateNow();
        }
       
        private void BuildFrd()
        {
            // The indicator is set and cleared within this same synchronous method on the calling
            // thread.
            busyIndicator1.IsBusy = true;
            busyIndicator1.BusyContent = "文件生成中...";

            StringBuilder sb = new StringBuilder(); 
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.AppendLine("<Dictionary>");
            // Each instance contributes one TableDataSource block; the objects are created only so
            // their types can be reflected.
            sb.Append(FormatTable(new SysConfig()));
            sb.Append(FormatTable(new ProductS()));
            sb.Append(FormatTable(new ProductSInRepairS()));
            sb.Append(FormatTable(new SalesOrderS()));
            sb.Append(FormatTable(new PurchaseOrderS()));
            sb.Append(FormatTable(new StoreOrderS()));
            sb.Append(FormatTable(new CheckStoreS()));
            sb.Append(FormatTable(new AllocationS()));
            sb.Append(FormatTable(new AfterSaleServiceS()));
            sb.Append(FormatTable(new RepairS())); 
            sb.Append(FormatTable(new PosOrderS()));
            sb.Append(FormatTable(new PosShiftS(1)));
            sb.Append(FormatTable(new BankMoneyS()));
            sb.Append(FormatTable(new PayS())); 
            sb.Append(FormatTable(new DetailInPayS()));
            sb.Append(FormatList());
            sb.AppendLine("</Dictionary>");

            // Written as dic.frd under DbDefine.baseDir, replacing any file already there.
            File.WriteAllText(DbDefine.baseDir + "dic.frd", sb.ToString(), Encoding.UTF8);
            busyIndicator1.IsBusy=false;
        }


        private StringBuilder FormatTable(DataTableS table)
        {
            StringBuilder sb = new StringBuilder();
            // The table name is the last dot-separated part of the full type name, so A.B.ProductS
            // gives ProductS.
            string[] nameParts = table.GetType().ToString().Split('.');
            sb.AppendLine("<TableDataSource Name=\"" + nameParts.Last() + "\" ReferenceName=\"Data." + nameParts.Last() +
                          "\" DataType=\"System.Int32\" Enabled=\"true\">");

            // Emits one Column per public property, with its type's full name such as
            // System.String as the DataType.
            foreach (PropertyInfo property in table.GetType().GetProperties())
            {
                sb.AppendLine("<Column Name=\"" + property.Name + "\" DataType=\"" + property.PropertyType +
                              "\" PropName=\"Column\"/>");
            }
            sb.AppendLine("</TableDataSource>");            
            return sb;
        }

        private StringBuilder FormatList()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<TableDataSource Name=\"TableList\" ReferenceName=\"Data.TableList\" DataType=\"System.Int32\" Enabled=\"true\">");
            // A fixed set of 20 string columns, TableList0 through TableList19, not taken from any
            // table class.
            for (int i = 0; i < 20; i++)
            {
                sb.AppendLine("<Column Name=\"TableList" + i + "\" DataType=\"System.String\" PropName=\"Column\"/>");
            }
            sb.AppendLine("</TableDataSource>");
            return sb;
        }

    }
}
