/*
 * Lists product stock in/out records for a date range, one store selection and an optional product
 * set. Product ids are picked in a separate dialog and kept in a field until the OK button reads
 * them, and the grid's chart is hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ELLADOR.Data.Table;
using System.Windows.Media.Effects;
using static ProductS.GetProductS;
using System.ComponentModel;
using ProductS.OtherWindow;
using DrateNo.Utility;

namespace ReportS
{
    /// <summary>
    /// 商品出入库明细表.xaml 的交互逻辑
    /// </summary>
    public partial class 商品出入库明细表 : Window
    {

        /// <summary>
        /// Stays null until the product button is clicked. FillData passes it unchanged, including
        /// when it is null.
        /// </summary>
        long[] productS = null;

        public 商品出入库明细表()
        {
            this.InitializeComponent();
             // In the XAML designer the window stops here, so no shared lists are read and no
             // handlers are attached.
             if (DesignerProperties.GetIsInDesignMode(this)) return;
            this.InitVar();
            this.InitEvent();
        }

        public void InitVar()
        {
            this.checkComboBoxStoreS.DisplayMemberPath = "Name";
            this.checkComboBoxStoreS.ValueMemberPath = "Id";
            this.checkComboBoxStoreS.ItemsSource = MainWindow.allStoreS;
            this.uCdataGrid1.HideChart = true;
        }

        private void InitEvent()
        {
            // Each click replaces the earlier selection with the dialog's result, chosen from all
            // products (EnumProductS.全部).
            this.buttonProductS.Click += (ss, ee) => this.productS = MainWindow.GetProductSId(EnumProductS.全部);
            this.buttonOK.Click += (ss, ee) => this.FillData();
        }

        private void FillData()
        {
            // The store selection is reduced to a single 64-bit id, and only records whose state
            // is 启用 are listed.
            var productSIOs = ELLADOR.Data.Table.ProductSIO.GetList(this.uCDateTime1.StartDateTime, this.uCDateTime1.EndDateTime, null, NormalUtility.FormatStringToInt64(checkComboBoxStoreS.SelectedValue), this.productS, ELLADOR.Data.Table.ProductSIO.EnumEnable.启用);
            uCdataGrid1.Init(DataTableText.商品出入库明细表, productSIOs);
        }
    }
}
