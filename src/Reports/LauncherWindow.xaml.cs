using System.Windows;

namespace Reports {
	public sealed partial class LauncherWindow : BaseWindow {
		public LauncherWindow(string s, string a, string src, string u, int u2) {
			Owner = Application.Current.MainWindow;
			InitializeComponent();
			Viewer.InitializeShortcuts(this, s, a);
			Show();
		}
	}
}
