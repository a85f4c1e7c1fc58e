using System.Diagnostics;
using DrateNo.Plugins;
using DrateNo.Utility;
using ELLADOR.Data.Table;

namespace CarS
{
    /// <summary>
    /// 车辆管理插件：预订车辆与行车记录打开出车单。
    /// 车辆档案、油票记录及车辆记录（违章、事故、维修、投保、年审）本插件没有窗口。
    /// </summary>
    public class CarSExt : Plugin
    {
        IPluginHost m_host = null;
        DrivePlan drivePlan = null;

        public override bool Initialize(IPluginHost host)
        {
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
                    drivePlan.Owner = host.WorkAreaWindow;
                    drivePlan.Show();
                    return true;
                default:
                    return false;
            }
        }

        public override void Terminate()
        {
            if (drivePlan != null)
                drivePlan.Close();
        }
    }
}
