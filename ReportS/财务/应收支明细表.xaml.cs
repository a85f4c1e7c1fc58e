using DrateNo.Utility;
using DrateNo.Utility.UC;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using static ProductS.GetProductS;
using ReportS.UC;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ReportS
{
	public class 应收支明细表 : Window, IComponentConnector
	{
		internal UCDateTime uCDateTime1;

		internal System.Windows.Controls.Label label1;

		internal UCdataGrid uCdataGrid1;

		internal System.Windows.Controls.Label label2;

		internal Button buttonOK;

		internal Xceed.Wpf.Toolkit.CheckComboBox checkComboBoxFlag;

		internal Xceed.Wpf.Toolkit.CheckComboBox checkComboBoxBank;

		internal System.Windows.Controls.Label label3;

		internal Xceed.Wpf.Toolkit.CheckComboBox checkComboBoxCorS;

		private bool _contentLoaded;

		public 应收支明细表()
		{
			InitializeComponent();
			InitVar();
			InitEvent();
		}

		private void InitVar()
		{
			this.checkComboBoxFlag.ItemsSource = Enum.GetNames(typeof(PayS.EnumFlag));
			this.checkComboBoxBank.ItemsSource = UniqueS.GetList(UniqueS.EnumFlag.支付方式);
			this.checkComboBoxBank.DisplayMemberPath = "Name";
			this.checkComboBoxBank.ValueMemberPath = "Id";
			this.checkComboBoxCorS.ItemsSource = MainWindow.allCorS;
			this.checkComboBoxCorS.DisplayMemberPath = "Name";
			this.checkComboBoxCorS.ValueMemberPath = "Id";
		}

		private void InitEvent()
		{
			this.buttonOK.Click += delegate(object ss, RoutedEventArgs ee)
			{
				List<PayS.EnumFlag> flags = new List<PayS.EnumFlag>();
				if (!string.IsNullOrEmpty(this.checkComboBoxFlag.SelectedValue))
				{
					string[] array = this.checkComboBoxFlag.SelectedValue.Split(new char[]
					{
						','
					});
					for (int i = 0; i < array.Length; i++)
					{
						string item = array[i];
						flags.Add((PayS.EnumFlag)Enum.Parse(typeof(PayS.EnumFlag), item));
					}
				}
				IList plist = PayS.GetList(PayS.EnumEnable.作废, this.uCDateTime1.StartDateTime, this.uCDateTime1.EndDateTime, NormalUtility.FormatStringToInt64(this.checkComboBoxBank.SelectedValue), NormalUtility.FormatStringToInt64(this.checkComboBoxCorS.SelectedValue), flags.ToArray());
				IList posS = PosOrderS.GetListForNoPay(this.uCDateTime1.StartDateTime, this.uCDateTime1.EndDateTime, null, null);
				List<TempFunction> list = new List<TempFunction>();
				this.PayOrderData(list, plist);
				this.PosOrderData(list, posS);
				this.uCdataGrid1.Init(DataTableText.应收支明细表, list, new CharProperty
				{
					Series = new System.Windows.Controls.DataVisualization.Charting.LineSeries(),
					ValueTitle = "收入",
					ValueName = "MoneyIn"
				}, new CharProperty
				{
					Series = new System.Windows.Controls.DataVisualization.Charting.LineSeries(),
					ValueTitle = "支出",
					ValueName = "MoneyOut"
				});
			};
		}

		private void PayOrderData(List<TempFunction> tf, IList ps)
		{
			foreach (PayS item in from PayS f in ps
			where f.Money != 0
			select f)
			{
				TempFunction tempFunction = new TempFunction();
				tempFunction.OrderDateTime = item.RelatedOrderDateTime;
				tempFunction.Note = item.Note;
				tempFunction._CorSName = item._CorSName;
				tempFunction._BankName = item._BankName;
				if (item.Flag == PayS.EnumFlag.付款单 || item.Flag == PayS.EnumFlag.其它费用支出单)
				{
					tempFunction.MoneyOut = -item.Money;
				}
				else
				{
					tempFunction.MoneyIn = item.Money;
				}
				tempFunction.Source = MainWindow.GetOrderTypeName(item.RelatedOrderNO);
				tf.Add(tempFunction);
			}
		}

		private void PosOrderData(List<TempFunction> tf, IList ps)
		{
			foreach (PosOrderS item in from PosOrderS f in ps
			select f)
			{
				TempFunction tempFunction = new TempFunction();
				tempFunction.OrderDateTime = item.OrderDateTime;
				tempFunction.Note = item.Note;
				tempFunction._CorSName = item._CorSName;
				tempFunction._BankName = "现金";
				tempFunction.MoneyIn = item.Money;
				tempFunction.Source = MainWindow.GetOrderTypeName(item.OrderNO);
				tf.Add(tempFunction);
			}
		}

		private string GetOrderTypeName(string RelatedOrderType)
		{
			string result;
			switch (RelatedOrderType)
			{
			case "PurchaseOrderS":
				result = "采购款";
				break;
			case "SalesOrderS":
				result = "批发款";
				break;
			case "AfterSaleServiceS":
				result = "售后款";
				break;
			case "ProjectS":
				result = "项目款";
				break;
			case "CarOilS":
			case "CarHealthS":
				result = "车辆成本";
				break;
			default:
				result = "其它收支款";
				break;
			}
			return result;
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
			Uri resourceLocator = new Uri("/ReportS;component/财务/应收支明细表.xaml", UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocator);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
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
				this.label1 = (System.Windows.Controls.Label)target;
				break;
			case 3:
				this.uCdataGrid1 = (UCdataGrid)target;
				break;
			case 4:
				this.label2 = (System.Windows.Controls.Label)target;
				break;
			case 5:
				this.buttonOK = (Button)target;
				break;
			case 6:
				this.checkComboBoxFlag = (Xceed.Wpf.Toolkit.CheckComboBox)target;
				break;
			case 7:
				this.checkComboBoxBank = (Xceed.Wpf.Toolkit.CheckComboBox)target;
				break;
			case 8:
				this.label3 = (System.Windows.Controls.Label)target;
				break;
			case 9:
				this.checkComboBoxCorS = (Xceed.Wpf.Toolkit.CheckComboBox)target;
				break;
			default:
				this._contentLoaded = true;
				break;
			}
		}

		private class TempFunction
		{
			public DateTime OrderDateTime { get; set; }

			public double? MoneyIn { get; set; }

			public double? MoneyOut { get; set; }

			public string Note { get; set; }

			public string Source { get; set; }

			public double? Money { get; set; }

			public string _CorSName { get; set; }

			public string _BankName { get; set; }
		}
	}
}
