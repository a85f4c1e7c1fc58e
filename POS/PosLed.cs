/*
 * Drives a customer display over a serial port. Open initializes the device once. Sum, Get and
 * OddChange each light one lamp and send the amount through Show, which opens the port first if
 * needed. Close releases the port, and a later Show reopens it.
 */
using System.IO.Ports;
using System.Text;
using DrateNo.Utility.Configuration;

namespace POS
{
    /// <summary>
    /// 客显：接在 AppConfig.PosLed 所指串口上的顾客显示屏（常见 8 位数码客显，9600 8N1）。
    /// ESC s n 点亮提示灯（2 总计，3 收款，4 找零），ESC Q A 数字 CR 显示数字。
    /// </summary>
    public class PosLed
    {
        /// <summary>
        /// The port name is read from configuration once, when the object is built, so a changed
        /// setting needs a new PosLed.
        /// </summary>
        private readonly SerialPort port = new SerialPort(DrateNoConfig.AppConfig.PosLed, 9600, Parity.None, 8, StopBits.One);

        public void Open()
        {
            if (port.IsOpen) return;
            port.Open();
            port.Write(new byte[] { 0x1B, 0x40 }, 0, 2);//初始化
        }

        public void Sum(string money) { Show('2', money); }

        public void Get(string money) { Show('3', money); }

        public void OddChange(string money) { Show('4', money); }

        public void Close()
        {
            if (port.IsOpen) port.Close();
        }

        private void Show(char lamp, string money)
        {
            if (!port.IsOpen) Open();
            port.Write(new byte[] { 0x1B, 0x73, (byte)lamp }, 0, 3);
            // ASCII encoding turns any non-ASCII character in money into '?', and the carriage
            // return ends the number.
            byte[] command = Encoding.ASCII.GetBytes("\x1BQA" + money + "\r");
            port.Write(command, 0, command.Length);
        }
    }
}
