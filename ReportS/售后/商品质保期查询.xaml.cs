using DrateNo.Utility;
using DrateNo.Utility.UC;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using static ProductS.GetProductS;
using ReportS.UC;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ReportS
{
	public class 商品质保期查询 : Window, IComponentConnector
	{
		private long[] productS = null;

		internal UCDateTime uCDateTime1;

		internal UCdataGrid uCdataGrid1;

		internal Button buttonSearch;

		internal Label label2;

		internal Xceed.Wpf.Toolkit.CheckComboBox checkComboBoxCorS;

		internal Button buttonProductS;

		private bool _contentLoaded;

		public 商品质保期查询()
		{
			InitializeComponent();
			InitVar();
			InitEvent();
		}

		public void InitVar()
		{
			this.checkComboBoxCorS.DisplayMemberPath = "Name";
			this.checkComboBoxCorS.ValueMemberPath = "Id";
			this.checkComboBoxCorS.ItemsSource = MainWindow.allCorS;
		}

		private void InitEvent()
		{
			this.buttonProductS.Click += delegate(object ss, RoutedEventArgs ee)
			{
				this.productS = MainWindow.GetProductSId(EnumProductS.可销售商品);
			};
			this.buttonSearch.Click += delegate(object ss, RoutedEventArgs ee)
			{
				this.FillData();
			};
		}

		private void FillData()
		{
			DateTime? startTime = uCDateTime1.StartDateTime;
			DateTime? endTime = uCDateTime1.EndDateTime;
			long[] corS = NormalUtility.FormatStringToInt64(checkComboBoxCorS.SelectedValue);
			IEnumerable<SalesOrderS> enumerable = from SalesOrderS f
				in SalesOrderS.GetList(startTime, endTime, new SalesOrderS.EnumFlag[]
				{
					SalesOrderS.EnumFlag.禁用,
					SalesOrderS.EnumFlag.销售订单
				}, new SalesOrderS.EnumEnable[]
				{
					SalesOrderS.EnumEnable.入账
				})
			where f.BaoXiu > 0 && (corS.Length == 0 || corS.Contains(f.CorSId))
			select f;
			List<TempClass> list = new List<TempClass>();
			foreach (SalesOrderS item in enumerable)
			{
				int daysOver = (DateTime.Now.Date - item.OrderDateTime.AddDays(item.BaoXiu).Date).Days;
				foreach (ELLADOR.Data.Table.ProductS product in item.ProductSList.Where(f => this.productS == null || this.productS.Contains(f.Id)))
				{
					TempClass row = new TempClass();
					row._ProductSName = product.Name;
					row._CorSName = item._CorSName;
					row._CorSTel = item._CorSTel;
					row._OrderDateTime = item.OrderDateTime;
					row._OrderNO = item.OrderNO;
					row._OperatorerSName = item._OperatorerSName;
					row._UserSName = item._UserSName;
					row._Quantity = product._TempQuantity;
					row._TempPrice = product._TempPrice;
					row._BaoXiu = item.BaoXiu;
					if (daysOver < 0)
					{
						row._BaoXiuBe = -daysOver;
						row._BaoXiuOver = 0;
						list.Add(row);
					}
					else
					{
						row._BaoXiuBe = 0;
						row._BaoXiuOver = daysOver;
						list.Add(row);
					}
				}
			}
			uCdataGrid1.Init(DataTableText.商品质保期查询, list, false, new CharProperty[0]);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this._contentLoaded)
			{
				return;
			}
			this._contentLoaded = true;
			Uri resourceLocator = new Uri("/ReportS;component/售后/商品质保期查询.xaml", UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocator);
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		internal Delegate _CreateDelegate(Type delegateType, string handler)
		{
			return Delegate.CreateDelegate(delegateType, this, handler);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				this.uCDateTime1 = (UCDateTime)target;
				break;
			case 2:
				this.uCdataGrid1 = (UCdataGrid)target;
				break;
			case 3:
				this.buttonSearch = (Button)target;
				break;
			case 4:
				this.label2 = (Label)target;
				break;
			case 5:
				this.checkComboBoxCorS = (Xceed.Wpf.Toolkit.CheckComboBox)target;
				break;
			case 6:
				this.buttonProductS = (Button)target;
				break;
			default:
				this._contentLoaded = true;
				break;
			}
		}

		private class TempClass
		{
			public string _ProductSName { get; set; }

			public string _CorSName { get; set; }

			public string _CorSTel { get; set; }

			public DateTime _OrderDateTime { get; set; }

			public string _OrderNO { get; set; }

			public string _OperatorerSName { get; set; }

			public string _UserSName { get; set; }

			public double _Quantity { get; set; }

			public double _TempPrice { get; set; }

			public double _BaoXiu { get; set; }

			public double _BaoXiuBe { get; set; }

			public double _BaoXiuOver { get; set; }
		}
	}
}
