/*
 * Edits a warehouse or chain-store record in one window. Init loads the record, or creates a new
 * one, and chooses which fields to show; the Save button copies the fields back. Save inserts a
 * new record or updates an existing one, and keeps the window open when the database reports an
 * error.
 */
using System.Windows;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace StoreS
{
    /// <summary>
    /// 仓库与连锁门店资料
    /// </summary>
    public partial class MainWindow : Window
    {
        private ELLADOR.Data.Table.StoreS order;

        public MainWindow()
        {
            InitializeComponent();
            buttonSave.Click += (ss, ee) => Save();
        }

        /// <summary>
        /// obj 为 null 时按 tableText 新建仓库或连锁门店
        /// </summary>
        public void Init(ELLADOR.Data.Table.StoreS obj, DataTableText tableText)
        {
            // A null obj creates a new record whose flag comes from tableText; any tableText other
            // than 连锁门店 gives a 仓库.
            order = obj ?? new ELLADOR.Data.Table.StoreS() { Flag = tableText == DataTableText.连锁门店 ? ELLADOR.Data.Table.StoreS.EnumFlag.连锁门店 : ELLADOR.Data.Table.StoreS.EnumFlag.仓库 };
            bool shop = order.Flag == ELLADOR.Data.Table.StoreS.EnumFlag.连锁门店;
            Title = shop ? "连锁门店" : "仓库";
            // The shop flag field appears only for chain stores, and the default check box only
            // for warehouses.
            labelShopFlag.Visibility = textBoxShopFlag.Visibility = shop ? Visibility.Visible : Visibility.Collapsed;
            checkBoxIsDefault.Visibility = shop ? Visibility.Collapsed : Visibility.Visible;
            textBoxName.Text = order.Name;
            textBoxAddress.Text = order.Address;
            textBoxShopFlag.Text = order.ShopFlag;
            checkBoxIsDefault.IsChecked = order.IsDefault;
            textBoxNote.Text = order.Note;
        }

        private void Save()
        {
            // Name and shop flag are trimmed; address and note are saved as typed.
            order.Name = textBoxName.Text.Trim();
            order.Address = textBoxAddress.Text;
            order.ShopFlag = textBoxShopFlag.Text.Trim();
            order.IsDefault = checkBoxIsDefault.IsChecked == true;
            order.Note = textBoxNote.Text;
            // An Id of -1 marks a record not yet in the database, so it is inserted; any other Id
            // is updated.
            var result = order.Id == -1 ? order.Insert() : order.Update();
            // The window closes only on 操作成功; any other status is shown by name and the edits stay
            // open.
            if (result == DataTableS.EnumDatabaseStatus.操作成功) Close();
            else MessageWindow.Show(result.ToString());
        }
    }
}
