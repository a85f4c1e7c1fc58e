/*
 * Read-only view that plugins get of the main window and its plugin manager.
 */
using DHserver;

namespace DHserver.Plugins
{
    /// <summary>
    ///     插件调用MainForm接口
    /// </summary>
    public interface IPluginHost
    {
        MainWindow WorkAreaWindow { get; }

        PluginManager ExtentionManager { get; }
    }
}
