using System.IO;

namespace DrateNo.Utility
{
    /// <summary>
    /// 路径中的文件名处理
    /// </summary>
    public static class UrlUtil
    {
        /// <summary>
        /// 路径的文件名部分，如 c:\a\CorS.dll 得 CorS.dll
        /// </summary>
        public static string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        /// <summary>
        /// 去掉扩展名，如 CorS.dll 得 CorS
        /// </summary>
        public static string StripExtension(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName);
        }
    }
}

namespace DrateNo.Utility.Reflect
{
    /// <summary>
    /// 插件类型名：扩展 DLL 里要创建的类为 &lt;文件名&gt;.&lt;文件名&gt;Ext
    /// </summary>
    public static class PluginType
    {
        public static string ClassName(string filePath)
        {
            string name = UrlUtil.StripExtension(UrlUtil.GetFileName(filePath));
            return name + "." + name + "Ext";
        }
    }
}
