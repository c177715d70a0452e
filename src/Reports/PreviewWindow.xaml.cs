namespace Reports {
	public sealed partial class PreviewWindow : BaseWindow {
		public PreviewWindow(string s, string a, string src, string u, int u2) {
			Owner = System.Windows.Application.Current.MainWindow;
			InitializeComponent();
			Preview.Setup(this, s, a);
			Show();
		}

		/// <summary>
		/// Egy lista kiválasztott cégére (ShortcutPanel4): a panel a lista felhasználójával és jogaival, a cégek
		/// listájában a cég kódjára állva
		/// </summary>
		public PreviewWindow(System.Windows.Window owner, string companyCode, CalculationContext context) {
			Owner = owner;
			InitializeComponent();
			Preview.Setup(this, context.UserCode, context.ddy);
			Preview.SelectCompany(companyCode);
			Show();
		}
	}
}
