/*
 * Plugin entry for the building screens. For the Null, 公寓 and 楼层 menus it opens MainWindow
 * modeless, passing either the selected room or a new room built from the menu Tag, and it returns
 * false for any other table. Terminate closes that window.
 */
using System.Diagnostics;
using DrateNo.Plugins;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace HouseS
{
    /// <summary>
    /// 公寓插件：公寓、楼层菜单打开 MainWindow 的房间页；房屋管理（没有 Tag）打开楼的页。
    /// 菜单的 Tag 为楼的 Id 或 "楼Id.层号"；没有选中房间时按 Tag 新建该楼该层的房间。
    /// </summary>
    public class HouseSExt : Plugin
    {
        IPluginHost m_host = null;
        MainWindow form = null;

        public override bool Initialize(IPluginHost host)
        {
            Debug.Assert(host != null);
            if (host == null)
                return false;
            this.m_host = host;
            switch (this.TableText)
            {
                case DataTableText.Null:
                case DataTableText.公寓:
                case DataTableText.楼层:
                    form = new MainWindow();
                    var room = this.DataTable as RoomS;
                    long houseId;
                    // Tag "12.3" gives house 12 and floor 3, and Tag "12" gives floor 0. A null
                    // Tag gives one empty part that fails to parse, so Init runs without a room.
                    var tag = (this.Tag ?? string.Empty).ToString().Split('.');
                    if (room == null && long.TryParse(tag[0], out houseId))
                        room = new RoomS() { HouseSId = houseId, FloorId = tag.Length > 1 ? long.Parse(tag[1]) : 0 };
                    if (room == null) form.Init();
                    else form.Init(room);
                    form.Owner = host.WorkAreaWindow;
                    form.Show();
                    return true;
                default:
                    return false;
            }
        }

        public override void Terminate()
        {
            if (form != null)
                form.Close();
        }
    }
}
