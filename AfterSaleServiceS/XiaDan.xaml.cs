/*
 * Dispatches a registered after-sale record. The window edits its assigned user and arrival time,
 * and Save stores them with Update, moving the record to the 售后派单 state. OK closes after a
 * successful save, and the print button also prints the record with the dispatch layout, again
 * only after the save succeeded. On failure Save shows the status and returns false, so the window
 * stays open.
 */
using System;
using System.Windows;
using ELLADOR.Data.Table;
using DrateNo.Utility;
using DrateNo.Utility.Print;

namespace AfterSaleServiceS
{
    /// <summary>
    /// 派单：为已登记的报修指定人员和预约到达时间，进入售后派单步骤。
    /// </summary>
    public partial class XiaDan : Window
    {
        /// <summary>
        /// The record passed in; Save writes into this same instance.
        /// </summary>
        ELLADOR.Data.Table.AfterSaleServiceS order;
        public XiaDan(ELLADOR.Data.Table.AfterSaleServiceS order)
        {
            InitializeComponent();
            this.order = order;
            this.labelCorS.Content = order._CorSName;
            this.textBlockGuZhangMiaoShu.Text = order.GuZhangMiaoShu;
            this.uCuserSelect1.Init(UserS.EnumFlag.系统管理用户);
            this.uCuserSelect1.SelectedObjectId = order.XiaDanUserSId;
            this.dateTimePickerArrivalDateTime.Value = order.ArrivalDateTime;
            this.buttonOK.Click += (ss, ee) => { if (Save()) Close(); };
            this.buttonOKAndPrint.Click += (ss, ee) =>
            {
                if (!Save()) return;
                // Printing follows the save so the printout carries the stored assignment.
                PrintForm.ShowPrint(order, DataTableText.售后派单, "售后\\售后派单.frx");
                Close();
            };
        }

        bool Save()
        {
            order.XiaDanUserSId = this.uCuserSelect1.SelectedObjectId;
            // With no time picked, the current time is stored.
            order.ArrivalDateTime = this.dateTimePickerArrivalDateTime.Value ?? DateTime.Now;
            // The target state is passed as its int value.
            var result = order.Update((int)ELLADOR.Data.Table.AfterSaleServiceS.EnumEnable.售后派单);
            if (result != DataTableS.EnumDatabaseStatus.操作成功)
                MessageWindow.Show(result.ToString());
            return result == DataTableS.EnumDatabaseStatus.操作成功;
        }
    }
}
