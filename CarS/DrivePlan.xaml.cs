/*
 * Edits one CarDriveS order in a window. Init stores the order, lets InitOrderIsZuLin lock, hide
 * and relabel controls from the order's Id, its Enable and the UseCarRentS setting, and then fills
 * the controls from the order. The constructor wires handlers: car or rent-type changes refresh
 * the amount through ChangRentValue, and OK runs Save. Save checks input with Verify, copies the
 * controls back into the shared orderS field, and then inserts (Id -1), updates, or records a
 * return through RuZhang. Init must run before the window is used, since Save and the customer
 * button read orderS.
 */
using System.Diagnostics;
using System.Windows;

namespace CarS
{
    /// <summary>
    /// DrivePlan.xaml 的交互逻辑
    /// </summary>
    public partial class DrivePlan : Window
    {
        /// <summary>
        /// Order being edited, null until Init sets it. The customer button and Save write into
        /// this same object before it is stored.
        /// </summary>
        private ELLADOR.Data.Table.CarDriveS orderS = null;

        public DrivePlan()
        {
            InitializeComponent();
            // Handlers are attached before Init runs, so selections made while Init fills the
            // controls can already trigger ChangRentValue.
            InitEvent();
        }
        public void Init(ELLADOR.Data.Table.CarDriveS drive)
        {
            // A null order is caught only by this debug assertion; release builds go on and fail
            // later.
            Debug.Assert(null != drive);
            orderS = drive;

            // Runs before the values are filled, so comboBoxZuLinType already holds its flag items
            // when the order's Flag is selected below.
            InitOrderIsZuLin();

            #region 整理初始化值
            // Every amount and mileage box uses the configured decimals; for example,
            // DecimalPlaces 2 gives the format F2.
            doubleUpDownMoney.FormatString = doubleUpDownMileageStart.FormatString = doubleUpDownMileageEnd.FormatString = doubleUpDownDeposit.FormatString = "F" + ELLADOR.Data.Table.SysConfig.SysConfigParams.DecimalPlaces;
            // Items are objects displayed by Name, and SelectedValue yields their Id, which Save
            // casts to long.
            comboBoxCar.DisplayMemberPath = "Name";
            comboBoxCar.SelectedValuePath = "Id";
            comboBoxOperator.DisplayMemberPath = "Name";
            comboBoxOperator.SelectedValuePath = "Id";

            // A new order in 登记受理 state may pick cars that are planned, idle, out or in repair;
            // any other new order offers only planned cars. Saved orders list only their own car
            // and operator.
            if (-1 == orderS.Id)
            {
                if (ELLADOR.Data.Table.CarDriveS.EnumEnable.登记受理 == orderS.Enable)
                    comboBoxCar.ItemsSource = ELLADOR.Data.Table.CarS.GetList(ELLADOR.Data.Table.CarS.EnumEnable.Plan, ELLADOR.Data.Table.CarS.EnumEnable.Init, ELLADOR.Data.Table.CarS.EnumEnable.Drive, ELLADOR.Data.Table.CarS.EnumEnable.Repair);
                else
                    comboBoxCar.ItemsSource = ELLADOR.Data.Table.CarS.GetList(ELLADOR.Data.Table.CarS.EnumEnable.Plan);
                comboBoxOperator.ItemsSource = ELLADOR.Data.Table.UserS.GetList(ELLADOR.Data.Table.UserS.EnumEnable.启用, ELLADOR.Data.Table.UserS.EnumFlag.系统管理用户);
            }
            else
            {
                // A saved order gets its own car and operator as the only items, so neither can be
                // switched to another record.
                comboBoxCar.Items.Add(ELLADOR.Data.Table.CarS.GetObject(orderS.CarSId));
                comboBoxOperator.Items.Add(ELLADOR.Data.Table.UserS.GetObject(orderS.OperatorerSId));
            }

            comboBoxCar.Text = orderS._CarName;
            comboBoxOperator.Text = orderS._OperatorerSName;
            textBoxCustomerSCode.Text = orderS._CorSName;
            textBoxNote.Text = orderS.Note;
            dateTimePickerStart.Value = orderS.DateStart;
            dateTimePickerPlan.Value = orderS.DatePlan;
            // With no return date yet, the end date starts at the planned date.
            dateTimePickerEnd.Value = orderS.DateEnd ?? dateTimePickerPlan.Value;
            doubleUpDownMileageStart.Value = orderS.MileageStart;
            doubleUpDownMileageEnd.Value = orderS._MileageEnd;
            doubleUpDownMoney.Value = orderS.Money;
            // Index 0 is a fallback selection; the next line then selects the order's Flag among
            // the items InitOrderIsZuLin added.
            comboBoxZuLinType.SelectedIndex = 0;
            comboBoxZuLinType.SelectedItem = orderS.Flag;
            // Set again after the rent-type selection, because that selection can run
            // ChangRentValue and replace the stored amount with the car's rate.
            doubleUpDownMoney.Value = orderS.Money;
            // Without rent mode the money box is hidden, so the deposit box shows Money; Save
            // copies it back the same way.
            if (!ELLADOR.Data.Table.SysConfig.SysConfigParams.UseCarRentS) doubleUpDownDeposit.Value = orderS.Money;
            else doubleUpDownDeposit.Value = orderS.Deposit;
            // 结束 orders cannot be saved again, so OK is hidden; InitOrderIsZuLin hides it as
            // well.
            if (ELLADOR.Data.Table.CarDriveS.EnumEnable.结束 == orderS.Enable) buttonOK.Visibility = Visibility.Hidden;

            #endregion

        }
        /// <summary>
        ///  出车单模式定义
        /// 出车单只需要根据出车单状态设置界面状态
        /// 1 新出车单              预订车辆所有项目都需要录入
        /// 2 未还车出车单          出车单预设项禁用，
        /// 3 已还车出车单          还车需要录入的项目出车单预设项都可以修改。
        /// 
        /// 201804
        /// 使用出租车
        /// 1 新出租车单，预订车辆所有项目都需要录入
        /// 2 未还车出租车单，出车单预设项禁用，
        /// 3 已还车出租车单，还车需要录入的项目出车单预设项都可以修改。
        /// </summary>
        private void InitOrderIsZuLin()
        {
            #region 0还车操作默认禁用
            // Return fields start locked; only the 发车 branch below unlocks them.
            doubleUpDownMileageEnd.IsReadOnly = dateTimePickerEnd.IsReadOnly = true;
            #endregion
            #region 2未还车出车单,预设项禁用，
            // Only saved orders are narrowed here; a new order keeps all booking fields open.
            if (-1 != orderS.Id)
            {
                // A 结束 order becomes view-only: every entry field is locked and the customer
                // button is disabled.
                if (ELLADOR.Data.Table.CarDriveS.EnumEnable.结束 == orderS.Enable)
                {
                    comboBoxCar.IsReadOnly = comboBoxOperator.IsReadOnly = true;
                    dateTimePickerStart.IsEnabled = false;
                    dateTimePickerPlan.IsEnabled = false;
                    doubleUpDownMileageStart.IsEnabled = false;
                    buttonOK.Visibility = Visibility.Hidden;
                    buttonCustomerS.IsEnabled = false;
                    textBoxNote.IsReadOnly = true;

                    dateTimePickerEnd.IsReadOnly = doubleUpDownDeposit.IsReadOnly = doubleUpDownMileageEnd.IsReadOnly = doubleUpDownMoney.IsReadOnly = comboBoxZuLinType.IsReadOnly = true;
                }
                else if (ELLADOR.Data.Table.CarDriveS.EnumEnable.发车 == orderS.Enable)
                {
                    // For 发车 the booking fields freeze and the return date and mileage open; OK
                    // becomes 还车, which Save routes through RuZhang.
                    comboBoxCar.IsReadOnly = comboBoxOperator.IsReadOnly = true;
                    dateTimePickerStart.IsEnabled = false;
                    dateTimePickerPlan.IsEnabled = false;
                    doubleUpDownMileageStart.IsEnabled = false;
                    dateTimePickerEnd.IsReadOnly = doubleUpDownMileageEnd.IsReadOnly = false;
                    buttonOK.Content = "还车";
                }
            }
            #endregion
            #region 1 新出车单,预订车所有项目都需要录入
            //1.0 出租车选项
            if (ELLADOR.Data.Table.SysConfig.SysConfigParams.UseCarRentS)
            {
                // Rent mode relabels the deposit and offers Day, Hour and Month as rent types.
                labelDeposit.Content = "定      金:";
                comboBoxZuLinType.Items.Add(ELLADOR.Data.Table.CarDriveS.EnumFlag.Day);
                comboBoxZuLinType.Items.Add(ELLADOR.Data.Table.CarDriveS.EnumFlag.Hour);
                comboBoxZuLinType.Items.Add(ELLADOR.Data.Table.CarDriveS.EnumFlag.Month);

                // A new rental is a booking, so start mileage is not typed in yet.
                if (-1 == orderS.Id)
                {
                    Title = "预定车辆";
                    buttonOK.Content = "预定";
                    doubleUpDownMileageStart.IsReadOnly = true;
                }
            }
            //简单模式
            else
            {
                // Simple mode offers only the None flag, locks customer entry and hides the rent
                // type and money controls.
                comboBoxZuLinType.Items.Add(ELLADOR.Data.Table.CarDriveS.EnumFlag.None);
                buttonCustomerS.IsEnabled = false;
                textBoxCustomerSCode.IsReadOnly = true;
                comboBoxZuLinType.Visibility = labelZuLinType.Visibility = doubleUpDownMoney.Visibility = labelMoney.Visibility = Visibility.Hidden;
            }

            #endregion
        }

        private void InitEvent()
        {
            buttonCustomerS.Click += (ss, ee) =>
            {
                // The picker opens at the mouse position, converted to screen coordinates.
                CorS.GetCorS getCorS = new CorS.GetCorS(true, false) { Left = PointToScreen(System.Windows.Input.Mouse.GetPosition(ee.Source as FrameworkElement)).X, Top = PointToScreen(System.Windows.Input.Mouse.GetPosition(ee.Source as FrameworkElement)).Y };
                getCorS.ShowDialog();
                var selected = getCorS.Selected;
                // If the picker closes without a choice, Selected is null and the current customer
                // stays.
                if (null != selected)
                {
                    // The customer id goes into the order at once, not during Save.
                    orderS.CorSId = selected.Id;
                    textBoxCustomerSCode.Text = selected.Name;
                }

            };
            buttonOK.Click += (ss, ee) =>
            {
                Save();
            };
            comboBoxZuLinType.SelectionChanged += (ss, ee) =>
            {
                ChangRentValue();
            };
            comboBoxCar.SelectionChanged += (ss, ee) =>
            {
                ChangRentValue();
            };
        }

        /// <summary>
        /// Copies the chosen car's rate for the selected rent type into the money box; for example,
        /// Hour shows car.RentHour. None leaves the amount as it is.
        /// </summary>
        private void ChangRentValue()
        {
            // Returns quietly while either combo has no selection, for example during Init or in
            // simple mode before a flag is chosen.
            if (null == comboBoxCar.SelectedItem) return;
            if (null == comboBoxZuLinType.SelectedItem) return;
            long selectedId = -1;
            // If parsing fails, TryParse sets selectedId to 0, not -1, and GetObject is asked for
            // that id.
            long.TryParse(comboBoxCar.SelectedValue.ToString(), out selectedId);
            var car = ELLADOR.Data.Table.CarS.GetObject(selectedId);
            if (null == car) return;
            switch ((ELLADOR.Data.Table.CarDriveS.EnumFlag)comboBoxZuLinType.SelectedItem)
            {
                case ELLADOR.Data.Table.CarDriveS.EnumFlag.Day:
                    doubleUpDownMoney.Value = car.RentDay;
                    break;
                case ELLADOR.Data.Table.CarDriveS.EnumFlag.Hour:
                    doubleUpDownMoney.Value = car.RentHour;
                    break;
                case ELLADOR.Data.Table.CarDriveS.EnumFlag.Month:
                    doubleUpDownMoney.Value = car.RentMonth;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 单据验证
        /// </summary>
        /// <returns></returns>
        private bool Verify()
        {
            // Both checks always run and each failure shows its own message, so two messages can
            // appear before false is returned.
            bool result = true;

            //1.0 判断选择人员
            if ((null == comboBoxOperator.SelectedItem) || (null == comboBoxCar.SelectedItem))
            {
                DrateNo.Utility.MessageWindow.Show("经办人不能为空\r\n车牌不能为空");
                result = false;
            }
            // This reads the Flag already stored on the order, not the current combo selection,
            // which Save copies only after Verify passes.
            if (ELLADOR.Data.Table.CarDriveS.EnumFlag.None != orderS.Flag)
            {
                if (string.IsNullOrEmpty(textBoxCustomerSCode.Text))
                {
                    DrateNo.Utility.MessageWindow.Show("客户名称不能为空");
                    result = false;
                }
            }

            return result;
        }

        private void Save()
        {
            if (!Verify()) return;
            ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus iRet = ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus.操作成功;
            // Which box feeds Money depends on UseCarRentS, matching how Init filled them.
            if (!ELLADOR.Data.Table.SysConfig.SysConfigParams.UseCarRentS) orderS.Money = doubleUpDownDeposit.Value.Value;
            else
            {
                orderS.Deposit = doubleUpDownDeposit.Value.Value;
                orderS.Money = doubleUpDownMoney.Value.Value;
            }
            // The casts rely on SelectedValue being a boxed long Id; Verify has already made sure
            // both items are selected.
            orderS.CarSId = (long)comboBoxCar.SelectedValue;
            orderS.OperatorerSId = (long)comboBoxOperator.SelectedValue;
            orderS.Note = textBoxNote.Text;
            orderS.DateStart = dateTimePickerStart.Value.Value;
            orderS.DatePlan = dateTimePickerPlan.Value.Value;
            orderS.MileageStart = doubleUpDownMileageStart.Value.Value;
            orderS.Flag = (ELLADOR.Data.Table.CarDriveS.EnumFlag)comboBoxZuLinType.SelectedItem;
            if (-1 == orderS.Id)
                iRet = orderS.Insert();
            else
            {
                // Only 登记受理 orders are updated in full; any other saved order is treated as a
                // return and goes through RuZhang.
                if (ELLADOR.Data.Table.CarDriveS.EnumEnable.登记受理 == orderS.Enable)
                    iRet = orderS.Update();
                else
                {
                    //还车时里程数 大于出车时里程
                    if (doubleUpDownMileageEnd.Value.Value < doubleUpDownMileageStart.Value.Value)
                    {
                        DrateNo.Utility.MessageWindow.Show("还车里程数_必须大于_出车里程数");
                        return;
                    }
                    iRet = RuZhang();
                }
            }
            // The window closes only on 操作成功; any other status is shown by name and the edits
            // stay open for another try.
            if (ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus.操作成功 != iRet) DrateNo.Utility.MessageWindow.Show(iRet.ToString());
            else Close();
        }
        /// <summary>
        /// Puts the return date and end mileage on the order and calls Update with Mileage_DateEnd;
        /// the other fields Save copied stay set on the object as well.
        /// </summary>
        private ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus RuZhang()
        {
            orderS.DateEnd = dateTimePickerEnd.Value.Value;
            orderS._MileageEnd = doubleUpDownMileageEnd.Value.Value;
            return orderS.Update(ELLADOR.Data.Table.DataTableS.EnumUpdate.Mileage_DateEnd);
        }
    }
}
