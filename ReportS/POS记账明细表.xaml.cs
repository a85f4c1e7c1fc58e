/*
 * Shows POS orders returned by PosOrderS.GetListForNoPay as a report. The constructor fills two
 * multi-select lists, the shared CorS list and the enabled POS operators, then wires the OK
 * button. Each click queries the chosen date range, filtered by both selections, and loads the
 * result into the grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ELLADOR.Data.Table;
using System.Windows.Media.Effects;

namespace ReportS
{
    /// <summary>
    /// POS记账明细表.xaml 的交互逻辑
    /// </summary>
    public partial class POS记账明细表 : Window
    {
        public POS记账明细表()
        {
            InitializeComponent();
            // InitVar has to run after InitializeComponent, because it sets properties on controls
            // that the XAML creates.
            InitVar();
            InitEvent();
        }

        private void InitVar()
        {
            checkComboBoxCorS.DisplayMemberPath = "Name";
            checkComboBoxCorS.ValueMemberPath = "Id";
            checkComboBoxCorS.ItemsSource = MainWindow.allCorS;
            checkComboBoxUser.DisplayMemberPath = "Name";
            checkComboBoxUser.ValueMemberPath = "Id";
            checkComboBoxUser.ItemsSource = ELLADOR.Data.Table.UserS.GetList( ELLADOR.Data.Table.UserS.EnumEnable.启用, ELLADOR.Data.Table.UserS.EnumFlag.POS操作员  );
        }

        private void InitEvent()
        {
            this.buttonOK.Click += (ss, ee) =>
            {
                // Each click rebuilds the grid from a new query. Both selections are converted to
                // a single Int64 before the call. The chart gets one line series bound to the
                // Money value, with the title 金额.
                this.uCdataGrid1.Init(DrateNo.Utility.DataTableText.POS记账明细表,
                                 PosOrderS.GetListForNoPay(uCDateTime1.StartDateTime, uCDateTime1.EndDateTime,   DrateNo.Utility.NormalUtility.FormatStringToInt64(checkComboBoxCorS.SelectedValue) ,  DrateNo.Utility.NormalUtility.FormatStringToInt64(  checkComboBoxUser.SelectedValue)),
                                 false,
                                 new UC.CharProperty() { Series = new System.Windows.Controls.DataVisualization.Charting.LineSeries(), ValueTitle = "金额", ValueName = "Money" }
                                 );
            };
        }
    }
}
