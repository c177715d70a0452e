/*
 * Loads a set of stored settings into this window and writes edits back. On construction it fills
 * text boxes, check boxes and nine preset combo boxes from per-key text that the one-argument
 * QueryService.SaveRecordFields returns. It also lists the subdirectories beside a globally
 * configured folder and shows the images of the selected one. Edits go back through
 * ReadFieldAndUpdate inside a transaction on a MyConnect: OnSaveClick commits the general fields,
 * and OnUploadClick commits the upload fields together with one executed statement. Check boxes
 * round-trip as one of two StringTable strings, and loading counts a box as checked only when its
 * stored text equals the string that saving writes for checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Shared;
using System.Collections.ObjectModel;

namespace Reports
{
	public sealed partial class SettingsWindow2 : BaseWindow
	{
		/// <summary>
		/// Built from a global looked up when the window is created; it supplies the window title
		/// and other translated text.
		/// </summary>
		private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

		/// <summary>
		/// This one collection is reused across folder changes: LoadImages clears and refills it
		/// rather than replacing it, so ImageList stays bound to the same instance.
		/// </summary>
		private ObservableCollection<ImageItem> images = new ObservableCollection<ImageItem>();

		/// <summary>
		/// One list shared as ItemsSource by all nine preset combo boxes, built by MatchIndexes in
		/// LoadSettings.
		/// </summary>
		private List<ListItem> presetItems;

		/// <summary>
		/// Subdirectories of baseFolder; LoadImages joins an item's Desc into image paths, and
		/// OnUploadClick reads the selected value.
		/// </summary>
		private List<ListItem> folderItems;

		/// <summary>
		/// Holds the parent of the globally configured folder, computed once in LoadSettings.
		/// </summary>
		private string baseFolder;

		private Formatter formatter = new Formatter();

		/// <summary>
		/// Read from globals when the window is created; OnSaveClick uses this field, while
		/// OnUploadClick looks up the same global key again.
		/// </summary>
		private MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));

		private string recordCode;

		private string recordType;

		private string recordFilter;

		private int recordMode;

		private QueryService queries = new QueryService();

		/// <summary>
		/// Read once at construction, so a later change to the global does not re-enable or disable
		/// the buttons set in LoadSettings.
		/// </summary>
		private bool canEdit = (bool)Formatter.GetGlobal(StringTable.Get(-371484176));

		private InvoiceDraft invoiceDraft = new InvoiceDraft();

		/// <summary>
		/// Creating the window displays it, because Show runs at the end of the constructor.
		/// InitializeComponent must come before LoadSettings, because LoadSettings fills the
		/// controls it creates.
		/// </summary>
		public SettingsWindow2(string code, string type, string filter, string extra, int mode)
		{
			base.Owner = System.Windows.Application.Current.MainWindow;
			recordCode = code;
			recordType = type;
			recordFilter = filter;
			recordMode = mode;
			InitializeComponent();
			LoadSettings();
			Show();
		}

		private void LoadSettings()
		{
			// Each slot pairs with the same slot in presetValues and with one combo box: slot 0 is
			// PresetComboOne and slot 8 is PresetComboNine.
			int[] indexes = new int[9];
			string[] presetValues = new string[9]
			{
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty
			};
			// Every action button follows canEdit, so a user without edit rights can view the
			// settings but cannot trigger these actions.
			RefreshButton.IsEnabled = canEdit;
			ImportButton.IsEnabled = canEdit;
			AboutButton.IsEnabled = canEdit;
			HelpButton.IsEnabled = canEdit;
			SettingsButton.IsEnabled = canEdit;
			SaveButton.IsEnabled = canEdit;
			UploadButton.IsEnabled = canEdit;
			ToolbarPanel.gmd.IsEnabled = canEdit;
			// Subscribed here rather than in XAML; LoadSettings runs only from the constructor, so
			// the handler is attached once.
			ToolbarPanel.gmc.Click += OnInfoClick;
			TitleBox.Text = queries.SaveRecordFields(StringTable.Get(-371679694));
			CopyrightBox.Text = queries.SaveRecordFields(StringTable.Get(-371474256));
			DescriptionBox.Text = queries.SaveRecordFields(StringTable.Get(-371679705));
			LinkBox.Text = queries.SaveRecordFields(StringTable.Get(-371679704));
			ContactBox.Text = queries.SaveRecordFields(StringTable.Get(-371679715));
			// Only an exact match with the stored checked string ticks the box; any other text,
			// including an empty value, leaves it unchecked.
			EnableCheckBox.IsChecked = queries.SaveRecordFields(StringTable.Get(-371679732)) == StringTable.Get(-371551224);
			OverrideCheckBox.IsChecked = queries.SaveRecordFields(StringTable.Get(-371514774)) == StringTable.Get(-371551224);
			// Builds eight keys from a prefix, the number and a suffix. For i = 3 the key is
			// prefix + "3" + suffix, and its value goes into slot 2.
			for (int i = 1; i <= 8; i++)
			{
				presetValues[i - 1] = queries.SaveRecordFields(StringTable.Get(-371508907) + i.ToString() + StringTable.Get(-371680771));
				// Starting each slot at -1 means a combo box shows no selection unless
				// MatchIndexes writes a position for it.
				indexes[i - 1] = -1;
			}
			presetValues[8] = queries.SaveRecordFields(StringTable.Get(-371680800));
			// Receives the indexes array by reference and can fill it, which is why the
			// SelectedIndex assignments below must follow this call.
			presetItems = queries.MatchIndexes(presetValues, indexes);
			PresetComboOne.ItemsSource = presetItems;
			PresetComboOne.SelectedIndex = indexes[0];
			PresetComboTwo.ItemsSource = presetItems;
			PresetComboTwo.SelectedIndex = indexes[1];
			PresetComboThree.ItemsSource = presetItems;
			PresetComboThree.SelectedIndex = indexes[2];
			PresetComboFour.ItemsSource = presetItems;
			PresetComboFour.SelectedIndex = indexes[3];
			PresetComboFive.ItemsSource = presetItems;
			PresetComboFive.SelectedIndex = indexes[4];
			PresetComboSix.ItemsSource = presetItems;
			PresetComboSix.SelectedIndex = indexes[5];
			PresetComboSeven.ItemsSource = presetItems;
			PresetComboSeven.SelectedIndex = indexes[6];
			PresetComboEight.ItemsSource = presetItems;
			PresetComboEight.SelectedIndex = indexes[7];
			PresetComboNine.ItemsSource = presetItems;
			PresetComboNine.SelectedIndex = indexes[8];
			baseFolder = (string)Formatter.GetGlobal(StringTable.Get(-371514317));
			// Drops a trailing backslash, then cuts at the last separator to reach the parent
			// directory. For example, C:\App\Data\ becomes C:\App\Data and then C:\App.
			if (baseFolder[baseFolder.Length - 1] == '\\')
			{
				baseFolder = baseFolder.Substring(0, baseFolder.Length - 1);
			}
			baseFolder = baseFolder.Substring(0, baseFolder.LastIndexOf(Path.DirectorySeparatorChar));
			folderItems = queries.ListSubdirectories(baseFolder);
			FolderCombo.ItemsSource = folderItems;
			// With no subdirectories, the folder selection, the archive and upload fields and the
			// image list are all left unset.
			if (folderItems.Count > 0)
			{
				UserRecord item = queries.LoadRecordDetails(null, (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
				// The starting folder index comes from formatter.bli, given the current user
				// record's database value and the folder list.
				FolderCombo.SelectedIndex = formatter.bli(item.GetDatabase(), folderItems);
				ArchiveCheckBox.IsChecked = queries.SaveRecordFields(StringTable.Get(-371499468)) == StringTable.Get(-371551224);
				UploadPathBox.Text = queries.SaveRecordFields(StringTable.Get(-371499502));
				LoadImages(baseFolder);
			}
			OptionBoxOne.Text = queries.SaveRecordFields(StringTable.Get(-371581409));
			OptionBoxTwo.Text = queries.SaveRecordFields(StringTable.Get(-371512576));
			OptionBoxThree.Text = queries.SaveRecordFields(StringTable.Get(-371462486));
			OptionBoxFour.Text = queries.SaveRecordFields(StringTable.Get(-371512651));
			OptionBoxFive.Text = queries.SaveRecordFields(StringTable.Get(-371512680));
			OptionBoxSix.Text = queries.SaveRecordFields(StringTable.Get(-371512752));
			OptionBoxSeven.Text = queries.SaveRecordFields(StringTable.Get(-371512791));
			OptionBoxEight.Text = queries.SaveRecordFields(StringTable.Get(-371513858));
			OptionBoxNine.Text = queries.SaveRecordFields(StringTable.Get(-371513906));
			OptionBoxTen.Text = queries.SaveRecordFields(StringTable.Get(-371513980));
			OptionBoxEleven.Text = queries.SaveRecordFields(StringTable.Get(-371514030));
			OptionBoxNineteen.Text = localizer.Translate(StringTable.Get(-371680811));
			OptionBoxTwenty.Text = queries.SaveRecordFields(StringTable.Get(-371484305));
			OptionBoxTwentyOne.Text = queries.SaveRecordFields(StringTable.Get(-371555379));
			OptionBoxTwentyTwo.Text = queries.SaveRecordFields(StringTable.Get(-371482834));
			// Called with the window and NotesBox; the value it puts there comes from
			// DialogHelper, not from QueryService.
			DialogHelper.apf(this, NotesBox, StringTable.Get(-371680828), false);
			base.Title = localizer.Translate(StringTable.Get(-371680821));
		}

		private void OnInfoClick(object sender, RoutedEventArgs e)
		{
			new AboutWindow(StringTable.Get(-371686189), false)
			{
				Owner = this
			}.Show();
		}

		private void LoadImages(string folder)
		{
			try
			{
				// Falls back to the first folder while nothing is selected, so the first load
				// still shows images.
				int index = ((FolderCombo.SelectedIndex >= 0) ? FolderCombo.SelectedIndex : 0);
				// The path is baseFolder, a separator string, the folder's Desc and another
				// separator string. The preview file name is appended to this same path on the
				// next line.
				string path = folder + StringTable.Get(-371499483) + folderItems[index].Desc + StringTable.Get(-371499483);
				string imageSource = path + StringTable.Get(-371500572);
				// Only files matching the StringTable search pattern are listed, and only the
				// top-level folder is searched.
				List<string> list = new List<string>(Directory.EnumerateFiles(path, StringTable.Get(-371680833)));
				if (list.Count > 0)
				{
					// Clearing before adding stops images from the previous folder from mixing
					// with the new ones. When no files match, the else branch below still clears
					// the list.
					images.Clear();
					foreach (string file in list)
					{
						images.Add(new ImageItem
						{
							FileName = file.Substring(file.LastIndexOf(Path.DirectorySeparatorChar) + 1),
							Image = new BitmapImage(new Uri(file))
						});
					}
				}
				else
				{
					images.Clear();
				}
				// Any exception in this method, whether from a missing directory, an unreadable
				// file or the preview image, is swallowed, so the window keeps whatever images it
				// showed before.
				ImageList.ItemsSource = images;
				PreviewImage.Source = new BitmapImage(new Uri(imageSource));
			}
			catch
			{
			}
		}

		private void OnBrowseClick(object sender, RoutedEventArgs e)
		{
			// An empty result from the dialog helper leaves the existing text in place.
			string text = DialogHelper.apf(this, ContactBox.Text);
			if (text != string.Empty)
			{
				ContactBox.Text = text;
			}
		}

		private void OnRefreshClick(object sender, RoutedEventArgs e)
		{
			new QueryWindow((string)Formatter.GetGlobal(StringTable.Get(-371586104)), StringTable.Get(-371586115), StringTable.Get(-371680861), string.Empty, 0);
		}

		private void OnImportClick(object sender, RoutedEventArgs e)
		{
			new ImportWindow((string)Formatter.GetGlobal(StringTable.Get(-371586104)), StringTable.Get(-371586115), string.Empty, string.Empty, 0)
			{
				Owner = System.Windows.Application.Current.MainWindow,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			}.Show();
		}

		private void OnHelpClick(object sender, RoutedEventArgs e)
		{
			new RecordListWindow((string)Formatter.GetGlobal(StringTable.Get(-371586104)), StringTable.Get(-371586115), StringTable.Get(-371680855), string.Empty, 0);
		}

		private void OnSaveClick(object sender, RoutedEventArgs e)
		{
			// Every field below is written in this one transaction and becomes permanent only at
			// the Commit call at the end.
			DbTransaction transaction = connection.BeginTransaction();
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371679694), TitleBox.Text);
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371474256), CopyrightBox.Text);
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371679705), DescriptionBox.Text);
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371679704), LinkBox.Text);
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371679715), ContactBox.Text);
			QueryService enableService = queries;
			DbTransaction enableTransaction = transaction;
			string enableKey = StringTable.Get(-371679732);
			bool? isChecked = EnableCheckBox.IsChecked;
			// A null (indeterminate) or false check state both store the unchecked string; only
			// true stores the checked string that LoadSettings compares against.
			enableService.ReadFieldAndUpdate(enableTransaction, enableKey, ((!isChecked.GetValueOrDefault() || !isChecked.HasValue) ? StringTable.Get(-371550229) : StringTable.Get(-371551224)));
			QueryService overrideService = queries;
			DbTransaction overrideTransaction = transaction;
			string overrideKey = StringTable.Get(-371514774);
			isChecked = OverrideCheckBox.IsChecked;
			overrideService.ReadFieldAndUpdate(overrideTransaction, overrideKey, ((!isChecked.GetValueOrDefault() || !isChecked.HasValue) ? StringTable.Get(-371550229) : StringTable.Get(-371551224)));
			// Stores each combo box's SelectedValue as a string. PresetComboNine is written under
			// the same key LoadSettings read it from.
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371680800), (string)PresetComboNine.SelectedValue);
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371508010), (string)PresetComboOne.SelectedValue);
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371508005), (string)PresetComboTwo.SelectedValue);
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371508020), (string)PresetComboThree.SelectedValue);
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371508047), (string)PresetComboFour.SelectedValue);
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371508062), (string)PresetComboFive.SelectedValue);
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371508073), (string)PresetComboSix.SelectedValue);
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371508072), (string)PresetComboSeven.SelectedValue);
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371508083), (string)PresetComboEight.SelectedValue);
			connection.Commit(transaction);
		}

		private void OnBrowseUploadClick(object sender, RoutedEventArgs e)
		{
			string text = DialogHelper.apf(this, UploadPathBox.Text);
			if (text != string.Empty)
			{
				UploadPathBox.Text = text;
			}
		}

		private void OnAboutClick(object sender, RoutedEventArgs e)
		{
			// Only a non-empty result is passed on, together with two keys and a translated
			// string, to the four-argument SaveRecordFields.
			string text = DialogHelper.apf(this);
			if (text != string.Empty)
			{
				queries.SaveRecordFields(StringTable.Get(-371680865), StringTable.Get(-371548317), text, localizer.Translate(StringTable.Get(-371680895)));
			}
		}

		private void OnSettingsClick(object sender, RoutedEventArgs e)
		{
			new ConfigWindow().Show();
		}

		private void OnPreviewClick(object sender, RoutedEventArgs e)
		{
			new PreviewWindow2(recordCode, string.Empty, string.Empty, string.Empty, 0);
		}

		private void OnUploadClick(object sender, RoutedEventArgs e)
		{
			MyConnect database = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
			// With no folder selected the method returns before opening a transaction, so nothing
			// is written.
			string text = (string)FolderCombo.SelectedValue;
			if (text == null)
			{
				return;
			}
			// Keeps only the last path segment. For example, D:\Sites\alpha becomes alpha, which
			// is then sent as the folder parameter.
			text = text.Substring(text.LastIndexOf(Path.DirectorySeparatorChar) + 1);
			// The upload path, the archive flag and the statement below all share this transaction
			// and commit together.
			DbTransaction transaction = database.BeginTransaction();
			queries.ReadFieldAndUpdate(transaction, StringTable.Get(-371499502), UploadPathBox.Text);
			QueryService archiveService = queries;
			DbTransaction archiveTransaction = transaction;
			string archiveKey = StringTable.Get(-371499468);
			bool? isChecked = ArchiveCheckBox.IsChecked;
			archiveService.ReadFieldAndUpdate(archiveTransaction, archiveKey, ((!isChecked.GetValueOrDefault() || !isChecked.HasValue) ? StringTable.Get(-371550229) : StringTable.Get(-371551224)));
			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter folderParameter = new QueryParameter();
			folderParameter.SetName(StringTable.Get(-371563150));
			folderParameter.SetValue(text);
			parameters.Add(folderParameter);
			QueryParameter userParameter = new QueryParameter();
			userParameter.SetName(StringTable.Get(-371561946));
			userParameter.SetValue((string)Formatter.GetGlobal(StringTable.Get(-371586104)));
			parameters.Add(userParameter);
			// Runs the stored statement with two named parameters: the selected folder name and
			// the current user value from globals.
			database.Execute(StringTable.Get(-371680904), parameters, transaction);
			database.Commit(transaction);
		}

		/// <summary>
		/// Reloads the image list and preview whenever the folder selection changes, including when
		/// LoadSettings sets the starting index.
		/// </summary>
		private void OnFolderSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			LoadImages(baseFolder);
		}
	}
}
