using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.Net;
using DrateNo.Utility.Search;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using FSLib.IPMessager;
using FSLib.IPMessager.Define;
using Xunit;

namespace DrateNo.Tests
{
    /// <summary>
    /// DrateNo.Utility without WPF: settings files, the login's user list, quick search, printing, saving files locally and the LAN file service.
    /// </summary>
    public class DrateNoUtilityTests
    {
        /// <summary>Points the program's folders at a fresh temp folder, as DbDefine does beside the program.</summary>
        private static string UseTempDirs()
        {
            string sep = Path.DirectorySeparatorChar.ToString();
            string dir = Path.Combine(Path.GetTempPath(), "drateNo_cfg_" + Guid.NewGuid().ToString("N")) + sep;
            DbDefine.appConfigDir = dir + "Config" + sep;
            DbDefine.extensionDir = dir + "Extension" + sep;
            DbDefine.printDir = dir + "Print" + sep;
            DbDefine.logDir = dir + "Log" + sep;
            DbDefine.langDir = dir + "Lang" + sep;
            DbDefine.dataDir = dir + "Data" + sep;
            return dir;
        }

        [Fact]
        public void AppConfigIsSavedBinaryAndLoadedBack()
        {
            UseTempDirs();
            AppConfig config = new AppConfig { DataExchangeTime = 7, LocalIP = "127.0.0.1" };
            config.PrintConfigItems.Add(new PrintConfig { TableText = DataTableText.采购订单.ToString(), Columns = new List<string> { "OrderNO" } });
            config.PrinterCount.Add(new PrinterCountConfig { PrinterName = "P1", PrintCount = 3 });
            config.DataConfigItems.Add(new DataConfig { Flag = "本店", PosOffLineDataIndex = "PosOrderS:5;" });
            // LoadConfig makes the program's folders first (the config folder, the data folders), so the config folder exists before saving.
            ConfigSerializer.LoadConfig(typeof(AppConfig), DbDefine.appConfigDir + "none.xml");
            Assert.True(Directory.Exists(DbDefine.dataDir + "ProductS"));
            string file = DbDefine.appConfigDir + "drateNo.xml";
            ConfigSerializer.SaveConfig(config, file, true);

            AppConfig loaded = (AppConfig)ConfigSerializer.LoadConfig(typeof(AppConfig), file, true);

            Assert.Equal(7, loaded.DataExchangeTime);
            Assert.Equal("127.0.0.1", loaded.LocalIP);
            Assert.Equal(new[] { "OrderNO" }, loaded.PrintConfigItems.Single(f => f.TableText == "采购订单").Columns);
            Assert.Equal(3, loaded.PrinterCount.Single(f => f.PrinterName == "P1").PrintCount);
            Assert.Equal("PosOrderS:5;", loaded.DataConfigItems.Single(f => f.Flag == "本店").PosOffLineDataIndex);
        }

        [Fact]
        public void UserConfigIsSavedPerUserAsXmlAndLoadedBack()
        {
            UseTempDirs();
            Directory.CreateDirectory(DbDefine.appConfigDir);
            UserConfig config = new UserConfig { EmailPort = 465, ShowMessageWindow = true };
            UserUIparams ui = config.GetUserUIparams(DataTableText.采购订单);
            ui.SortName = "OrderNO";
            ui.Items[1].Width = 120;
            ConfigSerializer.SaveConfig(config, 42);

            Assert.True(File.Exists(DbDefine.appConfigDir + "42.xml"));
            UserConfig loaded = ConfigSerializer.LoadUserConfig(42);
            UserUIparams loadedUi = loaded.GetUserUIparams(DataTableText.采购订单);
            Assert.Equal(465, loaded.EmailPort);
            Assert.True(loaded.ShowMessageWindow);
            Assert.Equal("OrderNO", loadedUi.SortName);
            // The saved columns come back once each, not added to the default ones.
            Assert.Equal(ui.Items.Select(f => f.BindingName), loadedUi.Items.Select(f => f.BindingName));
            Assert.Equal(120, loadedUi.Items[1].Width);
            // Another user has no file yet and gets the defaults.
            Assert.Equal(25, ConfigSerializer.LoadUserConfig(43).EmailPort);
        }

        /// <summary>IoUtility without the LAN messenger: the file is copied into a folder of the program's folder, made when missing.</summary>
        [Fact]
        public void FileIsSavedIntoANewFolderOfTheProgramsFolder()
        {
            string dir = UseTempDirs();
            string baseDir = DbDefine.baseDir;
            DbDefine.baseDir = dir;
            try
            {
                Directory.CreateDirectory(dir);
                File.WriteAllText(dir + "a.txt", "a");
                Assert.True(DrateNo.Utility.IO.IoUtility.SaveFile(dir + "a.txt", "Docs", "b.txt"));
                Assert.Equal("a", File.ReadAllText(Path.Combine(dir, "Docs", "b.txt")));
            }
            finally
            {
                DbDefine.baseDir = baseDir;
            }
        }

        /// <summary>The columns WorkArea.SearchObjByText searches: those its list marks searchable.</summary>
        private static string[] SearchFields(DataTableText tableText)
        {
            return new UserUIparams { TableText = tableText }.Items.Where(f => f.CanSearch).Select(f => f.BindingName).ToArray();
        }

        [Fact]
        public void QuickSearchFindsRowsByTheListsSearchableColumns()
        {
            TestDb.Open();
            new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "台" }.Insert();
            new UniqueS(UniqueS.EnumFlag.计量单位) { Name = "个" }.Insert();
            new CarS { Name = "粤B12345" }.Insert();
            SearchUtility su = new SearchUtility();
            var units = UniqueS.GetList(UniqueS.EnumFlag.计量单位, UniqueS.EnumEnable.普通);
            Assert.Equal(new[] { "台" }, su.Search(units, "台", SearchFields(DataTableText.计量单位)).Cast<UniqueS>().Select(f => f.Name));
            Assert.Single(su.Search(CarS.GetList(), "粤B", SearchFields(DataTableText.车辆档案)));
            // Rows of a type without a parameterless constructor are filtered the same way.
            Assert.Single(su.Search(new[] { new { Name = "台" }, new { Name = "个" } }, "台", "Name"));
        }

        /// <summary>WorkArea.Print → PrintForm.ShowPrint: the order in its list's columns, its lines in the order window's.</summary>
        [Fact]
        public void OrderPrintsTheCaptionsAndColumnsOfItsListAndLines()
        {
            UseTempDirs();
            DrateNoConfig.UserConfig = new UserConfig();
            var order = new PurchaseOrderS(PurchaseOrderS.EnumFlag.采购订单) { Note = "急" };
            order.ProductSList.Add(new ProductS { Code = "P1", Name = "打印机", _TempQuantity = 2, _TempPrice = 5 });

            DataTable[] tables = DrateNo.Utility.Print.PrintForm.GetDataTable(order, DataTableText.采购订单);

            Assert.Equal(new[] { "单号", "日期", "客商", "金额", "备注" }, tables[0].Columns.Cast<DataColumn>().Select(c => c.Caption));
            Assert.Equal("急", tables[0].Rows[0]["Note"]);
            Assert.Equal(new[] { "编号", "条码", "名称", "数量", "单价", "金额", "备注" }, tables[1].Columns.Cast<DataColumn>().Select(c => c.Caption));
            Assert.Equal("10", tables[1].Rows[0]["_TempSum"]);
        }

        /// <summary>DrateNo's start: WorkArea.Init → LoginUtility.ShowLoginWindowSuccess → LoginWindow.UserLogin, the part without WPF.</summary>
        [Fact]
        public void StoppedUserAndPosCashierAreNotListedForTheWorkAreaLogin()
        {
            TestDb.Open();
            var group = GroupS.GetList(GroupS.EnumFlag.操作员分类, GroupS.EnumEnable.普通).First().Id;
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new UserS { Name = "张三", GroupSId = group, UserNO = "001", Password = "123", Flag = UserS.EnumFlag.系统管理用户 }.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new UserS { Name = "李四", GroupSId = group, UserNO = "002", Password = "123", Flag = UserS.EnumFlag.系统管理用户, Enable = UserS.EnumEnable.否 }.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new UserS { Name = "王五", GroupSId = group, UserNO = "003", Password = "123", Flag = UserS.EnumFlag.POS操作员 }.Insert());

            // UserLogin looks the typed number up in this list and compares the typed password with the user's.
            var users = UserS.GetLoginUserForDrateNo();
            Assert.Equal(new[] { "root", "001" }, users.Select(f => f.UserNO));   // 停用 and POS 收银员 are not listed
            Assert.Equal(new[] { "", "123" }, users.Select(f => f.Password));    // root of a new database has an empty password
        }

        /// <summary>NetUtility's file service against a server over 127.0.0.1 through the LAN messenger.</summary>
        [Fact]
        public async Task ClientAsksServerForAFoldersFilesAndGetsTheList()
        {
            // Off the test runner's synchronization context: the messenger then raises its events on its own thread.
            await Task.Run(() =>
            {
                TestDb.Open();
                UserS.LoginUser = UserS.GetLoginUserForDrateNo().First(f => f.UserNO == "root");
                UseTempDirs();
                string sep = Path.DirectorySeparatorChar.ToString();
                Directory.CreateDirectory(DbDefine.dataDir + "GroupS");
                File.WriteAllText(DbDefine.dataDir + "GroupS" + sep + "a.png", "a");
                File.WriteAllText(DbDefine.dataDir + "GroupS" + sep + "b.png", "b");

                // The server's GETDIRFILES answer, as DHserver's window (WPF, not runnable here) gives it:
                // the names of the files in dataDir + the asked folder, each followed by ";".
                var server = new IPMClient(0, "DrateNo Server", "", IPAddress.Loopback);
                server.Commander.MessageProcessed += (s, e) =>
                {
                    if (e.Message.Command != Consts.Commands.GETDIRFILES) return;
                    string names = string.Concat(Directory.GetFiles(DbDefine.dataDir + e.Message.NormalMsg).Select(f => Path.GetFileName(f) + ";"));
                    server.Commander.SendCommand(e.Host, Consts.Commands.GETDIRFILES, 0, names, string.Empty);
                };
                DrateNoConfig.AppConfig.ServerPort = 0;   // any free port on loopback
                NetUtility.StartNet();
                try
                {
                    server.Config.BroadcastEndPoints.Add(NetUtility.LanClient.Host.HostSub.Ipv4Address);
                    server.Online();
                    for (int i = 0; i < 100 && NetUtility.ServerHost == null; i++) Thread.Sleep(50);

                    Assert.Equal(new[] { "a.png", "b.png" }, NetUtility.GetFilesOnServer("GroupS").OrderBy(f => f));
                    // Once the messenger is closed, the list is not asked of the server the closed client knew.
                    NetUtility.CloseNet();
                    Assert.Null(NetUtility.GetFilesOnServer("GroupS"));
                }
                finally
                {
                    NetUtility.CloseNet();
                    server.OffLine();
                    server.Dispose();
                }
            });
        }
    }
}
