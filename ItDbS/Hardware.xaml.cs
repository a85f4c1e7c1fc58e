/*
 * Edits one hardware asset record in a WPF window. Init takes the record to edit, or makes a new
 * one flagged 物理设备 when given null, and keeps it in the order field that every later step reads
 * and writes. InitVar fills the pickers' lists first. InitOrder then copies the record's fields
 * into the controls and their selections. InitEvent hooks the OK button, which copies the controls
 * back, inserts or updates the record and closes the window only when the database reports
 * success.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility;
using Xceed.Wpf.Toolkit;

namespace ItDbS
{
	using ELLADOR.Data.Table;

	#region 硬资产窗口
	/// <summary>
	/// Interaction logic for Hardware.xaml
	/// </summary>
	public partial class Hardware : Window
	{
		private ItDbS order = null;
		public Hardware()
		{
			InitializeComponent();
		}

		#region 初始化
		//加载数据初始化
		public void Init(ItDbS obj)
		{
			order = obj ?? new ItDbS() { Flag = ItDbS.EnumFlag.物理设备 };

			InitVar();
			InitOrder();
			InitEvent();
		}

		//初始化各个变量
		private void InitVar()
		{
			this.uCGroupS1.Init(GroupS.EnumFlag.设备分类);
			this.uCUniqueS1.Init(UniqueS.EnumFlag.品牌);
			// Offers software records for linking. ValueMemberPath is Id, so the control's
			// SelectedValue is the chosen Ids joined by its delimiter, such as "3,7", and that
			// string is what RelatedSoftware stores.
			this.checkComboBoxSoftware.ItemsSource = ItDbS.GetList(ItDbS.EnumFlag.软件, ItDbS.EnumEnable.None, ItDbS.EnumEnable.启用);
			this.checkComboBoxSoftware.DisplayMemberPath = "Name";
			this.checkComboBoxSoftware.SelectedMemberPath = "Id";
			this.checkComboBoxSoftware.ValueMemberPath = "Id";
			this.checkListBoxSign.ItemsSource = UniqueS.GetList(UniqueS.EnumFlag.标记, UniqueS.EnumEnable.普通);
			this.checkListBoxSign.DisplayMemberPath = "Name";
			this.checkListBoxSign.ValueMemberPath = "Id";
			// The choices are the enum's own names, so the ToString in InitOrder selects one and
			// the Enum.Parse on OK turns it back into the value.
			this.comboBoxEnable.ItemsSource = Enum.GetNames(typeof(ItDbS.EnumEnable));
			this.uCUserSelect1.Init(UserS.EnumFlag.系统管理用户);
		}

		private void InitEvent()
		{
			this.buttonOK.Click += (ss, ee) =>
			{
				order.GroupSId = this.uCGroupS1.SelectedObjectId;
				order.BrandId = this.uCUniqueS1.SelectedObjectId;
				order.Model = this.textBoxModel.Text;
				order.Name = this.textBoxName.Text;
				order.Standard = this.textBoxParams.Text;
				order.RelatedSoftware = this.checkComboBoxSoftware.SelectedValue;
				order.Code = this.textBoxCode.Text;
				order.IpV4 = this.textBoxIpv4.Text;
				order.IpV6 = this.textBoxIpv6.Text;
				order.Mac = this.textBoxMac.Text;
				order.Dns = this.textBoxDns.Text;
				order.Netmask = this.textBoxNetmask.Text;
				// Blank number fields come back as null and are saved as 0.
				order.AdminPort = this.integerUpDownPort.Value ?? 0;
				order.Sign = this.checkListBoxSign.SelectedValue;
				order.PurchaseDate = this.datePicker1.SelectedDate;
				order.Quantity = this.integerUpDownBaoxiu.Value ?? 0;
				order.PurchaseOrderNO = this.textBoxRelatedOrderNO.Text;
				order.PurchasePrice = this.doubleUpDownMoney.Value ?? 0;
				order.Enable = (ItDbS.EnumEnable)Enum.Parse(typeof(ItDbS.EnumEnable), this.comboBoxEnable.Text);
				order.OperatorId = this.uCUserSelect1.SelectedObjectId;
				order.Note = this.textBoxNote.Text;
				order.UploadFile = this.uCImage1.UploadFileName;

				// An Id of -1 marks a record not yet in the database, so it is inserted; any other
				// Id updates the existing row.
				DataTableS.EnumDatabaseStatus result = order.Id == -1 ? order.Insert() : order.Update();

				// On failure the status name is shown and the window stays open with its inputs,
				// so the user can correct them and press OK again.
				if (result == DataTableS.EnumDatabaseStatus.操作成功)
				{
					uCImage1.UpdateImage("ItDbS");
					this.Close();
				}
				else
					MessageWindow.Show(result.ToString());
			};

		}

		//加载当前对象数据
		private void InitOrder()
		{
			Debug.Assert(order != null);
			this.uCGroupS1.SelectedObjectId = order.GroupSId;
			this.uCUniqueS1.SelectedObjectId = order.BrandId;
			this.textBoxModel.Text = order.Model;
			this.textBoxName.Text = order.Name;
			this.textBoxCode.Text = order.Code;
			this.textBoxParams.Text = order.Standard;
			this.checkComboBoxSoftware.SelectedValue = order.RelatedSoftware;
			this.textBoxIpv4.Text = order.IpV4;
			this.textBoxIpv6.Text = order.IpV6;
			this.textBoxMac.Text = order.Mac;
			this.textBoxDns.Text = order.Dns;
			this.textBoxNetmask.Text = order.Netmask;
			this.integerUpDownPort.Value = (int)order.AdminPort;
			this.checkListBoxSign.SelectedValue = order.Sign;
			this.doubleUpDownMoney.Value = order.PurchasePrice;
			this.datePicker1.SelectedDate = order.PurchaseDate;
			this.integerUpDownBaoxiu.Value = (int)order.Quantity;
			this.textBoxRelatedOrderNO.Text = order.PurchaseOrderNO;
			this.comboBoxEnable.Text = order.Enable.ToString();
			this.uCUserSelect1.SelectedObjectId = order.OperatorId;
			this.uCImage1.ImageFile = order._ImageFile;
			this.textBoxNote.Text = order.Note;
		} 
		#endregion

	}
	#endregion
}
