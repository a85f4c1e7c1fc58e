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
