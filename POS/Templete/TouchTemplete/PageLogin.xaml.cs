/*
 * Login page for the touch layout. It lists the users allowed on the current POS, takes a password
 * from the text box or the on-screen keypad, and checks it against the user fetched by number. It
 * then raises Logined with that user. The constructor sets things up in order: InitVar fills the
 * list and restores the last name, InitEvent hooks the button and keypad to Login, and InitUI
 * applies the app brushes. Login rejects an empty name or a wrong password, can show the
 * change-password dialog, saves the name and clears the password before raising the event.
 */
using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility;
using DrateNo.Utility.Configuration;
using ELLADOR.Data.Table;

namespace POS.Templete.TouchTemplete
{
    /// <summary>
    /// PageLogin.xaml 的交互逻辑
    /// </summary>
    public partial class PageLogin : Page,ILoginTemplete
    {
        #region 事件

        public event dLoginToSaleEvent Logined; 

        #endregion

        #region 构造

        public PageLogin()
        {
            InitializeComponent();

            // These run after InitializeComponent because they use the named controls it creates.
            InitVar();
            InitEvent();
            InitUI();
        }

        #endregion

        #region 方法

        /// <summary>
        /// 初始化变量
        /// </summary>
        void InitVar()
        {
            comboBoxName.DisplayMemberPath = "_LoginName";
            comboBoxName.SelectedValuePath = "UserNO";
            // 列表只用于选择收银员，密码在登录时按编号到数据库核对
            var users = UserS.GetLoginUserForPos(App.Pos.PosNO);
            // The bound list keeps no passwords; Login fetches a fresh user rather than reading
            // these objects.
            foreach (var user in users) user.Password = string.Empty;
            comboBoxName.ItemsSource = users;
            // Restores the name that Login saved after the last successful login.
            comboBoxName.Text = DrateNo.Utility.Configuration.DrateNoConfig.AppConfig.LastPosName;
            textBoxPwd.Focus();
        }
        /// <summary>
        /// 初始化界面
        /// </summary>
        void InitUI()
        {
            this.Background = App.BackgroundBrush;
            this.Foreground = App.ForegroundBrush;

            // Uses the page background assigned just above, so these lines must stay in this
            // order.
            androidPassword1.GridBackgroundBrush = this.Background;

            // Only direct children of mainGrid that are ContentControls are recoloured; nested
            // controls keep their own brushes.
            foreach (UIElement ui in mainGrid.Children)
            {
                var item = ui as ContentControl;
                if (item!=null)
                {
                    item.Background = App.BackgroundBrush;
                    item.Foreground = App.ForegroundBrush;
                }
            } 
        }
        /// <summary>
        /// 初始化事件
        /// </summary>
        void InitEvent()
        {
            // The button and the keypad both log in with 零售模式; nothing on this page passes 退货模式.
            buttonLogin.Click += (ss, ee) => Login(EnumMode.零售模式);
            androidPassword1.InputCompleted += (ss, ee) => InputPassword();
        }
        /// <summary>
        /// 键盘输入密码后
        /// </summary>
        void InputPassword()
        {
            // Login reads only textBoxPwd, so the keypad's value is copied there first.
            textBoxPwd.Password = androidPassword1.Password;
            Login(EnumMode.零售模式);
        }
        /// <summary>
        /// 登陆
        /// </summary>
        /// <param name="mode">模式</param>
        void Login(EnumMode mode)
        {
            string userName = comboBoxName.Text;

            if (string.IsNullOrEmpty(userName))
            {
                MessageWindow.Show("请选择用户");
                return;
            }
            var selectUser = UserS.GetObject((string)comboBoxName.SelectedValue, textBoxPwd.Password);
            // SQL Server 比较文本时不分大小写，取回的密码再逐字核对
            if (selectUser == null || selectUser.Password != textBoxPwd.Password)
            {
                MessageWindow.Show("用户名或密码错误");
                textBoxPwd.Clear();
                textBoxPwd.Focus();
                return;
            }

            // The dialog runs modally after the credentials pass and before Logined fires;
            // unchecking the box stops the next login from opening it again.
            if (checkBoxPwd.IsChecked.Value)
            {
                checkBoxPwd.IsChecked = false;
                
                var window = new DrateNo.Utility.ChangePwdWindow();
                window.Init(selectUser);
                window.ShowDialog();
            }

            // Saved only after a successful check, so a failed attempt doesn't change the
            // remembered name.
            DrateNo.Utility.Configuration.DrateNoConfig.AppConfig.LastPosName = comboBoxName.Text;

            // Cleared before the event so no password is left in the box when the page is shown
            // again.
            textBoxPwd.Clear();

            // With no subscriber, a successful login does nothing beyond the steps above.
            if (Logined != null)
                Logined(selectUser, mode);
            
        } 
        #endregion
    }
}
