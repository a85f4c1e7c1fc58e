/*
 * Runs a stock count in two modes held in flag. In preparation mode a store's products are queried
 * into a read-only grid that can be printed; in counting mode the order's lines are reloaded and
 * counted quantities are edited and saved. Init picks the mode from the order's Id, where -1 means
 * the order has not been inserted yet. Starting asks for a date, copies productInList into the
 * order's lines and inserts the order; ending and voiding act on an inserted order and then close
 * the window. The brand, category and origin boxes filter both database results in FillProductS
 * and grid rows in Search.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using System.Collections;
using System.Linq;

using ELLADOR.Data.Table;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using System.Windows.Input;

namespace StoreS
{
	/// <summary>
	/// 盘点界面
	/// </summary>
	public partial class PanDian : Window
	{
		/// <summary>
		/// Search and PrintOrSave branch on this; only PanDianReady and PanDianing change it, and
		/// both also set the title from its name.
		/// </summary>
		private Flag flag = Flag.盘点准备单;
		/// <summary>
		/// Rows from the last query or from the order. Starting requires it to be non-empty, copies
		/// it into the order lines, and saving reads counted values back from it.
		/// </summary>
		private List<TempClass> productInList = new List<TempClass>();	//需要盘点的商品
		/// <summary>
		/// Stays null until Init swaps a null argument for a new CheckStoreS, so Init must run
		/// before start, end, void or save.
		/// </summary>
		private CheckStoreS order = null;


		public PanDian()
		{
			this.InitializeComponent();
			this.InitEvent();
			
		}

		public void Init(CheckStoreS obj)
		{
			this.InitVar();
			// The grid uses the user's parameters stored under the preparation-list key in both
			// modes.
			this.productSListInfo1.Init(DrateNoConfig.UserConfig.GetUserUIparams(DataTableText.盘点准备单));
			this.order = obj??new CheckStoreS();

			// Any Id other than -1 means the order was already inserted, so the window opens
			// straight into counting with its saved lines.
			if(this.order.Id == -1)
				this.PanDianReady();
			else
				this.PanDianing();
			
			//为部分业务简化
			this.productSListInfo1.ShowBottom = false;
			this.productSListInfo1.ShowBodyContexMenu = false;
			this.productSListInfo1.CanUserAddRows = false;
		}

		/// <summary>
		/// 快捷查询
		/// </summary>
		private void InitVar()
		{
			// The filters split SelectedValue on commas and compare each part with an Id as text,
			// so the value member must be Id.
			this.checkComboBoxBrand.ItemsSource = ELLADOR.Data.Table.UniqueS.GetList(ELLADOR.Data.Table.UniqueS.EnumFlag.品牌, ELLADOR.Data.Table.UniqueS.EnumEnable.普通);
			this.checkComboBoxBrand.DisplayMemberPath = "Name";
			this.checkComboBoxBrand.ValueMemberPath = "Id";
			
			this.checkComboBoxPlace.ItemsSource = ELLADOR.Data.Table.UniqueS.GetList(ELLADOR.Data.Table.UniqueS.EnumFlag.产地, ELLADOR.Data.Table.UniqueS.EnumEnable.普通);
			this.checkComboBoxPlace.DisplayMemberPath = "Name";
			this.checkComboBoxPlace.ValueMemberPath = "Id";
			
			this.checkComboBoxGroupS.ItemsSource = ELLADOR.Data.Table.GroupS.GetList(ELLADOR.Data.Table.GroupS.EnumFlag.商品分类, ELLADOR.Data.Table.GroupS.EnumEnable.普通);
			this.checkComboBoxGroupS.DisplayMemberPath = "Name";
			this.checkComboBoxGroupS.ValueMemberPath = "Id";
		}


		private void InitEvent()
		{
			//准备
			this.panDianReady.Click += (ss, ee) => this.PanDianReady();
			//开始
			this.panDianStart.Click += (ss, ee) => this.PanDianStart();
			//结束
			this.panDianEnd.Click += (ss, ee) => this.PanDianEnd();
			//作废
			this.panDianZuoFei.Click += (ss, ee) => this.PanDianZuoFei();

			//查询
			this.buttonOK.Click += (ss, ee) => this.Search();

			//打印
			this.buttonPrint.Click += (ss, ee) => this.PrintOrSave();

			// Enter runs the text search at once in either mode, skipping the combo filters.
			this.textBoxSearch.KeyDown += (ss, ee) => {
				if (ee.Key == Key.Return)
					this.SearchText();
			};
		}

		#region 按钮及对应方法
		/// <summary>
		/// 盘点准备 : 作废 + 盘点
		/// </summary>
		private void PanDianReady()
		{
			this.buttonPrint.Content = "打印";
			this.flag = Flag.盘点准备单;
			this.labelTitle.Content = this.flag.ToString();
			// Only the UI state changes; productInList and the grid rows are kept.
			this.productSListInfo1.IsReadOnly = true;

		}

		/// <summary>
		/// 开始盘点 : 盘点(修改盘点后的数据), 作废
		/// </summary>
		private void PanDianStart()
		{
			// An empty list means no preparation query has been run, or it found nothing.
			if (this.productInList.Count == 0)
			{
				MessageWindow.Show("请查询需要盘点的商品.");
				return;
			}

			PanDianStart dateDialog = new PanDianStart();
			dateDialog.ShowDialog();

			// A dialog closed without confirming leaves the date null, and the order is left
			// untouched.
			if (!dateDialog.OrderDateTime.HasValue)
				return;

			this.order.OrderDateTime = dateDialog.OrderDateTime.Value;
			this.order.StoreSId = this.uCStoreS1.SelectedObjectId;

			// Lines are rebuilt from the current list each time, so a retry after a failed insert
			// does not add duplicates.
			this.order.ProductSList.Clear();
			foreach (TempClass item in this.productInList)
			{
				// QuantityOld and AveragePrice record the stock figures at the moment counting
				// starts.
				this.order.ProductSList.Add(new ProductSInCheckStoreS
				{
					OrderNO = this.order.OrderNO,
					ProductSId = item._ProductSId,
					QuantityOld = item._QuantityOld,
					AveragePrice=item._AveragePrice
				});
			}

			// Any status other than 操作成功 is shown, and the window stays in preparation mode.
			DataTableS.EnumDatabaseStatus result = this.order.Insert();
			if (result != DataTableS.EnumDatabaseStatus.操作成功)
			{
				MessageWindow.Show(result.ToString());
			}
			else
			{
				MessageWindow.Show("盘点开始");
				this.PanDianing();
			}
		}

		private void PanDianing()
		{
			this.buttonPrint.Content = "保存";
			this.flag = Flag.开始盘点;
			this.labelTitle.Content = this.flag.ToString();
			List<long> ids = new List<long>();
			foreach (ProductSInCheckStoreS line in this.order.ProductSList)
				ids.Add(line.ProductSId);

			// FillProductS still applies the combo filters, so any brand, category or origin
			// selected now narrows the reloaded rows.
			this.productInList = FillProductS(ELLADOR.Data.Table.ProductS.GetListInStoreSById(null, ids.ToArray()));
			
			this.productInList.ForEach(item=>{
				// First requires each loaded product to have a matching order line.
				item._QuantityNew = this.order.ProductSList.First((line) => line.ProductSId == item._ProductSId).QuantityNew;
			});
			
			// Editing is enabled so counted quantities can be typed into the TempClass rows.
			this.productSListInfo1.ItemsSourceNoCalc = this.productInList;
			this.productSListInfo1.IsReadOnly = false;
		}

		/// <summary>
		/// 盘点结束  事务操作
		/// </summary>
		private void PanDianEnd()
		{
			if (this.order.Id == -1)
			{
				MessageWindow.Show("盘点未开始");
				return;
			}

			// An approved order counts as already ended.
			if (this.order.Enable == CheckStoreS.EnumEnable.审核)
			{
				MessageWindow.Show("盘点已结束");
				return;
			}

			if (MessageWindow.Show("", "确定要结束盘点吗?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				// The result is only shown; the window closes whatever ShenHe returns.
				MessageWindow.Show(this.order.ShenHe().ToString());

				this.Close();
			}
		}

		private void PanDianZuoFei()
		{
			if (this.order.Id == -1)
			{
				MessageWindow.Show("盘点未开始");
				return;
			}

			// Voiding asks for no confirmation and closes whatever ZuoFei returns.
			MessageWindow.Show(this.order.ZuoFei().ToString());

			this.Close();
		}

		/// <summary>
		/// 查询
		/// </summary>
		private void Search()
		{
			switch (this.flag)
			{
				//搜索
				case Flag.开始盘点:
					// Search text takes precedence over the combo filters.
					if (!string.IsNullOrEmpty(this.textBoxSearch.Text))
						this.SearchText();
					else
					{
						IEnumerable<TempClass> filtered = from f in this.productInList select f;

						// Each filled box narrows the result further, so the boxes combine with
						// AND.
						if (!string.IsNullOrEmpty(this.checkComboBoxBrand.SelectedValue))
							filtered = from f in filtered where this.checkComboBoxBrand.SelectedValue.Split(',').Contains(f._BrandId.ToString()) select f;

						if (!string.IsNullOrEmpty(this.checkComboBoxGroupS.SelectedValue))
							filtered = from f in filtered where this.checkComboBoxGroupS.SelectedValue.Split(',').Contains(f._GroupSId.ToString()) select f;

						if (!string.IsNullOrEmpty(this.checkComboBoxPlace.SelectedValue))
							filtered = from f in filtered where this.checkComboBoxPlace.SelectedValue.Split(',').Contains(f._PlaceId.ToString()) select f;

						this.productSListInfo1.ItemsSourceNoCalc = filtered;
					}
					break;

				//盘点准备单
				case Flag.盘点准备单:
					// This replaces productInList, so querying again before starting changes which
					// products the count covers.
					this.productInList = this.FillProductS(ELLADOR.Data.Table.ProductS.GetListInStoreSBySearch(this.uCStoreS1.SelectedObjectId,null));
					this.productSListInfo1.ItemsSourceNoCalc = this.productInList;
					break;
			}
		}

		/// <summary>
		///文本搜索(检索: 编号,名称,条码)
		/// </summary>
		private void SearchText()
		{
			// string.Contains is case-sensitive; for example, the text "12" matches the code
			// "A123".
			IEnumerable<TempClass> matches = from f in this.productInList where 
 f._Name.Contains(this.textBoxSearch.Text) || f._Code.Contains(this.textBoxSearch.Text) || f._Barcode.Contains(this.textBoxSearch.Text) select f;

			this.productSListInfo1.ItemsSourceNoCalc = matches;
			this.textBoxSearch.Clear();
		}

		/// <summary>
		/// 根据查询出的数据得出查询面板快捷查询目标数据
		/// </summary>
		private List<TempClass> FillProductS(ObservableCollection<ELLADOR.Data.Table.ProductS> productS)
		{
			// A null list gives a null result instead of an empty one.
			if (productS == null)
				return null;

			IEnumerable<ELLADOR.Data.Table.ProductS> filtered = from f in productS select f;
			// For example, a brand value of "3,7" keeps products whose BrandId is 3 or 7; an empty
			// box applies no filter.
			if (!string.IsNullOrEmpty(this.checkComboBoxBrand.SelectedValue))
				filtered = from f in filtered where this.checkComboBoxBrand.SelectedValue.Split(',').Contains(f.BrandId.ToString()) select f;

			if (!string.IsNullOrEmpty(this.checkComboBoxGroupS.SelectedValue))
				filtered = from f in filtered where this.checkComboBoxGroupS.SelectedValue.Split(',').Contains(f.GroupSId.ToString()) select f;

			if (!string.IsNullOrEmpty(this.checkComboBoxPlace.SelectedValue))
				filtered = from f in filtered where this.checkComboBoxPlace.SelectedValue.Split(',').Contains(f.PlaceId.ToString()) select f;

			List<TempClass> result = new List<TempClass> { };
			foreach (ELLADOR.Data.Table.ProductS p in filtered)
			{
				// _QuantityNew stays null until a count is entered in the grid.
				TempClass item = new TempClass
				{
					_QuantityOld = p._Quantity,
					_Name = p.Name,
					_Barcode = p.Barcode,
					_Code = p.Code,
					_BrandName = p._BrandName,
					_PlaceName = p._PlaceName,
					_UnitName = p._UnitName,
					_Standard = p.Standard,
					_AveragePrice = p._AveragePrice,

					_ProductSId = p.Id,
					_BrandId = p.BrandId,
					_GroupSId = p.GroupSId,
					_PlaceId = p.PlaceId,

				};

				result.Add(item);
			}
			return result;
		}

		#endregion

		/// <summary>
		/// 打印 or 保存
		/// </summary>
		private void PrintOrSave()
		{
			switch (this.flag)
			{
				case Flag.开始盘点:
					//保存进入数据库
					foreach (TempClass p in this.productInList)
					{
						// Rows left uncounted keep the value already on their order line.
						if (p._QuantityNew.HasValue)
							this.order.ProductSList.First(f=>f.ProductSId==p._ProductSId).QuantityNew = p._QuantityNew.Value;
					}
					// Update receives the whole order, and only its status is shown.
					MessageWindow.Show(this.order.Update().ToString());

					break;

				//打印盘点准备单
				case Flag.盘点准备单:
					// The grid is printed as it is shown, so any filter currently applied limits
					// the printout.
					DrateNo.Utility.Print.PrintForm.ShowPrint(this.productSListInfo1.DataGrid, DataTableText.盘点准备单, "仓库\\盘点准备单.frx");
					break;
			}
		}

		#region 临时数据Class
		/// <summary>
		/// 东西挺多 , 注意别变了最新的差一次的结果和最初的结果
		/// </summary>
		public class TempClass
		{
			#region 数据字段
			/// <summary>
			/// One grid row: _QuantityOld is the stock when counting started, and _QuantityNew is
			/// the counted amount or null if not counted.
			/// </summary>
			public long _ProductSId { get; set; }
			public double _QuantityOld { get; set; }
			/// <summary>
			/// ulong keeps a counted quantity from being negative.
			/// </summary>
			private ulong? quantityNew = null;
			public ulong? _QuantityNew {
				get { return quantityNew;}
				set { this.quantityNew = value; }
			}

			//转换结果
			public string _PlaceName { get; set; }
			public string _BrandName { get; set; }
			public string _Code { get; set; }
			public string _Name { get; set; }
			public string _Standard { get; set; }
			public string _UnitName { get; set; }
			public string _Barcode { get; set; }
			//过滤查询
			public long _GroupSId { get; set; }
			public long _BrandId { get; set; }
			public long _PlaceId { get; set; }
			public double _AveragePrice { get; set; }
			#endregion
		}
		#endregion

		/// <summary>
		/// ToString of these names is shown as the window title.
		/// </summary>
		private enum Flag
		{
			盘点准备单,
			开始盘点
		}
	}
}
