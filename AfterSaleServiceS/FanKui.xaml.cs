/*
 * Records the follow-up for an AfterSaleServiceS order. InitVar fills the read-only labels and the
 * input defaults from the order. The OK handler copies the inputs back onto that same order object
 * and then calls Update with the 回访反馈 stage. As a result, the order is changed in memory even when
 * the update fails and the window stays open.
 */
using DrateNo.Utility;
using System;
using System.Diagnostics;
using System.Windows;

namespace AfterSaleServiceS
{
    /// <summary>
    /// FanKui.xaml 的交互逻辑
    /// </summary>
    public partial class FanKui : Window
    {
        private ELLADOR.Data.Table.AfterSaleServiceS order;
        public FanKui(ELLADOR.Data.Table.AfterSaleServiceS services)
        {
            InitializeComponent();
            this.order = services;
            // The null check runs only in debug builds, and InitVar reads the order right after
            // it.
            Debug.Assert(this.order != null);
            InitVar();
            this.buttonOK.Click += (ss, ee) =>
            {
                this.order.HuiFangDateTime = this.dateTimePickerHuiFangDateTime.Value.Value;
                this.order.HuiFangUserSId = (long)this.uCuserSelect1.SelectedValue;
                this.order.FuWuFeiHeShi = this.doubleUpDownShiShouJinE.Value.Value;
                // SelectedValue is the chosen item's Id, because InitVar sets SelectedValuePath to
                // "Id", hence the cast to long.
                this.order.KeHuPingJiaHeShi = (long)this.comboBoxKeHuPingJiaHeShi.SelectedValue;
                this.order.KeHuYiJian = this.textBoxKeHuYiJian.Text;

                // Update(回访反馈) stores the follow-up fields; the window closes only on success.
                var result = this.order.Update((int)ELLADOR.Data.Table.AfterSaleServiceS.EnumEnable.回访反馈);
                if (result == ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus.操作成功) Close();
                else DrateNo.Utility.MessageWindow.Show(result.ToString());
            };
        }
        private void InitVar()
        {
            // Decimal places come from system config, so a setting of 2 gives "F2" and shows 130
            // as 130.00.
            this.doubleUpDownShiShouJinE.FormatString = "F" + ELLADOR.Data.Table.SysConfig.SysConfigParams.DecimalPlaces.ToString();
            this.dateTimePickerHuiFangDateTime.Value = DateTime.Now;
            this.labelFuWuFei.Content = this.order.FuWuFei;
            this.labelJiaoTongFei.Content = this.order.JiaoTongFei;
            this.labelKeHuPingJia.Content = this.order._FuWuPingJiaName;

            this.uCuserSelect1.Init(ELLADOR.Data.Table.UserS.EnumFlag.系统管理用户);
            this.uCuserSelect1.Text = ELLADOR.Data.Table.UserS.LoginUser.Name;
            // The amount defaults to the sum of both fees; for example, JiaoTongFei 30 plus
            // FuWuFei 100 gives 130.
            this.doubleUpDownShiShouJinE.Value = this.order.JiaoTongFei + this.order.FuWuFei;

            this.comboBoxKeHuPingJiaHeShi.ItemsSource = ELLADOR.Data.Table.UniqueS.GetList(ELLADOR.Data.Table.UniqueS.EnumFlag.服务评价, ELLADOR.Data.Table.UniqueS.EnumEnable.普通);
            this.comboBoxKeHuPingJiaHeShi.DisplayMemberPath = "Name";
            this.comboBoxKeHuPingJiaHeShi.SelectedValuePath = "Id";
            // Text is set to the order's current rating name, which the combo box matches against
            // the Name of its items.
            this.comboBoxKeHuPingJiaHeShi.Text = this.order._FuWuPingJiaName;
        }
    }
}
