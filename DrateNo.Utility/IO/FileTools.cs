/*
 * Provides file helpers for a WPF client: comparing version strings, showing Windows Forms
 * open/save dialogs, hashing files with MD5, creating a Windows folder share through WMI, and
 * importing or exporting grid data. Export and import both go through GetFileFormat. When no file
 * name is given, it asks for one through GetFile, then picks a CSV, Excel or text handler from the
 * extension. Failures are mostly shown with MessageWindow and turned into empty or null results
 * rather than exceptions. CheckVerByAssembly also writes into the shared DrateNoConfig.AppConfig.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DrateNo.Utility.UC;
using ELLADOR.Data;
using ELLADOR.Data.Interface;
using ELLADOR.Data.Table;
using System.Windows.Forms;
using System.Xml;
using DrateNo.Utility.Configuration;

namespace DrateNo.Utility.IO
{
    public class FileTools
    {
         /// <summary>
        /// 检查版本号
        /// </summary>
        /// <param name="newVer">新版本号</param>
        ///  <param name="oldVer">原版本号</param>
        /// <returns>返回新版本号</returns>
        public static string CheckVerByAssembly(string newVer, string oldVer)
        {
            // Null means "nothing to update": a version missing on either side, an unreadable
            // descriptor, or a version equal to oldVer. Any other outcome returns the new version
            // text.
            if (string.IsNullOrEmpty(newVer) || string.IsNullOrEmpty(oldVer))
                return null;
            string ver = newVer;
            bool isForce = false;
             // A newVer ending in ".xml" is loaded as an update descriptor, and the version is
             // read from its Update/Ver element; otherwise newVer is the version itself. The
             // comparison below is plain string equality, so "1.0" and "1.0.0" count as different.
             if (newVer.EndsWith(".xml"))
            {
                try
                {
                    XmlDocument xmldoc = new XmlDocument();
                    // With no resolver, DTDs and external entities referenced by the file are not
                    // fetched while it loads.
                    xmldoc.XmlResolver = null;
                    xmldoc.Load(newVer);
                    ver = xmldoc.SelectSingleNode("Update/Ver").InnerText;
                }
                catch {
                    // Any load or lookup failure ends here as null. That includes a missing
                    // Update/Ver node, where SelectSingleNode returns null and InnerText throws.
                    return null;
                }
            }

             if (ver == oldVer)
                 return null;
             // Whenever a differing version is returned, ForceUpdate in the shared config is set
             // to isForce, which is false at this point.
             DrateNoConfig.AppConfig.ForceUpdate = isForce;
            return ver;
        }

        /// <summary>
        /// Shows a single-file open dialog when isOpen is true, otherwise a save dialog. It returns
        /// the chosen path, or an empty string on cancel.
        /// </summary>
        public static string GetFile(bool isOpen, params string[] filter)
        {
            string filename = string.Empty;
            if (isOpen)
            {
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.Multiselect = false;
                    if (filter == null || filter.Length == 0)
                        ofd.Filter = "所有文件 (*.*)|*.*";
                    else
                    {
                        StringBuilder strB = new StringBuilder();
                        foreach (string item in filter)
                        {
                            // Each extension adds one description|pattern pair. For {".xls",
                            // ".csv"} the builder holds "(*.xls)|*.xls|(*.csv)|*.csv|", and the
                            // next step removes the trailing bar so the filter ends on a pattern.
                            strB.Append("(*" + item + ")|*" + item + "|");
                        }
                        ofd.Filter = strB.Remove(strB.Length - 1, 1).ToString();
                    }
                    if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        filename = ofd.FileName;
                }
            }
            else
            {
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    if (filter == null || filter.Length == 0)
                        sfd.Filter = "所有文件 (*.*)|*.*";
                    else
                    {
                        StringBuilder strB = new StringBuilder();
                        foreach (string item in filter)
                        {
                            strB.Append("(*" + item + ")|*" + item + "|");
                        }
                        sfd.Filter = strB.Remove(strB.Length - 1, 1).ToString();
                    }
                    if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        filename = sfd.FileName;
                }
            }
            return filename;
        }

        /// <summary>
        /// 获取文件的MD5值。
        /// </summary>
        /// <param name="filePath">需要计算MD5值的文件的绝对路径。</param>
        public string GetFileMD5(string filePath)
        {
            string ret = "";
            string sFileMD5 = "";
            byte[] retVal;
            FileStream file = null;
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            try
            {
                // FileShare.ReadWrite lets a file that another process holds open for writing
                // still be hashed. The result is the 16 hash bytes as 32 uppercase hex digits with
                // the dashes removed; on any failure the message is shown and an empty string is
                // returned.
                file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                retVal = md5.ComputeHash(file);
                file.Close();
                sFileMD5 = BitConverter.ToString(retVal);
                sFileMD5 = sFileMD5.Replace("-", "");
                ret = sFileMD5;
            }
            catch(Exception ex)
            {
                MessageWindow.Show(ex.Message);
            }
            return ret;
        }

        public bool ShareFolder(string polderPath, string shareName, string description)
        {
            try
            {
                // Trailing backslashes are stripped before the path is passed to Win32_Share, so
                // "D:\Data\\" becomes "D:\Data".
                while (polderPath.EndsWith("\\"))
                    polderPath = polderPath.Remove(polderPath.Length - 1);
                #region 使用Win32_Share
                ManagementClass managementClass = new ManagementClass("Win32_Share");
                ManagementBaseObject inParameters = managementClass.GetMethodParameters("Create");
                inParameters["Description"] = description;
                inParameters["Name"] = shareName;
                inParameters["Path"] = polderPath;
                // Type 0 asks WMI for a disk drive share.
                inParameters["Type"] = 0x0;
                ManagementBaseObject outParams = managementClass.InvokeMethod("Create", inParameters, null);
                #endregion
                // Create does not throw when it fails (name taken, access denied, bad path): its
                // ReturnValue is then other than 0.
                if ((uint)outParams["ReturnValue"] != 0)
                {
                    MessageWindow.Show("共享目录初始化失败");
                    return false;
                }
                return true;
            }
            catch
            {
                MessageWindow.Show("共享目录初始化失败");
                return false;
            }
        }

        /// <summary>
        /// Loads ELLADOR.Data.Table.&lt;tableName&gt; from ELLADOR.Data.dll under DbDefine.baseDir. The
        /// type needs a public parameterless constructor.
        /// </summary>
        public IDataImport CreateInstance(string tableName)
        {
            try
            {
                // The assembly is loaded from a file path, and the type is looked up by its full
                // name, so tableName must match a class name under ELLADOR.Data.Table exactly. If
                // the created object does not implement IDataImport, the as-cast gives null
                // without any message.
                ObjectHandle handle = Activator.CreateInstanceFrom(DbDefine.baseDir + "ELLADOR.Data.dll", "ELLADOR.Data.Table." + tableName);
                return handle.Unwrap() as IDataImport;
            }
            catch
            {
                // Every exception, whatever its cause, gets this same message and a null result.
                MessageWindow.Show("缺乏构造函数");
                return null;
            }
        }

        public void ExportDataGridToFile(DataGridExt grid, string fileName = null)
        {
            // A null or empty grid, a cancelled file choice or an unknown extension all end the
            // export without any message.
            if (grid == null)
                return;
            if (!grid.HasItems)
                return;
            IFileIO iFile = GetFileFormat(false, fileName);
            if (iFile == null)
                return;
            iFile.ExportDataGridToFile(grid);
            // Process.Start on the file path opens it with the program the shell associates with
            // its extension.
            if (MessageWindow.Show("", iFile.FileName + " 导出成功,是否打开文件?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                Process.Start(iFile.FileName);
        }

        public DataTable ImportFileToDataTable(string tableName, string fileName = null)
        {
            IFileIO iFile = GetFileFormat(true, fileName);
            if (iFile == null)
                return null;

            // If the table name cannot be loaded as an IDataImport, the import stops with a
            // message before the file is read.
            IDataImport iDT = CreateInstance(tableName);
            if (iDT == null)
            {
                MessageWindow.Show("当前项目不支持数据导入");
                return null;
            }

            return iFile.ImportFileToDataTable();
        }

        private IFileIO GetFileFormat(bool isOpen, string fileName)
        {
            IFileIO iFile = null;
            // With no name given, the user picks a file, and the dialog offers only .xls, .csv and
            // .txt.
            if (string.IsNullOrEmpty(fileName))
                fileName = GetFile(isOpen, new string[] { ".xls", ".csv", ".txt" });
            if (string.IsNullOrEmpty(fileName))
                return iFile;
            string extension = System.IO.Path.GetExtension(fileName);
            // Matching is case-sensitive and includes the dot, so "sales.XLS" or a ".xlsx" file
            // selects no handler. The Debug.Assert then fires in debug builds, and callers get
            // null.
            switch (extension)
            {
                case ".csv":
                    iFile = new CsvTool();
                    break;
                case ".xls":
                    iFile = new ExcelTool();
                    break;
                case ".txt":
                    iFile = new TxtTool();
                    break;
            }
            System.Diagnostics.Debug.Assert(iFile != null);
            if (iFile == null)
                return iFile;
            // The handler carries the path itself, so its later import or export calls take no
            // file argument.
            iFile.FileName = fileName;
            return iFile;
        }


    }


}
