/*
 * Car-management plugin. Initialize opens the window matching the menu entry in TableText, passing
 * the selected record when it has the right type and a new one otherwise. The drive-plan window
 * for bookings and drive records is modeless and kept in drivePlan so Terminate can close it. The
 * car, fuel and car-record windows are modal and have closed by the time Initialize returns true.
 * A null host or an unhandled menu entry returns false.
 */
using System;
using System.Diagnostics;
using DrateNo.Plugins;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace CarS
{
    /// <summary>
    /// 车辆管理插件：预订车辆与行车记录打开出车单；车辆档案、油票记录及车辆记录（违章、事故、维修、投保、年审）打开各自的登记窗口。
    /// </summary>
    public class CarSExt : Plugin
    {
        IPluginHost m_host = null;
        DrivePlan drivePlan = null;

        public override bool Initialize(IPluginHost host)
        {
            // Debug.Assert acts only in debug builds; the check below still returns false in
            // release builds.
            Debug.Assert(host != null);
            if (host == null)
                return false;
            this.m_host = host;
            switch (this.TableText)
            {
                case DataTableText.预订车辆:
                case DataTableText.行车记录:
                    // 新单：预订为登记受理，行车记录为发车
                    var order = this.DataTable as CarDriveS ?? new CarDriveS() { Enable = this.TableText == DataTableText.行车记录 ? CarDriveS.EnumEnable.发车 : CarDriveS.EnumEnable.登记受理 };
                    drivePlan = new DrivePlan();
                    drivePlan.Init(order);
                    // Owning the window to the work area keeps it above that window.
                    drivePlan.Owner = host.WorkAreaWindow;
                    drivePlan.Show();
                    return true;
                case DataTableText.车辆档案:
                    var carWindow = new CarWindow { Owner = host.WorkAreaWindow };
                    carWindow.Init(this.DataTable as ELLADOR.Data.Table.CarS ?? new ELLADOR.Data.Table.CarS());
                    carWindow.ShowDialog();
                    return true;
                case DataTableText.油票记录:
                    var oilWindow = new CarRecord { Owner = host.WorkAreaWindow };
                    oilWindow.Init(this.DataTable as CarOilS ?? new CarOilS());
                    oilWindow.ShowDialog();
                    return true;
                case DataTableText.违章处罚:
                case DataTableText.事故赔偿:
                case DataTableText.维修保养:
                case DataTableText.投保记录:
                case DataTableText.年审记录:
                    // 菜单次序即 CarHealthS.EnumFlag 的值：驾驶证、事故赔偿、维修保养、保险、年审记录，与 WorkArea 列出各菜单记录所用的类别一致
                    var flag = (CarHealthS.EnumFlag)Array.IndexOf(new[] { DataTableText.违章处罚, DataTableText.事故赔偿, DataTableText.维修保养, DataTableText.投保记录, DataTableText.年审记录 }, this.TableText);
                    var healthWindow = new CarRecord { Owner = host.WorkAreaWindow };
                    // flag is the menu entry's position in the array, 0 to 4 (e.g. 维修保养 gives 2),
                    // and the case labels guarantee a match. Only a new record gets it; a stored
                    // one keeps its own flag, and the menu text becomes the window title.
                    healthWindow.Init(this.DataTable as CarHealthS ?? new CarHealthS() { Flag = flag }, this.TableText.ToString());
                    healthWindow.ShowDialog();
                    return true;
                default:
                    return false;
            }
        }

        public override void Terminate()
        {
            // Only the modeless drive-plan window can still be open here.
            if (drivePlan != null)
                drivePlan.Close();
        }
    }
}
