/*
 * Edits one UniqueS record: Init copies its fields into the controls, and Save validates them,
 * writes them back, then inserts or updates. Init must run before Save is clicked, because order
 * stays null until then.
 */
using System.Windows;
using DrateNo.Utility;

namespace UniqueS
{
    using UniqueS = ELLADOR.Data.Table.UniqueS;

    /// <summary>
    /// 新建或修改一条基础资料
    /// </summary>
    public partial class MainWindow : Window
    {
        private UniqueS order = null;

        public MainWindow()
        {
            InitializeComponent();
            buttonSave.Click += (ss, ee) => Save();
        }

        public void Init(UniqueS order, string title)
        {
            this.order = order;
            this.Title = title;
            textBoxName.Text = order.Name;
            textBoxCode.Text = order.StringValue;
            textBoxValue.Text = order.DoubleValue.ToString();
            checkBoxBool.IsChecked = order.BoolValue;
            textBoxNote.Text = order.Note;
        }

        private void Save()
        {
            double value;
            // A blank name or a non-numeric value such as "abc" makes Save return silently.
            if (textBoxName.Text.Trim().Length == 0 || !double.TryParse(textBoxValue.Text, out value))
                return;
            order.Name = textBoxName.Text.Trim();
            order.StringValue = textBoxCode.Text;
            order.DoubleValue = value;
            order.BoolValue = checkBoxBool.IsChecked == true;
            order.Note = textBoxNote.Text;
            // An Id of -1 marks a new record to insert.
            var result = order.Id == -1 ? order.Insert() : order.Update();
            // On failure the window stays open and shows the status.
            if (result == ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus.操作成功)
                Close();
            else
                MessageWindow.Show(result.ToString());
        }
    }
}
