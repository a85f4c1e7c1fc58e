/*
 * Registers a new car. Init shows the record, and Save copies the name and the three rents back
 * and only inserts, so OK is enabled just for unsaved cars (Id == -1) and stored cars are
 * read-only. On 操作成功 the window closes; otherwise the status is shown and it stays open.
 */
using System.Windows;
using ELLADOR.Data.Table;

namespace CarS
{
    /// <summary>
    /// 车辆档案：新车辆登记；车辆没有修改，已存的车辆只读显示（状态由出车单和车辆记录写入）。
    /// </summary>
    public partial class CarWindow : Window
    {
        private ELLADOR.Data.Table.CarS car;

        public CarWindow()
        {
            InitializeComponent();
            buttonOK.Click += (ss, ee) => Save();
        }

        public void Init(ELLADOR.Data.Table.CarS car)
        {
            this.car = car;
            textBoxName.Text = car.Name;
            doubleUpDownRentDay.Value = car.RentDay;
            doubleUpDownRentHour.Value = car.RentHour;
            doubleUpDownRentMonth.Value = car.RentMonth;
            buttonOK.IsEnabled = car.Id == -1;
        }

        private void Save()
        {
            car.Name = textBoxName.Text.Trim();
            // Empty rent fields are stored as 0.
            car.RentDay = doubleUpDownRentDay.Value ?? 0;
            car.RentHour = doubleUpDownRentHour.Value ?? 0;
            car.RentMonth = doubleUpDownRentMonth.Value ?? 0;
            var result = car.Insert();
            if (result == DataTableS.EnumDatabaseStatus.操作成功) Close();
            else DrateNo.Utility.MessageWindow.Show(result.ToString());
        }
    }
}
