/*
 * Edits one to-do item. A null argument starts a new ScheduleS, and the flag combo is filled from
 * every EnumFlag value. Save writes the item back, inserting when Id is -1 and updating otherwise.
 */
using System;
using System.Windows;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace MessageS
{
    /// <summary>
    /// 待办事项：新建一条，或修改所选一条的标志与内容。
    /// </summary>
    public partial class ScheduleWindow : Window
    {
        private readonly ScheduleS item;

        public ScheduleWindow(ScheduleS schedule)
        {
            InitializeComponent();

            item = schedule ?? new ScheduleS();
            comboBoxFlag.ItemsSource = Enum.GetValues(typeof(ScheduleS.EnumFlag));
            comboBoxFlag.SelectedItem = item.Flag;
            textBoxNote.Text = item.Note;
            buttonSave.Click += (ss, ee) => Save();
        }

        private void Save()
        {
            item.Flag = (ScheduleS.EnumFlag)comboBoxFlag.SelectedItem;
            item.Note = textBoxNote.Text;
            // The window closes only on success. On failure it stays open and shows the status
            // name, with the edits still held on the item.
            var result = item.Id == -1 ? item.Insert() : item.Update();
            if (result == DataTableS.EnumDatabaseStatus.操作成功) Close();
            else MessageWindow.Show(result.ToString());
        }
    }
}
