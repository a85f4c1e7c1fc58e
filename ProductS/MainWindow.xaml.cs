/*
 * Opens a product or bill-of-materials record for editing. Init takes an existing record, or
 * builds a new one when given null, fills the lookup lists and binds the record to the form. Save
 * then inserts or updates that same object. Init must run before any button is clicked, because it
 * attaches the click handlers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;

namespace ProductS
{
    using ELLADOR.Data.Table;

    /// <summary>
    /// 商品资料（含物料清单）的编辑窗口
    /// </summary>
    public partial class MainWindow : Window
    {
        private ProductS productS = null;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 打开商品；productS 为 null 时新建，isWuLiao 为新建的是否物料清单
        /// </summary>
        public void Init(ProductS productS, bool isWuLiao = false)
        {
            // isWuLiao only matters for a new record; an existing record keeps its own IsWuLiao.
            this.productS = productS ?? new ProductS() { IsWuLiao = isWuLiao };
            this.Title = (this.productS.Id == -1 ? "新建" : "编辑") + (this.productS.IsWuLiao ? "物料清单" : "商品");

            uCGroupS1.Init(GroupS.EnumFlag.商品分类);
            comboBoxUnit.ItemsSource = UniqueS.GetList(UniqueS.EnumFlag.计量单位, UniqueS.EnumEnable.普通);
            comboBoxBrand.ItemsSource = UniqueS.GetList(UniqueS.EnumFlag.品牌, UniqueS.EnumEnable.普通);
            comboBoxPlace.ItemsSource = UniqueS.GetList(UniqueS.EnumFlag.产地, UniqueS.EnumEnable.普通);
            // The 0 entry sets no flag bits, shown as both purchasable and sellable.
            comboBoxFlag.ItemsSource = new List<KeyValuePair<string, ProductS.EnumFlag>> {
                new KeyValuePair<string, ProductS.EnumFlag>("可采购可销售", 0),
                new KeyValuePair<string, ProductS.EnumFlag>("可销售", ProductS.EnumFlag.可销售),
                new KeyValuePair<string, ProductS.EnumFlag>("可采购", ProductS.EnumFlag.可采购),
                new KeyValuePair<string, ProductS.EnumFlag>("免库存", ProductS.EnumFlag.免库存) };
            this.DataContext = this.productS;

            //物料清单的组成商品
            if (this.productS.IsWuLiao)
            {
                // A new list is created when missing, so components added in the grid go straight
                // into the record's own collection.
                if (this.productS._WuLiaoQingDan == null) this.productS._WuLiaoQingDan = new ObservableCollection<ProductS>();
                productSListInfo1.Visibility = Visibility.Visible;
                productSListInfo1.MustHasStoreS = false;
                productSListInfo1.SetProductSType = GetProductS.EnumProductS.全部;
                productSListInfo1.Init(DrateNoConfig.UserConfig.GetUserUIparams(DataTableText.物料清单商品编辑));
                productSListInfo1.ItemsSource = this.productS._WuLiaoQingDan;
            }

            // Stock settings need a saved record; Id -1 marks one not yet saved.
            buttonStoreS.IsEnabled = this.productS.Id != -1;
            buttonStoreS.Click += (ss, ee) => new OtherWindow.StoreSPropertyWindow().Init(this.productS, this);
            buttonSave.Click += (ss, ee) => Save();
            buttonClose.Click += (ss, ee) => Close();
        }

        private void Save()
        {
            // If the save fails, the status name is shown and the window stays open with the
            // entered data.
            var status = productS.Id == -1 ? productS.Insert() : productS.Update();
            if (status != DataTableS.EnumDatabaseStatus.操作成功)
            {
                MessageWindow.Show(status.ToString());
                return;
            }
            Close();
        }
    }
}
