/*
 * Plugin entry point: Initialize stores the host and, by the table text, opens a hardware or
 * software editor for the current record, runs an import from a purchase order number, or opens
 * the search window. The non-modal windows are kept in fields so Terminate can close them.
 */
using DrateNo.Utility;
using System.Windows;
using System.Diagnostics;

namespace ItDbS
{
	using ELLADOR.Data.Table;

	public class ItDbSExt : DrateNo.Plugins.Plugin
	{
		private DrateNo.Plugins.IPluginHost m_host = null;
		private Hardware hardware = null;//窗口的唯一实例
		private Software software = null;//窗口的唯一实例
		private SearchWindow search = null;//窗口的唯一实例

		public override bool Initialize(DrateNo.Plugins.IPluginHost host)
		{
			Debug.Assert(host != null);
			// The assert only fires in debug builds; this check returns false so a release host
			// also learns that setup failed.
			if (host == null)
				return false;

			m_host = host;

			// The table text picks the window: asset and software tables open an editor, a
			// purchase order is imported, and anything else opens the search window.
			switch (this.TableText)
			{
				case DataTableText.硬件:
					hardware = new Hardware();
					hardware.Init(this.DataTable as ItDbS);
					hardware.Owner = host.WorkAreaWindow;
					hardware.Show();
					break;
				case DataTableText.软件:
					software = new Software();
					software.Init(this.DataTable as ItDbS);
					software.Owner = host.WorkAreaWindow;
					software.Show();
					break;
				case DataTableText.采购订单:
					// 按订单导入: 输入采购订单号, 其商品成为资产记录
					var input = new TextInputWindow() { Owner = host.WorkAreaWindow };
					input.Init("按订单导入 采购订单号", null);
					input.ShowDialog();
					// A cancelled or blank entry ends here without a lookup.
					if (string.IsNullOrWhiteSpace(input.GetText))
						break;
					// Surrounding spaces are trimmed before the lookup, so " 123 " finds order
					// 123.
					var order = PurchaseOrderS.GetObject(input.GetText.Trim());
					if (order == null)
						MessageWindow.Show("没有找到采购订单 " + input.GetText);
					else
						ImportByOrder(order);
					break;
				default:
					search = new SearchWindow();
					search.Owner = host.WorkAreaWindow;
					search.Show();
					break;
			}
			return true;
		}

		public override void Terminate()
		{
			if (hardware != null)
				hardware.Close();

			if (software != null)
				software.Close();

			if (search != null)
				search.Close();

			hardware = null;
			software = null;
			search = null;
		}

		#region 按订单导入
		/// <summary>
		/// 按订单导入
		/// </summary>
		/// <param name="table">需要导入的订单对象</param>
		public void ImportByOrder(ELLADOR.Data.Interface.IDataTable table)
		{
			ImportOrder importOrder = new ImportOrder();
			importOrder.Init(table);
			// Modal, so Initialize returns only after the import window closes; no field keeps it
			// for Terminate.
			importOrder.ShowDialog();
		} 
		#endregion
	}
}
