/*
 * Settings window for which fields a table prints. Init shows the columns of the table's list
 * settings, plus those of its line editor from PrintForm.LinesTableText, as check boxes ticked
 * from the given config. Save writes the ticked binding names back into that same config object
 * and ends the dialog with true. Leaving every box unticked stores an empty list, which prints
 * every column.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility.Configuration;

namespace DrateNo.Utility.Print
{
    /// <summary>
    /// 打印设置窗口：勾选一个表要打印的项目（列表的列及其单据商品行的列），不勾选则全部打印
    /// </summary>
    public partial class PrintConfig : Window
    {
        private Configuration.PrintConfig config;

        public PrintConfig()
        {
            InitializeComponent();

            buttonOK.Click += (ss, ee) => Save();
        }

        public void Init(Configuration.PrintConfig config)
        {
            this.config = config;
            Title = "打印设置 - " + config.TableText;
            DataTableText tableText;
            // If the table text is not a DataTableText name or no user settings are loaded, the
            // window opens without check boxes.
            if (!Enum.TryParse(config.TableText, out tableText) || DrateNoConfig.UserConfig == null) return;
            var columns = DrateNoConfig.UserConfig.GetUserUIparams(tableText).Items.AsEnumerable();
            DataTableText lines = PrintForm.LinesTableText(tableText);
            if (lines != DataTableText.Null)
                columns = columns.Concat(DrateNoConfig.UserConfig.GetUserUIparams(lines).Items);
            // Columns sharing a binding name appear once, the first winning, so the header comes
            // from the list settings before the line editor.
            foreach (DataGridColumnHeaderBinding col in columns.GroupBy(f => f.BindingName).Select(f => f.First()))
                stackPanelItems.Children.Add(new CheckBox { Content = col.Header, Tag = col.BindingName, IsChecked = config.Columns.Contains(col.BindingName), Margin = new Thickness(2) });
        }

        private void Save()
        {
            // Replaces the whole list with the ticked names; storing the configuration afterwards
            // is up to the caller.
            config.Columns = stackPanelItems.Children.OfType<CheckBox>().Where(f => f.IsChecked == true).Select(f => (string)f.Tag).ToList();
            // Setting DialogResult closes a window shown with ShowDialog.
            DialogResult = true;
        }
    }
}
