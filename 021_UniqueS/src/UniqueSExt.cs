using System;
using System.Windows;
using System.Windows.Controls;
using DrateNo.Plugins;
using DrateNo.Utility;

namespace UniqueS
{
    using UniqueS = ELLADOR.Data.Table.UniqueS;

    /// <summary>
    /// UniqueS外挂：新建或修改一条基础资料，种类取自 TableText
    /// </summary>
    public class UniqueSExt : Plugin
    {
        private Window window = null;

        public override bool Initialize(IPluginHost host)
        {
            if (host == null) return false;
            var flag = (UniqueS.EnumFlag)Enum.Parse(typeof(UniqueS.EnumFlag), TableText.ToString());
            var order = DataTable as UniqueS ?? new UniqueS(flag);

            var name = new TextBox { Text = order.Name };
            var code = new TextBox { Text = order.StringValue };
            var value = new TextBox { Text = order.DoubleValue.ToString() };
            var check = new CheckBox { Content = "启用", IsChecked = order.BoolValue, Margin = new Thickness(0, 4, 0, 4) };
            var note = new TextBox { Text = order.Note };
            var ok = new Button { Content = "保存", IsDefault = true, Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
            var panel = new StackPanel { Margin = new Thickness(10) };
            foreach (var x in new object[] { "名称", name, "编号", code, "数值", value, check, "备注", note, ok })
                panel.Children.Add(x as UIElement ?? new TextBlock { Text = (string)x });

            window = new Window
            {
                Title = TableText.ToString(),
                Width = 300,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = host.WorkAreaWindow,
                Content = panel,
            };
            ok.Click += (s, e) =>
            {
                double d;
                if (name.Text.Trim().Length == 0 || !double.TryParse(value.Text, out d))
                    return;
                order.Name = name.Text.Trim();
                order.StringValue = code.Text;
                order.DoubleValue = d;
                order.BoolValue = check.IsChecked == true;
                order.Note = note.Text;
                var result = order.Id == -1 ? order.Insert() : order.Update();
                if (result == ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus.操作成功)
                    window.Close();
                else
                    MessageWindow.Show(result.ToString());
            };
            window.Show();
            return true;
        }

        public override void Terminate()
        {
            if (window != null) window.Close();
        }
    }
}
