/*
 * Edits one software asset record in a WPF window, following the same Init, InitVar, InitOrder,
 * InitEvent sequence as the hardware editor and sharing the order field across them. Besides the
 * text and picker fields it carries an attached file. InitOrder loads the record's bytes into
 * BinaryData, and the upload button may replace them. The OK handler writes them back with the
 * rest before inserting or updating.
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

	#region 软资产窗口
	/// <summary>
	/// Interaction logic for Software.xaml
	/// </summary>
	public partial class Software : Window
	{
		private ItDbS order = null;
		/// <summary>
		/// Holds the record's file, replaced by the one chosen with the upload button, and is
		/// written to order.File on save.
		/// </summary>
		private byte[] BinaryData = null;
		public Software()
		{
			InitializeComponent();
		}

		#region 初始化
		//加载数据初始化
		public void Init(ItDbS obj)
		{
			order = obj ?? new ItDbS() { Flag = ItDbS.EnumFlag.软件 };

			InitVar();
			InitOrder();
			InitEvent();
		}

		//初始化各个变量
		private void InitVar()
		{
			this.uCGroupS1.Init(GroupS.EnumFlag.设备分类);
			this.uCUniqueS1.Init(UniqueS.EnumFlag.品牌);
			// Here the linked list holds records filtered by 物理设备 and 启用, shown by NameCode2, so a
			// software entry points at hardware; the chosen Ids are stored in RelatedSoftware as
			// the control's delimited SelectedValue.
			this.checkComboBoxSoftware.ItemsSource = ItDbS.GetList(ItDbS.EnumFlag.物理设备, ItDbS.EnumEnable.启用);
			this.checkComboBoxSoftware.DisplayMemberPath = "NameCode2";
			this.checkComboBoxSoftware.SelectedMemberPath = "Id";
			this.checkComboBoxSoftware.ValueMemberPath = "Id";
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
				order.License = this.textBoxLicense.Text;
				order.PurchaseDate = this.datePicker1.SelectedDate;
				order.Quantity = this.integerUpDownBaoxiu.Value ?? 0;
				order.PurchaseOrderNO = this.textBoxRelatedOrderNO.Text;
				order.PurchasePrice = this.doubleUpDownMoney.Value ?? 0;
				// Enum.Parse needs the combo text to be one of the enum names, which the list set
				// in InitVar supplies.
				order.Enable = (ItDbS.EnumEnable)Enum.Parse(typeof(ItDbS.EnumEnable), this.comboBoxEnable.Text);
				order.OperatorId = this.uCUserSelect1.SelectedObjectId;
				order.Note = this.textBoxNote.Text;
				order.File = this.BinaryData;
				order.UploadFile = this.uCImage1.UploadFileName;

				// Id -1 means insert, any other Id means update; a failed save leaves the window
				// open and shows the status.
				DataTableS.EnumDatabaseStatus result = order.Id == -1 ? order.Insert() : order.Update();

				if (result == DataTableS.EnumDatabaseStatus.操作成功)
				{
					uCImage1.UpdateImage("ItDbS");
					this.Close();
				}
				else
					MessageWindow.Show(result.ToString());
			};

			this.buttonUpload.Click += (ss, ee) =>
			{
				string fileName = DrateNo.Utility.IO.FileTools.GetFile(true);
				// An empty name means no file was picked, so the earlier bytes stay. Otherwise the
				// whole file is read into memory and reaches the database only through the OK
				// handler.
				if (fileName.Length > 0) this.BinaryData = System.IO.File.ReadAllBytes(fileName);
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
			this.textBoxLicense.Text = order.License;
			// Loading the stored bytes here means saving without a new upload writes the same file
			// back rather than clearing it.
			this.BinaryData = order.File;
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
