/*
 * Routes file reads and writes either to a local folder under DbDefine.baseDir or, when
 * NetUtility.LanClient is set, through the LAN client to NetUtility.ServerHost. Both public entry
 * points first make sure the folder exists under baseDir and then branch on whether LanClient is
 * null, so that shared static state decides which path a call takes. Local reads return the full
 * path when the file exists and an empty string otherwise. Local writes copy over any existing
 * file and report a missing source or a failed copy as false.
 */
using System;
using System.Windows;

namespace DrateNo.Utility.IO
{
    public class IoUtility
    {

        /// <summary>
        /// Callers get a full path, or an empty string for "not found". CheckDirectory runs before
        /// the branch, so the local folder is created even when the server branch is taken.
        /// </summary>
        public static string GetFile(string fileName,string directoryName)
        {
            CheckDirectory(directoryName);

            if (Net.NetUtility.LanClient == null)
            {
               return FromLocal(fileName, directoryName);
            }
            else
            {
                return FromServer(fileName, directoryName);
            }
        }

        
        /// <summary>
        /// Copies the file at fullFilePath into directoryName under baseDir, named fileName, or
        /// hands it to the LAN client. The result comes from whichever branch runs.
        /// </summary>
        public static bool SaveFile(string fullFilePath, string directoryName, string fileName)
        {
            CheckDirectory(directoryName);
            if (Net.NetUtility.LanClient == null)
            {
                return ToLocal(fullFilePath, directoryName, fileName);
            }
            else
            {
                return ToServer(fullFilePath, directoryName, fileName);
            }
        }



        #region FromServer
        private static string FromServer(string fileName, string directoryName)
        {
            return string.Empty;
        }


        private static bool ToServer(string fullFilePath, string directoryName, string fileName)
        {
            // The check applies only to debug builds. In release builds ServerHost is passed to
            // PerformSendFile as it is.
            System.Diagnostics.Debug.Assert(Net.NetUtility.ServerHost != null);

            FSLib.IPMessager.Entity.FileTaskItem[] fileTasks = new FSLib.IPMessager.Entity.FileTaskItem[] { new FSLib.IPMessager.Entity.FileTaskItem() };
            Net.NetUtility.LanClient.PerformSendFile(fileTasks, string.Empty, false, false, Net.NetUtility.ServerHost);

            return true;
        }
        #endregion


        #region FromLocal


        private static string FromLocal(string fileName, string directoryName)
        {
            // The path is built by plain concatenation, so baseDir needs a trailing separator. For
            // example, "C:\\app\\" + "img" + "\\" + "a.png" gives "C:\\app\\img\\a.png".
            string filePath = ELLADOR.Data.DbDefine.baseDir + directoryName + "\\" + fileName;
            if (System.IO.File.Exists(filePath))
                return filePath;
            else
                return string.Empty;
        }
        private static bool ToLocal(string fullFilePath, string directoryName, string fileName)
        {
            try
            {
                if (System.IO.File.Exists(fullFilePath))
                {
                    // Passing true overwrites a file of the same name instead of throwing.
                    System.IO.File.Copy(fullFilePath, ELLADOR.Data.DbDefine.baseDir + directoryName + "\\" + fileName, true);
                   
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ee)
            {
                // The exception is shown to the user and swallowed, so the caller only sees false.
                MessageWindow.Show(ee.Message);
                return false;
               
            }
            return true;

        }
        #endregion

        /// <summary>
        /// When creation fails the error is only shown, and the caller goes on. FromLocal then
        /// returns an empty string, and ToLocal's copy throws inside its own try and returns false.
        /// </summary>
        private static void CheckDirectory(string directoryName)
        {
            try
            {
                // The folder is made under baseDir, where ToLocal puts the file and FromLocal looks for it.
                if (!System.IO.Directory.Exists(ELLADOR.Data.DbDefine.baseDir + directoryName))
                {
                    System.IO.Directory.CreateDirectory(ELLADOR.Data.DbDefine.baseDir + directoryName);
                }
            }
            catch (Exception ee)
            {
                MessageWindow.Show(ee.Message);
                return;
            }
        }


    }
}
