/*
 * Describes a loaded plugin file for the plugin list. Name, version and description are fixed at
 * construction: the name from the file name without its extension, the other two from the file's
 * version resource. Interface is assigned afterwards.
 */
using System.Diagnostics;

namespace DHserver.Plugins
{
    /// <summary>
    ///     一个已装载的扩展：扩展列表显示它的名称、版本和说明
    /// </summary>
    public sealed class PluginInfo
    {
        public PluginInfo(string file, FileVersionInfo info)
        {
            FilePath = file;
            // E.g. a path ending in Sample.dll gives the name Sample.
            Name = System.IO.Path.GetFileNameWithoutExtension(file);
            Version = info.FileVersion;
            Description = info.FileDescription;
        }
        public string Name { get; private set; }
        public string Version { get; private set; }
        public string Description { get; private set; }
        public string FilePath { get; private set; }
        public Plugin Interface { get; set; }
    }
}
