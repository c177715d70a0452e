/*
 * Shows a list of items from a shared connection object and reports which one is selected. The
 * item list comes from the connection's Provider call when the control is built and is bound to
 * the list control as its source.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Xaml;
using Shared;

namespace Reports
{
	public sealed partial class ItemPickerView : UserControl
	{
		private readonly List<ListItem2> items = null;

		/// <summary>
		/// Taken from a shared property looked up by a StringTable key. The constructor calls it,
		/// so the property must already hold a MyConnect instance.
		/// </summary>
		private readonly MyConnect connection = (MyConnect)Formatter.GetProperty(StringTable.Get(-371555370));

		public ItemPickerView()
		{
			InitializeComponent();
			items = connection.Provider();
			ItemList.ItemsSource = items;
		}

		public string GetSelectedName()
		{
			// With no selection the index is -1, and the method returns an empty string instead of
			// reading a null item.
			if (ItemList.SelectedIndex != -1)
			{
				return ((ListItem2)ItemList.SelectedItem).Name;
			}
			return string.Empty;
		}
	}
}
