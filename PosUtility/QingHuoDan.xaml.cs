/*
 * Window for POS request and delivery orders, with two entry points. Init(PosS) starts a new
 * request order for the POS machine's store. Init(PosRequestS) opens an existing order for head
 * office, where the shop combo sets both the listed store and the order's ShopFlag. The left grid
 * lists ProductS.GetListForPos results for storeSId and the search text, and a double-click adds
 * one unit to the order lines shown on the right. Save inserts or updates, ShenHe approves and
 * closes, and PeiSong turns a request into a new delivery order and reloads the window with it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace PosUtility
{
    /// <summary>
    /// 门店请货单：从本 POS 所属门店可销售的商品中选取并填写请货数量，保存后审核提交总部。
    /// 总部：已审核的请货单只读查看并生成配送单；配送单选门店、选商品、保存、审核。
    /// </summary>
    public partial class QingHuoDan : Window
    {
        private PosS pos;
        private PosRequestS order;
        /// <summary>
        /// Store whose products are listed. It stays -1 until an Init or a shop choice sets it.
        /// </summary>
        private long storeSId = -1;

        public QingHuoDan()
        {
            InitializeComponent();
            buttonSearch.Click += (ss, ee) => Search();
            dataGridProductS.MouseDoubleClick += (ss, ee) => AddProductS(dataGridProductS.SelectedItem as ProductS);
            // Removes the selected line from order.ProductSList, which is the order grid's
            // ItemsSource.
            buttonDelete.Click += (ss, ee) => order.ProductSList.Remove(dataGridOrder.SelectedItem as ProductS);
            buttonSave.Click += (ss, ee) => Save();
            buttonShenHe.Click += (ss, ee) => ShenHe();
            buttonPeiSong.Click += (ss, ee) => PeiSong();
            comboBoxShop.SelectionChanged += (ss, ee) => ShopChanged();
        }

        public void Init(PosS pos)
        {
            this.pos = pos;
            storeSId = pos.StoreSId;
            var store = StoreS.GetList(null).FirstOrDefault(f => f.Id == pos.StoreSId);
            // ShopFlag links the order to the store, and an unknown store gives an empty flag.
            order = new PosRequestS(PosRequestS.EnumFlag.请货单) { ShopFlag = store == null ? string.Empty : store.ShopFlag };
            this.Title = "请货单 - " + pos.PosNO + (store == null ? "" : " " + store.Name);
            dataGridOrder.ItemsSource = order.ProductSList;
            Search();
        }

        /// <summary>总部打开的请货单（只读）或配送单（未审核时可改）。</summary>
        public void Init(PosRequestS order)
        {
            this.order = order;
            // A request order is never editable here. A delivery order is editable only while
            // unapproved: for example, a delivery order with Enable 未审核 gives request false and
            // edit true.
            bool request = order.Flag == PosRequestS.EnumFlag.请货单, edit = !request && order.Enable == PosRequestS.EnumEnable.未审核;
            this.Title = (request ? "请货单 " : "配送单 ") + order.OrderNO;
            labelOrder.Content = request ? "请货商品" : "配送商品（双击左侧商品添加）";
            textBoxNote.Text = order.Note;
            dataGridOrder.ItemsSource = order.ProductSList;
            dataGridOrder.IsReadOnly = textBoxNote.IsReadOnly = !edit;
            comboBoxShop.IsEnabled = buttonDelete.IsEnabled = buttonSave.IsEnabled = edit;
            // Approval needs a saved order, and an unsaved one still has Id -1.
            buttonShenHe.IsEnabled = edit && order.Id != -1;
            buttonPeiSong.Visibility = request ? Visibility.Visible : Visibility.Collapsed;
            comboBoxShop.Visibility = Visibility.Visible;
            comboBoxShop.DisplayMemberPath = "Name";
            var shops = StoreS.GetList(true, StoreS.EnumEnable.未删除);
            comboBoxShop.ItemsSource = shops;
            // Setting SelectedItem in code raises SelectionChanged, so ShopChanged sets storeSId
            // and ShopFlag before the Search below. If no shop matches, storeSId keeps its old
            // value.
            comboBoxShop.SelectedItem = shops.FirstOrDefault(f => f.ShopFlag == order.ShopFlag);
            Search();
        }

        private void ShopChanged()
        {
            var shop = comboBoxShop.SelectedItem as StoreS;
            if (shop == null) return;
            storeSId = shop.Id;
            order.ShopFlag = shop.ShopFlag;
            Search();
        }

        /// <summary>由请货单生成配送单（CPU 把请货单置为已配送），随后在本窗口编辑、审核该配送单。</summary>
        private void PeiSong()
        {
            // RelatedOrderNO ties the delivery order to its request, and its lines, shop and note
            // start as the request's.
            var ps = new PosRequestS(PosRequestS.EnumFlag.配送单) { RelatedOrderNO = order.OrderNO, ShopFlag = order.ShopFlag, ProductSList = order.ProductSList, Note = order.Note };
            var result = ps.Insert();
            MessageWindow.Show(result == DataTableS.EnumDatabaseStatus.操作成功 ? "配送单 " + ps.OrderNO + " 已生成" : result.ToString());
            if (result == DataTableS.EnumDatabaseStatus.操作成功)
                Init(ps);
        }

        private void Search()
        {
            // Reloads the product list for the current store. It runs on Init, on a shop change
            // and from the search button.
            dataGridProductS.ItemsSource = ProductS.GetListForPos(storeSId, textBoxSearch.Text.Trim());
        }

        private void AddProductS(ProductS p)
        {
            // The save button's state doubles as the edit flag, so read-only orders ignore
            // double-clicks.
            if (p == null || !buttonSave.IsEnabled) return;
            // Lines are matched by product Id. For example, double-clicking the same product three
            // times leaves one line with _TempQuantity 3.
            var line = order.ProductSList.FirstOrDefault(f => f.Id == p.Id);
            if (line != null)
                line._TempQuantity += 1;
            else
            {
                // The listed ProductS object itself becomes the order line, and its _TempQuantity
                // is the requested amount.
                p._TempQuantity = 1;
                order.ProductSList.Add(p);
            }
        }

        private void Save()
        {
            // Commits a cell still being edited, so a typed quantity is in the line before saving.
            dataGridOrder.CommitEdit(DataGridEditingUnit.Row, true);
            order.Note = textBoxNote.Text;
            // Id -1 marks a new order. The button state below reads Id again after the save.
            var result = order.Id == -1 ? order.Insert() : order.Update();
            MessageWindow.Show(result == DataTableS.EnumDatabaseStatus.操作成功 ? (order.Flag == PosRequestS.EnumFlag.配送单 ? "配送单 " : "请货单 ") + order.OrderNO + " 已保存" : result.ToString());
            buttonShenHe.IsEnabled = order.Id != -1;
        }

        private void ShenHe()
        {
            var result = order.ShenHe();
            MessageWindow.Show(result.ToString());
            // The window closes only on success. On failure it stays open for correction.
            if (result == DataTableS.EnumDatabaseStatus.操作成功)
                Close();
        }
    }
}
