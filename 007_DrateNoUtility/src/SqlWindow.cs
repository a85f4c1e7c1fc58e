using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using ELLADOR.Data;

namespace DrateNo.Utility
{
    /// <summary>
    /// 数据库工具：对当前连接执行 SQL，查询结果显示在表格中
    /// </summary>
    public class SqlWindow : Window
    {
        private TextBox textBoxSql = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 120, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        private DataGrid dataGridResult = new DataGrid { IsReadOnly = true };
        private TextBlock textBlockStatus = new TextBlock { Margin = new Thickness(5) };

        public SqlWindow()
        {
            Title = "SQL";
            Width = 800;
            Height = 600;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Button buttonRun = new Button { Content = "执行", Width = 75, Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Left };
            buttonRun.Click += (ss, ee) => Run();
            DockPanel dock = new DockPanel { Margin = new Thickness(5) };
            StackPanel top = new StackPanel();
            top.Children.Add(textBoxSql);
            top.Children.Add(buttonRun);
            DockPanel.SetDock(top, Dock.Top);
            DockPanel.SetDock(textBlockStatus, Dock.Bottom);
            dock.Children.Add(top);
            dock.Children.Add(textBlockStatus);
            dock.Children.Add(dataGridResult);
            Content = dock;
        }

        private void Run()
        {
            string sql = textBoxSql.Text.Trim();
            if (sql.Length == 0) return;
            try
            {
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
