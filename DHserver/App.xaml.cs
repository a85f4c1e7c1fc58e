/*
 * Allows one running copy of DHserver: on startup it counts processes named DHserver and, if
 * another exists beside this one, shows a message and ends the process before normal startup runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Data.Sql;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using DrateNo.Utility;
using DrateNo.Utility.IO;
using DHserver.Plugins;

namespace DHserver
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The count includes this process, so more than one means another copy; any process
            // with that name counts.
            if (System.Diagnostics.Process.GetProcessesByName("DHserver").Length > 1)
            {
                System.Windows.MessageBox.Show("当前程序已运行");
                // Environment.Exit ends the process at once with code 0, so base.OnStartup is
                // never reached.
                System.Environment.Exit(0);
            }
            base.OnStartup(e);
        }
    }
}
