/*
 * Shows one AdjustAveragePriceS order for viewing or, when its Id is -1, for entry and saving. The
 * constructor wires the save button and the store picker. Init then fills the controls from the
 * order and hands the picked store to the product list. Save copies the controls back and inserts
 * the order.
 */
using System.Windows; //Window

using DrateNo.Utility;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using ProductS;
using ProductS.UC;
using DrateNo.Utility.Configuration;//UserConfig
using StoreS.UC;
using ELLADOR.Data.Interface;
using ELLADOR.Data.Table;
using System.Diagnostics;

namespace StoreS
{
    public partial class KuCunTiaoJia : Window
    {
        AdjustAveragePriceS order = null;
        public KuCunTiaoJia()
        {
            InitializeComponent();
            InitEvent();
        }

        //整体初始化
        public void Init(AdjustAveragePriceS obj)
        {
            // A null argument starts a fresh order; the rest of the window treats Id -1 as not yet
            // stored.
            order = obj??new AdjustAveragePriceS();
                    
            productSListInfo1.ShowBottom = false;
            productSListInfo1.SetProductSType = ProductS.GetProductS.EnumProductS.库存调价单商品;
            productSListInfo1.Init(DrateNo.Utility.Configuration.DrateNoConfig.UserConfig.GetUserUIparams(DataTableText.库存调价单商品编辑));

            productSListInfo1.CanNegativeSales = true;
            InitOrder();
            // The store combo picked its first item before any handler was attached, so a new
            // order's list gets that store here rather than through ChangeStoreSId.
            productSListInfo1.StoreS = uCStoreS1.SelectedObject;
        }


        private void InitOrder()
        {
            label1OrderNo.Content = order.OrderNO;
            dateTimeUpDownKaiDan.Value = order.OrderDateTime;
            textBoxNote.Text = order.Note;
            productSListInfo1.ItemsSource = order.ProductSList;
            // New orders stop here and stay editable.
            if (order.Id == -1) return;
            //显示订单时禁用按钮和UC
            uCStoreS1.SelectedObjectId = order.StoreSId;
            productSListInfo1.IsReadOnly = true;
            buttonSave.IsEnabled = false;
            uCStoreS1.IsEnabled = false;
        }

        private void InitEvent()
        {
            buttonSave.Click += (ss, ee) => Save();
            uCStoreS1.SelectedObjectEvent += (ss) => ChangeStoreSId(ss);

        }


        private void ChangeStoreSId(ELLADOR.Data.Table.StoreS store)
        {
            // Lines belong to one store, so switching store empties a new order's list; a stored
            // order only gets its own store selected.
            if (order.Id == -1) order.ProductSList.Clear();
            productSListInfo1.StoreS = store;
        }
        private void Save()
        {
            // Save is only reachable for new orders, since the button is disabled for stored ones.
            Debug.Assert(order.Id == -1);
            order.Note = textBoxNote.Text;
            order.OrderDateTime = dateTimeUpDownKaiDan.Value.Value;
            order.StoreSId = uCStoreS1.SelectedObjectId;
            var result = order.Insert();

            if (result == DataTableS.EnumDatabaseStatus.操作成功)
                this.Close();

            else MessageWindow.Show(result.ToString());
            
        }
    }
}
