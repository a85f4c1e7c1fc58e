/*
 * Report menu started with an account name and password. Init picks a database configuration,
 * connects, logs the user in and fills the static store and customer/supplier lists that report
 * windows read. GetReports keeps each report in the DataTableText range that has a window class
 * here, an enabled module and at least read-only authority for the user. Opening a report creates
 * that class by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using ELLADOR.Data;
using ELLADOR.Data.Table;

namespace ReportS
{
    /// <summary>
    /// 报表菜单：以主程序传来的账号登录，列出该用户可看的报表，双击打开
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>仓库与门店，供各报表筛选</summary>
        public static ObservableCollection<StoreS> allStoreS;
        /// <summary>客户与供应商，供各报表筛选</summary>
        public static ObservableCollection<CorS> allCorS;

        public MainWindow()
        {
            InitializeComponent();
            listBoxReport.MouseDoubleClick += (ss, ee) => OpenReport();
            buttonOpen.Click += (ss, ee) => OpenReport();
        }

        /// <summary>
        /// args 为 账号、密码
        /// </summary>
        public void Init(string[] args)
        {
            var items = DrateNoConfig.AppConfig.DataConfigItems;
            // The entry whose Flag matches the configured DataFlag wins; with no match the first
            // entry is used, and only an empty list gives null.
            DataConfig dataConfig = items.FirstOrDefault(f => f.Flag == DrateNoConfig.AppConfig.DataFlag) ?? items.FirstOrDefault();
            if (dataConfig == null)
                Exit("数据库配置为空");
            // Enum.Parse needs the stored DataType text to name a DataType member, otherwise it
            // throws before any login.
            SQLdata.SqlConfig = new SQLdata.SqlString((DataType)Enum.Parse(typeof(DataType), dataConfig.DataType),
                dataConfig.DataAddress, dataConfig.DataName, dataConfig.Port, dataConfig.DataUser, dataConfig.DataPassword, dataConfig.TimeOut, dataConfig.HttpPort);
            // Fewer than two arguments counts as a failed login, so Exit ends the process before
            // LoginUser.Id is read below.
            UserS.LoginUser = args.Length < 2 ? null : UserS.GetObject(args[0], args[1]);
            if (UserS.LoginUser == null)
                Exit("用户名或密码错误");
            DrateNoConfig.UserConfig = ConfigSerializer.LoadUserConfig(UserS.LoginUser.Id);

            allStoreS = StoreS.GetList(null, StoreS.EnumEnable.未删除);
            allCorS = CorS.GetList(null, null, CorS.EnumEnable.作用中, CorS.EnumFlag.客户, CorS.EnumFlag.供应商, CorS.EnumFlag.客户和供应商);

            Title = DbDefine.SystemName + " - 报表";
            labelUser.Content = UserS.LoginUser._LoginName;
            listBoxReport.ItemsSource = GetReports(UserS.LoginUser, SysConfig.SysConfigParams);
        }

        private static void Exit(string text)
        {
            MessageWindow.Show(text);
            // Ends the whole process with code 0 right after the message, so callers never resume
            // after Exit.
            Environment.Exit(0);
        }

        /// <summary>
        /// 报表清单（NullEnd 之后至 营业额）中本程序有窗口、所属模块已启用且用户有权限的报表
        /// </summary>
        public static List<DataTableText> GetReports(UserS user, SysConfig config)
        {
            var list = new List<DataTableText>();
            // Steps through the enum's numeric values, so list order follows enum order; 营业额 is
            // included.
            for (var dt = DataTableText.NullEnd + 1; dt <= DataTableText.营业额; dt++)
                if (ReportType(dt) != null && InModel(config, dt) && user.GetAuthority(dt) >= UserS.EnumAuthority.ReadOnly)
                    list.Add(dt);
            return list;
        }

        /// <summary>
        /// 报表所属模块是否启用，模块的报表范围同系统配置的权限设置
        /// </summary>
        private static bool InModel(SysConfig config, DataTableText report)
        {
            // Each range relies on enum order, and the first matching range decides; a report
            // outside every range is shown whatever the module settings.
            if (report >= DataTableText.采购统计表 && report <= DataTableText.采购价格变动情况表) return config.UsePurchaseOrderS;
            if (report >= DataTableText.销售统计表 && report <= DataTableText.销售价格变动情况表) return config.UseSalesOrderS;
            if (report >= DataTableText.交班明细表 && report <= DataTableText.零售明细表) return config.UsePos;
            if (report >= DataTableText.售后统计表 && report <= DataTableText.故障库) return config.UseAfterSaleServiceS;
            if (report >= DataTableText.账户余额表 && report <= DataTableText.发票明细表) return config.UsePayS;
            if (report == DataTableText.车辆成本) return config.UseCarS;
            return true;
        }

        /// <summary>
        /// 报表窗口的类名即报表名
        /// </summary>
        private static Type ReportType(DataTableText report)
        {
            // The enum name becomes the class name, e.g. 客商余额表 looks up ReportS.客商余额表;
            // Assembly.GetType returns null when no such type exists, which drops that report from
            // GetReports.
            return typeof(MainWindow).Assembly.GetType("ReportS." + report);
        }

        private void OpenReport()
        {
            if (listBoxReport.SelectedItem == null) return;
            // The report class needs a public parameterless constructor and must derive from
            // Window, or this line throws.
            Window window = (Window)Activator.CreateInstance(ReportType((DataTableText)listBoxReport.SelectedItem));
            window.Owner = this;
            window.Show();
        }

        /// <summary>
        /// 选择商品，返回所选商品的 Id；未选时为 null（不限商品）
        /// </summary>
        public static long[] GetProductSId(ProductS.GetProductS.EnumProductS type)
        {
            var picker = new ProductS.GetProductS();
            picker.Init(type, null);
            picker.ShowDialog();
            // An empty selection maps to null, which callers read as no product filter.
            return picker.Selected.Count == 0 ? null : picker.Selected.Select(f => f.Id).ToArray();
        }

        /// <summary>
        /// 按单号取单据类型名；单号为空或过短时为空
        /// </summary>
        public static string GetOrderTypeName(string orderNO)
        {
            // Numbers under ten characters are not looked up, e.g. a nine-character number gives
            // an empty name.
            return string.IsNullOrEmpty(orderNO) || orderNO.Length < 10 ? string.Empty : new OrderType().GetName(orderNO);
        }

        private class OrderType : DataTableS
        {
            public string GetName(string orderNO) { return GetOrderTypeNameByOrderNO(orderNO); }
        }
    }
}
