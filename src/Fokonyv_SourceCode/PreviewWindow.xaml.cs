namespace Reports {
	public sealed partial class PreviewWindow : BaseWindow {
		public PreviewWindow(string s, string a, string src, string u, int u2) {
			Owner = System.Windows.Application.Current.MainWindow;
			InitializeComponent();
			Preview.lyy(this, s, a);
			Show();
		}
	}
}
