/*
 * Turns a purchase order into editable asset rows and then inserts them. Init builds one row per
 * unit of each product in the order. Import commits the grid edit, applies the chosen kind to
 * every row and inserts the rows in order, stopping at the first failure.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility;

namespace ItDbS
{
	using ELLADOR.Data.Table;

	/// <summary>
	/// 按订单导入: 采购单的每件商品成为一条资产记录, 可在表中修改或删除后导入
	/// </summary>
	public partial class ImportOrder : Window
	{
		private readonly ObservableCollection<ItDbS> lines = new ObservableCollection<ItDbS>();

		public ImportOrder()
		{
			InitializeComponent();
			this.dataGridLines.ItemsSource = lines;
			this.comboBoxFlag.ItemsSource = new[] { "物理设备", "软件" };
			this.comboBoxFlag.SelectedIndex = 0;
			this.buttonImport.Click += (ss, ee) => Import();
		}

		public void Init(ELLADOR.Data.Interface.IDataTable table)
		{
			var order = (PurchaseOrderS)table;
			this.Title += " " + order.OrderNO;
			int n = 0;
			foreach (ProductS product in order.ProductSList)
			{
				// Fractional quantities round up, so 2.5 yields three rows. Each Code is
				// OrderNO-n, with n counting across all products, so the second product's rows
				// continue numbering after the first's.
				for (int i = 0; i < Math.Ceiling(product._TempQuantity); i++)
				{
					lines.Add(new ItDbS()
					{
						Name = product.Name,
						Model = product.Model,
						Standard = product.Standard,
						BrandId = product.BrandId,
						Code = order.OrderNO + "-" + (++n),
						PurchaseOrderNO = order.OrderNO,
						PurchaseDate = order.OrderDateTime,
						PurchasePrice = product._TempPrice,
						OperatorId = order.OperatorerSId,
						Enable = ItDbS.EnumEnable.启用,
					});
				}
			}
		}

		//逐条插入, 成功的移出列表; 遇到失败停下并提示
		private void Import()
		{
			// Commits any row still being edited so that its values are inserted.
			this.dataGridLines.CommitEdit(DataGridEditingUnit.Row, true);
			var flag = this.comboBoxFlag.SelectedIndex == 1 ? ItDbS.EnumFlag.软件 : ItDbS.EnumFlag.物理设备;
			// Iterates over a copy because rows are removed from lines inside the loop. Rows
			// already inserted stay removed if a later row fails, so a retry imports only the
			// rest.
			foreach (ItDbS item in lines.ToList())
			{
				item.Flag = flag;
				DataTableS.EnumDatabaseStatus result = item.Insert();
				if (result != DataTableS.EnumDatabaseStatus.操作成功)
				{
					MessageWindow.Show(item.NameCode2 + ": " + result.ToString());
					return;
				}
				lines.Remove(item);
			}
			this.Close();
		}
	}
}
