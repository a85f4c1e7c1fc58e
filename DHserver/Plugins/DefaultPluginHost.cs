/*
 * Gives plugins access to the main window. Initialize stores the window, and both getters then
 * read it, so calling ExtentionManager before Initialize dereferences a null window and throws.
 */
using System.Diagnostics;
using DHserver;

namespace DHserver.Plugins
{
    /// <summary>
    ///     插件调用MainForm的接口 - 缺省实现
    /// </summary>
    internal sealed class DefaultPluginHost : IPluginHost
    {
        #region -------------- attribute --------------//
        /// <summary>
        /// Stays null until Initialize runs.
        /// </summary>
        private MainWindow window = null;

        public MainWindow WorkAreaWindow
        {
            get { return window; }
        }

        public PluginManager ExtentionManager
        {
            get { return window.PluginManager; }
        }
        #endregion


        #region -------------- operation --------------//
        public void Initialize(MainWindow form)
        {
            Debug.Assert(form != null);

            window = form;
        }
        #endregion
    }
}
