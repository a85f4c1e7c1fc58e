using System;
using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace MessageS
{
    /// <summary>
    /// 待办事项：新建一条（标志与内容），或查看所选的一条（数据层只有新建，故已有的只读）。
    /// </summary>
    class ScheduleWindow : Window
    {
        public ScheduleWindow(ScheduleS schedule)
        {
            Title = DataTableText.待办事项.ToString();
            Width = 360; Height = 260;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var item = schedule ?? new ScheduleS();
            var flag = new ComboBox { ItemsSource = Enum.GetValues(typeof(ScheduleS.EnumFlag)), SelectedItem = item.Flag, Margin = new Thickness(8), IsEnabled = schedule == null };
            var note = new TextBox { Text = item.Note, AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8, 0, 8, 0), IsReadOnly = schedule != null };
            var save = new Button { Content = "保存", Width = 80, Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right, IsEnabled = schedule == null };
            save.Click += (s, e) =>
            {
                item.Flag = (ScheduleS.EnumFlag)flag.SelectedItem;
                item.Note = note.Text;
                var result = item.Insert();
                if (result == DataTableS.EnumDatabaseStatus.操作成功) Close();
                else MessageWindow.Show(result.ToString());
            };
            var panel = new DockPanel();
            DockPanel.SetDock(flag, Dock.Top);
            DockPanel.SetDock(save, Dock.Bottom);
            panel.Children.Add(flag);
            panel.Children.Add(save);
            panel.Children.Add(note);
            Content = panel;
        }
    }
}
