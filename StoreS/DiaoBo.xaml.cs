/*
 * Edits a warehouse transfer order. Init takes an existing order or makes a new one, sets up the
 * product grid for transfer items, restores both warehouses for a saved order and ties the product
 * source to the outgoing warehouse. InitOrder shows the order fields and locks everything once the
 * order is approved. Save writes the fields back and inserts or updates, ShenHe approves a saved
 * order, and ZuoFei voids it after confirmation and closes the window.
 */
using System.Windows;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace StoreS
{
    /// <summary>
    /// 仓库调拨单：商品取自调出仓库的库存，审核后库存移到调入仓库。
    /// </summary>
    public partial class DiaoBo : Window
    {
        /// <summary>
        /// Set by Init, and read by every button handler.
        /// </summary>
        private AllocationS order = null;

        public DiaoBo()
        {
            InitializeComponent();
            buttonSave.Click += (ss, ee) => Save();
            buttonShenHe.Click += (ss, ee) => ShenHe();
            buttonZuoFei.Click += (ss, ee) => ZuoFei();
        }

        /// <summary>
        /// obj 为 null 时新建
        /// </summary>
        public void Init(AllocationS obj)
        {
            order = obj ?? new AllocationS();
            productSListInfo1.SetProductSType = ProductS.GetProductS.EnumProductS.调拨单商品;
            // Choosing products requires a warehouse, which the following lines supply from the
            // outgoing-warehouse selector.
            productSListInfo1.MustHasStoreS = true;
            productSListInfo1.Init(DrateNo.Utility.Configuration.DrateNoConfig.UserConfig.GetUserUIparams(DataTableText.仓库调拨单商品编辑));
            // Only a saved order has warehouses to restore. A new one keeps the selectors'
            // defaults.
            if (order.Id != -1)
            {
                uCStoreSOut.SelectedObjectId = order.StoreSOutId;
                uCStoreSIn.SelectedObjectId = order.StoreSInId;
            }
            // Set after the selectors are restored, so the product source is the order's outgoing
            // warehouse.
            productSListInfo1.StoreS = uCStoreSOut.SelectedObject;
            // 线上的商品属于调出仓库，新单换调出仓库时清空
            uCStoreSOut.SelectedObjectEvent += (ss) =>
            {
                // Saved orders keep their lines when the outgoing warehouse changes, and only the
                // product source follows the change.
                if (order.Id == -1) order.ProductSList.Clear();
                productSListInfo1.StoreS = ss;
            };
            InitOrder();
        }

        private void InitOrder()
        {
            label1OrderNo.Content = order.OrderNO;
            dateTimeUpDownKaiDan.Value = order.OrderDateTime;
            textBoxNote.Text = order.Note;
            productSListInfo1.ItemsSource = order.ProductSList;
            // 已审核的调拨单只能查看
            bool locked = order.Enable == AllocationS.EnumEnable.审核;
            productSListInfo1.IsReadOnly = locked;
            uCStoreSOut.IsEnabled = uCStoreSIn.IsEnabled = !locked;
            // Approval disables all three buttons, so voiding is no longer offered either.
            buttonSave.IsEnabled = buttonShenHe.IsEnabled = buttonZuoFei.IsEnabled = !locked;
        }

        private void Save()
        {
            order.OrderDateTime = dateTimeUpDownKaiDan.Value.Value;
            order.StoreSOutId = uCStoreSOut.SelectedObjectId;
            order.StoreSInId = uCStoreSIn.SelectedObjectId;
            order.Note = textBoxNote.Text;
            // A new order has Id -1 and is inserted. After success, InitOrder refreshes the shown
            // number and lock state.
            var result = order.Id == -1 ? order.Insert() : order.Update();
            if (result == DataTableS.EnumDatabaseStatus.操作成功) InitOrder();
            else MessageWindow.Show(result.ToString());
        }

        private void ShenHe()
        {
            // Approval needs a stored order, so an unsaved one is refused with a prompt.
            if (order.Id == -1)
            {
                MessageWindow.Show("请先保存单据");
                return;
            }
            var result = order.ShenHe();
            if (result == DataTableS.EnumDatabaseStatus.操作成功) InitOrder();
            // The status is shown in both cases, after InitOrder has locked an approved order.
            MessageWindow.Show(result.ToString());
        }

        private void ZuoFei()
        {
            // An unsaved order has nothing to void, so the button does nothing.
            if (order.Id == -1) return;
            if (MessageWindow.Show("", "确定要作废此单据吗?", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
            var result = order.ZuoFei();
            // A voided order is not shown again, so the window closes.
            if (result == DataTableS.EnumDatabaseStatus.操作成功) Close();
            else MessageWindow.Show(result.ToString());
        }
    }
}
