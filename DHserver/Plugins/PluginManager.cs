/*
 * Finds extension DLLs, loads them and keeps the ones that start successfully. Initialize must run
 * first to store the host that every plugin receives. LoadAllExtension scans the extension
 * directory and hands each DLL to LoadDllFile. LoadDllFile checks the file's product name, builds
 * an instance through CreatePluginInstance, and keeps it if its Initialize succeeds.
 * UnloadAllExtension calls Terminate on each kept plugin and then empties the list.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using DrateNo.Utility;
using DrateNo.Utility.IO;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using DrateNo.Utility.Reflect;

namespace DHserver.Plugins
{
    /// <summary>
    ///     插件管理器
    /// </summary>
    public sealed class PluginManager
    {
        /// <summary>
        ///     扩展类型
        /// </summary>
        public List<PluginInfo> Plugins => m_vPlugins;

        public delegate void IsLoadPlugin(DataTableS table);

        public static event IsLoadPlugin LoadPlugined;

        /// <summary>
        ///     初始化
        /// </summary>
        /// <param name="host"> 插件调用MainForm接口 </param>
        public void Initialize(IPluginHost host)
        {
            Debug.Assert(host != null);

            m_host = host;
        }

        /// <summary>
        ///     读取
        /// </summary>
        public void LoadAllExtension()
        {
            // Each plugin's Initialize receives m_host, so a null host would reach every plugin.
            Debug.Assert(m_host != null);

            try
            {
                var dirInfo = new DirectoryInfo(DbDefine.extensionDir);
                // Subfolders are searched too. An error here, such as a missing directory, ends
                // the whole scan and reaches the catch below. Errors from a single file are caught
                // inside LoadDllFile, so the loop goes on to the next file.
                var files = dirInfo.GetFiles("*.dll", SearchOption.AllDirectories);
                foreach (var fileInfo in files)
                    LoadDllFile("ExtensionForDHserver", fileInfo.FullName, null, DataTableText.Null, null,
                        null);
            }
            catch (Exception ex)
            {
                MessageWindow.Show("LoadAllExtension()  " + ex.Message);
            }
        }

        /// <summary>
        ///     卸载
        /// </summary>
        public void UnloadAllExtension()
        {
            //  通知扩展终止
            foreach (var pluginInfo in m_vPlugins)
            {
                Debug.Assert(pluginInfo.Interface != null);
                // Exceptions from Terminate are swallowed, so every remaining plugin still gets
                // its Terminate call before the list is cleared.
                if (pluginInfo.Interface != null)
                {
                    try
                    {
                        pluginInfo.Interface.Terminate();
                    }
                    catch (Exception)
                    {
                        Debug.Assert(false);
                    }
                }
            }

            //  清理内存
            m_vPlugins.Clear();
        }


        #region -------------- attribute --------------//
        private IPluginHost m_host = null;
        /// <summary>
        /// Plugins returns this same list object, so callers see the Add and Clear made here.
        /// </summary>
        private List<PluginInfo> m_vPlugins = new List<PluginInfo>();
        #endregion


        #region -------------- operation --------------//
        /// <summary>
        ///     建立扩展实例
        /// </summary>
        /// <param name="strFilePath"> 扩展模块路径 </param>
        /// <returns></returns>
        private static Plugin CreatePluginInstance(string strFilePath, string strTypeName)
        {
            Debug.Assert(strFilePath != null);
            if (strFilePath == null)
                throw new ArgumentNullException("尝试建立扩展实例失败 - " + strFilePath);

            string strClassName;
            // With no type name, the name comes from the file path. If the derived name is X, the
            // class requested is X.XExt.
            if (string.IsNullOrEmpty(strTypeName))
            {
                strClassName = UrlUtil.GetFileName(strFilePath);
                strClassName = UrlUtil.StripExtension(strClassName) + "." + UrlUtil.StripExtension(strClassName) +
                               "Ext";
            }
            else
                strClassName = strTypeName + "." + strTypeName + "Ext";

            try
            {
                // CreateInstanceFrom loads the assembly at that path and creates the named type.
                // Any failure, including a type that is not a Plugin, ends in the catch, which
                // returns null rather than throwing.
                var handle = Activator.CreateInstanceFrom(strFilePath, strClassName);
                var extension = handle.Unwrap() as Plugin;
                if (extension == null)
                    throw new FileLoadException();

                return extension;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        ///     根据路径读取拼装模块
        /// </summary>
        /// <param name="file"> 完整路径 </param>
        /// <returns> true:成功  false:失败 </returns>
        private bool LoadDllFile(string productName, string file, string strTypeName, DataTableText tableText,
            DataTableS dataTable, object tag)
        {
            if (!File.Exists(file))
                return false;

            var vi = FileVersionInfo.GetVersionInfo(file);
            // A DLL whose product name differs from productName is skipped silently. With the
            // value LoadAllExtension passes, only files stamped ExtensionForDHserver load.
            if (vi == null || vi.ProductName == null || vi.ProductName != productName)
            {
                return false;
            }

            try
            {
                var info = new PluginInfo(file, vi);

                //建立扩展实例
                info.Interface = CreatePluginInstance(info.FilePath, strTypeName);

                // When CreatePluginInstance returned null, this call throws. The catch then shows
                // the file name and message, and the file counts as failed.
                var succ = info.Interface.Initialize(m_host);
                // A plugin is kept only if its Initialize returned true and the product name is
                // the extension one, so only kept plugins later receive Terminate.
                if (succ && productName == "ExtensionForDHserver")
                    m_vPlugins.Add(info);

                return succ;
            }
            catch (Exception ex)
            {
                MessageWindow.Show(file + " - 模板加载错误\r\n" + ex.Message);
                return false;
            }
        }
        #endregion
    }
}
