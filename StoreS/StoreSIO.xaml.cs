/*
 * Shows one StoreOrderS receipt or issue and lets the user post it, delete it, print it or step to
 * neighbouring orders of the same Flag. Init records the order and the list's TableText. InitOrder
 * then supplies a new order when none was given and fills the controls through InitManualOrder for
 * hand-made receipts and issues, or through InitGeneratedOrder for orders made from other
 * documents, which are locked except for the store and note fields. Save posts through ShenHe,
 * inserting first only for a new hand-made order. Previous and next replace the order and rerun
 * InitOrder.
 */
using System.Windows; //Window
using System.Windows.Controls;//Label, Button, TextBox, ComboBox

using System.Configuration;
using System.Diagnostics;
using System;
using DrateNo.Utility;

using DrateNo.Utility.Configuration;//UserConfig
using ProductS.UC;
using ELLADOR.Data.Table;
using ELLADOR.Data.Interface;
using StoreS.UC;
using DrateNo.Utility.UC;
using CorS;

namespace StoreS
{
    public partial class StoreSIO : Window
    {
        DataTableText tableText;
        StoreOrderS order = null;
        public StoreSIO(DrateNo.Plugins.IPluginHost host)
        {
            InitializeComponent();
            System.Diagnostics.Debug.Assert(host!=null);          
        }


        //整体初始化
        public void Init(StoreOrderS obj, DataTableText tableText)
        {
            order = obj;
            // InitOrder switches on this field and the authority check below reads it, so it has
            // to be set before either runs.
            this.tableText = tableText;//必须放于此

            labelTitle.Content = Title = tableText.ToString();   

            // The user picker lists only the main program's operators.
            userSelect1.Init(new UserS.EnumFlag[] { UserS.EnumFlag.系统管理用户 });
            productSListInfoObject.Init(DrateNo.Utility.Configuration.DrateNoConfig.UserConfig.GetUserUIparams(DataTableText.仓库单据商品编辑));

            InitOrder();
            // Handlers are attached after InitOrder, so the store chosen while loading does not
            // reach productSListInfoObject.StoreS; only later store changes do, including those
            // made by stepping to another order.
            InitEvent();
            // Below 删除 authority the button is hidden, and InitOrder only toggles IsEnabled, so it
            // stays hidden while stepping through orders.
            if (UserS.LoginUser.GetAuthority(tableText) < UserS.EnumAuthority.删除)
                buttonDelete.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void InitOrder()
        {
            // For any other TableText the passed order is used as is.
            switch (tableText)
            {
                case DataTableText.非采购入库单:
                    order = order ?? new StoreOrderS(StoreOrderS.EnumFlag.入库单);
                    InitManualOrder();
                    break;
                case DataTableText.非销售出库单:
                    order = order ?? new StoreOrderS(StoreOrderS.EnumFlag.出库单);
                    InitManualOrder();
                    break;
                case DataTableText.仓库单据出库单:
                case DataTableText.仓库单据入库单:
                case DataTableText.仓库商品入库单:
                case DataTableText.仓库商品出库单:
                    // Stock orders made from other orders, listed by order or by product line,
                    // fall back to a new order of the list's flag when none is given.
                    order = order ?? new StoreOrderS(tableText == DataTableText.仓库单据入库单 || tableText == DataTableText.仓库商品入库单 ? StoreOrderS.EnumFlag.入库单 : StoreOrderS.EnumFlag.出库单);
                    InitGeneratedOrder();
                    break;              
                default: break;
            }
            // The address is filled for every kind of order, after the branch-specific loading.
            textBoxStoreAddress.Text = order.Address;
            // Only 评估 orders can be saved or deleted; printing is allowed only once save is
            // disabled.
            buttonSave.IsEnabled = (order.Enable == StoreOrderS.EnumEnable.评估);
            buttonDelete.IsEnabled = buttonSave.IsEnabled;
        }

        private void InitManualOrder()
        {
            // An audited (posted) order is shown read-only.
            if (order.Enable == StoreOrderS.EnumEnable.审核)
            { 
                productSListInfoObject.ShowBodyContexMenu = false;
                productSListInfoObject.ShowSumMoney = false;
                productSListInfoObject.IsReadOnly = true;
                corSelect1.IsEnabled = false;
                textBoxNoteNO.IsEnabled = false;
                dateTimeUpDownDaoHuo.IsEnabled = false;
            }
            //判断是否入库单
            if (tableText == DataTableText.非采购入库单)
            {
                // Receipts list purchasable products and do not require a warehouse per line;
                // issues list sellable products and do.
                productSListInfoObject.SetProductSType = ProductS.GetProductS.EnumProductS.可采购商品;
                productSListInfoObject.MustHasStoreS = false;
                productSListInfoObject.SetProductSType = ProductS.GetProductS.EnumProductS.可采购商品;
                corSelect1.Init(false);
            }
            else
            {
                productSListInfoObject.SetProductSType = ProductS.GetProductS.EnumProductS.全部;
                productSListInfoObject.MustHasStoreS = true;
                productSListInfoObject.SetProductSType = ProductS.GetProductS.EnumProductS.可销售商品;
                labelDaoHuo.Content = "发货日期:";
                corSelect1.Init(true);
            }
            // These fields come from the order for both receipts and issues, whatever its 审核
            // state.
            corSelect1.SelectedObjectId = order.CorSId;
            label1OrderNo.Content = order.OrderNO;
            dateTimeUpDownKaiDan.Value = order.OrderDateTime;
            textBoxNote.Text = order.Note;
            uCStoreS1.SelectedObjectId = order.StoreSId;

            productSListInfoObject.ItemsSource = order.ProductSList;
        }

        /// <summary>
        /// Fills the window from an order made from another document and locks everything but the
        /// store, note number and note; Save copies back the store and note number.
        /// </summary>
        private void InitGeneratedOrder()
        {
            
            // The order's Flag, not the TableText, decides between the issue wording and the
            // corSelect1 mode.
            if (order.Flag != StoreOrderS.EnumFlag.入库单)
            {
                labelDaoHuo.Content = "发货日期:";
            }
            label1OrderNo.Content = order.OrderNO;
            dateTimeUpDownKaiDan.Value = order.OrderDateTime;
            // The delivery date shows the current time instead of an order value, and the control
            // is disabled below.
            dateTimeUpDownDaoHuo.Value = DateTime.Now;
            textBoxNoteNO.Text = order.NoteNO;
            textBoxNote.Text = order.Note;
            if (order.Flag != StoreOrderS.EnumFlag.入库单)
                corSelect1.Init(true);
            else
                corSelect1.Init(false);

            corSelect1.SelectedObjectId = order.CorSId;
            uCStoreS1.SelectedObjectId = order.StoreSId;

            productSListInfoObject.ItemsSource = order.ProductSList;
            productSListInfoObject.ShowBodyContexMenu = false;
            productSListInfoObject.ShowSumMoney = false;
            productSListInfoObject.IsReadOnly = true;

            corSelect1.IsEnabled = false;
            dateTimeUpDownDaoHuo.IsEnabled = false;
            dateTimeUpDownKaiDan.IsEnabled = false;
            userSelect1.IsEnabled = false;
        }



        //加载事件
        private void InitEvent()
        {
            buttonPre.Click += (ss, ee) => OrderPre();
            buttonNext.Click += (ss, ee) => OrderNext();
            buttonDelete.Click += (ss, ee) => OrderDelete();
            buttonSave.Click += (ss, ee) => Save();
            buttonPrint.Click += (ss, ee) => {
                if (buttonSave.IsEnabled)
                    MessageWindow.Show("单据入账后才可以打印");
                else
                    DrateNo.Utility.Print.PrintForm.ShowPrint(order, tableText, @"仓库\仓库出入单.frx");
            };
            uCStoreS1.SelectedObjectEvent += (ELLADOR.Data.Table.StoreS ss) => productSListInfoObject.StoreS = ss;
        }

        //保存
        private void Save()
        {
            // The picked store is copied back on every path, so a changed store is saved when
            // posting as well as when inserting.
            order.StoreSId = uCStoreS1.SelectedObjectId;

            DataTableS.EnumDatabaseStatus result;
            // Stored orders, and every order of the other lists, already exist and are only posted;
            // a new manual receipt or issue is inserted first and posted only if the insert succeeded.
            if (order.Id != -1 || (tableText != DataTableText.非采购入库单  && tableText != DataTableText.非销售出库单))
            {
                order.NoteNO=textBoxNoteNO.Text;
                // Posting-only orders take the note number from the text box just before ShenHe.
                result = order.ShenHe();
            }
            else
            {
                // The date check guards only the insert path; the posting-only path leaves
                // OrderDateTime as loaded.
                if (dateTimeUpDownKaiDan.Value == null)
                {
                    MessageWindow.Show("请选择日期");
                    return;
                }
                order.OrderDateTime = dateTimeUpDownKaiDan.Value.Value;
                order.CorSId = corSelect1.SelectedObjectId;

                //保存 StoreOrderS
                result = order.Insert();
                
                //入帐
                if (result == DataTableS.EnumDatabaseStatus.操作成功)
                    result = order.ShenHe();
            }
            // The status is shown on success too; only success disables saving, which also unlocks
            // printing.
            MessageBox.Show(result.ToString ());
            if (result != DataTableS.EnumDatabaseStatus.操作成功) return;
            buttonSave.IsEnabled = false;
        }

        /// <summary>
        /// 显示上一条
        /// </summary>
        private void OrderPre()
        {

            // The search is by Id and Flag, so stepping stays among receipts or among issues;
            // because the result is non-null, InitOrder does not replace it with a new order.
            StoreOrderS preOrder = StoreOrderS.GetPreObject(order.Id, order.Flag);
            if (preOrder == null)
                MessageWindow.Show("没有上一条记录了");
            else
            {
                order = preOrder;
                InitOrder();
            }
        }

        /// <summary>
        /// 显示下一条
        /// </summary>
        private void OrderNext()
        {
            // Same as OrderPre, in the other direction.
            StoreOrderS nextOrder = StoreOrderS.GetNextObject(order.Id, order.Flag);
            if (nextOrder == null)
                MessageWindow.Show("没有下一条记录了");
            else
            {
                order = nextOrder;
                InitOrder();
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void OrderDelete()
        {
            var answer = MessageWindow.Show("", "确定要删除此单据吗", MessageBoxButton.YesNo);
            if (answer == MessageBoxResult.Yes)
            {
                // ZuoFei is the delete call; the window closes only when it succeeds, and
                // otherwise it shows the status and stays open.
                DataTableS.EnumDatabaseStatus result = order.ZuoFei();
                if (result == DataTableS.EnumDatabaseStatus.操作成功)
                    this.Close();
                else
                    MessageWindow.Show(result.ToString());
            }
        }
    }
}
