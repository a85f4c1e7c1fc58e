/*
 * Lets a user change the password, and Init must supply the user before Save runs. Save rejects a
 * wrong old password or mismatched new entries, then writes the new password and calls Update.
 */
using System.Windows;
using ELLADOR.Data.Table;

namespace DrateNo.Utility
{
    /// <summary>
    /// 用户修改自己的登录密码：原密码须相符，新密码须输入两次相同。
    /// </summary>
    public partial class ChangePwdWindow : Window
    {
        private UserS user;

        public ChangePwdWindow()
        {
            InitializeComponent();
            buttonSave.Click += (ss, ee) => Save();
        }

        public void Init(UserS user)
        {
            this.user = user;
            Title = "修改密码 - " + user.Name;
            // Puts the cursor in the old-password box.
            passwordOld.Focus();
        }

        private void Save()
        {
            if (passwordOld.Password != user.Password) { MessageWindow.Show("原密码错误"); return; }
            if (passwordNew.Password != passwordNew2.Password) { MessageWindow.Show("两次输入的新密码不一致"); return; }
            // The old value is kept so a failed update can be undone in memory.
            string old = user.Password;
            user.Password = passwordNew.Password;
            var status = user.Update();
            if (status != ELLADOR.Data.Table.DataTableS.EnumDatabaseStatus.操作成功)
            {
                // Restores the password so the in-memory user still matches the stored one after a
                // failed update.
                user.Password = old;
                MessageWindow.Show(status.ToString());
                return;
            }
            Close();
        }
    }
}
