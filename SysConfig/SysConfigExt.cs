/*
 * Opens the settings window modally over the host's work area and passes it the host's loaded
 * plugins. It returns false only for a null host.
 */
using DrateNo.Plugins;

namespace SysConfig
{
    /// <summary>
    /// 系统设置插件: 打开设置窗口
    /// </summary>
    public class SysConfigExt : Plugin
    {
        public override bool Initialize(IPluginHost host)
        {
            if (host == null) return false;
            var win = new MainWindow();
            win.Owner = host.WorkAreaWindow;
            win.Init(host.ExtentionManager.Plugins);
            win.ShowDialog();
            return true;
        }
    }
}
