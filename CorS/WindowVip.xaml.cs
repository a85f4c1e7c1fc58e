using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ELLADOR.Data.Table;
using DrateNo.Utility;

namespace CorS
{
	/// <summary>
	/// WindowVip.xaml 的互動邏輯
	/// </summary>
	public partial class WindowVip : Window
	{
		private ELLADOR.Data.Table.CorS order;

		public WindowVip()
		{
			InitializeComponent();
			InitEvent();
		}

		public void Init(ELLADOR.Data.Table.CorS obj)
		{
			order = obj;
			uCUniqueS1.Init(ELLADOR.Data.Table.UniqueS.EnumFlag.会员分类);

			// New memberships default to starting today and lasting one year; InitOrder overwrites
			// both for an entry that has membership dates.
			datePickerVipStart.SelectedDate = DateTime.Now;
			datePickerVipEnd.SelectedDate = DateTime.Now.AddYears(1);

			InitOrder();
			customerSinfo1.Init(true);
		}

		private void InitOrder()
		{
			if (order == null) return;

			customerSinfo1.SelectedObjectId = order.Id;
			uCUniqueS1.SelectedObjectId = order.VipUniqueSId;
			textBoxVipNO.Text = order.VipNO;

			// A customer with no membership dates yet keeps the new-membership defaults.
			datePickerVipStart.SelectedDate = order.VipDateEnd == DateTime.MinValue ? DateTime.Now : order.VipDateStart;
			datePickerVipEnd.SelectedDate = order.VipDateEnd == DateTime.MinValue ? DateTime.Now.AddYears(1) : order.VipDateEnd;
			checkBoxVipEnable.IsChecked = order.VipUsed;

			textBlockRemainIntegral.Text = order.VipRemainIntegral.ToString();

			// Save updates the entry, so it needs a saved one.
			buttonSave.IsEnabled = (order.Id != -1);
		}

		private void InitEvent()
		{
			// Picking another customer switches which entry Save will update and shows its fields.
			customerSinfo1.CorSChanged += ee => { order = ee; InitOrder(); };
			InitOrder();

			buttonSave.Click += (ss, ee) => { Save(); };
		}

		private void Save()
		{
			// With no entry loaded Save does nothing.
			if (order == null) return;

			// A cleared date picker keeps the entry's date.
			order.VipDateStart = datePickerVipStart.SelectedDate ?? order.VipDateStart;
			order.VipDateEnd = datePickerVipEnd.SelectedDate ?? order.VipDateEnd;
			order.VipNO = textBoxVipNO.Text;
			order.VipUniqueSId = uCUniqueS1.SelectedObjectId;
			order.VipUsed = (checkBoxVipEnable.IsChecked == true);

			var result = order.Update();
			// The window stays open on failure and shows the status name.
			if (result == DataTableS.EnumDatabaseStatus.操作成功) Close();
			else MessageWindow.Show(result.ToString());
		}
	}
}
