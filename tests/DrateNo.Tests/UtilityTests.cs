using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.Search;
using ELLADOR.Data;
using Xunit;

namespace DrateNo.Tests
{
    /// <summary>
    /// DrateNo.Utility without WPF: settings files and quick search.
    /// </summary>
    public class UtilityTests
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

        public class Item
        {
            public string Code { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void AppConfigIsSavedBinaryAndLoadedBack()
        {
            UseTempDirs();
            AppConfig config = new AppConfig { DataExchangeTime = 7, LocalIP = "127.0.0.1" };
            config.PrintConfigItems.Add(new PrintConfig { TableText = DataTableText.采购订单.ToString(), Columns = new List<string> { "OrderNO" } });
            config.PrinterCount.Add(new PrinterCountConfig { PrinterName = "P1", PrintCount = 3 });
            config.DataConfigItems.Add(new DataConfig { Flag = "本店", PosOffLineDataIndex = "PosOrderS:5;" });
            // LoadConfig makes the program's folders first, so the config folder exists before saving.
            ConfigSerializer.LoadConfig(typeof(AppConfig), DbDefine.appConfigDir + "none.xml");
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
        public void MissingConfigFileGivesDefaultsAndMakesFolders()
        {
            UseTempDirs();
            AppConfig loaded = (AppConfig)ConfigSerializer.LoadConfig(typeof(AppConfig), DbDefine.appConfigDir + "missing.xml");
            Assert.True(Directory.Exists(DbDefine.printDir));
            Assert.True(Directory.Exists(DbDefine.dataDir + "ProductS"));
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

        [Fact]
        public void SearchFindsTextInTheGivenFieldsOnly()
        {
            List<Item> list = new List<Item>
            {
                new Item { Code = "A01", Name = "Apple" },
                new Item { Code = "B02", Name = "Banana" },
                new Item { Code = "P03", Name = "Cherry" },
            };
            SearchUtility su = new SearchUtility();
            Assert.Equal(new[] { "Apple" }, su.Search(list, "ap", "Name").Cast<Item>().Select(f => f.Name));
            Assert.Equal(new[] { "Cherry" }, su.Search(list, "p", "Code").Cast<Item>().Select(f => f.Name));
            Assert.Same(list, su.Search(list, "x"));
        }

    }
}
