using DrateNo.Utility;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using static ProductS.GetProductS;
using ReportS.UC;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ReportS
{
	public class 积分规则表 : Window, IComponentConnector
	{
		private long[] productS = null;

		internal UCdataGrid uCdataGrid1;

		internal Button buttonOK;

		internal Button buttonProductS;

		internal Label label2;

		internal Xceed.Wpf.Toolkit.CheckComboBox checkComboBoxStoreS;

		private bool _contentLoaded;

		public 积分规则表()
		{
			InitializeComponent();
			InitVar();
			InitEvent();
		}

		private void InitVar()
		{
			this.checkComboBoxStoreS.ItemsSource = MainWindow.allStoreS;
			this.checkComboBoxStoreS.DisplayMemberPath = "Name";
			this.checkComboBoxStoreS.ValueMemberPath = "Id";
		}

		private void InitEvent()
		{
			this.buttonProductS.Click += delegate(object ss, RoutedEventArgs ee)
			{
				this.productS = MainWindow.GetProductSId(EnumProductS.全部);
			};
			this.buttonOK.Click += delegate(object ss, RoutedEventArgs ee)
			{
				this.Search();
			};
		}

		private void Search()
		{
			if (string.IsNullOrEmpty(this.checkComboBoxStoreS.SelectedValue))
			{
				MessageWindow.Show("请选择仓库");
				return;
			}
			uCdataGrid1.Init(DataTableText.积分规则表, from f in ProductSInStoreS.GetList(NormalUtility.FormatStringToInt64(checkComboBoxStoreS.SelectedValue), productS)
			where f.Quantity != 0 
			select f, false, new CharProperty
			{
				Series = new System.Windows.Controls.DataVisualization.Charting.LineSeries(),
				ValueTitle = "积分",
				ValueName = "Score"
			});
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
			Uri resourceLocator = new Uri("/ReportS;component/客商/积分规则表.xaml", UriKind.Relative);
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
				this.uCdataGrid1 = (UCdataGrid)target;
				break;
			case 2:
				this.buttonOK = (Button)target;
				break;
			case 3:
				this.buttonProductS = (Button)target;
				break;
			case 4:
				this.label2 = (Label)target;
				break;
			case 5:
				this.checkComboBoxStoreS = (Xceed.Wpf.Toolkit.CheckComboBox)target;
				break;
			default:
				this._contentLoaded = true;
				break;
			}
		}
	}
}
