/*
 * Chat window that sends each entered line as a text message to every other known host, and shows
 * incoming text passed to AddMessage. Focus goes back to the input box after activation, after
 * sending and after receiving.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrateNo.Utility.Net;
namespace DrateNo
{
    public partial class MessageForm : Window
    {
        public MessageForm()
        {
            this.InitializeComponent();
            this.InitEvent();
        }
        private void InitEvent()
        {
            this.Activated += (object ss, EventArgs ee) => {
                this.ResizeMode = ResizeMode.CanResize;
                this.textBox1.Focus();
            };
            // Resizing is allowed only while the window is active.
            this.Deactivated += (object ss, EventArgs ee) => this.ResizeMode = ResizeMode.NoResize;
            this.textBox1.KeyDown += (object ss, KeyEventArgs ee) => this.SendMessage(ee);
        }
        private void SendMessage(KeyEventArgs ee)
        {
            // Only Enter with non-empty text sends, and any other key is typed as usual.
            if (ee.Key != Key.Return) return;
            if (String.IsNullOrEmpty(this.textBox1.Text)) return;
            // One separate message goes to each host.
            foreach (var item in NetUtility.AllHostButMe)
                NetUtility.LanClient.Commander.SendTextMessage(item, this.textBox1.Text, false, false, false, false);
            this.textBox1.Clear(); this.textBox1.Focus();
        }
        public void AddMessage(string text)
        {
            this.richTextBox1.AppendText(text + "\r");
            this.richTextBox1.ScrollToEnd();
            this.textBox1.Focus();
        }
    }
}
