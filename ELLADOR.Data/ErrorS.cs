/*
 * Appends a timestamped line to the current day's log file, creating the log directory first.
 * Every exception inside is swallowed, so a failed write is lost silently and does not reach the
 * caller.
 */
using System;
using System.IO;

namespace ELLADOR.Data
{
    /// <summary>
    /// 错误日志：每天一个文件 DbDefine.logDir + yyyyMMdd.txt。
    /// </summary>
    public static class ErrorS
    {
        public static void WriteLogFile(string text)
        {
            try
            {
                if (!Directory.Exists(DbDefine.logDir)) Directory.CreateDirectory(DbDefine.logDir);
                File.AppendAllText(DbDefine.logDir + DateTime.Now.ToString("yyyyMMdd") + ".txt",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + text + Environment.NewLine);
            }
            catch
            {
            }
        }
    }
}
