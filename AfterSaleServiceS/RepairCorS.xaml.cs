/*
 * Edits and completes a repair order for the customer side or the supplier side. Init chooses the
 * side from the table text and creates a new RepairS when none is given. It fills the controls
 * through InitOrder and only then wires the handlers in InitEvent. The product grid is bound to
 * pList, which holds the edited lines until Save copies them into the order. Save inserts or
 * updates, ShenHe calls the order's own ShenHe, and both close the window on success or show the
 * returned status otherwise.
 */
using DrateNo.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AfterSaleServiceS
{
    /// <summary>
    /// RepairCorS.xaml 的交互逻辑
    /// </summary>
    public partial class RepairCorS : Window
    {
        private DataTableText TableText;

        private ELLADOR.Data.Table.RepairS order = null;
        /// <summary>
        /// Working copy of the order's product lines; the grid edits this list, and the order
        /// receives it only in Save.
        /// </summary>
        private ObservableCollection<ELLADOR.Data.Table.ProductSInRepairS> pList = new ObservableCollection<ELLADOR.Data.Table.ProductSInRepairS>();
        public RepairCorS()
        {
            InitializeComponent();
        }

        public void Init(DataTableText tableText, ELLADOR.Data.Table.RepairS obj)
        {
            this.TableText = tableText;
            this.Title = tableText.ToString();
            switch (tableText)
            {
                case DataTableText.客户坏件取回:
                case DataTableText.客户坏件送修:
                    // The customer pair creates a new order with true and initializes corSinfo1
                    // the same way; the supplier pair below uses false.
                    this.order = obj ?? new ELLADOR.Data.Table.RepairS(true);
                    this.corSinfo1.Init(true);
                    break;
                case DataTableText.供应商坏件返回:
                case DataTableText.供应商坏件送修:
                    this.order = obj ?? new ELLADOR.Data.Table.RepairS(false);
                    this.corSinfo1.Init(false);
                    this.groupBoxShenHe.Header = "供应商坏件返回";
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
            // InitOrder later overwrites this with the order's StartDateTime.
            this.dateTimePickerSongXiu.Value = DateTime.Now;
            this.dataGridObject.ItemsSource = this.pList;
            InitOrder();
            InitEvent();
        }
        private void InitOrder()
        {
            // Orders already in 客户坏件取回 or 供应商坏件返回 are read-only here: groupBoxShenHe and saving
            // are disabled, and the stored end date is shown instead of today.
            if (this.order.Enable == ELLADOR.Data.Table.RepairS.EnumEnable.客户坏件取回 || this.order.Enable == ELLADOR.Data.Table.RepairS.EnumEnable.供应商坏件返回)
            {
                this.groupBoxShenHe.IsEnabled = false;
                this.buttonSave.IsEnabled = false;
                this.dateTimePickerQuHui.Value = this.order.EndDateTime;
            }
            else this.dateTimePickerQuHui.Value = DateTime.Now;

            this.textBoxNote.Text = this.order.Note;
            this.dateTimePickerSongXiu.Value = this.order.StartDateTime;
            this.doubleUpDownKeHuFeiYong.Value = this.order.Money;
            this.corSinfo1.SelectedObjectId = this.order.CorSId;
            // Lines are appended to pList, which is already the grid's ItemsSource, so they appear
            // without a rebind.
            foreach (var product in this.order.ProductInRepairSList)
                this.pList.Add(product);
        }
        private void InitEvent()
        {
            this.buttonSave.Click += (ss, ee) => Save();
            this.buttonPrint.Click += (ss, ee) => DrateNo.Utility.Print.PrintForm.ShowPrint(this.order, this.TableText, @"售后\返修单.frx");
            this.buttonShenHe.Click += (ss, ee) => ShenHe();
            this.dataGridObject.MouseDoubleClick += (ss, ee) => SelectedProducts(ee);
            this.dataGridObject.CellEditEnding += (ss, ee) => CheckCellEditValue(ee);
            this.dataGridObject.KeyDown += (ss, ee) =>
            {
                if (ee.Key == Key.Delete)
                {
                    // Delete removes only the selected line from pList; the order keeps its old
                    // lines unless Save runs.
                    if (this.dataGridObject.SelectedItem != null)
                        this.pList.Remove((ELLADOR.Data.Table.ProductSInRepairS)this.dataGridObject.SelectedItem);
                }
            };
        }

        private void SelectedProducts(MouseButtonEventArgs ee)
        {
            // A double-click whose source is a TextBlock, such as existing cell text, opens no
            // picker.
            if (ee.OriginalSource is TextBlock) return;
            var gp = new ProductS.GetProductS();
            gp.Init(ProductS.GetProductS.EnumProductS.单选, null);
            var position = this.PointToScreen(Mouse.GetPosition(ee.Source as FrameworkElement));
            gp.Left = position.X;
            gp.Top = position.Y;
            gp.ShowDialog();
            if (gp.Selected == null) return;

            IEnumerable<AfterSaleServiceSUtility.SaleRecord> saleRecords = null;
            // When FanXiuHasSale is on, sale records for the id selected in corSinfo1 are loaded
            // once for all picked products.
            if (ELLADOR.Data.Table.SysConfig.SysConfigParams.FanXiuHasSale)
                saleRecords = AfterSaleServiceSUtility.SaleRecord.GetList(corSinfo1.SelectedObjectId);

            foreach (var product in gp.Selected)
            {
                var doit = true;
                // Products are matched by Name only. For example, picking "A" when the records
                // hold only "B" asks the user, and No skips that product.
                if (saleRecords != null)
                    if (saleRecords.Count(f => f.Name == product.Name) == 0)
                        if (DrateNo.Utility.MessageWindow.Show("", "没有'" + product.Name + "'的销售记录,是否继续?",
                            MessageBoxButton.YesNo) == MessageBoxResult.No)
                            doit = false;
                if (doit)
                    this.pList.Add(new ELLADOR.Data.Table.ProductSInRepairS() { ProductSId = product.Id, _ProductSName = product.Name });
            }
        }

        private void CheckCellEditValue(DataGridCellEditEndingEventArgs ee)
        {
            var textBox = ee.EditingElement as TextBox;
            if (textBox == null)
                return;

            // The bound property path identifies the edited column; only Quantity is checked, and
            // other columns keep any input.
            string bindingPath = ((System.Windows.Data.Binding)((DataGridTextColumn)ee.Column).Binding).Path.Path;
            double value = 0;
            switch (bindingPath)
            {
                case "Quantity":
                    // Text that is not a number, or a value of zero or less, is undone, so "abc"
                    // or "0" revert while "2.5" stays.
                    if (!double.TryParse(textBox.Text, out value)) textBox.Undo();
                    else if (value <= 0) textBox.Undo();
                    break;
            }
        }

        private void Save()
        {
            // Disabled first so a second click cannot save twice; a failed save enables it again so
            // the form can be corrected.
            this.buttonSave.IsEnabled = false;

            this.order.CorSId = this.corSinfo1.SelectedObjectId;
            this.order.StartDateTime = this.dateTimePickerSongXiu.Value ?? this.order.StartDateTime;
            this.order.Note = this.textBoxNote.Text;
            // The order gets a new list built from pList, so later grid edits do not reach it.
            this.order.ProductInRepairSList = this.pList.ToList();

            var result = ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus.操作成功;
            // An Id of -1 marks an order not yet stored, so it is inserted; any other Id is
            // updated.
            if (this.order.Id == -1) result = this.order.Insert();
            else result = this.order.Update();
            if (result == ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus.操作成功) Close();
            else
            {
                DrateNo.Utility.MessageWindow.Show(result.ToString());
                this.buttonSave.IsEnabled = true;
            }
        }

        private void ShenHe()
        {
            // The end date is taken as is from the picker, which InitOrder set to today or to the
            // stored end date.
            this.order.EndDateTime = this.dateTimePickerQuHui.Value;
            // An empty fee box completes the order without a fee.
            this.order.Money = this.doubleUpDownKeHuFeiYong.Value ?? 0;
            var result = this.order.ShenHe();
            if (result == ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus.操作成功) Close();
            else DrateNo.Utility.MessageWindow.Show(result.ToString());
        }
    }
}
