/*
 * Shows one BankMoneyS order in a window, lets an unsaved one be filled in and inserted, and
 * prints it. Init takes the order and binds both bank combo columns to the payment-method list. It
 * then copies the order's header and detail rows into the controls and wires the grid, save and
 * print handlers. An order whose Id is not -1 opens read-only but can still be printed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CorS;
using DrateNo.Plugins;
using DrateNo.Utility;
using DrateNo.Utility.Print;
using ELLADOR.Data.Interface;
using ELLADOR.Data.Table;
using UniqueS;

namespace PayS
{
    /// <summary>
    /// BankMoney.xaml 的交互逻辑
    /// </summary>
    public partial class BankMoney : Window
    {
        BankMoneyS order = null;
        /// <summary>
        /// Entries flagged 支付方式; this one list is the ItemsSource of both the in and out bank
        /// columns.
        /// </summary>
        ObservableCollection<ELLADOR.Data.Table.UniqueS> allBank;

        public BankMoney()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A null obj becomes a new BankMoneyS. InitEvent adds handlers on each call, so Init
        /// should run once per window.
        /// </summary>
        public void Init(BankMoneyS obj)
        {
            order = obj ?? new BankMoneyS();
            InitVar();
            InitOrder();
            InitEvent();
        }

        #region 初始化

        void InitVar()
        {
            allBank = ELLADOR.Data.Table.UniqueS.GetList(ELLADOR.Data.Table.UniqueS.EnumFlag.支付方式, default(ELLADOR.Data.Table.UniqueS.EnumEnable));
            
            bankIdOut.DisplayMemberPath = "Name";
            bankIdOut.SelectedValuePath = "Id";
            // Each row's BankIdOut stores the chosen entry's Id while its Name is shown.
            bankIdOut.SelectedValueBinding = new Binding("BankIdOut");
            bankIdOut.ItemsSource=allBank;

            bankIdIn.DisplayMemberPath = "Name";
            bankIdIn.SelectedValuePath = "Id";
            bankIdIn.SelectedValueBinding = new Binding("BankIdIn");
            bankIdIn.ItemsSource = allBank;
        }

        void InitOrder()
        {
            dateTimeUpDownKaiDan.Value = order.OrderDateTime;
            labelOrderNO.Content = order.OrderNO;
            textBoxNote.Text = order.Note;
            dataGridObject.ItemsSource = order._DetailText;
            // Id -1 is the only state that enables saving and grid editing; Save asserts it before
            // Insert.
            buttonOK.IsEnabled = order.Id == -1;
            dataGridObject.IsReadOnly = !buttonOK.IsEnabled;
        }

        void InitEvent()
        {
            dataGridObject.CellEditEnding += (ss, ee) => CheckCellEditValue(ee);
            buttonOK.Click += (ss, ee) => Save();
            buttonPrint.Click += (ss, ee) => Print();
        }

        void Print()
        {
            DataSet myds = new DataSet();

            //获得详单
            myds.Tables.AddRange(PrintForm.GetDataTable(order));

            //获得配置信息
            myds.Tables.AddRange(PrintForm.GetDataTable(SysConfig.SysConfigParams));

            //获得返回值
            DataTable dt = new DataTable("TableList");
            myds.Tables.Add(dt);

            // Five string columns, TableList0 to TableList4, are filled by position below: column
            // 1 gets the in bank and column 2 the out bank.
            for (int i = 0; i < 5; i++)
            {
                DataColumn dc1 = new DataColumn("TableList" + i, typeof(string));
                dt.Columns.Add(dc1);
            }

            foreach (BankMoneyS.DetailTextClass item in order._DetailText)
            {
                DataRow ndr = dt.NewRow();
                ndr[0] = item.Name;
                ndr[1] = item._BankNameIn;
                ndr[2] = item._BankNameOut;
                ndr[3] = item.Money;
                ndr[4] = item.Note;

                dt.Rows.Add(ndr);
            }

            PrintForm.ShowPrint(myds, DataTableText.银行存取款, "财务\\银行存取款.frx");
        }

        #endregion 初始化

        void CheckCellEditValue(DataGridCellEditEndingEventArgs ee)
        {
            double money = 0;
            switch (ee.Column.Header.ToString())
            {
                // Only the 金额 column is checked. Text that is not a number, such as "abc", and a
                // negative value, such as "-5", are rolled back with Undo; "12.5" is kept.
                case "金额":
                    TextBox ctb = (TextBox)ee.EditingElement;
                    if (!(double.TryParse(ctb.Text, out money)))
                        ctb.Undo();
                    else
                    {
                        if (money < 0)
                            ctb.Undo();
                    }
                    break;
            }
        }

        void Save()
        {
            Debug.Assert(order.Id == -1);

            // Value.Value needs the picker to hold a date; an empty picker throws
            // InvalidOperationException here.
            order.OrderDateTime = dateTimeUpDownKaiDan.Value.Value;
            order.Note = textBoxNote.Text;
           

            // On 操作成功 the window closes; any other status is shown and the window stays open.
            var status = order.Insert();
            if (status == DataTableS.EnumDatabaseStatus.操作成功)
                this.Close();
            else
                MessageWindow.Show(status.ToString());
        }
    }
}
