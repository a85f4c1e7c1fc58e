/*
 * Creates or edits one AfterSaleServiceS record. The constructor stores the record it is given, or
 * a new one when given null. InitVar then sets up the controls and their defaults, InitOrder
 * copies a stored record into the controls, and InitEvent attaches the handlers. Picking a CorS
 * writes its Id into the record and reloads the history grids, and double-clicking a sale row
 * fills the model, serial and related-number boxes. Both save buttons copy every control back into
 * the record, insert it when Id is -1 and update it otherwise; the window closes only on success,
 * and the print path also calls ShowPrint first.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using ELLADOR.Data.Interface;
using ELLADOR.Data.Table;

using DrateNo.Utility;
using DrateNo.Utility.Print;

namespace AfterSaleServiceS
{
    /// <summary>
    /// BaoZhang.xaml 的交互逻辑
    /// </summary>
    public partial class BaoZhang : Window
    {
        /// <summary>
        /// The record being edited, shared by InitOrder, SelectedCorS and SaveOrder; SelectedCorS
        /// writes CorSId into it and SaveOrder writes the remaining form fields.
        /// </summary>
        ELLADOR.Data.Table.AfterSaleServiceS order = null;
        /// <summary>
        /// The CorS last passed to SelectedCorS, or null after it was cleared.
        /// </summary>
        ELLADOR.Data.Table.CorS selectCorS = null;
        System.Collections.Generic.List<string> guZhangList = new System.Collections.Generic.List<string>();
        public BaoZhang(ELLADOR.Data.Table.AfterSaleServiceS order)
                : base()
        {
            InitializeComponent();
            // In the designer this returns before any database-backed setup runs, leaving order
            // null.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // InitOrder and SaveOrder both treat Id -1 as a record not yet stored.
            this.order = order ?? new ELLADOR.Data.Table.AfterSaleServiceS();

            // InitVar must Init the selector controls before InitOrder sets their
            // SelectedObjectId. Handlers are attached last, so InitOrder calls SelectedCorS itself
            // instead of relying on CorSChanged.
            InitVar();
            InitOrder();
            InitEvent();
        }

        void InitVar()
        {
            // When the config flag is off, SelectedCorS also never fills the sales grid.
            if (ELLADOR.Data.Table.SysConfig.SysConfigParams.UseSalesOrderS == false)
                this.tabItemSale.Visibility = Visibility.Collapsed;

            this.corSinfo1.ShowWeiBao = true;
            this.corSinfo1.Init(true);

            // These are the defaults for a new report; InitOrder overwrites them for a stored
            // record.
            this.dateTimePickerArrivalDateTime.Value = DateTime.Now;
            this.dateTimePickerBaoXiuDateTime.Value = DateTime.Now;

            this.uCUniqueSWeiXiuDuiXiang.Init(ELLADOR.Data.Table.UniqueS.EnumFlag.维修对象);
            this.uCUniqueSWeiXiuLeiXing.Init(ELLADOR.Data.Table.UniqueS.EnumFlag.维修类型);
            this.uCUniqueSKeHuTiGongZiLiao.Init(ELLADOR.Data.Table.UniqueS.EnumFlag.客户提供资料);

            this.uCuserSelect1.Init(new UserS.EnumFlag[] { UserS.EnumFlag.系统管理用户 });

            this.textBoxGuZhangMiaoShu.Init("AfterSaleServiceS",
                new string[] { "GuZhangMiaoShu" },
                new string[] { "GuZhangMiaoShu" }, "GuZhangMiaoShu");
        }

        void InitOrder()
        {
            // For a new record the controls keep the defaults set in InitVar.
            if (order.Id == -1)
                return;

            this.corSinfo1.SelectedObjectId = order.CorSId;
            // SelectedObject is read back after the Id is set; if the selector yields null,
            // SelectedCorS resets CorSId to -1 and empties the grids.
            SelectedCorS(this.corSinfo1.SelectedObject);
            this.textBoxNote.Text = order.Note;

            this.dateTimePickerBaoXiuDateTime.Value = order.BaoXiuDateTime;
            this.dateTimePickerArrivalDateTime.Value = order.ArrivalDateTime;

            this.uCUniqueSWeiXiuDuiXiang.SelectedObjectId = order.WeiXiuDuiXiang;
            this.uCUniqueSWeiXiuLeiXing.SelectedObjectId = order.WeiXiuLeiXing;
            this.uCUniqueSKeHuTiGongZiLiao.SelectedObjectId = order.KeHuTiGongZiLiao;

            this.textBoxGuZhangMiaoShu.Text = order.GuZhangMiaoShu;
            this.textBoxJiXing.Text = order.JiXing;
            this.textBoxJiShenHao.Text = order.JiShenHao;
            this.textBoxGuanLianDanHao.Text = order.GuanLianDanHao;
            this.corSinfo1.Contact = order.CorSContactsName;
            this.corSinfo1.Phone = order.CorSContactsPhone;

            this.checkBoxFirst.IsChecked = order.First;

            this.uCuserSelect1.SelectedObjectId = order.XiaDanUserSId;
        }

        void InitEvent()
        {
            //业务伙伴选择
            this.corSinfo1.CorSChanged += (ee) => SelectedCorS(ee);

            //保存&打印
            this.buttonSaveAndNew.Click += (ss, ee) => SaveOrderAndPrint();
            this.buttonSave.Click += (ss, ee) => ClickSave();
            //售货记录
            this.dataGridSales.MouseDoubleClick += dataGridSales_MouseDoubleClick;
        }

        void dataGridSales_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.dataGridSales.SelectedItem == null)
                return;

            // The as-cast gives null when the selected item is not a SaleRecord. The boxes filled
            // here are only written to the record when SaveOrder runs.
            var record = this.dataGridSales.SelectedItem as AfterSaleServiceSUtility.SaleRecord;
            this.textBoxJiShenHao.Text = record.SerialNumber;
            this.textBoxJiXing.Text = record.Name;
            this.textBoxGuanLianDanHao.Text = record.OrderNO;
        }

        //返修记录，现在简单起见只列出系统上的返修记录，不从快捷服务器上调阅
        void SelectedCorS(ELLADOR.Data.Table.CorS corS)
        {
            // Clearing resets CorSId to -1 and empties all four grids, so history from a
            // previously chosen CorS is not left on screen.
            if (corS == null)
            {
                order.CorSId = -1;
                selectCorS = null;
                this.dataGridSevices.ItemsSource = null;
                this.dataGridRepair.ItemsSource = null;
                this.dataGridSales.ItemsSource = null;
                this.dataGridWeiBao.ItemsSource = null;
            }
            else
            {
                order.CorSId = corS.Id;
                selectCorS = corS;
                this.dataGridSevices.ItemsSource = AfterSaleServiceSUtility.ServiceRecord.GetList(selectCorS.Id);
                this.dataGridRepair.ItemsSource = AfterSaleServiceSUtility.RepairRecord.GetList(selectCorS.Id);
                this.dataGridWeiBao.ItemsSource = AfterSaleServiceSUtility.WeiBaoRecord.GetList(selectCorS.Id);
                // With the flag off, the sales grid is not set here.
                if (ELLADOR.Data.Table.SysConfig.SysConfigParams.UseSalesOrderS)
                    this.dataGridSales.ItemsSource = AfterSaleServiceSUtility.SaleRecord.GetList(selectCorS.Id);
            }
        }

        #region 保存打印

        void SaveOrderAndPrint()
        {
            // Printing and closing happen only after a successful save, so ShowPrint receives the
            // record in its saved state.
            if (!SaveOrder()) return;

            PrintForm.ShowPrint(order, DataTableText.售后派单, "售后\\售后派单.frx");
            this.Close();
        }

        bool SaveOrder()
        {
            order.Note = this.textBoxNote.Text;

            // OrderDateTime is restamped with the current time on every save, including updates of
            // a stored record.
            order.OrderDateTime = DateTime.Now;
            // An empty picker falls back to the current time, and so does the arrival picker
            // below.
            order.BaoXiuDateTime = this.dateTimePickerBaoXiuDateTime.Value == null ? DateTime.Now : this.dateTimePickerBaoXiuDateTime.Value.Value;
            order.ArrivalDateTime = this.dateTimePickerArrivalDateTime.Value == null ? DateTime.Now : this.dateTimePickerArrivalDateTime.Value.Value;

            order.WeiXiuDuiXiang = this.uCUniqueSWeiXiuDuiXiang.SelectedObjectId;
            order.WeiXiuLeiXing = this.uCUniqueSWeiXiuLeiXing.SelectedObjectId;
            order.KeHuTiGongZiLiao = this.uCUniqueSKeHuTiGongZiLiao.SelectedObjectId;

            order.GuZhangMiaoShu = this.textBoxGuZhangMiaoShu.Text;
            order.JiXing = this.textBoxJiXing.Text;
            order.JiShenHao = this.textBoxJiShenHao.Text;
            order.GuanLianDanHao = this.textBoxGuanLianDanHao.Text;
            order.CorSContactsName = this.corSinfo1.Contact;
            order.CorSContactsPhone = this.corSinfo1.Phone;

            order.First = this.checkBoxFirst.IsChecked.Value;

            order.XiaDanUserSId = this.uCuserSelect1.SelectedObjectId;

            // The initial value is replaced in both branches.
            var result = DataTableS.EnumDatabaseStatus.操作成功;
            if (order.Id == -1)
                result = order.Insert();
            else
                result = order.Update();
            // Callers close the window only on true; on failure nothing is shown here and the
            // window stays open.
            return result == DataTableS.EnumDatabaseStatus.操作成功;
        }

        void ClickSave()
        {
            if (SaveOrder())
                this.Close();
        }
        #endregion
    }
}
