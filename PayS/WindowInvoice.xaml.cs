/*
 * Attaches an invoice to one PayS bill or removes it. The invoice-type picker lists entries
 * flagged 发票定义, and the date defaults to now. A bill that already has an invoice number opens with
 * both buttons disabled. Saving closes the window only when UpdateInvoice reports 操作成功.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility;
using ELLADOR.Data.Table;
using UniqueS;

namespace PayS
{
    /// <summary>
    /// WindowInvoice.xaml 的交互逻辑
    /// </summary>
    public partial class WindowInvoice : Window
    {
        #region 变量

        ELLADOR.Data.Table.PayS order = null;

        #endregion 变量

        public WindowInvoice()
        {
            this.InitializeComponent();
        }

        #region 初始化

        public void Init(ELLADOR.Data.Table.PayS obj)
        {
            // obj must not be null, since every later step reads order.
            Debug.Assert(obj != null);
            order = obj;
            InitVar();
            InitEvent();
        }

        void InitVar()
        {
            uCUniqueS1.Init(ELLADOR.Data.Table.UniqueS.EnumFlag.发票定义);
            datePicker1.SelectedDate = DateTime.Now;
            textBox1.Focus();
            if (!string.IsNullOrEmpty(order.Invoice))
            {
                buttonSave.IsEnabled = false;
                buttonCanel.IsEnabled = false;
            }
        }

        void InitEvent()
        {
            buttonCanel.Click += (ss, ee) => CanelInvoice();
            buttonSave.Click += (ss, ee) => SaveInvoice();
        }

        #endregion 初始化

        #region 变量

        void SaveInvoice()
        {
            order.UseInvoice = true;
            order.Invoice = textBox1.Text;
            order.InvoiceType = uCUniqueS1.SelectedObjectId;
            // InitVar presets the date to now; a cleared picker also saves now.
            order.InvoiceDateTime = datePicker1.SelectedDate ?? DateTime.Now;
            DataTableS.EnumDatabaseStatus status= order.UpdateInvoice();
            if (status != DataTableS.EnumDatabaseStatus.操作成功)
                MessageWindow.Show(status.ToString());
            else
                Close();
        }

        void CanelInvoice()
        {
            // Any answer other than No goes on. Only UseInvoice is cleared, the stored invoice
            // number stays, and the window closes whatever UpdateInvoice returns.
            if (MessageWindow.Show("操作不可逆", "确定要取消此单据的关联发票吗?", MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;
            order.UseInvoice = false;
            order.UpdateInvoice();
            Close();
        }

        #endregion 变量
    }
}
