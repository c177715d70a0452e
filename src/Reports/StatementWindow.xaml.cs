/*
 * Builds an account statement report. A BindingHost-managed form collects an account code, a date
 * range and an amount range. Running it queries account rows ordered by group code and partner
 * code, then pulls the entries for each row and draws one line per entry, with amount, running
 * turnover and balance in two parallel sets of columns, through a PageWriter. An optional export
 * file is written alongside from template strings read through the query service. PageWriter calls
 * PrintPageHeader on every new page. That method reads the shared layout, accounts, exportFile,
 * exportTemplates and sectionPageCount fields that RunReport sets up, so RunReport has to assign
 * them before the first page is started.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Reports
{
    /// <summary>
    /// Interaction logic for FIRPrint.xaml
    /// </summary>
    public sealed partial class StatementWindow : BaseWindow
    {
        /// <summary>
        /// Shared formatter for file names, dates, numbers and the integer conversion of the year
        /// text.
        /// </summary>
        readonly Formatter intFunctions = new Formatter();
        readonly CodeValidator codeValidator = new CodeValidator();
        /// <summary>
        /// Connection fetched as an application resource; it runs both the account query and the
        /// per-row entries query.
        /// </summary>
        readonly MyConnect conn = (MyConnect)Formatter.GetResource(StringTable.Get(-371555370));
        /// <summary>
        /// wherePL, whereST and Done are filled only by the first constructor.
        /// </summary>
        string wherePL = string.Empty;
        string whereST = string.Empty;
        int Done = 0;
        /// <summary>
        /// Form host that owns the five input fields; its save callback is RunReport and its
        /// initialize callback is LoadDefaults.
        /// </summary>
        BindingHost oecs;
        readonly Localizer localizer = new Localizer((string)Formatter.GetResource(StringTable.Get(-371555386)));
        readonly QueryService queryService = new QueryService();
        PageWriter document;
        TextStyle titleStyle;
        TextStyle textStyle;
        TextStyle boldStyle;
        TextStyle plainStyle;
        TextStyle labelStyle;
        TextStyle valueStyle;
        string yearText;
        string accountName;
        DateTime printTime;
        /// <summary>
        /// Row starts above PageHeight - 3 * LineHeight (270 - 12 = 258), so the first page-break
        /// check always starts a new page; all coordinates are in the same units as the column
        /// bounds, which end at 199 inside the 200 page width.
        /// </summary>
        readonly ReportLayout layout = new ReportLayout { Row = 999, LineHeight = 4, PageWidth = 200, PageHeight = 270, PageNumber = 0 };
        /// <summary>
        /// The initial* values prefill the form; Prnt replaces any that are still empty with
        /// defaults.
        /// </summary>
        readonly string initialAccount = string.Empty;
        string initialStartDate = string.Empty;
        string initialEndDate = string.Empty;
        string initialFromAmount = string.Empty;
        string initialToAmount = string.Empty;
        /// <summary>
        /// Null when export is off or the file failed to open; every later export write either
        /// checks for null or follows a successful Open.
        /// </summary>
        BufferedFile exportFile;
        MyQuery accounts;
        /// <summary>
        /// Filled only when export is on. Index 0 opens the file, 12, 13, 1-5, 7 and 8 form the
        /// section header, 9 is an entry row, 10 ends a section and 11 closes the file.
        /// </summary>
        string[] exportTemplates;
        /// <summary>
        /// Reset to 0 for each account row and incremented in PrintPageHeader, so a value of 1
        /// marks the first page of a section; the export section header is written only then.
        /// </summary>
        int sectionPageCount;
        /// <summary>
        /// Current-culture number format; ExportNumber takes its currency decimal separator.
        /// </summary>
        readonly NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;

        /// <summary>
        /// Used with caller filter strings: the owner is the application main window, the form is
        /// built by Prnt and the window shows itself, so the caller needs no further calls.
        /// </summary>
        public StatementWindow(string wherePl, string whereSt, string callerWhere, string callerClassName, int done)
        {
            InitializeComponent();

            Owner = Application.Current.MainWindow;

            // These three values are only stored; the form fields still start from the initial*
            // defaults.
            wherePL = wherePl;
            whereST = whereSt;
            Done = done;
            Prnt();
            Show();
        }

        /// <summary>
        /// Prefills the form with the given account, dates and amounts; any empty string is later
        /// replaced by a default in Prnt.
        /// </summary>
        public StatementWindow(Window owner, string account, string startDate, string endDate, string fromAmount, string toAmount)
        {
            initialAccount = account;
            initialStartDate = startDate;
            initialEndDate = endDate;
            initialFromAmount = fromAmount;
            initialToAmount = toAmount;

            // Owner is assigned here before InitializeComponent, unlike the other constructor.
            Owner = owner;

            InitializeComponent();
            Prnt();
            Show();
        }

        /// <summary>
        /// Maps the context positionally onto the prefill constructor: ID becomes the account,
        /// CallerWhere the start date, CallerClassName the end date, Sorrend the from amount and Dk
        /// the to amount. The window shows itself, so the result is always an empty string.
        /// </summary>
        public static string OpenStatement(CalculationContext prntparams)
        {
            new StatementWindow(prntparams.Owner, prntparams.ID, prntparams.CallerWhere, prntparams.CallerClassName, prntparams.Sorrend, prntparams.Dk);
            return string.Empty;
        }

        /// <summary>
        /// Sets up the form: it fills defaults, reads the year text, creates the BindingHost with
        /// its callbacks and registers the five fields in order. Start is called only after all of
        /// them are added.
        /// </summary>
        private void Prnt()
        {
            // Only an empty string is tested here, so a null initial value is passed through to
            // the field unchanged.
            if (initialStartDate == string.Empty) initialStartDate = StringTable.Get(-371541257);
            if (initialEndDate == string.Empty) initialEndDate = StringTable.Get(-371541255);
            if (initialFromAmount == string.Empty) initialFromAmount = StringTable.Get(-371548398);
            if (initialToAmount == string.Empty) initialToAmount = StringTable.Get(-371548464);

            // yearText later serves as the report subtitle and, converted to an integer, as the
            // year whose entries are printed in full.
            yearText = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);

            oecs = new BindingHost(this)
            {
                TableName = string.Empty,
                OwnerWindow = this,
                OnInitialize = new InitializeCallback(LoadDefaults),
                Mode = EditMode.Report,
                OnSave = new SaveCallback(RunReport),
                StatusPanel = commandBar,
                RunButton = runButton
            };

            // Account field: validated by LookupAndFill, with F1 opening the host's details
            // dialog; resultBox is handed in as the field's companion box, and RunReport later
            // takes the account name from it.
            oecs.Fields.Add(oecs.CreateField(StringTable.Get(-371555396), initialAccount, localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(oecs.LookupAndFill), accountLabel, accountBox,
                new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = accountButton, Handler = new CommandHandler(oecs.ShowDetailsDialog) } }, resultBox));
            // The two date fields share a validator and a lookup format and differ only in the box
            // that the F1 picker fills.
            oecs.Fields.Add(oecs.CreateField(StringTable.Get(-371541269), initialStartDate, localizer.Translate(StringTable.Get(-371541306)), StringTable.Get(-371555410), 7, 0, StringTable.Get(-371541304), new ValidationHandler(oecs.cuu), startDateLabel, startDateBox,
                new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = startDateButton, Handler = new CommandHandler(PickStartDate) } }, null));
            oecs.Fields.Add(oecs.CreateField(StringTable.Get(-371541338), initialEndDate, localizer.Translate(StringTable.Get(-371541306)), StringTable.Get(-371555410), 7, 0, StringTable.Get(-371541304), new ValidationHandler(oecs.cuu), startDateLabel, endDateBox,
                new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = endDateButton, Handler = new CommandHandler(PickEndDate) } }, null));
            // The amount fields mirror the date fields, using the cuv validator and the amount
            // lookup format.
            oecs.Fields.Add(oecs.CreateField(StringTable.Get(-371541353), initialFromAmount, localizer.Translate(StringTable.Get(-371541374)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(oecs.cuv), fromAmountLabel, fromAmountBox,
                new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = fromAmountButton, Handler = new CommandHandler(PickFromAmount) } }, null));
            oecs.Fields.Add(oecs.CreateField(StringTable.Get(-371541388), initialToAmount, localizer.Translate(StringTable.Get(-371541374)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(oecs.cuv), fromAmountLabel, toAmountBox,
                new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = toAmountButton, Handler = new CommandHandler(PickToAmount) } }, null));
            oecs.Start();
        }

        /// <summary>
        /// Each Pick* handler only chooses the lookup format, title and caption and names the box
        /// to fill; ShowLookup does the work.
        /// </summary>
        private bool PickStartDate()
        {
            return ShowLookup(StringTable.Get(-371541403), StringTable.Get(-371541411), StringTable.Get(-371541306), startDateBox);
        }

        private bool PickEndDate()
        {
            return ShowLookup(StringTable.Get(-371541403), StringTable.Get(-371541411), StringTable.Get(-371541306), endDateBox);
        }

        private bool PickFromAmount()
        {
            return ShowLookup(StringTable.Get(-371541437), StringTable.Get(-371541445), StringTable.Get(-371548411), fromAmountBox);
        }

        private bool PickToAmount()
        {
            return ShowLookup(StringTable.Get(-371541437), StringTable.Get(-371541445), StringTable.Get(-371548411), toAmountBox);
        }

        /// <summary>
        /// Opens a modal selection dialog whose choice is written into the target box. It always
        /// returns true, whatever the dialog result.
        /// </summary>
        private bool ShowLookup(string filterFormat, string title, string caption, TextBox target)
        {
            // The filter format is filled with the current account code, so the lookup list
            // follows whatever is in accountBox at the time F1 is pressed.
            string filter = string.Format(filterFormat, accountBox.Text);
            InputDialog dialog = new InputDialog(title, new List<DialogField> { new DialogField { Caption = caption, InputBox = target } }, filter, DialogKind.Select)
            {
                Owner = this
            };
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Initialize callback: shows the name for the account code in resultBox and loads the
        /// two-item format list. Index 0 is selected, and RunReport turns that index into the side
        /// value passed to the entries query.
        /// </summary>
        private bool LoadDefaults()
        {
            resultBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), accountBox.Text, StringTable.Get(-371555588), null);
            formatComboBox.ItemsSource = queryService.BuildTwoItemListB();
            formatComboBox.SelectedIndex = 0;
            return true;
        }

        /// <summary>
        /// Save callback that builds the whole report and the optional export. Errors are shown in
        /// a dialog, the wait cursor is cleared in finally, and the method always returns false.
        /// </summary>
        private bool RunReport()
        {
            try
            {
                accountName = resultBox.Text;
                exportFile = null;
                // Output goes to a subfolder of the executable's directory whose name is built
                // from the account name through ToFileName.
                string outputFolder = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371541471), intFunctions.ToFileName(accountName)));
                printTime = DateTime.Now;
                string accountsSql = StringTable.Get(-371541493);
                string entriesSql = StringTable.Get(-371542074);
                string fontName = queryService.SaveRecordFields(StringTable.Get(-371542197), null, null, null);
                // The form values are read once here, so edits made while the report runs do not
                // change this run.
                string accountCode = accountBox.Text;
                string startDateText = startDateBox.Text;
                string endDateText = endDateBox.Text;
                string fromAmountText = fromAmountBox.Text;
                string toAmountText = toAmountBox.Text;
                int formatIndex = formatComboBox.SelectedIndex;
                bool showAllYears = summaryOnlyCheck.IsChecked == true;
                bool export = exportCheck.IsChecked == true;
                // Row and page number are reset so a second run on the same window starts on a
                // fresh first page.
                layout.Row = 999;
                layout.PageNumber = 0;

                // Account query with five parameters; the two dates share one parameter name and
                // the two amounts share another, so they are bound by position.
                accounts = conn.AddQuery(accountsSql, new List<QueryParameter>
                {
                    new QueryParameter { Name = StringTable.Get(-371542214), Value = accountCode },
                    new QueryParameter { Name = StringTable.Get(-371541306), Value = startDateText },
                    new QueryParameter { Name = StringTable.Get(-371541306), Value = endDateText },
                    new QueryParameter { Name = StringTable.Get(-371541374), Value = fromAmountText },
                    new QueryParameter { Name = StringTable.Get(-371541374), Value = toAmountText }
                }, true);

                // A false Status right after the query means no rows, so nothing is printed or
                // exported, though the query is still freed at the end.
                if (accounts.Status)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    string[] templateKeys = new string[]
                    {
                        StringTable.Get(-371542254), StringTable.Get(-371542268), StringTable.Get(-371542282), StringTable.Get(-371542280),
                        StringTable.Get(-371542294), StringTable.Get(-371542308), StringTable.Get(-371542322), StringTable.Get(-371542352),
                        StringTable.Get(-371542366), StringTable.Get(-371542380), StringTable.Get(-371542393), StringTable.Get(-371542410),
                        StringTable.Get(-371542407), StringTable.Get(-371542424)
                    };
                    // The array is always allocated at full length, but its strings are read only
                    // when export is on; all later uses sit behind an exportFile null check.
                    exportTemplates = new string[templateKeys.Length];

                    if (export)
                    {
                        int index = 0;
                        foreach (string templateKey in templateKeys)
                        {
                            // Only the first value of each pair is kept; the out value is
                            // discarded.
                            exportTemplates[index++] = queryService.ReadPairFromCode(templateKey, out _);
                        }
                        string exportPath = string.Format(StringTable.Get(-371549334), intFunctions.ToFileName(accountName), startDateText, endDateText, StringTable.Get(-371542437));
                        exportPath = Path.Combine(outputFolder, exportPath);
                        exportFile = new BufferedFile(exportPath, 512);
                        // If the file cannot be opened it is closed and cleared, so the printed
                        // report still runs and every later export write is skipped.
                        if (exportFile.Open(FileMode.Create))
                        {
                            WriteExport(exportTemplates[0]);
                        }
                        else
                        {
                            exportFile.Close();
                            exportFile = null;
                        }
                    }

                    sectionPageCount = 0;
                    int currentYear = intFunctions.ToInt(yearText);
                    string primaryFormat = (string)optionsPanel.PrimaryCombo.SelectedValue;
                    // File name: account name, start and end dates, a timestamp only when the
                    // secondary combo holds the matching value, then a separator and the
                    // lowercased primary format.
                    string fileName = intFunctions.ToFileName(accountName) + StringTable.Get(-371542470) + startDateText + StringTable.Get(-371548739) + endDateText
                        + ((string)optionsPanel.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? StringTable.Get(-371548739) + intFunctions.FormatTimestamp(DateTime.Now) : string.Empty)
                        + StringTable.Get(-371552548) + primaryFormat.ToLower();
                    // PrintPageHeader is passed as the page-start callback; the primary format
                    // picks between writing to a file and showing on screen.
                    document = new PageWriter(this, localizer.Translate(StringTable.Get(-371542228)), ReportKind.Standard, FontUnit.Default, new Action(PrintPageHeader), PageSetting.Default,
                        primaryFormat == StringTable.Get(-371548732) ? ShowMode.File : ShowMode.Screen, layout.PageWidth, outputFolder, fileName);

                    // Styles are created only after document exists, because CreateStyle uses it
                    // to scale sizes and create font handles.
                    titleStyle = CreateStyle(fontName, 14, true);
                    textStyle = CreateStyle(fontName, 7, false);
                    boldStyle = CreateStyle(fontName, 7, true);
                    plainStyle = CreateStyle(fontName, 7, false);
                    labelStyle = CreateStyle(fontName, 9, false);
                    valueStyle = CreateStyle(fontName, 9, true);

                    // Repeats the reset and fills the page title block: report title, year text,
                    // account name and print date.
                    layout.Row = 999;
                    layout.PageNumber = 0;
                    layout.Title = localizer.Translate(StringTable.Get(-371542228));
                    layout.Subtitle = yearText;
                    layout.Caption = accountName;
                    layout.SectionTitle = string.Empty;
                    layout.PageText = intFunctions.FormatDate(printTime);
                    layout.TitleFont = titleStyle;
                    layout.ColumnFont = boldStyle;
                    layout.BodyFont = plainStyle;
                    layout.Columns = new List<ColumnDefinition>();
                    // Ten columns: four left-aligned text columns, then right-aligned amount,
                    // turnover and balance columns for the first amount (92-146) and the same
                    // three for the second amount (146-199). DrawCell below uses the same bounds.
                    AddColumn(1d, 17d, StringTable.Get(-371542497), TextAlignment.Left);
                    AddColumn(18d, 64d, StringTable.Get(-371542513), TextAlignment.Left);
                    AddColumn(65d, 78d, StringTable.Get(-371543554), TextAlignment.Left);
                    AddColumn(79d, 92d, StringTable.Get(-371543582), TextAlignment.Left);
                    AddColumn(92d, 110d, StringTable.Get(-371543594), TextAlignment.Right);
                    AddColumn(110d, 128d, StringTable.Get(-371543612), TextAlignment.Right);
                    AddColumn(128d, 146d, StringTable.Get(-371543627), TextAlignment.Right);
                    AddColumn(146d, 164d, StringTable.Get(-371543648), TextAlignment.Right);
                    AddColumn(164d, 182d, StringTable.Get(-371543649), TextAlignment.Right);
                    AddColumn(182d, 199d, StringTable.Get(-371543667), TextAlignment.Right);
                    // Header cells start empty; PrintPageHeader rebuilds them on every page from
                    // the current account row.
                    layout.HeaderLine = 0;
                    layout.HeaderCells = new List<SummaryRow>();

                    string dateKey = StringTable.Get(-371543774);
                    string amountKey = StringTable.Get(-371543802);
                    string amount2Key = StringTable.Get(-371543800);
                    string rowTypeKey = StringTable.Get(-371543788);
                    string sideKey = StringTable.Get(-371543760);
                    string documentKey = StringTable.Get(-371543814);
                    string textKey = StringTable.Get(-371543828);
                    string counterKey = StringTable.Get(-371543842);
                    string markerCode = StringTable.Get(-371548322);
                    string amountFormat = StringTable.Get(-371549110);

                    // The outer loop follows group code and the middle loop follows partner code.
                    // Each pass of the innermost loop handles exactly one account row and advances
                    // with accounts.Skip, so the outer two loops only detect where groups and
                    // partners change.
                    while (accounts.Status)
                    {
                        string groupCode = accounts.FieldGet(StringTable.Get(-371542214));
                        while (accounts.Status && groupCode == accounts.FieldGet(StringTable.Get(-371542214)))
                        {
                            string partnerCode = accounts.FieldGet(StringTable.Get(-371541374));
                            while (accounts.Status && groupCode == accounts.FieldGet(StringTable.Get(-371542214)) && partnerCode == accounts.FieldGet(StringTable.Get(-371541374)))
                            {
                                // Setting Row to 9999 makes the check below true (9999 > 258), so
                                // each account row starts on a new page and is a new export
                                // section.
                                layout.Row = 9999;
                                sectionPageCount = 0;
                                if (layout.Row > layout.PageHeight - layout.LineHeight * 3)
                                {
                                    document.NewPage();
                                }
                                // Balances and turnovers start at zero for each account row;
                                // turnover only counts entries that are printed.
                                double balance = 0d;
                                double balance2 = 0d;
                                double turnover = 0d;
                                double turnover2 = 0d;

                                // The third parameter is markerCode when the first format is
                                // selected and otherwise the same value as the fourth parameter.
                                MyQuery entries = conn.AddQuery(entriesSql, new List<QueryParameter>
                                {
                                    new QueryParameter { Name = StringTable.Get(-371543716), Value = accountCode },
                                    new QueryParameter { Name = StringTable.Get(-371543730), Value = accounts.FieldGet(StringTable.Get(-371541306)) },
                                    new QueryParameter { Name = sideKey, Value = formatIndex == 0 ? StringTable.Get(-371548322) : StringTable.Get(-371548330) },
                                    new QueryParameter { Name = sideKey, Value = StringTable.Get(-371548330) }
                                }, true);

                                // Entries are grouped by the calendar year of the date field; the
                                // inner loop runs until the year changes or the rows end.
                                while (entries.Status)
                                {
                                    int year = entries.FieldGetDate(dateKey).Year;
                                    while (entries.Status && year == entries.FieldGetDate(dateKey).Year)
                                    {
                                        // Breaks the page once Row passes 258, which leaves room
                                        // for three lines.
                                        if (layout.Row > layout.PageHeight - layout.LineHeight * 3)
                                        {
                                            document.NewPage();
                                        }
                                        // Full lines are drawn only when every year is shown or
                                        // the year equals yearText. Other years only add to the
                                        // balances and get a single summary line after the year
                                        // ends.
                                        if (showAllYears || year == currentYear)
                                        {
                                            // Rows whose type is markerCode add their amounts to
                                            // the balances, are drawn in bold and leave the
                                            // turnover columns empty; the export puts the empty
                                            // string into both turnover slots.
                                            if (entries.FieldGet(rowTypeKey) == markerCode)
                                            {
                                                balance += entries.FieldGetDouble(amountKey);
                                                balance2 += entries.FieldGetDouble(amount2Key);
                                                DrawCell(1d, 17d, intFunctions.FormatDate(entries.FieldGetDate(dateKey)), boldStyle, TextAlignment.Left);
                                                DrawCell(18d, 64d, entries.FieldGet(documentKey), boldStyle, TextAlignment.Left);
                                                DrawCell(65d, 78d, entries.FieldGet(textKey), boldStyle, TextAlignment.Left);
                                                DrawCell(79d, 92d, entries.FieldGet(counterKey), boldStyle, TextAlignment.Left);
                                                DrawCell(92d, 110d, entries.FieldGetDouble(amountKey).ToString(amountFormat), boldStyle, TextAlignment.Right);
                                                DrawCell(128d, 146d, balance.ToString(amountFormat), boldStyle, TextAlignment.Right);
                                                DrawCell(146d, 164d, entries.FieldGetDouble(amount2Key).ToString(amountFormat), boldStyle, TextAlignment.Right);
                                                DrawCell(182d, 199d, balance2.ToString(amountFormat), boldStyle, TextAlignment.Right);
                                                if (exportFile != null)
                                                {
                                                    WriteExport(string.Format(exportTemplates[9], new object[]
                                                    {
                                                        intFunctions.FormatDate(entries.FieldGetDate(dateKey)), entries.FieldGet(documentKey), entries.FieldGet(textKey), entries.FieldGet(counterKey),
                                                        ExportNumber(entries.FieldGetDouble(amountKey), 2), StringTable.Get(-371549952), ExportNumber(balance, 2),
                                                        ExportNumber(entries.FieldGetDouble(amount2Key), 2), StringTable.Get(-371549952), ExportNumber(balance2, 2)
                                                    }));
                                                }
                                            }
                                            else
                                            {
                                                DrawCell(1d, 17d, intFunctions.FormatDate(entries.FieldGetDate(dateKey)), textStyle, TextAlignment.Left);
                                                DrawCell(18d, 64d, entries.FieldGet(documentKey), textStyle, TextAlignment.Left);
                                                DrawCell(65d, 78d, entries.FieldGet(textKey), textStyle, TextAlignment.Left);
                                                DrawCell(79d, 92d, entries.FieldGet(counterKey), textStyle, TextAlignment.Left);

                                                // Reversed when the side is markerCode and the
                                                // counter code starts with '8'. The first character
                                                // is read directly, so an empty counter value throws
                                                // and ends the run through the catch block.
                                                bool reversed = entries.FieldGet(sideKey) == markerCode && entries.FieldGet(counterKey)[0] == '8';
                                                double amount;
                                                double amount2;
                                                // Reversed entries raise the balance, lower the
                                                // turnover and are shown negated. Others do the
                                                // opposite: an amount of 100 from zero gives balance
                                                // -100 and turnover 100 with 100 shown, while
                                                // reversed it gives balance 100, turnover -100 and
                                                // -100 shown.
                                                if (reversed)
                                                {
                                                    balance += entries.FieldGetDouble(amountKey);
                                                    balance2 += entries.FieldGetDouble(amount2Key);
                                                    turnover -= entries.FieldGetDouble(amountKey);
                                                    turnover2 -= entries.FieldGetDouble(amount2Key);
                                                    amount = entries.FieldGetDouble(amountKey) * -1d;
                                                }
                                                else
                                                {
                                                    balance -= entries.FieldGetDouble(amountKey);
                                                    balance2 -= entries.FieldGetDouble(amount2Key);
                                                    turnover += entries.FieldGetDouble(amountKey);
                                                    turnover2 += entries.FieldGetDouble(amount2Key);
                                                    amount = entries.FieldGetDouble(amountKey);
                                                }
                                                DrawCell(92d, 110d, amount.ToString(amountFormat), textStyle, TextAlignment.Right);
                                                DrawCell(110d, 128d, turnover.ToString(amountFormat), textStyle, TextAlignment.Right);
                                                DrawCell(128d, 146d, balance.ToString(amountFormat), textStyle, TextAlignment.Right);
                                                // The second amount follows the same sign rule as
                                                // the first; its balance and turnover were already
                                                // updated above.
                                                if (reversed)
                                                {
                                                    amount2 = entries.FieldGetDouble(amount2Key) * -1d;
                                                }
                                                else
                                                {
                                                    amount2 = entries.FieldGetDouble(amount2Key);
                                                }
                                                DrawCell(146d, 164d, amount2.ToString(amountFormat), textStyle, TextAlignment.Right);
                                                DrawCell(164d, 182d, turnover2.ToString(amountFormat), textStyle, TextAlignment.Right);
                                                DrawCell(182d, 199d, balance2.ToString(amountFormat), textStyle, TextAlignment.Right);
                                                if (exportFile != null)
                                                {
                                                    WriteExport(string.Format(exportTemplates[9], new object[]
                                                    {
                                                        intFunctions.FormatDate(entries.FieldGetDate(dateKey)), entries.FieldGet(documentKey), entries.FieldGet(textKey), entries.FieldGet(counterKey),
                                                        ExportNumber(amount, 2), ExportNumber(turnover, 2), ExportNumber(balance, 2),
                                                        ExportNumber(amount2, 2), ExportNumber(turnover2, 2), ExportNumber(balance2, 2)
                                                    }));
                                                }
                                            }
                                            // Only printed entries advance the row; skipped years
                                            // use no vertical space until their summary line.
                                            layout.Row += layout.LineHeight;
                                        }
                                        else if (entries.FieldGet(rowTypeKey) == markerCode)
                                        {
                                            balance += entries.FieldGetDouble(amountKey);
                                            balance2 += entries.FieldGetDouble(amount2Key);
                                        }
                                        else if (entries.FieldGet(sideKey) == markerCode && entries.FieldGet(counterKey)[0] == '8')
                                        {
                                            balance += entries.FieldGetDouble(amountKey);
                                            balance2 += entries.FieldGetDouble(amount2Key);
                                        }
                                        else
                                        {
                                            balance -= entries.FieldGetDouble(amountKey);
                                            balance2 -= entries.FieldGetDouble(amount2Key);
                                        }
                                        // Advances the entries cursor; the year loop condition
                                        // then sees the next row or the end.
                                        entries.Skip();
                                    }

                                    // For a year that was not printed in full, a bold line shows
                                    // the year and both balances as of the end of that year.
                                    if (!showAllYears && year != currentYear)
                                    {
                                        DrawCell(1d, 17d, intFunctions.FormatNumber(year, 0), boldStyle, TextAlignment.Left);
                                        DrawCell(128d, 146d, balance.ToString(amountFormat), boldStyle, TextAlignment.Right);
                                        DrawCell(182d, 199d, balance2.ToString(amountFormat), boldStyle, TextAlignment.Right);
                                        layout.Row += layout.LineHeight;
                                    }
                                }

                                // Closes this account row's export section and frees its entries
                                // query before moving to the next account row.
                                if (exportFile != null)
                                {
                                    WriteExport(exportTemplates[10]);
                                }
                                entries.FreeQuery();
                                // Advancing here is what ends the innermost loop when the group or
                                // partner changes.
                                accounts.Skip();
                            }
                            // A blank line is left after each partner block.
                            layout.Row += layout.LineHeight;
                        }
                    }

                    // Finalizes the document; it is opened only when at least one page was
                    // produced.
                    document.CloseLastPage();
                    document.AddPageFooters();
                    document.Finish();
                    if (document.PageCount() > 0)
                    {
                        document.Open(false);
                    }

                    if (exportFile != null)
                    {
                        // The file name is read before Close, which clears the object; after the
                        // closing template is written the user can open the file through the
                        // shell.
                        string exportFileName = exportFile.FileName();
                        WriteExport(exportTemplates[11]);
                        exportFile.Close();
                        exportFile = null;
                        if (DialogHelper.Confirm(this, localizer.Translate(StringTable.Get(-371549691)), string.Format(localizer.Translate(StringTable.Get(-371543872)), exportFileName), MessageKind.Question))
                        {
                            Process.Start(new ProcessStartInfo(exportFileName) { UseShellExecute = true });
                        }
                    }
                }
                // The account query is freed whether or not it returned rows.
                accounts.FreeQuery();
            }
            catch (Exception ex)
            {
                DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            return false;
        }

        /// <summary>
        /// Builds a non-italic, non-underlined style whose size is scaled by the document; it needs
        /// document to be set.
        /// </summary>
        private TextStyle CreateStyle(string fontName, int size, bool bold)
        {
            TextStyle style = new TextStyle { Name = fontName, Family = new FontFamily(fontName) };
            style.Bold = bold;
            style.Italic = false;
            style.Underline = false;
            style.Size = document.ScaleFontSize(size);
            style.Handle = document.CreateFont(fontName, false, bold, false);
            return style;
        }

        /// <summary>
        /// Adds a column with a translated caption; its font is textStyle, so text styles must
        /// exist before columns are added.
        /// </summary>
        private void AddColumn(double left, double right, string captionKey, TextAlignment align)
        {
            ColumnDefinition column = new ColumnDefinition { Left = left };
            column.Right = right;
            column.Desc = localizer.Translate(captionKey);
            column.Align = align;
            column.Font = textStyle;
            layout.Columns.Add(column);
        }

        /// <summary>
        /// Draws black text in a box from the current Row down one LineHeight; it does not move
        /// Row, which is left to the caller.
        /// </summary>
        private void DrawCell(double left, double right, string text, TextStyle style, TextAlignment align)
        {
            CellBox box = new CellBox { Left = left, Top = layout.Row };
            box.Right = right;
            box.Bottom = layout.Row + layout.LineHeight;
            document.DrawText(box, text, style, Color.FromRgb(0, 0, 0), align);
        }

        /// <summary>
        /// Formats the value, then replaces every '.' with the first character of the culture's
        /// currency decimal separator; for example 1234.50 becomes 1234,50 when that separator is a
        /// comma.
        /// </summary>
        private string ExportNumber(double value, int decimals)
        {
            return intFunctions.FormatNumber(value, decimals).Replace('.', numberFormat.CurrencyDecimalSeparator[0]);
        }

        /// <summary>
        /// Writes the whole string; callers must make sure exportFile is not null.
        /// </summary>
        private void WriteExport(string text)
        {
            exportFile.Write(text, 0, text.Length);
        }

        private void AddHeaderCell(string text, TextAlignment align, double left, double right, TextStyle font, bool nextLine)
        {
            SummaryRow cell = new SummaryRow { Desc = text };
            cell.Align = align;
            cell.Left = left;
            cell.Right = right;
            cell.Font = font;
            cell.Line = nextLine ? layout.HeaderLine++ : layout.HeaderLine;
            layout.HeaderCells.Add(cell);
        }

        /// <summary>
        /// Page-start callback from PageWriter. It counts pages, rebuilds the header grid from the
        /// current account row, writes the export section header on a section's first page and
        /// finally draws the layout.
        /// </summary>
        private void PrintPageHeader()
        {
            layout.PageNumber++;
            sectionPageCount++;
            // Page text is the running page number, a separator and a translated word.
            layout.PageText = layout.PageNumber.ToString() + StringTable.Get(-371552548) + localizer.Translate(StringTable.Get(-371548228));
            layout.HeaderLine = 0;
            layout.HeaderCells.Clear();

            // The null check covers pages started before the account query exists, and Status
            // covers pages after the last row; in both cases the header grid stays empty.
            if (accounts != null && accounts.Status)
            {
                string amountFormat = StringTable.Get(-371549110);
                string separator = StringTable.Get(-371548964);
                layout.SectionTitle = accounts.FieldGet(StringTable.Get(-371541306)) + separator + accounts.FieldGet(StringTable.Get(-371543885));

                // Header grid: labels sit at 1-49, and values in a left block starting at 50 and a
                // right block starting at 125, with a label/value pair from 140 on some rows; the
                // last cell of each row passes true to move to the next line.
                AddHeaderCell(localizer.Translate(StringTable.Get(-371543899)), TextAlignment.Left, 50d, 125d, labelStyle, false);
                AddHeaderCell(localizer.Translate(StringTable.Get(-371543915)), TextAlignment.Left, 125d, 199d, labelStyle, true);

                AddHeaderCell(localizer.Translate(StringTable.Get(-371543929)), TextAlignment.Left, 1d, 49d, labelStyle, false);
                AddHeaderCell(accounts.FieldGet(StringTable.Get(-371543952)), TextAlignment.Left, 50d, 135d, valueStyle, false);
                AddHeaderCell(accounts.FieldGet(StringTable.Get(-371543967)), TextAlignment.Left, 125d, 199d, valueStyle, true);

                AddHeaderCell(localizer.Translate(StringTable.Get(-371543983)), TextAlignment.Left, 1d, 49d, labelStyle, false);
                // Header amounts use the on-page amount format, while the export writes the same
                // fields with ExportNumber at 0 decimals.
                AddHeaderCell(accounts.FieldGetDouble(StringTable.Get(-371543988)).ToString(amountFormat), TextAlignment.Right, 50d, 90d, valueStyle, false);
                AddHeaderCell(accounts.FieldGetDouble(StringTable.Get(-371544002)).ToString(amountFormat), TextAlignment.Right, 125d, 165d, valueStyle, true);

                AddHeaderCell(localizer.Translate(StringTable.Get(-371544032)), TextAlignment.Left, 1d, 49d, labelStyle, false);
                AddHeaderCell(accounts.FieldGetDouble(StringTable.Get(-371544036)).ToString(amountFormat), TextAlignment.Right, 50d, 90d, valueStyle, false);
                AddHeaderCell(accounts.FieldGetDouble(StringTable.Get(-371544050)).ToString(amountFormat), TextAlignment.Right, 125d, 165d, valueStyle, true);

                AddHeaderCell(localizer.Translate(StringTable.Get(-371543056)), TextAlignment.Left, 1d, 49d, labelStyle, false);
                AddHeaderCell(accounts.FieldGetDouble(StringTable.Get(-371543070)).ToString(amountFormat), TextAlignment.Right, 50d, 90d, valueStyle, false);
                AddHeaderCell(accounts.FieldGetDouble(StringTable.Get(-371543084)).ToString(amountFormat), TextAlignment.Right, 125d, 165d, valueStyle, true);

                AddHeaderCell(localizer.Translate(StringTable.Get(-371543098)), TextAlignment.Left, 1d, 49d, labelStyle, false);
                AddHeaderCell(intFunctions.FormatDate(accounts.FieldGetDate(StringTable.Get(-371543114))), TextAlignment.Right, 50d, 90d, valueStyle, false);
                AddHeaderCell(intFunctions.FormatDate(accounts.FieldGetDate(StringTable.Get(-371543112))), TextAlignment.Right, 125d, 165d, valueStyle, true);

                AddHeaderCell(localizer.Translate(StringTable.Get(-371543126)), TextAlignment.Left, 1d, 49d, labelStyle, false);
                AddHeaderCell(intFunctions.FormatDate(accounts.FieldGetDate(StringTable.Get(-371543141))), TextAlignment.Right, 50d, 90d, valueStyle, false);
                AddHeaderCell(intFunctions.FormatDate(accounts.FieldGetDate(StringTable.Get(-371543155))), TextAlignment.Right, 125d, 165d, valueStyle, true);

                AddHeaderCell(localizer.Translate(StringTable.Get(-371543169)), TextAlignment.Left, 1d, 49d, labelStyle, false);
                AddHeaderCell(accounts.FieldGet(StringTable.Get(-371543188)), TextAlignment.Left, 50d, 125d, valueStyle, false);
                AddHeaderCell(localizer.Translate(StringTable.Get(-371543202)), TextAlignment.Left, 140d, 170d, labelStyle, false);
                AddHeaderCell(intFunctions.FormatDate(accounts.FieldGetDate(StringTable.Get(-371543220))), TextAlignment.Right, 171d, 199d, valueStyle, true);

                AddHeaderCell(localizer.Translate(StringTable.Get(-371543234)), TextAlignment.Left, 1d, 49d, labelStyle, false);
                AddHeaderCell(accounts.FieldGet(StringTable.Get(-371543249)), TextAlignment.Left, 50d, 125d, valueStyle, false);
                AddHeaderCell(localizer.Translate(StringTable.Get(-371543279)), TextAlignment.Left, 140d, 170d, labelStyle, false);
                AddHeaderCell(intFunctions.FormatDate(accounts.FieldGetDate(StringTable.Get(-371543296))), TextAlignment.Right, 171d, 199d, valueStyle, true);

                AddHeaderCell(localizer.Translate(StringTable.Get(-371543310)), TextAlignment.Left, 1d, 49d, labelStyle, false);
                AddHeaderCell(accounts.FieldGet(StringTable.Get(-371541374)) + separator + accounts.FieldGet(StringTable.Get(-371543687)), TextAlignment.Left, 50d, 125d, valueStyle, false);
                AddHeaderCell(localizer.Translate(StringTable.Get(-371543323)), TextAlignment.Left, 140d, 170d, labelStyle, false);
                AddHeaderCell(intFunctions.FormatDate(accounts.FieldGetDate(StringTable.Get(-371543337))), TextAlignment.Right, 171d, 199d, valueStyle, true);

                AddHeaderCell(localizer.Translate(StringTable.Get(-371543335)), TextAlignment.Left, 1d, 49d, labelStyle, false);
                AddHeaderCell(accounts.FieldGet(StringTable.Get(-371543351)) + separator + accounts.FieldGet(StringTable.Get(-371543365)), TextAlignment.Left, 50d, 199d, valueStyle, true);

                AddHeaderCell(localizer.Translate(StringTable.Get(-371543401)), TextAlignment.Left, 1d, 49d, labelStyle, false);
                AddHeaderCell(accounts.FieldGet(StringTable.Get(-371543400)) + separator + accounts.FieldGet(StringTable.Get(-371541631)), TextAlignment.Left, 50d, 199d, valueStyle, true);

                AddHeaderCell(localizer.Translate(StringTable.Get(-371543414)), TextAlignment.Left, 1d, 49d, labelStyle, false);
                AddHeaderCell(accounts.FieldGet(StringTable.Get(-371543427)), TextAlignment.Right, 50d, 199d, valueStyle, false);
                AddHeaderCell(localizer.Translate(StringTable.Get(-371543441)), TextAlignment.Left, 140d, 170d, labelStyle, false);
                AddHeaderCell(accounts.FieldGet(StringTable.Get(-371543458)), TextAlignment.Right, 171d, 199d, valueStyle, true);

                AddHeaderCell(localizer.Translate(StringTable.Get(-371543488)), TextAlignment.Left, 1d, 50d, labelStyle, true);

                // Multi-line text: carriage returns become spaces and the text is split on line
                // feeds, so "a\r\nb" gives "a " and "b", each on its own full-width header line.
                string[] megj = accounts.FieldGet(StringTable.Get(-371543501)).Replace('\r', ' ').Split('\n');
                foreach (string text in megj)
                {
                    AddHeaderCell(text, TextAlignment.Left, 1d, 199d, labelStyle, true);
                }
            }

            // Runs only on the first page of a section, so a section spanning several pages is
            // written to the export once.
            if (exportFile != null && sectionPageCount == 1)
            {
                string empty = StringTable.Get(-371549952);
                string separator = StringTable.Get(-371548964);
                WriteExport(exportTemplates[12]);
                WriteExport(exportTemplates[13]);
                // Template 1 takes the report title, print date, page text, account name and a
                // translated line built from two account fields.
                WriteExport(string.Format(exportTemplates[1], new object[]
                {
                    localizer.Translate(StringTable.Get(-371542228)),
                    intFunctions.FormatDate(printTime),
                    string.Format(StringTable.Get(-371543515), layout.PageNumber, localizer.Translate(StringTable.Get(-371548228))),
                    accountName,
                    string.Format(localizer.Translate(StringTable.Get(-371543529)), accounts.FieldGet(StringTable.Get(-371541306)), accounts.FieldGet(StringTable.Get(-371543885)))
                }));
                WriteExport(string.Format(exportTemplates[2], localizer.Translate(StringTable.Get(-371543929)), accounts.FieldGet(StringTable.Get(-371543952)), accounts.FieldGet(StringTable.Get(-371543967))));
                // Template 3 rows write whole-number amounts through ExportNumber with 0 decimals.
                WriteExport(string.Format(exportTemplates[3], localizer.Translate(StringTable.Get(-371543983)), ExportNumber(accounts.FieldGetDouble(StringTable.Get(-371543988)), 0), ExportNumber(accounts.FieldGetDouble(StringTable.Get(-371544002)), 0)));
                WriteExport(string.Format(exportTemplates[3], localizer.Translate(StringTable.Get(-371544032)), ExportNumber(accounts.FieldGetDouble(StringTable.Get(-371544036)), 0), ExportNumber(accounts.FieldGetDouble(StringTable.Get(-371544050)), 0)));
                WriteExport(string.Format(exportTemplates[3], localizer.Translate(StringTable.Get(-371543056)), ExportNumber(accounts.FieldGetDouble(StringTable.Get(-371543070)), 0), ExportNumber(accounts.FieldGetDouble(StringTable.Get(-371543084)), 0)));
                WriteExport(string.Format(exportTemplates[4], localizer.Translate(StringTable.Get(-371543098)), intFunctions.FormatDate(accounts.FieldGetDate(StringTable.Get(-371543114))), intFunctions.FormatDate(accounts.FieldGetDate(StringTable.Get(-371543112)))));
                WriteExport(string.Format(exportTemplates[4], localizer.Translate(StringTable.Get(-371543126)), intFunctions.FormatDate(accounts.FieldGetDate(StringTable.Get(-371543141))), intFunctions.FormatDate(accounts.FieldGetDate(StringTable.Get(-371543155)))));
                WriteExport(string.Format(exportTemplates[5], new object[] { localizer.Translate(StringTable.Get(-371543169)), accounts.FieldGet(StringTable.Get(-371543188)), localizer.Translate(StringTable.Get(-371543202)), intFunctions.FormatDate(accounts.FieldGetDate(StringTable.Get(-371543220))) }));
                WriteExport(string.Format(exportTemplates[5], new object[] { localizer.Translate(StringTable.Get(-371543234)), accounts.FieldGet(StringTable.Get(-371543249)), localizer.Translate(StringTable.Get(-371543279)), intFunctions.FormatDate(accounts.FieldGetDate(StringTable.Get(-371543296))) }));
                WriteExport(string.Format(exportTemplates[5], new object[] { localizer.Translate(StringTable.Get(-371543310)), accounts.FieldGet(StringTable.Get(-371541374)) + separator + accounts.FieldGet(StringTable.Get(-371543687)), localizer.Translate(StringTable.Get(-371543323)), intFunctions.FormatDate(accounts.FieldGetDate(StringTable.Get(-371543337))) }));
                // Unused slots of the four-slot template 5 are filled with the empty-marker
                // string.
                WriteExport(string.Format(exportTemplates[5], new object[] { localizer.Translate(StringTable.Get(-371543335)), accounts.FieldGet(StringTable.Get(-371543351)) + separator + accounts.FieldGet(StringTable.Get(-371543365)), empty, empty }));
                WriteExport(string.Format(exportTemplates[5], new object[] { localizer.Translate(StringTable.Get(-371543401)), accounts.FieldGet(StringTable.Get(-371543400)) + separator + accounts.FieldGet(StringTable.Get(-371541631)), empty, empty }));
                WriteExport(string.Format(exportTemplates[5], new object[] { localizer.Translate(StringTable.Get(-371543414)), accounts.FieldGet(StringTable.Get(-371543427)), empty, empty }));
                WriteExport(string.Format(exportTemplates[5], new object[] { localizer.Translate(StringTable.Get(-371543441)), accounts.FieldGet(StringTable.Get(-371543458)), empty, empty }));
                // Here the multi-line text is exported as one unsplit value, unlike the split
                // header lines on the page.
                WriteExport(string.Format(exportTemplates[5], new object[] { localizer.Translate(StringTable.Get(-371543488)), accounts.FieldGet(StringTable.Get(-371543501)), empty, empty }));
                WriteExport(exportTemplates[7]);
                WriteExport(exportTemplates[8]);
            }

            // Drawn last so the page shows the header cells just built for this page.
            document.DrawLayout(layout);
        }
    }
}
