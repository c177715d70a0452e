using System.Windows;
using System.Windows.Controls;

namespace Reports
{
	public sealed partial class InfoWindow : BaseWindow
	{
		private string firstText;
		private string secondText;
		private string thirdText;
		private int number;
		private readonly QueryService queryService = new QueryService();

		public InfoWindow(string first, string second, string third, string fourth, int number)
		{
			base.Owner = Application.Current.MainWindow;
			this.firstText = first;
			this.secondText = second;
			this.thirdText = third;
			this.number = number;
			this.InitializeComponent();
			DialogHelper.SetText(this.InfoPanel.Editor, queryService.ReadOrWriteSetting(StringTable.Get(-371493933), null, null), StringTable.Get(-371484156));
			base.Show();
		}
		public InfoWindow(CalculationContext context)
		{
			base.Owner = context.OwnerWindow;
			this.InitializeComponent();
			DialogHelper.SetText(this.InfoPanel.Editor, queryService.ReadOrWriteSetting(StringTable.Get(-371493933), null, null), StringTable.Get(-371484156));
		}
		private void OnCloseClick(object sender, RoutedEventArgs e)
		{
			this.queryService.ReadOrWriteSetting(StringTable.Get(-371493933), DialogHelper.GetText(this.InfoPanel.Editor), null);
			base.Close();
		}
		public static string OpenModal(CalculationContext context)
		{
			new InfoWindow(context)
			{
				Owner = context.OwnerWindow,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			}.ShowDialog();
			return string.Empty;
		}
	}
}
