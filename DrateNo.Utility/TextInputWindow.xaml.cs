/*
 * Provides a modal one-line input dialog, either plain or masked. Callers call Init to set the
 * title, the initial value and the mode, then ShowDialog, and finally read GetText. The OK button
 * copies the active box into GetText and closes the window, so closing any other way leaves
 * GetText null.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrateNo.Utility
{
    /// <summary>
    /// 输入框窗口
    /// </summary>
    public partial class TextInputWindow : Window
    {
        public TextInputWindow()
        {
            InitializeComponent();

            InitEvent();
        }

        private bool isPassword = false;
        /// <summary>
        /// 形参：title窗口标题，text初始默认值，isPassword 表示是否为密码输入
        /// </summary>
        public void Init(string title,string text,bool isPassword=false)
        {
            this.Title = title;
            // Kept so that the OK handler reads from the same box that Init filled and focused.
            this.isPassword = isPassword;
            if (isPassword)
            {
                passwordBox1.Password = text;
                passwordBox1.Focus();
            }
            else
            {
                textBox1.Text = text;
                textBox1.Focus();
            }
        }

        private void InitEvent()
        {
            buttonOK.Click += (ss, ee) =>
                {
                    GetText = isPassword ? passwordBox1.Password : textBox1.Text;
                    Close();
                };
        }

        private string getText;

        public string GetText
        {
            get { return getText; }
            set { getText = value; }
        }
    }
}
