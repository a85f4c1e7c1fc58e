/*
 * Every directory string ends with the platform separator, so subfolders and file names are
 * appended by plain concatenation. For example, a base of C:\App gives C:\App\Data\ and
 * C:\App\Config\drateNo.xml. The fields are public and writable; the PascalCase properties give
 * read-only access to the same values.
 */
using System;
using System.IO;
using ELLADOR.Data.Table;

namespace ELLADOR.Data
{
    /// <summary>
    /// 程序的目录、数据库文件与启动时读出的值。目录在类加载时由程序所在目录算出，
    /// 未连接数据库前即可读取；其余值在 SQLdata.InitSqlVar 中写入。
    /// </summary>
    public static class DbDefine
    {
        private static readonly string sep = Path.DirectorySeparatorChar.ToString();
        /// <summary>
        /// Static field initializers run in textual order, so sep must stay above baseDir, and
        /// baseDir above every path built from it; moving one lower would leave it null when read.
        /// </summary>
        public static string baseDir = AppDomain.CurrentDomain.BaseDirectory.EndsWith(sep)
            ? AppDomain.CurrentDomain.BaseDirectory : AppDomain.CurrentDomain.BaseDirectory + sep;
        public static string dataDir = baseDir + "Data" + sep;
        public static string extensionDir = baseDir + "Extension" + sep;
        public static string appConfigDir = baseDir + "Config" + sep;
        public static string appConfigFile = appConfigDir + "drateNo.xml";
        public static string printDir = baseDir + "Print" + sep;
        public static string logDir = baseDir + "Log" + sep;
        public static string langDir = baseDir + "Lang" + sep;
        public static string helpDir = baseDir + "Help" + sep;
        public static string dbFile = baseDir + "drateNo.db";

        /// <summary>零售客户（编号 000001）的 Id</summary>
        public static long posUserId = -1;
        /// <summary>现金账户的 Id</summary>
        public static long cashBankId = -1;
        /// <summary>最后一次结转的日期，未开账时为 null</summary>
        public static DateTime? jieZhuan = null;
        public static DateTime? JieZhuan { get { return jieZhuan; } }
        /// <summary>第一次结转（开账）</summary>
        public static JieZhuanS jieZhuanStart = null;
        public static JieZhuanS JieZhuanStart { get { return jieZhuanStart; } }
        /// <summary>客户端读取图片等附件的路径前缀</summary>
        public static string mediaFileDirForClient = string.Empty;
        public static string MediaFileDirForClient { get { return mediaFileDirForClient; } }
        public static string systemName = "华皓商业管理系统 - （社区版）";
        public static string SystemName { get { return systemName; } }
    }
}
