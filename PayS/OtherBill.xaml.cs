/*
 * Shows an income or expense voucher in a window where it can be edited, saved and printed. Init
 * must run after construction, because it picks or creates the voucher and fills the lookups, then
 * InitOrder copies the voucher's fields into the controls. The detail grid is bound to the
 * voucher's own detail list, so grid edits change that list in place. Save copies the date, note
 * and bank back onto the voucher, then inserts it.
 */
namespace PayS 
{
    using DrateNo.Utility;
    using DrateNo.Utility.Print;
    using ELLADOR.Data.Table;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// OtherBill.xaml 的交互逻辑
    /// </summary>
    public partial class OtherBill : Window 
    {
        /// <summary>
        /// Null until Init runs. InitOrder, Print and Save all dereference it, so they rely on Init
        /// having been called.
        /// </summary>
        private ELLADOR.Data.Table.PayS order = null;
        public OtherBill()
        {
            InitializeComponent();
            // Handlers are attached once here and read order only when they fire.
            this.InitEvent();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(DataTableText tableText, ELLADOR.Data.Table.PayS obj)
        {
            // With no existing voucher, a new one is created whose flag follows the table: 其它费用收入单
            // gives an income voucher, anything else an expense voucher.
            this.order = obj ?? new ELLADOR.Data.Table.PayS(tableText == DataTableText.其它费用收入单 ? ELLADOR.Data.Table.PayS.EnumFlag.其它费用收入单 : ELLADOR.Data.Table.PayS.EnumFlag.其它费用支出单);

            // Subjects are limited to the income or expense kind matching the table, and each
            // row's Name stores the subject's StringValue.
            this.kuaiJiKeMu.ItemsSource = ELLADOR.Data.Table.UniqueS.GetListForKeMu(false, tableText == DataTableText.其它费用收入单 ? ELLADOR.Data.Table.UniqueS.EnumKeMuType.其它收入 : ELLADOR.Data.Table.UniqueS.EnumKeMuType.其它费用);
            this.kuaiJiKeMu.SelectedValuePath = "StringValue";
            this.kuaiJiKeMu.SelectedValueBinding = new System.Windows.Data.Binding("Name");
            this.kuaiJiKeMu.DisplayMemberPath = "_Name";

            // The payment-method control lists 支付方式 entries, and its selected id is what InitOrder
            // and Save exchange with BankId.
            this.uCUniqueSBank.Init(ELLADOR.Data.Table.UniqueS.EnumFlag.支付方式);
            this.label1.Content = this.Title = tableText.ToString();
            // With this path, the grid's SelectedValue is the Money of the selected row.
            this.dataGridObject.SelectedValuePath = "Money";
            this.InitOrder();
        }
        /// <summary>
        /// 初始化订单
        /// </summary>
        private void InitOrder()
        {
            this.dateTimeUpDownKaiDan.Value = this.order.OrderDateTime;
            this.labelOrderNO.Content = this.order.OrderNO;
            this.textBoxNote.Text = this.order.Note;
            this.dataGridObject.ItemsSource = this.order._PayDetail;
            this.uCUniqueSBank.SelectedObjectId = this.order.BankId;
            // An audited voucher is locked by disabling save and making the grid read-only.
            // Printing stays available.
            if (this.order.Enable == ELLADOR.Data.Table.PayS.EnumEnable.审核)
            {
                this.buttonOK.IsEnabled = false;
                this.dataGridObject.IsReadOnly = true;
            }
        }
        /// <summary>
        /// 初始化事件
        /// </summary>
        private void InitEvent()
        {
            this.dataGridObject.CellEditEnding += (ss, ee) => this.CheckCellEditValue(ee);
            this.buttonOK.Click += (ss, ee) => this.Save();
            this.buttonPrint.Click += (ss, ee) => this.Print();
        }
        /// <summary>
        /// 打印
        /// </summary>
        private void Print()
        {
            if (this.order.Flag == ELLADOR.Data.Table.PayS.EnumFlag.其它费用收入单)
                PrintForm.ShowPrint(this.order, DataTableText.其它费用收入单, "财务\\其它费用收入单.frx");
            else
                PrintForm.ShowPrint(this.order, DataTableText.其它费用支出单, "财务\\其它费用支出单.frx");
        }
        /// <summary>
        /// 验证输入值
        /// </summary>
        private void CheckCellEditValue(DataGridCellEditEndingEventArgs ee)
        {
            DataGridColumn dataGridColumn = ee.Column;
            double moneyTmp = 0;
            string header = dataGridColumn.Header.ToString();
            if (header != null)
            {
                // Only the 金额 column is validated, and edits in any other column pass unchecked.
                if (header != "金额")
                    return;
                System.Windows.Controls.TextBox etText = (System.Windows.Controls.TextBox)ee.EditingElement;
                // Text that does not parse as a double, such as "abc", is reverted with Undo to
                // the textbox's earlier text.
                if (!double.TryParse(etText.Text, out moneyTmp))
                {
                    etText.Undo();
                    return;
                }
                // Negative amounts such as -5 are reverted too, while zero is accepted.
                if (moneyTmp < 0.0)
                    etText.Undo();
            }
        }
        /// <summary>
        /// 保存
        /// </summary>
        private void Save()
        {
            // Detail rows need no copying here because the grid binding already wrote them into
            // the voucher.
            order.OrderDateTime = this.dateTimeUpDownKaiDan.Value;
            order.Note = this.textBoxNote.Text;
            order.BankId = this.uCUniqueSBank.SelectedObjectId; 
            ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus result = this.order.Insert();
            // Only 操作成功 closes the window. Any other status is shown by name and the window stays
            // open so the user can try again.
            if(result == ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus.操作成功) this.Close();
            else MessageWindow.Show(result.ToString());
        }
    }
}
