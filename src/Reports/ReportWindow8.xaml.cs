/*
 * Builds a report window that collects several coded and date filter fields through a BindingHost
 * controller, a checkable list of names, and export options, then runs an export. Either
 * constructor sets the owner, calls SetupFields, then shows the window. SetupFields registers each
 * field with the controller and hands it LoadData to fill the combos and list, and RunExport to
 * run on save. The checkable collection is replaced in LoadData, and the check-all buttons then
 * act on that current collection.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Xaml;
using Shared;

namespace Reports
{
	public sealed partial class ReportWindow8 : BaseWindow
	{
		private int filterKind;

		private readonly Formatter formatter = new Formatter();

		private readonly CodeValidator codeValidator = new CodeValidator();

		private readonly MyConnect connection = (MyConnect)Formatter.GetProperty(StringTable.Get(-371555370));

		private string startDate = string.Empty;

		private string endDate = string.Empty;

		private string pendingText = string.Empty;

		/// <summary>
		/// Created in SetupFields and passed to the exporter, so it holds the field values at
		/// export time.
		/// </summary>
		private BindingHost controller;

		private readonly Localizer localizer = new Localizer((string)Formatter.GetProperty(StringTable.Get(-371555386)));

		private readonly QueryService queryService = new QueryService();

		private string yearText = null;

		/// <summary>
		/// Becomes the starting value of the first field, so it must be set before SetupFields
		/// runs.
		/// </summary>
		private readonly string initialValue = string.Empty;

		/// <summary>
		/// LoadData swaps this for a fresh collection and rebinds ItemsList. The bulk check
		/// handlers read this field at click time, so they act on whatever LoadData loaded last.
		/// </summary>
		private ObservableCollection<CheckableItem> checkedItems = new ObservableCollection<CheckableItem>();

		public ReportWindow8(string initStartDate, string initEndDate, string mDate, string mPct, int filterType)
		{
			InitializeComponent();
			base.Owner = Application.Current.MainWindow;
			startDate = initStartDate;
			endDate = initEndDate;
			filterKind = filterType;
			SetupFields();
			Show();
		}

		/// <summary>
		/// Sets initialValue before SetupFields, because the first field is created from it.
		/// </summary>
		public ReportWindow8(Window owner, string ownerName)
		{
			initialValue = ownerName;
			base.Owner = owner;
			InitializeComponent();
			SetupFields();
			Show();
		}

		/// <summary>
		/// Opens a window owned by the request's parent window and seeded with its initial value.
		/// The window shows itself from its constructor, and this method returns an empty string.
		/// </summary>
		public static string OpenFromRequest(CalculationContext n)
		{
			new ReportWindow8(n.ParentWindow, n.InitialValue);
			return string.Empty;
		}

		private void SetupFields()
		{
			// The saved year text drives the default date range below. For example, a year of 2024
			// gives 1 January 2024 and 31 December 2024.
			yearText = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
			DateTime dateTime = new DateTime(formatter.ParseYear(yearText), 1, 1);
			DateTime dateTime2 = new DateTime(formatter.ParseYear(yearText), 12, 31);
			// The controller calls LoadData to initialize and RunExport on save, and it uses
			// CloseButton as the exit button.
			controller = new BindingHost(this)
			{
				Caption = string.Empty,
				OwnerWindow = this,
				OnInitialize = LoadData,
				Mode = EditMode.DbFilterCancel,
				OnSave = RunExport,
				StatusArea = ExportOptions,
				ExitButton = CloseButton
			};
			// Each CreateField call pairs a key, a starting value, a translated caption, a length
			// (3 here) and a validator with its label, its input and an F1 key binding. This field
			// also fills FirstValueBox through LookupAndFill.
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371555396), initialValue, localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), controller.LookupAndFill, FirstLabel, FirstInput, new List<KeyBinding>
			{
				new KeyBinding
				{
					Shortcut = Key.F1,
					TriggerButton = FirstBrowseButton,
					Handler = controller.ShowDetailsDialog
				}
			}, FirstValueBox));
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371548378), StringTable.Get(-371548398), localizer.Translate(StringTable.Get(-371548411)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), controller.ValidateLongCode, SecondLabel, SecondInput, new List<KeyBinding>
			{
				new KeyBinding
				{
					Shortcut = Key.F1,
					TriggerButton = SecondBrowseButton,
					Handler = controller.CloseRecord
				}
			}, null));
			// Shares SecondLabel with the field above, so both code inputs sit under one caption.
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371548446), StringTable.Get(-371548464), localizer.Translate(StringTable.Get(-371548411)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), controller.ValidateLongCode, SecondLabel, ThirdInput, new List<KeyBinding>
			{
				new KeyBinding
				{
					Shortcut = Key.F1,
					TriggerButton = ThirdBrowseButton,
					Handler = controller.ArchiveRecord
				}
			}, null));
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371531269), StringTable.Get(-371531305), localizer.Translate(StringTable.Get(-371531301)), StringTable.Get(-371555410), 5, 0, StringTable.Get(-371531319), controller.ValidateShortCode, ThirdLabel, FourthInput, new List<KeyBinding>
			{
				new KeyBinding
				{
					Shortcut = Key.F1,
					TriggerButton = FourthBrowseButton,
					Handler = controller.ShowNotice
				}
			}, null));
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371531335), StringTable.Get(-371531369), localizer.Translate(StringTable.Get(-371531301)), StringTable.Get(-371555410), 5, 0, StringTable.Get(-371531319), controller.ValidateShortCode, ThirdLabel, FifthInput, new List<KeyBinding>
			{
				new KeyBinding
				{
					Shortcut = Key.F1,
					TriggerButton = FifthBrowseButton,
					Handler = controller.ShowWarning
				}
			}, null));
			// The cast to FormController picks the CreateField overload that takes a DateTime
			// starting value. Here that value is January 1 of the parsed year.
			controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371531365), dateTime, localizer.Translate(StringTable.Get(-371546944)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), controller.ValidateDate, SixthLabel, SixthInput, new List<KeyBinding>
			{
				new KeyBinding
				{
					Shortcut = Key.F1,
					Handler = controller.ShowCalendar
				}
			}, null));
			controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371531401), dateTime2, localizer.Translate(StringTable.Get(-371546944)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), controller.ValidateDate, SixthLabel, SeventhInput, new List<KeyBinding>
			{
				new KeyBinding
				{
					Shortcut = Key.F1,
					Handler = controller.ShowCalendar
				}
			}, null));
			// Starts at the current date. Its label text is changed by the ShowAllCheck handlers.
			controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371546958), DateTime.Now, localizer.Translate(StringTable.Get(-371546958)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), controller.ValidateDate, DateLabel, DateInput, new List<KeyBinding>
			{
				new KeyBinding
				{
					Shortcut = Key.F1,
					Handler = controller.ShowCalendar
				}
			}, null));
			// Runs only after every field has been added to controller.Fields.
			controller.Activate();
		}

		private void CheckAllButton_Click(object sender, RoutedEventArgs e)
		{
			SetAllChecked(ItemsList, checkedItems, CheckMode.Select);
		}

		private void UncheckAllButton_Click(object sender, RoutedEventArgs e)
		{
			SetAllChecked(ItemsList, checkedItems, CheckMode.Deselect);
		}

		private void ToggleAllButton_Click(object sender, RoutedEventArgs e)
		{
			SetAllChecked(ItemsList, checkedItems, CheckMode.Toggle);
		}

		/// <summary>
		/// Each item in the given collection is set by the mode, and then the list view is
		/// refreshed so it redraws from the updated Checked values. An empty collection changes
		/// nothing but still refreshes.
		/// </summary>
		public void SetAllChecked(ListView lv, ObservableCollection<CheckableItem> mCheckedList, CheckMode mchk)
		{
			foreach (CheckableItem item in mCheckedList)
			{
				switch (mchk)
				{
				// Toggle flips each item on its own. For example, items that are true, false and
				// true become false, true and false.
				case CheckMode.Toggle:
					item.Checked = !item.Checked;
					break;
				case CheckMode.Select:
					item.Checked = true;
					break;
				case CheckMode.Deselect:
					item.Checked = false;
					break;
				}
			}
			lv.Items.Refresh();
		}

		private void ShowAllCheck_Checked(object sender, RoutedEventArgs e)
		{
			// Swaps the date caption while "show all" is checked. Unchecking restores the original
			// caption.
			DateLabel.Text = localizer.Translate(StringTable.Get(-371531419));
		}

		private void ShowAllCheck_Unchecked(object sender, RoutedEventArgs e)
		{
			DateLabel.Text = localizer.Translate(StringTable.Get(-371546958));
		}

		private bool LoadData()
		{
			// Fills the display box from the current text of the first input, so it follows that
			// field's starting value.
			FirstValueBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), FirstInput.Text, StringTable.Get(-371555588), null);
			TypeCombo.ItemsSource = queryService.BuildThreeItemListE();
			// Index 2 selects the third of the three entries from BuildThreeItemListE.
			TypeCombo.SelectedIndex = 2;
			ModeCombo.ItemsSource = queryService.BuildTwoItemListD();
			ModeCombo.SelectedIndex = 0;
			checkedItems = queryService.LoadCheckableNames();
			ItemsList.ItemsSource = checkedItems;
			// Returning true lets the controller carry on after initialization.
			return true;
		}

		private bool RunExport()
		{
			ReportExporter2 exporter = new ReportExporter2();
			Mouse.OverrideCursor = Cursors.Wait;
			string mode = (string)ModeCombo.SelectedValue;
			// ShowAllCheck is tested first and wins over PreviewCheck. In that branch the export
			// gets only the header and preview flags.
			if (ShowAllCheck.IsChecked == true)
			{
				exporter.Export(this, controller, FirstValueBox.Text, filterState, mode, IncludeHeadersCheck.IsChecked == true, PreviewCheck.IsChecked == true, checkedItems);
			}
			else if (PreviewCheck.IsChecked == true)
			{
				// With preview on, the export also gets SortCheck. The branch below passes the
				// same arguments without it.
				exporter.Export(this, controller, FirstValueBox.Text, filterState, mode, IncludeHeadersCheck.IsChecked == true, ShowTotalsCheck.IsChecked == true, SubtotalCheck.IsChecked == true, GroupCheck.IsChecked == true, PreviewCheck.IsChecked == true, SortCheck.IsChecked == true, TypeCombo.SelectedIndex, checkedItems);
			}
			else
			{
				exporter.Export(this, controller, FirstValueBox.Text, filterState, mode, IncludeHeadersCheck.IsChecked == true, ShowTotalsCheck.IsChecked == true, SubtotalCheck.IsChecked == true, GroupCheck.IsChecked == true, PreviewCheck.IsChecked == true, TypeCombo.SelectedIndex, checkedItems);
			}
			// The wait cursor set above is put back here, after the export call returns.
			Mouse.OverrideCursor = Cursors.Arrow;
			// Returns false to the controller after every export.
			return false;
		}
	}
}
