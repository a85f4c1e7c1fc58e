/*
 * Edits one project record in a window: Init takes the project (or a new one when given null),
 * fills the form and goods grid from it, and sets which buttons work for its current Enable state.
 * Init must be called before the window is shown, and its steps run in a fixed order: defaults
 * first, then the project's values over them, then the event handlers. Buttons either save the
 * form back into the project (Insert or Update) or move it to its next Enable state through
 * UpdateOrderTo. The window closes only when the database status is 操作成功. On any other status it
 * shows that status.
 */
using DrateNo.Utility;
using DrateNo.Utility.IO;
using ELLADOR.Data.Table;
using ProductS;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ProjectS
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        #region[Var]
        /// <summary>
        /// The project being edited; it stays null until Init runs, and every handler reads or
        /// writes it.
        /// </summary>
        ELLADOR.Data.Table.ProjectS order = null;
        #endregion

        #region[Init]
        /// <summary>
        /// InitVar must run before InitOrder so a saved project's OrderDateTime replaces today's
        /// date rather than the reverse.
        /// </summary>
        public void Init(ELLADOR.Data.Table.ProjectS obj)
        {
            order = obj == null ? new ELLADOR.Data.Table.ProjectS() : obj;
            InitVar();
            InitOrder();
            InitEvent();
            textBoxName.Focus();
        }
        private void InitVar()
        {
            dataGridExt1.ShowBodyMenu = true;
            datePickerOrderDate.SelectedDate = DateTime.Now;
            corSelect1.Init(true);
        }
        private void InitOrder()
        {
            // Id -1 marks an unsaved project; it keeps the defaults from InitVar (today's date,
            // empty fields, an empty goods list bound to the grid); the buttons below are set for it too.
            dataGridExt1.ItemsSource = order.ProductSList;
            if (order.Id != -1)
            {
                textBoxName.Text = order.Name;
                corSelect1.SelectedObjectId = order.CorSId;
                doubleUpDownMoney.Value = order.Money;
                textBoxOrderNO.Text = order.OrderNO;
                datePickerOrderDate.SelectedDate = order.OrderDateTime;
            }
            // The delete button starts hidden on every load and is shown only by the total
            // mismatch check below.
            buttonDelete.Visibility = Visibility.Hidden;
            switch (order.Enable)
            {
                case ELLADOR.Data.Table.ProjectS.EnumEnable.正常开启:
                    if (order.Id != -1)
                        labelDataTime.Content = "实施日期:";
                    // For example, goods summing to 300 against a Money of 250 shows the warning
                    // and reveals the delete button.
                    if (order.ProductSList.Sum(f => f._Sum) != order.Money)
                    {
                        MessageWindow.Show("项目总价与商品清单合计不一致.");
                        buttonDelete.Visibility = Visibility.Visible;
                    }
                    break;
                case ELLADOR.Data.Table.ProjectS.EnumEnable.已完工:
                    labelDataTime.Content = "完工日期:";
                    break;
            }

            #region[Button]
            // The enabled buttons form a chain: 正常开启 to 已完工 (only once saved), 已完工 to 已验收 after
            // confirmation, 已验收 to 已结项. 作废 is allowed from 正常开启 or 已完工 only.
            buttonSave.IsEnabled = order.Enable == ELLADOR.Data.Table.ProjectS.EnumEnable.正常开启;
            buttonShiShi.IsEnabled = order.Enable == ELLADOR.Data.Table.ProjectS.EnumEnable.正常开启 && order.Id != -1;
            buttonWanGong.IsEnabled = order.Enable == ELLADOR.Data.Table.ProjectS.EnumEnable.已完工;
            buttonYanShou.IsEnabled = order.Enable == ELLADOR.Data.Table.ProjectS.EnumEnable.已验收;
            buttonZuoFei.IsEnabled = order.Enable == ELLADOR.Data.Table.ProjectS.EnumEnable.正常开启 || order.Enable == ELLADOR.Data.Table.ProjectS.EnumEnable.已完工;
            #endregion
        }
        private void InitEvent()
        {
            // A double-click anywhere on the grid opens the goods picker, not just a click on a
            // row.
            dataGridExt1.MouseDoubleClick += (ss, ee) => SelectProductS();
            buttonSave.Click += (ss, ee) => Save();
            buttonShiShi.Click += (ss, ee) => UpdateOrderTo(ELLADOR.Data.Table.ProjectS.EnumEnable.已完工);
            buttonWanGong.Click += (ss, ee) => WanGong();
            buttonYanShou.Click += (ss, ee) => UpdateOrderTo(ELLADOR.Data.Table.ProjectS.EnumEnable.已结项);
            buttonZuoFei.Click += (ss, ee) => ZuoFei();
            buttonExport.Click += (ss, ee) => Export();
            buttonDelete.Click += (ss, ee) => Delete();
        }
        #endregion

        #region[Ect]
        private void Delete()
        {
            // The window closes right after the call; Delete's result is not checked.
            order.Delete();
            Close();
        }
        private void Export()
        {
            FileTools fileTools = new FileTools();
            fileTools.ExportDataGridToFile(dataGridExt1, string.Empty);
        }

        /// <summary>
        /// The picker is modal, so Selected is read only after it closes. Each chosen product
        /// becomes a new row with its id, brand, model and name copied. Rows already in the list
        /// are not checked, so picking a product twice adds two rows.
        /// </summary>
        private void SelectProductS()
        {
            ProductS.GetProductS getProductS = new ProductS.GetProductS();
            getProductS.Init(GetProductS.EnumProductS.可销售商品, null);
            getProductS.ShowDialog();

            ProductSInProjectS obj;
            foreach (ELLADOR.Data.Table.ProductS product in getProductS.Selected)
            {
                obj = new ELLADOR.Data.Table.ProductSInProjectS();
                obj.ProductSId = product.Id;
                obj._ProductSBrand = product._BrandName;
                obj._ProductSModel = product.Model;
                obj._ProductSName = product.Name;
                order.ProductSList.Add(obj);
            }
        }
        private void WanGong()
        {
            if (MessageWindow.Show("操作不可逆", "完工后不能再添加任务,确定继续?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                UpdateOrderTo(ELLADOR.Data.Table.ProjectS.EnumEnable.已验收);
        }
        private void ZuoFei()
        {
            if (MessageWindow.Show("操作不可逆", "项目作废将导致其相关的任务和反馈被作废,确定继续?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                UpdateOrderTo(ELLADOR.Data.Table.ProjectS.EnumEnable.已作废);
        }
        #endregion

        #region[Save/Update]
        private void Save()
        {
            // Both the money box and the date picker must hold a value, since Nullable.Value
            // throws when empty.
            order.Money = doubleUpDownMoney.Value.Value;
            order.Name = textBoxName.Text;
            order.CorSId = corSelect1.SelectedObjectId;
            order.OrderNO = textBoxOrderNO.Text;
            order.OrderDateTime = datePickerOrderDate.SelectedDate.Value;

            // New projects are inserted and existing ones updated; the window closes only on 操作成功
            // and otherwise shows the status name.
            DataTableS.EnumDatabaseStatus status = order.Id == -1 ? order.Insert() : order.Update();
            if (status == DataTableS.EnumDatabaseStatus.操作成功)
                Close();
            else
                MessageBox.Show(status.ToString());
        }
        private void UpdateOrderTo(ELLADOR.Data.Table.ProjectS.EnumEnable enable)
        {
            // The picker date is stored as StartDateTime when leaving 正常开启 and as EndDateTime when
            // leaving 已完工, matching the label InitOrder set. From other states no date is
            // recorded.
            switch (order.Enable)
            {
                case ELLADOR.Data.Table.ProjectS.EnumEnable.正常开启:
                    order.StartDateTime = datePickerOrderDate.SelectedDate.Value;
                    break;
                case ELLADOR.Data.Table.ProjectS.EnumEnable.已完工:
                    order.EndDateTime = datePickerOrderDate.SelectedDate.Value;
                    break;
            }

            // The project is moved straight to the target state; which transitions are valid is
            // enforced only by which buttons InitOrder enabled.
            DataTableS.EnumDatabaseStatus status = order.UpdateTo(enable);
            if (status == DataTableS.EnumDatabaseStatus.操作成功)
                Close();
            else
                MessageBox.Show(status.ToString());
        }
        #endregion
    }


}
