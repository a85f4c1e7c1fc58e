/*
 * Login page for a point-of-sale terminal: it lists the cashiers for this POS and takes a password
 * from the password box or the on-screen keypad. It checks the password through UserS.GetObject
 * and an exact comparison, can open a password-change dialog, and raises Logined with the user and
 * retail mode. The constructor runs InitVar before InitEvent and InitUI.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DrateNo.Utility;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using DrateNo.Utility.Configuration;

namespace POS.Templete.WuJinTemplete
{
    /// <summary>
    /// Interaction logic for PageLogin.xaml
    /// </summary>
    public partial class PageLogin : Page, ILoginTemplete
    {
        public event dLoginToSaleEvent Logined;
        #region 初始化
        public PageLogin()
        {
            InitializeComponent();
            InitVar();
            InitEvent();
            InitUI();
        }

        /// <summary>
        /// 初始化变量
        /// </summary>
        private void InitVar()
        {
            comboBoxName.DisplayMemberPath = "_LoginName";
            comboBoxName.SelectedValuePath = "UserNO";
            // 列表只用于选择收银员，密码在登录时按编号到数据库核对
            var users = ELLADOR.Data.Table.UserS.GetLoginUserForPos(App.Pos.PosNO);
            // Blanks each listed user's password, so the objects bound to the combo box hold none.
            foreach (var user in users) user.Password = string.Empty;
            comboBoxName.ItemsSource = users;
            comboBoxName.Text = DrateNoConfig.AppConfig.LastPosName;
            textBoxPwd.Focus();
        }

        /// <summary>
        /// 初始化界面样式
        /// </summary>
        private void InitUI()
        {
            this.Background = App.BackgroundBrush;
            this.Foreground = App.ForegroundBrush;
            androidPassword1.GridBackgroundBrush = this.Background;
            foreach (UIElement element in this.mainGrid.Children)
            {
                // Only ContentControl children are restyled; other elements keep their own
                // colours.
                ContentControl control = element as ContentControl;
                if (control != null)
                {
                    control.Background = App.BackgroundBrush;
                    control.Foreground = App.ForegroundBrush;
                }
            }

        }
        #endregion

        #region 事件
        private void InitEvent()
        {
            buttonLogin.Click += (ss, ee) => Login(EnumMode.零售模式);
            androidPassword1.InputCompleted += (ss, ee) => InputPassword();
        }

        private void InputPassword()
        {
            // Copies the keypad entry into textBoxPwd, because Login reads only
            // textBoxPwd.Password.
            textBoxPwd.Password = androidPassword1.Password;
            Login(EnumMode.零售模式);
        }
        #endregion

        #region 登陆方法

        /// <summary>
        /// 登陆方法
        /// </summary>
        private void Login(EnumMode mode)
        {
            if (string.IsNullOrEmpty(comboBoxName.Text))
            {
                MessageWindow.Show("请选择用户");
                return;
            }
            UserS user = UserS.GetObject((string)comboBoxName.SelectedValue, textBoxPwd.Password);
            // SQL Server 比较文本时不分大小写，取回的密码再逐字核对
            if (user == null || user.Password != textBoxPwd.Password)
            {
                MessageWindow.Show("用户名或密码错误");
                textBoxPwd.Clear();
                textBoxPwd.Focus();
                return;
            }
            // Runs only after verification succeeds and before Logined is raised; the checkbox is
            // cleared so the dialog won't open again on the next login.
            if (checkBoxPwd.IsChecked.Value)
            {
                checkBoxPwd.IsChecked = false;
                ChangePwdWindow window = new ChangePwdWindow();
                window.Init(user);
                window.ShowDialog();
            }

            // This saved name is what InitVar restores into the combo box the next time the page
            // is built.
            DrateNoConfig.AppConfig.LastPosName = comboBoxName.Text;
            textBoxPwd.Clear();
            // With no subscribers the event is null, so the login only clears the password box.
            if (Logined != null)
                Logined(user, mode);
        }
        #endregion
    }
}
