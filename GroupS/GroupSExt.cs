/*
 * Opens the category editor as a modal dialog. The category kind is parsed from TableText's name
 * into GroupS.EnumFlag, so that name must exist in the enum. The selected record is passed in only
 * if it is a GroupS, and Terminate closes the window once the dialog returns.
 */
using System;
using DrateNo.Plugins;
using Group = ELLADOR.Data.Table.GroupS;

namespace GroupS
{
    /// <summary>
    /// GroupS外挂：新建或修改一个分类，种类取自 TableText（设备分类、客商分类、商品分类）
    /// </summary>
    public class GroupSExt : Plugin
    {
        private MainWindow window = null;

        public override bool Initialize(IPluginHost host)
        {
            if (host == null) return false;
            window = new MainWindow();
            window.Init((Group.EnumFlag)Enum.Parse(typeof(Group.EnumFlag), TableText.ToString()), DataTable as Group);
            window.Owner = host.WorkAreaWindow;
            window.ShowDialog();
            Terminate();
            return true;
        }

        public override void Terminate()
        {
            if (window != null) window.Close();
        }
    }
}
