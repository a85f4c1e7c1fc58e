using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace PosUtility
{
    /// <summary>
    /// 门店请货单：从本 POS 所属门店可销售的商品中选取并填写请货数量，保存后审核提交总部
    /// </summary>
    public partial class QingHuoDan : Window
    {
        private PosS pos;
        private PosRequestS order;

        public QingHuoDan()
        {
            InitializeComponent();
            buttonSearch.Click += (ss, ee) => Search();
            dataGridProductS.MouseDoubleClick += (ss, ee) => AddProductS(dataGridProductS.SelectedItem as ProductS);
            buttonDelete.Click += (ss, ee) => order.ProductSList.Remove(dataGridOrder.SelectedItem as ProductS);
            buttonSave.Click += (ss, ee) => Save();
            buttonShenHe.Click += (ss, ee) => ShenHe();
        }

        public void Init(PosS pos)
        {
            this.pos = pos;
            var store = StoreS.GetList(null).FirstOrDefault(f => f.Id == pos.StoreSId);
            order = new PosRequestS(PosRequestS.EnumFlag.请货单) { ShopFlag = store == null ? string.Empty : store.ShopFlag };
            this.Title = "请货单 - " + pos.PosNO + (store == null ? "" : " " + store.Name);
            dataGridOrder.ItemsSource = order.ProductSList;
            Search();
        }

        private void Search()
        {
            dataGridProductS.ItemsSource = ProductS.GetListForPos(pos.StoreSId, textBoxSearch.Text.Trim());
        }

        private void AddProductS(ProductS p)
        {
            if (p == null) return;
            var line = order.ProductSList.FirstOrDefault(f => f.Id == p.Id);
            if (line != null)
                line._TempQuantity += 1;
            else
            {
                p._TempQuantity = 1;
                order.ProductSList.Add(p);
            }
        }

        private void Save()
        {
            dataGridOrder.CommitEdit(DataGridEditingUnit.Row, true);
            order.Note = textBoxNote.Text;
            var r = order.Id == -1 ? order.Insert() : order.Update();
            MessageWindow.Show(r == DataTableS.EnumDatabaseStatus.操作成功 ? "请货单 " + order.OrderNO + " 已保存" : r.ToString());
            buttonShenHe.IsEnabled = order.Id != -1;
        }

        private void ShenHe()
        {
            var r = order.ShenHe();
            MessageWindow.Show(r.ToString());
            if (r == DataTableS.EnumDatabaseStatus.操作成功)
                Close();
        }
    }
}
