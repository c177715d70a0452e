using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Reports
{
	public sealed partial class FontPickerControl : UserControl
	{
		private IEnumerable<FontFamily> fonts;

		public FontPickerControl()
		{
			this.InitializeComponent();
			this.fonts = Fonts.SystemFontFamilies;
			this.FontList.ItemsSource = this.fonts;
		}
		public string GetSelectedFontName()
		{
			return this.FontList.SelectedIndex < 0 ? string.Empty : this.fonts.ElementAt(this.FontList.SelectedIndex).Source;
		}
	}
}
