/*
 * Plugin entry for project menus. The project list opens the project window for the passed
 * project. Task tracking and feedback open TaskWindow with the passed row or a new empty one. Both
 * windows are modal and owned by the host's work area, and Terminate runs once the dialog closes.
 */
using System.Windows;
using DrateNo.Plugins;
using DrateNo.Utility;

namespace ProjectS
{
    /// <summary>
    /// ProjectS外挂：项目、任务跟踪、问题反馈
    /// </summary>
    public class ProjectSExt : Plugin
    {
        /// <summary>
        /// Holds only the project window. TaskWindow is a local, so Terminate never closes it.
        /// </summary>
        private MainWindow window = null;

        public override bool Initialize(IPluginHost host)
        {
            if (host == null) return false;
            switch (this.TableText)
            {
                case DataTableText.项目列表:
                    window = new MainWindow();
                    window.Init(DataTable as ELLADOR.Data.Table.ProjectS);
                    window.Owner = host.WorkAreaWindow;
                    window.ShowDialog();
                    break;
                case DataTableText.任务跟踪:
                case DataTableText.问题反馈:
                    var taskWindow = new TaskWindow { Owner = host.WorkAreaWindow };
                    // The as cast gives null for a row of another type, so the menu then opens a
                    // new task or feedback item instead.
                    if (TableText == DataTableText.任务跟踪)
                        taskWindow.Init(DataTable as ELLADOR.Data.Table.ScheduleInProjectS ?? new ELLADOR.Data.Table.ScheduleInProjectS());
                    else
                        taskWindow.Init(DataTable as ELLADOR.Data.Table.FeedbackInProjectS ?? new ELLADOR.Data.Table.FeedbackInProjectS());
                    taskWindow.ShowDialog();
                    break;
            }
            Terminate();
            return true;
        }

        public override void Terminate()
        {
            if (window != null) window.Close();
        }
    }
}
