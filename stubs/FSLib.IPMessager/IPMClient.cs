// Stand-in for FSLib.IPMessager's IPMClient, Config and Helper (the LAN messenger client), written from this
// suite's callers. Own wire format: one UDP datagram per message, written with BinaryWriter (UTF-8):
// magic, sender id, command, options, package no, user name, host name, nick name, text, extended text.
// Online/OffLine announce to Config.BroadcastEndPoints and to every host already known; a host that hears an
// announcement answers the sender directly, so each side learns of the other even when only one knows the address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using FSLib.IPMessager.Core;
using FSLib.IPMessager.Define;
using FSLib.IPMessager.Entity;

namespace FSLib.IPMessager
{
    public class Config
    {
        public string NickName { get; set; }
        public string GroupName { get; set; }
        /// <summary>Where Online/OffLine announce: by default the broadcast address (loopback when bound to
        /// loopback) on the client's port. Add address:port of peers that listen elsewhere.</summary>
        public List<IPEndPoint> BroadcastEndPoints { get; set; }
    }

    public class IPMClient : IDisposable
    {
        private const string Magic = "DNIPM1";
        private readonly long id = DateTime.Now.Ticks ^ Guid.NewGuid().GetHashCode();
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly UdpClient udp;
        private readonly TcpListener tcp;
        private long packageNo;

        public IPMClient(int port, string nickName, string group, IPAddress bindIp)
        {
            Config = new Config { NickName = nickName, GroupName = group, BroadcastEndPoints = new List<IPEndPoint>() };
            OnlineHost = new OnlineHost();
            Commander = new CommandExecutor(this);
            FileTaskManager = new FileTaskManager(this);
            var ep = new IPEndPoint(bindIp, port);
            try
            {
                udp = new UdpClient(ep) { EnableBroadcast = true };
                ep = (IPEndPoint)udp.Client.LocalEndPoint;
                tcp = new TcpListener(ep);
                tcp.Start();
            }
            catch (SocketException)
            {
                Dispose();
                return;
            }
            Host = new Host { NickName = nickName, HostSub = new HostSub { UserName = Environment.UserName, HostName = Environment.MachineName, Ipv4Address = ep } };
            Config.BroadcastEndPoints.Add(new IPEndPoint(IPAddress.IsLoopback(bindIp) ? IPAddress.Loopback : IPAddress.Broadcast, ep.Port));
            IsInitialized = true;
            new Thread(ReceiveLoop) { IsBackground = true }.Start();
            new Thread(() => FileTaskManager.Serve(tcp)) { IsBackground = true }.Start();
        }

        public bool IsInitialized { get; private set; }
        public Config Config { get; private set; }
        /// <summary>This client's own host.</summary>
        public Host Host { get; private set; }
        public OnlineHost OnlineHost { get; private set; }
        public CommandExecutor Commander { get; private set; }
        public FileTaskManager FileTaskManager { get; private set; }

        public void Online() { Host.NickName = Config.NickName; Announce(Consts.Commands.BR_ENTRY); }

        public void OffLine() { Announce(Consts.Commands.BR_EXIT); }

        /// <summary>Offers the files to the host: it gets a SENDMSG with the file list and fetches the bytes over TCP.</summary>
        public void PerformSendFile(FileTaskItem[] items, string text, bool isRtf, bool isHtml, Host host)
        {
            long no = NextPackageNo();
            FileTaskManager.Offer(no, items);
            Send(host.HostSub.Ipv4Address, Consts.Commands.SENDMSG, Consts.FileAttach, text, FileTaskItemHelper.CompileTaskInfo(items), no);
        }

        public void Dispose()
        {
            IsInitialized = false;
            if (udp != null) udp.Close();
            if (tcp != null) tcp.Stop();
        }

        internal long NextPackageNo() { return Interlocked.Increment(ref packageNo); }

        // Events are raised on the thread that created the client when it has a synchronization context (the UI).
        internal void Raise(Action a)
        {
            if (context != null) context.Post(_ => a(), null);
            else a();
        }

        internal void Send(IPEndPoint to, Consts.Commands command, ulong options, string text, string ext, long no)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms, Encoding.UTF8);
            w.Write(Magic); w.Write(id); w.Write((int)command); w.Write(options); w.Write(no);
            w.Write(Host.HostSub.UserName); w.Write(Host.HostSub.HostName); w.Write(Config.NickName ?? "");
            w.Write(text ?? ""); w.Write(ext ?? "");
            udp.Send(ms.ToArray(), (int)ms.Length, to);
        }

        private void Announce(Consts.Commands command)
        {
            List<IPEndPoint> to;
            lock (OnlineHost.Hosts) to = Config.BroadcastEndPoints.Concat(OnlineHost.Hosts.Values.Select(h => h.HostSub.Ipv4Address)).Distinct().ToList();
            foreach (var ep in to)
                try { Send(ep, command, 0, Config.GroupName, "", NextPackageNo()); }
                catch (SocketException) { }   // an unreachable broadcast address must not stop the others
        }

        private void ReceiveLoop()
        {
            while (true)
            {
                IPEndPoint from = null;
                byte[] data;
                try { data = udp.Receive(ref from); }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { if (IsInitialized) continue; return; }
                try { Process(data, from); }
                catch (EndOfStreamException) { }   // not one of ours
                catch (FormatException) { }
            }
        }

        private void Process(byte[] data, IPEndPoint from)
        {
            var r = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
            if (r.ReadString() != Magic || r.ReadInt64() == id) return;
            var m = new Message { Command = (Consts.Commands)r.ReadInt32(), Options = r.ReadUInt64(), PackageNo = r.ReadInt64(), UserName = r.ReadString() };
            string hostName = r.ReadString(), nick = r.ReadString();
            m.NormalMsg = r.ReadString();
            m.ExtendMessage = r.ReadString();

            string key = from.ToString();
            Host host;
            bool known;
            lock (OnlineHost.Hosts)
            {
                known = OnlineHost.Hosts.TryGetValue(key, out host);
                if (m.Command == Consts.Commands.BR_EXIT)
                    OnlineHost.Hosts.Remove(key);
                else if (!known)
                {
                    host = new Host { HostSub = new HostSub { UserName = m.UserName, HostName = hostName, Ipv4Address = from } };
                    if (m.Command == Consts.Commands.BR_ENTRY || m.Command == Consts.Commands.ANSENTRY)
                        OnlineHost.Hosts[key] = host;
                }
                if (host != null) host.NickName = nick;
            }
            switch (m.Command)
            {
                case Consts.Commands.BR_EXIT:
                    if (known) Raise(() => OnlineHost.OnHostOffline(host));
                    return;
                case Consts.Commands.BR_ENTRY:
                    try { Send(from, Consts.Commands.ANSENTRY, 0, Config.GroupName, "", NextPackageNo()); }
                    catch (SocketException) { }
                    if (!known) Raise(() => OnlineHost.OnHostOnline(host));
                    return;
                case Consts.Commands.ANSENTRY:
                    if (!known) Raise(() => OnlineHost.OnHostOnline(host));
                    return;
            }
            var e = new MessageEventArgs { Message = m, Host = host };
            Raise(() => Commander.OnMessage(e));
        }
    }

    public static class Helper
    {
        /// <summary>File items for an offer from full path -> length.</summary>
        public static FileTaskItem[] BuildTaskList(Dictionary<string, long> files)
        {
            return files.Select(f => new FileTaskItem { FullPath = f.Key, Name = Path.GetFileName(f.Key), Length = f.Value, IsFolder = Directory.Exists(f.Key) }).ToArray();
        }
    }
}
