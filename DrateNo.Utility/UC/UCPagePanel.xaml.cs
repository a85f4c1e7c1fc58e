/*
 * Hosts one of two pages in a Frame and switches between them by mode: 列表 uses a PageDataGrid and
 * 缩略图 uses a PageListView, both driven through IPagePanel. Init must run first, since it stores
 * the UserUIparams and builds the first page. LoadData keeps the groups and items, sorts by the
 * params' sort settings and passes them on. Mode switches rebuild the page from those stored
 * lists. Page events are relayed through private delegates to the public events, so subscribers
 * keep working after the page is replaced. Plugin menu items are attached to the context menu when
 * it first opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DATA = ELLADOR.Data.Table;
using System.ComponentModel;
using DrateNo.Utility.UC.PagePanel;


namespace DrateNo.Utility.UC
{
    /// <summary>
    /// 列表显示操作，主要是操作逻辑和UI显示操作
    /// </summary>
    public partial class UCPagePanel : UserControl
    {
        public delegate void dChangedMode(EnumMode oldMode, EnumMode newMode);

        public delegate void dDoubleClickItem(object item);//双击项目的代理

        /// <summary>
        /// Clicks use DataGridCellInfo even in the thumbnail view, where the item is wrapped with
        /// no column.
        /// </summary>
        public delegate void dClickItem(DataGridCellInfo cell);//点击项目的代理

        public delegate void dHyperlinkClickItem(object selectedItem);


        public delegate void dScrollMove(object sender, System.Windows.Input.ExecutedRoutedEventArgs e);//滚动条移动的事件



        public enum EnumMode
        {
            列表,
            缩略图

        }

        #region 私有变量


        /// <summary>
        /// Backing delegates for the public events. Handlers attach here rather than to the page,
        /// so they outlive the page that InitUI replaces.
        /// </summary>
        event dScrollMove scrollMove;

        /// <summary>
        /// The page currently shown. It stays null until Init runs, which is why the selection
        /// getters check it.
        /// </summary>
        IPagePanel pagePanel = null;

        IList<DATA.GroupS> groups = null;

        UserUIparams userUIparams = null;

        List<MenuItem> pluginMenuItem = new List<MenuItem>();

        dChangedMode changedMode;

        dDoubleClickItem doubleClickItem;

        dClickItem clickItem;

        dHyperlinkClickItem hyperlinkClickItem;

        /// <summary>
        /// The mode before the last Mode assignment; ReturnLastViewState goes back to it.
        /// </summary>
        EnumMode lastMode = EnumMode.列表;      

        IList homeData = null;

        #endregion

        public UCPagePanel()
        {
            InitializeComponent();
            // In the designer no handlers are wired, so the control renders without Init.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            InitEvent();
        }

        #region 公共变量

       
        public DataGridExt DataGridObj
        {
            get
            {
                // Returns null in 缩略图 mode or before Init.
                if (pagePanel as PageDataGrid == null)
                {
                    return null;
                }
                else
                {
                    return (pagePanel as PageDataGrid).dataGridExt1; 
                }
              
            }
        }

        public bool HideLieBiao
        {
            set
            {
                imageLieBiao.IsEnabled = false;
            }
        }

        #endregion
        public IList HomeData
        {
            get { return homeData; }
            // The value is always stored, but it reaches the page only when a page exists and the
            // params' mode is 缩略图 at that moment.
            set { homeData = value;
            LoadHomeData(value);
            }
        }

        public event dChangedMode ModeChanged
        {
            add { changedMode += value; }
            remove { changedMode -= value; }
        }

        public event dDoubleClickItem ItemDoubleClick
        {
            add { doubleClickItem += value; }
            remove { doubleClickItem -= value; }
        }

        public event dClickItem ItemClick
        {
            add { clickItem += value; }
            remove { clickItem -= value; }
        }

        public event dHyperlinkClickItem HyperlinkClick
        {
            add { hyperlinkClickItem += value; }
            remove { hyperlinkClickItem -= value; }
        }

        public event dScrollMove ScrollMove
        {
            add { scrollMove +=value;}
            remove { scrollMove -=value;}
            
        }

        public object SelectedItem
        {
            get
            {
                if (pagePanel == null)
                {
                    return null;
                }
                else
                {
                    return pagePanel.SelectedItem;
                }
            }
        }

        public object SelectedGroupItem
        {
            get
            {
                if (pagePanel == null)
                {
                    return null;
                }
                else
                {
                    return pagePanel.SelectedGroupItem;
                }
            }
        }


        public IList SelectedItems
        {
            get
            {
                if (pagePanel == null)
                {
                    return null;
                }
                else
                {
                    return pagePanel.SelectedItems;
                }
            }
        }

        /// <summary>
        /// The last list given to LoadData, kept so that mode changes can reload the new page.
        /// </summary>
        IList items = null;

        /// <summary>
        /// 当前可视模式
        /// </summary>
        public EnumMode Mode
        {
            get { return mode; }
            set
            {
                // Assigning Mode replaces lastMode each time. For example, going from 列表 to 缩略图
                // makes lastMode 列表; ReturnLastViewState then sets 列表 and lastMode becomes 缩略图, so
                // calling it twice toggles between the two.
                lastMode = mode;
                mode = value;
                InitUI();

                // Needs Init to have run first, since pagePanel is null before that.
                pagePanel.InitData(groups, items);
            }
        }

        EnumMode mode = EnumMode.列表;


        PageListView.EnumModeTemplete listViewGroupTempleteName = PageListView.EnumModeTemplete.HeaderItemTemplateHaveImgAndText;

        public PageListView.EnumModeTemplete ListViewGroupTempleteName
        {
            get { return listViewGroupTempleteName; }
            set { listViewGroupTempleteName = value; }
        }

        PageListView.EnumModeTemplete listViewBodyTempleteName = PageListView.EnumModeTemplete.BodyItemTemplateHaveImgAndText;

        public PageListView.EnumModeTemplete ListViewBodyTempleteName
        {
            get { return listViewBodyTempleteName; }
            set
            {
                listViewBodyTempleteName = value;
                //如果是缩略图模式下，则立刻执行list的重构
                if (userUIparams.Mode == EnumMode.缩略图)
                {
                    InitUI();
                    pagePanel.InitData(groups, items);
                }

            }
        }

        public IList Items
        {
            get { return items; }
        }

        public Frame Frame { get { return frame1; } }

        public void Init(UserUIparams userUIparams, PageListView.EnumModeTemplete bodyTempleteName = PageListView.EnumModeTemplete.Null)
        {
            this.userUIparams = userUIparams;
            // Both mode fields start at the params' mode, so ReturnLastViewState does nothing
            // until Mode has been assigned once.
            this.mode = userUIparams.Mode;
            this.lastMode = userUIparams.Mode;
            this.listViewBodyTempleteName = bodyTempleteName;
            // A Null body template hides the 缩略图 button so the user can't switch views. The group
            // template keeps its current value.
            if (bodyTempleteName == PageListView.EnumModeTemplete.Null)
            {
                //不能修改缩略图模式
                imageSuoLueTu.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                //允许修改缩略图模式
                imageSuoLueTu.Visibility = System.Windows.Visibility.Visible;

                this.listViewBodyTempleteName = bodyTempleteName;
            }
            InitUI();
            frame1.Navigate(pagePanel);


        }

        public void AddContextMenuItemForPlugin(MenuItem menu)
        {
            pluginMenuItem.Add(menu);
        }
        /// <summary>
        /// 加载分组和数据
        /// </summary>
        public void LoadData(IList<DATA.GroupS> groups, IList items)
        {
            // Data given before Init is dropped, because there is no page yet.
            if (pagePanel == null) return;

            this.groups = groups;
            if (groups != null)
            {
                imageLieBiao.Visibility = System.Windows.Visibility.Visible;
                //允许修改缩略图模式
                if (listViewGroupTempleteName == PageListView.EnumModeTemplete.Null || listViewBodyTempleteName == PageListView.EnumModeTemplete.Null)
                {
                    imageSuoLueTu.Visibility = System.Windows.Visibility.Visible;
                    listViewGroupTempleteName = PageListView.EnumModeTemplete.HeaderItemTemplateHaveImgAndText;
                    listViewBodyTempleteName = PageListView.EnumModeTemplete.BodyItemTemplateHaveImgAndText;
                    pagePanel.Init(userUIparams, listViewGroupTempleteName, listViewBodyTempleteName);
                } 


            }


            this.items = items;


            // Called with the stored list before the page receives it, using the params' SortName
            // and SortDirection.
            NormalUtility.SortColumn(items, userUIparams.SortName, userUIparams.SortDirection);

            pagePanel.InitData(groups, items);
        }

        /// <summary>
        /// 返回上一个视图。所有用UCPagePanel实现表的UI更改，由它返回上一个视图。
        /// 对插件编写人员而言，如果想更改视图，则可以直接调用UCPagePanel的公共变量。
        /// </summary>
        public void ReturnLastViewState()
        {
            // Unlike ChangeMode, this does not update userUIparams.Mode or raise ModeChanged.
            Mode = this.lastMode;
        }


        #region private

        private void InitEvent()
        {
            // Both buttons go through ChangeMode, which ignores a click for the current mode or
            // before data is loaded.
            imageLieBiao.MouseUp += (ss, ee) => ChangeMode(EnumMode.列表);
            imageSuoLueTu.MouseUp += (ss, ee) => ChangeMode(EnumMode.缩略图);

            this.ContextMenuOpening += (ss, ee) => ConfigContextMenu();
        }

        /// <summary>
        /// 动态绑定菜单
        /// </summary>
        private void ConfigContextMenu()
        {
            // Only the first plugin item is checked, so the whole list is added at once, on the
            // first opening after any item has been registered.
            if (pluginMenuItem.Count == 0) return;

            if (this.ContextMenu.Items.Contains(pluginMenuItem[0]))
                return; //说明已经绑定过菜单了

            foreach (MenuItem mi in pluginMenuItem)
                this.ContextMenu.Items.Add(mi);



        }

        private void LoadHomeData(IList homeData)
        {
            if (pagePanel == null) return;

            //如果是缩略图模式，则固定加载主页模板
            if (userUIparams.Mode == EnumMode.缩略图)
            {
                // Home data goes only to the thumbnail page; in 列表 mode it is only stored.
                pagePanel.InitHomeData(homeData);

            }
        }


        /// <summary>
        /// 主要是用来切换界面上的视图模式的
        /// </summary>
        /// <param name="newMode"></param>
        private void ChangeMode(EnumMode newMode)
        {
            // The page is rebuilt first. ModeChanged is raised while userUIparams.Mode still holds
            // the old value, and only then is the params' mode updated. For example, clicking 缩略图
            // while in 列表 raises (列表, 缩略图).
            if (items == null || userUIparams.Mode == newMode) return;
            Mode = newMode;
            if(changedMode!=null)
            changedMode(userUIparams.Mode, newMode);
            userUIparams.Mode = newMode;




        }

        /// <summary>
        /// 根据模式来初始化UI
        /// </summary>
        private void InitUI()
        {
            switch (mode)
            {
                case EnumMode.列表:
                    // A page is created only when the type changes. Each switch back makes a fresh
                    // page, so earlier selection is not kept, and handlers are wired only on the
                    // new page.
                    if (!(pagePanel is PageDataGrid))
                    {
                        pagePanel = new PageDataGrid();
                        (pagePanel as PageDataGrid).ItemDoubleClick += new dDoubleClickItem(pagePanel_ItemDoubleClick);
                        (pagePanel as PageDataGrid).ItemClick += new dClickItem(pagePanel_ItemClick);
                        (pagePanel as PageDataGrid).ScrollMove += pagePanel_ScrollMove;
                       (pagePanel as PageDataGrid).HyperlinkClick +=pagePanel_HyperlinkClick;

                        //理论上讲背景应该都一样
                        (pagePanel as PageDataGrid).BackgroundBrush = this.Background;
                        (pagePanel as PageDataGrid).ForegroundBrush = this.Foreground;

                    }
                    frame1.Navigate(pagePanel);
                    // The grid page is given only the body template name.
                    pagePanel.Init(userUIparams, this.listViewBodyTempleteName);
                    break;
                case EnumMode.缩略图:
                    if (!(pagePanel is PageListView))
                    {
                        // Only ItemDoubleClick and ScrollMove are relayed from this page, so
                        // ItemClick and HyperlinkClick subscribers hear nothing in 缩略图 mode.
                        pagePanel = new PageListView();
                        (pagePanel as PageListView).ItemDoubleClick += new dDoubleClickItem(pagePanel_ItemDoubleClick);
                        (pagePanel as PageListView).ScrollMove += pagePanel_ScrollMove;

                        //理论上讲背景应该都一样
                        (pagePanel as PageListView).BackgroundBrush = this.Background;
                        (pagePanel as PageListView).ForegroundBrush = this.Foreground;
                    }
                    frame1.Navigate(pagePanel);
                    // Both names are passed, and PageListView reads the first as the group
                    // template and the last as the item template.
                    pagePanel.Init(userUIparams, this.listViewGroupTempleteName,
                        this.listViewBodyTempleteName);
                    break;

            }

        }

        //以下定义四个通知事件
        /// <summary>
        /// 当UC要求页面发生DataGrid超链接单击的的方法
        /// </summary>
        private void pagePanel_HyperlinkClick(object cell)
        {
            // Each relay checks for subscribers first, because invoking a null delegate throws.
            if(hyperlinkClickItem!=null)
            hyperlinkClickItem(cell);
        }

        private void pagePanel_ScrollMove(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if(scrollMove!=null)
            scrollMove(sender,e);
        }

        private void pagePanel_ItemClick(DataGridCellInfo cell)
        {
            if(clickItem!=null)
            clickItem(cell);
        }
        /// <summary>
        /// 当UC要求页面发生双击的时候触发
        /// </summary>
        private void pagePanel_ItemDoubleClick(object item)
        {
            if(doubleClickItem!=null)
            doubleClickItem(item);
        }


        #endregion



    }
}
