/*
 * Modal message window behind MessageWindow.Show. Ask switches to the UI thread if needed, builds
 * the window for the chosen button set, owns it to the active window and returns the result field
 * after ShowDialog. The constructor first sets result to the answer that closing the window stands
 * for. AddButton then marks the button with that value as cancel and the first button as default,
 * and a click stores its own value and closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DrateNo.Utility
{
    /// <summary>
    /// MessageWindow.Show 的窗口。
    /// </summary>
    internal partial class MessageWindowForm : Window
    {
        /// <summary>
        /// Holds the close-means answer until a button overwrites it.
        /// </summary>
        private MessageBoxResult result;

        private MessageWindowForm(string caption, string text, MessageBoxButton button)
        {
            InitializeComponent();
            // An empty caption keeps the window's existing title.
            if (!string.IsNullOrEmpty(caption)) Title = caption;
            textBlockText.Text = text;
            // 关闭窗口等同于取消/否
            switch (button)
            {
                case MessageBoxButton.OK:
                    // With only OK, closing the window also returns OK.
                    result = MessageBoxResult.OK;
                    AddButton("确定", MessageBoxResult.OK);
                    break;
                case MessageBoxButton.OKCancel:
                    result = MessageBoxResult.Cancel;
                    AddButton("确定", MessageBoxResult.OK);
                    AddButton("取消", MessageBoxResult.Cancel);
                    break;
                case MessageBoxButton.YesNo:
                    // E.g. YesNo: result starts as No, so 否 is the cancel button and Escape or
                    // closing returns No.
                    result = MessageBoxResult.No;
                    AddButton("是", MessageBoxResult.Yes);
                    AddButton("否", MessageBoxResult.No);
                    break;
                // YesNoCancel and any other value get three buttons, with closing meaning Cancel.
                default:
                    result = MessageBoxResult.Cancel;
                    AddButton("是", MessageBoxResult.Yes);
                    AddButton("否", MessageBoxResult.No);
                    AddButton("取消", MessageBoxResult.Cancel);
                    break;
            }
        }

        private void AddButton(string text, MessageBoxResult value)
        {
            // result must be set before buttons are added, since IsCancel compares against it; the
            // first button added is the default.
            Button b = new Button { Content = text, MinWidth = 75, Margin = new Thickness(6, 0, 0, 0), IsDefault = panelButtons.Children.Count == 0, IsCancel = value == result };
            b.Click += (ss, ee) => { result = value; Close(); };
            panelButtons.Children.Add(b);
        }

        internal static MessageBoxResult Ask(string caption, string text, MessageBoxButton button)
        {
            // Off the UI thread the call below re-enters Ask through Dispatcher.Invoke, which
            // blocks the caller until the dialog closes; with no Application, no thread switch or
            // owner is attempted.
            Application app = Application.Current;
            // 其它线程（如网络事件）调用时转到界面线程
            if (app != null && !app.Dispatcher.CheckAccess())
                return (MessageBoxResult)app.Dispatcher.Invoke(new Func<MessageBoxResult>(() => Ask(caption, text, button)));
            MessageWindowForm w = new MessageWindowForm(caption, text, button);
            // The first active window owns the dialog, which centres it over that window; with
            // none it opens unowned.
            Window owner = app == null ? null : app.Windows.OfType<Window>().FirstOrDefault(f => f.IsActive);
            if (owner != null)
            {
                w.Owner = owner;
                w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            w.ShowDialog();
            // Holds the clicked button's value, or the initial one if the window was closed
            // another way.
            return w.result;
        }
    }
}
