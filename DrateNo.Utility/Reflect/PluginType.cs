/*
 * Builds the class name an extension DLL must contain from the DLL's path, e.g. Extension\Abc.dll
 * gives Abc.AbcExt.
 */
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
