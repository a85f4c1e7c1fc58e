using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class ELLADORDataTests
    {
        [Fact]
        public void OpeningThePeriodIsReadBackOnTheNextStart()
        {
            TestDb.Open();
            var jz = new JieZhuanS { OrderDateTime = new DateTime(2024, 3, 1) };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, jz.Insert());
            Assert.Equal(new DateTime(2024, 3, 1), DbDefine.JieZhuan);

            // Start again on the same file: no second set of default rows, the period is read back.
            SQLdata.SqlConfig = new SQLdata.SqlString(DataType.SQLITE, "", DbDefine.dbFile, 0, "", "", 0, 0);
            Assert.Equal(1L, (long)SQLdata.ExecuteScalar("select count(*) from UserS"));
            Assert.Equal(new DateTime(2024, 3, 1), DbDefine.JieZhuan);
            Assert.Equal(new DateTime(2024, 3, 1), DbDefine.JieZhuanStart.OrderDateTime);
        }

        [Fact]
        public void MergePointsEveryReferenceAtTheSecondRecord()
        {
            TestDb.Open();
            var from = (long)SQLdata.ExecuteScalar("select Id from GroupS where Name=@p0", new object[] { "零售客户" });
            var to = (long)SQLdata.ExecuteScalar("select Id from GroupS where Name=@p0", new object[] { "未命名客商分类" });
            new ELLADOR.Data.Utility().MergeProperty("GroupSId", from, to);
            Assert.Equal(to, (long)SQLdata.ExecuteScalar("select GroupSId from CorS where Code='000001'"));
        }

        [Fact]
        public void ServerDatabaseFileIsNamedByTheWebAddressDHserverMapsToItsDataFolder()
        {
            TestDb.Open();
            // No SQL Server here: the connection fails (within a second) and SqlConfig keeps the server's settings.
            var serverDb = new SQLdata.SqlString(DataType.MSSQL, "127.0.0.1", "drateNo", 1, "sa", "", 1, 8080);
            serverDb.ConnectionString += ";Connect Timeout=1";
            SQLdata.SqlConfig = serverDb;
            DbDefine.mediaFileDirForClient = ELLADOR.Data.Utility.GetFilePathStart("", ""); // as SQLdata.InitSqlVar sets it once connected
            long id = ((DataTableS)SysConfig.SysConfigParams).Id;

            // UCImage hands this to NetUtility.RemoveFile, which sends it as DELMSG; DHserver deletes its data folder
            // + what follows the first "/" after "http://", where the upload (Id\ItDbS\name) went.
            Assert.Equal("http://127.0.0.1:8080/" + id + "/ItDbS/a.png", new ItDbS { UploadFile = "a.png" }._ImageFile);
            // DHserver's clean-up scans its own folder, not the web address.
            Assert.Equal(DbDefine.dataDir + id + "\\ItDbS\\", ELLADOR.Data.Utility.GetFilePathStart(DbDefine.dataDir, "ItDbS"));
        }

        [Fact]
        public void RegistrationMailGoesThroughTheSavedSmtpServerAndAccount()
        {
            TestDb.Open();
            // A loopback SMTP listener that accepts AUTH LOGIN and any mail, and keeps what the client says.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var said = new List<string>();
            var server = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    client.ReceiveTimeout = 5000;
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                    writer.WriteLine("220 ready");
                    bool data = false;
                    int login = 0; // answers left in an AUTH LOGIN exchange
                    for (string line; (line = reader.ReadLine()) != null;)
                    {
                        said.Add(line);
                        if (data) { if (line == ".") { data = false; writer.WriteLine("250 queued"); } }
                        else if (login > 0) writer.WriteLine(--login > 0 ? "334 ok" : "235 ok");
                        else if (line.StartsWith("EHLO")) writer.WriteLine("250-localhost\r\n250 AUTH LOGIN");
                        else if (line == "AUTH LOGIN") { login = 2; writer.WriteLine("334 ok"); }
                        else if (line == "DATA") { data = true; writer.WriteLine("354 go"); }
                        else if (line == "QUIT") { writer.WriteLine("221 bye"); break; }
                        else writer.WriteLine("250 ok");
                    }
                }
            });

            // SysConfig's Save hands over the SMTP settings of the user's config.
            new ELLADOR.Data.Utility { EmailSmtp = "127.0.0.1", EmailPort = ((IPEndPoint)listener.LocalEndpoint).Port, EmailPwd = "pw" }.SendMail("boss@example.com");

            Assert.True(server.Wait(10000));
            listener.Stop();
            int auth = said.IndexOf("AUTH LOGIN");
            Assert.Equal("boss@example.com", Encoding.UTF8.GetString(Convert.FromBase64String(said[auth + 1])));
            Assert.Equal("pw", Encoding.UTF8.GetString(Convert.FromBase64String(said[auth + 2])));
            Assert.Contains("RCPT TO:<boss@example.com>", said);
        }
    }
}
