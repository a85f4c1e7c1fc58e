/*
 * Describes one menu entry and its child entries, carrying the data table, display template and
 * permission flags a page needs to show a table. Setting TableText is the key step: it also
 * overwrites Name and finds or creates the matching UserUIparams in
 * DrateNoConfig.UserConfig.DataGridBinding. Because of that, UserParams stays null until TableText
 * is assigned. TableName falls back lazily to the part of DllFile before its first dot. Authority
 * asks the logged-in user for rights on TableText each time it is read.
 */
using DrateNo.Utility.Configuration;
using DrateNo.Utility.UC.PagePanel;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace DrateNo.Utility
{   /// <summary>
    /// 菜单项绑定 ，主菜单，子菜单
    /// </summary>
    public class MenuItemBinding
    {
        /// <summary>
        /// 右键菜单集合
        /// </summary>
        public List<MenuItem> ContextMenuItems { get; set; }
        /// <summary>
        /// 标志是否需要刷新子菜单
        /// </summary>
        public bool MustRefreshSubItem
        {
            get { return mustRefreshSubItem; }
            set { mustRefreshSubItem = value; }
        }
        private bool mustRefreshSubItem = false;
        /// <summary>
        /// 数据模版模式
        /// </summary>
        public PageListView.EnumModeTemplete DataTempleteName
        {
            get { return dataTempleteName; }
            set { dataTempleteName = value; }
        }
        private PageListView.EnumModeTemplete dataTempleteName = PageListView.EnumModeTemplete.Null;
        private string tableName = string.Empty;
        /// <summary>
        /// 菜单表名
        /// </summary>
        public string TableName
        {
            get
            {
                // An empty name counts as unset and is derived once, then cached; e.g. DllFile
                // "Orders.Page.dll" gives "Orders". Assigning "" makes the next read derive it
                // again.
                if (string.IsNullOrEmpty(tableName))
                    tableName = DllFile.Split('.')[0];
                return tableName;
            }
            set { tableName = value; }
        }
        public override string ToString()
        {
            // Uses TableText rather than Name, so the text after the dash follows the bound table.
            return Name + " - " + TableText;
        }
        /// <summary>
        /// 菜单名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Dll文件名称
        /// </summary>
        public string DllFile { get; set; }
        /// <summary>
        /// 是否允许打印
        /// </summary>
        public bool CanPrint
        {
            get { return print; }
            set { print = value; }
        }
        private bool print = false;
        /// <summary>
        /// 是否允许点击新增
        /// </summary>
        public bool CanNew
        {
            get { return add; }
            set { add = value; }
        }
        private bool add = true;
        /// <summary>
        /// 获取权限
        /// </summary>
        public UserS.EnumAuthority Authority
        {
            // Reads UserS.LoginUser on every access, so a user must be logged in, and the result
            // follows later TableText changes.
            get { return UserS.LoginUser.GetAuthority(TableText); }
        }
        private DataTableText tableText = DataTableText.Null;
        /// <summary>
        /// 数据库绑定表名称
        /// </summary>
        public DataTableText TableText
        {
            get { return tableText; }
            set
            {
                tableText = value;
                // Name is overwritten here, so a different label must be set after TableText.
                this.Name = TableText.ToString();
                // Entries are matched by TableText, so every menu item for one table shares a
                // single column-settings object. A new entry is added to the shared configuration
                // list, so later lookups find it.
                UserUIparams uip = DrateNoConfig.UserConfig.DataGridBinding.Find((f) => { return f.TableText == TableText; });
                if (uip == null)
                    DrateNoConfig.UserConfig.DataGridBinding.Add(uip = new UserUIparams { TableText = TableText });
                userParams = uip;
            }
        }
        private DataTableS dataTable = null;
        /// <summary>
        /// 数据表
        /// </summary>
        public DataTableS DataTable
        {
            get { return dataTable; }
            set { dataTable = value; }
        }
        private object tag = null;
        /// <summary>
        /// 附加数据
        /// </summary>
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        List<MenuItemBinding> subItems = new List<MenuItemBinding>();
        /// <summary>
        /// 子菜单
        /// </summary>
        public List<MenuItemBinding> SubItems
        {
            get { return subItems; }
            set { subItems = value; }
        }


        /// <summary>
        /// Assigned only in the TableText setter; the public property has no setter.
        /// </summary>
        private UserUIparams userParams = null; 
        /// <summary>
        /// 数据显示列绑定
        /// </summary>
        public UserUIparams UserParams
        {
            get { return userParams; }
        }
    }
}
