/*
 * Report window that takes an account code, a pair of dates and a pair of range bounds through a
 * BindingHost, then runs one parameterized query and lays its rows out as pages through a
 * PageWriter. SetupFields fills in default values and registers the five fields. The binding then
 * calls RefreshDescription to fill the description box and RunReport to build the report.
 * RunReport walks the query in nested group and account loops, writing detail rows and per-account
 * totals. WritePageHeader, handed to the writer as a callback, numbers pages and draws the header.
 * The layout field carries row position, page number, columns and summary rows between these calls
 * and between repeated runs.
 */
namespace Reports {
    public sealed partial class ReportWindow17 : BaseWindow {
        
        private readonly Formatter formatter = new Formatter();
        
        private readonly CodeValidator codeValidator = new CodeValidator();
        
        /// <summary>
        /// The connection is read from a global slot and cast, so creating the window throws
        /// InvalidCastException if that slot holds an object of another type.
        /// </summary>
        private readonly Shared.MyConnect connection = ((Shared.MyConnect)(Formatter.GetGlobal(StringTable.Get(-371555370))));
        
        /// <summary>
        /// The callerCode, callerTitle and callerMode fields are set only by the five-argument
        /// constructor; the other constructor leaves them at their defaults.
        /// </summary>
        private string callerCode = string.Empty;
        
        private string callerTitle = string.Empty;
        
        private string callerNote = string.Empty;
        
        private int callerMode;
        
        /// <summary>
        /// Created in SetupFields; it holds the field list and routes preparation to
        /// RefreshDescription and saving to RunReport.
        /// </summary>
        private BindingHost binding;

        private readonly Localizer localizer = new Localizer(((string)(Formatter.GetGlobal(StringTable.Get(-371555386)))));
        
        private readonly QueryService queryService = new QueryService();
        
        /// <summary>
        /// Rebuilt on every successful query in RunReport and also read by WritePageHeader, so the
        /// header callback always draws into the current run's writer.
        /// </summary>
        private PageWriter writer;
        
        private TextStyle titleStyle;
        
        private TextStyle normalStyle;
        
        private TextStyle boldStyle;
        
        private TextStyle smallStyle;
        
        private string headerText;
        
        private string accountName;
        
        private System.DateTime printedAt;

        /// <summary>
        /// One layout object serves every run, so RunReport must reset its row, page number,
        /// columns and summary rows before reuse, or a second run would continue the first run's
        /// numbering and append to its lists.
        /// </summary>
        private ReportLayout layout = CreateLayout();
        
        /// <summary>
        /// An empty string in this field or the four below means "use the default"; SetupFields
        /// swaps each empty value for a string-table entry before building the fields.
        /// </summary>
        private readonly string initialCode = string.Empty;
        
        private string initialStartDate = string.Empty;
        
        private string initialEndDate = string.Empty;
        
        private string initialRangeStart = string.Empty;
        
        private string initialRangeEnd = string.Empty;
        
        /// <summary>
        /// Leaves the initial code, dates and range bounds empty, so SetupFields applies every
        /// default and the code field starts blank. The owner is set after InitializeComponent
        /// here, unlike the other constructor, and the window shows itself before returning.
        /// </summary>
        public ReportWindow17(string code, string title, string note, string extra, int mode) {
            this.InitializeComponent();
            this.Owner = System.Windows.Application.Current.MainWindow;
            this.callerCode = code;
            this.callerTitle = title;
            this.callerMode = mode;
            this.SetupFields();
            this.Show();
        }
        
        /// <summary>
        /// Stores the caller's starting values before SetupFields runs, because SetupFields reads
        /// them when it creates the fields. The window is shown from inside the constructor.
        /// </summary>
        public ReportWindow17(System.Windows.Window owner, string code, string startDate, string endDate, string rangeStart, string rangeEnd) {
            this.initialCode = code;
            this.initialStartDate = startDate;
            this.initialEndDate = endDate;
            this.initialRangeStart = rangeStart;
            this.initialRangeEnd = rangeEnd;
            this.Owner = owner;
            this.InitializeComponent();
            this.SetupFields();
            this.Show();
        }
        
        /// <summary>
        /// Gives the base geometry: row height 4, page width 200 and page height 270, with Row 999.
        /// A row breaks the page once it passes 270 - 3*4 = 258, so a Row of 999 is already past
        /// that point.
        /// </summary>
        private static ReportLayout CreateLayout() {
            ReportLayout created = new ReportLayout() {Row = 999};
            created.SetRowHeight(4);
            created.SetPageWidth(200);
            created.SetPageHeight(270);
            created.SetPageNumber(0);
            return created;
        }
        
        /// <summary>
        /// The new window is not stored anywhere; the constructor has already shown it, so the
        /// method has nothing left to do and returns an empty string.
        /// </summary>
        public static string OpenFromArgs(CalculationContext context) {
            ReportWindow17 window = new ReportWindow17(context.Window, context.Argument, context.dea, context.deb, context.dec, context.ded);
            return string.Empty;
        }
        
        private void SetupFields() {
            // Each of the four checks below only fills a value the constructor left empty, so
            // values passed in by the caller always win over the defaults.
            if ((this.initialStartDate == string.Empty)) {
                this.initialStartDate = StringTable.Get(-371541257);
            }
            if ((this.initialEndDate == string.Empty)) {
                this.initialEndDate = StringTable.Get(-371541255);
            }
            if ((this.initialRangeStart == string.Empty)) {
                this.initialRangeStart = StringTable.Get(-371548398);
            }
            if ((this.initialRangeEnd == string.Empty)) {
                this.initialRangeEnd = StringTable.Get(-371548464);
            }
            // Computed once per window; RunReport later uses it as the period line of the page
            // header.
            this.headerText = this.queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            // Prepare and Save hand control back to this window: RefreshDescription fills the
            // description box and RunReport produces the report, using statusPanel and runButton
            // for feedback.
            this.binding = new BindingHost(this) {
                    TableName = string.Empty,
                    Window = this,
                    Prepare = new InitializeCallback(this.RefreshDescription),
                    Mode = EditMode.Report,
                    Save = new SaveCallback(this.RunReport),
                    StatusPanel = this.statusPanel,
                    SaveButton = this.runButton};
            // The code field is the only one that validates with LookupAndFill and passes
            // outputBox as its extra control; F1 on it opens the binding's details dialog through
            // queryButton.
            this.binding.Fields.Add(this.binding.CreateField(StringTable.Get(-371555396), this.initialCode, this.localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(this.binding.LookupAndFill), this.queryLabel, this.queryBox, new System.Collections.Generic.List<KeyBinding>(new KeyBinding[] {
                            new KeyBinding() {
                                Key = System.Windows.Input.Key.F1,
                                Button = this.queryButton,
                                Handler = new CommandHandler(this.binding.ShowDetailsDialog)}}), this.outputBox));
            // The two date fields use the same validator and caption key, and differ only in
            // initial value, input box, button and F1 handler; the range fields below follow the
            // same pattern with cuv.
            this.binding.Fields.Add(this.binding.CreateField(StringTable.Get(-371541269), this.initialStartDate, this.localizer.Translate(StringTable.Get(-371541306)), StringTable.Get(-371555410), 7, 0, StringTable.Get(-371541304), new ValidationHandler(this.binding.cuu), this.startLabel, this.startBox, new System.Collections.Generic.List<KeyBinding>(new KeyBinding[] {
                            new KeyBinding() {
                                Key = System.Windows.Input.Key.F1,
                                Button = this.startButton,
                                Handler = new CommandHandler(this.SelectStartDate)}}), null));
            this.binding.Fields.Add(this.binding.CreateField(StringTable.Get(-371541338), this.initialEndDate, this.localizer.Translate(StringTable.Get(-371541306)), StringTable.Get(-371555410), 7, 0, StringTable.Get(-371541304), new ValidationHandler(this.binding.cuu), this.startLabel, this.endBox, new System.Collections.Generic.List<KeyBinding>(new KeyBinding[] {
                            new KeyBinding() {
                                Key = System.Windows.Input.Key.F1,
                                Button = this.endButton,
                                Handler = new CommandHandler(this.SelectEndDate)}}), null));
            this.binding.Fields.Add(this.binding.CreateField(StringTable.Get(-371541353), this.initialRangeStart, this.localizer.Translate(StringTable.Get(-371541374)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.binding.cuv), this.amountLabel, this.minBox, new System.Collections.Generic.List<KeyBinding>(new KeyBinding[] {
                            new KeyBinding() {
                                Key = System.Windows.Input.Key.F1,
                                Button = this.minButton,
                                Handler = new CommandHandler(this.SelectRangeStart)}}), null));
            this.binding.Fields.Add(this.binding.CreateField(StringTable.Get(-371541388), this.initialRangeEnd, this.localizer.Translate(StringTable.Get(-371541374)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.binding.cuv), this.amountLabel, this.maxBox, new System.Collections.Generic.List<KeyBinding>(new KeyBinding[] {
                            new KeyBinding() {
                                Key = System.Windows.Input.Key.F1,
                                Button = this.maxButton,
                                Handler = new CommandHandler(this.SelectRangeEnd)}}), null));
            // Start is called only after all five fields are in Fields, so the binding begins with
            // the complete list.
            this.binding.Start();
        }
        
        /// <summary>
        /// Opens a modal selection dialog whose only field writes into startBox, with a prompt
        /// formatted from the current code. It returns true whether or not the user chose a value.
        /// </summary>
        private bool SelectStartDate() {
            string prompt = string.Format(StringTable.Get(-371541403), this.queryBox.Text);
            InputDialog dialog = new InputDialog(StringTable.Get(-371541411), new System.Collections.Generic.List<DialogField>(new DialogField[] {
                            new DialogField() {
                                Caption = StringTable.Get(-371541306),
                                InputBox = this.startBox}}), prompt, DialogKind.Selection);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        
        /// <summary>
        /// Same as SelectStartDate, but the dialog writes into endBox.
        /// </summary>
        private bool SelectEndDate() {
            string prompt = string.Format(StringTable.Get(-371541403), this.queryBox.Text);
            InputDialog dialog = new InputDialog(StringTable.Get(-371541411), new System.Collections.Generic.List<DialogField>(new DialogField[] {
                            new DialogField() {
                                Caption = StringTable.Get(-371541306),
                                InputBox = this.endBox}}), prompt, DialogKind.Selection);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        
        /// <summary>
        /// Uses the range caption and prompt strings and writes into minBox; SelectRangeEnd below
        /// does the same for maxBox.
        /// </summary>
        private bool SelectRangeStart() {
            string prompt = string.Format(StringTable.Get(-371541437), this.queryBox.Text);
            InputDialog dialog = new InputDialog(StringTable.Get(-371541445), new System.Collections.Generic.List<DialogField>(new DialogField[] {
                            new DialogField() {
                                Caption = StringTable.Get(-371548411),
                                InputBox = this.minBox}}), prompt, DialogKind.Selection);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        
        private bool SelectRangeEnd() {
            string prompt = string.Format(StringTable.Get(-371541437), this.queryBox.Text);
            InputDialog dialog = new InputDialog(StringTable.Get(-371541445), new System.Collections.Generic.List<DialogField>(new DialogField[] {
                            new DialogField() {
                                Caption = StringTable.Get(-371548411),
                                InputBox = this.maxBox}}), prompt, DialogKind.Selection);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        
        /// <summary>
        /// Builds the description from the code in queryBox. RunReport later reads this box as
        /// accountName, so the value set here feeds the output file name and the page header.
        /// </summary>
        private bool RefreshDescription() {
            this.outputBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), this.queryBox.Text, StringTable.Get(-371555588), null);
            return true;
        }
        
        /// <summary>
        /// Reads all inputs from the controls, not from the binding's fields, so it reports
        /// whatever the boxes show at the moment of the click.
        /// </summary>
        private bool RunReport() {
            try {
                string code = this.queryBox.Text;
                string startDate = this.startBox.Text;
                string endDate = this.endBox.Text;
                string rangeStart = this.minBox.Text;
                string rangeEnd = this.maxBox.Text;
                // IsChecked is a nullable bool; comparing it with true treats the unset state as
                // unchecked.
                bool withZeros = (this.includeZeros.IsChecked == true);
                bool netTotals = (this.useNetTotals.IsChecked == true);
                this.accountName = this.outputBox.Text;
                // The file goes beside the running executable, named by a format string filled
                // with the file-safe form of the description text.
                string outputPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371529746), this.formatter.ToFileName(this.accountName)));
                this.printedAt = System.DateTime.Now;
                string sql = StringTable.Get(-371529784);
                // The includeZeros box picks the entry through Convert.ToInt32: unchecked gives
                // index 0, the table string, and checked gives index 1, an empty string. So
                // checking the box inserts nothing at the SQL text's {0} placeholder.
                string[] filters = new string[] {
                        StringTable.Get(-371529981),
                        string.Empty};
                string fontName = this.queryService.SaveRecordFields(StringTable.Get(-371529991), null, null, null);
                // Resets state left over from an earlier run before anything is queried.
                this.layout.Row = 999;
                this.layout.SetPageNumber(0);
                // Parameters are added in a fixed order: code, start date, end date, range start,
                // range end. The two dates share one name, and so do the two range bounds.
                System.Collections.Generic.List<QueryParameter> parameters = new System.Collections.Generic.List<QueryParameter>();
                QueryParameter parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371542214));
                parameter.SetValue(code);
                parameters.Add(parameter);
                parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371541306));
                parameter.SetValue(startDate);
                parameters.Add(parameter);
                parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371541306));
                parameter.SetValue(endDate);
                parameters.Add(parameter);
                parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371541374));
                parameter.SetValue(rangeStart);
                parameters.Add(parameter);
                parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371541374));
                parameter.SetValue(rangeEnd);
                parameters.Add(parameter);
                Shared.MyQuery query = this.connection.AddQuery(string.Format(sql, ((object)(filters[System.Convert.ToInt32(withZeros)]))), parameters, true);
                // If the query reports no current row, no writer is created and nothing is
                // printed; the query is still freed.
                if (query.Status) {
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    // The view mode is Spreadsheet only when the format selector holds one
                    // specific value, otherwise Document. The document name joins the description,
                    // title, start date, end date and the selected format in lower case.
                    this.writer = new PageWriter(this, this.localizer.Translate(StringTable.Get(-371530008)), ReportKind.Portrait, FontUnit.Millimeter, this.WritePageHeader, PageSetting.A4, (((this.formatSelector.PrimaryCombo.SelectedValue as string) == StringTable.Get(-371548732)) ? ShowMode.Spreadsheet : ShowMode.Document), this.layout.GetPageWidth(), outputPath, (this.formatter.ToFileName(this.accountName) + (StringTable.Get(-371548739) + (this.formatter.ToFileName(this.localizer.Translate(StringTable.Get(-371530008))) + (StringTable.Get(-371548739) + (startDate + (StringTable.Get(-371548739) + (endDate + (StringTable.Get(-371552548) + (this.formatSelector.PrimaryCombo.SelectedValue as string).ToLower())))))))));
                    // Four styles share one font, which comes from the query service. Title is 14
                    // bold, normal is 8, bold is 8 bold and small is 7. The third CreateFont flag
                    // is true for exactly the two bold styles.
                    this.titleStyle = new TextStyle() {
                            Name = fontName,
                            Family = new System.Windows.Media.FontFamily(fontName)};
                    this.titleStyle.SetBold(true);
                    this.titleStyle.SetItalic(false);
                    this.titleStyle.SetUnderline(false);
                    this.titleStyle.Size = this.writer.ToFontSize(14);
                    this.titleStyle.Font = this.writer.CreateFont(fontName, false, true, false);
                    this.normalStyle = new TextStyle() {
                            Name = fontName,
                            Family = new System.Windows.Media.FontFamily(fontName)};
                    this.normalStyle.SetBold(false);
                    this.normalStyle.SetItalic(false);
                    this.normalStyle.SetUnderline(false);
                    this.normalStyle.Size = this.writer.ToFontSize(8);
                    this.normalStyle.Font = this.writer.CreateFont(fontName, false, false, false);
                    this.boldStyle = new TextStyle() {
                            Name = fontName,
                            Family = new System.Windows.Media.FontFamily(fontName)};
                    this.boldStyle.SetBold(true);
                    this.boldStyle.SetItalic(false);
                    this.boldStyle.SetUnderline(false);
                    this.boldStyle.Size = this.writer.ToFontSize(8);
                    this.boldStyle.Font = this.writer.CreateFont(fontName, false, true, false);
                    this.smallStyle = new TextStyle() {
                            Name = fontName,
                            Family = new System.Windows.Media.FontFamily(fontName)};
                    this.smallStyle.SetBold(false);
                    this.smallStyle.SetItalic(false);
                    this.smallStyle.SetUnderline(false);
                    this.smallStyle.Size = this.writer.ToFontSize(7);
                    this.smallStyle.Font = this.writer.CreateFont(fontName, false, false, false);
                    // Reset again just before the header data is set, so WritePageHeader's first
                    // call starts from page 0 and moves to page 1.
                    this.layout.Row = 999;
                    this.layout.SetPageNumber(0);
                    this.layout.SetTitle(this.localizer.Translate(StringTable.Get(-371530008)));
                    this.layout.SetPeriod(this.headerText);
                    this.layout.SetCompany(this.accountName);
                    this.layout.SetExtraText(string.Empty);
                    // The printed-at date set here is only a starting footer; every
                    // WritePageHeader call replaces it with page-number text.
                    this.layout.SetFooter(this.formatter.ToDateText(this.printedAt));
                    this.layout.TitleStyle = this.titleStyle;
                    this.layout.HeaderStyle = this.boldStyle;
                    this.layout.SmallStyle = this.smallStyle;
                    // Replacing the list drops the previous run's columns. The seven headings
                    // below match the detail cells' Left and dbs pairs (1/18, 19/35, 35/90,
                    // 90/115, 116/155, 156/179). The seventh heading (179/199) has no WriteText in
                    // the detail loop; only the DrawBox line from 180 marks it.
                    this.layout.SetColumns(new System.Collections.Generic.List<ColumnDefinition>());
                    ColumnDefinition column = new ColumnDefinition() {Left = 1};
                    column.aiy(18d);
                    column.Desc = this.localizer.Translate(StringTable.Get(-371530018));
                    column.aiy(System.Windows.TextAlignment.Left);
                    column.aix = this.normalStyle;
                    this.layout.GetColumns().Add(column);
                    column = new ColumnDefinition() {Left = 19};
                    column.aiy(35d);
                    column.Desc = this.localizer.Translate(StringTable.Get(-371530038));
                    column.aiy(System.Windows.TextAlignment.Left);
                    column.aix = this.normalStyle;
                    this.layout.GetColumns().Add(column);
                    column = new ColumnDefinition() {Left = 35};
                    column.aiy(90d);
                    column.Desc = this.localizer.Translate(StringTable.Get(-371530073));
                    column.aiy(System.Windows.TextAlignment.Left);
                    column.aix = this.normalStyle;
                    this.layout.GetColumns().Add(column);
                    column = new ColumnDefinition() {Left = 90};
                    column.aiy(115d);
                    column.Desc = this.localizer.Translate(StringTable.Get(-371530090));
                    column.aiy(System.Windows.TextAlignment.Right);
                    column.aix = this.normalStyle;
                    this.layout.GetColumns().Add(column);
                    column = new ColumnDefinition() {Left = 116};
                    column.aiy(155d);
                    column.Desc = this.localizer.Translate(StringTable.Get(-371530087));
                    column.aiy(System.Windows.TextAlignment.Left);
                    column.aix = this.normalStyle;
                    this.layout.GetColumns().Add(column);
                    column = new ColumnDefinition() {Left = 156};
                    column.aiy(179d);
                    column.Desc = this.localizer.Translate(StringTable.Get(-371530124));
                    column.aiy(System.Windows.TextAlignment.Right);
                    column.aix = this.normalStyle;
                    this.layout.GetColumns().Add(column);
                    column = new ColumnDefinition() {Left = 179};
                    column.aiy(199d);
                    column.Desc = this.localizer.Translate(StringTable.Get(-371530140));
                    column.aiy(System.Windows.TextAlignment.Right);
                    column.aix = this.normalStyle;
                    this.layout.GetColumns().Add(column);
                    // Adds one centred summary line, in the small style and spanning from 1 to
                    // page width minus 1 (199), that repeats the chosen dates and range bounds.
                    this.layout.SetLineCount(0);
                    this.layout.SetSummaryRows(new System.Collections.Generic.List<SummaryRow>());
                    SummaryRow criteria = new SummaryRow();
                    criteria.Desc = (this.localizer.Translate(StringTable.Get(-371541306)) + (StringTable.Get(-371548970) + (this.startBox.Text + (StringTable.Get(-371548739) + (this.endBox.Text + (StringTable.Get(-371551719) + (this.localizer.Translate(StringTable.Get(-371541374)) + (StringTable.Get(-371548970) + (this.minBox.Text + (StringTable.Get(-371548739) + this.maxBox.Text))))))))));
                    criteria.atg(System.Windows.TextAlignment.Center);
                    criteria.Left = 1;
                    criteria.atg(((double)((this.layout.GetPageWidth() - 1))));
                    criteria.atf = this.smallStyle;
                    // With a fresh count of 0 this line takes slot 0 and raises the count to 1.
                    int criteriaRow = this.layout.GetLineCount();
                    this.layout.SetLineCount((criteriaRow + 1));
                    criteria.atg(criteriaRow);
                    this.layout.GetSummaryRows().Add(criteria);
                    // Each pass handles one group, keyed on the field that shares the code
                    // parameter's name. Rows join a group or account only while they are
                    // consecutive, so the result's order decides how rows are grouped.
                    while (query.Status) {
                        // 9999 plus one row height is far above the break threshold of 258, so the
                        // first account of each group always triggers NewPage.
                        this.layout.Row = 9999;
                        string group = query.FieldGet(StringTable.Get(-371542214));
                        double amountTotal = 0;
                        double balanceTotal = 0;
                        while ((query.Status && (group == query.FieldGet(StringTable.Get(-371542214))))) {
                            // The totals are cleared at the start of every account, so the blue
                            // totals line shows one account's sums, not the group's.
                            amountTotal = 0;
                            balanceTotal = 0;
                            this.layout.Row = (this.layout.Row + this.layout.GetRowHeight());
                            // With the default layout, a Row above 270 - 12 = 258 starts a new
                            // page before anything is written.
                            if ((this.layout.Row > (this.layout.GetPageHeight() - (this.layout.GetRowHeight() * 3)))) {
                                this.writer.NewPage();
                            }
                            string account = query.FieldGet(StringTable.Get(-371541374));
                            // Titles longer than 50 characters are cut to their first 50; for
                            // example, a 62-character title prints as its first 50 characters.
                            string accountTitle = ((query.FieldGet(StringTable.Get(-371549400)).Length > 50) ? query.FieldGet(StringTable.Get(-371549400)).Substring(0, 50) : query.FieldGet(StringTable.Get(-371549400)));
                            CellBox cell = new CellBox() {Left = 1, Top = this.layout.Row};
                            cell.dbs(18d);
                            cell.dbt(((double)((this.layout.Row + this.layout.GetRowHeight()))));
                            // The account header is written in blue bold at Row; Row then moves
                            // down one line before the detail rows start.
                            this.writer.WriteText(cell, account, this.boldStyle, System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(255))), System.Windows.TextAlignment.Left);
                            cell = new CellBox() {Left = 19, Top = this.layout.Row};
                            cell.dbs(74d);
                            cell.dbt(((double)((this.layout.Row + this.layout.GetRowHeight()))));
                            this.writer.WriteText(cell, accountTitle, this.boldStyle, System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(255))), System.Windows.TextAlignment.Left);
                            this.layout.Row = (this.layout.Row + this.layout.GetRowHeight());
                            // Stops when the query runs out or when either the group key or the
                            // account key changes. The row that caused the stop is left current
                            // for the next loop.
                            while ((query.Status && ((group == query.FieldGet(StringTable.Get(-371542214))) && (account == query.FieldGet(StringTable.Get(-371541374)))))) {
                                if ((this.layout.Row > (this.layout.GetPageHeight() - (this.layout.GetRowHeight() * 3)))) {
                                    this.writer.NewPage();
                                }
                                // The balance is one amount field minus a second field, and the
                                // useNetTotals box picks which second field is used. For example,
                                // 100 minus 30 gives 70; 100 goes into amountTotal and 70 into
                                // balanceTotal.
                                double balance = (query.FieldGetDouble(StringTable.Get(-371530156)) - query.FieldGetDouble((netTotals ? StringTable.Get(-371543084) : StringTable.Get(-371543070))));
                                amountTotal = (amountTotal + query.FieldGetDouble(StringTable.Get(-371530156)));
                                balanceTotal = (balanceTotal + balance);
                                cell = new CellBox() {Left = 1, Top = this.layout.Row};
                                cell.dbs(18d);
                                cell.dbt(((double)((this.layout.Row + this.layout.GetRowHeight()))));
                                this.writer.WriteText(cell, this.formatter.ToDateText(query.FieldGetDate(StringTable.Get(-371543337))), this.normalStyle, System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(0))), System.Windows.TextAlignment.Left);
                                cell = new CellBox() {Left = 19, Top = this.layout.Row};
                                cell.dbs(35d);
                                cell.dbt(((double)((this.layout.Row + this.layout.GetRowHeight()))));
                                this.writer.WriteText(cell, query.FieldGet(StringTable.Get(-371541306)), this.normalStyle, System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(0))), System.Windows.TextAlignment.Left);
                                cell = new CellBox() {Left = 35, Top = this.layout.Row};
                                cell.dbs(90d);
                                cell.dbt(((double)((this.layout.Row + this.layout.GetRowHeight()))));
                                this.writer.WriteText(cell, query.FieldGet(StringTable.Get(-371543885)), this.normalStyle, System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(0))), System.Windows.TextAlignment.Left);
                                cell = new CellBox() {Left = 90, Top = this.layout.Row};
                                cell.dbs(115d);
                                cell.dbt(((double)((this.layout.Row + this.layout.GetRowHeight()))));
                                this.writer.WriteText(cell, query.FieldGetDouble(StringTable.Get(-371530156)).ToString(StringTable.Get(-371550286)), this.normalStyle, System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(0))), System.Windows.TextAlignment.Right);
                                cell = new CellBox() {Left = 116, Top = this.layout.Row};
                                cell.dbs(155d);
                                cell.dbt(((double)((this.layout.Row + this.layout.GetRowHeight()))));
                                this.writer.WriteText(cell, query.FieldGet(StringTable.Get(-371543249)), this.normalStyle, System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(0))), System.Windows.TextAlignment.Left);
                                cell = new CellBox() {Left = 156, Top = this.layout.Row};
                                cell.dbs(179d);
                                cell.dbt(((double)((this.layout.Row + this.layout.GetRowHeight()))));
                                this.writer.WriteText(cell, balance.ToString(StringTable.Get(-371550286)), this.normalStyle, System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(0))), System.Windows.TextAlignment.Right);
                                // A thin line is drawn from 180 to page width just above the next
                                // row, in the area headed by the seventh column.
                                this.writer.DrawBox(180d, ((double)((this.layout.Row + (this.layout.GetRowHeight() - 1)))), ((double)(this.layout.GetPageWidth())), ((double)((this.layout.Row + (this.layout.GetRowHeight() - 1)))), System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(0))), 1);
                                this.layout.Row = (this.layout.Row + this.layout.GetRowHeight());
                                // Skip moves to the next row; without it the inner loop would
                                // repeat the same row forever.
                                query.Skip();
                            }
                            // One blank line, then a break check, then the account totals line:
                            // the title text at 1, the amount total right-aligned at 90–115 and
                            // the balance total at 156–179.
                            this.layout.Row = (this.layout.Row + this.layout.GetRowHeight());
                            if ((this.layout.Row > (this.layout.GetPageHeight() - (this.layout.GetRowHeight() * 3)))) {
                                this.writer.NewPage();
                            }
                            cell = new CellBox() {Left = 1, Top = this.layout.Row};
                            cell.dbs(90d);
                            cell.dbt(((double)((this.layout.Row + this.layout.GetRowHeight()))));
                            this.writer.WriteText(cell, (account + (StringTable.Get(-371548964) + (accountTitle + (StringTable.Get(-371548964) + this.localizer.Translate(StringTable.Get(-371535972)))))), this.boldStyle, System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(255))), System.Windows.TextAlignment.Left);
                            cell = new CellBox() {Left = 90, Top = this.layout.Row};
                            cell.dbs(115d);
                            cell.dbt(((double)((this.layout.Row + this.layout.GetRowHeight()))));
                            this.writer.WriteText(cell, amountTotal.ToString(StringTable.Get(-371550286)), this.boldStyle, System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(255))), System.Windows.TextAlignment.Right);
                            cell = new CellBox() {Left = 156, Top = this.layout.Row};
                            cell.dbs(179d);
                            cell.dbt(((double)((this.layout.Row + this.layout.GetRowHeight()))));
                            this.writer.WriteText(cell, balanceTotal.ToString(StringTable.Get(-371550286)), this.boldStyle, System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(255))), System.Windows.TextAlignment.Right);
                            // Leaves two row heights of space after each account's totals.
                            this.layout.Row = (this.layout.Row + (this.layout.GetRowHeight() * 2));
                        }
                        // After the last account of a group, two short rules (0–30 and 170 to page
                        // width) are drawn, with a bold caption under each. This closing block is
                        // written once per group.
                        this.layout.Row = (this.layout.Row + (this.layout.GetRowHeight() * 2));
                        if ((this.layout.Row > (this.layout.GetPageHeight() - (this.layout.GetRowHeight() * 3)))) {
                            this.writer.NewPage();
                        }
                        this.writer.DrawBox(0d, ((double)((this.layout.Row + this.layout.GetRowHeight()))), 30d, ((double)((this.layout.Row + this.layout.GetRowHeight()))), System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(0))), 1);
                        this.writer.DrawBox(170d, ((double)((this.layout.Row + this.layout.GetRowHeight()))), ((double)(this.layout.GetPageWidth())), ((double)((this.layout.Row + this.layout.GetRowHeight()))), System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(0))), 1);
                        this.layout.Row = (this.layout.Row + this.layout.GetRowHeight());
                        CellBox footer = new CellBox() {Left = 1, Top = this.layout.Row};
                        footer.dbs(30d);
                        footer.dbt(((double)((this.layout.Row + this.layout.GetRowHeight()))));
                        this.writer.WriteText(footer, this.localizer.Translate(StringTable.Get(-371530170)), this.boldStyle, System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(0))), System.Windows.TextAlignment.Left);
                        footer = new CellBox() {Left = 170, Top = this.layout.Row};
                        footer.dbs(199d);
                        footer.dbt(((double)((this.layout.Row + this.layout.GetRowHeight()))));
                        this.writer.WriteText(footer, this.localizer.Translate(StringTable.Get(-371530185)), this.boldStyle, System.Windows.Media.Color.FromRgb(((byte)(0)), ((byte)(0)), ((byte)(0))), System.Windows.TextAlignment.Right);
                    }
                    // Runs once, after every group is written: the last page is closed, pages are
                    // numbered and the file is saved. The viewer opens only if at least one page
                    // exists.
                    this.writer.ClosePage();
                    this.writer.NumberPages();
                    this.writer.Save();
                    if ((this.writer.PageCount() > 0)) {
                        this.writer.Show(false);
                    }
                }
                query.FreeQuery();
            }
            catch (System.Exception ex) {
                // Any exception in the run is shown as an error dialog with its message, so the
                // exception does not propagate past this method.
                DialogHelper.Show(this, this.localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
            }
            finally {
                // Clears the wait cursor on every path, including a failed query where it was
                // never set.
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
            // Always returns false, whether the report was produced or an error was shown.
            return false;
        }
        
        /// <summary>
        /// Called by the PageWriter it was handed to. Each call raises the page number by one,
        /// rebuilds the footer from that number and a translated suffix, then draws the header from
        /// the current layout.
        /// </summary>
        private void WritePageHeader() {
            this.layout.SetPageNumber((this.layout.GetPageNumber() + 1));
            this.layout.SetFooter((this.layout.GetPageNumber().ToString() + (StringTable.Get(-371552548) + this.localizer.Translate(StringTable.Get(-371548228)))));
            this.writer.DrawHeader(this.layout);
        }
    }
}
