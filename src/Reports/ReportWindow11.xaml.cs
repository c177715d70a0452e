/*
 * Prints a landscape ledger-style report: for each account and group row set returned by a list
 * query, it prints the account title, then opening figures, then one line per movement with two
 * running balances. The constructor builds six input fields on a BindingHost controller, then
 * calls Start. The controller calls OnInitialShowingEvent as its Prepare step and RunReport as its
 * Save step. RunReport creates the PageWriter and the styles before any drawing, because
 * CreateStyle and PrintPageHeader both use the writer. The shared layout object carries the
 * current row, page number and columns between RunReport, the drawing helpers and the page header
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Reports {
    public sealed partial class ReportWindow11 : BaseWindow {
        readonly Formatter formatter = new Formatter();
        readonly CodeValidator validator = new CodeValidator();
        /// <summary>
        /// Cast from a global object. Every query in RunReport, including the optional HTML export,
        /// is issued through this connection.
        /// </summary>
        readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        string windowName = string.Empty;
        string windowId = string.Empty;
        /// <summary>
        /// Set only by the first constructor.
        /// </summary>
        int turn = 0;
        BindingHost controller = null;
        readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        readonly QueryService queryService = new QueryService();
        PageWriter writer = null;
        TextStyle titleStyle = null;
        TextStyle textStyle = null;
        TextStyle boldStyle = null;
        TextStyle smallStyle = null;
        string periodText = string.Empty;
        string selectedName = string.Empty;
        /// <summary>
        /// Initialized through a static method because a field initializer cannot call instance
        /// members. RunReport resets Row and the page number on each run, but keeps the page size
        /// and row height set here.
        /// </summary>
        readonly ReportLayout layout = CreateLayout();
        /// <summary>
        /// Readonly and assigned only in the second constructor. InitializeFields passes it as the
        /// default value of the first input field, so it stays empty when the first constructor is
        /// used.
        /// </summary>
        readonly string englishWord = string.Empty;

        /// <summary>
        /// The new window shows itself from its constructor, so the instance is discarded and an
        /// empty string is always returned.
        /// </summary>
        public static string CreateFromArgs(CalculationContext process) {
            _ = new ReportWindow11(process.Window, process.Argument);
            return string.Empty;
        }

        /// <summary>
        /// Sets Owner to the application's main window after InitializeComponent. It then stores
        /// the caller's name, id and turn before the fields are built and the window is shown.
        /// </summary>
        public ReportWindow11(string PreWinName, string PreWinId, string TitleBarId, string BackStageId, int PreTurno) {
            InitializeComponent();
            Owner = System.Windows.Application.Current.MainWindow;
            windowName = PreWinName;
            windowId = PreWinId;
            turn = PreTurno;
            InitializeFields();
            Show();
        }

        /// <summary>
        /// Stores englishWord before InitializeFields runs, because InitializeFields reads it as
        /// the first field's default value.
        /// </summary>
        public ReportWindow11(Window PreWin, string englishWord) {
            this.englishWord = englishWord;
            Owner = PreWin;
            InitializeComponent();
            InitializeFields();
            Show();
        }

        static ReportLayout CreateLayout() {
            // Row starts at 999, well below the printable height (195 - 4 = 191), so the first
            // EnsureRoom call always starts a new page. Sizes are in the units the writer is later
            // given (millimetres). A page of 285 leaves room for the last column, which ends at
            // 284.
            ReportLayout result = new ReportLayout() { Row = 999 };
            result.SetRowHeight(4);
            result.SetPageWidth(285);
            result.SetPageHeight(195);
            result.SetPageNumber(0);
            return result;
        }

        void InitializeFields() {
            // The returned text is parsed as a year to build the default date range. A value
            // outside 1 to 9999 makes the DateTime constructor throw here.
            periodText = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            DateTime yearStart = new DateTime(formatter.ToInt(periodText), 1, 1);
            DateTime yearEnd = new DateTime(formatter.ToInt(periodText), 12, 31);

            // Prepare and Save tie the controller's lifecycle to this window:
            // OnInitialShowingEvent runs on the initial showing, and RunReport runs when runButton
            // is pressed.
            controller = new BindingHost(this) {
                TableName = string.Empty,
                Window = this,
                Prepare = new InitializeCallback(OnInitialShowingEvent),
                Mode = EditMode.Print,
                Save = new SaveCallback(RunReport),
                StatusPanel = previewPanel,
                SaveButton = runButton
            };

            // Field keys given to CreateField are the names RunReport later uses with
            // controller.GetDate, so the two date keys must stay identical in both places. Each
            // field pairs a label and an input box with an F1 binding; the two filter fields share
            // filterLabel, and the two date fields share rangeLabel.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371555396), englishWord, localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434),
                new ValidationHandler(controller.LookupAndFill), yearLabel, yearBox,
                new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Button = yearHelpButton, Handler = new CommandHandler(controller.ShowDetailsDialog) } }, yearValueBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371555462), string.Empty, localizer.Translate(StringTable.Get(-371555462)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434),
                new ValidationHandler(controller.CheckPageCode), startLabel, startBox,
                new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Button = startHelpButton, Handler = new CommandHandler(controller.AddEntryWithSecondary) } }, filterBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371585857), StringTable.Get(-371548398), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425),
                new ValidationHandler(controller.cuv), filterLabel, filterNameBox,
                new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Button = filterNameHelpButton, Handler = new CommandHandler(controller.ReviewRecord) } }, (TextBox)null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371585891), StringTable.Get(-371548464), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425),
                new ValidationHandler(controller.cuv), filterLabel, filterValueBox,
                new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Button = filterValueHelpButton, Handler = new CommandHandler(controller.ApproveRecord) } }, (TextBox)null));
            // The date fields default to the first and last day of the parsed year, for example 1
            // January 2024 and 31 December 2024. Their F1 bindings open a calendar and have no
            // help button.
            controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371555520), yearStart, localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539),
                new ValidationHandler(controller.ValidateDate), rangeLabel, rangeStartBox,
                new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = new CommandHandler(controller.ShowCalendar) } }, (TextBox)null));
            controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371555566), yearEnd, localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539),
                new ValidationHandler(controller.ValidateDate), rangeLabel, rangeEndBox,
                new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = new CommandHandler(controller.ShowCalendar) } }, (TextBox)null));
            // Called only after all six fields are added, so the controller starts with the
            // complete field list.
            controller.Start();
        }

        bool OnInitialShowingEvent() {
            // Fills the read-only name box by looking up the current year code. RunReport later
            // copies this box into selectedName for titles and file names.
            yearValueBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), yearBox.Text, StringTable.Get(-371555588), (DbTransaction)null);
            return true;
        }

        static QueryParameter CreateParameter(string name, string value) {
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(name);
            parameter.SetValue(value);
            return parameter;
        }

        /// <summary>
        /// Returns six parameters in a fixed order. The filter pair shares one name, and so does
        /// the date pair; within each pair, only the position in the list tells the two apart. The
        /// dates are turned into text by formatter.FormatDate. The list query and the HTML export
        /// query both use this method, so they get identical parameters.
        /// </summary>
        List<QueryParameter> CreateListParameters(string yearCode, string startCode, string filterName, string filterValue, DateTime startDate, DateTime endDate) {
            return new List<QueryParameter>() {
                CreateParameter(StringTable.Get(-371525725), yearCode),
                CreateParameter(StringTable.Get(-371555462), startCode),
                CreateParameter(StringTable.Get(-371585877), filterName),
                CreateParameter(StringTable.Get(-371585877), filterValue),
                CreateParameter(StringTable.Get(-371555533), formatter.FormatDate(startDate)),
                CreateParameter(StringTable.Get(-371555533), formatter.FormatDate(endDate))
            };
        }

        string BuildFileBaseName(string reportTitle) {
            // Dots in the date boxes are replaced with dashes to keep them out of the file name;
            // for example, 01.03.2024 becomes 01-03-2024. When the secondary combo holds one
            // specific table value, a separator and formatter.blj of the current time are
            // appended, which makes each run's name different.
            return formatter.ToFileName(selectedName) + formatter.ToFileName(reportTitle)
                + rangeStartBox.Text.Replace('.', '-') + StringTable.Get(-371548739) + rangeEndBox.Text.Replace('.', '-')
                + formatter.ToFileName(filterBox.Text)
                + ((string)formatPanel.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? StringTable.Get(-371548739) + formatter.blj(DateTime.Now) : string.Empty);
        }

        /// <summary>
        /// Needs writer to exist already, because size and font both come from it, so it may only
        /// be called after RunReport creates the PageWriter.
        /// </summary>
        TextStyle CreateStyle(string fontName, bool bold, int size) {
            TextStyle style = new TextStyle() { Name = fontName, Family = new FontFamily(fontName) };
            style.SetBold(bold);
            style.SetItalic(false);
            style.SetUnderline(false);
            style.Size = writer.ToFontSize(size);
            style.Font = writer.CreateFont(fontName, false, bold, false);
            return style;
        }

        /// <summary>
        /// Appends to the list held by layout, so columns keep the order of the calls. textStyle
        /// must already be set, since every column takes it.
        /// </summary>
        void AddColumn(double left, double right, int captionKey, TextAlignment alignment) {
            List<ColumnDefinition> columns = layout.GetColumns();
            ColumnDefinition column = new ColumnDefinition() { Left = left };
            column.aiy(right);
            column.Desc = localizer.Translate(StringTable.Get(captionKey));
            column.aiy(alignment);
            column.aix = textStyle;
            columns.Add(column);
        }

        void EnsureRoom() {
            // Starts a new page when one more row would pass the printable height. For example,
            // with height 195 and row height 4, a row at 192 triggers a page while 191 does not.
            if (layout.Row > layout.GetPageHeight() - layout.GetRowHeight()) {
                writer.NewPage();
            }
        }

        void DrawCell(double left, double right, string text, TextStyle style, TextAlignment alignment) {
            // The cell covers exactly one row, from layout.Row to layout.Row plus the row height.
            // The caller moves Row forward afterwards.
            CellBox cell = new CellBox() { Left = left, Top = layout.Row };
            cell.dbs(right);
            cell.dbt((double)(layout.Row + layout.GetRowHeight()));
            writer.WriteText(cell, text, style, Color.FromRgb(0, 0, 0), alignment);
        }

        void DrawAmount(double left, double right, double value, string format, TextStyle style) {
            // Zero amounts are skipped, so empty debit, credit or balance cells stay blank instead
            // of printing 0.
            if (value != 0d) {
                DrawCell(left, right, value.ToString(format), style, TextAlignment.Right);
            }
        }

        /// <summary>
        /// Always returns false, both after a completed report and after an exception that was
        /// reported in a dialog.
        /// </summary>
        bool RunReport() {
            try {
                selectedName = yearValueBox.Text;
                string yearCode = yearBox.Text;
                string startCode = startBox.Text;
                string filterName = filterNameBox.Text;
                string filterValue = filterValueBox.Text;
                DateTime startDate = controller.GetDate(StringTable.Get(-371555520));
                DateTime endDate = controller.GetDate(StringTable.Get(-371555566));
                // When checked, the same list query is run a second time after printing and saved
                // as an HTML table.
                bool exportHtml = includeTotalsCheck.IsChecked == true;
                string openingSql = StringTable.Get(-371585909);
                string balanceSql = StringTable.Get(-371548153);
                string listSql = StringTable.Get(-371585051);
                string movementSql = StringTable.Get(-371585264);
                string reportTitle = localizer.Translate(StringTable.Get(-371585447));
                // The output folder sits next to the running executable. Its name is a table
                // pattern plus the report title, formatted with the file-name form of
                // selectedName.
                string outputFolder = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
                    string.Format(StringTable.Get(-371532021) + formatter.ToFileName(reportTitle), (object)formatter.ToFileName(selectedName)));
                string fontName = queryService.SaveRecordFields(StringTable.Get(-371585457), null, null, null);
                // Resets the row to the start-of-page sentinel and the page number to 0, so a
                // second run in the same window starts fresh on page one.
                layout.Row = 999;
                layout.SetPageNumber(0);

                Shared.MyQuery query = connection.AddQuery(listSql, CreateListParameters(yearCode, startCode, filterName, filterValue, startDate, endDate), true);
                if (query.Status) {
                    Mouse.OverrideCursor = Cursors.Wait;
                    string primaryFormat = (string)formatPanel.PrimaryCombo.SelectedValue;
                    // PrintPageHeader is handed over as the header callback. One specific value in
                    // the primary combo selects ShowMode.Save; any other value selects Preview.
                    // The file extension is the primary combo value in lower case.
                    writer = new PageWriter(this, reportTitle, ReportKind.Normal, FontUnit.Millimeter, new Action(PrintPageHeader), PageSetting.Landscape,
                        primaryFormat == StringTable.Get(-371548732) ? ShowMode.Save : ShowMode.Preview,
                        layout.GetPageWidth(), outputFolder,
                        BuildFileBaseName(reportTitle) + StringTable.Get(-371552548) + ((string)formatPanel.PrimaryCombo.SelectedValue).ToLower());

                    // Created after the writer, because CreateStyle reads font sizes and fonts
                    // from it.
                    titleStyle = CreateStyle(fontName, true, 14);
                    textStyle = CreateStyle(fontName, false, 8);
                    boldStyle = CreateStyle(fontName, true, 8);
                    smallStyle = CreateStyle(fontName, false, 7);

                    layout.Row = 999;
                    layout.SetPageNumber(0);
                    layout.SetTitle(reportTitle);
                    layout.SetPeriod(periodText);
                    layout.SetCompany(selectedName);
                    layout.SetExtraText(string.Empty);
                    layout.SetFooter(formatter.ToDateText(DateTime.Now));
                    layout.TitleStyle = titleStyle;
                    layout.HeaderStyle = boldStyle;
                    layout.SmallStyle = smallStyle;

                    // Twelve columns in millimetres, left to right: five text columns up to 136,
                    // then right-aligned numeric columns. These are debit, credit and balance; a
                    // narrow rate column from 202 to 218; and a second debit, credit and balance
                    // set ending at 284. The draw calls further down reuse these same left and
                    // right edges, so both must change together.
                    layout.SetColumns(new List<ColumnDefinition>());
                    AddColumn(1d, 16d, -371585474, TextAlignment.Left);
                    AddColumn(17d, 41d, -371585489, TextAlignment.Left);
                    AddColumn(42d, 69d, -371585519, TextAlignment.Left);
                    AddColumn(70d, 110d, -371585533, TextAlignment.Left);
                    AddColumn(110d, 136d, -371586574, TextAlignment.Left);
                    AddColumn(136d, 158d, -371586580, TextAlignment.Right);
                    AddColumn(158d, 180d, -371586608, TextAlignment.Right);
                    AddColumn(180d, 202d, -371586620, TextAlignment.Right);
                    AddColumn(202d, 218d, -371586616, TextAlignment.Right);
                    AddColumn(218d, 240d, -371586630, TextAlignment.Right);
                    AddColumn(240d, 262d, -371586641, TextAlignment.Right);
                    AddColumn(262d, 284d, -371586672, TextAlignment.Right);

                    layout.SetLineCount(0);
                    layout.SetSummaryRows(new List<SummaryRow>());
                    List<SummaryRow> summaryRows = layout.GetSummaryRows();
                    SummaryRow heading = new SummaryRow();
                    // Builds a single centred summary line from the start code, the filter text
                    // and the date range. It spans the page width minus 1.
                    heading.Desc = localizer.Translate(StringTable.Get(-371548984)) + StringTable.Get(-371548970) + startBox.Text
                        + StringTable.Get(-371548964) + filterBox.Text + StringTable.Get(-371551719)
                        + localizer.Translate(StringTable.Get(-371555533)) + StringTable.Get(-371548970)
                        + rangeStartBox.Text + StringTable.Get(-371548739) + rangeEndBox.Text;
                    heading.atg(TextAlignment.Center);
                    heading.Left = 1d;
                    heading.atg((double)(layout.GetPageWidth() - 1));
                    heading.atf = smallStyle;
                    // The line count is read and then incremented, so this first summary row gets
                    // index 0.
                    int rowIndex = layout.GetLineCount();
                    layout.SetLineCount(rowIndex + 1);
                    heading.atg(rowIndex);
                    summaryRows.Add(heading);

                    string amountFormat = StringTable.Get(-371549110);
                    // Each outer pass handles one account and group pair, read from the current
                    // row. The inner loop below consumes every following row with the same pair.
                    // If the list query returned one pair in non-adjacent rows, that pair would
                    // get more than one title block.
                    while (query.Status) {
                        string account = query.FieldGet(StringTable.Get(-371585877));
                        string groupKey = query.FieldGet(StringTable.Get(-371586683));
                        // Opening figures cover 1 January up to the day before the start date. For
                        // a start of 15 March, that is 1 January to 14 March. For a start of 1
                        // January, dayBefore falls on 31 December of the previous year.
                        DateTime yearStart = new DateTime(startDate.Year, 1, 1);
                        DateTime dayBefore = startDate.AddDays(-1d);
                        double debit = 0d;
                        double credit = 0d;
                        double balance = 0d;
                        double debit2 = 0d;
                        double credit2 = 0d;
                        double balance2 = 0d;
                        double openingDebit = 0d;
                        double openingCredit = 0d;
                        double openingDebit2 = 0d;
                        double openingCredit2 = 0d;

                        // Every row of the first opening query is summed into the first debit and
                        // credit totals.
                        Shared.MyQuery detail = connection.AddQuery(openingSql, new List<QueryParameter>() {
                            CreateParameter(StringTable.Get(-371548998), yearCode),
                            CreateParameter(StringTable.Get(-371549026), account),
                            CreateParameter(StringTable.Get(-371548683), formatter.FormatDate(yearStart))
                        }, true);
                        while (detail.Status) {
                            openingDebit += detail.FieldGetDouble(StringTable.Get(-371548163));
                            openingCredit += detail.FieldGetDouble(StringTable.Get(-371549568));
                            detail.Skip();
                        }
                        detail.FreeQuery();

                        detail = connection.AddQuery(balanceSql, new List<QueryParameter>() {
                            CreateParameter(StringTable.Get(-371555396), yearCode),
                            CreateParameter(StringTable.Get(-371548411), account)
                        }, true);
                        // A positive balance becomes the second opening debit, and a negative one
                        // becomes the second opening credit as a positive number; -250, for
                        // example, gives credit 250. Zero or no row leaves both at 0.
                        if (detail.Status) {
                            double openingBalance = detail.FieldGetDouble(StringTable.Get(-371586697));
                            if (openingBalance > 0d) {
                                openingDebit2 = openingBalance;
                            } else if (openingBalance < 0d) {
                                openingCredit2 = -openingBalance;
                            }
                        } else {
                            openingDebit2 = 0d;
                            openingCredit2 = 0d;
                        }
                        detail.FreeQuery();

                        Shared.MyQuery movement = connection.AddQuery(movementSql, new List<QueryParameter>() {
                            CreateParameter(StringTable.Get(-371525725), yearCode),
                            CreateParameter(StringTable.Get(-371555462), query.FieldGet(StringTable.Get(-371555462))),
                            CreateParameter(StringTable.Get(-371585877), account),
                            CreateParameter(StringTable.Get(-371555533), formatter.FormatDate(yearStart)),
                            CreateParameter(StringTable.Get(-371555533), formatter.FormatDate(dayBefore))
                        }, true);
                        // Movements earlier in the year are added to both opening sets. The first
                        // set takes the debit and credit fields, and the second set takes the
                        // other pair of fields.
                        if (movement.Status) {
                            openingDebit += movement.FieldGetDouble(StringTable.Get(-371548163));
                            openingCredit += movement.FieldGetDouble(StringTable.Get(-371549568));
                            openingDebit2 += movement.FieldGetDouble(StringTable.Get(-371586695));
                            openingCredit2 += movement.FieldGetDouble(StringTable.Get(-371586706));
                        }
                        movement.FreeQuery();

                        EnsureRoom();
                        string accountName = query.FieldGet(StringTable.Get(-371549400));
                        // Limits the name to 50 characters so the title stays inside its 1 to 136
                        // cell.
                        if (accountName.Length > 50) {
                            accountName = accountName.Substring(0, 50);
                        }
                        string accountTitle = string.Format(StringTable.Get(-371586729), new object[] {
                            account, accountName, localizer.Translate(StringTable.Get(-371586683)), groupKey, localizer.Translate(StringTable.Get(-371586763))
                        });
                        DrawCell(1d, 136d, accountTitle, boldStyle, TextAlignment.Left);

                        // The opening line is printed only when at least one opening value is
                        // positive. It shares the title's row and starts both running balances.
                        // For example, debit 100 and credit 30 give a balance of 70. The rate
                        // column is left empty on this line.
                        if (openingDebit > 0d || openingDebit2 > 0d || openingCredit > 0d || openingCredit2 > 0d) {
                            EnsureRoom();
                            balance += openingDebit;
                            balance2 += openingDebit2;
                            balance -= openingCredit;
                            balance2 -= openingCredit2;
                            debit = openingDebit;
                            debit2 = openingDebit2;
                            credit = openingCredit;
                            credit2 = openingCredit2;
                            DrawAmount(136d, 158d, debit, amountFormat, boldStyle);
                            DrawAmount(158d, 180d, credit, amountFormat, boldStyle);
                            DrawAmount(180d, 202d, balance, amountFormat, boldStyle);
                            DrawAmount(218d, 240d, debit2, amountFormat, boldStyle);
                            DrawAmount(240d, 262d, credit2, amountFormat, boldStyle);
                            DrawAmount(262d, 284d, balance2, amountFormat, boldStyle);
                        }
                        // Advances once, after the title and any opening figures have been drawn
                        // on the same row.
                        layout.Row += layout.GetRowHeight();

                        while (query.Status && account == query.FieldGet(StringTable.Get(-371585877)) && groupKey == query.FieldGet(StringTable.Get(-371586683))) {
                            EnsureRoom();
                            debit = query.FieldGetDouble(StringTable.Get(-371586779));
                            debit2 = query.FieldGetDouble(StringTable.Get(-371586793));
                            credit = query.FieldGetDouble(StringTable.Get(-371586791));
                            credit2 = query.FieldGetDouble(StringTable.Get(-371586805));
                            double rate = query.FieldGetDouble(StringTable.Get(-371586819));
                            // Running balances continue from the opening line. With balance 70, a
                            // row with debit 20 and credit 50 prints 40.
                            balance += debit;
                            balance2 += debit2;
                            balance -= credit;
                            balance2 -= credit2;

                            string codes = string.Empty;
                            // Each comma-separated code is formatted and followed by a table
                            // separator. The last character of the joined text is then removed. An
                            // empty field still yields one element from Split, so the Length check
                            // only guards a fully empty result.
                            foreach (string code in query.FieldGet(StringTable.Get(-371586833)).Split(new char[] { ',' })) {
                                codes = codes + formatter.FormatValue(code) + StringTable.Get(-371549532);
                            }
                            if (codes.Length > 0) {
                                codes = codes.Substring(0, codes.Length - 1);
                            }

                            DrawCell(1d, 16d, formatter.ToDateText(query.FieldGetDate(StringTable.Get(-371586863))), textStyle, TextAlignment.Left);
                            DrawCell(17d, 41d, query.FieldGet(StringTable.Get(-371551166)), textStyle, TextAlignment.Left);
                            DrawCell(42d, 69d, query.FieldGet(StringTable.Get(-371586877)), textStyle, TextAlignment.Left);
                            DrawCell(70d, 110d, query.FieldGet(StringTable.Get(-371586891)), textStyle, TextAlignment.Left);
                            DrawCell(110d, 136d, codes, textStyle, TextAlignment.Left);
                            DrawAmount(136d, 158d, debit, amountFormat, textStyle);
                            DrawAmount(158d, 180d, credit, amountFormat, textStyle);
                            DrawAmount(180d, 202d, balance, amountFormat, textStyle);
                            // The rate uses its own format string from the table, not
                            // amountFormat.
                            DrawAmount(202d, 218d, rate, StringTable.Get(-371586905), textStyle);
                            DrawAmount(218d, 240d, debit2, amountFormat, textStyle);
                            DrawAmount(240d, 262d, credit2, amountFormat, textStyle);
                            DrawAmount(262d, 284d, balance2, amountFormat, textStyle);
                            layout.Row += layout.GetRowHeight();
                            // Skip moves the shared list query forward, which both ends this inner
                            // loop and supplies the next outer pass.
                            query.Skip();
                        }
                        // Equal top and bottom at the current row give a full-width zero-height
                        // box under each group's lines.
                        writer.DrawBox(0d, (double)layout.Row, (double)layout.GetPageWidth(), (double)layout.Row, Color.FromRgb(0, 0, 0), 1);
                    }
                    Mouse.OverrideCursor = Cursors.Arrow;
                    // Runs even when no detail lines were printed. The report is shown only if the
                    // writer reports at least one page.
                    writer.ClosePage();
                    writer.NumberPages();
                    writer.Save();
                    if (writer.PageCount() > 0) {
                        writer.Show(false);
                    }

                    if (exportHtml) {
                        // A separate query over the same parameters, so the export holds raw rows
                        // and does not depend on the printed layout.
                        Shared.MyQuery exportQuery = connection.AddQuery(listSql, CreateListParameters(yearCode, startCode, filterName, filterValue, startDate, endDate), true);
                        if (exportQuery.Status) {
                            string fileName = Path.Combine(outputFolder, BuildFileBaseName(reportTitle) + StringTable.Get(-371547332));
                            // Captions and field names are matched by index and must keep the same
                            // length (21 each). The two arrays differ only at positions 1 and 3,
                            // where one caption key is reused for two different fields.
                            int[] captionKeys = new int[] {
                                -371555462, -371586900, -371585877, -371586900, -371586833, -371586863, -371555533,
                                -371551166, -371586877, -371586891, -371586779, -371586791, -371586683, -371586819,
                                -371586793, -371586805, -371540201, -371540299, -371540356, -371586913, -371586943
                            };
                            int[] fieldKeys = new int[] {
                                -371555462, -371549012, -371585877, -371549400, -371586833, -371586863, -371555533,
                                -371551166, -371586877, -371586891, -371586779, -371586791, -371586683, -371586819,
                                -371586793, -371586805, -371540201, -371540299, -371540356, -371586913, -371586943
                            };
                            string[] captions = new string[captionKeys.Length];
                            for (int i = 0; i < captionKeys.Length; i++) {
                                captions[i] = localizer.Translate(StringTable.Get(captionKeys[i]));
                            }
                            string[] fields = new string[fieldKeys.Length];
                            for (int i = 0; i < fieldKeys.Length; i++) {
                                fields[i] = StringTable.Get(fieldKeys[i]);
                            }
                            // On failure an error dialog names the file. On success the user is
                            // asked, and the file is opened through the shell only if they
                            // confirm.
                            if (!exportQuery.SaveToHTML(fileName, reportTitle, captions, fields, fields.Length, null)) {
                                DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371586957)), (object)fileName), MessageKind.Error);
                            } else if (DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371549691)), string.Format(localizer.Translate(StringTable.Get(-371586963)), (object)fileName), MessageKind.Question)) {
                                Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
                            }
                        }
                    }
                }
                // Releases the list query once printing and the optional export have finished.
                query.FreeQuery();
            } catch (Exception ex) {
                // Restores the cursor, which may still be set to wait when the exception happens
                // during printing.
                Mouse.OverrideCursor = Cursors.Arrow;
                DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
            }
            return false;
        }

        void PrintPageHeader() {
            // Increments the stored page number before drawing, so the first header shows page 1.
            // It replaces the date footer set in RunReport with the page number, a separator and
            // translated text.
            int page = layout.GetPageNumber();
            layout.SetPageNumber(page + 1);
            page = layout.GetPageNumber();
            layout.SetFooter(page.ToString() + StringTable.Get(-371552548) + localizer.Translate(StringTable.Get(-371548228)));
            writer.DrawHeader(layout);
        }
    }
}
