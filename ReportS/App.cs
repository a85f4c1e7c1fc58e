using DrateNo.Utility;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Threading;
using System.Windows;

namespace ReportS
{
	public class App : System.Windows.Application
	{
		private static MainWindow mw;

		private static Mutex mutex;

		public static MainWindow Window
		{
			get
			{
				return mw;
			}
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			bool flag;
			mutex = new Mutex(true, "ReportS.exe", out flag);
			if (flag)
			{
				mutex.ReleaseMutex();
				mw = new MainWindow();
				mw.Init(e.Args);
				mw.Show();
				return;
			}
			Current.Shutdown();
		}

		[STAThread]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		public static void Main()
		{
			App app = new App();
			app.Run();
		}
	}
}
