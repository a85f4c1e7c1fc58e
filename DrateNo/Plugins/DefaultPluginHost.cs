/*
 * Gives plugins access to the work area. Initialize must be called with a non-null WorkArea before
 * ExtentionManager is read, because that getter dereferences the stored window.
 */
using System.Diagnostics;

namespace DrateNo.Plugins
{
    /// <summary>
    ///     插件调用WorkArea的接口 - 缺省实现
    /// </summary>
    internal sealed class DefaultPluginHost : IPluginHost
    {
        private WorkArea window = null;

        public WorkArea WorkAreaWindow
        {
            get { return window; }
        }

        public PluginManager ExtentionManager
        {
            get { return window.PluginManager; }
        }

        public void Initialize(WorkArea form)
        {
            Debug.Assert(form != null);
            window = form;
        }
    }
}
