/*
 * Records a plugin file together with the version and description copied from its FileVersionInfo
 * at construction; Interface is the only member callers can set afterwards.
 */
using System.Diagnostics;

namespace DrateNo.Plugins
{
    /// <summary>
    ///     一个已装载的插件：文件及其实例
    /// </summary>
    public sealed class PluginInfo
    {
        public PluginInfo(string file, FileVersionInfo info)
        {
            FilePath = file;
            Version = info.FileVersion;
            Description = info.FileDescription;
        }
        public string FilePath { get; private set; }
        public string Version { get; private set; }
        public string Description { get; private set; }
        public Plugin Interface { get; set; }
    }
}
