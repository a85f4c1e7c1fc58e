namespace DrateNo.Plugins
{
    /// <summary>
    ///     插件调用WorkArea接口
    /// </summary>
    public interface IPluginHost
    {
        /// <summary>
        /// Work area the plugins open their windows on.
        /// </summary>
        WorkArea WorkAreaWindow { get; }

        PluginManager ExtentionManager { get; }
    }
}
