/*
 * Records completion for an AfterSaleServiceS record. The constructor stores the record, and
 * InitVar fills the pickers, the bill box and the CorS control from it and sets the fee formats.
 * OK runs Save, which requires a JieJueFangfa text and a selected rating. Save then copies the
 * controls into the record and calls Update with 维护完工; it closes on success and otherwise shows
 * the returned status.
 */
using System;

using System.Windows;

using ELLADOR.Data.Table;

using DrateNo.Utility;

namespace AfterSaleServiceS
{
    /// <summary>
    /// WanGong.xaml 的交互逻辑
    /// </summary>
    public partial class WanGong : Window
    {
        ELLADOR.Data.Table.AfterSaleServiceS order;
        public WanGong(ELLADOR.Data.Table.AfterSaleServiceS obj)
            : base()
        {
            InitializeComponent();
            order = obj;
            // The assert only acts in debug builds; InitVar reads order's fields right away, so a
            // null record fails there in any build.
            System.Diagnostics.Debug.Assert(order != null);

            InitVar();
            InitEvent();
        }

        void InitVar()
        {
            // Both fee boxes share one format: DecimalPlaces 2 gives "F2", so 12.5 shows as 12.50.
            this.doubleUpDownFuWuFei.FormatString = this.doubleUpDownJiaoTongFei.FormatString = "F" + ELLADOR.Data.Table.SysConfig.SysConfigParams.DecimalPlaces.ToString();
            // The picker is seeded from ArrivalDateTime, but Save writes it to DaoDaDateTime.
            this.dateTimePickerDaoDaDateTime.Value = order.ArrivalDateTime;
            this.dateTimePickerWanGongDateTime.Value = DateTime.Now;
            this.textBoxOtherBill.Text = order.RelatedBill;

            this.uCUniqueS1.Init(ELLADOR.Data.Table.UniqueS.EnumFlag.服务评价);
            this.corSinfo1.SelectedObjectId = order.CorSId;
            this.corSinfo1.Contact = order.CorSContactsName;
            this.corSinfo1.Phone = order.CorSContactsPhone;

            this.textBoxJieJueFangfa.Focus();
        }

        void InitEvent()
        {
            this.buttonOK.Click += (ss, ee) => Save();
        }

        void Save()
        {
            // Both checks run before any field is written, so a rejected save leaves the record
            // unchanged.
            if (string.IsNullOrWhiteSpace(this.textBoxJieJueFangfa.Text))
            {
                MessageWindow.Show("解决方法不能为空");
                return;
            }

            if (this.uCUniqueS1.SelectedItem == null)
            {
                MessageWindow.Show("请选择客户评价");
                return;
            }

            // These .Value.Value reads require each picker and fee box to hold a value when OK is
            // pressed.
            order.DaoDaDateTime = this.dateTimePickerDaoDaDateTime.Value.Value;
            order.WanChengDateTime = this.dateTimePickerWanGongDateTime.Value.Value;
            order.JieJueFangFa = this.textBoxJieJueFangfa.Text;
            order.FuWuFei = this.doubleUpDownFuWuFei.Value.Value;
            order.JiaoTongFei = this.doubleUpDownJiaoTongFei.Value.Value;
            order.FuWuPingJia = this.uCUniqueS1.SelectedObjectId;
            order.RelatedBill = this.textBoxOtherBill.Text;

            // Update(维护完工) is used for recording completion, unlike the plain Update used when the
            // report is saved.
            DataTableS.EnumDatabaseStatus result = order.Update((int)ELLADOR.Data.Table.AfterSaleServiceS.EnumEnable.维护完工);
            if (result == DataTableS.EnumDatabaseStatus.操作成功)
                this.Close();
            else
                MessageWindow.Show(result.ToString());
        }
    }
}
