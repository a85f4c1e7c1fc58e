/*
 * Edits one maintenance contract (WeiBaoS). Init loads an existing or new record into the controls
 * and wires the buttons. Save copies the controls back into the same record and inserts or updates
 * it depending on whether Id is -1. The ZuoFei button calls the record's ZuoFei after a yes/no
 * confirmation. Both paths end in Done, which closes only on 操作成功 and otherwise shows the status
 * so the user can correct and retry. Init should run once per window, since each call attaches the
 * click handlers again.
 */
using System;
using System.Windows;
using ELLADOR.Data.Table;
using DrateNo.Utility;

namespace AfterSaleServiceS
{
    /// <summary>
    /// 外包（维保）合同：客户、合同编号、金额、期限、服务级别、经办人和维保设备清单。
    /// 评估中的合同可保存修改，终止合同走 ZuoFei。
    /// </summary>
    public partial class ITweiBao : Window
    {
        /// <summary>
        /// The record under edit, set by Init; Save and the ZuoFei handler both act on this same
        /// instance.
        /// </summary>
        WeiBaoS order;
        public ITweiBao()
        {
            InitializeComponent();
        }

        /// <summary>
        /// obj 为 null 时新建合同。
        /// </summary>
        public void Init(WeiBaoS obj)
        {
            // Id == -1 marks a record not yet stored; the operator default, the ZuoFei button and
            // Save all branch on it.
            order = obj ?? new WeiBaoS();
            this.corSinfo1.ShowWeiBao = true;
            this.corSinfo1.Init(true);
            this.uCUniqueSLevel.Init(ELLADOR.Data.Table.UniqueS.EnumFlag.服务级别定义);
            this.uCuserSelect1.Init(UserS.EnumFlag.系统管理用户);

            this.corSinfo1.SelectedObjectId = order.CorSId;
            this.textBoxOrderNO.Text = order.OrderNO;
            this.doubleUpDownMoney.Value = order.Money;
            this.dateTimePickerStart.Value = order.StartDateTime;
            this.dateTimePickerEnd.Value = order.EndDateTime;
            this.uCUniqueSLevel.SelectedObjectId = order.UniqueSId;
            // A new contract defaults to the logged-in user as operator; a stored one shows its
            // saved operator.
            this.uCuserSelect1.SelectedObjectId = order.Id == -1 ? UserS.LoginUser.Id : order.OperaterId;
            this.textBoxNote.Text = order.Note;
            this.labelEnable.Content = order.Enable.ToString();
            // The grid is bound to the record's own list, so edited cells change the items that
            // Save later stores with the record.
            this.dataGridProductS.ItemsSource = order.ProductInWeiBaoSList;
            // Only a stored contract can be ended.
            this.buttonZuoFei.IsEnabled = order.Id != -1;

            this.buttonSave.Click += (ss, ee) => Save();
            this.buttonZuoFei.Click += (ss, ee) =>
            {
                // Anything but Yes, including closing the prompt, leaves the contract untouched.
                if (MessageWindow.Show("", "终止合同?", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
                Done(order.ZuoFei());
            };
        }

        void Save()
        {
            // Commits a row still being edited so its values reach the list before the record is
            // stored.
            this.dataGridProductS.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
            order.CorSId = this.corSinfo1.SelectedObjectId;
            // The order number is trimmed; the note is kept exactly as typed.
            order.OrderNO = this.textBoxOrderNO.Text.Trim();
            // Empty inputs fall back to 0 for the amount and to today for both dates.
            order.Money = this.doubleUpDownMoney.Value ?? 0;
            order.StartDateTime = this.dateTimePickerStart.Value ?? DateTime.Today;
            order.EndDateTime = this.dateTimePickerEnd.Value ?? DateTime.Today;
            order.UniqueSId = this.uCUniqueSLevel.SelectedObjectId;
            order.OperaterId = this.uCuserSelect1.SelectedObjectId;
            order.Note = this.textBoxNote.Text;
            // Same Id == -1 test as in Init: a new record is inserted, a stored one updated.
            Done(order.Id == -1 ? order.Insert() : order.Update());
        }

        /// <summary>
        /// On any status other than 操作成功 the window stays open and shows the status text.
        /// </summary>
        void Done(DataTableS.EnumDatabaseStatus result)
        {
            if (result == DataTableS.EnumDatabaseStatus.操作成功) Close();
            else MessageWindow.Show(result.ToString());
        }
    }
}
