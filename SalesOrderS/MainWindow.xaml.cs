/*
 * Edit window for one sales document at a time. Init takes a given order or builds an empty one of
 * the requested type, InitVar sets type-dependent labels and colour, and InitOrder copies the
 * order into the controls and locks them unless it is 未审核. Header fields go back to the order only
 * in OrderSave, except the customer, which the selector writes at once. Save, audit, void, new and
 * copy replace or reload the shared order and then call InitOrder again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.Print;
using ELLADOR.Data.Table;

namespace SalesOrderS
{
    using SalesOrderS = ELLADOR.Data.Table.SalesOrderS;

    /// <summary>
    /// 销售（批发）单据编辑窗口
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 成员变量
        /// <summary>
        /// Replaced wholesale by new and copy; every handler reads it, so Init must run before the
        /// window is used.
        /// </summary>
        private SalesOrderS order = null; //要操作的单据
        #endregion

        #region 对外方法Init
        public MainWindow()
        {
            InitializeComponent();
            InitEvent();
        }

        /// <summary>obj 为空时新建 flag 类型的单据，否则显示传入的单据</summary>
        public void Init(SalesOrderS.EnumFlag flag, SalesOrderS obj)
        {
            this.order = obj == null ? new SalesOrderS(flag) : obj;
            // Quotation documents keep their column layout under a separate key; the choice is
            // made once, so a later copy keeps the layout of the type the window opened with.
            this.productSListInfoObject.Init(DrateNoConfig.UserConfig.GetUserUIparams(
                order.Flag == SalesOrderS.EnumFlag.销售询价单 ? DataTableText.销售询价单商品编辑 : DataTableText.销售单据商品编辑));
            this.productSListInfoObject.ShowAverage = false;
            this.productSListInfoObject.MustHasStoreS = false; //销售单不指定仓库
            this.productSListInfoObject.SetProductSType = ProductS.GetProductS.EnumProductS.可销售商品;
            this.corSelect1.Init(true);//客户
            this.userSelect1.Init(UserS.EnumFlag.系统管理用户);
            this.uCUniqueSInvoice.Init(ELLADOR.Data.Table.UniqueS.EnumFlag.发票定义);
            // These run last because InitOrder assigns selected ids to the selectors initialised
            // above.
            this.InitVar();
            this.InitOrder();
        }
        #endregion

        #region Init成员方法
        //初始化跟订单类型有关的界面
        void InitVar()
        {
            bool tuiHuo = order.Flag == SalesOrderS.EnumFlag.销售退货单;
            this.labelDate.Content = tuiHuo ? "退货日期" : "交货日期";
            // Clearing the local value matters when a copy turns a return into an order, so the
            // red text of the return does not stay.
            if (tuiHuo) this.productSListInfoObject.Foreground = Brushes.Red;
            else this.productSListInfoObject.ClearValue(Control.ForegroundProperty);
            this.buttonNew.Content = tuiHuo ? "退货单（新）" : "销售单（新）";
            string title = order.Flag.ToString();
            this.Title = title;
            this.labelTitle.Content = title;
        }

        void InitOrder()
        {
            // 只有未审核的单据可修改、保存、审核（Validate 拒绝其它状态）
            bool locked = order.Enable != SalesOrderS.EnumEnable.未审核;
            this.dateTimeUpDownKaiDan.IsReadOnly = locked;
            this.dateTimeUpDownDaoHuo.IsReadOnly = locked;
            this.corSelect1.IsEnabled = !locked;
            this.userSelect1.IsReadOnly = locked;
            this.textBoxNote.IsReadOnly = locked;
            this.textBoxAddress.IsReadOnly = locked;
            this.doubleUpDownBaoXiu.IsEnabled = !locked;
            this.checkBoxDefault.IsEnabled = !locked;
            this.buttonSave.IsEnabled = !locked;
            this.buttonShenHe.IsEnabled = !locked;
            this.uCUniqueSInvoice.IsEnabled = !locked;
            // 草稿可作废；预付款状态作废时 CPU 同时作废预收款
            this.buttonZuoFei.IsEnabled = order.Enable == SalesOrderS.EnumEnable.未审核 || order.Enable == SalesOrderS.EnumEnable.预付款;
            // 只有销售订单有预收款
            this.doubleUpDownAdvance.IsEnabled = !locked && order.Flag == SalesOrderS.EnumFlag.销售订单;

            this.dateTimeUpDownKaiDan.Value = order.OrderDateTime;
            this.dateTimeUpDownDaoHuo.Value = order.ArrivalDateTime;
            this.label1OrderNo.Content = order.OrderNO;
            this.corSelect1.SelectedObjectId = order.CorSId;
            this.userSelect1.SelectedValue = order.OperatorerSId;
            this.textBoxAddress.Text = order.Address;
            this.textBoxNote.Text = order.Note;
            this.doubleUpDownBaoXiu.Value = order.BaoXiu;
            this.uCUniqueSInvoice.SelectedObjectId = order.InvoiceType;
            this.doubleUpDownAdvance.Value = order.Advance;
            this.productSListInfoObject.ItemsSource = order.ProductSList;
            // Product lines follow the same lock, so a list for an order that is not 未审核 cannot be
            // edited either.
            this.productSListInfoObject.IsReadOnly = locked;
            // An unsaved order (Id -1) shows no status text.
            this.productSListInfoObject.EnableText = order.Id == -1 ? string.Empty : order.Enable.ToString();
        }
        #endregion

        #region 事件
        void InitEvent()
        {
            // Cancelling the save prompt, or a failed save, keeps the window open.
            this.Closing += (ss, ee) => ee.Cancel = !this.DataSaveOrCancel();
            // 选定客户即写入单据，并带出其地址
            this.corSelect1.CorSChanged += (cor) =>
            {
                this.order.CorSId = this.corSelect1.SelectedObjectId;
                // A cleared selection leaves the address already in the box as is.
                if (cor != null) this.textBoxAddress.Text = cor.Address;
            };
            this.doubleUpDownDefault.ValueChanged += (ss, ee) => this.ChangeQuantity();
            this.checkBoxDefault.Checked += (ss, ee) => this.ChangeQuantity();
            this.buttonZuoFei.Click += (ss, ee) => this.OrderZuoFei();
            this.buttonSave.Click += (ss, ee) => this.OrderSave();
            this.buttonShenHe.Click += (ss, ee) => this.OrderShenHe();
            this.buttonPrint.Click += (ss, ee) => PrintForm.ShowPrint(this.order, DataTableText.销售订单, "销售\\销售订单.frx");
            this.buttonNew.Click += (ss, ee) =>
            {
                this.OrderNew();
                this.expanderNew.IsExpanded = false;
            };
            this.buttonCopyPF.Click += (ss, ee) => this.OrderCopy(SalesOrderS.EnumFlag.销售订单);
            this.buttonCopyTH.Click += (ss, ee) => this.OrderCopy(SalesOrderS.EnumFlag.销售退货单);
            this.expanderNew.MouseLeave += (ss, ee) => this.expanderNew.IsExpanded = false;
        }

        //统一调整全部商品的数量
        void ChangeQuantity()
        {
            // Applies only while the box is ticked; unticking does not restore earlier quantities.
            if (this.checkBoxDefault.IsChecked == true && this.doubleUpDownDefault.Value.HasValue)
                this.productSListInfoObject.ResetAllProductQuantity(this.doubleUpDownDefault.Value.Value);
        }

        void OrderNew()
        {
            if (this.DataSaveOrCancel())
            {
                // Keeps the current type, so after a copy the next new document is of the copied
                // type.
                this.order = new SalesOrderS(order.Flag);
                this.InitOrder();
            }
        }

        void OrderZuoFei()
        {
            // An unsaved order cannot be voided and is left as is.
            if (this.order.Id == -1) return;
            if (MessageWindow.Show("", "确定要作废此单据吗?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                DataTableS.EnumDatabaseStatus state = this.order.ZuoFei();
                MessageWindow.Show(state.ToString());
                // After a successful void the window moves on to a new order of the same type.
                if (state == DataTableS.EnumDatabaseStatus.操作成功) this.OrderNew();
            }
        }

        void OrderSave()
        {
            // Header values reach the order only here, so edits other than the customer stay in
            // the controls until a save.
            this.order.OrderDateTime = this.dateTimeUpDownKaiDan.Value.Value;
            this.order.ArrivalDateTime = this.dateTimeUpDownDaoHuo.Value.Value;
            this.order.OperatorerSId = this.userSelect1.SelectedObjectId;
            this.order.Address = this.textBoxAddress.Text;
            this.order.Note = this.textBoxNote.Text;
            this.order.BaoXiu = this.doubleUpDownBaoXiu.Value.Value;
            this.order.Advance = this.doubleUpDownAdvance.Value.Value;
            this.order.InvoiceType = this.uCUniqueSInvoice.SelectedObjectId;

            // Id -1 selects an insert; any other id updates the stored record.
            DataTableS.EnumDatabaseStatus state = this.order.Id == -1 ? this.order.Insert() : this.order.Update();
            // 重新显示保存时生成的单号与状态
            if (state == DataTableS.EnumDatabaseStatus.操作成功)
                this.InitOrder();
            else
                MessageWindow.Show(state.ToString());
            // Runs after every save attempt, successful or not.
            this.productSListInfoObject.CalcQuantityAndMoneyOnBottom();
        }

        void OrderShenHe()
        {
            if (order.Id == -1)
            {
                MessageWindow.Show("请先保存单据");
                return;
            }
            // The auditor is set on the order before the call and stays set even if the audit
            // fails.
            this.order.AuditorUserSId = UserS.LoginUser.Id;
            DataTableS.EnumDatabaseStatus state = this.order.ShenHe();
            if (state == DataTableS.EnumDatabaseStatus.操作成功)
                this.InitOrder();
            else
                MessageWindow.Show(state.ToString());
        }

        /// <summary>
        /// Returns true when the caller may drop the current order; only an unsaved order (empty
        /// number) with product lines asks first.
        /// </summary>
        bool DataSaveOrCancel()
        {
            // 未保存（无单号）且有商品行时询问
            if (string.IsNullOrEmpty(this.label1OrderNo.Content.ToString()) && this.productSListInfoObject.HasItems)
            {
                // No, or any other result, falls through to true and the caller goes on without
                // saving; Cancel returns false. For Yes, a failed save leaves Id at -1, so false
                // keeps the order on screen.
                switch (MessageBox.Show("是否保存单据?", "", MessageBoxButton.YesNoCancel))
                {
                    case MessageBoxResult.Yes:
                        this.OrderSave();
                        if (this.order.Id == -1) return false;
                        break;
                    case MessageBoxResult.Cancel:
                        return false;
                }
            }
            return true;
        }

        //复制已保存的单据为 flag 类型的新单据
        void OrderCopy(SalesOrderS.EnumFlag flag)
        {
            // Only a saved order is copied; the button does nothing for an unsaved one.
            if (order.Id == -1) return;
            // The clone replaces the field, so the source order is no longer referenced; it is
            // then made a new 未审核 order with Id -1, so the next save inserts a separate record.
            order = (SalesOrderS)order.CloneObject(new object[] { flag });
            order.Enable = SalesOrderS.EnumEnable.未审核;
            order.Id = -1;
            // The copy gets today's dates instead of the source's.
            order.OrderDateTime = DateTime.Now;
            order.ArrivalDateTime = DateTime.Now;
            // InitVar runs before InitOrder so the title, date label and colour match the new type
            // before the controls are filled.
            this.InitVar();
            this.InitOrder();
            this.expanderNew.IsExpanded = false;
        }

        #endregion
    }
}
