using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility;
using ELLADOR.Data.Table;
using Group = ELLADOR.Data.Table.GroupS;

namespace GroupS
{
    /// <summary>
    /// 分组编辑
    /// </summary>
    public class MainWindow : Window
    {
        private Group group;
        private readonly TextBox textBoxName = new TextBox { Margin = new Thickness(2), Width = 200 };

        /// <summary>
        /// 新增的分组, 取消时为null
        /// </summary>
        public Group NewGroupS { get; private set; }

        public MainWindow()
        {
            this.Title = "分组";
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ResizeMode = ResizeMode.NoResize;
            var buttonOk = new Button { Content = "确定", Width = 75, Margin = new Thickness(2) };
            buttonOk.Click += (ss, ee) => Save();
            var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(8) };
            panel.Children.Add(new Label { Content = "名称" });
            panel.Children.Add(textBoxName);
            panel.Children.Add(buttonOk);
            this.Content = panel;
        }

        /// <param name="obj">null 为新增</param>
        public void Init(Group.EnumFlag flag, Group obj)
        {
            group = obj ?? new Group(flag);
            textBoxName.Text = group.Name;
        }

        private void Save()
        {
            group.Name = textBoxName.Text;
            bool isNew = group.Id == -1;
            var s = isNew ? group.Insert() : group.Update();
            if (s != DataTableS.EnumDatabaseStatus.操作成功)
            {
                MessageWindow.Show(s.ToString());
                return;
            }
            if (isNew) NewGroupS = group;
            this.Close();
        }
    }
}
