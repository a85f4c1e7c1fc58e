/*
 * Starts a WPF point-of-sale app and holds the state shared by its screens. OnStartup quits if
 * another POS process is running, then picks a database connection (the server, or a local SQLite
 * file when offline), checks that POS is enabled, may launch a DataExchange process, and prepares
 * the LED display before it creates the main window. Static fields hold the current mode, shift,
 * order, till and member for the whole program. Members that forward to the window only work after
 * OnStartup has created it. Setting the member reprices the order's untagged products.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

using System.Windows.Media;

using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.IO;
using DrateNo.Utility.Login;
using DrateNo.Utility.Net;

using ELLADOR.Data;
using ELLADOR.Data.Table;

namespace POS {
	using ProductS = ELLADOR.Data.Table.ProductS;
	/// <summary>
	/// Holds a text, a name, a PosS flag and a touch flag; the list of these lives on the main
	/// window and is reached through App.AllTemplete.
	/// </summary>
	public class TempleteDefine {
		string text;
		public string Text {
			get { return text; }
			set { text = value; }
		}
		string name;
		public string Name {
			get { return name; }
			set { name = value; }
		}
		PosS.EnumFlag posFlag;
		public PosS.EnumFlag PosFlag {
			get { return posFlag; }
			set { posFlag = value; }
		}
		bool isTouch;
		public bool IsTouch {
			get { return isTouch; }
			set { isTouch = value; }
		}
	}

	/// <summary>
	/// App.xaml 的交互逻辑
	/// </summary>
	public partial class App : Application {
		static bool offLine = false;
		public static bool OffLine {
			get { return offLine; }
			set { offLine = value; }
		}


		/// <summary>
		/// Assigned only at the end of OnStartup; AllTemplete, ChangedPayMode, Close and LogOff all
		/// forward to it and so need startup to have finished.
		/// </summary>
		static MainWindow window;

		public static List<TempleteDefine> AllTemplete {
			get { return window.AllTemplete; }
			set { window.AllTemplete = value; }
		}

		DataConfig dataConfig;

		static Brush bg, fg;
		public static Brush BackgroundBrush {
			get { return App.bg; }
			set { App.bg = value; }
		}
		public static Brush ForegroundBrush {
			get { return App.fg; }
			set { App.fg = value; }
		}


		#region 该单变量

		static EnumMode mode = EnumMode.零售模式;
		public static EnumMode Mode {
			get { return mode; }
			set { mode = value; }
		}

		static PosShiftS curShift;
		public static PosShiftS CurrentShift {
			get { return App.curShift; }
			set { App.curShift = value; }
		}

		/// <summary>
		/// A fresh POS sales order exists from class load, so code reading Order or Vip's setter
		/// never sees it null unless someone assigns null.
		/// </summary>
		static PosOrderS order = new PosOrderS(PosOrderS.EnumFlag.POS销售单);
		public static PosOrderS Order {
			get { return App.order; }
			set { App.order = value; }
		}

		static PosS pos;
		public static PosS Pos {
			get { return App.pos; }
			set { App.pos = value; }
		}

		static CorS vip = null;
		public static CorS Vip {
			get { return vip; }
			// Only GetCorSBySearch assigns this. Products whose _Tag is null get InitPrice with
			// the new member; clearing the member passes null.
			private set {
				vip = value;
				foreach (var product in order.ProductSList.Where(f => f._Tag == null))
					product.InitPrice(value);
			}
		}
		#endregion


		public static void ChangedPayMode() {
			if (mode == EnumMode.零售模式)
				window.ChangedPayMode();
			else
				MessageWindow.Show("非零售模式不可更改支付方式.");
		}

		#region 扩展
		/// <summary>
		/// Searches within Pos.StoreSId. One hit is used directly; several open a picker owned by
		/// the main window. Returns null when nothing matches or the picker closes without a
		/// choice; otherwise the price is set with no member (InitPrice(null)).
		/// </summary>
		public static ProductS GetProductSBySearch(string text) {
			ProductS product = null;

			var list = ProductS.GetListForPos(Pos.StoreSId, text);
			if (list != null && list.Count > 0) {
				if (list.Count == 1)
					product = list[0];
				else {
					SelectObject win = new SelectObject();
					win.Owner = Current.MainWindow;
					win.Init(SelectObject.EnumType.商品, list);
					win.ShowDialog();
					product = win.Product;
				}
			}

			if (product == null)
				return null;
			product.InitPrice(null);
			return product;
		}

		public static CorS GetCorSBySearch(string searchText, bool searchInGuaDan, bool onlyVip) {
			CorS cors = null;

			// Looking up the order's own CorSId skips the not-found and expiry checks below.
			if (searchInGuaDan)
				cors = CorS.GetObject(order.CorSId);
			else {
				var list = onlyVip ?
					CorS.GetVipList(searchText, false) :
					CorS.GetList(searchText, null, CorS.EnumEnable.作用中, CorS.EnumFlag.客户);

				if (list != null && list.Count > 0) {
					if (list.Count == 1)
						cors = list[0];
					else {
						SelectObject win = new SelectObject();
						win.Init(SelectObject.EnumType.会员, list);
						win.ShowDialog();
						cors = win.CorS;
					}
				}
			}

			// A search that finds nothing, or a member search that finds a member past the last day
			// of validity, keeps and returns the member already on the order (null when none).
			if (!searchInGuaDan) {
				if (cors == null) {
					MessageWindow.Show("会员不存在");
					return vip;
				} else if (cors.VipDateEnd < DateTime.Now.Date) {
					MessageWindow.Show("会员已过期");
					// When onlyVip is false, an expired customer is still assigned after the
					// message.
					if (onlyVip)
						return vip;
				}
			}

			// Assigning through the property reprices the current order for this customer.
			Vip = cors;
			return cors;
		}
		#endregion

		public static void Close() {
			window.CloseThis();
		}

		public static void LogOff(bool confirm) {
			window.LogOff(confirm);
		}

		public static void SysConfig() {
			if (UserS.LoginUser == null)
				return;
			if (UserS.LoginUser.GetAuthority(PosS.EnumAuthority.系统管理) > 0) {//有系统管理权限
				WindowConfig win = new WindowConfig();
				win.Init();
				win.ShowDialog();
			} else
				MessageWindow.Show("权限不足");
		}

		#region 硬件
		static PosLed posLed = null;

		/// <summary>
		/// posLed is null unless InitHardware created it, so both LED methods do nothing without a
		/// configured display. Opening it shows the order total; ShowLed later shows paid and
		/// change and closes it.
		/// </summary>
		public static void OpenLed() {
			if (posLed != null) {
				posLed.Open();
				posLed.Sum(Order.Money.ToString());
			}
		}

		public static void ShowLed(string allMoney, string changeMoney) {
			if (posLed == null)
				return;
			posLed.Get(allMoney);
			posLed.OddChange(changeMoney);
			posLed.Close();
		}
		#endregion

		#region 系统加载

		protected override void OnStartup(StartupEventArgs e) {
			// The count includes this process, so more than one means a second copy is already
			// running.
			var processes = Process.GetProcessesByName("POS");
			if (processes.Length > 1) {
				MessageBox.Show("当前程序已运行");
				Environment.Exit(0);
			}

			#region 加载数据库
			// Runs first so SQLdata.SqlConfig is set before the later steps.
			InitDatabase();
			#endregion

			#region 检查当前机台是否启用自身逻辑模式
			CheckIsUsePOS();
			#endregion

			#region 数据交换器
			LoadDataExchange();
			#endregion

			#region 初始化硬件
			InitHardware();
			#endregion

			window = new MainWindow();
			window.Init();
			window.Show();
		}

		void InitDatabase() {
			#region 加载
			// If no entry matches DataFlag, a system-admin login is offered and the lookup runs
			// once more; the app exits if there is still none.
			dataConfig = DrateNoConfig.AppConfig.DataConfigItems.FirstOrDefault(f => f.Flag == DrateNoConfig.AppConfig.DataFlag);
			if (dataConfig == null) {
				if (LoginUtility.ShowLoginWindowSuccess(UserS.EnumFlag.系统管理用户)) {
					dataConfig = DrateNoConfig.AppConfig.DataConfigItems.FirstOrDefault(f => f.Flag == DrateNoConfig.AppConfig.DataFlag);
				}
				if (dataConfig == null) {
					MessageWindow.Show("数据库配置错误");
					Environment.Exit(0);
				}
			}
			#endregion

			Debug.Assert(dataConfig != null);

			bool connected = NetUtility.TestConnection(dataConfig);
			// Without a till number, offline modes are disabled and mode 0 applies.
			if (string.IsNullOrEmpty(DrateNoConfig.AppConfig.PosNO)) DrateNoConfig.AppConfig.PosOfflineMode = 0;

			// Mode 0 needs the server and exits if it cannot be reached. Mode 1 uses the server
			// but falls to case 2 when it cannot be reached or building SqlString throws. Mode 2
			// uses the local SQLite file and sets offLine.
			switch (DrateNoConfig.AppConfig.PosOfflineMode) {
			case 0:
				if (!connected)//数据库连接失败
				{
					MessageWindow.Show("数据库连接失败,请检查数据库配置信息或增大超时值再尝试.");
					Environment.Exit(0);
				} else
					SQLdata.SqlConfig = new SQLdata.SqlString(
						(DataType)Enum.Parse(typeof(DataType), dataConfig.DataType),
						dataConfig.DataAddress,
						dataConfig.DataName,
						dataConfig.Port,
						dataConfig.DataUser,
						dataConfig.DataPassword,
						dataConfig.TimeOut,
						dataConfig.HttpPort);
				break;
			case 1:
				if (connected) {
					try {
						SQLdata.SqlConfig = new SQLdata.SqlString(
							(DataType)Enum.Parse(typeof(DataType), dataConfig.DataType),
							dataConfig.DataAddress,
							dataConfig.DataName,
							dataConfig.Port,
							dataConfig.DataUser,
							dataConfig.DataPassword,
							dataConfig.TimeOut,
							dataConfig.HttpPort);
					} catch {
						goto case 2;
					}
				} else
					goto case 2;
				break;
			case 2:
				SQLdata.SqlConfig = new SQLdata.SqlString(DataType.SQLITE, string.Empty, DbDefine.dbFile, 0, null, null, 0,80);
				offLine = true;
				break;
			}
		}

		void CheckIsUsePOS() {
			if (!ELLADOR.Data.Table.SysConfig.SysConfigParams.UsePos) {
				MessageWindow.Show("POS零售 未启用");
				Environment.Exit(0);
			}
		}

		void LoadDataExchange() {
			// This reads SysConfigParams.PosOfflineMode, not the AppConfig value used in
			// InitDatabase; 0 means no exchanger is needed.
			if (ELLADOR.Data.Table.SysConfig.SysConfigParams.PosOfflineMode == 0)//非离线模式
				return;

			var processes = Process.GetProcessesByName("DataExchange");
			if (processes.Length != 0)//已启动
				return;

			// A missing executable only shows a message and startup continues.
			string path = DbDefine.baseDir + "DataExchange.exe";
			if (!File.Exists(path)) {
				MessageWindow.Show("数据交换器丢失,请修复.");
				return;
			}

			Process.Start(path);
		}

		void InitHardware() {
			// The setting "无" counts the same as an empty one: no display.
			if (!string.IsNullOrEmpty(DrateNoConfig.AppConfig.PosLed) && DrateNoConfig.AppConfig.PosLed != "无")
				posLed = new PosLed();
		}
		#endregion
	}
}
