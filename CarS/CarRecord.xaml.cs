/*
 * Registers either a fuel receipt (CarOilS) or a car record (CarHealthS) in one window. The Init
 * overload called decides which of oil and health is set, and Save and the audit button branch on
 * that choice, checking oil first. Both overloads feed Fill, which loads the shared controls.
 * Saving is enabled only for unsaved records (Id == -1) and auditing only for stored, unaudited
 * ones. Save only inserts; Done closes on 操作成功 and otherwise shows the status.
 */
using System;
using System.Windows;
using ELLADOR.Data.Table;

namespace CarS
{
    /// <summary>
    /// 油票记录（CarOilS）与车辆记录（CarHealthS：违章、事故、维修、投保、年审）的登记；
    /// 两者只有新增，已存的记录只读显示；未审核的可审核（生成付款单）。
    /// </summary>
    public partial class CarRecord : Window
    {
        /// <summary>
        /// Exactly one of these is set, by whichever Init was called; the other stays null.
        /// </summary>
        private CarOilS oil;
        private CarHealthS health;

        public CarRecord()
        {
            InitializeComponent();
            // The car list shows names but yields the car's Id as SelectedValue, which Save reads
            // back.
            comboBoxCar.DisplayMemberPath = "Name";
            comboBoxCar.SelectedValuePath = "Id";
            comboBoxCar.ItemsSource = ELLADOR.Data.Table.CarS.GetList();
            corSelect1.Init(false);
            buttonOK.Click += (ss, ee) => Save();
            // Audits whichever record was loaded, with the same close-or-show handling as saving.
            buttonShenHe.Click += (ss, ee) => Done(oil != null ? oil.ShenHe() : health.ShenHe());
        }

        public void Init(CarOilS oil)
        {
            this.oil = oil;
            Fill(oil.Id, oil.CarSId, oil.CorSId, oil.Money, oil.OrderNO, oil.OrderDateTime, oil.Note, oil.Enable == 1);
        }

        public void Init(CarHealthS health, string kind)
        {
            this.health = health;
            // For car records the title shows the kind, and the date field edits DateEnd,
            // relabelled, instead of an order date.
            Title = kind;
            labelDate.Content = "到  期  日:";
            Fill(health.Id, health.CarSId, health.CorSId, health.Money, health.OrderNO, health.DateEnd, health.Note, health.Enable == CarHealthS.EnumEnable.审核);
        }

        private void Fill(long id, long carSId, long corSId, double money, string orderNO, DateTime? date, string note, bool audited)
        {
            comboBoxCar.SelectedValue = carSId;
            corSelect1.SelectedObjectId = corSId;
            doubleUpDownMoney.Value = money;
            textBoxOrderNO.Text = orderNO;
            datePicker1.SelectedDate = date;
            textBoxNote.Text = note;
            // A stored record cannot be saved again, so it is read-only here; a new one cannot be
            // audited until stored.
            buttonOK.IsEnabled = id == -1;
            buttonShenHe.IsEnabled = id != -1 && !audited;
        }

        private void Save()
        {
            // With no car selected SelectedValue is null, and -1 is stored as the car id.
            long carSId = comboBoxCar.SelectedValue is long ? (long)comboBoxCar.SelectedValue : -1;
            DataTableS.EnumDatabaseStatus result;
            if (oil != null)
            {
                oil.CarSId = carSId;
                oil.CorSId = corSelect1.SelectedObjectId;
                oil.Money = doubleUpDownMoney.Value ?? 0;
                oil.OrderNO = textBoxOrderNO.Text.Trim();
                // A fuel receipt without a date gets the current time; a car record's DateEnd may
                // stay null.
                oil.OrderDateTime = datePicker1.SelectedDate ?? DateTime.Now;
                oil.Note = textBoxNote.Text;
                result = oil.Insert();
            }
            else
            {
                health.CarSId = carSId;
                health.CorSId = corSelect1.SelectedObjectId;
                health.Money = doubleUpDownMoney.Value ?? 0;
                health.OrderNO = textBoxOrderNO.Text.Trim();
                health.DateEnd = datePicker1.SelectedDate;
                health.Note = textBoxNote.Text;
                result = health.Insert();
            }
            Done(result);
        }

        /// <summary>
        /// On any status other than 操作成功 the window stays open with the status shown.
        /// </summary>
        private void Done(DataTableS.EnumDatabaseStatus result)
        {
            if (result == DataTableS.EnumDatabaseStatus.操作成功) Close();
            else DrateNo.Utility.MessageWindow.Show(result.ToString());
        }
    }
}
