/*
 * A WPF window for viewing and editing one purchase-side order: a purchase order, a purchase
 * return or a 采退 order. From here the user can step between stored orders of the same type, start
 * a new one, copy one into another type, or save, audit and void an order. Init must run after
 * construction: it picks or creates the order, sets up the child controls, then calls InitVar for
 * type-specific labels and InitOrder to show the order and lock controls by its state. Most header
 * edits reach the order only in OrderSave, while the supplier is written as soon as it changes.
 * Moving away, starting a new order and closing the window all pass through DataSaveOrCancel, and
 * Id -1 marks an order that is not yet stored.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using CorS;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.Print;
using ELLADOR.Data.Interface;
using ELLADOR.Data.Table;
using ProductS;
using StoreS;
using UniqueS;

namespace PurchaseOrderS
{
    using PurchaseOrderS = ELLADOR.Data.Table.PurchaseOrderS;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 成员变量
        /// <summary>
        /// Null until Init runs, and the handlers wired in the constructor dereference it.
        /// Navigation, new and copy replace it.
        /// </summary>
        private PurchaseOrderS order = null; //要操作的单据
        /// <summary>
        /// Key for the product list's saved layout. InitVar changes it to 采退订单 for that order type,
        /// and Init reads it only after InitVar, so each type loads its own layout.
        /// </summary>
        private DataTableText tableText = DataTableText.采购单据商品编辑; //用于保存表格控件的名字
        #endregion

        #region 对外方法Init
        public MainWindow()
        {
            // Only wires events here; no order is shown until Init is called.
            InitializeComponent();
            InitEvent();
        }

        //初始化　
        public void Init(PurchaseOrderS.EnumFlag flag, PurchaseOrderS obj)
        {
            this.buttonCopyXJ.IsEnabled = false;
            // A null obj gives a fresh, unstored order of the requested type; a passed order is
            // shown as it is.
            this.order = obj == null ? new PurchaseOrderS(flag) : obj;
            this.InitVar();//初始化变量，判断是哪类订单
            // Must follow InitVar so that tableText already matches the order type.
            this.productSListInfoObject.Init(DrateNoConfig.UserConfig.GetUserUIparams(this.tableText));//初始化商品列表控件
            this.productSListInfoObject.ShowAverage = false;//初始化在列表上是否显示平均成本的信息
            this.corSelect1.Init(false);//初始化供应商选择控件
            this.userSelect1.Init(UserS.EnumFlag.系统管理用户);//初始化员工选择控件
            this.uCUniqueSInvoice.Init(ELLADOR.Data.Table.UniqueS.EnumFlag.发票定义);
            // Runs last, so the ids it assigns go to selector controls that are already
            // initialized.
            this.InitOrder();
        }
        #endregion

        #region Init成员方法
        //先于InitOrder调用，初始化跟订单类型有关的变量
        void InitVar()
        {
            // 采购订单 resets the date label and list colour that a 采购退货单 sets, so a copy into
            // another type does not keep them.
            switch (order.Flag)
            {
                case PurchaseOrderS.EnumFlag.采购订单:
                    this.buttonNew.Content = "采购单（新）";
                    this.labelDate.Content = "到货日期";
                    this.productSListInfoObject.ClearValue(Control.ForegroundProperty);
                    break;
                case PurchaseOrderS.EnumFlag.采购退货单:
                    this.labelDate.Content = "退货日期";
                    this.productSListInfoObject.Foreground = Brushes.Red;
                    this.buttonNew.Content = "退货单（新）";
                    this.uCUniqueSInvoice.IsEnabled = false;
                    this.doubleUpDownAdvance.IsEnabled = false;
                    break;
                case PurchaseOrderS.EnumFlag.采退订单:
                    tableText = DataTableText.采退订单;
                    this.expanderNew.IsEnabled = false;
                    break;
                default:
                    break;
            }

            string str = order.Flag.ToString();
            this.Title = str;
            this.labelTitle.Content = str;
        }

        void InitOrder()
        {
            Debug.Assert(order != null);
            // True means the order is locked: only 未审核 orders can be edited, saved or audited
            // (Validate refuses the others); 未审核 and 预付款 orders can be voided.
            bool locked = order.Enable != PurchaseOrderS.EnumEnable.未审核;
            this.dateTimeUpDownKaiDan.IsReadOnly = locked;
            this.dateTimeUpDownDaoHuo.IsReadOnly = locked;
            this.corSelect1.IsEnabled = !locked;
            this.userSelect1.IsReadOnly = locked;
            this.textBoxNote.IsReadOnly = locked;
            this.uCStoreS1.IsEnabled = !locked;
            this.checkBoxDefault.IsEnabled = !locked;
            this.buttonZuoFei.IsEnabled = !locked || order.Enable == PurchaseOrderS.EnumEnable.预付款;
            this.buttonSave.IsEnabled = !locked;
            this.buttonShenHe.IsEnabled = !locked;
            this.uCUniqueSInvoice.IsEnabled = !locked;
            // The advance amount is editable only on an unlocked 采购订单; returns and 采退 orders
            // always keep it disabled.
            if (order.Flag == PurchaseOrderS.EnumFlag.采购订单)
                this.doubleUpDownAdvance.IsEnabled = !locked;
            else
                this.doubleUpDownAdvance.IsEnabled = false;

            //以下显示订单信息
            this.dateTimeUpDownKaiDan.Value = this.order.OrderDateTime;
            this.dateTimeUpDownDaoHuo.Value = this.order.ArrivalDateTime;
            this.label1OrderNo.Content = this.order.OrderNO;
            this.corSelect1.SelectedObjectId = this.order.CorSId;
            this.userSelect1.SelectedValue = order.OperatorerSId;
            this.uCStoreS1.SelectedObjectId = this.order.StoreSId;
            this.textBoxStoreAddress.Text = this.order.Address;
            this.textBoxNote.Text = order.Note;
            this.uCUniqueSInvoice.SelectedObjectId = this.order.InvoiceType;
            this.doubleUpDownAdvance.Value = this.order.Advance;
            // OrderSave copies no product lines back, so the lines saved are whatever
            // order.ProductSList holds.
            this.productSListInfoObject.ItemsSource = this.order.ProductSList;

            // Reset on every call so a read-only list from a previously shown order does not carry
            // over.
            this.productSListInfoObject.IsReadOnly = false;
            if (order.Flag == PurchaseOrderS.EnumFlag.采购退货单)
                this.productSListInfoObject.MustHasStoreS = true;//退货单的商品必须指定仓库
            else
                this.productSListInfoObject.MustHasStoreS = false;

            this.productSListInfoObject.SetProductSType = ProductS.GetProductS.EnumProductS.全部;
            // Id -1 is an unstored order, which shows no status text and keeps the list editable.
            if (order.Id == -1)
                this.productSListInfoObject.EnableText = string.Empty;
            else
                switch (order.Enable)
                {
                    // Any stored order in one of these states makes the product lines read-only,
                    // even 未审核, while header fields still follow the 未审核 rule above.
                    case PurchaseOrderS.EnumEnable.未审核:
                    case PurchaseOrderS.EnumEnable.审核:
                    case PurchaseOrderS.EnumEnable.预付款:
                    case PurchaseOrderS.EnumEnable.作废:
                    case PurchaseOrderS.EnumEnable.入账:
                        this.productSListInfoObject.EnableText = order.Enable.ToString();
                        this.productSListInfoObject.IsReadOnly = true;
                        break;
                    default:
                        // Other states show their name, but the list stays editable.
                        this.productSListInfoObject.EnableText = order.Id == -1 ? string.Empty : order.Enable.ToString();
                        break;
                }
        }
        #endregion

        #region 事件
        void InitEvent()
        {
            // A store choice fills the address box and, on returns, tells the product list which
            // store to use.
            this.uCStoreS1.SelectedObjectEvent += (ELLADOR.Data.Table.StoreS store) =>
                this.ChangedStoreS(store);

            // The close is cancelled when DataSaveOrCancel returns false, that is, on Cancel or on
            // a failed save.
            this.Closing += (ss, ee) =>
                ee.Cancel = !this.DataSaveOrCancel();

            // Unlike the other header fields, the supplier goes into the order immediately and not
            // in OrderSave.
            this.corSelect1.CorSChanged += (ee) =>
                this.order.CorSId = this.corSelect1.SelectedObjectId;

            this.buttonPre.Click += (ss, ee) =>
                this.OrderPre();

            this.buttonNext.Click += (ss, ee) =>
                this.OrderNext();

            // Both a new value and ticking the box reapply the quantity; unticking does not
            // restore the old quantities.
            this.doubleUpDownDefault.ValueChanged += (ss, ee) =>
                this.ChangeQuantity();

            this.checkBoxDefault.Checked += (ss, ee) =>
                this.ChangeQuantity();

            this.buttonZuoFei.Click += (ss, ee) =>
                this.OrderZuoFei();

            this.buttonSave.Click += (ss, ee) =>
                this.OrderSave();

            this.buttonShenHe.Click += (ss, ee) =>
                this.OrderShenHe();

            this.buttonPrint.Click += (ss, ee) =>
                PrintForm.ShowPrint(this.order, DataTableText.采购订单, "采购\\采购订单.frx");

            this.buttonNew.Click += (ss, ee) =>
            {
                // OrderNew keeps the current order type.
                this.OrderNew();
                this.expanderNew.IsExpanded = false;
            };

            this.buttonCopyXJ.Click += (ss, ee) =>
            {
                // Only stored orders can be copied. CloneObject produces the target type, and
                // OrderCopy then turns it into a new, unstored order.
                if (order.Id == -1) return;
                order = (PurchaseOrderS)order.CloneObject(PurchaseOrderS.EnumFlag.销售订单);
                this.OrderCopy();
            };

            this.buttonCopyPF.Click += (ss, ee) =>
            {
                if (order.Id == -1) return;
                order = (PurchaseOrderS)order.CloneObject(PurchaseOrderS.EnumFlag.采购订单);
                this.OrderCopy();
            };

            this.buttonCopyTH.Click += (ss, ee) =>
            {
                if (order.Id == -1) return;
                order = (PurchaseOrderS)order.CloneObject(PurchaseOrderS.EnumFlag.采购退货单);
                this.OrderCopy();
            };
            this.expanderNew.MouseLeave += (ss, ee) => this.expanderNew.IsExpanded = false;
        }

        /// <summary>
        /// The new store's address overwrites any address already typed in the box.
        /// </summary>
        void ChangedStoreS(ELLADOR.Data.Table.StoreS store)
        {
            if (order.Flag == PurchaseOrderS.EnumFlag.采购退货单)
                this.productSListInfoObject.StoreS = store;
            this.textBoxStoreAddress.Text = store.Address;
        }

        //如果要统一调整全部商品的数量则用到这个方法
        void ChangeQuantity()
        {
            // Applies only while the box is ticked and holds a value; for example, ticked with 5
            // passes 5 to ResetAllProductQuantity.
            if (this.checkBoxDefault.IsChecked == true && this.doubleUpDownDefault.Value.HasValue)
                this.productSListInfoObject.ResetAllProductQuantity(
                        this.doubleUpDownDefault.Value.Value);
        }

        //上一订单
        void OrderPre()
        {
            // An unsaved new order with product lines is offered for saving before it is replaced.
            if (!this.DataSaveOrCancel()) return;
            // The current Id and Flag are passed, so stepping stays within the same order type.
            PurchaseOrderS temp = PurchaseOrderS.GetPreObject(order.Id, order.Flag);
            if (temp == null)
                MessageWindow.Show("没有上一条记录了");
            else
            {
                this.order = temp;
                this.InitOrder();
            }
        }

        //下一订单
        void OrderNext()
        {
            if (!this.DataSaveOrCancel()) return;
            PurchaseOrderS temp = PurchaseOrderS.GetNextObject(order.Id, order.Flag);
            if (temp == null)
                MessageWindow.Show("没有下一条记录了");
            else
            {
                this.order = temp;
                this.InitOrder();
            }
        }

        //新订单
        void OrderNew()
        {
            if (this.DataSaveOrCancel())
            {
                this.order = new PurchaseOrderS(order.Flag);
                this.InitOrder();
            }
        }

        void OrderZuoFei()
        {
            // An order that was never stored cannot be voided.
            if (this.order.Id == -1) return;

            if (MessageWindow.Show("", "确定要作废此单据吗?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                DataTableS.EnumDatabaseStatus state = this.order.ZuoFei();
                MessageWindow.Show(state.ToString());
                // After a successful void, a blank order of the same type replaces it.
                if (state == DataTableS.EnumDatabaseStatus.操作成功) this.OrderNew();
            }
        }

        void OrderSave()
        {
            // A cleared date or advance box is refused with a message; the entries stay unsaved.
            if (!this.dateTimeUpDownKaiDan.Value.HasValue || !this.dateTimeUpDownDaoHuo.Value.HasValue || !this.doubleUpDownAdvance.Value.HasValue)
            {
                MessageWindow.Show(DataTableS.EnumDatabaseStatus.数据字段验证不通过.ToString());
                return;
            }
            // The header values in the controls reach the order only here.
            this.order.OrderDateTime = this.dateTimeUpDownKaiDan.Value.Value;
            this.order.ArrivalDateTime = this.dateTimeUpDownDaoHuo.Value.Value;
            this.order.OperatorerSId = this.userSelect1.SelectedObjectId;
            this.order.StoreSId = this.uCStoreS1.SelectedObjectId;
            this.order.Address = this.textBoxStoreAddress.Text;
            this.order.Note = this.textBoxNote.Text;
            this.order.Advance = this.doubleUpDownAdvance.Value.Value;
            this.order.InvoiceType = this.uCUniqueSInvoice.SelectedObjectId;

            DataTableS.EnumDatabaseStatus state;

            // Id -1 means the order has never been stored, so it is inserted; otherwise it is
            // updated.
            if (this.order.Id == -1)
            {
                state = this.order.Insert();
            }
            else
            {
                state = this.order.Update();
            }

            // On success, reloading refreshes the order number, the lock state and the list's
            // read-only status.
            if (state == DataTableS.EnumDatabaseStatus.操作成功)
                this.InitOrder();
            else
                MessageWindow.Show(state.ToString());

            //保存后再调用这个方法，列表控件属性才更新
            this.productSListInfoObject.CalcQuantityAndMoneyOnBottom();
        }

        void OrderShenHe()
        {
            if (order.Id == -1)
            {
                MessageWindow.Show("请先保存单据");
                return;
            }
            // The logged-in user is recorded as auditor before ShenHe is called.
            this.order.AuditorUserSId = UserS.LoginUser.Id;
            DataTableS.EnumDatabaseStatus state = this.order.ShenHe();
            if (state == DataTableS.EnumDatabaseStatus.操作成功)
                this.InitOrder();
            else
                MessageWindow.Show(state.ToString());
        }

        bool DataSaveOrCancel()
        {
            // The prompt appears only when the order-number label is empty, meaning unsaved or
            // copied, and the list has rows; otherwise leaving is always allowed.
            if (string.IsNullOrEmpty(this.label1OrderNo.Content.ToString()) && this.productSListInfoObject.HasItems)
            {
                switch (MessageBox.Show("是否保存单据?", "",
                    MessageBoxButton.YesNoCancel))
                {
                    case MessageBoxResult.Yes:
                        // A failed save leaves the order unstored (Id -1) and keeps the window open.
                        this.OrderSave();
                        if (this.order.Id == -1) return false;
                        break;
                    // No discards the unsaved entries and allows leaving.
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Cancel:
                        return false;
                    default:
                        break;
                }
            }
            return true;
        }

        void OrderCopy()
        {
            // InitVar runs first because the clone may be of a different type, which changes the
            // labels, colours and enabled parts.
            this.InitVar();
            // Enable and Id are reset before InitOrder so that it unlocks every control for the
            // copy.
            this.order.Enable = PurchaseOrderS.EnumEnable.未审核;
            this.order.Id = -1;
            this.InitOrder();
            // InitOrder shows the clone's order number, so clearing it afterwards makes
            // DataSaveOrCancel treat the copy as unsaved.
            this.label1OrderNo.Content = "";
            // The dates change only in the controls; OrderSave writes them into the order.
            this.dateTimeUpDownKaiDan.Value = DateTime.Now;
            this.dateTimeUpDownDaoHuo.Value = DateTime.Now;
            this.expanderNew.IsExpanded = false;
        }
        #endregion

    }
}
