/*
 * Pings a range of IPv4 addresses, lists those that answer and matches them against registered
 * assets by IP. Addresses are handled as big-endian uint values so that a range can be walked with
 * a counter. Search runs at most 64 probes at once and posts each result back to the UI thread,
 * which inserts it in address order. The shared cts marks a running search: the search button
 * cancels it when set, and closing the window cancels it too. Double-clicking a row opens the
 * matched asset or a new one.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DrateNo.Utility;
using DrateNo.Utility.Net;

namespace ItDbS
{
	using ELLADOR.Data.Table;

	/// <summary>
	/// 网络设备搜索: ping 用户输入的地址段(或本机网卡所在网段), 列出有应答的设备;
	/// 双击一行打开已登记的资产, 未登记的按其地址新建硬件资产
	/// </summary>
	public partial class SearchWindow : Window
	{
		public class Device
		{
			/// <summary>
			/// The address as a big-endian uint, used to keep the list sorted by address.
			/// </summary>
			public uint Key { get; set; }
			public string Ip { get; set; }
			public string HostName { get; set; }
			public string Mac { get; set; }
			public ItDbS Asset { get; set; }
			public string AssetName { get { return Asset == null ? string.Empty : Asset.NameCode2; } }
		}

		private readonly ObservableCollection<Device> devices = new ObservableCollection<Device>();
		private CancellationTokenSource cts = null;

		[DllImport("iphlpapi.dll", ExactSpelling = true)]
		private static extern int SendARP(int destIp, int srcIp, byte[] macAddr, ref int physicalAddrLen);

		public SearchWindow()
		{
			InitializeComponent();
			this.dataGridResult.ItemsSource = devices;
			this.buttonLocal.Click += (ss, ee) => FillLocalSubnet();
			this.buttonSearch.Click += (ss, ee) =>
			{
				if (cts != null) cts.Cancel();
				else Search();
			};
			this.dataGridResult.MouseDoubleClick += (ss, ee) => OpenAsset(this.dataGridResult.SelectedItem as Device);
			this.Closed += (ss, ee) => { if (cts != null) cts.Cancel(); };
		}

		private static uint ToUInt(IPAddress ip)
		{
			byte[] b = ip.GetAddressBytes();
			return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
		}

		private static IPAddress ToIp(uint value)
		{
			return new IPAddress(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
		}

		//本机第一块已连接网卡的IPv4网段, 不含网络地址与广播地址
		private void FillLocalSubnet()
		{
			var address = NetworkInterface.GetAllNetworkInterfaces()
				.Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
				.SelectMany(n => n.GetIPProperties().UnicastAddresses)
				.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork && a.IPv4Mask != null && !IPAddress.IsLoopback(a.Address));
			if (address == null)
			{
				MessageWindow.Show("没有找到已连接的网卡");
				return;
			}
			uint mask = ToUInt(address.IPv4Mask);
			uint network = ToUInt(address.Address) & mask;
			uint broadcast = ToUInt(NetUtility.GetBroadcast(address.Address.ToString(), address.IPv4Mask.ToString()));
			this.textBoxStart.Text = ToIp(broadcast - network > 1 ? network + 1 : network).ToString();
			this.textBoxEnd.Text = ToIp(broadcast - network > 1 ? broadcast - 1 : broadcast).ToString();
		}

		private async void Search()
		{
			IPAddress start, end;
			// An empty end box means a search of the start address alone.
			string endText = string.IsNullOrWhiteSpace(this.textBoxEnd.Text) ? this.textBoxStart.Text : this.textBoxEnd.Text;
			if (!IPAddress.TryParse(this.textBoxStart.Text.Trim(), out start) || !IPAddress.TryParse(endText.Trim(), out end)
				|| start.AddressFamily != AddressFamily.InterNetwork || end.AddressFamily != AddressFamily.InterNetwork || ToUInt(end) < ToUInt(start))
			{
				MessageWindow.Show("请输入有效的IPv4起始与结束地址");
				return;
			}
			uint first = ToUInt(start), last = ToUInt(end);
			// Assets are loaded once before probing and are matched by IpV4 text against each
			// device that answers.
			var assets = ItDbS.GetList(ItDbS.EnumFlag.物理设备, ItDbS.EnumEnable.None, ItDbS.EnumEnable.启用, ItDbS.EnumEnable.自用);
			devices.Clear();
			cts = new CancellationTokenSource();
			var token = cts.Token;
			this.buttonSearch.Content = "停止";
			// These are longs so a range of up to 2^32 addresses neither overflows the count nor
			// loops forever at 255.255.255.255. For example, .1 to .254 gives a total of 254.
			long done = 0, total = (long)last - first + 1;
			// Each slot is freed in the first continuation, before the probe's result is read.
			var gate = new SemaphoreSlim(64);
			var tasks = new System.Collections.Generic.List<Task>();
			// Cancelling stops new probes from starting; probes already started run their own
			// token check.
			for (long i = first; i <= last && !token.IsCancellationRequested; i++)
			{
				await gate.WaitAsync();
				uint key = (uint)i;
				tasks.Add(Probe(key, token).ContinueWith(t =>
				{
					gate.Release();
					Interlocked.Increment(ref done);
					return t.Result;
				}).ContinueWith(t =>
				{
					// Runs on the UI thread through FromCurrentSynchronizationContext, so devices
					// and the label are touched only there. The linear scan keeps the list ordered
					// by Key in whatever order the probes finish.
					if (t.Result != null)
					{
						t.Result.Asset = assets.FirstOrDefault(a => a.IpV4 == t.Result.Ip);
						int index = 0;
						while (index < devices.Count && devices[index].Key < t.Result.Key) index++;
						devices.Insert(index, t.Result);
					}
					this.labelState.Content = string.Format("已搜索 {0}/{1}, 发现 {2} 台设备", Interlocked.Read(ref done), total, devices.Count);
				}, TaskScheduler.FromCurrentSynchronizationContext()));
			}
			// Waits for every started probe before clearing cts, so the button reads 搜索 again only
			// after all results are in.
			await Task.WhenAll(tasks);
			cts = null;
			this.buttonSearch.Content = "搜索";
		}

		//有应答时查主机名与MAC
		private static async Task<Device> Probe(uint key, CancellationToken token)
		{
			// Probes that start after cancellation return null without pinging.
			if (token.IsCancellationRequested) return null;
			IPAddress ip = ToIp(key);
			try
			{
				using (var ping = new Ping())
				{
					// Uses a 500 ms timeout, and any status other than Success means no device.
					if ((await ping.SendPingAsync(ip, 500)).Status != IPStatus.Success) return null;
				}
			}
			catch (PingException) { return null; }
			var device = new Device() { Key = key, Ip = ip.ToString(), HostName = string.Empty, Mac = string.Empty };
			// A failed reverse lookup leaves HostName empty.
			try { device.HostName = (await Dns.GetHostEntryAsync(ip)).HostName; }
			catch (SocketException) { }
			// SendARP blocks, so it runs on a pool thread. A non-zero result, or a missing library
			// or entry point, leaves Mac empty.
			await Task.Run(() =>
			{
				byte[] mac = new byte[6];
				int length = mac.Length;
				try
				{
					if (SendARP(BitConverter.ToInt32(ip.GetAddressBytes(), 0), 0, mac, ref length) == 0 && length > 0)
						device.Mac = BitConverter.ToString(mac, 0, length);
				}
				catch (DllNotFoundException) { }
				catch (EntryPointNotFoundException) { }
			});
			return device;
		}

		private void OpenAsset(Device device)
		{
			if (device == null) return;
			var hardware = new Hardware();
			// A registered asset opens as it is. Otherwise a new physical-device record is
			// prefilled with the host name, IP and MAC.
			hardware.Init(device.Asset ?? new ItDbS() { Flag = ItDbS.EnumFlag.物理设备, Name = device.HostName, IpV4 = device.Ip, Mac = device.Mac });
			hardware.Owner = this;
			hardware.Show();
		}
	}
}
