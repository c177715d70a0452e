/*
 * Builds a landscape ledger report grouped by account and partner from one database query. When
 * the export option is ticked, it can also write one export file per account from stored
 * templates. The constructors set up a shared ReportLayout and call SetupFields, which registers
 * the input fields with a DocumentController and hands it LoadSettings and PrintReport as
 * callbacks. PrintReport walks the query rows in nested loops (account, then partner, then opening
 * rows, then period rows), printing through PrintCell and calling CheckPageBottom before lines.
 * The layout's Row field is shared state: each printed line advances it, the page-break check
 * reads it, and StartNewPage runs from the document when a page begins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Reports {
    public sealed partial class ReportWindow : BaseWindow {
        readonly Formatter formatter;
        readonly ConfigStore configStore;
        /// <summary>
        /// Taken from a global by key and cast to Shared.MyConnect; PrintReport opens its query
        /// through it, so a global of another type makes the cast throw InvalidCastException when
        /// the window is built.
        /// </summary>
        readonly Shared.MyConnect connection;
        string initialCode, initialMode, initialTarget;
        int initialValue;
        /// <summary>
        /// Created in SetupFields; holds the field list and the LoadSettings and PrintReport
        /// callbacks.
        /// </summary>
        DocumentController controller;
        readonly Localizer localizer;
        readonly QueryService queryService;
        /// <summary>
        /// Created anew on each PrintReport run once the query has started; CreateStyle, PrintCell,
        /// CheckPageBottom and StartNewPage all use it, so they must run only after that
        /// assignment.
        /// </summary>
        ReportDocument document;
        TextStyle titleStyle;
        TextStyle regularStyle;
        TextStyle boldStyle;
        TextStyle plainStyle;
        /// <summary>
        /// businessYear comes from SetupFields and feeds both the default period and a query
        /// parameter; resultText is copied from ResultInput at the start of each print and names
        /// the output folder, the document, the header and the export title.
        /// </summary>
        string businessYear, resultText;
        DateTime reportTime;
        /// <summary>
        /// Shared page state: Row is the vertical position of the next line, and the page height,
        /// row height and width set in the constructors drive page breaks and column bounds.
        /// </summary>
        ReportLayout layout;
        /// <summary>
        /// Initial value of the code field; empty when the window is built through the first
        /// constructor.
        /// </summary>
        readonly string defaultCode;

        /// <summary>
        /// Shows the window right away, owned by the application's main window; code, mode and
        /// value are stored in fields after InitializeComponent.
        /// </summary>
        public ReportWindow(string code, string mode, string target, string name, int value) {
            formatter = new Formatter();
            configStore = new ConfigStore();
            connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
            initialCode = string.Empty;
            initialMode = string.Empty;
            initialTarget = string.Empty;

            localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
            queryService = new QueryService();
            // Row starts at 999, far past the page height of 195, so the first CheckPageBottom of
            // a print treats it as past the page end and begins a page. The page width of 287
            // leaves room for the widest column bound used later, 286.
            ReportLayout pageLayout = new ReportLayout { Row = 999 };
            pageLayout.SetRowHeight(4);
            pageLayout.SetPageWidth(287);
            pageLayout.SetPageHeight(195);
            pageLayout.SetPageNumber(0);
            this.layout = pageLayout;
            defaultCode = string.Empty;

            InitializeComponent();

            this.Owner = Application.Current.MainWindow;
            initialCode = code;
            initialMode = mode;
            initialValue = value;

            // SetupFields hands the controls from the XAML to the controller, so it has to come
            // after InitializeComponent.
            this.SetupFields();

            Show();
        }

        /// <summary>
        /// Variant used by OpenReportRequest: the caller chooses the owner, and the code becomes
        /// the default value of the code field instead of being stored in initialCode.
        /// </summary>
        public ReportWindow(Window owner, string code) {
            formatter = new Formatter();
            configStore = new ConfigStore();
            connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
            initialCode = string.Empty;
            initialMode = string.Empty;
            initialTarget = string.Empty;

            localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
            queryService = new QueryService();
            // Same page setup as the other constructor; PrintReport and CheckPageBottom depend on
            // these sizes, so both constructors must stay in step.
            ReportLayout pageLayout = new ReportLayout { Row = 999 };
            pageLayout.SetRowHeight(4);
            pageLayout.SetPageWidth(287);
            pageLayout.SetPageHeight(195);
            pageLayout.SetPageNumber(0);
            this.layout = pageLayout;
            defaultCode = code;

            // Owner is set before InitializeComponent here, and after it in the other constructor.
            this.Owner = owner;

            InitializeComponent();

            this.SetupFields();

            Show();
        }

        #region Event handlers

        /// <summary>
        /// Stores the box state under its own key as soon as it is clicked: one fixed value when
        /// ticked, another otherwise. LoadSettings reads the same key back and treats only the
        /// ticked value as checked.
        /// </summary>
        void SectionThreeCheck_Click(object sender, RoutedEventArgs e) {
            queryService.SaveRecordFields(StringTable.Get(-371548301), StringTable.Get(-371548317), SectionThreeCheck.IsChecked == true ? StringTable.Get(-371548322) : StringTable.Get(-371548330), localizer.Translate(StringTable.Get(-371548301)));
        }
        /// <summary>
        /// Same pattern as the section three handler, under the section two key.
        /// </summary>
        void SectionTwoCheck_Click(object sender, RoutedEventArgs e) {
            queryService.SaveRecordFields(StringTable.Get(-371548346), StringTable.Get(-371548317), SectionTwoCheck.IsChecked == true ? StringTable.Get(-371548322) : StringTable.Get(-371548330), localizer.Translate(StringTable.Get(-371548346)));
        }
        /// <summary>
        /// Same pattern again, under the section one key, which PrintReport uses for the page break
        /// after each partner.
        /// </summary>
        void SectionOneCheck_Click(object sender, RoutedEventArgs e) {
            queryService.SaveRecordFields(StringTable.Get(-371548362), StringTable.Get(-371548317), SectionOneCheck.IsChecked == true ? StringTable.Get(-371548322) : StringTable.Get(-371548330), localizer.Translate(StringTable.Get(-371548362)));
        }

        #endregion

        /// <summary>
        /// Builds the window for the request's owner and argument; the constructor shows it, so no
        /// reference is kept, and the result is an empty string in every case.
        /// </summary>
        public static string OpenReportRequest(ReportRequest request) {
            new ReportWindow(request.Window, request.Argument);

            return string.Empty;
        }

        void SetupFields() {
            // The string returned for this key is parsed as the business year; it seeds the
            // default period below and goes to the report query as a parameter.
            businessYear = queryService.SaveRecordFields(StringTable.Get(-371555379), (string)null, (string)null, (string)null);

            // The default period covers the whole business year, 1 January to 31 December;
            // DateTime accepts only years 1 to 9999, so a year outside that range makes these
            // constructors throw ArgumentOutOfRangeException.
            DateTime ldtFirstDay = new DateTime(formatter.ToInt(businessYear), 1, 1);
            DateTime ldtLastDay = new DateTime(formatter.ToInt(businessYear), 12, 31);

            // LoadSettings and PrintReport are given to the controller as its Prepare and Save
            // callbacks, with ExportButton as its save button, so printing is started through the
            // controller rather than from a click handler here.
            controller = new DocumentController(this) {
                TableName = string.Empty, Window = this, Prepare = new IsReadyCheck(LoadSettings), Mode = EditMode.Report,
                Save = new IsEnabledCheck(PrintReport), StatusPanel = HeaderControl, SaveButton = ExportButton
            };
            // The code field starts with defaultCode, and ResultInput is passed as its last
            // argument; LoadSettings later fills that box from a lookup on the code.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371555396), defaultCode, localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(controller.LookupAndFill), CodeLabel, CodeInput, new List<KeyBinding>() {
                new KeyBinding { Key = System.Windows.Input.Key.F1, Button = CodeButton, Handler = new IsValidCheck(controller.ShowDetailsDialog) } },
                ResultInput));
            // The partner range uses two fields that share NameLabel; PrintReport passes their
            // text to the query as two parameters under the same name.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371548378), StringTable.Get(-371548398), localizer.Translate(StringTable.Get(-371548411)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(controller.cuv), NameLabel, NameFromInput, new List<KeyBinding>() {
                new KeyBinding { Key = System.Windows.Input.Key.F1, Button = NameFromButton, Handler = new IsValidCheck(controller.CloseRecord) } },
                (TextBox)null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371548446), StringTable.Get(-371548464), localizer.Translate(StringTable.Get(-371548411)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(controller.cuv), NameLabel, NameToInput, new List<KeyBinding>() {
                new KeyBinding { Key = System.Windows.Input.Key.F1, Button = NameToButton, Handler = new IsValidCheck(controller.ArchiveRecord) } },
                (TextBox)null));
            // The period fields are date fields seeded with the business-year bounds; PrintReport
            // reads them back through ParseDate.
            controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371555520), ldtFirstDay, localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(controller.ValidateDate), PeriodLabel, PeriodFromInput, new List<KeyBinding>() {
                new KeyBinding { Key = System.Windows.Input.Key.F1, Handler = new IsValidCheck(controller.ShowCalendar) } },
                (TextBox)null));
            controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371555566), ldtLastDay, localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(controller.ValidateDate), PeriodLabel, PeriodToInput, new List<KeyBinding>() {
                new KeyBinding { Key = System.Windows.Input.Key.F1, Handler = new IsValidCheck(controller.ShowCalendar) } },
                (TextBox)null));

            // Start is called only after all five fields have been added.
            controller.Start();
        }

        // Loads the previously stored preferences into the window
        bool LoadSettings() {
            // Fills ResultInput from a lookup keyed by the current CodeInput text, so the code
            // field must already hold its value; PrintReport later takes the report's title text
            // from ResultInput.
            ResultInput.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), CodeInput.Text, StringTable.Get(-371555588), (QueryOptions)null);

            // The stored value must equal the string the click handlers write for a ticked box;
            // any other value, including null, leaves the box unchecked.
            SectionOneCheck.IsChecked = queryService.SaveRecordFields(StringTable.Get(-371548362), (string)null, (string)null, (string)null) == StringTable.Get(-371548322);
            SectionTwoCheck.IsChecked = queryService.SaveRecordFields(StringTable.Get(-371548346), (string)null, (string)null, (string)null) == StringTable.Get(-371548322);
            SectionThreeCheck.IsChecked = queryService.SaveRecordFields(StringTable.Get(-371548301), (string)null, (string)null, (string)null) == StringTable.Get(-371548322);

            // Returns true in every case.
            return true;
        }

        /// <summary>
        /// Builds the whole report in one pass over the query. It returns false on every path; an
        /// exception is caught and shown in an error dialog.
        /// </summary>
        bool PrintReport() {
            try {
                resultText = ResultInput.Text;

                // The output folder sits next to the running executable and is named from a format
                // string and the file-name form of resultText; the document and any export files
                // go under it.
                string outputFolder = Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371548477), formatter.ToFileName(resultText)));

                reportTime = DateTime.Now;

                // The four boxes are read once, so changing them during the run has no effect on
                // it. SectionOne forces a new page after each partner, SectionTwo picks the date
                // field of the second column, SectionThree lets an alternative field fill the
                // fourth column when it is set, and IncludeAllCheck turns on the export.
                bool pageBreakAfterPartner = SectionOneCheck.IsChecked == true;
                bool useSecondDate = SectionTwoCheck.IsChecked == true;
                bool useShiftedDate = SectionThreeCheck.IsChecked == true;
                bool exportCsv = IncludeAllCheck.IsChecked == true;

                // Both flags stay true for the whole run, so the balance columns and the
                // per-account totals are printed.
                bool printBalance = true, printGrandTotal = true;
                string queryName = StringTable.Get(-371548512);
                BufferedFile csvFile = null;

                // This stored font name is used for all four styles and for their FontFamily.
                string fontName = queryService.SaveRecordFields(StringTable.Get(-371549935), (string)null, (string)null, (string)null);
                // periodFrom splits opening rows from period rows in the loops below, while
                // periodTo is only passed to the query.
                DateTime periodFrom = formatter.ParseDate(PeriodFromInput.Text);
                DateTime periodTo = formatter.ParseDate(PeriodToInput.Text);
                // Resets the page state so a second print from the same window starts from the
                // top: Row 999 forces a new page at the first check, and page numbering restarts
                // from 0.
                layout.Row = 999;
                layout.SetPageNumber(0);

                // Parameters in order are code, partner from, partner to (both under one name),
                // period end and business year. The loops below need the rows grouped by account
                // code, then by partner, with rows dated before the period ahead of the others
                // within each partner; otherwise an account or partner is split into several
                // blocks.
                Shared.MyQuery query = connection.AddQuery(queryName, new List<QueryParameter> {
                    CreateParameter(StringTable.Get(-371555396), CodeInput.Text),
                    CreateParameter(StringTable.Get(-371549026), NameFromInput.Text),
                    CreateParameter(StringTable.Get(-371549026), NameToInput.Text),
                    CreateParameter(StringTable.Get(-371548683), formatter.FormatDate(periodTo)),
                    CreateParameter(StringTable.Get(-371548683), businessYear)
                }, true);

                // If the query started successfully
                if (query.Status) {
                    // The wait cursor is set only when the query starts; the finally block clears
                    // it on every path.
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                    // balance is shared across partners and rows, and it is recomputed from
                    // scratch on each period row and at each closing line.
                    double balance = 0d;
                    int recordCount = 0;
                    string emptyValue = StringTable.Get(-371549952);
                    string numberFormat = StringTable.Get(-371549110);
                    string csvLine;

                    // The document gets StartNewPage as its new-page callback. One value of the
                    // primary combo selects descending order and any other ascending; its
                    // lowercased value also ends the file name. The name also holds the period
                    // dates with dots turned into dashes and, for one secondary combo value, a
                    // text from blj of the current time.
                    document = new ReportDocument(this, localizer.Translate(StringTable.Get(-371549963)), PageOrientation.Landscape, PageOrientation2.Landscape, new Action(StartNewPage), PageMargin.Narrow, (string)OptionsPanel.PrimaryCombo.SelectedValue == StringTable.Get(-371548732) ? SortOrder.Descending : SortOrder.Ascending, layout.GetPageWidth(), outputFolder, formatter.ToFileName(resultText) + StringTable.Get(-371549982) + PeriodFromInput.Text.Replace('.', '-') + StringTable.Get(-371548739) + PeriodToInput.Text.Replace('.', '-') + ((string)OptionsPanel.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? StringTable.Get(-371548739) + formatter.blj(DateTime.Now) : string.Empty) + StringTable.Get(-371552548) + ((string)OptionsPanel.PrimaryCombo.SelectedValue).ToLower());

                    // Fonts of the report
                    titleStyle = CreateStyle(fontName, 14, true);
                    // The styles take their size and font from the document, so they can only be
                    // built after it exists; AddColumn reads regularStyle, so these must come
                    // before the column setup.
                    regularStyle = CreateStyle(fontName, 8, false);
                    boldStyle = CreateStyle(fontName, 8, true);
                    plainStyle = CreateStyle(fontName, 8, false);

                    layout.Row = 999;
                    layout.SetPageNumber(0);
                    // Header content: the title, the business year as the period, resultText as
                    // the company, and the report time as the footer until StartNewPage replaces
                    // the footer with the page number.
                    layout.SetTitle(localizer.Translate(StringTable.Get(-371549963)));
                    layout.SetPeriod(businessYear);
                    layout.SetCompany(resultText);
                    layout.SetExtraText(string.Empty);
                    layout.SetFooter(formatter.ToDateText(reportTime));
                    layout.TitleStyle = titleStyle;
                    layout.HeaderStyle = boldStyle;
                    layout.SmallStyle = plainStyle;

                    // Heading area
                    layout.SetColumns(new List<ReportColumn>());
                    // Each column has left and right bounds within the 287-wide page, and the
                    // PrintCell calls below reuse the same bounds, so a change to one must be
                    // matched in the other. The caption of the second column follows the
                    // SectionTwo option, and that of the fourth the SectionThree option.
                    AddColumn(1d, 12d, localizer.Translate(StringTable.Get(-371549989)), TextAlignment.Left);
                    AddColumn(13d, 24d, useSecondDate ? localizer.Translate(StringTable.Get(-371550022)) : localizer.Translate(StringTable.Get(-371550003)), TextAlignment.Left);
                    AddColumn(25d, 55d, localizer.Translate(StringTable.Get(-371550040)), TextAlignment.Left);
                    AddColumn(55d, 70d, useShiftedDate ? localizer.Translate(StringTable.Get(-371550070)) : localizer.Translate(StringTable.Get(-371550054)), TextAlignment.Left);
                    AddColumn(70d, 110d, localizer.Translate(StringTable.Get(-371550085)), TextAlignment.Left);
                    AddColumn(110d, 120d, localizer.Translate(StringTable.Get(-371550102)), TextAlignment.Right);
                    AddColumn(121d, 145d, localizer.Translate(StringTable.Get(-371550116)), TextAlignment.Left);
                    // Columns 145–195 hold debit and credit, 195–220 the running balance, 220–279
                    // values filled only for rows whose key field differs from the account key,
                    // and 280–286 that key field itself.
                    AddColumn(145d, 170d, localizer.Translate(StringTable.Get(-371550132)), TextAlignment.Right);
                    AddColumn(170d, 195d, localizer.Translate(StringTable.Get(-371550160)), TextAlignment.Right);
                    AddColumn(195d, 220d, localizer.Translate(StringTable.Get(-371550172)), TextAlignment.Right);
                    AddColumn(220d, 240d, localizer.Translate(StringTable.Get(-371550186)), TextAlignment.Right);
                    AddColumn(240d, 260d, localizer.Translate(StringTable.Get(-371550181)), TextAlignment.Right);
                    AddColumn(260d, 279d, localizer.Translate(StringTable.Get(-371550172)), TextAlignment.Right);
                    AddColumn(280d, 286d, localizer.Translate(StringTable.Get(-371550196)), TextAlignment.Left);

                    layout.SetLineCount(0);
                    layout.SetSummaryRows(new List<ReportCell>());

                    // One summary line shows the period text, centred between 1 and the page width
                    // minus one (286).
                    ReportCell periodCell = new ReportCell();
                    periodCell.Desc = localizer.Translate(StringTable.Get(-371555533)) + StringTable.Get(-371549186) + PeriodFromInput.Text + StringTable.Get(-371548739) + PeriodToInput.Text;
                    periodCell.atg(TextAlignment.Center);
                    periodCell.Left = 1d;
                    periodCell.atg((double)(layout.GetPageWidth() - 1));
                    periodCell.atf = plainStyle;
                    // headerRow is the line count before the increment, 0 on a fresh run, and it
                    // is passed to the cell.
                    int headerRow = layout.GetLineCount();
                    layout.SetLineCount(headerRow + 1);
                    periodCell.atg(headerRow);
                    layout.GetSummaryRows().Add(periodCell);

                    // Templates of the exported files
                    string fileHeader, titleTemplate, partnerTemplate, openingTemplate, entryTemplate, totalTemplate, fileFooter, partnerFooter;
                    // Templates are loaded only when export is on; otherwise they are empty
                    // strings, and an empty fileHeader is enough to stop any file from being
                    // opened.
                    if (exportCsv) {
                        string unused;
                        fileHeader = queryService.ReadPairFromCode(StringTable.Get(-371549210), out unused);
                        titleTemplate = queryService.ReadPairFromCode(StringTable.Get(-371549208), out unused);
                        partnerTemplate = queryService.ReadPairFromCode(StringTable.Get(-371549222), out unused);
                        openingTemplate = queryService.ReadPairFromCode(StringTable.Get(-371549236), out unused);
                        entryTemplate = queryService.ReadPairFromCode(StringTable.Get(-371549250), out unused);
                        totalTemplate = queryService.ReadPairFromCode(StringTable.Get(-371549280), out unused);
                        fileFooter = queryService.ReadPairFromCode(StringTable.Get(-371549294), out unused);
                        partnerFooter = queryService.ReadPairFromCode(StringTable.Get(-371549308), out unused);
                    } else {
                        fileHeader = string.Empty;
                        titleTemplate = string.Empty;
                        partnerTemplate = string.Empty;
                        openingTemplate = string.Empty;
                        entryTemplate = string.Empty;
                        totalTemplate = string.Empty;
                        fileFooter = string.Empty;
                        partnerFooter = string.Empty;
                    }

                    // One pass per account
                    while (query.Status) {
                        // accountCode groups the rows; accountKey is compared with each row's key
                        // field to decide whether the counter columns and counterBalance apply.
                        string accountCode = query.FieldGet(StringTable.Get(-371548998));
                        string accountKey = query.FieldGet(StringTable.Get(-371549322));
                        string accountName = query.FieldGet(StringTable.Get(-371555588));

                        // Each account gets a new export file, and ald() is called on the previous
                        // account's file first. If ald(FileMode.Create) returns false, exportCsv
                        // turns false for the rest of the run, so no later account gets a file
                        // either.
                        if (exportCsv && fileHeader != string.Empty) {
                            if (csvFile != null) {
                                csvFile.ald();
                            }

                            // The file name fills a format string with the file-name form of the
                            // account name, both period dates and one more fixed string, and is
                            // joined to the output folder; 512 is passed to BufferedFile with it.
                            string fileName = string.Format(StringTable.Get(-371549334), formatter.ToFileName(accountName), formatter.FormatDate(periodFrom), formatter.FormatDate(periodTo), StringTable.Get(-371549372));
                            fileName = Path.Combine(outputFolder, fileName);
                            csvFile = new BufferedFile(fileName, 512);
                            exportCsv = csvFile.ald(FileMode.Create);
                            if (exportCsv) {
                                csvFile.ald(fileHeader, 0, fileHeader.Length);
                                // The title line carries resultText, the report title, the current
                                // time, and a line naming the account code and name.
                                csvLine = string.Format(titleTemplate, resultText, localizer.Translate(StringTable.Get(-371549963)), formatter.ToDateText(DateTime.Now), string.Format(StringTable.Get(-371549382), localizer.Translate(StringTable.Get(-371555396)), accountCode, accountName));
                                csvFile.ald(csvLine, 0, csvLine.Length);
                            } else {
                                csvFile.ald();
                                csvFile = null;
                            }
                        }

                        // Per-account sums of period movements only; opening rows are left out.
                        double accountDebit = 0d;
                        double accountCredit = 0d;

                        // Partner loop: runs while rows belong to the same account, and each pass
                        // consumes every row of one partner.
                        while (query.Status && accountCode == query.FieldGet(StringTable.Get(-371548998))) {
                            string partner = query.FieldGet(StringTable.Get(-371549026));
                            // The partner name is cut to its first 50 characters; for example, a
                            // 60-character name keeps only 50.
                            string partnerName = query.FieldGet(StringTable.Get(-371549400)).Length > 50 ? query.FieldGet(StringTable.Get(-371549400)).Substring(0, 50) : query.FieldGet(StringTable.Get(-371549400));
                            double debit = 0d;
                            double credit = 0d;

                            // Entries before the period make up the opening balance
                            while (query.Status && accountCode == query.FieldGet(StringTable.Get(-371548998)) && partner == query.FieldGet(StringTable.Get(-371549026)) && query.FieldGetDate(StringTable.Get(-371548683)) < periodFrom) {
                                // Rows dated before periodFrom are summed but not printed, and
                                // they still count in recordCount. Skip moves to the next row, and
                                // the loop stops at the first row of another partner or account,
                                // or dated in the period.
                                recordCount++;
                                debit += query.FieldGetDouble(StringTable.Get(-371548201));
                                credit += query.FieldGetDouble(StringTable.Get(-371548187));

                                // Skip to next record in the query
                                query.Skip();
                            }

                            // The first check of a run sees Row 999, which is over the limit of
                            // 195 − 3 × 4 = 183, and starts page one.
                            CheckPageBottom();

                            // Each line moves Row down one row height before it prints, so the
                            // cell spans Row to Row + 4 with the row height set in the
                            // constructors.
                            layout.Row += layout.GetRowHeight();
                            PrintCell(1d, 100d, string.Format(StringTable.Get(-371549414), localizer.Translate(StringTable.Get(-371549450)), partner, partnerName), regularStyle, TextAlignment.Left);

                            if (csvFile != null) {
                                csvLine = string.Format(partnerTemplate, useSecondDate ? localizer.Translate(StringTable.Get(-371549481)) : localizer.Translate(StringTable.Get(-371549447)), partner, partnerName, formatter.ToDateText(periodFrom), formatter.ToDateText(periodTo));
                                csvFile.ald(csvLine, 0, csvLine.Length);
                            }

                            layout.Row += layout.GetRowHeight();
                            // The opening line prints the summed debit and credit separately, not
                            // their difference.
                            PrintCell(1d, 100d, string.Format(StringTable.Get(-371549502), localizer.Translate(StringTable.Get(-371549514))), regularStyle, TextAlignment.Left);
                            PrintCell(145d, 170d, debit.ToString(numberFormat), boldStyle, TextAlignment.Right);
                            PrintCell(170d, 195d, credit.ToString(numberFormat), boldStyle, TextAlignment.Right);

                            if (csvFile != null) {
                                // Exported amounts go through FormatAmount and printed ones
                                // through numberFormat, so the two can differ in appearance.
                                csvLine = string.Format(openingTemplate, FormatAmount(debit), FormatAmount(credit));
                                csvFile.ald(csvLine, 0, csvLine.Length);
                            }

                            layout.Row += layout.GetRowHeight();

                            // These sums cover the current partner's rows in the period;
                            // counterBalance restarts at zero for each partner.
                            double periodDebit = 0d;
                            double periodCredit = 0d;
                            double counterBalance = 0d;

                            // Entries of the period
                            while (query.Status && accountCode == query.FieldGet(StringTable.Get(-371548998)) && partner == query.FieldGet(StringTable.Get(-371549026))) {
                                // The page check comes before Row moves, so each row is tested
                                // against the 183 limit before it prints. The loop takes every
                                // remaining row of the partner without comparing its date to
                                // periodTo.
                                CheckPageBottom();

                                periodDebit += query.FieldGetDouble(StringTable.Get(-371548201));
                                periodCredit += query.FieldGetDouble(StringTable.Get(-371548187));

                                // The reference field is split at commas; each part is formatted
                                // and followed by a separator.
                                string[] referenceParts = query.FieldGet(StringTable.Get(-371549133)).Split(',');

                                string references = string.Empty;
                                foreach (string referencePart in referenceParts) {
                                    references = references + formatter.FormatValue(referencePart) + StringTable.Get(-371549532);
                                }

                                // Strip the last added separator
                                if (references.Length > 0) {
                                    // Only one character is removed, so the separator is expected
                                    // to be one character long; with a separator s, parts A and B
                                    // give AsBs, which becomes AsB.
                                    references = references.Substring(0, references.Length - 1);
                                }

                                layout.Row += layout.GetRowHeight();

                                // The fourth column reads the alternative field when SectionThree
                                // is ticked and formatter.nxa returns false for that field;
                                // otherwise it reads the standard field. Either way the text is
                                // cut to 10 characters.
                                string dueDate = query.FieldGet(useShiftedDate && !formatter.nxa(query.FieldGet(StringTable.Get(-371549524))) ? StringTable.Get(-371549524) : StringTable.Get(-371549084));
                                if (dueDate.Length > 10) {
                                    dueDate = dueDate.Substring(0, 10);
                                }

                                // dateKey picks the date field for the second column and for the
                                // export; the printed text is empty when formatter.nxm returns
                                // false for that date.
                                string dateKey = useSecondDate ? StringTable.Get(-371549538) : StringTable.Get(-371549056);
                                string secondDate = formatter.nxm(query.FieldGetDate(dateKey)) ? formatter.ToDateText(query.FieldGetDate(dateKey)) : string.Empty;
                                string side = query.FieldGet(StringTable.Get(-371549173));
                                // The side field decides whether the debit or the credit amount is
                                // shown; a value matching neither leaves both amount columns
                                // blank.
                                bool isDebitSide = side == StringTable.Get(-371548163);
                                bool isCreditSide = side == StringTable.Get(-371549568);

                                // Dates lose their first two characters to fit the narrow columns;
                                // the second date does so only when it has at least two
                                // characters.
                                PrintCell(1d, 12d, formatter.ToDateText(query.FieldGetDate(StringTable.Get(-371548683))).Substring(2), regularStyle, TextAlignment.Left);
                                PrintCell(13d, 24d, secondDate.Length >= 2 ? secondDate.Substring(2) : string.Empty, regularStyle, TextAlignment.Left);
                                PrintCell(25d, 55d, query.FieldGet(StringTable.Get(-371549070)), regularStyle, TextAlignment.Left);
                                PrintCell(55d, 70d, dueDate, regularStyle, TextAlignment.Left);
                                // Text for this column is cut to 23 characters.
                                PrintCell(70d, 110d, query.FieldGet(StringTable.Get(-371549098)).Length > 23 ? query.FieldGet(StringTable.Get(-371549098)).Substring(0, 23) : query.FieldGet(StringTable.Get(-371549098)), regularStyle, TextAlignment.Left);
                                PrintCell(110d, 120d, query.FieldGetDouble(StringTable.Get(-371549096)).ToString(numberFormat), regularStyle, TextAlignment.Right);
                                PrintCell(121d, 145d, references, regularStyle, TextAlignment.Left);
                                PrintCell(145d, 170d, isDebitSide ? query.FieldGetDouble(StringTable.Get(-371548201)).ToString(numberFormat) : string.Empty, regularStyle, TextAlignment.Right);
                                PrintCell(170d, 195d, isCreditSide ? query.FieldGetDouble(StringTable.Get(-371548187)).ToString(numberFormat) : string.Empty, regularStyle, TextAlignment.Right);

                                if (printBalance) {
                                    // Running balance after this row is opening debit − opening
                                    // credit + period debit − period credit so far. For example,
                                    // an opening of 100 debit and 30 credit followed by a 50 debit
                                    // row gives 120, and a later 20 credit row gives 100. The
                                    // period sums add both amount fields of every row, whatever
                                    // its side.
                                    balance = debit;
                                    balance -= credit;
                                    balance += periodDebit;
                                    balance -= periodCredit;

                                    PrintCell(195d, 220d, balance.ToString(numberFormat), regularStyle, TextAlignment.Right);

                                    // counterBalance grows only from rows whose key field differs
                                    // from the account key, adding their counter debit and
                                    // subtracting their counter credit.
                                    if (query.FieldGet(StringTable.Get(-371549560)) != accountKey) {
                                        counterBalance += query.FieldGetDouble(StringTable.Get(-371549574));
                                        counterBalance -= query.FieldGetDouble(StringTable.Get(-371549588));
                                    }
                                }

                                // The three counter columns print only for those rows; rows
                                // carrying the account's own key leave them blank.
                                if (accountKey != query.FieldGet(StringTable.Get(-371549560))) {
                                    PrintCell(220d, 240d, isDebitSide ? query.FieldGetDouble(StringTable.Get(-371549574)).ToString(numberFormat) : string.Empty, regularStyle, TextAlignment.Right);
                                    PrintCell(240d, 260d, isCreditSide ? query.FieldGetDouble(StringTable.Get(-371549588)).ToString(numberFormat) : string.Empty, regularStyle, TextAlignment.Right);
                                    PrintCell(260d, 279d, counterBalance.ToString(numberFormat), regularStyle, TextAlignment.Right);
                                }

                                // The key field is printed on each row.
                                PrintCell(280d, 286d, query.FieldGet(StringTable.Get(-371549560)), regularStyle, TextAlignment.Left);

                                if (csvFile != null) {
                                    // The export line fills sixteen placeholders in this order.
                                    // Fields for which formatter.nxa holds become emptyValue, and
                                    // the amount on the side that does not match is emptyValue
                                    // too.
                                    csvLine = string.Format(entryTemplate,
                                        formatter.ToDateText(query.FieldGetDate(StringTable.Get(-371548683))),
                                        formatter.ToDateText(query.FieldGetDate(dateKey)),
                                        FieldOrEmpty(query, StringTable.Get(-371549070), emptyValue),
                                        useShiftedDate && !formatter.nxa(query.FieldGet(StringTable.Get(-371549602))) ? query.FieldGet(StringTable.Get(-371549602)) : FieldOrEmpty(query, StringTable.Get(-371549084), emptyValue),
                                        FieldOrEmpty(query, StringTable.Get(-371549098), emptyValue),
                                        FieldOrEmpty(query, StringTable.Get(-371549096), emptyValue),
                                        FieldOrEmpty(query, StringTable.Get(-371549133), emptyValue),
                                        FieldOrEmpty(query, StringTable.Get(-371549147), emptyValue),
                                        FieldOrEmpty(query, StringTable.Get(-371549161), emptyValue),
                                        FieldOrEmpty(query, StringTable.Get(-371549159), emptyValue),
                                        isDebitSide ? FormatAmount(query.FieldGetDouble(StringTable.Get(-371548201))) : emptyValue,
                                        isCreditSide ? FormatAmount(query.FieldGetDouble(StringTable.Get(-371548187))) : emptyValue,
                                        FormatAmount(balance),
                                        isDebitSide ? FormatAmount(query.FieldGetDouble(StringTable.Get(-371549574))) : emptyValue,
                                        isCreditSide ? FormatAmount(query.FieldGetDouble(StringTable.Get(-371549588))) : emptyValue,
                                        FormatAmount(counterBalance));
                                    csvFile.ald(csvLine, 0, csvLine.Length);
                                }

                                // Period rows are counted as well, so recordCount holds every row
                                // consumed in the run; it is not reset between accounts.
                                recordCount++;

                                // Skip to next record in the query
                                query.Skip();
                            }

                            // Cumulated totals become opening plus period; for example, an opening
                            // debit of 100 plus a period debit of 50 gives 150.
                            debit += periodDebit;
                            credit += periodCredit;
                            accountDebit += periodDebit;
                            accountCredit += periodCredit;

                            // Turnover of the period
                            CheckPageBottom();
                            layout.Row += layout.GetRowHeight();
                            // The caption is reused in the export line, so the print and the file
                            // show the same text.
                            string turnoverCaption = localizer.Translate(StringTable.Get(-371549632)) + StringTable.Get(-371549647);
                            PrintCell(1d, 100d, turnoverCaption, boldStyle, TextAlignment.Left);
                            PrintCell(145d, 170d, periodDebit.ToString(numberFormat), boldStyle, TextAlignment.Right);
                            PrintCell(170d, 195d, periodCredit.ToString(numberFormat), boldStyle, TextAlignment.Right);

                            if (csvFile != null) {
                                csvLine = string.Format(totalTemplate, turnoverCaption, FormatAmount(periodDebit), FormatAmount(periodCredit));
                                csvFile.ald(csvLine, 0, csvLine.Length);
                            }

                            // Cumulated totals
                            CheckPageBottom();
                            layout.Row += layout.GetRowHeight();
                            string totalCaption = localizer.Translate(StringTable.Get(-371549658)) + StringTable.Get(-371549647);
                            PrintCell(1d, 100d, totalCaption, boldStyle, TextAlignment.Left);
                            PrintCell(145d, 170d, debit.ToString(numberFormat), boldStyle, TextAlignment.Right);
                            PrintCell(170d, 195d, credit.ToString(numberFormat), boldStyle, TextAlignment.Right);

                            if (csvFile != null) {
                                csvLine = string.Format(totalTemplate, totalCaption, FormatAmount(debit), FormatAmount(credit));
                                csvFile.ald(csvLine, 0, csvLine.Length);
                            }

                            // Closing balance
                            CheckPageBottom();
                            layout.Row += layout.GetRowHeight();
                            string balanceCaption = localizer.Translate(StringTable.Get(-371550172)) + StringTable.Get(-371549647);
                            PrintCell(1d, 100d, balanceCaption, boldStyle, TextAlignment.Left);

                            // The closing balance is cumulated debit minus credit. It goes under
                            // debit when debit ≥ credit and otherwise under credit as a negative
                            // value; for example, debit 120 and credit 150 give −30 in the credit
                            // column, and equal sums give 0 under debit.
                            balance = debit;
                            balance -= credit;

                            if (debit >= credit) {
                                PrintCell(145d, 170d, balance.ToString(numberFormat), boldStyle, TextAlignment.Right);
                            } else {
                                PrintCell(170d, 195d, balance.ToString(numberFormat), boldStyle, TextAlignment.Right);
                            }

                            // Row 9999 exceeds the 183 limit, so the next CheckPageBottom starts a
                            // new page; otherwise a black line across the page width closes the
                            // partner block.
                            if (pageBreakAfterPartner) {
                                layout.Row = 9999;
                            } else {
                                layout.Row += layout.GetRowHeight();
                                document.DrawBox(0d, (double)layout.Row, (double)layout.GetPageWidth(), (double)layout.Row, Color.FromRgb(0, 0, 0), 1);
                            }

                            if (csvFile != null) {
                                // The export puts the balance in the debit or credit slot by the
                                // same rule and emptyValue in the other slot; partnerFooter then
                                // closes the partner block.
                                csvLine = string.Format(totalTemplate, balanceCaption, debit >= credit ? FormatAmount(balance) : emptyValue, debit >= credit ? emptyValue : FormatAmount(balance));
                                csvFile.ald(csvLine, 0, csvLine.Length);
                                csvFile.ald(partnerFooter, 0, partnerFooter.Length);
                            }
                        }

                        // Per-account totals of period movements, captioned with the partner range
                        // from the two name fields.
                        if (printGrandTotal && recordCount > 0) {
                            CheckPageBottom();

                            layout.Row += layout.GetRowHeight();
                            PrintCell(1d, 100d, localizer.Translate(StringTable.Get(-371549676)) + StringTable.Get(-371549647) + NameFromInput.Text + StringTable.Get(-371548739) + NameToInput.Text, boldStyle, TextAlignment.Left);
                            PrintCell(145d, 170d, accountDebit.ToString(numberFormat), boldStyle, TextAlignment.Right);
                            PrintCell(170d, 195d, accountCredit.ToString(numberFormat), boldStyle, TextAlignment.Right);
                            layout.Row += layout.GetRowHeight();
                        }

                        // fileFooter ends each account's file, and ald() is called on the file
                        // when the next account opens its own.
                        if (csvFile != null) {
                            csvFile.ald(fileFooter, 0, fileFooter.Length);
                        }
                    }

                    // Closing, numbering and saving happen once, after all rows; the document is
                    // shown only if it has pages.
                    document.ClosePage();
                    document.NumberPages();
                    document.Save();

                    if (document.PageCount() > 0) {
                        document.Show(false);
                    }

                    if (csvFile != null) {
                        // Only the last account's file is still referenced here. Its path comes
                        // from ntz() before ald() is called, and if MessageDialog.nuc returns true
                        // for the question, the path is opened through the shell.
                        string filePath = csvFile.ntz();
                        csvFile.ald();

                        if (MessageDialog.nuc(this, localizer.Translate(StringTable.Get(-371549691)), string.Format(localizer.Translate(StringTable.Get(-371550730)), filePath), MessageKind.Question)) {
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath) { UseShellExecute = true });
                        }
                    }
                }

                // FreeQuery runs whether or not the query started.
                query.FreeQuery();
            } catch (Exception ex) {
                // An exception ends the run with its message shown as an error; a document stopped
                // midway is neither saved nor shown.
                MessageDialog.apf(this, localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
            } finally {
                // The cursor is cleared on every exit path, including runs where no wait cursor
                // was set.
                System.Windows.Input.Mouse.OverrideCursor = null;
            }

            return false;
        }

        // Called by the document when a new page starts
        void StartNewPage() {
            // Page numbers count up from the 0 set before printing, so the first page is 1. The
            // footer set in PrintReport is replaced with the page number and a translated text
            // before the header is drawn.
            layout.SetPageNumber(layout.GetPageNumber() + 1);
            layout.SetFooter(layout.GetPageNumber().ToString() + StringTable.Get(-371552548) + localizer.Translate(StringTable.Get(-371548228)));

            document.DrawHeader(layout);
        }

        void CheckPageBottom() {
            // With a row height of 4 and a page height of 195, a new page starts once Row passes
            // 183, leaving three rows of room. The values 999 and 9999 used in PrintReport are
            // above this limit.
            if (layout.Row > layout.GetPageHeight() - layout.GetRowHeight() * 3) {
                document.NewPage();
            }
        }

        void PrintCell(double left, double right, string text, TextStyle style, TextAlignment alignment) {
            // The cell spans left to right and one row height down from the current Row, and its
            // text is drawn in black.
            ReportCell2 cell = new ReportCell2 { Left = left, Top = layout.Row };
            cell.dbs(right);
            cell.dbt((double)(layout.Row + layout.GetRowHeight()));
            document.WriteText(cell, text, style, Color.FromRgb(0, 0, 0), alignment);
        }

        void AddColumn(double left, double right, string caption, TextAlignment alignment) {
            // Columns take regularStyle, so CreateStyle must already have run in the current
            // print; each column is added to the list set by SetColumns.
            ReportColumn column = new ReportColumn { Left = left };
            column.aiy(right);
            column.Desc = caption;
            column.aiy(alignment);
            column.aix = regularStyle;
            layout.GetColumns().Add(column);
        }

        TextStyle CreateStyle(string fontName, int size, bool bold) {
            // The document converts the size and creates the font, so this needs document to be
            // set; italic and underline are off.
            TextStyle style = new TextStyle { Name = fontName, Family = new FontFamily(fontName) };
            style.SetBold(bold);
            style.SetItalic(false);
            style.SetUnderline(false);
            style.Size = document.ToFontSize(size);
            style.Font = document.CreateFont(fontName, false, bold, false);
            return style;
        }

        string FieldOrEmpty(Shared.MyQuery query, string key, string emptyValue) {
            // Returns emptyValue when formatter.nxa holds for the field and otherwise the field
            // text, reading the field twice.
            return formatter.nxa(query.FieldGet(key)) ? emptyValue : query.FieldGet(key);
        }

        string FormatAmount(double value) {
            // Formats with two decimals and turns each '.' into ','; if FormatValue gives 1234.50,
            // the export gets 1234,50.
            return formatter.FormatValue(value, 2).Replace('.', ',');
        }

        static QueryParameter CreateParameter(string name, string value) {
            // Builds a named string parameter for AddQuery.
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(name);
            parameter.SetValue(value);
            return parameter;
        }
    }
}
