using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DrateNo.Utility
{
    /// <summary>
    /// 模式消息框：显示文本与按钮，返回所按的按钮。
    /// 窗口是内部类，只引用 Show 的代码（如设置的读写）不必载入 WPF 的窗口类型。
    /// </summary>
    public static class MessageWindow
    {
        public static MessageBoxResult Show(string text)
        {
            return Show(string.Empty, text, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string caption, string text, MessageBoxButton button = MessageBoxButton.OK)
        {
            return Form.Ask(caption, text, button);
        }

        private class Form : Window
        {
            private MessageBoxResult result;

            private Form(string caption, string text, MessageBoxButton button)
            {
                Title = string.IsNullOrEmpty(caption) ? "提示" : caption;
                SizeToContent = SizeToContent.WidthAndHeight;
                MinWidth = 260;
                MaxWidth = 640;
                ResizeMode = ResizeMode.NoResize;
                ShowInTaskbar = false;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
                StackPanel panel = new StackPanel { Margin = new Thickness(12) };
                panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) });
                panel.Children.Add(buttons);
                Content = panel;
                // 关闭窗口等同于取消/否
                switch (button)
                {
                    case MessageBoxButton.OK:
                        result = MessageBoxResult.OK;
                        AddButton(buttons, "确定", MessageBoxResult.OK);
                        break;
                    case MessageBoxButton.OKCancel:
                        result = MessageBoxResult.Cancel;
                        AddButton(buttons, "确定", MessageBoxResult.OK);
                        AddButton(buttons, "取消", MessageBoxResult.Cancel);
                        break;
                    case MessageBoxButton.YesNo:
                        result = MessageBoxResult.No;
                        AddButton(buttons, "是", MessageBoxResult.Yes);
                        AddButton(buttons, "否", MessageBoxResult.No);
                        break;
                    default:
                        result = MessageBoxResult.Cancel;
                        AddButton(buttons, "是", MessageBoxResult.Yes);
                        AddButton(buttons, "否", MessageBoxResult.No);
                        AddButton(buttons, "取消", MessageBoxResult.Cancel);
                        break;
                }
            }

            private void AddButton(StackPanel buttons, string text, MessageBoxResult value)
            {
                Button b = new Button { Content = text, MinWidth = 75, Margin = new Thickness(6, 0, 0, 0), IsDefault = buttons.Children.Count == 0, IsCancel = value == result };
                b.Click += (ss, ee) => { result = value; Close(); };
                buttons.Children.Add(b);
            }

            public static MessageBoxResult Ask(string caption, string text, MessageBoxButton button)
            {
                Application app = Application.Current;
                // 其它线程（如网络事件）调用时转到界面线程
                if (app != null && !app.Dispatcher.CheckAccess())
                    return (MessageBoxResult)app.Dispatcher.Invoke(new Func<MessageBoxResult>(() => Ask(caption, text, button)));
                Form w = new Form(caption, text, button);
                Window owner = app == null ? null : app.Windows.OfType<Window>().FirstOrDefault(f => f.IsActive);
                if (owner != null)
                {
                    w.Owner = owner;
                    w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                w.ShowDialog();
                return w.result;
            }
        }
    }
}
