/*
 * Modal date prompt whose OrderDateTime stays null unless OK is pressed with a date chosen, which
 * lets the caller tell a confirmed date from a closed dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DrateNo.Utility;

namespace StoreS
{
	/// <summary>
	/// PanDianStart.xaml 的交互逻辑
	/// </summary>
	public partial class PanDianStart : Window
	{
		/// <summary>
		/// 盘点时间
		/// </summary>
		private DateTime? orderDateTime = null;
		public DateTime? OrderDateTime
		{
			get { return this.orderDateTime; }
			set { this.orderDateTime = value; }
		}

		public PanDianStart()
		{
			this.InitializeComponent();
			this.InitEvent();

		}

		private void InitEvent()
		{
			this.buttonOK.Click += (ss, ee) => this.PanDian();
		}

		#region 按钮操作
		/// <summary>
		/// 确定时间
		/// </summary>
		private void PanDian()
		{
			// With no date chosen the dialog stays open.
			if (!this.dateTimeUpDownKaiDan.Value.HasValue)
			{
				MessageWindow.Show("请选择日期");
				return;
			}

			this.orderDateTime = this.dateTimeUpDownKaiDan.Value;
			this.Close();
		}
		#endregion
	}
}
