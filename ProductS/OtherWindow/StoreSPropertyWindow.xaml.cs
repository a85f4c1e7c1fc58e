/*
 * Init sets the title and owner and fills the grid with the product's per-warehouse figures from
 * SqlFunction.GetStoreSProperty. It then shows the window modally, so the call returns only after
 * the window closes.
 */
using System.Windows;

namespace ProductS.OtherWindow
{
    /// <summary>
    /// 商品在各仓库的库存与进出量；库存上下限可在此修改，提交一行即保存
    /// </summary>
    public partial class StoreSPropertyWindow : Window
    {
        public StoreSPropertyWindow()
        {
            InitializeComponent();
        }

        public void Init(ELLADOR.Data.Table.ProductS productS, Window owner)
        {
            this.Title += " - " + productS.Name;
            this.Owner = owner;
            dataGrid1.ItemsSource = new SqlFunction().GetStoreSProperty(productS.Id);
            ShowDialog();
        }
    }
}
