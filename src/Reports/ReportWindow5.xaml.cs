/*
 * Collects report parameters in a window and, when run, prints a landscape report of per-account
 * amounts, with an optional text export. SetupFields registers five input fields with a
 * BindingHost, whose Prepare and Save hooks are LoadDefaults and RunReport. RunReport loads the
 * account list and fills each row through seven summing queries via ApplyAmounts.
 * CalculateBalances then derives the remaining columns, and the rows are drawn in groups keyed by
 * the first two characters of the account code, followed by group and grand totals. PageWriter
 * calls OnNewPage on each page break, which redraws the header from the shared reportLayout. When
 * export is enabled, the same rows go through WriteExportLine using templates read at run time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Reports
{
    /// <summary>
    /// Ablak-dlgKimutatasParam.xaml
    /// </summary>
    public sealed partial class ReportWindow5 : BaseWindow
    {
        /// <summary>
        /// Eleven column boundaries for the ten amount cells: cell i spans AmountColumns[i] to
        /// AmountColumns[i + 1]. The first nine cells are 22 units wide and the last is 24 (260 to
        /// 284). DrawAmounts therefore needs arrays of at most ten values.
        /// </summary>
        private static readonly double[] AmountColumns = { 62d, 84d, 106d, 128d, 150d, 172d, 194d, 216d, 238d, 260d, 284d };

        private readonly Formatter formatter = new Formatter();
        private readonly CodeValidator codeValidator = new CodeValidator();

        /// <summary>
        /// Shared connection taken from a global value; every query in RunReport and in the Apply
        /// helpers runs through it.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));

        /// <summary>
        /// These four fields are only written by the first constructor; nothing else in the class
        /// reads them.
        /// </summary>
        private string firstCode = string.Empty;
        private string secondCode = string.Empty;
        private string thirdCode = string.Empty;
        private int mode;

        private BindingHost controller;
        /// <summary>
        /// Translates labels, column titles and messages; it is built from a global value fetched
        /// when the field initialises.
        /// </summary>
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly QueryService queryService = new QueryService();
        /// <summary>
        /// Created fresh on each RunReport call before any style or cell is made, because
        /// CreateStyle, DrawCell and OnNewPage all dereference it.
        /// </summary>
        private PageWriter document;

        private TextStyle titleStyle;
        private TextStyle normalStyle;
        private TextStyle boldStyle;
        private TextStyle smallStyle;

        /// <summary>
        /// Filled in SetupFields; SetupFields builds the default date range from it, and RunReport
        /// uses it both as the period text and as a query parameter.
        /// </summary>
        private string year;
        private string companyName;
        private DateTime printTime;

        /// <summary>
        /// One layout is shared across runs. RunReport resets its row and page number every time,
        /// so a second run starts on a fresh first page.
        /// </summary>
        private ReportLayout reportLayout = CreateLayout();

        /// <summary>
        /// Only the second constructor sets this; it becomes the initial value of the first input
        /// field.
        /// </summary>
        private readonly string initialCode = string.Empty;
        /// <summary>
        /// Current-culture number format captured at construction; FormatExportAmount uses its
        /// currency decimal separator for exported amounts.
        /// </summary>
        private readonly System.Globalization.NumberFormatInfo numberFormat = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;

        /// <summary>
        /// Stores the given codes and mode, wires the fields and shows the window modelessly.
        /// thirdValue and fourthValue are not stored.
        /// </summary>
        public ReportWindow5(string firstValue, string secondValue, string thirdValue, string fourthValue, int modeValue)
        {

            InitializeComponent();
            // Owner is set after InitializeComponent here, but before it in the other constructor;
            // in both, SetupFields runs before Show.
            Owner = System.Windows.Application.Current.MainWindow;

            firstCode = firstValue;
            secondCode = secondValue;
            mode = modeValue;

            SetupFields();

            Show();
        }

        /// <summary>
        /// Used by Open: the code is kept in initialCode before SetupFields, so the first field
        /// starts with it.
        /// </summary>
        public ReportWindow5(Window owner, string code)
        {
            initialCode = code;
            Owner = owner;

            InitializeComponent();

            SetupFields();

            Show();
        }

        /// <summary>
        /// Entry point that takes a CalculationContext. It creates and shows the window, keeps no
        /// reference to it, and always returns an empty string.
        /// </summary>
        public static string Open(CalculationContext context)
        {

            new ReportWindow5(context.Window, context.Argument);

            return string.Empty;
        }

        /// <summary>
        /// Initial page geometry: rows 4 units high, on a page 285 wide and 195 high. Row 999 is
        /// far below the usable height, so the first page-break check always fires.
        /// </summary>
        private static ReportLayout CreateLayout()
        {
            var layout = new ReportLayout { Row = 999 };
            layout.SetRowHeight(4);
            layout.SetPageWidth(285);
            layout.SetPageHeight(195);
            layout.SetPageNumber(0);
            return layout;
        }

        /// <summary>
        /// Reads the year, then registers fields in order: code, two filter bounds, start date, end
        /// date. Each field gets its label, box, F1 binding and validator; controller.Start runs
        /// only after all five are added.
        /// </summary>
        private void SetupFields()
        {
            year = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);

            // The year text is converted to an int; if it falls outside the range 1 to 9999, these
            // DateTime constructors throw. Otherwise the dates default to 1 January and 31
            // December of that year.
            var startOfYear = new DateTime(formatter.ToInt(year), 1, 1);
            var endOfYear = new DateTime(formatter.ToInt(year), 12, 31);

            // RunReport is wired as Save, so the run button triggers the report; LoadDefaults is
            // wired as Prepare.
            controller = new BindingHost(this)
            {
                TableName = string.Empty,
                Window = this,

                Prepare = LoadDefaults,
                Mode = EditMode.Report,
                Save = RunReport,
                StatusPanel = statusBar,
                SaveButton = runButton
            };
            // resultBox is passed as an extra target. LoadDefaults later fills it with the company
            // name that RunReport prints.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371555396), initialCode, localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434),
                new ValidationHandler(controller.RunReportProcedure), yearLabel, yearBox, new List<KeyBinding>
                {
                    new KeyBinding
                    {
                        Key = Key.F1,
                        Button = firstHelpButton,
                        Handler = new CommandHandler(controller.ShowDetailsDialog)
                    }
                }, resultBox));

            // The two filter fields share one validator and one lookup shape; F1 opens
            // LookupFirstFilter or LookupSecondFilter respectively.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371534248), StringTable.Get(-371541257), localizer.Translate(StringTable.Get(-371541306)), StringTable.Get(-371555410),
                7, 0, StringTable.Get(-371541304), new ValidationHandler(controller.cuu), firstFilterLabel, firstFilterBox, new List<KeyBinding>
                {
                    new KeyBinding
                    {
                        Key = Key.F1,
                        Button = firstLookupButton,
                        Handler = new CommandHandler(LookupFirstFilter)
                    }
                }, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371534284), StringTable.Get(-371541255), localizer.Translate(StringTable.Get(-371541306)), StringTable.Get(-371555410),
                7, 0, StringTable.Get(-371541304), new ValidationHandler(controller.cuu), firstFilterLabel, secondFilterBox, new List<KeyBinding>
                {
                    new KeyBinding
                    {
                        Key = Key.F1,
                        Button = secondLookupButton,
                        Handler = new CommandHandler(LookupSecondFilter)
                    }
                }, null));
            // The key text of this field is also passed to controller.GetDate in RunReport, so the
            // two must stay equal for the start date to be found.
            controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371534302), startOfYear, localizer.Translate(StringTable.Get(-371543337)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539),
                new ValidationHandler(controller.ValidateDate), startDateLabel, startDateBox, new List<KeyBinding>
                {
                    new KeyBinding
                    {
                        Key = Key.F1,
                        Handler = new CommandHandler(controller.ShowCalendar)
                    }
                }, null));
            // Same as the start date, except it defaults to endOfYear; RunReport reads it back
            // with the matching key.
            controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371534306), endOfYear, localizer.Translate(StringTable.Get(-371543337)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539),
                new ValidationHandler(controller.ValidateDate), startDateLabel, endDateBox, new List<KeyBinding>
                {
                    new KeyBinding
                    {
                        Key = Key.F1,
                        Handler = new CommandHandler(controller.ShowCalendar)
                    }
                }, null));

            controller.Start();
        }

        /// <summary>
        /// Opens a modal lookup dialog filtered by the current year text and writes the chosen
        /// value into firstFilterBox. It always returns true.
        /// </summary>
        private bool LookupFirstFilter()
        {
            var filter = string.Format(StringTable.Get(-371541403), yearBox.Text);
            var dialog = new InputDialog(StringTable.Get(-371541411),
                new List<DialogField>
                {
                    new DialogField
                    {
                        bek = StringTable.Get(-371541306),
                        bel = firstFilterBox
                    }
                }, filter, DialogKind.Lookup)
            {
                Owner = this
            };
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Same as LookupFirstFilter except that the chosen value goes into secondFilterBox.
        /// </summary>
        private bool LookupSecondFilter()
        {
            var filter = string.Format(StringTable.Get(-371541403), yearBox.Text);
            var dialog = new InputDialog(StringTable.Get(-371541411),
                new List<DialogField>
                {
                    new DialogField
                    {
                        bek = StringTable.Get(-371541306),
                        bel = secondFilterBox
                    }
                }, filter, DialogKind.Lookup)
            {
                Owner = this
            };
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Prepare hook: fills the company name box for the current year and loads both combo
        /// boxes, selecting the first entry. It always returns true.
        /// </summary>
        private bool LoadDefaults()
        {
            resultBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), yearBox.Text,
                StringTable.Get(-371555588), null);

            // RunReport converts the selected value of this combo to an index into two-element
            // table arrays, so only values converting to 0 or 1 are usable.
            yearCombo.ItemsSource = queryService.BuildTwoItemListC();
            yearCombo.SelectedIndex = 0;

            // The selected value of this combo indexes the three-element periodFilters array, so
            // values must convert to 0, 1 or 2.
            monthCombo.ItemsSource = queryService.BuildThreeItemListD();
            monthCombo.SelectedIndex = 0;

            return true;
        }

        /// <summary>
        /// Save hook. Reads all inputs, loads and sums the data, draws the report and optionally
        /// writes the export. Any exception restores the cursor and shows the message. It returns
        /// false whether the run succeeds or fails.
        /// </summary>
        private bool RunReport()
        {
            try
            {
                // The wait cursor is reset to Arrow on both the normal path and in the catch
                // block.
                Mouse.OverrideCursor = Cursors.Wait;
                BufferedFile exportFile = null;
                // Only a request: export actually happens only if a first line and a header
                // template can be read and the file opens.
                var exportEnabled = includeSummaryCheck.IsChecked == true;
                var showDetails = includeDetailsCheck.IsChecked == true;
                printTime = DateTime.Now;
                companyName = resultBox.Text;
                // The output folder is placed next to the running executable. Its name is built
                // from a format text plus the translated title, with the company name substituted
                // into it.
                var outputFolder = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
                    string.Format(StringTable.Get(-371532021) + formatter.ToFileName(localizer.Translate(StringTable.Get(-371534324))), formatter.ToFileName(companyName)));
                var yearCode = yearBox.Text;
                DateTime startDate = controller.GetDate(StringTable.Get(-371534302));
                DateTime endDate = controller.GetDate(StringTable.Get(-371534306));
                var fromAccount = firstFilterBox.Text;
                var toAccount = secondFilterBox.Text;
                var headerTemplate = string.Empty;
                var lineTemplate = string.Empty;
                var footer = string.Empty;
                var emptyCell = StringTable.Get(-371549952);
                // groupIndex picks both the main and the other table; periodIndex picks the extra
                // SQL filter. Index 0 of periodFilters is empty, so no filter text is inserted.
                var groupIndex = formatter.ToInt((string)yearCombo.SelectedValue);
                var periodIndex = formatter.ToInt((string)monthCombo.SelectedValue);
                var otherTables = new[] { StringTable.Get(-371543988), StringTable.Get(-371544002) };
                var mainTables = new[] { StringTable.Get(-371543802), StringTable.Get(-371543800) };
                var periodFilters = new[] { string.Empty, StringTable.Get(-371536796), StringTable.Get(-371536805) };
                var accountsSql = StringTable.Get(-371535374);
                var sumSql1 = StringTable.Get(-371535555);
                var sumSql2 = StringTable.Get(-371535785);
                var sumSql3 = StringTable.Get(-371534903);
                var sumSql4 = StringTable.Get(-371535124);
                var sumSql5 = StringTable.Get(-371535297);
                var sumSql6 = StringTable.Get(-371528344);
                var sumSql7 = StringTable.Get(-371528562);
                var detailSql1 = StringTable.Get(-371527770);
                var detailSql2 = StringTable.Get(-371528015);
                var detailSql3 = StringTable.Get(-371529221);
                var detailSql4 = StringTable.Get(-371529480);
                var detailSql5 = StringTable.Get(-371529684);
                var detailSql6 = StringTable.Get(-371528925);
                var detailSql7 = StringTable.Get(-371529177);
                // accounts holds one row per account from the account query; details is reused for
                // each account when details are shown.
                var accounts = new List<lw>();
                var details = new List<lw>();
                var fontName = queryService.SaveRecordFields(StringTable.Get(-371530434), null, null, null);
                var accountCount = 0;

                var dateKey = StringTable.Get(-371543337);
                var yearKey = StringTable.Get(-371543774);
                var accountKey = StringTable.Get(-371541374);
                var mainTable = mainTables[groupIndex];
                var otherTable = otherTables[groupIndex];
                var periodFilter = periodFilters[periodIndex];

                // The period filter fills placeholder {0} of the account SQL. Every query gets the
                // year code and account range from CreateParameters, and this one also gets the
                // end date.
                var query = connection.AddQuery(string.Format(accountsSql, periodFilter),
                    CreateParameters(yearCode, fromAccount, toAccount, CreateParameter(dateKey, formatter.FormatDate(endDate))), true);
                // Each result row becomes a zeroed account row. accountCount counts them, so later
                // loops can use it as the bound instead of accounts.Count.
                while (query.Status)
                {
                    var name = query.FieldGet(StringTable.Get(-371549400));
                    var account = new lw();
                    account.ctd(query.FieldGet(accountKey));
                    // Names longer than 50 characters are cut to their first 50; shorter names are
                    // kept whole.
                    account.cte(name.Length > 50 ? name.Substring(0, 50) : name);
                    ClearAmounts(account);
                    accounts.Add(account);
                    accountCount++;
                    query.Skip();
                }

                query.FreeQuery();

                // The seven sums fill amount slots on existing accounts; a result whose account
                // code is not in the list is dropped by ApplyAmounts.
                ApplyAmounts(string.Format(sumSql1, mainTable, periodFilter),
                    CreateParameters(yearCode, fromAccount, toAccount, CreateParameter(dateKey, formatter.FormatDate(startDate))),
                    accounts, (account, amount) => account.ctd(amount));

                ApplyAmounts(string.Format(sumSql2, otherTable, periodFilter),
                    CreateParameters(yearCode, fromAccount, toAccount, CreateParameter(dateKey, formatter.FormatDate(startDate)), CreateParameter(dateKey, formatter.FormatDate(endDate))),
                    accounts, (account, amount) => account.cte(amount));

                // This setter adds to ods() rather than replacing it, so this pass must run after
                // the sumSql2 pass. Its returned query is the one freed again at the end of the
                // try block.
                var yearQuery = ApplyAmounts(string.Format(sumSql3, mainTable, periodFilter),
                    CreateParameters(yearCode, fromAccount, toAccount, CreateParameter(dateKey, year), CreateParameter(yearKey, year)),
                    accounts, (account, amount) => account.cte(account.ods() + amount));

                ApplyAmounts(string.Format(sumSql4, otherTable, periodFilter),
                    CreateParameters(yearCode, fromAccount, toAccount),
                    accounts, (account, amount) => account.ctf(amount));

                ApplyAmounts(string.Format(sumSql5, mainTable, periodFilter),
                    CreateParameters(yearCode, fromAccount, toAccount, CreateParameter(dateKey, formatter.FormatDate(startDate))),
                    accounts, (account, amount) => account.cth(amount));

                ApplyAmounts(string.Format(sumSql6, mainTable, periodFilter),
                    CreateParameters(yearCode, fromAccount, toAccount, CreateParameter(yearKey, formatter.FormatDate(startDate)), CreateParameter(yearKey, formatter.FormatDate(endDate))),
                    accounts, (account, amount) => account.cti(amount));

                ApplyAmounts(string.Format(sumSql7, mainTable, periodFilter),
                    CreateParameters(yearCode, fromAccount, toAccount),
                    accounts, (account, amount) => account.ctj(amount));

                // Grand totals are summed over account rows only, before drawing. Detail rows
                // never add to them, and balances are computed first so all ten slots are final.
                var totals = new double[10];
                foreach (var account in accounts)
                {
                    CalculateBalances(account);
                    AddAmounts(totals, GetAmounts(account));
                }

                // Reset before the empty check, so a run that finds no accounts still leaves the
                // layout at its starting state.
                reportLayout.Row = 999;
                reportLayout.SetPageNumber(0);
                // With no accounts, no document is created and nothing is drawn or exported.
                if (accounts.Count > 0)
                {
                    var selectedGroup = (ListItem)yearCombo.SelectedItem;
                    var separator = StringTable.Get(-371548739);

                    // The primary combo chooses file or screen output and also supplies the
                    // lowercased extension. The secondary combo optionally appends a timestamp to
                    // the file name.
                    document = new PageWriter(this, localizer.Translate(StringTable.Get(-371534324)), ReportKind.Normal, FontUnit.Millimeter, delegate { OnNewPage(); }, PageSetting.Landscape,
                        (string)formatOptions.PrimaryCombo.SelectedValue == StringTable.Get(-371548732) ? ShowMode.File : ShowMode.Screen, reportLayout.GetPageWidth(), outputFolder,
                        string.Concat(formatter.ToFileName(companyName), separator, formatter.ToFileName(localizer.Translate(StringTable.Get(-371534324))), separator, fromAccount,
                        separator, toAccount, separator, formatter.FormatDate(startDate), separator, formatter.FormatDate(endDate),
                        (string)formatOptions.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? (separator + formatter.blj(DateTime.Now)) : string.Empty, StringTable.Get(-371552548), ((string)formatOptions.PrimaryCombo.SelectedValue).ToLower()));

                    // Styles must be created after document exists, because CreateStyle asks it
                    // for font sizes and fonts.
                    titleStyle = CreateStyle(fontName, 14, true);
                    normalStyle = CreateStyle(fontName, 8, false);
                    boldStyle = CreateStyle(fontName, 8, true);
                    smallStyle = CreateStyle(fontName, 7, false);

                    reportLayout.Row = 999;
                    reportLayout.SetPageNumber(0);
                    reportLayout.SetTitle(localizer.Translate(StringTable.Get(-371534324)));
                    reportLayout.SetPeriod(year);
                    reportLayout.SetCompany(companyName);
                    reportLayout.SetExtraText(string.Empty);
                    reportLayout.SetFooter(formatter.ToDateText(printTime));
                    reportLayout.TitleStyle = titleStyle;
                    reportLayout.HeaderStyle = boldStyle;
                    reportLayout.SmallStyle = smallStyle;

                    // Column headings mirror the cell positions: code 1 to 18, name 19 to 62, then
                    // the eleven AmountColumns boundaries. The first heading depends on
                    // showDetails. AddColumn uses boldStyle, so it must come after the styles.
                    reportLayout.SetColumns(new List<ColumnDefinition>());
                    AddColumn(1d, 18d, showDetails ? localizer.Translate(StringTable.Get(-371530492)) : localizer.Translate(StringTable.Get(-371530477)), TextAlignment.Left);
                    AddColumn(19d, 62d, localizer.Translate(StringTable.Get(-371530512)), TextAlignment.Left);
                    AddColumn(62d, 84d, localizer.Translate(StringTable.Get(-371530525)), TextAlignment.Right);
                    AddColumn(84d, 106d, localizer.Translate(StringTable.Get(-371530542)), TextAlignment.Right);
                    AddColumn(106d, 128d, localizer.Translate(StringTable.Get(-371530556)), TextAlignment.Right);
                    AddColumn(128d, 150d, localizer.Translate(StringTable.Get(-371530572)), TextAlignment.Right);
                    AddColumn(150d, 172d, localizer.Translate(StringTable.Get(-371530585)), TextAlignment.Right);
                    AddColumn(172d, 194d, localizer.Translate(StringTable.Get(-371530542)), TextAlignment.Right);
                    AddColumn(194d, 216d, localizer.Translate(StringTable.Get(-371530556)), TextAlignment.Right);
                    AddColumn(216d, 238d, localizer.Translate(StringTable.Get(-371530572)), TextAlignment.Right);
                    AddColumn(238d, 260d, localizer.Translate(StringTable.Get(-371530601)), TextAlignment.Right);
                    AddColumn(260d, 284d, localizer.Translate(StringTable.Get(-371530572)), TextAlignment.Right);

                    // A single centred summary line is added under the header. It shows the filter
                    // range, the date range and the selected group, and takes line index 0 while
                    // the line count rises to 1.
                    reportLayout.SetLineCount(0);
                    reportLayout.SetSummaryRows(new List<SummaryRow>());
                    var headerRows = reportLayout.GetSummaryRows();
                    var header = new SummaryRow();
                    header.Desc = localizer.Translate(StringTable.Get(-371530623)) + StringTable.Get(-371548970) + firstFilterBox.Text + separator + secondFilterBox.Text
                        + StringTable.Get(-371551719) + localizer.Translate(StringTable.Get(-371530630)) + StringTable.Get(-371548970) + startDateBox.Text
                        + separator + endDateBox.Text + StringTable.Get(-371551719) + selectedGroup.Desc;
                    header.atg(TextAlignment.Center);
                    header.Left = 1d;
                    header.atg((double)(reportLayout.GetPageWidth() - 1));
                    header.atf = smallStyle;
                    var rowIndex = reportLayout.GetLineCount();
                    reportLayout.SetLineCount(rowIndex + 1);
                    header.atg(rowIndex);
                    headerRows.Add(header);

                    if (exportEnabled)
                    {
                        string unused;
                        var firstLine = queryService.ReadPairFromCode(StringTable.Get(-371547305), out unused);
                        // The first export line decides whether export continues; an empty result
                        // turns export off.
                        exportEnabled = firstLine != string.Empty;
                        if (exportEnabled)
                        {
                            headerTemplate = queryService.ReadPairFromCode(StringTable.Get(-371530648), out unused);
                            lineTemplate = queryService.ReadPairFromCode(StringTable.Get(-371530662), out unused);
                            footer = queryService.ReadPairFromCode(StringTable.Get(-371530676), out unused);
                            // An empty header template also disables export, leaving exportFile
                            // null so every later write is skipped.
                            if (headerTemplate != string.Empty)
                            {
                                var exportName = string.Concat(formatter.ToFileName(companyName), separator, formatter.ToFileName(localizer.Translate(StringTable.Get(-371534324))), separator,
                                    fromAccount, separator, toAccount, separator, formatter.FormatDate(startDate), separator, formatter.FormatDate(endDate),
                                    (string)formatOptions.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? (separator + formatter.blj(DateTime.Now)) : string.Empty,
                                    StringTable.Get(-371547332));

                                exportName = Path.Combine(outputFolder, exportName);
                                // Opened with a 512 buffer size in the output folder, under a name
                                // built like the report file name but with a different suffix.
                                exportFile = new BufferedFile(exportName, 512);

                                // If the file cannot be created, the instance is released and set
                                // to null, so every exportFile != null check below skips writing.
                                exportEnabled = exportFile.ald(FileMode.Create);
                                if (exportEnabled)
                                {
                                    exportFile.ald(firstLine, 0, firstLine.Length);

                                    // The header template is filled with 25 values: titles,
                                    // company, year, filter range, dates, group and the column
                                    // headings. Its placeholders must stay within {0} to {24}.
                                    var headerLine = string.Format(headerTemplate, new object[]
                                    {
                                        localizer.Translate(StringTable.Get(-371534324)),
                                        companyName,
                                        localizer.Translate(StringTable.Get(-371534324)),
                                        year,
                                        localizer.Translate(StringTable.Get(-371530492)),
                                        firstFilterBox.Text,
                                        secondFilterBox.Text,
                                        localizer.Translate(StringTable.Get(-371530630)),
                                        formatter.ToDateText(startDate),
                                        formatter.ToDateText(endDate),
                                        selectedGroup.Desc,
                                        showDetails ? localizer.Translate(StringTable.Get(-371530492)) : localizer.Translate(StringTable.Get(-371530477)),
                                        localizer.Translate(StringTable.Get(-371530512)),
                                        localizer.Translate(StringTable.Get(-371543296)),
                                        localizer.Translate(StringTable.Get(-371543337)),
                                        localizer.Translate(StringTable.Get(-371530525)),
                                        localizer.Translate(StringTable.Get(-371530542)),
                                        localizer.Translate(StringTable.Get(-371530556)),
                                        localizer.Translate(StringTable.Get(-371530572)),
                                        localizer.Translate(StringTable.Get(-371530585)),
                                        localizer.Translate(StringTable.Get(-371530542)),
                                        localizer.Translate(StringTable.Get(-371530556)),
                                        localizer.Translate(StringTable.Get(-371530572)),
                                        localizer.Translate(StringTable.Get(-371530601)),
                                        localizer.Translate(StringTable.Get(-371530572))
                                    });
                                    exportFile.ald(headerLine, 0, headerLine.Length);
                                }
                                else
                                {
                                    exportFile.ald();

                                    exportFile = null;
                                }
                            }
                        }
                    }

                    // index walks accounts once. The inner for loop advances it through one group,
                    // and the outer while starts the next group where the inner loop stopped.
                    var index = 0;

                    while (index < accountCount)
                    {
                        var groupTotals = new double[10];
                        // The group key is the first two characters of the account code. For codes
                        // 1110, 1120 and 2100 the groups are 11 (two rows) and 21 (one row). A
                        // code shorter than two characters makes Substring throw, which the catch
                        // reports.
                        var groupName = accounts[index].ctd().Substring(0, 2);

                        // Grouping only merges adjacent rows with the same key, so the account
                        // query's row order decides the groups.
                        for (; index < accountCount && groupName == accounts[index].ctd().Substring(0, 2); index++)
                        {
                            // Breaks the page when the row position exceeds the page height minus
                            // two rows: 195 - 4 * 2 = 187. The initial Row of 999 always breaks
                            // before the first row.
                            if (reportLayout.Row > reportLayout.GetPageHeight() - reportLayout.GetRowHeight() * 2)
                            {
                                document.NewPage();
                            }

                            if (showDetails)
                            {
                                // Details are rebuilt per account from seven queries, and each one
                                // adds this account's code to the shared parameters.
                                details.Clear();

                                // The first detail query creates the rows with their starting
                                // amount; the later passes may add rows through
                                // ApplyDetailAmounts.
                                query = connection.AddQuery(string.Format(detailSql1, mainTable, periodFilter),
                                    CreateParameters(yearCode, fromAccount, toAccount, CreateParameter(accountKey, accounts[index].ctd()), CreateParameter(dateKey, formatter.FormatDate(startDate))), true);

                                while (query.Status)
                                {
                                    var detail = CreateDetail(query);
                                    detail.ctd(query.FieldGetDouble(StringTable.Get(-371544472)));
                                    details.Add(detail);

                                    query.Skip();
                                }

                                query.FreeQuery();

                                // Unlike the account passes, unmatched results here create new
                                // detail rows. Their order follows the order of first appearance
                                // across the queries.
                                ApplyDetailAmounts(string.Format(detailSql2, otherTable, periodFilter),
                                    CreateParameters(yearCode, fromAccount, toAccount, CreateParameter(dateKey, formatter.FormatDate(startDate)), CreateParameter(dateKey, formatter.FormatDate(endDate)), CreateParameter(accountKey, accounts[index].ctd())),
                                    details, (detail, amount) => detail.cte(amount));

                                ApplyDetailAmounts(string.Format(detailSql3, mainTable, periodFilter),
                                    CreateParameters(yearCode, fromAccount, toAccount, CreateParameter(dateKey, year), CreateParameter(yearKey, year), CreateParameter(accountKey, accounts[index].ctd())),
                                    details, (detail, amount) => detail.cte(detail.ods() + amount));

                                ApplyDetailAmounts(string.Format(detailSql4, otherTable, periodFilter),
                                    CreateParameters(yearCode, fromAccount, toAccount, CreateParameter(accountKey, accounts[index].ctd())),
                                    details, (detail, amount) => detail.ctf(amount));

                                ApplyDetailAmounts(string.Format(detailSql5, mainTable, periodFilter),
                                    CreateParameters(yearCode, fromAccount, toAccount, CreateParameter(dateKey, formatter.FormatDate(startDate)), CreateParameter(accountKey, accounts[index].ctd())),
                                    details, (detail, amount) => detail.cth(amount));

                                ApplyDetailAmounts(string.Format(detailSql6, mainTable, periodFilter),
                                    CreateParameters(yearCode, fromAccount, toAccount, CreateParameter(yearKey, formatter.FormatDate(startDate)), CreateParameter(yearKey, formatter.FormatDate(endDate)), CreateParameter(accountKey, accounts[index].ctd())),
                                    details, (detail, amount) => detail.cti(amount));

                                ApplyDetailAmounts(string.Format(detailSql7, mainTable, periodFilter),
                                    CreateParameters(yearCode, fromAccount, toAccount, CreateParameter(accountKey, accounts[index].ctd())),
                                    details, (detail, amount) => detail.ctj(amount));

                                // Balances are derived only after all seven detail passes, so
                                // every source slot is final.
                                foreach (var detail in details)
                                {
                                    CalculateBalances(detail);
                                }

                                // Detail lines are drawn in normal style above their account's
                                // bold line. Each is exported with its two dates in the third and
                                // fourth positions.
                                foreach (var detail in details)
                                {
                                    if (reportLayout.Row > reportLayout.GetPageHeight() - reportLayout.GetRowHeight() * 2)
                                    {
                                        document.NewPage();
                                    }

                                    var detailAmounts = GetAmounts(detail);
                                    DrawCell(1d, 18d, detail.ctd(), normalStyle, TextAlignment.Left);
                                    DrawCell(19d, 62d, detail.cte(), normalStyle, TextAlignment.Left);
                                    DrawAmounts(detailAmounts);

                                    reportLayout.Row += reportLayout.GetRowHeight();

                                    if (exportFile != null)
                                    {
                                        WriteExportLine(exportFile, lineTemplate, detail.ctd(), detail.cte(), formatter.ToDateText(detail.odp()), formatter.ToDateText(detail.odr()), detailAmounts);
                                    }
                                }
                            }

                            // The account line is drawn after its details, and its dates are
                            // exported as empty cells.
                            var current = accounts[index];
                            var amounts = GetAmounts(current);
                            DrawCell(1d, 18d, current.ctd(), boldStyle, TextAlignment.Left);
                            DrawCell(19d, 62d, current.cte(), boldStyle, TextAlignment.Left);
                            DrawAmounts(amounts);

                            if (exportFile != null)
                            {
                                WriteExportLine(exportFile, lineTemplate, current.ctd(), current.cte(), emptyCell, emptyCell, amounts);
                            }

                            // Group totals take only account amounts, matching the grand totals.
                            AddAmounts(groupTotals, amounts);
                            reportLayout.Row += reportLayout.GetRowHeight();
                        }

                        // Checked once more so the group total line does not fall past the usable
                        // height.
                        if (reportLayout.Row > reportLayout.GetPageHeight() - reportLayout.GetRowHeight() * 2)
                        {
                            document.NewPage();
                        }

                        // The group label is the two-character key plus a separator and a
                        // translated word; it is used both on the page and in the export.
                        groupName = groupName + StringTable.Get(-371548964) + localizer.Translate(StringTable.Get(-371530690));

                        DrawCell(1d, 62d, groupName, boldStyle, TextAlignment.Left);
                        DrawAmounts(groupTotals);

                        // After the group total, a line of 14 empty cells is exported, matching
                        // the 14 values WriteExportLine fills.
                        if (exportFile != null)
                        {
                            WriteExportLine(exportFile, lineTemplate, groupName, emptyCell, emptyCell, emptyCell, groupTotals);

                            var emptyValues = new object[14];
                            for (var i = 0; i < emptyValues.Length; i++)
                            {
                                emptyValues[i] = emptyCell;
                            }

                            var emptyLine = string.Format(lineTemplate, emptyValues);
                            exportFile.ald(emptyLine, 0, emptyLine.Length);
                        }

                        // Advances two rows, leaving one blank row between groups.
                        reportLayout.Row += reportLayout.GetRowHeight() * 2;
                    }

                    // Page check before the grand total line, using the same margin of two rows.
                    if (reportLayout.Row > reportLayout.GetPageHeight() - reportLayout.GetRowHeight() * 2)
                    {
                        document.NewPage();
                    }

                    // The grand total is drawn spanning the code and name columns (1 to 62) in
                    // bold, then exported and followed by the footer text.
                    var totalLabel = localizer.Translate(StringTable.Get(-371546986)) + StringTable.Get(-371549186);
                    DrawCell(1d, 62d, totalLabel, boldStyle, TextAlignment.Left);
                    DrawAmounts(totals);

                    if (exportFile != null)
                    {
                        WriteExportLine(exportFile, lineTemplate, totalLabel, emptyCell, emptyCell, emptyCell, totals);

                        exportFile.ald(footer, 0, footer.Length);
                    }

                    // The page is closed before numbering and saving; the document is shown only
                    // if it has at least one page.
                    document.ClosePage();

                    document.NumberPages();

                    document.Save();

                    if (document.PageCount() > 0)
                        document.Show(false);

                    // The export file is closed before the prompt. If the user agrees, the file is
                    // opened through the shell with its associated program.
                    if (exportFile != null)
                    {
                        var exportPath = exportFile.ntz();

                        exportFile.ald();
                        exportFile = null;

                        if (DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371549691)), string.Format(localizer.Translate(StringTable.Get(-371550730)), exportPath), MessageKind.Question))
                        {
                            Process.Start(new ProcessStartInfo(exportPath) { UseShellExecute = true });
                        }
                    }
                }

                // Frees the query returned by the sumSql3 pass again; ApplyAmounts already freed
                // it once.
                yearQuery.FreeQuery();
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            catch (Exception exception)
            {
                // Restores the cursor before showing the error, so the message is not shown under
                // a wait cursor.
                Mouse.OverrideCursor = Cursors.Arrow;
                DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), exception.Message, MessageKind.Error);
            }

            // False is returned on both paths; the controller receives the same result after
            // success and after failure.
            return false;
        }

        /// <summary>
        /// Page-break callback given to PageWriter. The page number goes up by one (0 becomes 1 on
        /// the first page), and the footer becomes that number plus a translated word before the
        /// header is drawn.
        /// </summary>
        private void OnNewPage()
        {
            reportLayout.SetPageNumber(reportLayout.GetPageNumber() + 1);

            reportLayout.SetFooter(reportLayout.GetPageNumber().ToString() + StringTable.Get(-371552548) + localizer.Translate(StringTable.Get(-371548228)));

            document.DrawHeader(reportLayout);
        }

        /// <summary>
        /// Builds one named query parameter from a name and a text value.
        /// </summary>
        private static QueryParameter CreateParameter(string name, string value)
        {
            var parameter = new QueryParameter();
            parameter.SetName(name);
            parameter.SetValue(value);
            return parameter;
        }

        /// <summary>
        /// Every query starts with the year code, range start and range end, in that order. The
        /// extra parameters follow in the caller's order, so the order must match the placeholders
        /// in the SQL.
        /// </summary>
        private static List<QueryParameter> CreateParameters(string yearCode, string fromAccount, string toAccount, params QueryParameter[] extra)
        {
            var parameters = new List<QueryParameter>
            {
                CreateParameter(StringTable.Get(-371542214), yearCode),
                CreateParameter(StringTable.Get(-371541306), fromAccount),
                CreateParameter(StringTable.Get(-371541306), toAccount)
            };
            parameters.AddRange(extra);
            return parameters;
        }

        /// <summary>
        /// Runs sql and, for each result row, finds the account whose code equals the row's account
        /// column and passes it the row's amount. Unmatched rows are ignored. It returns the query
        /// after freeing it.
        /// </summary>
        private Shared.MyQuery ApplyAmounts(string sql, List<QueryParameter> parameters, List<lw> accounts, Action<lw, double> apply)
        {
            var query = connection.AddQuery(sql, parameters, true);
            while (query.Status)
            {
                // FindByCode returns the first match only, so with duplicate codes only the first
                // account receives the amount.
                var account = FindByCode(accounts, query.FieldGet(StringTable.Get(-371541374)));
                if (account != null)
                {
                    apply(account, query.FieldGetDouble(StringTable.Get(-371544472)));
                }

                query.Skip();
            }

            query.FreeQuery();
            return query;
        }

        /// <summary>
        /// Like ApplyAmounts, but it matches on a different key column and appends a new detail row
        /// when there is no match, so the details list can grow.
        /// </summary>
        private void ApplyDetailAmounts(string sql, List<QueryParameter> parameters, List<lw> details, Action<lw, double> apply)
        {
            var query = connection.AddQuery(sql, parameters, true);
            while (query.Status)
            {
                var detail = FindByCode(details, query.FieldGet(StringTable.Get(-371541306)));
                if (detail == null)
                {
                    detail = CreateDetail(query);
                    details.Add(detail);
                }

                apply(detail, query.FieldGetDouble(StringTable.Get(-371544472)));

                query.Skip();
            }

            query.FreeQuery();
        }

        /// <summary>
        /// Linear search by ctd(); returns null when no row matches and the first row on
        /// duplicates.
        /// </summary>
        private static lw FindByCode(List<lw> rows, string code)
        {
            foreach (var row in rows)
            {
                if (row.ctd() == code)
                {
                    return row;
                }
            }

            return null;
        }

        /// <summary>
        /// Makes a zeroed row from the current query record, setting ctd and cte from two text
        /// columns and then from two date columns.
        /// </summary>
        private static lw CreateDetail(Shared.MyQuery query)
        {
            var detail = new lw();
            detail.ctd(query.FieldGet(StringTable.Get(-371541306)));
            detail.cte(query.FieldGet(StringTable.Get(-371543885)));
            detail.ctd(query.FieldGetDate(StringTable.Get(-371543296)));
            detail.cte(query.FieldGetDate(StringTable.Get(-371543337)));
            // Zeroing comes after the text and date setters, so only the ten amount slots are
            // reset.
            ClearAmounts(detail);
            return detail;
        }

        /// <summary>
        /// Sets all ten amount slots to zero, so rows missing from a summing query show 0.
        /// </summary>
        private static void ClearAmounts(lw row)
        {
            row.ctd(0d);
            row.cte(0d);
            row.ctf(0d);
            row.ctg(0d);
            row.cth(0d);
            row.cti(0d);
            row.ctj(0d);
            row.ctk(0d);
            row.ctl(0d);
            row.ctm(0d);
        }

        /// <summary>
        /// Derives four values from six loaded ones. The last line reads ctg and ctk written just
        /// above, so the four lines must keep this order.
        /// </summary>
        private static void CalculateBalances(lw row)
        {
            // Example: odq 100, ods 50, ctf 30 gives ctg 120. With cth 80, cti 20 and ctj 10, ctk
            // is 90, ctl is 100 - 80 = 20, and ctm is 120 - 90 = 30.
            row.ctg(row.odq() + (row.ods() - row.ctf()));
            row.ctk(row.cth() + (row.cti() - row.ctj()));
            row.ctl(row.odq() - row.cth());
            row.ctm(row.ctg() - row.ctk());
        }

        /// <summary>
        /// Returns ten amounts in column order, matching the ten amount headings, the ten
        /// AmountColumns cells and the ten totals slots.
        /// </summary>
        private static double[] GetAmounts(lw row)
        {
            return new[] { row.odq(), row.ods(), row.ctf(), row.ctg(), row.cth(), row.cti(), row.ctj(), row.ctk(), row.ctl(), row.ctm() };
        }

        /// <summary>
        /// Adds element by element over totals.Length, so amounts must have at least as many
        /// entries; both sides come from GetAmounts or arrays of ten.
        /// </summary>
        private static void AddAmounts(double[] totals, double[] amounts)
        {
            for (var i = 0; i < totals.Length; i++)
            {
                totals[i] += amounts[i];
            }
        }

        /// <summary>
        /// Requires document to exist: the point size and font are both obtained from it. Italic
        /// and underline are always off.
        /// </summary>
        private TextStyle CreateStyle(string fontName, int size, bool bold)
        {
            var style = new TextStyle
            {
                Name = fontName,
                Family = new FontFamily(fontName)
            };
            style.SetBold(bold);
            style.SetItalic(false);
            style.SetUnderline(false);
            // Size is converted by the document; in RunReport, titles use 14, normal and bold text
            // 8, and small text 7.
            style.Size = document.ToFontSize(size);
            style.Font = document.CreateFont(fontName, false, bold, false);
            return style;
        }

        /// <summary>
        /// Appends a heading column spanning left to right with the given text and alignment,
        /// always in boldStyle.
        /// </summary>
        private void AddColumn(double left, double right, string description, TextAlignment alignment)
        {
            var column = new ColumnDefinition { Left = left };
            column.aiy(right);
            column.Desc = description;
            column.aiy(alignment);
            column.aix = boldStyle;
            reportLayout.GetColumns().Add(column);
        }

        /// <summary>
        /// Draws black text in one row-high box at the current reportLayout.Row. It does not
        /// advance Row; callers add the row height themselves.
        /// </summary>
        private void DrawCell(double left, double right, string text, TextStyle style, TextAlignment alignment)
        {
            var cell = new CellBox
            {
                Left = left,
                Top = reportLayout.Row
            };
            cell.dbs(right);
            cell.dbt(reportLayout.Row + reportLayout.GetRowHeight());
            document.WriteText(cell, text, style, Color.FromRgb(0, 0, 0), alignment);
        }

        /// <summary>
        /// Draws each amount right-aligned into its slot using a number format from StringTable. It
        /// needs at most ten amounts, since AmountColumns has eleven boundaries.
        /// </summary>
        private void DrawAmounts(double[] amounts)
        {
            var amountFormat = StringTable.Get(-371550286);
            for (var i = 0; i < amounts.Length; i++)
            {
                DrawCell(AmountColumns[i], AmountColumns[i + 1], amounts[i].ToString(amountFormat), normalStyle, TextAlignment.Right);
            }
        }

        /// <summary>
        /// Formats to two decimals and replaces '.' with the culture's currency decimal separator.
        /// If the text is 1234.50 and the separator is ",", the result is 1234,50.
        /// </summary>
        private string FormatExportAmount(double amount)
        {
            return formatter.FormatValue(amount, 2).Replace('.', numberFormat.CurrencyDecimalSeparator[0]);
        }

        /// <summary>
        /// Builds a 14-value line: four texts in positions 0 to 3 and up to ten formatted amounts
        /// in positions 4 to 13. It then writes the line through the template.
        /// </summary>
        private void WriteExportLine(BufferedFile file, string template, string first, string second, string third, string fourth, double[] amounts)
        {
            var values = new object[14];
            values[0] = first;
            values[1] = second;
            values[2] = third;
            values[3] = fourth;
            // Ten amounts fill positions 4 to 13 exactly; unused positions stay null if fewer are
            // passed.
            for (var i = 0; i < amounts.Length; i++)
            {
                values[4 + i] = FormatExportAmount(amounts[i]);
            }

            // The template's placeholders must stay within {0} to {13}, or string.Format throws
            // and the catch in RunReport reports it.
            var line = string.Format(template, values);
            file.ald(line, 0, line.Length);
        }
    }
}
