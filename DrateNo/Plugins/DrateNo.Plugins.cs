/*
 * Loads add-in DLLs and hands each one the host callback plus optional data objects. Add-ins
 * derive from Plugin. PluginManager checks a DLL's product name, builds a type by naming rule,
 * sets TableText, DataTable and Tag, and then calls Initialize with the host. The manager's
 * Initialize must run first so that m_host is set. Extensions scanned from the extension folder
 * are kept for later termination, while plugins loaded one at a time raise the static LoadPlugined
 * event instead.
 */
namespace DrateNo.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.Remoting;
    using System.Security.Cryptography;
    using System.Security.Policy;
    using System.Windows;
    using System.Windows.Controls;
    using DrateNo.Utility;
    using DrateNo.Utility.IO;
    using ELLADOR.Data;
    using ELLADOR.Data.Table;
    using FSLib.IPMessager.Entity;
    using Image = System.Windows.Controls.Image;

    /// <summary>
    /// Base class for every loadable add-in; the default Initialize succeeds only when a host is
    /// given, and the default icon and update URL are null.
    /// </summary>
    public class Plugin
    {
        #region 构造\析构
	    #endregion
	
        #region 公用方法
        /// <summary>
        /// 初始化插件。
        /// </summary>
        /// <param name="host">主程序框架的回调接口。</param>        
        /// <returns>插件初始化成功时返回 true； 否则返回 false。</returns>
        public virtual bool Initialize(IPluginHost host) { return host != null; }
	    /// <summary>
        /// 终止插件。
        /// </summary>
        public virtual void Terminate() { }
	    #endregion
	
        #region 公用属性
        /// <summary>
        /// 获取与插件相关联的小图标。
        /// </summary>
        public virtual Image SmallIcon { get { return null; } }
        /// <summary>
        /// 获取插件信息的 Url。
        /// </summary>
        public virtual String UpdateUrl { get { return null; } }
        /// <summary>
        /// 文本库
        /// </summary>
        public DataTableText TableText { get; set; }
        /// <summary>
        /// 数据表
        /// </summary>
        public DataTableS DataTable { get; set; }
	    /// <summary>
        /// 扩展用的其它参数
        /// </summary>
        public object Tag { get; set; }
	    #endregion

        #region 内部成员
        #endregion
    }
    public sealed class PluginManager
    {
        #region 构造\析构
        #endregion

        #region 事件
        public delegate void IsLoadPlugin(DataTableS table);
        /// <summary>
        /// Static, so subscribers hear about plugin loads from every PluginManager instance;
        /// handlers receive the data table passed to LoadPlugin, which may be null.
        /// </summary>
        public static event IsLoadPlugin LoadPlugined;
        #endregion

        #region 公用方法
        public void Initialize(IPluginHost host)
        {
            Debug.Assert(host != null);
            m_host = host;
        }
        #endregion

        #region 公用属性
        public List<PluginInfo> Plugins {
            get { return m_vPlugins; }
        }
        #endregion

        #region 公用方法
        /// <summary>
        /// Searches the extension directory and all its subdirectories; any exception ends the scan
        /// at that point and is shown in a message window.
        /// </summary>
        public void LoadAllExtension()
        {
            Debug.Assert(m_host != null);
            try 
            {
                var dirInfo = new DirectoryInfo(DbDefine.extensionDir);
                var files = dirInfo.GetFiles("*.dll", SearchOption.AllDirectories);
                foreach (FileInfo item in files) LoadDllFile("ExtensionForDrateNo", item.FullName, null, 0, null, null);
            } catch (Exception ex){ MessageWindow.Show("LoadAllExtension()  " + ex.Message); }
        }
        /// <summary>
        /// Exceptions from Terminate are swallowed so one failing extension does not stop the
        /// others, and the list is cleared afterwards.
        /// </summary>
        public void UnloadAllExtension()
        {
            foreach (PluginInfo item in m_vPlugins)
            {
                Debug.Assert(item.Interface != null);
                if (item.Interface != null) {
                    try { item.Interface.Terminate(); } catch (Exception) { Debug.Assert(false); }
                }
            } m_vPlugins.Clear();
        }
        public bool LoadPlugin(string file, string strTypeName, DataTableText tableText, DataTableS dataTable = null, Object tag = null)
        {
            bool succ = LoadDllFile("PluginForDrateNo", file, strTypeName, tableText, dataTable, tag);
            if (succ && LoadPlugined != null) LoadPlugined(dataTable);
            return succ;
        }
        #endregion

        #region 内部方法
        static Plugin CreatePluginInstance(string strFilePath, string strTypeName)
        {
            Debug.Assert(strFilePath != null);
            if (strFilePath == null) throw new ArgumentNullException("尝试建立扩展实例失败 - " + strFilePath);
            string typeName;
            // Type name follows a fixed rule: a file whose name without extension is Foo yields
            // Foo.FooExt, and an explicit strTypeName Bar yields Bar.BarExt.
            if (String.IsNullOrEmpty(strTypeName))
            {
                typeName = UrlUtil.GetFileName(strFilePath);
                typeName = UrlUtil.StripExtension(typeName) + "." + UrlUtil.StripExtension(typeName) + "Ext";
            } else typeName = strTypeName + "." + strTypeName + "Ext";
            // Any failure here, including a type that is not a Plugin, gives null, which
            // LoadDllFile treats as a failed load.
            try
            {
                ObjectHandle handle = Activator.CreateInstanceFrom(strFilePath, typeName);
                var plugin = handle.Unwrap() as Plugin;
                if (plugin == null) throw new FileLoadException();
                return plugin;
            } catch { return null; } 
        }

	    bool LoadDllFile(string productName, string file, string strTypeName, DataTableText tableText, DataTableS dataTable, object tag)
        {
            if (!File.Exists(file)) return false;
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(file);
            // Only DLLs whose version resource product name matches are accepted:
            // ExtensionForDrateNo for the folder scan, PluginForDrateNo for LoadPlugin.
            if (fvi == null || fvi.ProductName == null || fvi.ProductName != productName) {
                return false;
            }
            var pi = new PluginInfo(file, fvi);
            pi.Interface = CreatePluginInstance(pi.FilePath, strTypeName);
            if (pi.Interface == null) return false;
		    // These properties are set before Initialize so the add-in can already use them while
		    // initialising.
		    pi.Interface.TableText = tableText;
		    pi.Interface.Tag = tag;
		    pi.Interface.DataTable = dataTable;
            bool succ = pi.Interface.Initialize(m_host);
            // Only extensions are tracked, so plugins loaded through LoadPlugin are never
            // terminated by UnloadAllExtension.
            if(succ && productName == "ExtensionForDrateNo") m_vPlugins.Add(pi);
    	    return succ;
	    }
	    #endregion
	
        #region 内部成员
        IPluginHost m_host = null;
        List<PluginInfo> m_vPlugins = new List<PluginInfo>();
        #endregion
    }

}
