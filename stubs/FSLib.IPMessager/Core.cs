// Stand-in for FSLib.IPMessager's Core: the command sender (CommandExecutor) and the file transfers
// (FileTaskManager), written from this suite's callers. Files go over TCP on the client's own address and port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using FSLib.IPMessager.Define;
using FSLib.IPMessager.Entity;

namespace FSLib.IPMessager.Core
{
    public class CommandExecutor
    {
        private readonly IPMClient client;
        internal CommandExecutor(IPMClient client) { this.client = client; }

        /// <summary>Raised for every message received from another host (presence excluded).</summary>
        public event EventHandler<MessageEventArgs> MessageProcessed;
        /// <summary>Raised for a received text message (SENDMSG without files), before MessageProcessed.</summary>
        public event EventHandler<MessageEventArgs> TextMessageReceived;

        public void SendCommand(Host host, Consts.Commands command, ulong options, string msg, string extMsg)
        {
            client.Send(host.HostSub.Ipv4Address, command, options, msg, extMsg, client.NextPackageNo());
        }

        public void SendTextMessage(Host host, string text, bool isHtml, bool isRtf, bool packed, bool password)
        {
            SendCommand(host, Consts.Commands.SENDMSG, 0, text, string.Empty);
        }

        internal void OnMessage(MessageEventArgs e)
        {
            if (e.Message.Command == Consts.Commands.SENDMSG && !e.Message.IsFileAttached)
                TextMessageReceived?.Invoke(this, e);
            MessageProcessed?.Invoke(this, e);
        }
    }

    public class FileTaskEventArgs : EventArgs
    {
        public FileTaskEventArgs(FileTaskInfo info, FileTaskItem item) { TaskInfo = info; TaskItem = item; }
        public FileTaskInfo TaskInfo { get; private set; }
        public FileTaskItem TaskItem { get; private set; }
    }

    public class FileTaskManager
    {
        private readonly IPMClient client;
        private readonly Dictionary<string, string> offered = new Dictionary<string, string>();   // "package:index" -> path
        internal FileTaskManager(IPMClient client) { this.client = client; }

        public event EventHandler<FileTaskEventArgs> TaskItemProgressChanged;
        public event EventHandler<FileTaskEventArgs> TaskItemStateChanged;
        public event EventHandler<FileTaskEventArgs> ReceiveTaskFinished;

        internal void Offer(long packageNo, FileTaskItem[] items)
        {
            lock (offered)
                for (int i = 0; i < items.Length; i++) offered[packageNo + ":" + i] = items[i].FullPath;
        }

        // Sender side: each TCP connection asks for one offered file by "package:index" and gets its length and bytes.
        internal void Serve(TcpListener listener)
        {
            while (true)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                ThreadPool.QueueUserWorkItem(_ => SendFile(c));
            }
        }

        private void SendFile(TcpClient c)
        {
            try
            {
                using (c)
                using (var s = c.GetStream())
                {
                    var w = new BinaryWriter(s);
                    string path;
                    lock (offered) offered.TryGetValue(new BinaryReader(s).ReadString(), out path);
                    if (path == null || !File.Exists(path)) { w.Write(-1L); return; }
                    using (var f = File.OpenRead(path)) { w.Write(f.Length); f.CopyTo(s); }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
        }

        /// <summary>Fetches every file of the offer from its sender into each item's FullPath, in the background.</summary>
        public void AddReceiveTask(FileTaskInfo info)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                foreach (var item in info.TaskList)
                    if (!item.IsFolder) Receive(info, item);
                client.Raise(() => ReceiveTaskFinished?.Invoke(this, new FileTaskEventArgs(info, null)));
            });
        }

        private void Receive(FileTaskInfo info, FileTaskItem item)
        {
            var e = new FileTaskEventArgs(info, item);
            client.Raise(() => TaskItemStateChanged?.Invoke(this, e));
            try
            {
                using (var c = new TcpClient(info.RemoteHost.HostSub.Ipv4Address.AddressFamily))
                {
                    c.Connect(info.RemoteHost.HostSub.Ipv4Address);
                    var s = c.GetStream();
                    new BinaryWriter(s).Write(info.PackageNo + ":" + item.Index);
                    long len = new BinaryReader(s).ReadInt64();
                    if (len >= 0)
                    {
                        item.Length = len;
                        string dir = Path.GetDirectoryName(Path.GetFullPath(item.FullPath));
                        Directory.CreateDirectory(dir);
                        byte[] buf = new byte[81920];
                        using (var f = File.Create(item.FullPath))
                            while (item.FinishedSize < len)
                            {
                                int n = s.Read(buf, 0, (int)Math.Min(buf.Length, len - item.FinishedSize));
                                if (n <= 0) throw new EndOfStreamException();
                                f.Write(buf, 0, n);
                                item.FinishedSize += n;
                                client.Raise(() => TaskItemProgressChanged?.Invoke(this, e));
                            }
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            client.Raise(() => TaskItemStateChanged?.Invoke(this, e));
        }
    }
}
