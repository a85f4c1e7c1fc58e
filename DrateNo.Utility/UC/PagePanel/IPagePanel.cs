/*
 * Defines the contract for a paged list panel. The panel exposes the selected item or items and
 * the selected group, takes write-only foreground and background brushes, and is set up with user
 * UI parameters and display templates. It is filled either with a flat home list or with groups
 * plus items, and raises click, double-click, hyperlink and scroll events whose delegate types are
 * declared on UCPagePanel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using DrateNo.Utility.Configuration;
using DrateNo.Utility.UC.PagePanel;
using DrateNo.Utility.UC;
namespace DrateNo.Utility.UC.PagePanel
{
    public interface IPagePanel
    {
        #region 接口属性
        object SelectedItem { get; }
        IList SelectedItems { get; }
        #endregion
        #region GUI相关属性

        Object SelectedGroupItem { get; }
        /// <summary>
        /// The brushes can only be set, so callers cannot read the current colors back through this
        /// interface.
        /// </summary>
        Brush BackgroundBrush { set; }
        Brush ForegroundBrush { set; }
        #endregion

        void InitHomeData(IList obj);
        void InitData(IList<GroupS> groups, IList items);
        /// <summary>
        /// The params array lets a caller pass one or several template modes in a single call.
        /// </summary>
        void Init(UserUIparams userUIparams, params PageListView.EnumModeTemplete[] templeteName);


        /// <summary>
        /// 鼠标双击ListView中某个有效数据项时发生
        /// </summary>
        event UCPagePanel.dDoubleClickItem ItemDoubleClick;
        /// <summary>
        /// 单击ListView中某个有效数据项时发生
        /// </summary>
        event UCPagePanel.dClickItem ItemClick;
        /// <summary>
        /// 点击Hyperlink时发生
        /// </summary>
        event UCPagePanel.dHyperlinkClickItem HyperlinkClick;
        /// <summary>
        /// 当鼠标滚轮滚动时发生
        /// </summary>
        event UCPagePanel.dScrollMove ScrollMove;
    }
}
