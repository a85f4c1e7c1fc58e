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
    /// Plain holder for one connected client workstation's details; every property is a direct
    /// field pass-through.
    /// </summary>
    public class StationStruct
    {
        private FSLib.IPMessager.Entity.Host host;

        public FSLib.IPMessager.Entity.Host Host
        {
            get { return host; }
            set { host = value; }
        }
        private string station_type;

        public string StationType
        {
            get { return station_type; }
            set { station_type = value; }
        }

        private string station_name;

        public string StationName
        {
            get { return station_name; }
            set { station_name = value; }
        }
        private string station_ip;

        public string StationIP
        {
            get { return station_ip; }
            set { station_ip = value; }
        }
        private string station_status;

        public string StationStatus
        {
            get { return station_status; }
            set { station_status = value; }
        }
        private DateTime login_datetime;

        public DateTime LastLoginDateTime
        {
            get { return login_datetime; }
            set { login_datetime = value; }
        }
        private string operator_name;

        public string OperatorerName
        {
            get { return operator_name; }
            set { operator_name = value; }
        }
    }
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The count includes this process, so more than one means another copy is already
            // running. Matching is by process name, so a renamed executable is not detected.
            if (System.Diagnostics.Process.GetProcessesByName("DHserver").Length > 1)
            {
                System.Windows.MessageBox.Show("当前程序已运行");
                // Exits before base.OnStartup, so the StartupUri window is never created for the
                // second copy.
                System.Environment.Exit(0);
            }
            base.OnStartup(e);
        }
    }
}
