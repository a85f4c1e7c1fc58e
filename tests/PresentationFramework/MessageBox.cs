// Test double of System.Windows.MessageBox (WPF): the tests run under Mono, which has no WPF.
// It records the last text shown instead of opening a window.
namespace System.Windows
{
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        public static string LastText;

        public static MessageBoxResult Show(string messageBoxText)
        {
            LastText = messageBoxText;
            Console.Error.WriteLine("MessageBox: " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
