/*
 * Scores or voids an AfterSaleServiceS record. The constructor presets the score from the
 * SysConfig default, focuses the opinion box and hands the record to two handlers. Checking ZuoFei
 * sets the score to 0. OK writes the score and opinion into the record, then calls Update with 作废
 * or 员工评价 depending on that box; it closes on success and otherwise shows the returned status.
 */
using System.Windows;

using ELLADOR.Data.Table;

using DrateNo.Utility;

namespace AfterSaleServiceS
{
    /// <summary>
    /// PingJia.xaml 的交互逻辑
    /// </summary>
    public partial class PingJia : Window
    {
        public PingJia(ELLADOR.Data.Table.AfterSaleServiceS order)
            : base()
        {
            InitializeComponent();
            this.doubleUpDownKaoHeFenShu.Value = ELLADOR.Data.Table.SysConfig.SysConfigParams.DefaultKaoHeFenShu;

            this.textBoxKaoHeYiJian.Focus();
            InitEvent(order);
        }

        void InitEvent(ELLADOR.Data.Table.AfterSaleServiceS order)
        {
            this.checkBoxZuoFei.Click += (ss, ee) =>
                {
                    // Unchecking does not restore the default; the score stays at 0 until it is
                    // edited.
                    if (this.checkBoxZuoFei.IsChecked == true)
                        this.doubleUpDownKaoHeFenShu.Value = 0;
                };

            this.buttonOK.Click += (ss, ee) =>
             {
                 // The score is written in both branches, so a voided record receives whatever
                 // score is shown, which is 0 unless it was changed after checking.
                 order.KaoHeFenShu = this.doubleUpDownKaoHeFenShu.Value.Value;
                 order.KaoHeYiJian = this.textBoxKaoHeYiJian.Text;

                 var result = DataTableS.EnumDatabaseStatus.操作成功;
                 // Update(作废) is used when voiding and Update(员工评价) when scoring; the window closes
                 // only on success.
                 if (this.checkBoxZuoFei.IsChecked == true)
                     result = order.Update((int)ELLADOR.Data.Table.AfterSaleServiceS.EnumEnable.作废);
                 else
                     result = order.Update((int)ELLADOR.Data.Table.AfterSaleServiceS.EnumEnable.员工评价);

                 if (result == DataTableS.EnumDatabaseStatus.操作成功)
                     this.Close();
                 else
                     MessageWindow.Show(result.ToString());
             };
        }
    }
}
