namespace DHserver.Plugins
{
    /// <summary>
    ///     服务器扩展的基类
    /// </summary>
    public class Plugin
    {
        /// <summary>
        /// 初始化扩展。
        /// </summary>
        /// <param name="host">服务器主窗口的回调接口。</param>
        /// <returns>初始化成功时返回 true； 否则返回 false。</returns>
        public virtual bool Initialize(IPluginHost host) { return host != null; }
        /// <summary>
        /// 终止扩展。
        /// </summary>
        public virtual void Terminate() { }
        /// <summary>
        /// 打开扩展的设置窗口。
        /// </summary>
        public virtual void ShowConfigWindow() { }
    }
}
