/*
 * Shows one user record in an editing window, loads its fields into the controls, and writes them
 * back when OK is pressed. A caller creates the window, then calls Init with a user or null before
 * showing it. Init fills the role combo box, the group picker and the text fields from the held
 * object, and Save copies the controls back into that same object. The selected role decides which
 * credential boxes are enabled, and Save picks insert or update by Id and closes only on success.
 */
namespace SysConfig
{
    /// <summary>
    /// 用户详细显示类
    /// </summary>
    public partial class WindowUser : System.Windows.Window
    {
        #region 变量
        /// <summary>
        /// Item
        /// </summary>
        private ELLADOR.Data.Table.UserS order = null;
        #endregion

        /// <summary>
        /// 用户详细显示构造函数
        /// </summary>
        public WindowUser()
        {
            InitializeComponent();
            // Handlers are attached before Init fills the combo box, so setting SelectedItem in
            // Init already raises SelectionChanged and runs ChangedUserState.
            InitEvent();
        }

        /// <summary>
        /// 用户详细显示初始化
        /// </summary>
        /// <param name="obj">用户对象</param>
        public void Init(ELLADOR.Data.Table.UserS obj)
        {
            // A null argument yields a fresh user object, which Save later stores through the same
            // Id check as a loaded one.
            order = obj ?? new ELLADOR.Data.Table.UserS();

            uCGroupS1.Init(ELLADOR.Data.Table.GroupS.EnumFlag.操作员分类);
            uCGroupS1.SelectedObjectId = order.GroupSId;

            comboBoxOperatorer.Items.Add(ELLADOR.Data.Table.UserS.EnumFlag.系统管理用户);
            comboBoxOperatorer.Items.Add(ELLADOR.Data.Table.UserS.EnumFlag.系统配置用户);
            comboBoxOperatorer.Items.Add(ELLADOR.Data.Table.UserS.EnumFlag.POS操作员);
            // The 操作员 role is listed only when the loaded user already holds it, so it can be
            // shown for that user but not chosen for others.
            if (order.Flag == ELLADOR.Data.Table.UserS.EnumFlag.操作员) comboBoxOperatorer.Items.Add(order.Flag);//root
            comboBoxOperatorer.SelectedItem = order.Flag;

            this.textBoxUserNo.Text = order.UserNO;
            this.textBoxPwd.Password = order.Password;
            this.textBoxName.Text = order.Name;
            this.textBoxPhone.Text = order.Phone;
            this.textBoxAddress.Text = order.Address;
            this.textBoxNote.Text = order.Note;
            
            this.checkBoxEnable.IsChecked = order.Enable == ELLADOR.Data.Table.UserS.EnumEnable.启用;

            ChangedUserState();

            // For the user numbered "root", the role, group, user number and enabled flag are
            // locked, while the other fields stay as ChangedUserState left them.
            if (order.UserNO == "root")
            {
                this.comboBoxOperatorer.IsEnabled = false;
                this.uCGroupS1.IsEnabled = false;
                this.textBoxUserNo.IsEnabled = false;
                this.checkBoxEnable.IsEnabled = false;
            }

        }

        /// <summary>
        /// 注册事件
        /// </summary>
        private void InitEvent()
        {
            this.comboBoxOperatorer.SelectionChanged += (ss, ee) => ChangedUserState();
            this.buttonOk.Click += (ss, ee) => Save();
        }

        /// <summary>
        /// 改变用户状态显示
        /// </summary>
        private void ChangedUserState()
        {
            // order.Flag must be one of the roles added in Init. Otherwise SelectedItem
            // stays null and this cast throws.
            this.textBoxUserNo.IsEnabled = (ELLADOR.Data.Table.UserS.EnumFlag)comboBoxOperatorer.SelectedItem != ELLADOR.Data.Table.UserS.EnumFlag.系统配置用户;
            // Both boxes follow one rule: choosing 系统配置用户 disables them, and any other role
            // enables them.
            this.textBoxPwd.IsEnabled = (ELLADOR.Data.Table.UserS.EnumFlag)comboBoxOperatorer.SelectedItem != ELLADOR.Data.Table.UserS.EnumFlag.系统配置用户;
        }

        /// <summary>
        /// 保存用户
        /// </summary>
        private void Save() 
        {
            order.GroupSId = uCGroupS1.SelectedObjectId;
            order.UserNO = this.textBoxUserNo.Text;
            order.Password = this.textBoxPwd.Password;
            order.Name = this.textBoxName.Text;
            order.Address = this.textBoxAddress.Text;
            order.Note = this.textBoxNote.Text;
            order.Phone = this.textBoxPhone.Text;

            order.Flag = (ELLADOR.Data.Table.UserS.EnumFlag)this.comboBoxOperatorer.SelectedItem;
            // IsChecked is a nullable bool, and only false maps to 否, so a null state is saved as
            // 启用.
            order.Enable = this.checkBoxEnable.IsChecked == false ? ELLADOR.Data.Table.UserS.EnumEnable.否 : ELLADOR.Data.Table.UserS.EnumEnable.启用;
            // An Id of -1 takes the insert path, and any other Id updates the existing record.
            ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus result = order.Id == -1 ? order.Insert() : order.Update();

            // On failure the window stays open and shows the status name, so the edits can be
            // corrected and saved again.
            if (result == ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus.操作成功)
                this.Close();
            else
                DrateNo.Utility.MessageWindow.Show(result.ToString());
        }

    }
}
