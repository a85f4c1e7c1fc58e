/*
 * Edits one WuLiuS record. The carrier list is filled in the constructor. Init copies the record
 * into the controls, and OK runs Save, which checks the fee, writes the controls back into the
 * record, then inserts it (Id -1) or updates it, and closes only on success.
 */
using System.Windows;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace WuLiuS
{
    using WuLiuSTable = ELLADOR.Data.Table.WuLiuS;

    /// <summary>
    /// 物流记录: 物流公司、承运单号、关联单号、运费(大于 0 时数据层生成付款单)、跟踪网址
    /// </summary>
    public partial class WindowWuLiu : Window
    {
        private WuLiuSTable order;

        public WindowWuLiu()
        {
            InitializeComponent();
            comboBoxCorS.ItemsSource = ELLADOR.Data.Table.CorS.GetWuLiuList();
            buttonOk.Click += (ss, ee) => Save();
        }

        public void Init(WuLiuSTable order)
        {
            this.order = order;
            comboBoxCorS.SelectedValue = order.CorSId;
            textBoxOrderNO.Text = order.OrderNO;
            // 付款单以承运单号关联, 修改时不可改号
            textBoxOrderNO.IsReadOnly = order.Id != -1;
            textBoxRelatedOrderNO.Text = order.RelatedOrderNO;
            textBoxMoney.Text = order.Money.ToString();
            datePicker.SelectedDate = order.OrderDateTime;
            textBoxHttp.Text = order._Http;
            textBoxNote.Text = order.Note;
        }

        private void Save()
        {
            double money;
            // TryParse uses the current culture. If it fails, nothing is written to the record and
            // the window stays open.
            if (!double.TryParse(textBoxMoney.Text, out money))
            {
                MessageWindow.Show("运费必须是数字");
                return;
            }
            // With no selection, -1 is stored. Otherwise the unboxing cast requires SelectedValue
            // to hold a long.
            order.CorSId = comboBoxCorS.SelectedValue == null ? -1 : (long)comboBoxCorS.SelectedValue;
            order.OrderNO = textBoxOrderNO.Text.Trim();
            order.RelatedOrderNO = textBoxRelatedOrderNO.Text.Trim();
            order.Money = money;
            order.OrderDateTime = datePicker.SelectedDate ?? System.DateTime.Now;
            order._Http = textBoxHttp.Text.Trim();
            order.Note = textBoxNote.Text;
            var status = order.Id == -1 ? order.Insert() : order.Update();
            // On failure the status name is shown and the window stays open, but the record object
            // already holds the edited values.
            if (status != DataTableS.EnumDatabaseStatus.操作成功)
            {
                MessageWindow.Show(status.ToString());
                return;
            }
            Close();
        }
    }
}
