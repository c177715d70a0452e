using System.Windows;

namespace Reports {
	public sealed partial class ReportWindow6 : BaseWindow {
		public ReportWindow6(string s, string a, string src, string u, int u2) {
			Owner = Application.Current.MainWindow;
			InitializeComponent();
			Report.SetupBindings(this, s, a);
			Show();
		}
	}
}
