using System.Windows;
using DrateNo.Plugins;
using DrateNo.Utility;

namespace ProjectS
{
    /// <summary>
    /// ProjectS外挂：项目
    /// </summary>
    public class ProjectSExt : Plugin
    {
        private MainWindow window = null;

        public override bool Initialize(IPluginHost host)
        {
            if (host == null) return false;
            switch (this.TableText)
            {
                case DataTableText.项目列表:
                    window = new MainWindow();
                    window.Init(DataTable as ELLADOR.Data.Table.ProjectS);
                    window.Owner = (Window)host.WorkAreaWindow;
                    window.ShowDialog();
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
