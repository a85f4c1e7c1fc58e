/*
 * Moves POS operators between the enabled list of one POS machine and the list of disabled POS
 * operators. Init stores the machine and loads both lists. Each button sets the selected user's
 * Enable, saves with Update, shows any failure and reloads both lists.
 */
using System.Windows;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace PosUtility
{
    /// <summary>
    /// 编辑收银员列表：POS 登录列表（UserS.GetLoginUserForPos）是启用的 POS操作员，在此启用或停用
    /// </summary>
    public partial class ShouYinYuan : Window
    {
        private PosS pos;

        public ShouYinYuan()
        {
            InitializeComponent();
            buttonEnable.Click += (ss, ee) => SetEnable(listBoxDisabled.SelectedItem as UserS, UserS.EnumEnable.启用);
            buttonDisable.Click += (ss, ee) => SetEnable(listBoxEnabled.SelectedItem as UserS, UserS.EnumEnable.否);
        }

        public void Init(PosS pos)
        {
            this.pos = pos;
            this.Title = "收银员列表 - " + pos.PosNO;
            BindData();
        }

        private void BindData()
        {
            // The enabled list is fetched by machine number, while the disabled list holds every
            // disabled POS operator.
            listBoxEnabled.ItemsSource = UserS.GetLoginUserForPos(pos.PosNO);
            listBoxDisabled.ItemsSource = UserS.GetList(UserS.EnumEnable.否, UserS.EnumFlag.POS操作员);
        }

        private void SetEnable(UserS user, UserS.EnumEnable enable)
        {
            if (user == null) return;
            user.Enable = enable;
            var result = user.Update();
            if (result != DataTableS.EnumDatabaseStatus.操作成功)
                MessageWindow.Show(result.ToString());
            // Both lists are reloaded even after a failure, so they show what the database holds.
            BindData();
        }
    }
}
