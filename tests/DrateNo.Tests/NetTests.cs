using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.Net;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using FSLib.IPMessager;
using FSLib.IPMessager.Define;
using Xunit;

namespace DrateNo.Tests
{
    /// <summary>
    /// NetUtility's file service against a server over 127.0.0.1 through the LAN messenger.
    /// </summary>
    public class NetTests
    {
        [Fact]
        public async Task ClientAsksServerForAFoldersFilesAndGetsTheList()
        {
            // Off the test runner's synchronization context: the messenger then raises its events on its own thread.
            await Task.Run(() =>
            {
                TestDb.Open();
                UserS.LoginUser = UserS.GetLoginUserForDrateNo().First(f => f.UserNO == "root");
                string sep = Path.DirectorySeparatorChar.ToString();
                DbDefine.dataDir = Path.Combine(Path.GetTempPath(), "drateNo_net_" + Guid.NewGuid().ToString("N")) + sep;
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
