using System.Windows;
using DrateNo;
using System.Windows.Controls;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using DrateNo.Utility;
using ELLADOR;
using DataExchange.Properties;
using DrateNo.Utility.Configuration;
using Microsoft.Win32;
using DrateNo.Utility.Net;
using System.Windows.Markup;

namespace DataExchange
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {

    }
}
