/*
 * Provides TCP and ping reachability checks, broadcast-address math, and a LAN messaging client
 * held in static fields that all callers share. StartNet creates that client once, or re-announces
 * it if it already exists. Its online and offline handlers sort every announced host into
 * serverHost, which is the host nicknamed "DrateNo Server", or into allHostButMe. The file
 * operations dispatch on the configured data type. MSSQL sends commands through the client to
 * serverHost, and every other type works on the local disk. Server operations therefore return
 * null or false until StartNet has run and the server has announced itself.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using DrateNo.Utility.Configuration;
using FSLib.IPMessager;
using FSLib.IPMessager.Define;
using FSLib.IPMessager.Entity;
using HostEventArgs = FSLib.IPMessager.Entity.OnlineHost.HostEventArgs;

namespace DrateNo.Utility.Net
{
    public class NetUtility
    {
        private static IPMClient lanClient = null;
        private static Host serverHost = null;
        private static List<Host> allHostButMe = new List<Host>();

        /// <summary>
        /// TCP连接测试
        /// </summary>
        /// <param name="dc">配置</param>
        /// <returns></returns>
        public static bool TestConnection(DataConfig dc)
        {
            // Only the MSSQL type is probed. Any other type counts as reachable without a
            // connection being attempted.
            switch (dc.DataType)
            {
                case "MSSQL":
                    return TestConnection(dc.DataAddress, dc.Port, dc.TimeOut);
            }

            return true;
        }

        /// <summary>
        /// TCP连接测试
        /// </summary>
        /// <param name="host">主机IP</param>
        /// <param name="port">端口号</param>
        /// <param name="millisecondsTimeout">连接超时时间</param>
        /// <returns></returns>
        public static bool TestConnection(string host, int port, int millisecondsTimeout)
        {
            TcpClient client = new TcpClient();
            try
            {
                IAsyncResult result = client.BeginConnect(host, port, null, null);
                // Waits at most millisecondsTimeout. A connection still pending when the wait ends
                // is reported as a failure.
                result.AsyncWaitHandle.WaitOne(millisecondsTimeout);
                return client.Connected;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Closes the socket whatever the outcome, so the call only probes reachability and
                // never hands back an open connection. A bad host name throws inside the try block
                // and yields false.
                client.Close();
            }
        }

        /// <summary>
        /// Ping IP或域名
        /// </summary>
        /// <param name="ipOrName">IP地址或域名服务器地址</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns></returns>
        public static bool PingIpOrDomainName(string ipOrName, int timeOut = 5)
        {
            try
            {
                Ping ping = new Ping();
                PingOptions poption = new PingOptions();
                poption.DontFragment = true;
                string data = "";
                byte[] buffer = Encoding.UTF8.GetBytes(data);
                // Ping.Send takes its timeout in milliseconds, so the default of 5 allows only 5
                // ms for a reply. The payload is empty. Unresolvable names throw and yield false.
                PingReply preply = ping.Send(ipOrName, timeOut, buffer, poption);
                if (preply.Status == IPStatus.Success)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取广播地址
        /// </summary>
        /// <param name="ipAddress">IP地址</param>
        /// <param name="subnetMask">子网掩码</param>
        /// <returns></returns>
        public static IPAddress GetBroadcast(string ipAddress, string subnetMask)
        {
            try
            {
                byte[] netIpBytes = IPAddress.Parse(ipAddress).GetAddressBytes();
                byte[] subnetMaskBytes = IPAddress.Parse(subnetMask).GetAddressBytes();

                for (int i = 0; i < netIpBytes.Length; i++)
                {
                    // 计算广播地址。IP为或运算 子网掩码求反或运算
                    netIpBytes[i] = (byte)(~subnetMaskBytes[i] | netIpBytes[i]);
                }
                return new IPAddress(netIpBytes);
            }
            catch
            {
                return null; //Failed to calculate.
            }
        }

        /// <summary>
        /// 飞鸽客户端
        /// </summary>
        public static IPMClient LanClient
        {
            get { return lanClient; }
        }

        /// <summary>
        /// 服务器主机
        /// </summary>
        public static Host ServerHost
        {
            get { return serverHost; }
        }

        /// <summary>
        /// 除我之外的所有其他主机
        /// </summary>
        public static List<Host> AllHostButMe
        {
            get { return allHostButMe; }
        }


        /// <summary>
        /// 开始通讯服务
        /// </summary>
        public static void StartNet()
        {
            // If the client already exists and is initialized, it takes the current user's
            // nickname and group and announces itself again. Its host handlers are attached only
            // on the creation path below, so repeated calls do not subscribe twice.
            if (lanClient != null && lanClient.IsInitialized == true)
            {
                lanClient.Config.NickName = ELLADOR.Data.Table.UserS.LoginUser.Name;
                lanClient.Config.GroupName = ELLADOR.Data.Table.UserS.LoginUser._GroupSName;
                lanClient.Online();//使我上线
            }
            else
            {

                //创建服务端地址
                IPAddress[] localAddresses = Dns.GetHostAddresses(Dns.GetHostName());//获取本机全部IP
                if (localAddresses == null)
                    return;

                IPAddress ipAddress = IPAddress.Loopback;
                // A failed TryParse sets ipAddress to null, which is not in localAddresses, so the
                // bind address falls back to loopback. A configured IP that belongs to another
                // machine also falls back to loopback.
                IPAddress.TryParse(DrateNoConfig.AppConfig.LocalIP, out ipAddress);
                if (!localAddresses.Contains(ipAddress))
                    ipAddress = IPAddress.Loopback;

                try
                {
                    lanClient = new IPMClient(DrateNoConfig.AppConfig.ServerPort, ELLADOR.Data.Table.UserS.LoginUser.Name, ELLADOR.Data.Table.UserS.LoginUser._GroupSName, ipAddress);
                }
                catch
                {
                    // A constructor failure is reported to the user and leaves no client, so the
                    // method returns before any handler is attached.
                    MessageWindow.Show("host 文件异常，请清空文件再重试.");
                    lanClient = null;
                }
                if (lanClient == null)
                    return;

                if (lanClient.IsInitialized == true)
                {
                    // These handlers are the only writers of serverHost and allHostButMe while the
                    // client lives.
                    lanClient.OnlineHost.HostOnline += (ss, ee) => OnlineHost(ee);
                    lanClient.OnlineHost.HostOffline += (ss, ee) => OfflineHost(ee);
                    lanClient.Online();//使我上线
                }
                else
                    lanClient.Dispose();
            }
        }

        /// <summary>
        /// 关闭通讯服务
        /// </summary>
        public static void CloseNet()
        {
            // Does nothing when there is no client; afterwards StartNet builds a new one, and the
            // hosts the closed client knew are forgotten until they announce themselves to it.
            if (lanClient == null)
                return;

            lanClient.OffLine();
            lanClient.Dispose();
            lanClient = null;
            serverHost = null;
            // Resets the shared state so that ServerHost is null and AllHostButMe is empty until
            // StartNet runs again.
            allHostButMe.Clear();
        }

        /// <summary>
        /// 当主机上线时触发
        /// </summary>
        /// <param name="e">事件参数</param>
        private static void OnlineHost(HostEventArgs e)
        {
            // The server is recognised only by this exact nickname. A host reported online twice
            // is added twice, and each offline event removes only the first matching entry.
            if (e.Host.NickName == "DrateNo Server")
                serverHost = e.Host;
            else
                allHostButMe.Add(e.Host);
        }

        /// <summary>
        /// 当主机离线时触发
        /// </summary>
        /// <param name="e">事件参数</param>
        private static void OfflineHost(HostEventArgs e)
        {
            if (e.Host.NickName == "DrateNo Server")
                serverHost = null;
            else
                allHostButMe.Remove(e.Host);
        }

        /// <summary>
        /// 创建文件传送事件的辅助消息（扩展数据）
        /// </summary>
        /// <param name="fileName">全文件名</param>
        /// <returns></returns>
        private static Dictionary<string, long> BuildExtendMessage(string fileName)
        {
            // Maps the full path to the file's byte size. A zero-length file yields an empty
            // dictionary. FileInfo.Length throws for a missing file, which is why SaveFileToServer
            // checks File.Exists first.
            Dictionary<string, long> result = new Dictionary<string, long>();
            FileInfo file = new FileInfo(fileName);
            if (file.Length != 0)
                result.Add(fileName, file.Length);
            return result;
        }

        /// <summary>
        /// 获取文件列表
        /// 对应数据DBCS差异方式
        /// </summary>
        /// <param name="fullDicName">远程完整目录名</param>
        public static string[] GetFiles(string fullDicName)
        {
            // For mssql the server answers with the file names (null when it does not answer).
            // Every other type reads the local directory.
            switch (ELLADOR.Data.SQLdata.SqlConfig.DataType)
            {
                case ELLADOR.Data.DataType.MySql:
                    break;
                case ELLADOR.Data.DataType.MSSQL:
                    return GetFilesOnServer(fullDicName);
            }

            return GetFilesOnLocal(fullDicName);
        }

        /// <summary>
        /// 移除远程服务器上的文件
        /// 对应数据DBCS差异方式
        /// </summary>
        /// <param name="remoteFullFileName">远程完整文件名</param>
        public static bool RemoveFile(string remoteFullFileName)
        {
            // For MSSQL the result only says the delete command was sent. Otherwise File.Delete is
            // used, which also returns true when the file does not exist.
            switch (ELLADOR.Data.SQLdata.SqlConfig.DataType)
            {
                case ELLADOR.Data.DataType.MySql:
                    break;
                case ELLADOR.Data.DataType.MSSQL:
                    return RemoveFileOnServer(remoteFullFileName);
            }

            return RemoveFileOnLocal(remoteFullFileName);
        }

        /// <summary>
        /// 保存文件
        /// 对应数据DBCS差异方式
        /// </summary>
        /// <param name="fullFileName">源完整文件名</param>
        /// <param name="remoteDirectoryName">远程目录名</param>
        /// <param name="remoteFileName">远程文件名</param>
        public static bool SaveFile(string fullFileName, string remoteDirectoryName, string remoteFileName)
        {
            // MSSQL sends the file to the server. Every other type copies it under the local data
            // directory.
            switch (ELLADOR.Data.SQLdata.SqlConfig.DataType)
            {
                case ELLADOR.Data.DataType.MySql:
                    break;
                case ELLADOR.Data.DataType.MSSQL:
                    return SaveFileToServer(fullFileName, remoteDirectoryName, remoteFileName);
            }

            return SaveFileToLocal(fullFileName, remoteDirectoryName, remoteFileName);
        }


        /// <summary>
        /// 获取服务器文件列表
        /// </summary>
        /// <param name="fullDicName">远程完整目录名</param>
        public static string[] GetFilesOnServer(string fullDicName)
        {
            // Returns null without sending anything until StartNet has run and the server host has
            // announced itself.
            if (serverHost == null || !lanClient.IsInitialized == true)
                return null;

            // 服务器以同名命令回复 "文件名;文件名;"
            string[] files = null;
            var replied = new ManualResetEvent(false);
            EventHandler<MessageEventArgs> reply = (s, e) =>
            {
                // Ignores other commands and the same command from any other host, so only the
                // server's reply is used. Example: "a.txt;b.txt;" becomes ["a.txt","b.txt"], with
                // the empty trailing entry dropped.
                if (e.Message.Command != Consts.Commands.GETDIRFILES || e.Host != serverHost) return;
                files = e.Message.NormalMsg.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                replied.Set();
            };
            // The handler is subscribed before the command is sent, so a reply that arrives
            // immediately is not missed.
            lanClient.Commander.MessageProcessed += reply;
            lanClient.Commander.SendCommand(serverHost, Consts.Commands.GETDIRFILES, 0, fullDicName, string.Empty);
            if (SynchronizationContext.Current is DispatcherSynchronizationContext)
            {
                // 回复经界面线程送达：等待时界面线程继续处理消息
                var frame = new DispatcherFrame();
                // The thread-pool wait ends the nested frame when the reply arrives or after 5000
                // ms, whichever comes first. With executeOnlyOnce set, it fires a single time.
                ThreadPool.RegisterWaitForSingleObject(replied, (o, t) => frame.Continue = false, null, 5000, true);
                Dispatcher.PushFrame(frame);
            }
            else
                replied.WaitOne(5000);
            // Unsubscribes on every path. If no reply arrived within 5000 ms, files is still null.
            lanClient.Commander.MessageProcessed -= reply;
            return files;
        }

        /// <summary>
        /// 移除远程服务器上的文件
        /// </summary>
        /// <param name="remoteFullFileName">远程完整文件名</param>
        private static bool RemoveFileOnServer(string remoteFullFileName)
        {
            if (serverHost == null || !lanClient.IsInitialized == true)
                return false;

            // Returns true as soon as the command is sent. The server's result is not awaited.
            lanClient.Commander.SendCommand(serverHost, Consts.Commands.DELMSG, 0, remoteFullFileName, string.Empty);
            return true;
        }

        /// <summary>
        /// 保存文件到服务器
        /// </summary>
        /// <param name="fullFileName">源完整文件名</param>
        /// <param name="remoteDirectoryName">远程目录名</param>
        /// <param name="remoteFileName">远程文件名</param>
        private static bool SaveFileToServer(string fullFileName, string remoteDirectoryName, string remoteFileName)
        {
            if (!File.Exists(fullFileName) || serverHost == null || !lanClient.IsInitialized == true)
                return false;

            // 发送文件
            lanClient.PerformSendFile(Helper.BuildTaskList(BuildExtendMessage(fullFileName)), remoteDirectoryName + @"\" + remoteFileName, false, false, serverHost);
            return true;
        }

        /// <summary>
        /// 获取本地文件列表
        /// </summary>
        /// <param name="fullDicName">远程完整目录名</param>
        public static string[] GetFilesOnLocal(string fullDicName)
        {
            // Exceptions propagate here, such as for a missing directory, whereas the server path
            // returns null on failure.
            return Directory.GetFiles(fullDicName);
        }

        /// <summary>
        /// 移除本地文件
        /// </summary>
        /// <param name="remoteFullFileName">远程完整文件名</param>
        public static bool RemoveFileOnLocal(string remoteFullFileName)
        {
            try
            {
                File.Delete(remoteFullFileName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 保存本地文件
        /// </summary>
        /// <param name="fullFileName">源完整文件名</param>
        /// <param name="remoteDirectoryName">远程目录名</param>
        /// <param name="remoteFileName">远程文件名</param>
        private static bool SaveFileToLocal(string fullFileName, string remoteDirectoryName, string remoteFileName)
        {
            try
            {
                // Plain concatenation with no separator inserted between dataDir and
                // remoteDirectoryName. The directory is created on demand, and an existing target
                // file is overwritten.
                string dir = ELLADOR.Data.DbDefine.dataDir + remoteDirectoryName + "\\";
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                File.Copy(fullFileName, dir + remoteFileName, true);

                return true;
            }
            catch
            {
                return false;
            }

        }

    }
}
