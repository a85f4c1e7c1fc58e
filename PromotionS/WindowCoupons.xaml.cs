/*
 * Editing window for one coupon record, kept in order. Init fills the controls from the record,
 * and the product button lets the user pick products. Save or void then writes through the
 * record's own Insert or ZuoFei, passing the start and end numbers typed in. Init must run before
 * either button is clicked, since both act on order. Success closes the window; any other status
 * is shown as a message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using DrateNo.Utility;
using ELLADOR.Data.Table;
using DrateNo.Plugins;

namespace PromotionS {
    public partial class WindowCoupons : Window {

        CouponsS order = null;
        public WindowCoupons() {
            InitializeComponent();
            InitVar();
            InitEvent();
        }
        /// <summary>
        /// A null record is replaced by a fresh CouponsS, so the same window can create a coupon.
        /// </summary>
        public void Init(CouponsS order) {
            this.order = order ?? new CouponsS();
            InitOrder();
        }
        /// <summary>
        /// 初始化订单信息
        /// </summary>
        void InitOrder() {
            // A record with Id -1 counts as new and keeps only Save enabled. Any other Id keeps
            // only the void button enabled.
            this.textBoxName.Text = order.Name;
            this.doubleUpDownMoney.Value = order.Money;
            this.dateTimePickerStart.Value = order.StartDateTime;
            this.dateTimePickerEnd.Value = order.EndDateTime;
            // Both number boxes start with the same OrderNO. Insert and ZuoFei later read them as
            // a start and an end number.
            this.textBoxNOStart.Text = order.OrderNO;
            this.textBoxNOEnd.Text = order.OrderNO;
            this.textBoxNote.Text = order.Note;
            this.checkBoxJiFen.IsChecked = order.IsScore;
            //新增加订单
            if (order.Id == -1)
                this.buttonZuoFei.IsEnabled = false;
            else
                this.buttonSave.IsEnabled = false;
        }
        /// <summary>
        /// 初始化变量
        /// </summary>
        void InitVar() {
            this.listBoxProductSIdList.DisplayMemberPath = "Name";
        }
        /// <summary>
        /// 初始化事件
        /// </summary>
        void InitEvent() {
            this.buttonProduct.Click += (ss, ee) => { SelectProductS(); };
            this.buttonSave.Click += (ss, ee) => { SaveOrder(); };
            this.buttonZuoFei.Click += (ss, ee) => { ZuoFeiOrder(); };
        }
        /// <summary>
        /// 选择商品
        /// </summary>
        void SelectProductS() {
            ProductS.GetProductS getProductS = new ProductS.GetProductS();
            getProductS.Init(ProductS.GetProductS.EnumProductS.可销售商品, null);
            getProductS.ShowDialog();
            // The modal dialog has closed by this point, so Selected holds the final pick. It
            // replaces the list, which shows each product's Name.
            this.listBoxProductSIdList.ItemsSource = getProductS.Selected;
        }
        /// <summary>
        /// 保存订单
        /// </summary>
        void SaveOrder() {
            Debug.Assert(this.order != null);
            order.Name = this.textBoxName.Text;
            order.Money = (double)this.doubleUpDownMoney.Value;
            order.Note = this.textBoxNote.Text;
            order.StartDateTime = (DateTime)this.dateTimePickerStart.Value;
            order.EndDateTime = (DateTime)this.dateTimePickerEnd.Value;
            order.IsScore = this.checkBoxJiFen.IsChecked == true;
            // Product ids are joined with commas and the trailing comma is removed, so ids 3 and 7
            // give "3,7". If no products are listed, ProductSIdList keeps its earlier value.
            if (this.listBoxProductSIdList.HasItems) {
                StringBuilder builder = new StringBuilder();
                foreach (ELLADOR.Data.Table.ProductS product in this.listBoxProductSIdList.ItemsSource) {
                    builder.Append(product.Id + ",");
                }
                order.ProductSIdList = builder.Remove(builder.Length - 1, 1).ToString();
            }
            // Insert takes the typed start and end numbers and returns a status. Only 操作成功 closes
            // the window.
            DataTableS.EnumDatabaseStatus status = order.Insert(this.textBoxNOStart.Text, this.textBoxNOEnd.Text);
            if (status == DataTableS.EnumDatabaseStatus.操作成功)
                this.Close();
            else
                MessageWindow.Show(status.ToString());
        }
        /// <summary>
        /// 作废订单
        /// </summary>
        void ZuoFeiOrder() {
            Debug.Assert(this.order != null);
            var status = order.ZuoFei(this.textBoxNOStart.Text, this.textBoxNOEnd.Text);
            if (status == DataTableS.EnumDatabaseStatus.操作成功)
                this.Close();
            else
                MessageWindow.Show(status.ToString());
        }
    }
}
