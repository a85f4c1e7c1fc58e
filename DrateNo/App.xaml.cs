/*
 * Starts the main WorkArea window and refuses to run a second instance.
 */
namespace DrateNo
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The current process counts too, so more than one match means another copy is already
            // running.
            if (Process.GetProcessesByName("DrateNo").Length > 1) {
                MessageBox.Show("当前程序已运行");
                Environment.Exit(0);
            }
            var main = new WorkArea();
            main.Init(); 
            main.Show();
        }
    }
}
