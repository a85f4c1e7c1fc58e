/*
 * Collects login credentials through modal windows and turns them into a logged-in user. MiniLogin
 * reads one "account.password" entry and looks the pair up with UserS.GetObject.
 * ShowLoginWindowSuccess clears UserS.LoginUser, lets LoginWindow run, and reports success by
 * whether that static was set again.
 */
using DrateNo.Utility.Configuration;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using System;
using System.Windows;
namespace DrateNo.Utility.Login
{
    /// <summary>
    /// 登录工具类
    /// </summary>
    public class LoginUtility
    {
        /// <summary>
        /// 显示申请登录窗口
        /// </summary>
        public static UserS MiniLogin()
        {
            TextInputWindow form = new TextInputWindow();
            form.Init("格式：账号.密码（例如:001.000000）", null, true);
            form.ShowDialog();
            string text = form.GetText;
            if (string.IsNullOrEmpty(text) || !text.Contains("."))
                return null;
            // Splits at the first dot only, so "abc.x.y" gives account "abc" and password "x.y".
            int index = text.IndexOf('.', 0);
            string account = text.Substring(0, index);
            string password = text.Substring(index + 1);

            return UserS.GetObject(account, password);
        }
        /// <summary>
        /// 以模态方式显示登录界面，返回是否登录成功
        /// </summary>
        public static bool ShowLoginWindowSuccess(UserS.EnumFlag flag)
        {
            // Cleared first so that a user left over from an earlier login cannot make the check
            // below succeed.
            UserS.LoginUser = null;

            LoginWindow form = new LoginWindow();
            form.Init(flag);
            form.ShowDialog();

            return UserS.LoginUser != null;
        }
    }
}
