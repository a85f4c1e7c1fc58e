/*
 * Runs the SQL typed into the window through SQLdata: a query fills the result grid, any other
 * statement reports its affected-row count, and any exception's message goes to the status line
 * instead.
 */
using System;
using System.Data;
using System.Windows;
using ELLADOR.Data;

namespace DrateNo.Utility
{
    /// <summary>
    /// 数据库工具：对当前连接执行 SQL，查询结果显示在表格中
    /// </summary>
    public partial class SqlWindow : Window
    {
        public SqlWindow()
        {
            InitializeComponent();
            buttonRun.Click += (ss, ee) => Run();
        }

        private void Run()
        {
            string sql = textBoxSql.Text.Trim();
            if (sql.Length == 0) return;
            try
            {
                // The test is case-insensitive and made after trimming, so "SELECT ..." counts as
                // a query, while a statement opening with WITH or a comment takes the non-query
                // path.
                if (sql.StartsWith("select", StringComparison.OrdinalIgnoreCase))
                {
                    DataTable dt = SQLdata.GetDataTable(sql);
                    dataGridResult.ItemsSource = dt == null ? null : dt.DefaultView;
                    textBlockStatus.Text = (dt == null ? 0 : dt.Rows.Count) + " 行";
                }
                else
                    textBlockStatus.Text = "影响 " + SQLdata.ExecuteNonQuery(sql) + " 行";
            }
            catch (Exception ex)
            {
                textBlockStatus.Text = ex.Message;
            }
        }
    }
}
