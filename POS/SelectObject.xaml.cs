/*
 * Modal picker. The caller passes the kind and the found items to Init, shows the window, and on a
 * true dialog result reads Product or CorS, whichever matches the kind. Init builds the grid
 * columns for that kind and selects the first row. OK or a double-click stores the selected row
 * and closes the dialog.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace POS
{
    /// <summary>
    /// 搜索到多个商品或会员时，选择其中一个。取消时 Product、CorS 为 null。
    /// </summary>
    public partial class SelectObject : Window
    {
        public enum EnumType { 商品, 会员 }

        public ELLADOR.Data.Table.ProductS Product { get; private set; }
        public ELLADOR.Data.Table.CorS CorS { get; private set; }
        /// <summary>
        /// Set by Init and read by Ok to decide which property receives the selected row.
        /// </summary>
        private EnumType type;

        public SelectObject()
        {
            InitializeComponent();
            buttonOK.Click += (ss, ee) => Ok();
            dataGrid1.MouseDoubleClick += (ss, ee) => Ok();
        }

        /// <summary>
        /// Each call adds columns without clearing old ones, so calling Init twice on one window
        /// would show every column twice.
        /// </summary>
        public void Init(EnumType type, IList list)
        {
            this.type = type;
            Title = "请选择" + type;
            if (type == EnumType.商品)
            {
                AddColumn("编号", "Code"); AddColumn("条码", "Barcode"); AddColumn("名称", "Name"); AddColumn("规格", "Standard"); AddColumn("价格", "_TempPrice");
            }
            else
            {
                AddColumn("会员卡号", "VipNO"); AddColumn("名称", "Name"); AddColumn("电话", "Tel"); AddColumn("积分", "VipRemainIntegral");
            }
            dataGrid1.ItemsSource = list;
            // With an empty list no row is selected, so Ok does nothing and the window stays open.
            dataGrid1.SelectedIndex = 0;
            dataGrid1.Focus();
        }

        private void AddColumn(string header, string path)
        {
            dataGrid1.Columns.Add(new DataGridTextColumn { Header = header, Binding = new Binding(path) });
        }

        private void Ok()
        {
            if (dataGrid1.SelectedItem == null) return;
            if (type == EnumType.商品) Product = dataGrid1.SelectedItem as ELLADOR.Data.Table.ProductS;
            else CorS = dataGrid1.SelectedItem as ELLADOR.Data.Table.CorS;
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
