/*
 * Opens a MainWindow, owned by the host's work-area window and shown without blocking, on the
 * passed DataTable when it is a UniqueS, or else on a new UniqueS built with the flag parsed from
 * TableText; Terminate closes that window.
 */
using System;
using DrateNo.Plugins;

namespace UniqueS
{
    using UniqueS = ELLADOR.Data.Table.UniqueS;

    /// <summary>
    /// UniqueS外挂：新建或修改一条基础资料，种类取自 TableText
    /// </summary>
    public class UniqueSExt : Plugin
    {
        private MainWindow window = null;

        public override bool Initialize(IPluginHost host)
        {
            if (host == null) return false;
            // Parsed even when an existing record is passed, so Enum.Parse throws if TableText
            // names no EnumFlag member.
            var flag = (UniqueS.EnumFlag)Enum.Parse(typeof(UniqueS.EnumFlag), TableText.ToString());
            window = new MainWindow { Owner = host.WorkAreaWindow };
            window.Init(DataTable as UniqueS ?? new UniqueS(flag), TableText.ToString());
            window.Show();
            return true;
        }

        public override void Terminate()
        {
            if (window != null) window.Close();
        }
    }
}
