/*
 * Loads the POS station's settings from the shared DrateNoConfig.AppConfig object into the
 * window's controls, lets the user edit them, then writes them back and saves them to the
 * application config file. Callers construct the window and then call Init, which fills the
 * general, touch-screen and printer sections before wiring the event handlers. Per-printer copy
 * counts are edited directly on entries of AppConfig.PrinterCount as printers are selected. The
 * other settings are copied from the controls only in Save, which then persists the whole config
 * and closes the window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static ELLADOR.Data.Table.PosS;
using DrateNo.Utility.Configuration;
using System.IO.Ports;
using System.Drawing.Printing;

namespace POS
{
    /// <summary>
    /// WindowConfig.xaml 的交互逻辑
    /// </summary>
    public partial class WindowConfig : Window
    {
        PrinterCountConfig selectedPrinter = null;
        public WindowConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The constructor only builds the controls, so Init must be called before the window is
        /// shown. Handlers are attached last, so filling the controls here does not run the save or
        /// print-count handlers.
        /// </summary>
        public void Init()
        {
            InitNormal();
            InitTouch();
            InitPrinter();
            InitEvent();
        }

        private void InitNormal()
        {
            InitTemplete();
            InitLed();
            if (!string.IsNullOrEmpty(DrateNoConfig.AppConfig.PosJiaoBan))
            {
                checkBoxJiaoBan.IsChecked = true;
                // The stored time is four digits in HHmm form: "0830" becomes 08:30 on today's
                // date, the same form Save writes back.
                timePickerJiaoBan.Value = DateTime.ParseExact(DrateNoConfig.AppConfig.PosJiaoBan, "HHmm", null);
            }
            checkBoxFullScreen.IsChecked = DrateNoConfig.AppConfig.PosFullScreen;
            colorPickerBackground.SelectedColor = (Color)System.Windows.Media.ColorConverter.ConvertFromString(DrateNoConfig.AppConfig.PosBackgroundColor);
            colorPickerForeground.SelectedColor = (Color)System.Windows.Media.ColorConverter.ConvertFromString(DrateNoConfig.AppConfig.PosForegroundColor);
            checkBoxPrintJiaoBan.IsChecked = DrateNoConfig.AppConfig.PosIsPrintJiaoBan;
            checkBoxShowCashboxMoney.IsChecked = DrateNoConfig.AppConfig.ShowCashboxMoney;
        }

        private void InitEvent()
        {
            buttonSave.Click += (ss, ee) => Save();
            listBoxPrinter.SelectionChanged += (ss, ee) => SelectedPrinter();
            integerUpDownPrintCount.ValueChanged += (ss, ee) => ChangedPrintCount();
        }

        private void ChangedPrintCount()
        {
            // This does nothing until a printer has been selected in the list; an emptied box keeps
            // the printer's count.
            if (selectedPrinter != null) selectedPrinter.PrintCount = integerUpDownPrintCount.Value ?? selectedPrinter.PrintCount;
        }

        /// <summary>
        /// Looks up the count entry by the printer's name and, when none exists, adds a new one to
        /// AppConfig.PrinterCount at once. The in-memory config therefore changes on selection even
        /// if the window is closed without saving. Setting the box value afterwards fires
        /// ChangedPrintCount, which writes the same count back.
        /// </summary>
        private void SelectedPrinter()
        {
            if (listBoxPrinter.SelectedItem == null) return;
            selectedPrinter = DrateNoConfig.AppConfig.PrinterCount.FirstOrDefault(f => f.PrinterName == listBoxPrinter.SelectedItem.ToString());
            if (selectedPrinter == null)
            {
                selectedPrinter = new PrinterCountConfig() { PrinterName = listBoxPrinter.SelectedItem.ToString() };
                DrateNoConfig.AppConfig.PrinterCount.Add(selectedPrinter);
            }
            integerUpDownPrintCount.Value = selectedPrinter.PrintCount;
        }

        private void InitTouch()
        {
            // Any stored mode other than 1 selects the second radio button, which matches Save
            // writing 0 for that button.
            if (DrateNoConfig.AppConfig.PosProductSMode == 1) radioButtonXiaoLiang.IsChecked = true; else radioButtonZiDingYi.IsChecked = true;
            integerUpDownXiaoLiang.Value = DrateNoConfig.AppConfig.PosProductSCount;
            integerUpDownFontSize.Value = DrateNoConfig.AppConfig.PosProductFontSize;
            checkBoxShowImgNoText.IsChecked = DrateNoConfig.AppConfig.PosProductShowMode == 1;
            checkBoxShowTextNoImg.IsChecked = DrateNoConfig.AppConfig.PosProductShowMode == 2;
        }

        private void InitPrinter()
        {
            // InstalledPrinters yields printer names as strings, and SelectedPrinter compares them
            // through ToString.
            foreach (var printerName in PrinterSettings.InstalledPrinters)
                listBoxPrinter.Items.Add(printerName);
        }

        private void InitTemplete()
        {
            labelPosFlag.Content = App.Pos.Flag.ToString();
            // Only templates whose PosFlag equals this station's flag are offered.
            comboBoxTemplete.ItemsSource = App.AllTemplete.Where(f => f.PosFlag == App.Pos.Flag);
            comboBoxTemplete.DisplayMemberPath = "Text";
            comboBoxTemplete.SelectedValuePath = "Name";
            comboBoxTemplete.SelectedValue = DrateNoConfig.AppConfig.PosTempleteName;
        }

        private void InitLed()
        {
            // A fixed first entry is offered ahead of the serial port names found on this machine.
            // Whatever text is shown is stored as it is in PosLed by Save.
            comboBoxLed.Items.Add("无");
            foreach (var portName in SerialPort.GetPortNames())
            {
                comboBoxLed.Items.Add(portName);
            }
            comboBoxLed.Text = DrateNoConfig.AppConfig.PosLed;
        }

        private void Save()
        {
            // With no template selected, the previously stored name is kept.
            if (comboBoxTemplete.SelectedItem != null)
                DrateNoConfig.AppConfig.PosTempleteName = comboBoxTemplete.SelectedValue.ToString();
            DrateNoConfig.AppConfig.PosFullScreen = checkBoxFullScreen.IsChecked.Value;
            if (radioButtonXiaoLiang.IsChecked.Value) DrateNoConfig.AppConfig.PosProductSMode = 1; else DrateNoConfig.AppConfig.PosProductSMode = 0;
            // The ?? keeps the stored value when a number box is left empty, and the font size
            // works the same way.
            DrateNoConfig.AppConfig.PosProductSCount = integerUpDownXiaoLiang.Value ?? DrateNoConfig.AppConfig.PosProductSCount;
            DrateNoConfig.AppConfig.PosBackgroundColor = colorPickerBackground.SelectedColorText;
            DrateNoConfig.AppConfig.PosForegroundColor = colorPickerForeground.SelectedColorText;
            DrateNoConfig.AppConfig.PosLed = comboBoxLed.Text;
            DrateNoConfig.AppConfig.PosIsPrintJiaoBan = checkBoxPrintJiaoBan.IsChecked.Value;
            DrateNoConfig.AppConfig.ShowCashboxMoney = checkBoxShowCashboxMoney.IsChecked.Value;
            DrateNoConfig.AppConfig.PosProductFontSize = integerUpDownFontSize.Value ?? DrateNoConfig.AppConfig.PosProductFontSize;
            // The show mode combines the two boxes: image-only gives 1, text-only 2, both ticked 3
            // and neither 0. InitTouch ticks each box only for an exact 1 or 2, so a stored 3
            // reloads with both boxes unticked.
            int showMode = 0;
            if (checkBoxShowImgNoText.IsChecked.Value) showMode = 1;
            if (checkBoxShowTextNoImg.IsChecked.Value) showMode += 2;
            DrateNoConfig.AppConfig.PosProductShowMode = showMode;
            // Ticked with no time chosen, no handover time is stored.
            DrateNoConfig.AppConfig.PosJiaoBan = checkBoxJiaoBan.IsChecked.Value && timePickerJiaoBan.Value != null ? timePickerJiaoBan.Value.Value.ToString("HHmm") : string.Empty;
            // All edits are persisted only here, including print counts changed by selecting
            // printers.
            ConfigSerializer.SaveConfig(DrateNoConfig.AppConfig, ELLADOR.Data.DbDefine.appConfigFile, true);
            Close();
        }
    }
}
