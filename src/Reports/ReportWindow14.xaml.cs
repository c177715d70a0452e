/*
 * Runs a planned-versus-actual report and posting job for a set of selectable items. The
 * constructor sets up the page layout and builds a BindingHost form. LoadData is the form's
 * initialize callback: it fills the code-name boxes and the checkable item list. BuildReport is
 * the save callback, wired to the print button: for each checked item it reads grouped lines in
 * one database transaction, prints them with subtotals and inserts two postings plus an update per
 * line. The layout, writer, styles and item list are shared fields, and BuildReport must create
 * the writer before the styles and the styles before the columns and cells.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MyQuery = Shared.MyQuery;
using MyConnect = Shared.MyConnect;
namespace Reports
{
    /// <summary>
    /// Interaction logic for ReportWindow14.xaml
    /// </summary>
    public sealed partial class ReportWindow14 : BaseWindow
    {
        // Общие
        private readonly Localizer localizer;
        /// <summary>
        /// Database connection taken from a shared property at construction; every query,
        /// transaction, insert and log call in BuildReport goes through it.
        /// </summary>
        private readonly MyConnect connection;
        /// <summary>
        /// Helper for stored settings, name lookups, number codes and log entries; the same
        /// instance is used from InitControls through BuildReport.
        /// </summary>
        private readonly QueryService queries;

        // Свои
        private ObservableCollection<SelectableItem> items;
        /// <summary>
        /// Supplies the year parsing, value and date formatting and name normalising used for file
        /// names, query parameters and posted fields.
        /// </summary>
        private readonly Formatter formatter;
        /// <summary>
        /// Window the report is owned by; it is also the parent of the confirmation dialog in
        /// BuildReport.
        /// </summary>
        private readonly Window ownerWindow;
        /// <summary>
        /// Stored period text, read once in InitControls; it sets the year of the default dates and
        /// is printed in the page header.
        /// </summary>
        private string periodText;
        /// <summary>
        /// Name of the lookup table passed to all validate and lookup handlers and to the name
        /// reads in LoadData; starts empty until InitControls loads it.
        /// </summary>
        private string lookupTable;
        private BindingHost form;
        /// <summary>
        /// Built at the end of each LoadData call from the current user property, a fixed shortcut
        /// list and the Results control.
        /// </summary>
        private CalculationContext navigatorContext;
        /// <summary>
        /// Caller's context; after at least one posting is inserted, BuildReport marks it changed
        /// and refreshes it.
        /// </summary>
        private CalculationContext parentContext;
        /// <summary>
        /// Supplies the per-item, per-side, per-group sequence numbers written into each posting
        /// inside the running transaction.
        /// </summary>
        private readonly ItemRegistry registry;
        /// <summary>
        /// Created anew in every BuildReport run; CreateStyle, WriteCell and PrintPageHeader all
        /// need it to exist first.
        /// </summary>
        private PageWriter writer;
        private TextStyle titleStyle;
        private TextStyle bodyStyle;
        private TextStyle boldStyle;
        private TextStyle footerStyle;
        /// <summary>
        /// Time the current run started; it becomes the initial footer text before PrintPageHeader
        /// replaces it with page numbers.
        /// </summary>
        private DateTime printedAt;
        /// <summary>
        /// Holds the current vertical position (Row), the page size, the column set and the header
        /// texts shared by the writer and every cell drawn.
        /// </summary>
        private ReportLayout layout;
        /// <summary>
        /// Takes the owner window and the caller's context, which is refreshed after postings are
        /// inserted, and opens the window modelessly.
        /// </summary>
        public ReportWindow14(Window owner, CalculationContext context)
        {
            // The language used for every translated caption comes from a shared property read
            // once here.
            localizer = new Localizer((string)Formatter.GetProperty(StringTable.Get(-371555386)));
            connection = (MyConnect)Formatter.GetProperty(StringTable.Get(-371555370));
            queries = new QueryService();
            items = new ObservableCollection<SelectableItem>();
            formatter = new Formatter();
            lookupTable = String.Empty;
            registry = new ItemRegistry();
            layout = new ReportLayout();
            // A Row of 999 lies past any real row on a 195-high page, so the first page-break
            // check (999 > 195 - 4*3 = 183) starts a new page before anything is drawn.
            layout.Row = 999;
            // Each printed row advances Row by 4 units; three rows' worth (12) is kept free at the
            // bottom of a page.
            layout.SetRowHeight(4);
            // The page width of 285 matches the last column, which runs from 251 with 284 as its
            // second bound; the centred header row uses 285 - 1.
            layout.SetPageWidth(285);
            layout.SetPageHeight(195);
            layout.SetPageNumber(0);
            ownerWindow = owner;
            parentContext = context;
            // Owner must be set before Show so the window is tied to its caller.
            base.Owner = ownerWindow;
            // InitializeComponent creates the named controls, so it has to run before
            // InitControls, which passes them to the form fields.
            InitializeComponent();
            InitControls();
            // Show returns at once, so the constructor does not wait for the user.
            base.Show();
        }
        /// <summary>
        /// Builds the form in a fixed order: stored settings first, then the default date, then
        /// eight fields bound to their label and box controls, and finally Start.
        /// </summary>
        void InitControls()
        {
            // Both values are read through SaveRecordFields with null extras, which here returns a
            // stored string by key; lookupTable must be set before any validator runs.
            periodText = queries.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            lookupTable = queries.SaveRecordFields(StringTable.Get(-371471653), null, null, null);
            // Both date fields default to 31 December of the year parsed from the stored period;
            // for a period in 2023 that is 2023-12-31.
            DateTime reportDate = new DateTime(formatter.GetYear(periodText), 12, 31);
            // LoadData is the initialize callback and BuildReport the save callback, and
            // PrintButton is registered as the save button.
            form = new BindingHost(this)
            {
                Caption = String.Empty,
                Host = this,
                OnInitialize = new InitializeCallback(LoadData),
                Mode = EditMode.Report,
                OnSave = new SaveCallback(BuildReport),
                StatusPanel = Surface,
                SaveButton = PrintButton
            };
            // Each CreateField call takes a key, a default value, a translated caption, a type, a
            // width, a decimal count, a format, a validator, the label and box controls, optional
            // key bindings and a final null. Both date fields use the form's own date check and
            // open a calendar on F1.
            form.Fields.Add(((FormController)form).CreateField(StringTable.Get(-371522440), reportDate, localizer.Translate(StringTable.Get(-371522452)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(form.ValidateDate), FromLabel, FromBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Command = new CommandHandler(form.ShowCalendar) } }, null));
            form.Fields.Add(((FormController)form).CreateField(StringTable.Get(-371522493), reportDate, localizer.Translate(StringTable.Get(-371522487)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(form.ValidateDate), ToLabel, ToBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Command = new CommandHandler(form.ShowCalendar) } }, null));
            // The first two code fields are 8 wide, default to stored values, validate through
            // ValidateCode and ValidateSecond, and open their lookup with F1 or the lookup button.
            form.Fields.Add(form.CreateField(StringTable.Get(-371522526), queries.SaveRecordFields(StringTable.Get(-371522520), null, null, null), localizer.Translate(StringTable.Get(-371522536)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(ValidateCode), CodeLabel, CodeBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = CodeLookupButton, Command = new CommandHandler(LookupCode) } }, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-371521541), queries.SaveRecordFields(StringTable.Get(-371521554), null, null, null), localizer.Translate(StringTable.Get(-371521570)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(ValidateSecond), SecondLabel, SecondBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = SecondLookupButton, Command = new CommandHandler(LookupSecond) } }, null));
            // The third and fourth code fields are only 3 wide and use a different validator pair,
            // defined below, than the first two.
            form.Fields.Add(form.CreateField(StringTable.Get(-371521616), queries.SaveRecordFields(StringTable.Get(-371521627), null, null, null), localizer.Translate(StringTable.Get(-371521646)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(ValidateThird), ThirdLabel, ThirdBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = ThirdLookupButton, Command = new CommandHandler(LookupThird) } }, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-371521655), queries.SaveRecordFields(StringTable.Get(-371521669), null, null, null), localizer.Translate(StringTable.Get(-371521685)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(ValidateFourth), FourthLabel, FourthBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = FourthLookupButton, Command = new CommandHandler(LookupFourth) } }, null));
            // The two 6-wide choice fields default to fixed strings and have no key bindings;
            // their text filters the report lines and appears in its header row.
            form.Fields.Add(form.CreateField(StringTable.Get(-371521713), StringTable.Get(-371521743), localizer.Translate(StringTable.Get(-371521758)), StringTable.Get(-371555410), 6, 0, StringTable.Get(-371539025), new ValidationHandler(form.ValidateChoice), FifthLabel, FifthBox, null, null));
            form.Fields.Add(form.CreateField(StringTable.Get(-371521768), StringTable.Get(-371521780), localizer.Translate(StringTable.Get(-371521807)), StringTable.Get(-371555410), 6, 0, StringTable.Get(-371539025), new ValidationHandler(form.ValidateChoice), SixthLabel, SixthBox, null, null));
            // Start is called only after all eight fields have been added.
            form.Start();
        }
        /// <summary>
        /// The first two code fields validate through ShowMessageDialog against lookupTable,
        /// filling the matching name box. The final false is passed the same way in the lookup
        /// handler.
        /// </summary>
        bool ValidateCode()
        {
            return form.ShowMessageDialog(lookupTable, CodeBox, CodeNameBox, false);
        }
        /// <summary>
        /// Opens the linked list for the code already typed; the result returned to the command
        /// tells whether the lookup succeeded.
        /// </summary>
        bool LookupCode()
        {
            return form.ShowLinkedMessage(lookupTable, CodeBox.Text, CodeBox, CodeNameBox, false);
        }
        bool ValidateSecond()
        {
            return form.ShowMessageDialog(lookupTable, SecondBox, SecondNameBox, false);
        }
        bool LookupSecond()
        {
            return form.ShowLinkedMessage(lookupTable, SecondBox.Text, SecondBox, SecondNameBox, false);
        }
        /// <summary>
        /// The third and fourth fields use the opposite pairing: VerifyPageNumber validates them,
        /// while ShowMessageDialog is their F1 lookup.
        /// </summary>
        bool ValidateThird()
        {
            return form.VerifyPageNumber(lookupTable, ThirdBox, ThirdNameBox);
        }
        bool LookupThird()
        {
            return form.ShowMessageDialog(lookupTable, ThirdBox, ThirdNameBox);
        }
        bool ValidateFourth()
        {
            return form.VerifyPageNumber(lookupTable, FourthBox, FourthNameBox);
        }
        bool LookupFourth()
        {
            return form.ShowMessageDialog(lookupTable, FourthBox, FourthNameBox);
        }
        /// <summary>
        /// Reverse flips each item's Checked flag, Set checks every item and Reset clears every
        /// item; any other mode leaves the items unchanged but still refreshes the list.
        /// </summary>
        public void SetItemsChecked(ListView list, ObservableCollection<SelectableItem> source, CheckMode mode)
        {
            foreach (SelectableItem item in source)
            {
                if (mode == CheckMode.Reverse)
                    item.Checked = !item.Checked;
                else if (mode == CheckMode.Set)
                    item.Checked = true;
                else if (mode == CheckMode.Reset)
                    item.Checked = false;
            }
            // ListView.Items.Refresh regenerates the displayed rows, so new Checked values show
            // even when the items raise no change events.
            list.Items.Refresh();
        }
        /// <summary>
        /// The three buttons share SetItemsChecked and differ only in mode; they always act on the
        /// items field and the ItemList control.
        /// </summary>
        private void ToggleAll_Click(object sender, RoutedEventArgs e)
        {
            SetItemsChecked(ItemList, items, CheckMode.Reverse);
        }
        private void CheckAll_Click(object sender, RoutedEventArgs e)
        {
            SetItemsChecked(ItemList, items, CheckMode.Set);
        }
        private void UncheckAll_Click(object sender, RoutedEventArgs e)
        {
            SetItemsChecked(ItemList, items, CheckMode.Reset);
        }
        /// <summary>
        /// Initialize callback; it always returns true, even when a name lookup finds nothing or
        /// the item query returns no rows.
        /// </summary>
        bool LoadData()
        {
            // One out variable is reused for all four name lookups. Each result goes into the name
            // box beside its code before the next lookup overwrites the variable.
            string b;
            // The first two codes are looked up with the transaction-aware method and a null
            // transaction, and the last two with TryGetFieldValue, so the same code style as the
            // field pairs is kept.
            queries.TryGetFieldWithTransaction(lookupTable, CodeBox.Text, out b, null);
            CodeNameBox.Text = b;
            queries.TryGetFieldWithTransaction(lookupTable, SecondBox.Text, out b, null);
            SecondNameBox.Text = b;
            queries.TryGetFieldValue(lookupTable, ThirdBox.Text, out b);
            ThirdNameBox.Text = b;
            queries.TryGetFieldValue(lookupTable, FourthBox.Text, out b);
            FourthNameBox.Text = b;
            // Every lookup row becomes an unchecked SelectableItem. The list is cleared and
            // rebound only when the query returns at least one row, so an empty result keeps the
            // previous items.
            MyQuery res = queries.OpenAllLookups();
            if (res.Status)
            {
                items.Clear();
                // Status stays true while a current row exists, and Skip advances to the next one,
                // so this loop reads each row exactly once.
                while (res.Status)
                {
                    items.Add(new SelectableItem() { ID = res.FieldGet(StringTable.Get(-371555574)), Desc = res.FieldGet(StringTable.Get(-371555588)), Checked = false });
                    res.Skip();
                }
                ItemList.ItemsSource = items;
            }
            // The query is freed on both paths, whether or not any rows were read.
            res.FreeQuery();
            // Shortcut captions for the navigator context: Insert, Return, Delete, F9, F3 and
            // Escape, each paired with a table text.
            List<ShortcutEntry> shortcuts = new List<ShortcutEntry>();
            shortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371538986), Key = Key.Insert });
            shortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470666), Key = Key.Return });
            shortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470660), Key = Key.Delete });
            shortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470686), Key = Key.F9 });
            shortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371582528), Key = Key.F3 });
            shortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371479082), Key = Key.Escape });
            // The navigator is rebuilt on every call, using the current user property and the
            // Results control, with its read-only flag passed as false.
            navigatorContext = new CalculationContext((BaseWindow)this, connection, (string)Formatter.GetProperty(StringTable.Get(-371586104)), StringTable.Get(-371586115), StringTable.Get(-371521815), Results, false, shortcuts);
            return true;
        }
        /// <summary>
        /// Save callback. It asks for confirmation, then processes each checked item in its own
        /// transaction, printing rows and inserting postings. It always returns false and resets
        /// the cursor to an arrow at the end.
        /// </summary>
        bool BuildReport()
        {
            string title = localizer.Translate(StringTable.Get(-371521825));
            // If the user declines, nothing is read, printed or posted, and the method goes
            // straight to the cursor reset.
            if (DialogHelper.Confirm(ownerWindow, title, localizer.Translate(StringTable.Get(-371521844)), MessageKind.Question))
            {
                bool ok = false;
                // sideA and sideB are the two side values a line can carry. A line with any other
                // side gets an empty label and neither account pair.
                string sideA = StringTable.Get(-371546903);
                string sideB = StringTable.Get(-371540775);
                string sideKey = StringTable.Get(-371546905);
                string itemKey = StringTable.Get(-371524298);
                string groupKey = StringTable.Get(-371523756);
                string accountKey = StringTable.Get(-371523656);
                string activityKey = StringTable.Get(-371546803);
                string quantityKey = StringTable.Get(-371463378);
                string plannedKey = StringTable.Get(-371587775);
                string priceKey = StringTable.Get(-371523684);
                string amountFormat = StringTable.Get(-371549110);
                string rateFormat = StringTable.Get(-371586905);
                string flagOn = StringTable.Get(-371548322);
                string flagOff = StringTable.Get(-371548330);
                string separator = StringTable.Get(-371548739);

                // A check box counts as selected only when IsChecked is exactly true, so an
                // indeterminate null counts as off.
                bool optionOne = OptionOneCheck.IsChecked == true;
                bool optionTwo = OptionTwoCheck.IsChecked == true;
                string optionOneValue = String.Empty;
                string optionTwoValue = String.Empty;
                // The dates are read from the form by field key, not from the boxes, so the form's
                // parsed values are used.
                DateTime fromDate = form.GetDate(StringTable.Get(-371522440));
                DateTime toDate = form.GetDate(StringTable.Get(-371522493));
                string code = CodeBox.Text;
                string secondCode = SecondBox.Text;
                string fifthValue = FifthBox.Text;
                string sixthValue = SixthBox.Text;
                string thirdCode = ThirdBox.Text;
                string fourthCode = FourthBox.Text;

                // Query texts come from the string table. countSql and linesSql are format strings
                // that receive a table name, and linesSql also receives the lines source.
                string countSql = StringTable.Get(-371521884);
                string linesSql = StringTable.Get(-371521959);
                string linesSource = StringTable.Get(-371523179);
                string documentSql = StringTable.Get(-371523227);
                string updateSql = StringTable.Get(-371523275);
                // Every run is logged with both flags, the date range and all six field values
                // before any query runs.
                connection.Log(string.Format(localizer.Translate(StringTable.Get(-371523398)), optionOne ? flagOn : flagOff, optionTwo ? flagOn : flagOff, fromDate.ToShortDateString(), toDate.ToShortDateString(), code, secondCode, thirdCode, fourthCode, fifthValue, sixthValue));

                // Option one passes sideB and option two passes sideA as the two side filters of
                // the lines query. An unchecked option passes an empty string.
                if (optionOne)
                {
                    optionOneValue = sideB;
                }
                if (optionTwo)
                {
                    optionTwoValue = sideA;
                }
                string company = queries.SaveRecordFields(StringTable.Get(-371581409), null, null, null);
                string reference = queries.SaveRecordFields(StringTable.Get(-371523438), null, null, null);
                string fontName = queries.SaveRecordFields(StringTable.Get(-371549935), null, null, null);

                // The output file is placed beside the running executable, and its name combines a
                // fixed prefix, the normalised title and the normalised company.
                string fileName = Path.Combine(
                    Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
                    String.Format(StringTable.Get(-371532021) + formatter.Normalize(title), formatter.Normalize(company)));

                printedAt = DateTime.Now;
                var countInserted = 0;

                // One specific value of the format combo selects the alternate show mode; the
                // lower-cased format is appended to the last constructor argument.
                string outputFormat = (string)OptionsPanel.PrimaryCombo.SelectedValue;
                // PrintPageHeader is handed to the writer as its header action. The writer has to
                // exist before CreateStyle, which asks it for sizes and fonts.
                writer = new PageWriter(this, title, ReportKind.Landscape, FontUnit.Point, new Action(PrintPageHeader),
                    PageSetting.A4, outputFormat == StringTable.Get(-371548732) ? ShowMode.Alternate : ShowMode.Default,
                    layout.GetPageWidth(), fileName,
                    formatter.Normalize(company) + separator + formatter.Normalize(title) + separator + formatter.FormatValue(DateTime.Now) + StringTable.Get(-371552548) + outputFormat.ToLower());

                // bodyStyle must be set before AddColumn and WriteCell, since both read it.
                titleStyle = CreateStyle(fontName, true, 14);
                bodyStyle = CreateStyle(fontName, false, 8);
                boldStyle = CreateStyle(fontName, true, 8);
                footerStyle = CreateStyle(fontName, false, 8);

                // The layout is reset for this run: Row 999 forces a page break on the first row,
                // and page number 0 is raised to 1 by PrintPageHeader.
                layout.Row = 999;
                layout.SetPageNumber(0);
                layout.SetTitle(title);
                layout.SetPeriod(periodText);
                layout.SetSection(string.Empty);
                layout.SetNote(string.Empty);
                layout.SetFooterText(formatter.FormatPrintDate(printedAt));
                layout.TitleStyle = titleStyle;
                layout.HeaderStyle = boldStyle;
                layout.FooterStyle = footerStyle;

                List<ColumnDefinition> columns = new List<ColumnDefinition>();
                // Nine columns, each with two numeric bounds that the later WriteCell calls
                // repeat. The first four columns hold text and the last five hold right-aligned
                // amounts.
                AddColumn(columns, 1d, 20d, localizer.Translate(StringTable.Get(-371523454)), TextAlignment.Left);
                AddColumn(columns, 21d, 70d, localizer.Translate(StringTable.Get(-371523464)), TextAlignment.Left);
                AddColumn(columns, 71d, 100d, localizer.Translate(StringTable.Get(-371523491)), TextAlignment.Left);
                AddColumn(columns, 101d, 110d, localizer.Translate(StringTable.Get(-371523534)), TextAlignment.Left);
                AddColumn(columns, 111d, 145d, localizer.Translate(StringTable.Get(-371523541)), TextAlignment.Right);
                AddColumn(columns, 146d, 180d, localizer.Translate(StringTable.Get(-371523571)), TextAlignment.Right);
                AddColumn(columns, 181d, 215d, localizer.Translate(StringTable.Get(-371522577)), TextAlignment.Right);
                AddColumn(columns, 216d, 250d, localizer.Translate(StringTable.Get(-371522624)), TextAlignment.Right);
                AddColumn(columns, 251d, 284d, localizer.Translate(StringTable.Get(-371522651)), TextAlignment.Right);
                layout.SetColumns(columns);
                layout.SetLineCount(0);

                // A single centred header row spans the page and shows a translated caption
                // followed by the two choice values.
                SummaryRow header = new SummaryRow();
                header.Desc = localizer.Translate(StringTable.Get(-371522661)) + StringTable.Get(-371549186) + fifthValue + separator + sixthValue;
                header.SetAlignment(TextAlignment.Center);
                header.Left = 1d;
                header.SetWidth(layout.GetPageWidth() - 1);
                header.Style = footerStyle;
                int line = layout.GetLineCount();
                layout.SetLineCount(line + 1);
                header.SetLine(line);
                layout.SetHeaderRows(new List<SummaryRow> { header });

                // Unchecked items are skipped. Each checked item starts on a fresh page with
                // numbering from 1, and its description becomes the section text.
                foreach (SelectableItem item in items)
                {
                    if (item.Checked)
                    {
                        layout.Row = 999;
                        layout.SetPageNumber(0);
                        layout.SetSection(item.Desc);
                        // The item record is opened first, and the four codes are then checked
                        // against the item in order. The first failed check stops the remaining
                        // ones.
                        MyQuery record = queries.OpenByIdWithTransaction(item.ID, null);
                        ok = record.Status;
                        if (ok)
                        {
                            string foundName;
                            ok = queries.TryGetFieldWithTransaction(item.ID, CodeBox.Text, out foundName, null);
                            if (ok)
                            {
                                ok = queries.TryGetFieldWithTransaction(item.ID, SecondBox.Text, out foundName, null);
                            }
                            if (ok)
                            {
                                ok = queries.TryGetFieldValue(item.ID, ThirdBox.Text, out foundName);
                            }
                            if (ok)
                            {
                                ok = queries.TryGetFieldValue(item.ID, FourthBox.Text, out foundName);
                            }
                            // If any of the four checks failed, the else branch below shows an
                            // error for this item and stops the whole loop.
                            if (ok)
                            {
                                string recordId = record.FieldGet(StringTable.Get(-371549322));
                                // Both queries use countSql with the record id and start date; the
                                // first fills it with one table name to count, the second with
                                // another to list rows. Work goes on only when the count is above
                                // zero.
                                MyQuery count = connection.AddQuery(string.Format(countSql, StringTable.Get(-371522697)),
                                    new List<QueryParameter>
                                    {
                                        Parameter(StringTable.Get(-371463336), recordId),
                                        Parameter(StringTable.Get(-371463364), formatter.FormatDate(fromDate))
                                    }, true);
                                if (count.Status && count.FieldGetDouble(StringTable.Get(-371466351)) > 0d)
                                {
                                    MyQuery rows = connection.AddQuery(string.Format(countSql, StringTable.Get(-371555223)),
                                        new List<QueryParameter>
                                        {
                                            Parameter(StringTable.Get(-371463336), recordId),
                                            Parameter(StringTable.Get(-371463364), formatter.FormatDate(fromDate))
                                        }, true);
                                    if (rows.Status)
                                    {
                                        // One transaction covers all postings and updates for this
                                        // item. Rows read earlier by count and rows run outside
                                        // it.
                                        DbTransaction transaction = connection.BeginTransaction();
                                        // An empty document query serves as the record buffer. Its
                                        // fields are rewritten for each line and inserted twice
                                        // through InsertPosting.
                                        MyQuery document = connection.AddQuery(documentSql, new List<QueryParameter>(), true, transaction);
                                        document.Status = true;
                                        // One lines query runs for each listed row. Its filters
                                        // are the side and group options, the item and the row's
                                        // account, and its planned value is the row quantity
                                        // formatted to 6 digits.
                                        while (rows.Status && ok)
                                        {
                                            MyQuery lines = connection.AddQuery(string.Format(linesSql, StringTable.Get(-371555223), linesSource),
                                                new List<QueryParameter>
                                                {
                                                    Parameter(sideKey, optionOneValue),
                                                    Parameter(sideKey, optionTwoValue),
                                                    Parameter(groupKey, fifthValue),
                                                    Parameter(groupKey, sixthValue),
                                                    Parameter(itemKey, item.ID),
                                                    Parameter(accountKey, rows.FieldGet(StringTable.Get(-371463336))),
                                                    Parameter(plannedKey, FormatAmount(rows.FieldGetDouble(quantityKey), rateFormat, 6))
                                                }, true, transaction);
                                            // The nested loops group lines by side and then by
                                            // activity, a control break that needs the lines
                                            // ordered by side and then activity. Otherwise one
                                            // activity would print as several subtotal groups.
                                            while (lines.Status && ok)
                                            {
                                                string side = lines.FieldGet(sideKey);
                                                while (lines.Status && side == lines.FieldGet(sideKey) && ok)
                                                {
                                                    // The four totals restart for each activity group
                                                    // and are printed as its subtotal row after the
                                                    // innermost loop.
                                                    var rateSum = 0d;
                                                    var plannedSum = 0d;
                                                    var actualSum = 0d;
                                                    var differenceSum = 0d;
                                                    string activity = lines.FieldGet(activityKey);
                                                    while (lines.Status && side == lines.FieldGet(sideKey) &&
                                                        activity == lines.FieldGet(activityKey) && ok)
                                                    {
                                                        // Page break when Row is past 195 - 4*3 = 183; the
                                                        // new Row is then one row height further down.
                                                        if (layout.Row > layout.GetPageHeight() - layout.GetRowHeight() * 3)
                                                        {
                                                            writer.NewPage();
                                                        }
                                                        layout.Row += layout.GetRowHeight();

                                                        string lineSide = lines.FieldGet(sideKey);
                                                        string label;
                                                        // The first column is a prefix chosen by side
                                                        // followed by the activity; lines of other sides get
                                                        // an empty label.
                                                        if (lineSide == sideA)
                                                        {
                                                            label = StringTable.Get(-371522706) + lines.FieldGet(activityKey);
                                                        }
                                                        else if (lineSide == sideB)
                                                        {
                                                            label = StringTable.Get(-371522732) + lines.FieldGet(activityKey);
                                                        }
                                                        else
                                                        {
                                                            label = String.Empty;
                                                        }

                                                        WriteCell(1d, 20d, label, TextAlignment.Left);
                                                        WriteCell(21d, 70d, lines.FieldGet(StringTable.Get(-371546817)), TextAlignment.Left);
                                                        WriteCell(71d, 100d, lines.FieldGet(StringTable.Get(-371546891)), TextAlignment.Left);
                                                        WriteCell(101d, 110d, lines.FieldGet(accountKey), TextAlignment.Left);

                                                        // ClearFieldsInfo clears the fields written for the
                                                        // previous line, so each line builds its postings
                                                        // from scratch.
                                                        document.ClearFieldsInfo();
                                                        document.FieldPut(StringTable.Get(-371525681), lineSide);
                                                        document.FieldPut(StringTable.Get(-371525711), lines.FieldGet(groupKey));
                                                        // The sequence number comes from the registry inside
                                                        // the transaction and is formatted to 6 positions,
                                                        // keyed by the item, side and group.
                                                        document.FieldPut(StringTable.Get(-371564541), formatter.FormatValue(registry.NextSequenceNumber(lines.FieldGet(itemKey), lineSide, lines.FieldGet(groupKey), transaction), 6));
                                                        document.FieldPut(StringTable.Get(-371555533), formatter.FormatDate(toDate));
                                                        document.FieldPut(StringTable.Get(-371586863), formatter.FormatDate(toDate));
                                                        document.FieldPut(StringTable.Get(-371586891), reference);
                                                        document.FieldPut(StringTable.Get(-371560266), StringTable.Get(-371548163));

                                                        double quantity = rows.FieldGetDouble(quantityKey);
                                                        double planned = lines.FieldGetDouble(plannedKey);
                                                        // surplus is true only when quantity is strictly
                                                        // greater than planned. Equal values take the else
                                                        // branch and give a difference of 0.
                                                        bool surplus = quantity > planned;
                                                        if (surplus)
                                                        {
                                                            // Which of the two account fields gets the entered
                                                            // code or second code, and which gets the line's own
                                                            // account, depends on both surplus and side.
                                                            if (lineSide == sideA)
                                                            {
                                                                document.FieldPut(StringTable.Get(-371585877), code);
                                                                document.FieldPut(StringTable.Get(-371586833), lines.FieldGet(StringTable.Get(-371531554)));
                                                            }
                                                            else if (lineSide == sideB)
                                                            {
                                                                document.FieldPut(StringTable.Get(-371585877), lines.FieldGet(StringTable.Get(-371531540)));
                                                                document.FieldPut(StringTable.Get(-371586833), secondCode);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (lineSide == sideA)
                                                            {
                                                                document.FieldPut(StringTable.Get(-371585877), lines.FieldGet(StringTable.Get(-371531554)));
                                                                document.FieldPut(StringTable.Get(-371586833), secondCode);
                                                            }
                                                            else if (lineSide == sideB)
                                                            {
                                                                document.FieldPut(StringTable.Get(-371585877), code);
                                                                document.FieldPut(StringTable.Get(-371586833), lines.FieldGet(StringTable.Get(-371531540)));
                                                            }
                                                        }
                                                        // The unit price is the line price minus the rate
                                                        // from GetRate. For example, a price of 5 and a rate
                                                        // of 2 give 3.
                                                        double price = lines.FieldGetDouble(priceKey);
                                                        price -= GetRate(lines.FieldGet(itemKey), lineSide, lines.FieldGet(groupKey), lines.FieldGet(accountKey), fromDate, transaction);
                                                        // difference is the adjusted price times the gap
                                                        // between quantity and planned. With price 3,
                                                        // quantity 12 and planned 10, surplus holds and the
                                                        // difference is 3*2 = 6.
                                                        double difference = price * (surplus ? quantity - planned : planned - quantity);
                                                        document.FieldPut(StringTable.Get(-371586779), difference, 2, false);

                                                        // rateSum adds the adjusted price per line. The
                                                        // planned and actual columns are price times planned
                                                        // and price times quantity, so 30 and 36 in the
                                                        // example above.
                                                        rateSum += price;
                                                        WriteCell(111d, 145d, price.ToString(amountFormat), TextAlignment.Right);

                                                        double amount = price * planned;
                                                        plannedSum += amount;
                                                        WriteCell(146d, 180d, amount.ToString(amountFormat), TextAlignment.Right);

                                                        amount = price * quantity;
                                                        actualSum += amount;
                                                        WriteCell(181d, 215d, amount.ToString(amountFormat), TextAlignment.Right);

                                                        // The quantity column prints the row quantity but
                                                        // has no subtotal; the subtotal row leaves this
                                                        // column empty.
                                                        WriteCell(216d, 250d, quantity.ToString(amountFormat), TextAlignment.Right);

                                                        differenceSum += difference;
                                                        WriteCell(251d, 284d, difference.ToString(amountFormat), TextAlignment.Right);

                                                        document.FieldPut(StringTable.Get(-371586913), String.Empty);
                                                        document.FieldPut(StringTable.Get(-371586943), 0d, 0, false);
                                                        // The fourth code is written for sideA lines and the
                                                        // third code for all other sides.
                                                        document.FieldPut(StringTable.Get(-371555462), lineSide == sideA ? fourthCode : thirdCode);
                                                        document.FieldPut(StringTable.Get(-371551166), lines.FieldGet(StringTable.Get(-371546891)));
                                                        document.FieldPut(StringTable.Get(-371586877), lines.FieldGet(StringTable.Get(-371523840)));
                                                        document.FieldPut(StringTable.Get(-371560264), formatter.FormatDate(DateTime.Now));
                                                        document.FieldPut(StringTable.Get(-371560292), (string)Formatter.GetProperty(StringTable.Get(-371586104)));
                                                        document.FieldPut(StringTable.Get(-371560306), Environment.MachineName);
                                                        document.FieldPut(StringTable.Get(-371560336), flagOn);
                                                        // The first posting carries the value 21 in this
                                                        // field, with the difference in the first and third
                                                        // amount fields and zeros in the second and fourth.
                                                        document.FieldPut(StringTable.Get(-371563531), 21d, 0, false);
                                                        document.FieldPut(StringTable.Get(-371525725), lines.FieldGet(itemKey));
                                                        document.FieldPut(StringTable.Get(-371540201), String.Empty);
                                                        document.FieldPut(StringTable.Get(-371540299), String.Empty);
                                                        document.FieldPut(StringTable.Get(-371540356), String.Empty);
                                                        document.FieldPut(StringTable.Get(-371586791), 0d, 0, false);
                                                        document.FieldPut(StringTable.Get(-371586683), rows.FieldGet(StringTable.Get(-371463350)));
                                                        document.FieldPut(StringTable.Get(-371586793), difference, 2, false);
                                                        document.FieldPut(StringTable.Get(-371586805), 0d, 0, false);
                                                        document.FieldPut(StringTable.Get(-371586819), 1d, 0, false);
                                                        // The side flag is written as a number taken from
                                                        // Formatter.PrimarySide for sideA and
                                                        // Formatter.SecondarySide otherwise.
                                                        document.FieldPut(StringTable.Get(-371560350), lineSide == sideA ? (double)Formatter.PrimarySide : (double)Formatter.SecondarySide, 0, false);
                                                        // countInserted goes up after the first posting
                                                        // only, so it counts lines, not records. A failed
                                                        // insert sets ok to false, which ends every
                                                        // enclosing loop.
                                                        ok = InsertPosting(document, transaction, flagOff);
                                                        if (ok)
                                                        {
                                                            countInserted++;
                                                            // The second posting swaps the two account fields of
                                                            // the first, stores 22 in place of 21 and moves the
                                                            // difference into the second and fourth amount
                                                            // fields.
                                                            document.FieldPut(StringTable.Get(-371560266), StringTable.Get(-371549568));
                                                            if (surplus)
                                                            {
                                                                if (lineSide == sideA)
                                                                {
                                                                    document.FieldPut(StringTable.Get(-371586833), code);
                                                                    document.FieldPut(StringTable.Get(-371585877), lines.FieldGet(StringTable.Get(-371531554)));
                                                                }
                                                                else if (lineSide == sideB)
                                                                {
                                                                    document.FieldPut(StringTable.Get(-371586833), lines.FieldGet(StringTable.Get(-371531540)));
                                                                    document.FieldPut(StringTable.Get(-371585877), secondCode);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (lineSide == sideA)
                                                                {
                                                                    document.FieldPut(StringTable.Get(-371586833), lines.FieldGet(StringTable.Get(-371531554)));
                                                                    document.FieldPut(StringTable.Get(-371585877), secondCode);
                                                                }
                                                                else if (lineSide == sideB)
                                                                {
                                                                    document.FieldPut(StringTable.Get(-371586833), code);
                                                                    document.FieldPut(StringTable.Get(-371585877), lines.FieldGet(StringTable.Get(-371531540)));
                                                                }
                                                            }
                                                            document.FieldPut(StringTable.Get(-371586779), 0d, 0, false);
                                                            document.FieldPut(StringTable.Get(-371563531), 22d, 0, false);
                                                            document.FieldPut(StringTable.Get(-371586791), difference, 2, false);
                                                            document.FieldPut(StringTable.Get(-371586793), 0d, 0, false);
                                                            document.FieldPut(StringTable.Get(-371586805), difference, 2, false);
                                                            ok = InsertPosting(document, transaction, flagOff);
                                                            if (ok)
                                                            {
                                                                // The corrected value is startQuantity times planned
                                                                // plus (line price minus startQuantity) times
                                                                // quantity. With values 2, 10, 5 and 12 this gives
                                                                // 20 + 3*12 = 56.
                                                                double startQuantity = lines.FieldGetDouble(StringTable.Get(-371558451));
                                                                double corrected = startQuantity * planned + (lines.FieldGetDouble(priceKey) - startQuantity) * quantity;
                                                                // The update writes the planned and quantity values
                                                                // under two names and the old and corrected values
                                                                // under two more, keyed by item, side and group. Any
                                                                // result of 0 or above counts as success.
                                                                ok = connection.Execute(updateSql,
                                                                    new List<QueryParameter>
                                                                    {
                                                                        Parameter(StringTable.Get(-371477185), FormatAmount(planned, rateFormat, 6)),
                                                                        Parameter(plannedKey, FormatAmount(quantity, rateFormat, 6)),
                                                                        Parameter(StringTable.Get(-371477215), FormatAmount(lines.FieldGetDouble(StringTable.Get(-371523670)), amountFormat, 2)),
                                                                        Parameter(StringTable.Get(-371523670), FormatAmount(corrected, amountFormat, 2)),
                                                                        Parameter(itemKey, lines.FieldGet(itemKey)),
                                                                        Parameter(sideKey, lines.FieldGet(sideKey)),
                                                                        Parameter(groupKey, lines.FieldGet(groupKey))
                                                                    }, transaction) >= 0;
                                                            }
                                                        }

                                                        // Skip runs even after a failure, but ok is already
                                                        // false, so every loop ends on its next check.
                                                        lines.Skip();
                                                    }

                                                    // Subtotal row for the finished activity group,
                                                    // under the same page-break rule as a detail row.
                                                    // The extra Row step leaves a blank line after it.
                                                    if (layout.Row > layout.GetPageHeight() - layout.GetRowHeight() * 3)
                                                    {
                                                        writer.NewPage();
                                                    }
                                                    layout.Row += layout.GetRowHeight();
                                                    WriteCell(1d, 50d, localizer.Translate(StringTable.Get(-371522723)), TextAlignment.Left);
                                                    WriteCell(111d, 145d, rateSum.ToString(amountFormat), TextAlignment.Right);
                                                    WriteCell(146d, 180d, plannedSum.ToString(amountFormat), TextAlignment.Right);
                                                    WriteCell(181d, 215d, actualSum.ToString(amountFormat), TextAlignment.Right);
                                                    WriteCell(251d, 284d, differenceSum.ToString(amountFormat), TextAlignment.Right);
                                                    layout.Row += layout.GetRowHeight();
                                                }
                                            }
                                            lines.FreeQuery();
                                            rows.Skip();
                                        }

                                        // The transaction is committed only if every insert and
                                        // update for this item succeeded. On failure it is rolled
                                        // back, an error is shown and logged, and the break leaves
                                        // the item loop, so later items are not processed.
                                        document.FreeQuery();
                                        if (ok)
                                        {
                                            connection.Commit(transaction);
                                        }
                                        else
                                        {
                                            connection.Rollback(transaction);
                                            string failure = String.Format(localizer.Translate(StringTable.Get(-371522768)), item.Desc);
                                            DialogHelper.Show((Window)this, localizer.Translate(StringTable.Get(-371548216)), failure, MessageKind.Error);
                                            queries.WriteLogEntry(title + separator + failure, null);
                                            break;
                                        }
                                    }

                                    rows.FreeQuery();
                                }

                                count.FreeQuery();
                            }
                            else
                            {
                                // This branch runs when one of the four code checks fails for the
                                // item. It names the item in the error and log text and stops the
                                // item loop without opening a transaction.
                                string failure = String.Format(localizer.Translate(StringTable.Get(-371522774)), item.Desc);
                                DialogHelper.Show((Window)this, localizer.Translate(StringTable.Get(-371548216)), failure, MessageKind.Error);
                                queries.WriteLogEntry(title + separator + failure, null);
                                break;
                            }
                        }
                        record.FreeQuery();
                    }
                }

                // Only a run with at least one first posting refreshes the caller and finishes,
                // saves and shows the document; a run with none leaves the writer as it is.
                if (countInserted > 0)
                {
                    parentContext.Changed = true;
                    if (parentContext.Changed)
                    {
                        parentContext.Refresh();
                    }

                    writer.EndPage();
                    writer.EndDocument();
                    writer.SaveDocument();
                    // The document is shown only if it has at least one page.
                    if (writer.GetPageCount() > 0)
                    {
                        writer.Show(false);
                    }
                }
            }

            // The cursor goes back to an arrow on every path, including a declined confirmation.
            // The false result is returned to the form every time.
            Mouse.OverrideCursor = Cursors.Arrow;
            return false;
        }
        /// <summary>
        /// Header action given to the writer: it raises the page number by one and replaces the
        /// footer with that number and a translated suffix before drawing the header.
        /// </summary>
        void PrintPageHeader()
        {
            layout.SetPageNumber(layout.GetPageNumber() + 1);
            layout.SetFooterText(layout.GetPageNumber().ToString() + StringTable.Get(-371552548) + localizer.Translate(StringTable.Get(-371548228)));
            writer.DrawPageHeader(layout);
        }
        /// <summary>
        /// Looks up one rate for the item, side, group and account at the given date inside the
        /// caller's transaction. If no row is found the rate is 0, so the line price is used
        /// unchanged.
        /// </summary>
        double GetRate(string itemId, string side, string groupCode, string accountCode, DateTime date, DbTransaction transaction)
        {
            MyQuery query = connection.AddQuery(
                StringTable.Get(-371522812),
                new List<QueryParameter>
                {
                    Parameter(StringTable.Get(-371523698), itemId),
                    Parameter(StringTable.Get(-371523728), side),
                    Parameter(StringTable.Get(-371523742), groupCode),
                    Parameter(StringTable.Get(-371523782), accountCode),
                    Parameter(StringTable.Get(-371523770), formatter.FormatDate(date))
                }, true, transaction);
            double rate = query.Status ? query.FieldGetDouble(StringTable.Get(-371522987)) : 0d;
            query.FreeQuery();
            return rate;
        }
        /// <summary>
        /// Fills the per-posting fields, including a fresh number code drawn inside the
        /// transaction, then inserts the buffered record. The document's Status after the insert is
        /// the result.
        /// </summary>
        bool InsertPosting(MyQuery document, DbTransaction transaction, string flagOff)
        {
            // A new number code is drawn for every call, so the two postings for one line get
            // different codes.
            document.FieldPut(StringTable.Get(-371560364), queries.NextNumberCode(StringTable.Get(-371556359), transaction));
            document.FieldPut(StringTable.Get(-371525739), flagOff);
            document.FieldPut(StringTable.Get(-371560378), String.Empty);
            document.FieldPut(StringTable.Get(-371551113), String.Empty);
            document.FieldPut(StringTable.Get(-371560376), String.Empty);
            document.FieldPut(StringTable.Get(-371560390), 1d, 0, false);
            document.Insert(StringTable.Get(-371564631), transaction);
            return document.Status;
        }
        /// <summary>
        /// For one database type the formatter's number formatting with the given digits is used.
        /// Otherwise the value is formatted with the current culture and every group separator is
        /// removed, so a result such as "1,234.50" under comma grouping becomes "1234.50".
        /// </summary>
        string FormatAmount(double value, string format, int digits)
        {
            if (connection.GetDatabaseType() == StringTable.Get(-371565134))
            {
                return formatter.FormatNumber(value, digits);
            }
            return value.ToString(format).Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, String.Empty);
        }
        /// <summary>
        /// Needs the writer already built, since the size conversion and the font both come from
        /// it. Italic and underline are always off.
        /// </summary>
        TextStyle CreateStyle(string fontName, bool bold, int size)
        {
            TextStyle style = new TextStyle() { Name = fontName, FontFamily = new FontFamily(fontName) };
            style.SetBold(bold);
            style.SetItalic(false);
            style.SetUnderline(false);
            style.Size = writer.ToFontSize(size);
            style.Font = writer.CreateFont(fontName, false, bold, false);
            return style;
        }
        /// <summary>
        /// Every column uses bodyStyle as it is at the time of the call, so bodyStyle must be
        /// assigned before the columns are built.
        /// </summary>
        void AddColumn(List<ColumnDefinition> columns, double left, double width, string desc, TextAlignment alignment)
        {
            ColumnDefinition column = new ColumnDefinition() { Left = left };
            column.SetWidth(width);
            column.Desc = desc;
            column.SetAlignment(alignment);
            column.Style = bodyStyle;
            columns.Add(column);
        }
        /// <summary>
        /// Draws black text in bodyStyle in a box from the current Row down one row height. Callers
        /// must move Row before drawing, not after.
        /// </summary>
        void WriteCell(double left, double width, string text, TextAlignment alignment)
        {
            CellBox cell = new CellBox() { Left = left, Top = layout.Row };
            cell.SetWidth(width);
            cell.SetBottom(layout.Row + layout.GetRowHeight());
            writer.DrawText(cell, text, bodyStyle, Color.FromRgb(0, 0, 0), alignment);
        }
        /// <summary>
        /// Builds a named parameter with a string value; numbers are formatted by the caller, for
        /// example through FormatAmount, before they get here.
        /// </summary>
        static QueryParameter Parameter(string name, string value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(name);
            parameter.SetValue(value);
            return parameter;
        }
    }
}
