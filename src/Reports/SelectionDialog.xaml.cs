/*
 * Places the window at the right edge, left edge or center of the primary screen, then closes it
 * with the selected font name stored in Tag.
 */
using System.Windows;
using System.Windows.Input;

namespace Reports
{
	public sealed partial class SelectionDialog : Window
	{
		public SelectionDialog(DialogMode mode)
		{
			InitializeComponent();
			// Uses the Width and Height set by InitializeComponent; any other mode keeps the
			// window's default position.
			if (mode == DialogMode.Right)
			{
				Left = SystemParameters.PrimaryScreenWidth - base.Width;
				Top = (SystemParameters.PrimaryScreenHeight - base.Height) / 2.0;
			}
			else if (mode == DialogMode.Left)
			{
				Left = 0.0;
				Top = (SystemParameters.PrimaryScreenHeight - base.Height) / 2.0;
			}
			else if (mode == DialogMode.Center)
			{
				Left = (SystemParameters.PrimaryScreenWidth - base.Width) / 2.0;
				Top = (SystemParameters.PrimaryScreenHeight - base.Height) / 2.0;
			}
			optionsListPanel.FontList.MouseDoubleClick += OnConfirm;
			confirmButton.Click += OnConfirm;
		}

		private void OnConfirm(object sender, RoutedEventArgs e)
		{
			base.Tag = optionsListPanel.GetSelectedFontName();
			Close();
		}

		/// <summary>
		/// Handles a list double-click the same way as the confirm button.
		/// </summary>
		private void OnConfirm(object sender, MouseButtonEventArgs e)
		{
			base.Tag = optionsListPanel.GetSelectedFontName();
			Close();
		}
	}
}
