/*
 * Static entry point for modal message boxes; both overloads forward to MessageWindowForm.Ask and
 * return the button pressed, the short one with no caption and only OK.
 */
using System.Windows;

namespace DrateNo.Utility
{
    /// <summary>
    /// 模式消息框：显示文本与按钮，返回所按的按钮。
    /// 窗口是另一个类（MessageWindowForm），只引用 Show 的代码（如设置的读写）不必载入 WPF 的窗口类型。
    /// </summary>
    public static class MessageWindow
    {
        public static MessageBoxResult Show(string text)
        {
            return Show(string.Empty, text, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string caption, string text, MessageBoxButton button = MessageBoxButton.OK)
        {
            return MessageWindowForm.Ask(caption, text, button);
        }
    }
}
