/*
 * Loads a set of stored settings into text boxes, toggles and combo boxes when the window is
 * built, and writes them all back in one transaction. LoadSettings reads each value by a
 * StringTable key through ReadSetting or IsSettingOn. Save writes the same controls under the same
 * keys through WriteSetting and ToFlag, so the two methods must stay paired key for key. Side
 * boxes next to code boxes are filled by ShowName or ShowDescription and are never saved. Button
 * handlers fill boxes through BrowseInto, the ShowLookup overloads, ShowFieldDialog or
 * documentController, or call Save, which commits and closes the window, or rolls back on an
 * exception.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Reports
{
    public sealed partial class SettingsWindow : BaseWindow
    {
        /// <summary>
        /// Created in LoadSettings, which the constructor runs before Show, so it is set before the
        /// window can take clicks; only the confirm-dialog handlers of the second region use it.
        /// </summary>
        DocumentController documentController;
        /// <summary>
        /// Built from a global value read when the window is constructed; it is used only to
        /// translate the error caption in Save.
        /// </summary>
        readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        Formatter formatter = new Formatter();
        /// <summary>
        /// Shared connection taken from the global store at construction; the explicit cast throws
        /// if the stored object is of another type. Save begins, commits and rolls back its
        /// transaction on this connection.
        /// </summary>
        Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        QueryService queryService = new QueryService();
        /// <summary>
        /// Starts as a composite format pattern and is replaced once in LoadSettings by its
        /// string.Format result with baseValue; the ShowLookup overloads pass that result to every
        /// LookupDialog they open.
        /// </summary>
        string lookupFormat = StringTable.Get(-371541437);
        /// <summary>
        /// Read first in LoadSettings, because both the lookup format and every ShowName call
        /// depend on it.
        /// </summary>
        string baseValue = string.Empty;
        string firstArg, secondArg, thirdArg;
        int numberArg;

        /// <summary>
        /// Item lists bound to the two combo boxes, kept as fields so the index search in
        /// LoadSettings runs against the same list instance the combo shows.
        /// </summary>
        List<ListItem> firstItems, secondItems;

        /// <summary>
        /// Sets the owner, builds the controls and loads all values, and only then shows the window
        /// non-modally, so the window is not displayed with empty controls.
        /// </summary>
        public SettingsWindow(string first, string second, string third, string fourth, int number)
        {
            Owner = Application.Current.MainWindow;
            firstArg = first;
            secondArg = second;
            thirdArg = third;
            numberArg = number;

            // Must run before LoadSettings, which writes straight into the named controls it
            // creates; in the other order those controls would still be null.
            InitializeComponent();
            LoadSettings();
            // Show returns at once, so the constructor finishes while the window stays open; Save
            // is the path that closes it.
            Show();
        }

        /// <summary>
        /// Must run only once, because it overwrites lookupFormat with its formatted form and a
        /// second run would format the already formatted string. Regions load in the order first,
        /// third, second, and Save keeps that same order and the same key for each control.
        /// </summary>
        void LoadSettings()
        {
            documentController = new DocumentController(this);

            // Read before everything else because the lookup format below and the ShowName calls
            // in the second region both use it.
            baseValue = ReadSetting(-371471653);

            // Any {0} placeholder in the pattern takes baseValue; a pattern with no placeholder
            // comes back unchanged, and one with a higher index such as {1} makes string.Format
            // throw a FormatException.
            lookupFormat = string.Format(lookupFormat, baseValue);

            #region SectionTab01
            // Text boxes take the stored string as it is; no formatting is applied on load, not
            // even for boxes that ShowLookupAndFormat formats after a lookup.
            ValueBox01.Text = ReadSetting(-371471670);
            ValueBox02.Text = ReadSetting(-371471686);
            ValueBox03.Text = ReadSetting(-371471701);
            ValueBox04.Text = ReadSetting(-371471717);
            // The list is queried on every load and becomes the ItemsSource before the index
            // search, so the selected index refers to this exact list.
            firstItems = queryService.LoadItemsFromQuery();
            ChoiceCombo01.ItemsSource = firstItems;
            // formatter.bli maps the stored value to an index in firstItems using MatchMode.Exact.
            // Unlike the second combo, there is no fallback here: if it returns -1, the combo has
            // no selection and Save later writes null for this key.
            ChoiceCombo01.SelectedIndex = formatter.bli(ReadSetting(-371471736), firstItems, MatchMode.Exact);
            ValueBox05.Text = ReadSetting(-371471751);
            // Toggles are set through IsSettingOn, so on load they are always true or false and
            // never indeterminate.
            Toggle01.IsChecked = IsSettingOn(-371471786);
            Toggle02.IsChecked = IsSettingOn(-371471801);
            Toggle03.IsChecked = IsSettingOn(-371471800);
            ValueBox06.Text = ReadSetting(-371565530);
            ValueBox07.Text = ReadSetting(-371565562);
            ValueBox08.Text = ReadSetting(-371565495);
            ValueBox09.Text = ReadSetting(-371565546);
            Toggle04.IsChecked = IsSettingOn(-371550172);
            Toggle05.IsChecked = IsSettingOn(-371548362);
            Toggle06.IsChecked = IsSettingOn(-371471813);
            ValueBox10.Text = ReadSetting(-371552115);
            ValueBox11.Text = ReadSetting(-371552099);
            Toggle07.IsChecked = IsSettingOn(-371471827);
            Toggle08.IsChecked = IsSettingOn(-371471843);
            ValueBox12.Text = ReadSetting(-371544484);
            Toggle09.IsChecked = IsSettingOn(-371471857);
            Toggle10.IsChecked = IsSettingOn(-371563907);
            Toggle11.IsChecked = IsSettingOn(-371472900);
            Toggle12.IsChecked = IsSettingOn(-371472915);
            Toggle13.IsChecked = IsSettingOn(-371472934);
            Toggle14.IsChecked = IsSettingOn(-371472950);
            ValueBox13.Text = ReadSetting(-371472966);
            ValueBox14.Text = ReadSetting(-371472982);

            secondItems = queryService.BuildTwoItemListH();
            ChoiceCombo02.ItemsSource = secondItems;
            ChoiceCombo02.SelectedIndex = formatter.bli(ReadSetting(-371472997), secondItems, MatchMode.Exact);

            // A stored value that matches no item gives a negative index. Falling back to 0 means
            // Save writes the first item's value instead of null, as long as secondItems is not
            // empty.
            if (ChoiceCombo02.SelectedIndex < 0)
            {
                ChoiceCombo02.SelectedIndex = 0;
            }

            #endregion

            #region SectionTab03
            ValueBox50.Text = ReadSetting(-371473016);
            ValueBox51.Text = ReadSetting(-371473031);
            ValueBox52.Text = ReadSetting(-371473066);
            ValueBox53.Text = ReadSetting(-371473082);
            ValueBox54.Text = ReadSetting(-371473098);
            Toggle16.IsChecked = IsSettingOn(-371473095);
            ValueBox55.Text = ReadSetting(-371539282);
            ValueBox56.Text = ReadSetting(-371539266);
            ValueBox57.Text = ReadSetting(-371547122);
            ValueBox58.Text = ReadSetting(-371547068);
            ValueBox59.Text = ReadSetting(-371473109);
            ValueBox60.Text = ReadSetting(-371473125);
            Toggle17.IsChecked = IsSettingOn(-371539233);
            Toggle18.IsChecked = IsSettingOn(-371473142);
            Toggle19.IsChecked = IsSettingOn(-371532066);
            Toggle20.IsChecked = IsSettingOn(-371539250);
            Toggle21.IsChecked = IsSettingOn(-371473157);
            ValueBox61.Text = ReadSetting(-371581646);
            Toggle22.IsChecked = IsSettingOn(-371473176);
            Toggle23.IsChecked = IsSettingOn(-371473189);
            #endregion

            #region SectionTab02
            ValueBox15.Text = ReadSetting(-371488081);
            ValueBox16.Text = ReadSetting(-371488068);
            Toggle15.IsChecked = IsSettingOn(-371488056);
            ValueBox17.Text = ReadSetting(-371473206);
            // Each code box is filled before its ShowName or ShowDescription call because those
            // read codeBox.Text; the paired second box is display only and has no key of its own.
            ValueBox20.Text = ReadSetting(-371489272);
            ShowName(ValueBox20, ValueBox21);
            ValueBox18.Text = ReadSetting(-371490312);
            ShowName(ValueBox18, ValueBox19);
            ValueBox22.Text = ReadSetting(-371473222);
            ShowDescription(ValueBox22, ValueBox23);
            ValueBox24.Text = ReadSetting(-371473235);
            ShowDescription(ValueBox24, ValueBox25);
            ValueBox26.Text = ReadSetting(-371473251);
            ShowDescription(ValueBox26, ValueBox27);
            ValueBox28.Text = ReadSetting(-371488886);
            ShowName(ValueBox28, ValueBox29);
            ValueBox30.Text = ReadSetting(-371489077);
            ShowName(ValueBox30, ValueBox31);
            ValueBox32.Text = ReadSetting(-371473267);
            ShowDescription(ValueBox32, ValueBox33);
            ValueBox34.Text = ReadSetting(-371473284);
            ShowDescription(ValueBox34, ValueBox35);
            ValueBox36.Text = ReadSetting(-371473300);
            ShowDescription(ValueBox36, ValueBox37);
            ValueBox38.Text = ReadSetting(-371473316);
            ShowName(ValueBox38, ValueBox39);
            ValueBox40.Text = ReadSetting(-371473332);
            ValueBox41.Text = ReadSetting(-371487047);
            ValueBox42.Text = ReadSetting(-371473348);
            ShowName(ValueBox42, ValueBox43);
            ValueBox44.Text = ReadSetting(-371473364);
            ShowName(ValueBox44, ValueBox45);
            ValueBox46.Text = ReadSetting(-371473379);
            ShowName(ValueBox46, ValueBox47);
            ValueBox48.Text = ReadSetting(-371473396);
            ShowName(ValueBox48, ValueBox49);
            #endregion
        }

        /// <summary>
        /// Passes the key's table string and three nulls to queryService.SaveRecordFields and
        /// returns its string as the control's value; IsSettingOn and every text box in
        /// LoadSettings go through here.
        /// </summary>
        string ReadSetting(int key)
        {
            return queryService.SaveRecordFields(StringTable.Get(key), null, null, null);
        }

        /// <summary>
        /// Treats the stored string as a number: zero means unchecked and anything else means
        /// checked. For a toggle to reload as it was saved, formatter.ToInt must give non-zero for
        /// the string ToFlag writes when checked and zero for the other one.
        /// </summary>
        bool IsSettingOn(int key)
        {
            return formatter.ToInt(ReadSetting(key)) != 0;
        }

        /// <summary>
        /// Fills nameBox from the code in codeBox, passing baseValue as the first argument. Any
        /// return value is ignored, so nameBox takes whatever the out parameter holds even when no
        /// match is found.
        /// </summary>
        void ShowName(TextBox codeBox, TextBox nameBox)
        {
            string name;
            queryService.TryGetFieldWithTransaction(baseValue, codeBox.Text, out name, null);
            nameBox.Text = name;
        }

        /// <summary>
        /// Unlike ShowName, it does not use baseValue: it passes three fixed table strings around
        /// the code and a null, and puts the returned string straight into the description box.
        /// </summary>
        void ShowDescription(TextBox codeBox, TextBox descriptionBox)
        {
            descriptionBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371479902), StringTable.Get(-371572162), codeBox.Text, StringTable.Get(-371551662), null);
        }

        /// <summary>
        /// Uses the string returned by MessageDialog.apf in lookup mode; a null or empty result
        /// keeps the existing value in the box.
        /// </summary>
        void BrowseInto(TextBox valueBox)
        {
            string selected = MessageDialog.apf(this, DialogMode.Lookup);
            if (selected != null && selected != string.Empty)
            {
                valueBox.Text = selected;
            }
        }

        /// <summary>
        /// Opens a modal LookupDialog with one input bound to valueBox and the baseValue-specific
        /// lookupFormat; the dialog gets the box itself, not its text, and nothing happens after
        /// ShowDialog returns.
        /// </summary>
        void ShowLookup(TextBox valueBox)
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371472388), new List<TextInputHolder>() { new TextInputHolder { Caption = StringTable.Get(-371548411), InputBox = valueBox, }, }, lookupFormat, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Same dialog with a second bound input for nameBox, so one lookup can fill a code and its
        /// name together; ShowName is not run again afterwards.
        /// </summary>
        void ShowLookup(TextBox valueBox, TextBox nameBox)
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371472388), new List<TextInputHolder>() { new TextInputHolder { Caption = StringTable.Get(-371548411), InputBox = valueBox, }, new TextInputHolder { Caption = StringTable.Get(-371549400), InputBox = nameBox, }, }, lookupFormat, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        void ShowLookupAndFormat(TextBox valueBox)
        {
            ShowLookup(valueBox);
            // ShowDialog is modal, so this formatting runs only after the dialog closes, and it
            // applies to whatever text the box then holds, whether the dialog changed it or not.
            valueBox.Text = formatter.FormatValue(valueBox.Text);
        }

        /// <summary>
        /// Works like the one-box ShowLookup, but the title, caption and format all come from the
        /// given table keys, so these dialogs do not depend on baseValue. Two buttons in the third
        /// region share one set of keys and differ only in the target box.
        /// </summary>
        void ShowFieldDialog(int titleKey, int captionKey, int formatKey, TextBox valueBox)
        {
            string format = StringTable.Get(formatKey);
            LookupDialog dialog = new LookupDialog(StringTable.Get(titleKey), new List<TextInputHolder>() { new TextInputHolder { Caption = StringTable.Get(captionKey), InputBox = valueBox, }, }, format, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        #region SectionTab01
        /// <summary>
        /// Each handler below only passes its target box to one of the helpers above, so the box a
        /// button affects is decided solely by that argument.
        /// </summary>
        void ActionButton01_Click(object sender, RoutedEventArgs e)
        {
            BrowseInto(ValueBox01);
        }

        void ActionButton02_Click(object sender, RoutedEventArgs e)
        {
            BrowseInto(ValueBox02);
        }

        void ActionButton03_Click(object sender, RoutedEventArgs e)
        {
            BrowseInto(ValueBox03);
        }

        void ActionButton04_Click(object sender, RoutedEventArgs e)
        {
            ShowLookupAndFormat(ValueBox06);
        }

        void ActionButton05_Click(object sender, RoutedEventArgs e)
        {
            ShowLookupAndFormat(ValueBox07);
        }

        void ActionButton06_Click(object sender, RoutedEventArgs e)
        {
            ShowLookupAndFormat(ValueBox08);
        }

        void ActionButton07_Click(object sender, RoutedEventArgs e)
        {
            ShowLookupAndFormat(ValueBox09);
        }

        void ActionButton08_Click(object sender, RoutedEventArgs e)
        {
            ShowLookup(ValueBox10);
        }

        void ActionButton09_Click(object sender, RoutedEventArgs e)
        {
            ShowLookup(ValueBox11);
        }

        void ActionButton10_Click(object sender, RoutedEventArgs e)
        {
            ShowFieldDialog(-371487939, -371525667, -371472414, ValueBox13);
        }

        /// <summary>
        /// All three Save buttons call the same Save, which writes the controls of every region,
        /// not only this tab's.
        /// </summary>
        void ActionButton11_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }
        #endregion

        #region SectionTab02
        void ActionButton12_Click(object sender, RoutedEventArgs e)
        {
            BrowseInto(ValueBox17);
        }

        void ActionButton13_Click(object sender, RoutedEventArgs e)
        {
            ShowLookup(ValueBox18, ValueBox19);
        }

        void ActionButton14_Click(object sender, RoutedEventArgs e)
        {
            ShowLookup(ValueBox20, ValueBox21);
        }

        void ActionButton15_Click(object sender, RoutedEventArgs e)
        {
            // documentController receives the code box and its description box together;
            // ShowDescription is not called again here.
            documentController.ShowConfirmDialog(ValueBox22, ValueBox23);
        }

        void ActionButton16_Click(object sender, RoutedEventArgs e)
        {
            documentController.ShowConfirmDialog(ValueBox24, ValueBox25);
        }

        void ActionButton17_Click(object sender, RoutedEventArgs e)
        {
            documentController.ShowConfirmDialog(ValueBox26, ValueBox27);
        }

        void ActionButton18_Click(object sender, RoutedEventArgs e)
        {
            ShowLookup(ValueBox28, ValueBox29);
        }

        void ActionButton19_Click(object sender, RoutedEventArgs e)
        {
            ShowLookup(ValueBox30, ValueBox31);
        }

        void ActionButton20_Click(object sender, RoutedEventArgs e)
        {
            documentController.ShowConfirmDialog(ValueBox32, ValueBox33);
        }

        void ActionButton21_Click(object sender, RoutedEventArgs e)
        {
            documentController.ShowConfirmDialog(ValueBox34, ValueBox35);
        }

        void ActionButton22_Click(object sender, RoutedEventArgs e)
        {
            documentController.ShowConfirmDialog(ValueBox36, ValueBox37);
        }

        void ActionButton23_Click(object sender, RoutedEventArgs e)
        {
            ShowLookup(ValueBox38, ValueBox39);
        }

        void ActionButton24_Click(object sender, RoutedEventArgs e)
        {
            ShowLookup(ValueBox42, ValueBox43);
        }

        void ActionButton25_Click(object sender, RoutedEventArgs e)
        {
            ShowLookup(ValueBox44, ValueBox45);
        }

        void ActionButton26_Click(object sender, RoutedEventArgs e)
        {
            ShowLookup(ValueBox46, ValueBox47);
        }

        void ActionButton27_Click(object sender, RoutedEventArgs e)
        {
            ShowLookup(ValueBox48, ValueBox49);
        }

        void ActionButton28_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }
        #endregion

        #region SectionTab03
        void ActionButton29_Click(object sender, RoutedEventArgs e)
        {
            ShowLookup(ValueBox54);
        }

        void ActionButton30_Click(object sender, RoutedEventArgs e)
        {
            ShowLookupAndFormat(ValueBox57);
        }

        void ActionButton31_Click(object sender, RoutedEventArgs e)
        {
            ShowLookupAndFormat(ValueBox58);
        }

        void ActionButton32_Click(object sender, RoutedEventArgs e)
        {
            ShowFieldDialog(-371488696, -371548984, -371472422, ValueBox59);
        }

        void ActionButton33_Click(object sender, RoutedEventArgs e)
        {
            ShowFieldDialog(-371488696, -371548984, -371472422, ValueBox60);
        }

        void ActionButton34_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }
        #endregion

        /// <summary>
        /// Every write carries the transaction from Save, so all keys are committed or rolled back
        /// as one unit.
        /// </summary>
        void WriteSetting(QueryOptions transaction, int key, string value)
        {
            queryService.ReadFieldAndUpdate(transaction, StringTable.Get(key), value);
        }

        /// <summary>
        /// IsChecked is nullable, and only true gives the checked string, so an indeterminate
        /// (null) toggle is saved as unchecked.
        /// </summary>
        static string ToFlag(CheckBox box)
        {
            return box.IsChecked == true ? StringTable.Get(-371551224) : StringTable.Get(-371550229);
        }

        /// <summary>
        /// Writes every control under the key LoadSettings read it from, in the same region order,
        /// then commits and closes. The display-only boxes filled by ShowName and ShowDescription
        /// are not written.
        /// </summary>
        void Save()
        {
            QueryOptions transaction = null;
            try
            {
                // Assigned inside the try, so if BeginTransaction throws, the catch runs with
                // transaction still null and no rollback is attempted.
                transaction = connection.BeginTransaction();

                #region SectionTab01
                // Keys and controls here mirror LoadSettings one to one; a control added to only
                // one of the two methods would either never load or never save.
                WriteSetting(transaction, -371471670, ValueBox01.Text);
                WriteSetting(transaction, -371471686, ValueBox02.Text);
                WriteSetting(transaction, -371471701, ValueBox03.Text);
                WriteSetting(transaction, -371471717, ValueBox04.Text);
                // SelectedValue is cast to string: a null selection passes through as null, while
                // a non-string value would throw InvalidCastException and send the whole save to
                // the rollback.
                WriteSetting(transaction, -371471736, (string)ChoiceCombo01.SelectedValue);
                WriteSetting(transaction, -371471751, ValueBox05.Text);
                WriteSetting(transaction, -371471786, ToFlag(Toggle01));
                WriteSetting(transaction, -371471801, ToFlag(Toggle02));
                WriteSetting(transaction, -371471800, ToFlag(Toggle03));
                WriteSetting(transaction, -371565530, ValueBox06.Text);
                WriteSetting(transaction, -371565562, ValueBox07.Text);
                WriteSetting(transaction, -371565495, ValueBox08.Text);
                WriteSetting(transaction, -371565546, ValueBox09.Text);
                WriteSetting(transaction, -371550172, ToFlag(Toggle04));
                WriteSetting(transaction, -371548362, ToFlag(Toggle05));
                WriteSetting(transaction, -371471813, ToFlag(Toggle06));
                WriteSetting(transaction, -371552115, ValueBox10.Text);
                WriteSetting(transaction, -371552099, ValueBox11.Text);
                WriteSetting(transaction, -371471827, ToFlag(Toggle07));
                WriteSetting(transaction, -371471843, ToFlag(Toggle08));
                WriteSetting(transaction, -371544484, ValueBox12.Text);
                WriteSetting(transaction, -371471857, ToFlag(Toggle09));
                WriteSetting(transaction, -371563907, ToFlag(Toggle10));
                WriteSetting(transaction, -371472900, ToFlag(Toggle11));
                WriteSetting(transaction, -371472915, ToFlag(Toggle12));
                WriteSetting(transaction, -371472934, ToFlag(Toggle13));
                WriteSetting(transaction, -371472950, ToFlag(Toggle14));
                WriteSetting(transaction, -371472966, ValueBox13.Text);
                WriteSetting(transaction, -371472982, ValueBox14.Text);
                WriteSetting(transaction, -371472997, (string)ChoiceCombo02.SelectedValue);
                #endregion

                #region SectionTab03
                WriteSetting(transaction, -371473016, ValueBox50.Text);
                WriteSetting(transaction, -371473031, ValueBox51.Text);
                WriteSetting(transaction, -371473066, ValueBox52.Text);
                WriteSetting(transaction, -371473082, ValueBox53.Text);
                WriteSetting(transaction, -371473098, ValueBox54.Text);
                WriteSetting(transaction, -371473095, ToFlag(Toggle16));
                WriteSetting(transaction, -371539282, ValueBox55.Text);
                WriteSetting(transaction, -371539266, ValueBox56.Text);
                WriteSetting(transaction, -371547122, ValueBox57.Text);
                WriteSetting(transaction, -371547068, ValueBox58.Text);
                WriteSetting(transaction, -371473109, ValueBox59.Text);
                WriteSetting(transaction, -371473125, ValueBox60.Text);
                WriteSetting(transaction, -371539233, ToFlag(Toggle17));
                WriteSetting(transaction, -371473142, ToFlag(Toggle18));
                WriteSetting(transaction, -371532066, ToFlag(Toggle19));
                WriteSetting(transaction, -371539250, ToFlag(Toggle20));
                WriteSetting(transaction, -371473157, ToFlag(Toggle21));
                WriteSetting(transaction, -371581646, ValueBox61.Text);
                WriteSetting(transaction, -371473176, ToFlag(Toggle22));
                WriteSetting(transaction, -371473189, ToFlag(Toggle23));
                #endregion

                #region SectionTab02
                WriteSetting(transaction, -371488081, ValueBox15.Text);
                WriteSetting(transaction, -371488068, ValueBox16.Text);
                WriteSetting(transaction, -371488056, ToFlag(Toggle15));
                WriteSetting(transaction, -371473206, ValueBox17.Text);
                WriteSetting(transaction, -371490312, ValueBox18.Text);
                WriteSetting(transaction, -371489272, ValueBox20.Text);
                WriteSetting(transaction, -371473222, ValueBox22.Text);
                WriteSetting(transaction, -371473235, ValueBox24.Text);
                WriteSetting(transaction, -371473251, ValueBox26.Text);
                WriteSetting(transaction, -371488886, ValueBox28.Text);
                WriteSetting(transaction, -371489077, ValueBox30.Text);
                WriteSetting(transaction, -371473267, ValueBox32.Text);
                WriteSetting(transaction, -371473284, ValueBox34.Text);
                WriteSetting(transaction, -371473300, ValueBox36.Text);
                WriteSetting(transaction, -371473316, ValueBox38.Text);
                WriteSetting(transaction, -371473332, ValueBox40.Text);
                WriteSetting(transaction, -371487047, ValueBox41.Text);
                WriteSetting(transaction, -371473348, ValueBox42.Text);
                WriteSetting(transaction, -371473364, ValueBox44.Text);
                WriteSetting(transaction, -371473379, ValueBox46.Text);
                WriteSetting(transaction, -371473396, ValueBox48.Text);
                #endregion

                // Commit comes after the last write, so any exception from a write reaches the
                // catch before commit, and the rollback runs.
                connection.Commit(transaction);

                // Closes only after a successful commit; on error the window stays open with the
                // user's edits intact, so Save can be tried again.
                Close();
            }
            catch (Exception ex)
            {
                if (transaction != null)
                { connection.Rollback(transaction); }
                // Shows a translated caption together with the exception message; the exception is
                // not rethrown, so the caller of Save sees no failure.
                MessageDialog.apf(this, localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
            }
        }
    }
}
