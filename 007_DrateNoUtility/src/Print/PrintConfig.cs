using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility.Configuration;

namespace DrateNo.Utility.Print
{
    /// <summary>
    /// 打印设置窗口：勾选一个表要打印的项目（列表的列），不勾选则全部打印
    /// </summary>
    public class PrintConfig : Window
    {
        private Configuration.PrintConfig config;
        private StackPanel items = new StackPanel();

        public PrintConfig()
        {
            Title = "打印设置";
            Width = 320;
            Height = 420;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Button ok = new Button { Content = "确定", Width = 75, Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            ok.Click += (ss, ee) => Save();
            DockPanel dock = new DockPanel { Margin = new Thickness(10) };
            TextBlock tip = new TextBlock { Text = "打印项目（不选则打印全部）：", Margin = new Thickness(0, 0, 0, 5) };
            DockPanel.SetDock(tip, Dock.Top);
            DockPanel.SetDock(ok, Dock.Bottom);
            dock.Children.Add(tip);
            dock.Children.Add(ok);
            dock.Children.Add(new ScrollViewer { Content = items, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = dock;
        }

        public void Init(Configuration.PrintConfig config)
        {
            this.config = config;
            Title = "打印设置 - " + config.TableText;
            DataTableText tableText;
            if (!Enum.TryParse(config.TableText, out tableText) || DrateNoConfig.UserConfig == null) return;
            foreach (DataGridColumnHeaderBinding col in DrateNoConfig.UserConfig.GetUserUIparams(tableText).Items)
                items.Children.Add(new CheckBox { Content = col.Header, Tag = col.BindingName, IsChecked = config.Columns.Contains(col.BindingName), Margin = new Thickness(2) });
        }

        private void Save()
        {
            config.Columns = items.Children.OfType<CheckBox>().Where(f => f.IsChecked == true).Select(f => (string)f.Tag).ToList();
            DialogResult = true;
        }
    }
}
