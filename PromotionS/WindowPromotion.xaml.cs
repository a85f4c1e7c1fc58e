/*
 * Editing window for one promotion record, kept in order; Init must run before any button, since
 * all of them act on order. Init loads the record into the controls, the two product buttons fill
 * the gift list and the product list, and Save or void writes through the record's Insert or
 * ZuoFei. The way chosen in comboBoxFlag decides what FlagValue holds. For 赠送 it is a comma list
 * of gift product ids; otherwise it is a number from doubleUpDownZengSong, whose range
 * ZengSongValueProperty sets. Product lists become comma-separated id strings on save, and GetList
 * turns them back into products on load.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Collections.ObjectModel;
using DrateNo.Utility;
using ELLADOR.Data.Table;
using DrateNo.Plugins;

namespace PromotionS {
    public partial class WindowPromotion : Window {

        ELLADOR.Data.Table.PromotionS order = null;
        public WindowPromotion() {
            InitializeComponent();
            InitVar();
            InitEvent();
        }
        /// <summary>
        /// A null record is replaced by a new PromotionS, so the window can create a promotion.
        /// </summary>
        public void Init(ELLADOR.Data.Table.PromotionS order) {
            this.order = order ?? new ELLADOR.Data.Table.PromotionS();
            InitOrder();
        }
        /// <summary>
        /// 初始化订单信息
        /// </summary>
        void InitOrder() {
            // A record with Id -1 counts as new and keeps only Save enabled. Any other Id keeps
            // only the void button enabled.
            this.textBoxName.Text = order.Name;
            this.dateTimePickerStart.Value = order.StartDateTime;
            this.dateTimePickerEnd.Value = order.EndDateTime;
            this.doubleUpDownMoneyMin.Value = order.MoneyMin;
            this.doubleUpDownMoneyMax.Value = order.MoneyMax;
            // The way is shown by its enum name, which matches one of the names InitVar puts in
            // the combo box.
            this.comboBoxFlag.Text = order.Flag.ToString();
            if (order.Flag != ELLADOR.Data.Table.PromotionS.EnumFlag.赠送) {
                double value = 0;
                // For ways other than 赠送, FlagValue is read as a number. For example, "0.85" gives
                // 0.85, and text that fails to parse shows 0.
                double.TryParse(order.FlagValue, out value);
                this.doubleUpDownZengSong.Value = value;
            }
            else
                this.listBoxZengSong.ItemsSource = GetList(order.FlagValue);
            // VipList is used directly as the selected value of the member list, whose values are
            // each category's Id.
            this.checkListBoxVip.SelectedValue = order.VipList;
            this.textBoxNote.Text = order.Note;
            this.listBoxProductSIdList.ItemsSource = GetList(order.ProductSIdList);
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
            this.checkListBoxVip.DisplayMemberPath = "Name";
            this.checkListBoxVip.ValueMemberPath = "Id";
            // Member categories fill the check list and are shown by Name. The array passed holds
            // one default EnumEnable.
            this.checkListBoxVip.ItemsSource = UniqueS.GetList(UniqueS.EnumFlag.会员分类, new UniqueS.EnumEnable[1]);
            this.listBoxZengSong.DisplayMemberPath = "Name";
            this.listBoxProductSIdList.DisplayMemberPath = "Name";
            // The combo box lists the enum names, so SaveOrder can parse its Text back with
            // Enum.Parse.
            this.comboBoxFlag.ItemsSource = Enum.GetNames(typeof(ELLADOR.Data.Table.PromotionS.EnumFlag));
        }
        /// <summary>
        /// 初始化事件
        /// </summary>
        void InitEvent() {
            this.buttonZengSong.Click += (ss, ee) => { SelectZengSong(); };
            this.buttonProduct.Click += (ss, ee) => { SelectProductS(); };
            this.buttonSave.Click += (ss, ee) => { SaveOrder(); };
            this.buttonZuoFei.Click += (ss, ee) => { ZuoFeiOrder(); };
            // A change in either the amount or the way re-applies the amount box's range.
            this.doubleUpDownZengSong.ValueChanged += (ss, ee) => {
                ZengSongValueProperty();
            };
            this.comboBoxFlag.SelectionChanged += (ss, ee) => {
                ZengSongValueProperty();
            };
        }
        /// <summary>
        /// 赠送价值属性切换
        /// </summary>
        void ZengSongValueProperty() {
            // Under 折扣 the value is kept between 0.01 and 1 in steps of 0.01, for example 0.85.
            // Other ways allow any amount from 0 in whole steps. This runs when the value or the way
            // changes; the selected item is read, as Text still holds the old way while it changes.
            if ((this.comboBoxFlag.SelectedItem as string) == ELLADOR.Data.Table.PromotionS.EnumFlag.折扣.ToString()) {
                this.doubleUpDownZengSong.Minimum = 0.01;
                this.doubleUpDownZengSong.Increment = 0.01;
                this.doubleUpDownZengSong.Maximum = 1;
            }
            else {
                this.doubleUpDownZengSong.Minimum = 0;
                this.doubleUpDownZengSong.Increment = 1;
                this.doubleUpDownZengSong.Maximum = double.MaxValue;
            }
        }
        /// 选择赠送商品
        void SelectZengSong() {
            ProductS.GetProductS getProductS = new ProductS.GetProductS();
            getProductS.Init(ProductS.GetProductS.EnumProductS.可销售商品, null);
            getProductS.ShowDialog();
            // The modal dialog has closed here, so the gifts picked replace the gift list.
            this.listBoxZengSong.ItemsSource = getProductS.Selected;
        }
        /// <summary>
        /// 选择商品
        /// </summary>
        void SelectProductS() {
            ProductS.GetProductS getProductS = new ProductS.GetProductS();
            getProductS.Init(ProductS.GetProductS.EnumProductS.可销售商品, null);
            getProductS.ShowDialog();
            // The products picked replace the product list.
            this.listBoxProductSIdList.ItemsSource = getProductS.Selected;
        }
        /// <summary>
        /// 保存订单
        /// </summary>
        void SaveOrder() {
            Debug.Assert(this.order != null);
            // A cleared date or amount box is refused with a message before the casts below.
            if (this.dateTimePickerStart.Value == null || this.dateTimePickerEnd.Value == null || this.doubleUpDownMoneyMin.Value == null || this.doubleUpDownMoneyMax.Value == null
                || (this.doubleUpDownZengSong.Value == null && this.comboBoxFlag.Text != ELLADOR.Data.Table.PromotionS.EnumFlag.赠送.ToString())) {
                MessageWindow.Show(DataTableS.EnumDatabaseStatus.数据字段验证不通过.ToString());
                return;
            }
            order.Name = this.textBoxName.Text;
            order.StartDateTime = (DateTime)this.dateTimePickerStart.Value;
            order.EndDateTime = (DateTime)this.dateTimePickerEnd.Value;
            order.MoneyMin = (double)this.doubleUpDownMoneyMin.Value;
            order.MoneyMax = (double)this.doubleUpDownMoneyMax.Value;
            // Text is one of the enum names set in InitVar, so it parses back to the way chosen.
            order.Flag = (ELLADOR.Data.Table.PromotionS.EnumFlag)Enum.Parse(typeof(ELLADOR.Data.Table.PromotionS.EnumFlag), this.comboBoxFlag.Text);
            // Gift ids are joined with commas and the trailing comma is dropped, so ids 3 and 7
            // give "3,7". If no gifts are listed, FlagValue keeps its earlier value.
            if (this.comboBoxFlag.Text == ELLADOR.Data.Table.PromotionS.EnumFlag.赠送.ToString()) {
                if (this.listBoxZengSong.HasItems) {
                    StringBuilder builder = new StringBuilder();
                    foreach (ELLADOR.Data.Table.ProductS product in this.listBoxZengSong.ItemsSource) {
                        builder.Append(product.Id + ",");
                    }
                    order.FlagValue = builder.Remove(builder.Length - 1, 1).ToString();
                }
            }
            else
                order.FlagValue = ((double)(this.doubleUpDownZengSong.Value)).ToString();
            // The member categories checked are stored as the list's selected value, unchanged.
            order.VipList = this.checkListBoxVip.SelectedValue;
            order.Note = this.textBoxNote.Text;
            if (this.listBoxProductSIdList.HasItems) {
                StringBuilder builder = new StringBuilder();
                foreach (ELLADOR.Data.Table.ProductS product in this.listBoxProductSIdList.ItemsSource) {
                    builder.Append(product.Id + ",");
                }
                // Joined the same way as the gift ids. With no products listed, ProductSIdList
                // keeps its earlier value.
                order.ProductSIdList = builder.Remove(builder.Length - 1, 1).ToString();
            }
            // Unlike the coupon window, Insert takes no number range. Only 操作成功 closes the window.
            DataTableS.EnumDatabaseStatus status = order.Insert();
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
            var status = order.ZuoFei();
            if (status == DataTableS.EnumDatabaseStatus.操作成功)
                this.Close();
            else
                MessageWindow.Show(status.ToString());
        }
        /// <summary>
        /// 获取一个产品列表
        /// </summary>
        ObservableCollection<ELLADOR.Data.Table.ProductS> GetList(string idString) {
            // A null or empty id string gives null, which leaves the list box empty. Pieces that
            // do not parse as long are skipped, so "3,x,7" looks up products 3 and 7.
            if (string.IsNullOrEmpty(idString))
                return null;
            List<long> list = new List<long>();
            foreach (string value in idString.Split(',')) {
                long id = 0;
                if (long.TryParse(value, out id))
                    list.Add(id);
            }
            return ELLADOR.Data.Table.ProductS.GetListInStoreSById(null, list.ToArray());
        }
    }
}
