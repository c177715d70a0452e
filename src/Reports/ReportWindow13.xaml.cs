/*
 * Builds a WPF report window that takes a code and a date range through three bound editor fields
 * and prints entry records on landscape pages, with one amount column per row returned by a column
 * query. RunReport does the work: it loads the column definitions into parallel arrays, sums
 * opening amounts per column, then walks the entries query group by group, writing detail lines,
 * group totals, cumulative totals, and optionally a running balance and a delimited export file.
 * OnNewPage is handed to the PageWriter as its page callback and reads the same arrays, index
 * fields and layout.Row, so both methods change that shared state. Styles and columns must exist
 * before the first page is drawn, so RunReport builds them before it enters the entries loop.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Shared;

namespace Reports
{
    public sealed partial class ReportWindow13 : BaseWindow
    {
        private readonly Formatter formatter = new Formatter();

        private readonly CodeValidator codeValidator = new CodeValidator();

        /// <summary>
        /// Resolved from a global registry while the fields are initialized, before any constructor
        /// body runs, so the global must be registered before a window is created; a stored value
        /// of another type makes the cast throw.
        /// </summary>
        private readonly MyConnect connection = (MyConnect) Formatter.GetGlobal(StringTable.Get(-371555370));

        private string callerCode = string.Empty;

        private string callerName = string.Empty;

        private string callerFilter = string.Empty;

        private int callerMode;

        /// <summary>
        /// Built in InitializeEditors; it holds the editor fields and calls back into LoadName and
        /// RunReport.
        /// </summary>
        private BindingHost bindingHost;

        /// <summary>
        /// Translates every user-facing label; its constructor argument is another global read
        /// during field initialization.
        /// </summary>
        private readonly Localizer localizer = new Localizer((string) Formatter.GetGlobal(StringTable.Get(-371555386)));

        private readonly QueryService queryService = new QueryService();

        /// <summary>
        /// Recreated on each RunReport call; OnNewPage draws through it, so it must be assigned
        /// before any page break can happen.
        /// </summary>
        private PageWriter pageWriter;

        /// <summary>
        /// The four styles are created in RunReport once pageWriter exists, because their sizes and
        /// fonts come from pageWriter; AddColumn reads textStyle, so the styles must be built
        /// before the columns.
        /// </summary>
        private TextStyle titleStyle;

        private TextStyle textStyle;

        private TextStyle totalStyle;

        private TextStyle subtitleStyle;

        /// <summary>
        /// Read once in InitializeEditors; it seeds both date defaults and is the period shown in
        /// the page header.
        /// </summary>
        private string businessYear;

        /// <summary>
        /// Copied from nameTextBox at the start of RunReport and used in the output folder, the
        /// file names and the page header.
        /// </summary>
        private string selectedName;

        /// <summary>
        /// These parallel arrays are indexed by column slot and filled in the order the column
        /// query returns rows. Each holds 20 slots, so the column query must yield at most 20 rows;
        /// a 21st would throw IndexOutOfRangeException, which RunReport's catch shows as an error.
        /// </summary>
        private string[] columnTitles = new string[20];

        /// <summary>
        /// Per-slot sums for the current group only, reset to zero at the start of each group.
        /// </summary>
        private double[] groupTotals = new double[20];

        /// <summary>
        /// Row 0 is the slot's numeric code, matched by exact double equality against each record's
        /// code field. Row 1 is the cumulative amount from the opening query onward. Row 2 is 1
        /// when the slot's amounts add to the balance and 0 when they subtract.
        /// </summary>
        private double[,] columnData = new double[3, 20];

        /// <summary>
        /// Left edge of each amount column: 85 for slot 0, plus 14 per slot, so slot 2 starts at
        /// 113 and, with width 13, ends at 126.
        /// </summary>
        private int[] columnPositions = new int[20];

        /// <summary>
        /// Slot whose code matched one of two marker strings, or 0 when none matched. That slot's
        /// cell totals the slots before it, and creditTotalIndex's cell totals the slots strictly
        /// between the two.
        /// </summary>
        private int debitTotalIndex;

        private int creditTotalIndex;

        /// <summary>
        /// A field rather than a local: RunReport and OnNewPage both use it as a loop counter, so
        /// its value does not survive any call that can run OnNewPage, and each loop sets it
        /// afresh.
        /// </summary>
        private int columnIndex;

        /// <summary>
        /// Number of slots filled by the column query in the current run; reset to 0 at the start
        /// of RunReport.
        /// </summary>
        private int columnCount;

        private int nextColumnPosition;

        /// <summary>
        /// Checkbox states are captured at the start of RunReport; OnNewPage also reads
        /// showBalance.
        /// </summary>
        private bool showBalance;

        private bool currencyFormat;

        /// <summary>
        /// Format string passed to double.ToString for every printed amount; it is one of two table
        /// strings, chosen by currencyFormat.
        /// </summary>
        private string numberFormat;

        private DateTime printTime;

        /// <summary>
        /// Shared page geometry and header data; layout.Row is the vertical cursor that CreateCell
        /// reads and that RunReport and OnNewPage both move.
        /// </summary>
        private ReportLayout layout = CreateLayout();

        /// <summary>
        /// Only the second constructor sets this; it becomes the starting value of the code field.
        /// </summary>
        private readonly string initialCode = string.Empty;

        /// <summary>
        /// Current culture's number format, captured at construction; its currency decimal
        /// separator replaces '.' in the export summary lines.
        /// </summary>
        private readonly NumberFormatInfo numberFormatInfo = global::System.Globalization.CultureInfo.CurrentCulture.NumberFormat;

        /// <summary>
        /// Opens a modeless report window owned by the application's main window. initialCode keeps
        /// its empty default here, so the code field starts blank.
        /// </summary>
        public ReportWindow13(string code, string name, string filter, string reference, int mode)
        {
            // InitializeComponent must come first, because InitializeEditors binds the
            // XAML-created controls such as codeTextBox.
            this.InitializeComponent();
            Owner = System.Windows.Application.Current.MainWindow;
            callerCode = code;
            callerName = name;
            callerMode = mode;
            InitializeEditors();
            // Show returns at once and leaves the window modeless.
            Show();
        }

        /// <summary>
        /// Opens the window from a calculation request and returns an empty string at once. The
        /// owner is request.Window; the code is request.Argument when the request has no parent,
        /// otherwise the parent's value for a table key. A null request gives a null owner and a
        /// null code.
        /// </summary>
        public static string ShowReport(CalculationContext request)
        {
            new ReportWindow13(request != null ? request.Window : null, request == null ? null : request.Parent == null ? request.Argument : request.Parent.GetValue(StringTable.Get(-371555574)));
            return string.Empty;
        }

        /// <summary>
        /// Used by ShowReport. initialCode is assigned first so that InitializeEditors can seed the
        /// code field with it; Owner may be null when no request was given.
        /// </summary>
        public
        ReportWindow13(Window owner, string code)
        {
            initialCode = code;
            this.Owner = owner;
            this.InitializeComponent();
            InitializeEditors();
            Show();
        }

        /// <summary>
        /// Builds the default layout used by the field initializer. Row 999 lies far past the
        /// page-break threshold of 195 - 2 * 4 = 187, so the first break check in RunReport calls
        /// NewPage before any line is written. Page number 0 lets OnNewPage, which increments it,
        /// number the first page it handles 1.
        /// </summary>
        private static ReportLayout CreateLayout()
        {
            ReportLayout result = new ReportLayout
            {
                Row = 999
            };
            result.SetRowHeight(4);
            result.SetPageWidth(285);
            result.SetPageHeight(195);
            result.SetPageNumber(0);
            return result;
        }

        /// <summary>
        /// Wraps a name and a value in a query parameter; RunReport passes the code and the dates
        /// through it.
        /// </summary>
        private static QueryParameter CreateParameter(string name, string value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(name);
            parameter.SetValue(value);
            return parameter;
        }

        /// <summary>
        /// Returns a box spanning left to right and one row high, starting at the current
        /// layout.Row, so every cell lands on whatever row the cursor holds at call time. With Row
        /// 40 and row height 4, the box runs from 40 to 44.
        /// </summary>
        private CellBox CreateCell(double left, double right)
        {
            CellBox cell = new CellBox
            {
                Left = left,
                Top = layout.Row
            };
            double bottom = layout.Row + layout.GetRowHeight();
            cell.dbs(right);
            cell.dbt(bottom);
            return cell;
        }

        /// <summary>
        /// Appends a column header to the layout's current column list, drawn in textStyle.
        /// RunReport installs a fresh list with SetColumns and creates textStyle before calling
        /// this.
        /// </summary>
        private void AddColumn(double left, double right, string description, TextAlignment alignment)
        {
            ColumnDefinition column = new ColumnDefinition
            {
                Left = left
            };
            column.aiy(right);
            column.Desc = description;
            column.aiy(alignment);
            column.aix = textStyle;
            layout.GetColumns().Add(column);
        }

        /// <summary>
        /// Sets up the binding host that drives the form. Prepare is wired to LoadName and Save to
        /// RunReport, with runButton as the save button. It then registers three fields in order
        /// (code, start date, end date) and starts the host.
        /// </summary>
        private void InitializeEditors()
        {
            // The business year is read before the fields are created because both date defaults
            // are built by appending a table suffix to it.
            businessYear = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            bindingHost = new BindingHost(this)
            {
                TableName = string.Empty,
                Window = this,
                Prepare = new InitializeCallback(LoadName),
                Mode = EditMode.Report,
                Save = new SaveCallback(RunReport),
                StatusPanel = commandBar,
                SaveButton = runButton
            };
            // Code field: it starts at initialCode, is validated through the host's report
            // procedure, has F1 bound to helpButton to open the details dialog, and uses
            // nameTextBox as its companion display.
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371555396), initialCode, localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0,
                StringTable.Get(-371555434), new ValidationHandler(bindingHost.RunReportProcedure), titleLabel, codeTextBox, new System.Collections.Generic.List<KeyBinding>
                {
                    new KeyBinding
                    {
                        Key = Key.F1,
                        Button = helpButton,
                        Handler = new CommandHandler(bindingHost.ShowDetailsDialog)
                    }
                }, nameTextBox));
            // The start and end date fields share a label, a format and a validator, and differ
            // only in their default suffix and target text box.
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371588772), businessYear + StringTable.Get(-371588792),
                localizer.Translate(StringTable.Get(-371588802)), StringTable.Get(-371588832), 7, 0, StringTable.Get(-371588824), new ValidationHandler(bindingHost.cuw), dateLabel, startDateTextBox));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371588847), businessYear + StringTable.Get(-371588849),
                localizer.Translate(StringTable.Get(-371588802)), StringTable.Get(-371588832), 7, 0, StringTable.Get(-371588824), new ValidationHandler(bindingHost.cuw), dateLabel, endDateTextBox));
            bindingHost.Start();
        }

        /// <summary>
        /// Prepare callback: looks up the name that belongs to the typed code and shows it in
        /// nameTextBox; it returns true on every call.
        /// </summary>
        private bool LoadName()
        {
            nameTextBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), codeTextBox.Text, StringTable.Get(-371555588),
                null);
            return true;
        }

        /// <summary>
        /// Save callback that builds and shows the whole report. It returns false on every path;
        /// any exception is shown in an error dialog, and the wait cursor is cleared in finally.
        /// When the entries query has no first record, nothing is printed, no file is written and
        /// no message appears.
        /// </summary>
        private bool RunReport()
        {
            try
            {
                MyQuery entries;
                double balance;
                string line;
                BufferedFile exportFile = null;
                int left;
                int right;
                string fontName;
                double amount;
                MyQuery openingQuery;
                MyQuery columnQuery;
                double debitSum;
                double creditSum;
                SummaryRow subtitleRow;
                double openingBalance;
                // Reads the same setting that later becomes the page title.
                string companyName = queryService.SaveRecordFields(StringTable.Get(-371581646), null, null,
                    null);
                selectedName = nameTextBox.Text;
                string startDate;
                string endDate;
                bool saveToFile;
                string documentNumber = string.Empty;
                string groupKey = string.Empty;
                string fileName = string.Empty;
                string code = string.Empty;
                string outputFolder = string.Empty;
                // IsChecked is nullable; only an explicit true counts, so an indeterminate box
                // means false.
                if (saveToFileCheckBox.IsChecked == true)
                {
                    saveToFile = true;
                }
                else
                {
                    saveToFile = false;
                }

                if (currencyFormatCheckBox.IsChecked == true)
                {
                    currencyFormat = true;
                }
                else
                {
                    currencyFormat = false;
                }

                if (showBalanceCheckBox.IsChecked == true)
                {
                    showBalance = true;
                }
                else
                {
                    showBalance = false;
                }

                // The format is kept in a field so that OnNewPage formats its carried totals the
                // same way.
                string format;
                if (currencyFormat)
                {
                    format = StringTable.Get(-371550286);
                }
                else
                {
                    format = StringTable.Get(-371588379);
                }

                numberFormat = format;
                code = codeTextBox.Text;
                startDate = startDateTextBox.Text;
                endDate = endDateTextBox.Text;
                exportFile = null;
                // The output folder sits beside the running executable and is named from a table
                // prefix plus the company and selected names, made file-safe by ToFileName.
                outputFolder = Path.Combine(Path.GetDirectoryName(global::System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371532021) + formatter.ToFileName(companyName), formatter.ToFileName(selectedName)));
                printTime = DateTime.Now;
                double nextAmount;
                string exportPath;
                string entriesSql;
                string openingSql;
                string columnsSql;
                entriesSql = StringTable.Get(-371581660);
                openingSql = StringTable.Get(-371581816);
                columnsSql = StringTable.Get(-371580944);
                fontName = queryService.SaveRecordFields(StringTable.Get(-371588366), null, null, null);
                // Per-run state is reset here, so a second run from the same window starts with no
                // slots and puts the first slot at 85.
                debitTotalIndex = 0;
                creditTotalIndex = 0;
                columnCount = 0;
                nextColumnPosition = 85;
                // Resetting Row to 999 and the page number to 0 makes the next run's first break
                // check open a fresh page.
                layout.Row = 999;
                layout.SetPageNumber(0);
                // The entries query takes the code and both dates; it stays open and is walked
                // record by record until Status turns false.
                entries = connection.AddQuery(entriesSql, new global::System.Collections.Generic.List<QueryParameter>
                {
                    CreateParameter(StringTable.Get(-371588322), code),
                    CreateParameter(StringTable.Get(-371588352), startDate),
                    CreateParameter(StringTable.Get(-371588352), endDate)
                }, true);
                // Everything below runs only when a first entry record exists.
                if (entries.Status)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    // The column query has no parameters; each row it returns becomes one amount
                    // slot.
                    columnQuery = connection.AddQuery(columnsSql, new global::System.Collections.Generic.List<QueryParameter>(), true);
                    while (columnQuery.Status)
                    {
                        columnData[0, columnCount] = formatter.ParseNumber(columnQuery.FieldGet(StringTable.Get(-371580988)));
                        columnData[1, columnCount] = 0.0;
                        // The flag is 1 when a field equals one table string and 0 otherwise; it
                        // decides whether amounts in this slot add to or subtract from the
                        // balance.
                        columnData[2, columnCount] = ((!(columnQuery.FieldGet(StringTable.Get(-371581002)) == StringTable.Get(-371581000))) ? 0 : 1);
                        columnTitles[columnCount] = columnQuery.FieldGet(StringTable.Get(-371581024)).Trim();
                        columnTitles[columnCount].PadLeft(12, ' ');
                        columnPositions[columnCount] = nextColumnPosition;
                        // If two rows match the same marker, the later one wins because the index
                        // is overwritten.
                        if (columnQuery.FieldGet(StringTable.Get(-371580988)) == StringTable.Get(-371581038))
                        {
                            debitTotalIndex = columnCount;
                        }

                        if (columnQuery.FieldGet(StringTable.Get(-371580988)) == StringTable.Get(-371581029))
                        {
                            creditTotalIndex = columnCount;
                        }

                        // Each slot is 14 wide, so slot n begins at 85 + 14n, matching the header
                        // loop below, which also starts at 85.
                        nextColumnPosition += 14;
                        columnCount++;
                        columnQuery.Skip();
                    }

                    columnQuery.FreeQuery();
                    if (saveToFile)
                    {
                        // The export file name combines the selected name, the company name and
                        // both dates, and the file goes in the same output folder as the report.
                        fileName = string.Format(StringTable.Get(-371581056), formatter.ToFileName(selectedName), formatter.ToFileName(companyName), startDate, endDate);
                        fileName = Path.Combine(outputFolder, fileName);
                        exportFile = new BufferedFile(fileName, 512);
                        // saveToFile is overwritten with the result of the Create-mode call. On
                        // false, the file object is handed to the parameterless ald call and
                        // exportFile becomes null, so every later export step is skipped while the
                        // report still prints.
                        saveToFile = exportFile.ald(FileMode.Create);
                        if (saveToFile)
                        {
                            // Header line, written once before any data line.
                            line = StringTable.Get(-371581082);
                            exportFile.ald(line, 0, line.Length);
                        }
                        else
                        {
                            exportFile.ald();
                            exportFile = null;
                        }
                    }

                    // PageWriter gets OnNewPage as its page callback, landscape orientation and
                    // the layout width. Its file name is the selected name, company, start and end
                    // joined by a table separator, plus a timestamp only when the secondary combo
                    // matches a table value, plus an extension from the primary combo in lower
                    // case. The primary combo value also chooses ShowMode.
                    pageWriter = new PageWriter(this, companyName, ReportKind.List, FontUnit.Millimeter, OnNewPage, PageSetting.Landscape, ((string) optionsPanel.PrimaryCombo.SelectedValue == StringTable.Get(-371548732)) ? ShowMode.Alternative : ShowMode.Default, layout.GetPageWidth(), outputFolder, formatter.ToFileName(selectedName) + StringTable.Get(-371548739) + formatter.ToFileName(companyName) + StringTable.Get(-371548739) + startDate + StringTable.Get(-371548739) + endDate + (((string) optionsPanel.SecondaryCombo.SelectedValue == StringTable.Get(-371548763)) ? StringTable.Get(-371548739) + formatter.blj(DateTime.Now) : string.Empty) + StringTable.Get(-371552548) + ((string) optionsPanel.PrimaryCombo.SelectedValue).ToLower());
                    // All four styles share one font name from the settings: the title is bold at
                    // 14, and text, total (bold) and subtitle are at 7. The third CreateFont
                    // argument follows each style's bold flag.
                    titleStyle = new TextStyle
                    {
                        Name = fontName,
                        Family = new FontFamily(fontName)
                    };
                    titleStyle.SetBold(true);
                    titleStyle.SetItalic(false);
                    titleStyle.SetUnderline(false);
                    titleStyle.Size = pageWriter.ToFontSize(14);
                    titleStyle.Font = pageWriter.CreateFont(fontName, false, true, false);
                    textStyle = new TextStyle
                    {
                        Name = fontName,
                        Family = new FontFamily(fontName)
                    };
                    textStyle.SetBold(false);
                    textStyle.SetItalic(false);
                    textStyle.SetUnderline(false);
                    textStyle.Size = pageWriter.ToFontSize(7);
                    textStyle.Font = pageWriter.CreateFont(fontName, false, false, false);
                    totalStyle = new TextStyle
                    {
                        Name = fontName,
                        Family = new FontFamily(fontName)
                    };
                    totalStyle.SetBold(true);
                    totalStyle.SetItalic(false);
                    totalStyle.SetUnderline(false);
                    totalStyle.Size = pageWriter.ToFontSize(7);
                    totalStyle.Font = pageWriter.CreateFont(fontName, false, true, false);
                    subtitleStyle = new TextStyle
                    {
                        Name = fontName,
                        Family = new FontFamily(fontName)
                    };
                    subtitleStyle.SetBold(false);
                    subtitleStyle.SetItalic(false);
                    subtitleStyle.SetUnderline(false);
                    subtitleStyle.Size = pageWriter.ToFontSize(7);
                    subtitleStyle.Font = pageWriter.CreateFont(fontName, false, false, false);
                    // Row and page number are reset again after the writer exists, so the first
                    // break check in the entries loop starts page 1.
                    layout.Row = 999;
                    layout.SetPageNumber(0);
                    // The header shows the company setting as title, the business year as period
                    // and the selected name as the company line. The footer starts as the print
                    // time, but OnNewPage replaces it with the page text.
                    layout.SetTitle(queryService.SaveRecordFields(StringTable.Get(-371581646), null, null, null));
                    layout.SetPeriod(businessYear);
                    layout.SetCompany(selectedName);
                    layout.SetExtraText(string.Empty);
                    layout.SetFooter(formatter.ToDateText(printTime));
                    layout.TitleStyle = titleStyle;
                    layout.HeaderStyle = totalStyle;
                    layout.SmallStyle = subtitleStyle;
                    // Fresh column list: four fixed text columns spanning 1 to 84, then one
                    // right-aligned column per slot.
                    layout.SetColumns(new System.Collections.Generic.List<ColumnDefinition>());
                    AddColumn(1.0, 10.0, localizer.Translate(StringTable.Get(-371588400)), TextAlignment.Left);
                    AddColumn(11.0, 24.0, localizer.Translate(StringTable.Get(-371588416)), TextAlignment.Left);
                    AddColumn(25.0, 44.0, localizer.Translate(StringTable.Get(-371588432)), TextAlignment.Left);
                    AddColumn(45.0, 84.0, localizer.Translate(StringTable.Get(-371588448)), TextAlignment.Left);
                    // Header columns reuse the slot geometry, slot i running from 85 + 14i to 98 +
                    // 14i. With 3 slots the loop ends with left 127 and right 140, which is where
                    // the balance column goes.
                    left = 85;
                    right = left + 13;
                    columnIndex = 0;
                    while (columnIndex < columnCount)
                    {
                        AddColumn(left, right, columnTitles[columnIndex], TextAlignment.Right);
                        left += 14;
                        right += 14;
                        columnIndex++;
                    }

                    if (showBalance)
                    {
                        AddColumn(left, right, localizer.Translate(StringTable.Get(-371581151)), TextAlignment.Right);
                    }

                    // One summary line: a translated label plus the start and end dates, centred
                    // from 1 to width - 1 = 284, with line index 0 because the count was just
                    // reset.
                    layout.SetLineCount(0);
                    layout.SetSummaryRows(new System.Collections.Generic.List<SummaryRow>());
                    subtitleRow = new SummaryRow();
                    subtitleRow.Desc = localizer.Translate(StringTable.Get(-371588802)) + StringTable.Get(-371548970) + startDateTextBox.Text + StringTable.Get(-371548739) + endDateTextBox.Text;
                    subtitleRow.atg(TextAlignment.Center);
                    subtitleRow.Left = 1.0;
                    double subtitleRight = layout.GetPageWidth() - 1;
                    subtitleRow.atg(subtitleRight);
                    subtitleRow.atf = subtitleStyle;
                    int subtitleIndex = layout.GetLineCount();
                    layout.SetLineCount(subtitleIndex + 1);
                    subtitleRow.atg(subtitleIndex);
                    layout.GetSummaryRows().Add(subtitleRow);
                    // debitSum and creditSum count only the period's entries, while balance and
                    // openingBalance are built from the opening amounts first.
                    openingBalance = 0.0;
                    debitSum = 0.0;
                    creditSum = 0.0;
                    balance = 0.0;
                    // The opening query takes the code and the start date only.
                    openingQuery = connection.AddQuery(openingSql, new global::System.Collections.Generic.List<QueryParameter>
                    {
                        CreateParameter(StringTable.Get(-371588322), code),
                        CreateParameter(StringTable.Get(-371588352), startDate)
                    }, true);
                    // Each opening row is added to the first slot whose code matches, then signed
                    // into balance and openingBalance by that slot's flag; rows that match no slot
                    // are ignored. Example: a row of 100 in a slot with flag 0 gives a balance of
                    // -100 and an openingBalance of -100.
                    while (openingQuery.Status)
                    {
                        columnIndex = 0;
                        while (columnIndex < columnCount)
                        {
                            if (columnData[0, columnIndex] == openingQuery.FieldGetDouble(StringTable.Get(-371581165)))
                            {
                                columnData[1, columnIndex] += openingQuery.FieldGetDouble(StringTable.Get(-371581179));
                                if (columnData[2, columnIndex] == 1.0)
                                {
                                    balance += openingQuery.FieldGetDouble(StringTable.Get(-371581179));
                                    openingBalance += openingQuery.FieldGetDouble(StringTable.Get(-371581179));
                                    break;
                                }

                                balance -= openingQuery.FieldGetDouble(StringTable.Get(-371581179));
                                openingBalance -= openingQuery.FieldGetDouble(StringTable.Get(-371581179));
                                break;
                            }

                            columnIndex++;
                        }

                        openingQuery.Skip();
                    }

                    openingQuery.FreeQuery();
                    // The outer loop forms groups of consecutive entry records that share the
                    // value of the key field.
                    while (entries.Status)
                    {
                        groupKey = entries.FieldGet(StringTable.Get(-371588352));
                        for (columnIndex = 0; columnIndex < columnCount; columnIndex++)
                        {
                            groupTotals[columnIndex] = 0.0;
                        }

                        // Records are consumed while the key stays the same and endDate does not
                        // sort before it, using culture-sensitive string comparison.
                        while (entries.Status && groupKey == entries.FieldGet(StringTable.Get(-371588352)) &&
                               endDate.CompareTo(entries.FieldGet(StringTable.Get(-371588352))) >= 0)
                        {
                            // Break check before each line: the cursor must leave room for two
                            // more rows, so a Row above 187 starts a new page.
                            if (layout.Row > layout.GetPageHeight() - (layout.GetRowHeight() * 2))
                            {
                                pageWriter.NewPage();
                            }

                            // When a field equals one table string, this record and the next are
                            // printed on one line, each amount under its own slot and their sum in
                            // a total column.
                            if (entries.FieldGet(StringTable.Get(-371581175)) == StringTable.Get(-371548322))
                            {
                                documentNumber = entries.FieldGet(StringTable.Get(-371581450));
                                pageWriter.WriteText(CreateCell(1.0, 10.0), documentNumber, textStyle, Color.FromRgb(0, 0, 0),
                                    TextAlignment.Left);
                                pageWriter.WriteText(CreateCell(11.0, 24.0), formatter.ToDateText(entries.FieldGetDate(StringTable.Get(-371581448))), textStyle,
                                    Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                pageWriter.WriteText(CreateCell(25.0, 44.0), entries.FieldGet(StringTable.Get(-371581462)), textStyle, Color.FromRgb(0, 0, 0),
                                    TextAlignment.Left);
                                pageWriter.WriteText(CreateCell(45.0, 89.0), entries.FieldGet(StringTable.Get(-371581476)), textStyle, Color.FromRgb(0, 0, 0),
                                    TextAlignment.Left);
                                // For the first record, find the slot by code and add the amount
                                // to the cumulative and group totals; the slot's flag picks the
                                // sign for balance and whether debitSum or creditSum grows.
                                amount = 0.0;
                                for (columnIndex = 0; columnIndex < columnCount; columnIndex++)
                                {
                                    if (columnData[0, columnIndex] == entries.FieldGetDouble(StringTable.Get(-371581165)))
                                    {
                                        columnData[1, columnIndex] += entries.FieldGetDouble(StringTable.Get(-371588590));
                                        groupTotals[columnIndex] += entries.FieldGetDouble(StringTable.Get(-371588590));
                                        amount = entries.FieldGetDouble(StringTable.Get(-371588590));
                                        if (columnData[2, columnIndex] == 1.0)
                                        {
                                            balance += entries.FieldGetDouble(StringTable.Get(-371588590));
                                            debitSum += entries.FieldGetDouble(StringTable.Get(-371588590));
                                            break;
                                        }

                                        balance -= entries.FieldGetDouble(StringTable.Get(-371588590));
                                        creditSum += entries.FieldGetDouble(StringTable.Get(-371588590));
                                        break;
                                    }
                                }

                                // After the loop, columnIndex is the matched slot, so the amount
                                // lands under its own column.
                                pageWriter.WriteText(CreateCell(columnPositions[columnIndex], columnPositions[columnIndex] + 13),
                                    entries.FieldGetDouble(StringTable.Get(-371588590)).ToString(numberFormat), textStyle,
                                    Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                nextAmount = 0.0;
                                // Moves to the second record of the pair without rechecking the
                                // group key or the end-date condition; its amount is matched and
                                // accumulated the same way.
                                entries.Skip();
                                for (columnIndex = 0; columnIndex < columnCount; columnIndex++)
                                {
                                    if (columnData[0, columnIndex] == entries.FieldGetDouble(StringTable.Get(-371581165)))
                                    {
                                        columnData[1, columnIndex] += entries.FieldGetDouble(StringTable.Get(-371588590));
                                        groupTotals[columnIndex] += entries.FieldGetDouble(StringTable.Get(-371588590));
                                        nextAmount = entries.FieldGetDouble(StringTable.Get(-371588590));
                                        if (columnData[2, columnIndex] == 1.0)
                                        {
                                            balance += entries.FieldGetDouble(StringTable.Get(-371588590));
                                            debitSum += entries.FieldGetDouble(StringTable.Get(-371588590));
                                            break;
                                        }

                                        balance -= entries.FieldGetDouble(StringTable.Get(-371588590));
                                        creditSum += entries.FieldGetDouble(StringTable.Get(-371588590));
                                        break;
                                    }
                                }

                                // Example: amounts of 50 and 30 give a pair sum of 80, which is
                                // written in the total column.
                                amount += nextAmount;
                                // The export line uses the second record's date and text fields
                                // with the document number saved from the first. The sum goes in
                                // the fifth or sixth place depending on a type field, the other
                                // place gets a table placeholder, and the running balance comes
                                // last.
                                if (exportFile != null)
                                {
                                    line = string.Format(StringTable.Get(-371581189), new object[]
                                    {
                                        documentNumber, formatter.ToDateText(entries.FieldGetDate(StringTable.Get(-371581448))),
                                        entries.FieldGet(StringTable.Get(-371581462)), entries.FieldGet(StringTable.Get(-371581476)),
                                        (!(entries.FieldGet(StringTable.Get(-371581557)) == StringTable.Get(-371539228)))
                                            ? StringTable.Get(-371550229)
                                            : formatter.FormatValue(amount, 2),
                                        (!(entries.FieldGet(StringTable.Get(-371581557)) == StringTable.Get(-371532449)))
                                            ? StringTable.Get(-371550229)
                                            : formatter.FormatValue(amount, 2),
                                        formatter.FormatValue(balance, 2)
                                    });
                                    exportFile.ald(line, 0, line.Length);
                                }

                                // The second amount goes under the second record's slot, on the
                                // same row, since this branch does not advance Row.
                                pageWriter.WriteText(CreateCell(columnPositions[columnIndex], columnPositions[columnIndex] + 13),
                                    entries.FieldGetDouble(StringTable.Get(-371588590)).ToString(numberFormat), textStyle,
                                    Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                // The pair's sum goes under the debit total slot when the matched
                                // slot's flag is 1, and under the credit total slot otherwise.
                                left = columnPositions[(columnData[2, columnIndex] == 1.0) ? debitTotalIndex : creditTotalIndex];
                                right = columnPositions[(columnData[2, columnIndex] == 1.0) ? debitTotalIndex : creditTotalIndex] + 13;
                                pageWriter.WriteText(CreateCell(left, right), amount.ToString(numberFormat), textStyle, Color.FromRgb(0, 0, 0),
                                    TextAlignment.Right);
                                // The balance sits one slot right of the credit total slot and is
                                // red when zero or negative: 0 prints in red, 0.01 in black.
                                if (showBalance)
                                {
                                    left = columnPositions[creditTotalIndex] + 14;
                                    right = columnPositions[creditTotalIndex] + 14 + 13;
                                    pageWriter.WriteText(CreateCell(left, right), balance.ToString(numberFormat), textStyle,
                                        (balance > 0.0)
                                            ? Color.FromRgb(0, 0, 0)
                                            : Color.FromRgb((byte) byte.MaxValue, 0, 0),
                                        TextAlignment.Right);
                                }
                            }
                            else
                            {
                                // Single-record line: the row is advanced first, then the same
                                // cells are written for one record.
                                layout.Row += layout.GetRowHeight();
                                documentNumber = entries.FieldGet(StringTable.Get(-371581450));
                                pageWriter.WriteText(CreateCell(1.0, 10.0), entries.FieldGet(StringTable.Get(-371581450)), textStyle,
                                    Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                pageWriter.WriteText(CreateCell(11.0, 24.0), formatter.ToDateText(entries.FieldGetDate(StringTable.Get(-371581448))), textStyle,
                                    Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                pageWriter.WriteText(CreateCell(24.0, 44.0), entries.FieldGet(StringTable.Get(-371581462)), textStyle,
                                    Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                pageWriter.WriteText(CreateCell(45.0, 84.0), entries.FieldGet(StringTable.Get(-371581476)), textStyle,
                                    Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                // Same matching as the paired branch; amount stays 0 when no slot
                                // matches.
                                amount = 0.0;
                                for (columnIndex = 0; columnIndex < columnCount; columnIndex++)
                                {
                                    if (columnData[0, columnIndex] == entries.FieldGetDouble(StringTable.Get(-371581165)))
                                    {
                                        columnData[1, columnIndex] += entries.FieldGetDouble(StringTable.Get(-371588590));
                                        groupTotals[columnIndex] += entries.FieldGetDouble(StringTable.Get(-371588590));
                                        if (columnData[2, columnIndex] == 1.0)
                                        {
                                            balance += entries.FieldGetDouble(StringTable.Get(-371588590));
                                            debitSum += entries.FieldGetDouble(StringTable.Get(-371588590));
                                        }
                                        else
                                        {
                                            balance -= entries.FieldGetDouble(StringTable.Get(-371588590));
                                            creditSum += entries.FieldGetDouble(StringTable.Get(-371588590));
                                        }

                                        amount = entries.FieldGetDouble(StringTable.Get(-371588590));
                                        break;
                                    }
                                }

                                // The export line for a single record takes the document number
                                // from this record.
                                if (exportFile != null)
                                {
                                    line = string.Format(StringTable.Get(-371581189), new object[]
                                    {
                                        entries.FieldGet(StringTable.Get(-371581450)), formatter.ToDateText(entries.FieldGetDate(StringTable.Get(-371581448))),
                                        entries.FieldGet(StringTable.Get(-371581462)), entries.FieldGet(StringTable.Get(-371581476)),
                                        (!(entries.FieldGet(StringTable.Get(-371581557)) == StringTable.Get(-371539228)))
                                            ? StringTable.Get(-371550229)
                                            : formatter.FormatValue(amount, 2),
                                        (!(entries.FieldGet(StringTable.Get(-371581557)) == StringTable.Get(-371532449)))
                                            ? StringTable.Get(-371550229)
                                            : formatter.FormatValue(amount, 2),
                                        formatter.FormatValue(balance, 2)
                                    });
                                    exportFile.ald(line, 0, line.Length);
                                }

                                pageWriter.WriteText(CreateCell(columnPositions[columnIndex], columnPositions[columnIndex] + 13),
                                    entries.FieldGetDouble(StringTable.Get(-371588590)).ToString(numberFormat), textStyle,
                                    Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                left = columnPositions[(columnData[2, columnIndex] == 1.0) ? debitTotalIndex : creditTotalIndex];
                                right = columnPositions[(columnData[2, columnIndex] == 1.0) ? debitTotalIndex : creditTotalIndex] + 13;
                                pageWriter.WriteText(CreateCell(left, right), amount.ToString(numberFormat), textStyle, Color.FromRgb(0, 0, 0),
                                    TextAlignment.Right);
                                if (showBalance)
                                {
                                    left = columnPositions[creditTotalIndex] + 14;
                                    right = columnPositions[creditTotalIndex] + 14 + 13;
                                    pageWriter.WriteText(CreateCell(left, right), balance.ToString(numberFormat), textStyle,
                                        (balance > 0.0)
                                            ? Color.FromRgb(0, 0, 0)
                                            : Color.FromRgb((byte) byte.MaxValue, 0, 0),
                                        TextAlignment.Right);
                                }
                            }

                            // Advances past the line just written; in the paired branch this moves
                            // past the second record.
                            entries.Skip();
                        }

                        // Group footer: move down a row, check for a page break, draw a rule, then
                        // print the group label with the key.
                        layout.Row += layout.GetRowHeight();
                        if (layout.Row > layout.GetPageHeight() - (layout.GetRowHeight() * 2))
                        {
                            pageWriter.NewPage();
                        }

                        pageWriter.DrawBox(0.0, layout.Row, layout.GetPageWidth(), layout.Row, Color.FromRgb(0, 0, 0), 1);
                        pageWriter.WriteText(CreateCell(1.0, 85.0), string.Format(localizer.Translate(StringTable.Get(-371581247)), groupKey), totalStyle, Color.FromRgb(0, 0, 0),
                            TextAlignment.Left);
                        // The total slots are recomputed rather than accumulated: the debit total
                        // is the sum of the slots before debitTotalIndex, and the credit total the
                        // sum of the slots strictly between the two. With indexes 2 and 5, these
                        // are slots 0+1 and 3+4.
                        groupTotals[debitTotalIndex] = 0.0;
                        groupTotals[creditTotalIndex] = 0.0;
                        for (columnIndex = 0; columnIndex < debitTotalIndex; columnIndex++)
                        {
                            groupTotals[debitTotalIndex] += groupTotals[columnIndex];
                        }

                        for (columnIndex = debitTotalIndex + 1; columnIndex < creditTotalIndex; columnIndex++)
                        {
                            groupTotals[creditTotalIndex] += groupTotals[columnIndex];
                        }

                        // Only positive totals are printed, so zero and negative slots leave blank
                        // cells.
                        for (columnIndex = 0; columnIndex < columnCount; columnIndex++)
                        {
                            if (groupTotals[columnIndex] > 0.0)
                            {
                                left = columnPositions[columnIndex];
                                right = columnPositions[columnIndex] + 13;
                                pageWriter.WriteText(CreateCell(left, right), groupTotals[columnIndex].ToString(numberFormat), totalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            }
                        }

                        layout.Row += layout.GetRowHeight();
                        if (layout.Row > layout.GetPageHeight() - (layout.GetRowHeight() * 2))
                        {
                            pageWriter.NewPage();
                        }

                        // The second footer line shows the cumulative totals in columnData row 1,
                        // which include the opening amounts, labelled with the start date and the
                        // key.
                        layout.Row += layout.GetRowHeight();
                        pageWriter.WriteText(CreateCell(1.0, 85.0), string.Format(localizer.Translate(StringTable.Get(-371581247)), startDate + StringTable.Get(-371548739) + groupKey), totalStyle,
                            Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // Same recomputation as in OnNewPage, so the carried totals in the next
                        // page header match this line.
                        columnData[1, debitTotalIndex] = 0.0;
                        columnData[1, creditTotalIndex] = 0.0;
                        for (columnIndex = 0; columnIndex < debitTotalIndex; columnIndex++)
                        {
                            columnData[1, debitTotalIndex] += columnData[1, columnIndex];
                        }

                        for (columnIndex = debitTotalIndex + 1; columnIndex < creditTotalIndex; columnIndex++)
                        {
                            columnData[1, creditTotalIndex] += columnData[1, columnIndex];
                        }

                        for (columnIndex = 0; columnIndex < columnCount; columnIndex++)
                        {
                            if (columnData[1, columnIndex] > 0.0)
                            {
                                left = columnPositions[columnIndex];
                                right = columnPositions[columnIndex] + 13;
                                pageWriter.WriteText(CreateCell(left, right), columnData[1, columnIndex].ToString(numberFormat), totalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            }
                        }

                        layout.Row += layout.GetRowHeight();
                        pageWriter.DrawBox(0.0, layout.Row, layout.GetPageWidth(), layout.Row, Color.FromRgb(0, 0, 0), 1);
                    }

                    // Three summary lines after all groups: the period debit and credit sums, the
                    // opening balance, then the closing balance. These values swap '.' for the
                    // culture's currency decimal separator, unlike the per-line values.
                    if (exportFile != null)
                    {
                        line = string.Format(StringTable.Get(-371581189), new object[]
                        {
                            string.Empty, string.Empty, string.Empty,
                            localizer.Translate(StringTable.Get(-371581263)),
                            formatter.FormatValue(debitSum, 2).Replace('.', numberFormatInfo.CurrencyDecimalSeparator[0]),
                            formatter.FormatValue(creditSum, 2).Replace('.', numberFormatInfo.CurrencyDecimalSeparator[0]), string.Empty
                        });
                        exportFile.ald(line, 0, line.Length);
                        line = string.Format(StringTable.Get(-371581189), new object[]
                        {
                            string.Empty, string.Empty, string.Empty,
                            localizer.Translate(StringTable.Get(-371581280)),
                            formatter.FormatValue(openingBalance, 2).Replace('.', numberFormatInfo.CurrencyDecimalSeparator[0]), string.Empty,
                            string.Empty
                        });
                        exportFile.ald(line, 0, line.Length);
                        line = string.Format(StringTable.Get(-371581189), new object[]
                        {
                            string.Empty, string.Empty, string.Empty,
                            localizer.Translate(StringTable.Get(-371581296)), string.Empty,
                            formatter.FormatValue(balance, 2).Replace('.', numberFormatInfo.CurrencyDecimalSeparator[0]), string.Empty
                        });
                        exportFile.ald(line, 0, line.Length);
                    }

                    // Pages are closed, numbered and saved in that order; the viewer opens only
                    // when at least one page exists.
                    pageWriter.ClosePage();
                    pageWriter.NumberPages();
                    pageWriter.Save();
                    if (pageWriter.PageCount() > 0)
                    {
                        pageWriter.Show(false);
                    }

                    // The export path is read before the parameterless ald call. If the user
                    // answers yes, the file is launched through the shell, so the default program
                    // for its type opens it.
                    if (exportFile != null)
                    {
                        exportPath = exportFile.ntz();
                        exportFile.ald();
                        exportFile = null;
                        if (DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371549691)),
                            string.Format(localizer.Translate(StringTable.Get(-371581309)), exportPath), MessageKind.Question))
                        {
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(exportPath) { UseShellExecute = true });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the run here, and its message is shown in an error dialog.
                DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
            }
            finally
            {
                // Clears the wait cursor on every path, including when it was never set.
                Mouse.OverrideCursor = null;
            }

            return false;
        }

        /// <summary>
        /// Page callback: bumps the page number, sets the footer to the page text and draws the
        /// header, then prints a carried-forward line of the cumulative totals. It recomputes the
        /// two total slots from the other slots as the group footer does; when showBalance is on,
        /// the balance is the debit total minus the credit total.
        /// </summary>
        private void OnNewPage()
        {
            double balance = 0.0;
            int left, right;
            int lastPosition = 0;
            layout.SetPageNumber(layout.GetPageNumber() + 1);
            layout.SetFooter(layout.GetPageNumber().ToString() + StringTable.Get(-371552548) + localizer.Translate(StringTable.Get(-371548228)));
            pageWriter.DrawHeader(layout);
            columnData[1, debitTotalIndex] = 0.0;
            columnData[1, creditTotalIndex] = 0.0;
            for (columnIndex = 0; columnIndex < debitTotalIndex; columnIndex++)
            {
                columnData[1, debitTotalIndex] += columnData[1, columnIndex];
            }

            if (showBalance)
            {
                balance = columnData[1, debitTotalIndex];
            }

            for (columnIndex = debitTotalIndex + 1; columnIndex < creditTotalIndex; columnIndex++)
            {
                columnData[1, creditTotalIndex] += columnData[1, columnIndex];
            }

            if (showBalance)
            {
                balance -= columnData[1, creditTotalIndex];
            }

            pageWriter.WriteText(CreateCell(1.0, layout.GetPageWidth() - 1), localizer.Translate(StringTable.Get(-371581326)), textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
            layout.Row += layout.GetRowHeight();
            // lastPosition ends as the left edge of the last slot, so the balance goes one slot
            // further right: with 3 slots that is 85 + 28 + 14 = 127, or 14 when there are no
            // slots.
            for (columnIndex = 0; columnIndex < columnCount; columnIndex++)
            {
                if (columnData[1, columnIndex] > 0.0)
                {
                    left = columnPositions[columnIndex];
                    right = columnPositions[columnIndex] + 13;
                    pageWriter.WriteText(CreateCell(left, right), columnData[1, columnIndex].ToString(numberFormat), textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                }

                lastPosition = columnPositions[columnIndex];
            }

            // The carried balance prints only when positive, so a zero or negative balance leaves
            // this cell empty.
            if (showBalance && balance > 0.0)
            {
                left = lastPosition + 14;
                right = lastPosition + 14 + 13;
                pageWriter.WriteText(CreateCell(left, right), balance.ToString(numberFormat), textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            }

            // The rule is drawn one row down, then the cursor steps back, leaving Row on the
            // totals row; a single-record line, which advances first, then falls just below the
            // rule.
            layout.Row += layout.GetRowHeight();
            pageWriter.DrawBox(0.0, layout.Row, layout.GetPageWidth(), layout.Row, Color.FromRgb(0, 0, 0), 1);
            layout.Row -= layout.GetRowHeight();
        }
    }
}
