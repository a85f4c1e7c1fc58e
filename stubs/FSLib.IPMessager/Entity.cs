// Stand-in for FSLib.IPMessager's Entity types (hosts, messages, file offers), written from this suite's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using FSLib.IPMessager.Define;

namespace FSLib.IPMessager.Entity
{
    /// <summary>A machine running a client; one object per address:port, so it can be compared by reference.</summary>
    public class Host
    {
        public string NickName { get; set; }
        public HostSub HostSub { get; set; }
    }

    public class HostSub
    {
        public string UserName { get; set; }
        public string HostName { get; set; }
        /// <summary>Address and port the host's client is reached at (UDP messages, TCP files).</summary>
        public IPEndPoint Ipv4Address { get; set; }
    }

    /// <summary>The hosts seen online; raises HostOnline/HostOffline when they announce themselves.</summary>
    public class OnlineHost
    {
        public class HostEventArgs : EventArgs
        {
            public HostEventArgs(Host host) { Host = host; }
            public Host Host { get; private set; }
        }

        public event EventHandler<HostEventArgs> HostOnline;
        public event EventHandler<HostEventArgs> HostOffline;

        internal readonly Dictionary<string, Host> Hosts = new Dictionary<string, Host>();

        internal void OnHostOnline(Host host) { HostOnline?.Invoke(this, new HostEventArgs(host)); }
        internal void OnHostOffline(Host host) { HostOffline?.Invoke(this, new HostEventArgs(host)); }
    }

    public class Message
    {
        public Consts.Commands Command { get; set; }
        public ulong Options { get; set; }
        public long PackageNo { get; set; }
        /// <summary>The sender's account name.</summary>
        public string UserName { get; set; }
        public string NormalMsg { get; set; }
        public string ExtendMessage { get; set; }
        public bool IsFileAttached { get { return (Options & Consts.FileAttach) != 0; } }
    }

    public class MessageEventArgs : EventArgs
    {
        public Message Message { get; set; }
        public Host Host { get; set; }
        public bool IsHandled { get; set; }
    }

    /// <summary>A file offered by a sender; on the receiver FullPath is where it is written.</summary>
    public class FileTaskItem
    {
        public string FullPath { get; set; }
        public string Name { get; set; }
        public long Length { get; set; }
        public long FinishedSize { get; set; }
        public bool IsFolder { get; set; }
        internal int Index { get; set; }
    }

    /// <summary>The files of one offer (one SENDMSG package) from one host.</summary>
    public class FileTaskInfo
    {
        public Host RemoteHost { get; set; }
        public long PackageNo { get; set; }
        public List<FileTaskItem> TaskList { get; set; }
    }

    public static class FileTaskItemHelper
    {
        // The file list travels in the message's extended text: one line per item, "index|length|folder|name".
        internal static string CompileTaskInfo(FileTaskItem[] items)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < items.Length; i++)
                sb.Append(i).Append('|').Append(items[i].Length).Append('|').Append(items[i].IsFolder ? 1 : 0).Append('|')
                  .Append(Path.GetFileName(items[i].FullPath)).Append('\n');
            return sb.ToString();
        }

        /// <summary>The file list of a received offer, or null when the message carries none. FullPath defaults to the name.</summary>
        public static FileTaskInfo DecompileTaskInfo(Host host, Message message)
        {
            if (!message.IsFileAttached) return null;
            var info = new FileTaskInfo { RemoteHost = host, PackageNo = message.PackageNo, TaskList = new List<FileTaskItem>() };
            foreach (string line in (message.ExtendMessage ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] p = line.Split(new[] { '|' }, 4);
                info.TaskList.Add(new FileTaskItem { Index = int.Parse(p[0]), Length = long.Parse(p[1]), IsFolder = p[2] == "1", Name = p[3], FullPath = p[3] });
            }
            return info;
        }
    }
}
