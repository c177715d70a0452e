/*
 * Builds a printable interest report and shows it in a WPF window. Each constructor calls
 * InitializeFields, which registers the input fields on a BindingHost, wires OK_CommandExecuting
 * as its prepare step and SetCommandState as its save step, then starts the binding.
 * SetCommandState opens a header query (sqKerdes) and an entry query (sq1) and creates a
 * PageWriter with PrintPageHeader as its page-header callback. It then walks the entries in
 * groups, querying movements and rate periods for each entry to compute day counts and interest
 * rows. PrintPageHeader reads the current records of sq1 and sqKerdes, so those fields are state
 * shared between the report loop and the header callback. GLOBAL_table holds the layout that both
 * write through: the current row position, page size, columns and header cells.
 */
#region FŐPROGRAM OSZTÁLYOK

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
    #region Kamatszámítás

    /// <summary>
    /// Kamatszámítási riport
    /// </summary>
    public sealed partial class InterestReportWindow : BaseWindow
    {
        #region CONSTRUCTOR

        /// <summary>
        /// Stores three of its arguments, builds the fields and shows the window, so a caller only
        /// has to construct it. GLOBAL_startCode stays empty on this path, so the first field
        /// starts blank.
        /// </summary>
        public InterestReportWindow(string bankAccount, string accountNumber, string accountName, string currency, int openingBalance)
        {
            // InitializeComponent must run before InitializeFields, because that method passes the
            // named controls (searchBox, fromDateBox and the others) to CreateField.
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            GLOBAL_bankAccount = bankAccount; GLOBAL_accountNumber = accountNumber; GLOBAL_openingBalance = openingBalance;
            InitializeFields();
            this.Show();
        }

        /// <param name="b">Riport által használt Ablak Owner-e</param>
        public InterestReportWindow(Window b, string e)
        {
            // GLOBAL_startCode is readonly and can only be set in a constructor. It becomes the
            // initial value of the first bound field.
            GLOBAL_startCode = e;
            Owner = b;
            InitializeComponent();

            InitializeFields();
            this.Show();
        }

        #endregion CONSTRUCTOR

        #region PUBLIC METHOD

        /// <summary>
        /// Entry point that takes a CalculationContext. The constructor shows the window itself, so
        /// nothing needs to be returned, and the method returns an empty string on every call.
        /// </summary>
        public static string OpenReport(CalculationContext b)
        {
            new InterestReportWindow(b.Window, b.Argument);
            return String.Empty;
        }

        #endregion PUBLIC METHOD

        #region FIELDS

        private readonly Formatter GLOBAL_formatter = new Formatter();
        private readonly CodeValidator GLOBAL_codeValidator = new CodeValidator();
        /// <summary>
        /// Fetched from a global store by key and cast. If the stored object is of another type,
        /// the cast throws InvalidCastException while the window is being constructed.
        /// </summary>
        private readonly Shared.MyConnect GLOBAL_connect = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private string GLOBAL_bankAccount = String.Empty;
        private string GLOBAL_accountNumber = String.Empty;
        private string GLOBAL_accountName = String.Empty;
        private int GLOBAL_openingBalance;
        private BindingHost GLOBAL_binding;
        private readonly Localizer GLOBAL_localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly QueryService GLOBAL_query = new QueryService();
        private string GLOBAL_yearText;
        private string GLOBAL_selectedName;
        private DateTime GLOBAL_printDate;
        private DateTime GLOBAL_dateFrom;
        private DateTime GLOBAL_dateTo;
        private DateTime GLOBAL_asOfDate;
        private PageWriter GLOBAL_class_MSPrint;
        private TextStyle GLOBAL_fontHeDejavu;
        private TextStyle GLOBAL_fontHeCalibri;
        private TextStyle GLOBAL_fontHeBCalibri;
        private TextStyle GLOBAL_fontHeBCalibri08;
        /// <summary>
        /// Persists across report runs, so SetCommandState resets its page number, title, columns
        /// and header rows at the start of every run.
        /// </summary>
        private ReportLayout GLOBAL_table = CreateTable();
        private readonly string GLOBAL_startCode = String.Empty;
        /// <summary>
        /// sq1 and sqKerdes are assigned in SetCommandState and read by PrintPageHeader. Their null
        /// checks there keep the header from being drawn before either query exists.
        /// </summary>
        private Shared.MyQuery sq1 = null;
        private Shared.MyQuery sqKerdes = null;

        #endregion FIELDS

        /// <summary>
        /// Row = 999 is deliberately above the page-break threshold in PrintInterestRow, which is
        /// 270 − 2 × 5 = 260. The first row printed therefore starts a new page. Widths and heights
        /// share the unit used by the column bounds (0–195).
        /// </summary>
        private static ReportLayout CreateTable()
        {
            ReportLayout table = new ReportLayout() { Row = 999 };
            table.SetRowHeight(5);
            table.SetPageWidth(195);
            table.SetPageHeight(270);
            table.SetPageNumber(0);
            return table;
        }

        /// <summary>
        /// Builds the default date range from a year text loaded through the query service. If the
        /// converted year falls outside 1–9999, the DateTime constructor throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void InitializeFields()
        {
            GLOBAL_yearText = GLOBAL_query.SaveRecordFields(StringTable.Get(-371555379), null, null, null);

            DateTime date1 = new DateTime(GLOBAL_formatter.ToInt(GLOBAL_yearText), 1, 1);
            DateTime date2 = new DateTime(GLOBAL_formatter.ToInt(GLOBAL_yearText), 12, 31);
            // Prepare runs OK_CommandExecuting, and Save runs SetCommandState when the print
            // button triggers the binding.
            GLOBAL_binding = new BindingHost(this)
            {
                TableName = String.Empty,
                Window = this,
                Prepare = new InitializeCallback(OK_CommandExecuting),
                Mode = EditMode.Report,
                Save = new SaveCallback(SetCommandState),
                StatusPanel = typeCombo,
                SaveButton = printButton
            };

            // The first field takes GLOBAL_startCode as its value and edits searchBox. F1 is bound
            // to searchButton. fromDateBox is passed as the companion box that OK_CommandExecuting
            // later fills from a lookup on searchBox.Text.
            GLOBAL_binding.Fields.Add(GLOBAL_binding.CreateField(StringTable.Get(-371555396), GLOBAL_startCode, GLOBAL_localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(GLOBAL_binding.RunReportProcedure), titleLabel, searchBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Button = searchButton, Handler = new CommandHandler(GLOBAL_binding.ShowDetailsDialog) } }, fromDateBox));
            // This field and the next hold raw text (toDateBox, accountBox). SetCommandState reads
            // them back by the same keys with GetRawText and passes them as parameters to the
            // entry query.
            GLOBAL_binding.Fields.Add(GLOBAL_binding.CreateField(StringTable.Get(-371531269), StringTable.Get(-371531305), GLOBAL_localizer.Translate(StringTable.Get(-371587029)), StringTable.Get(-371555410), 5, 0, StringTable.Get(-371531319), new ValidationHandler(GLOBAL_binding.cuu), rangeLabel, toDateBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Button = toDateButton, Handler = new CommandHandler(GLOBAL_binding.ShowNotice) } }, (TextBox)null));
            GLOBAL_binding.Fields.Add(GLOBAL_binding.CreateField(StringTable.Get(-371531335), StringTable.Get(-371531369), GLOBAL_localizer.Translate(StringTable.Get(-371587029)), StringTable.Get(-371555410), 5, 0, StringTable.Get(-371531319), new ValidationHandler(GLOBAL_binding.cuu), rangeLabel, accountBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Button = accountButton, Handler = new CommandHandler(GLOBAL_binding.ShowWarning) } }, (TextBox)null));
            // The three date fields are read back by the same keys as GLOBAL_dateFrom,
            // GLOBAL_dateTo and GLOBAL_asOfDate. Their defaults are the first and last day of the
            // loaded year and the current time.
            GLOBAL_binding.Fields.Add(((FormController)GLOBAL_binding).CreateField(StringTable.Get(-371526026), date1, GLOBAL_localizer.Translate(StringTable.Get(-371546914)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(GLOBAL_binding.ValidateDate), rateLabel, rateBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = new CommandHandler(GLOBAL_binding.ShowCalendar) } }, (TextBox)null));
            GLOBAL_binding.Fields.Add(((FormController)GLOBAL_binding).CreateField(StringTable.Get(-371526046), date2, GLOBAL_localizer.Translate(StringTable.Get(-371546914)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(GLOBAL_binding.ValidateDate), rateLabel, asOfBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = new CommandHandler(GLOBAL_binding.ShowCalendar) } }, (TextBox)null));
            GLOBAL_binding.Fields.Add(((FormController)GLOBAL_binding).CreateField(StringTable.Get(-371587046), DateTime.Now, GLOBAL_localizer.Translate(StringTable.Get(-371587072)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(GLOBAL_binding.ValidateDate), asOfLabel, asOfDateBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = new CommandHandler(GLOBAL_binding.ShowCalendar) } }, (TextBox)null));
            // This numeric field's default comes from the query service. SetCommandState reads it
            // with GetNumber as dbNev, which multiplies every interest amount and rate.
            GLOBAL_binding.Fields.Add(GLOBAL_binding.CreateField(StringTable.Get(-371586062), GLOBAL_query.SaveRecordFields(StringTable.Get(-371586055), null, null, null), GLOBAL_localizer.Translate(StringTable.Get(-371586071)), StringTable.Get(-371548330), 6, 2, StringTable.Get(-371586088), new ValidationHandler(GLOBAL_binding.ValidateRequired), noteLabel, noteBox, (List<KeyBinding>)null, (TextBox)null));

            // Start must come after all fields have been added to Fields.
            GLOBAL_binding.Start();
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens a record list owned by this window. Its key, column arguments and the -1 are
            // passed through unchanged.
            new RecordListWindow((Window)this, (String)Formatter.GetGlobal(StringTable.Get(-371586104)), StringTable.Get(-371586115), StringTable.Get(-371586143), StringTable.Get(-371586153), -1);
        }

        #region QUERIES

        /// <summary>
        /// Prepare callback. It looks up a value for the code in searchBox and writes it into
        /// fromDateBox, which SetCommandState then uses as GLOBAL_selectedName in the output file
        /// name. It returns true on every call.
        /// </summary>
        private bool OK_CommandExecuting()
        {
            fromDateBox.Text = GLOBAL_query.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), searchBox.Text, StringTable.Get(-371555588), null);

            return true;
        }

        private static QueryParameter CreateParameter(string name, string value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(name);
            parameter.SetValue(value);
            return parameter;
        }

        /// <summary>
        /// Works out (end − base) − ((start − base) − offset), which equals end − start + offset
        /// days; the cast truncates any fraction. With start 30 days before end, offset 0 gives 30
        /// and offset 1 gives 31. Callers pass offset 0 for the first rate period and 1 afterwards,
        /// because later periods begin on the day after the previous end and would otherwise lose a
        /// day.
        /// </summary>
        private static long CountDays(DateTime baseDate, DateTime end, DateTime start, int offset)
        {
            double totalDBL = end.Subtract(baseDate).TotalDays;
            return (long)(totalDBL - (start.Subtract(baseDate).TotalDays - offset));
        }

        /// <summary>
        /// Size and native font come from GLOBAL_class_MSPrint, so this must be called after the
        /// PageWriter is created.
        /// </summary>
        private TextStyle CreateFont(string fontName, bool bold, int size)
        {
            TextStyle font = new TextStyle() { Name = fontName, Family = new FontFamily(fontName) };
            font.SetBold(bold);
            font.SetItalic(false);
            font.SetUnderline(false);
            font.Size = GLOBAL_class_MSPrint.ToFontSize(size);
            font.Font = GLOBAL_class_MSPrint.CreateFont(fontName, false, bold, false);
            return font;
        }

        /// <summary>
        /// Column bounds here match the cell bounds in PrintInterestRow one for one. Every column
        /// header uses GLOBAL_fontHeCalibri.
        /// </summary>
        private void AddColumn(double left, double right, string desc, TextAlignment alignment)
        {
            List<ColumnDefinition> columns = GLOBAL_table.GetColumns();
            ColumnDefinition column = new ColumnDefinition() { Left = left };
            column.aiy(right);
            column.Desc = desc;
            column.aiy(alignment);
            column.aix = GLOBAL_fontHeCalibri;
            columns.Add(column);
        }

        /// <summary>
        /// Draws one cell spanning the current row, from Row to Row + row height, in black
        /// GLOBAL_fontHeCalibri. It does not move Row; callers advance it.
        /// </summary>
        private void PrintCell(double left, double right, string text, TextAlignment alignment)
        {
            CellBox cell = new CellBox() { Left = left, Top = GLOBAL_table.Row };
            cell.dbs(right);
            cell.dbt((double)(GLOBAL_table.Row + GLOBAL_table.GetRowHeight()));
            GLOBAL_class_MSPrint.WriteText(cell, text, GLOBAL_fontHeCalibri, Color.FromRgb(0, 0, 0), alignment);
        }

        /// <summary>
        /// Prints one nine-cell detail row at the current Row and then moves down one row height.
        /// Because each group resets Row to 999, the first row of a group always goes onto a fresh
        /// page.
        /// </summary>
        private void PrintInterestRow(DateTime dtDATE1, DateTime dtDATE2, string sREFERENCE, string sREFERENCE_TYPE, double dbJAVITOTT, double dbKamatDates, long retVal, double dbValue, double dtTMDByVALUE)
        {
            // Ha a következő sor már nem fér ki, új oldal kezdődik
            if (GLOBAL_table.Row > GLOBAL_table.GetPageHeight() - GLOBAL_table.GetRowHeight() * 2)
            {
                GLOBAL_class_MSPrint.NewPage();
            }
            PrintCell(1d, 26d, GLOBAL_formatter.ToDateText(dtDATE1), TextAlignment.Left);
            PrintCell(26d, 51d, GLOBAL_formatter.ToDateText(dtDATE2), TextAlignment.Left);
            PrintCell(52d, 74d, sREFERENCE, TextAlignment.Left);
            PrintCell(75d, 92d, sREFERENCE_TYPE, TextAlignment.Left);
            // The four amount columns share one numeric format string from StringTable. The day
            // count is written with plain ToString.
            PrintCell(92d, 116d, dbJAVITOTT.ToString(StringTable.Get(-371549110)), TextAlignment.Right);
            PrintCell(116d, 136d, dbKamatDates.ToString(StringTable.Get(-371549110)), TextAlignment.Right);
            PrintCell(136d, 144d, retVal.ToString(), TextAlignment.Right);
            PrintCell(144d, 168d, dbValue.ToString(StringTable.Get(-371549110)), TextAlignment.Right);
            PrintCell(168d, 194d, dtTMDByVALUE.ToString(StringTable.Get(-371549110)), TextAlignment.Right);
            // Advances by the row height (5) so the next row or the group total sits directly
            // below.
            GLOBAL_table.Row += GLOBAL_table.GetRowHeight();
        }

        /// <summary>
        /// Kamatszámítás tételenként a kamatperiódusok alapján.
        /// Nem a riport devizanemében rögzített tételeknél az összeget a tétel árfolyamával váltjuk.
        /// </summary>
        private bool SetCommandState()
        {
            // Any exception restores the cursor and is reported as an error dialog. The method
            // still returns false afterwards.
            try
            {
                GLOBAL_selectedName = fromDateBox.Text;
                // The output file goes in the directory of the running executable. Its name is
                // formatted from a prefix, the translated report title and the selected name, each
                // passed through ToFileName.
                String outputPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), String.Format(StringTable.Get(-371532021) + GLOBAL_formatter.ToFileName(GLOBAL_localizer.Translate(StringTable.Get(-371586149))), (object)GLOBAL_formatter.ToFileName(GLOBAL_selectedName)));
                GLOBAL_printDate = DateTime.Now;
                string entriesSql = StringTable.Get(-371586175);
                string movementsSql = StringTable.Get(-371586374);
                string ratesSql = StringTable.Get(-371586504);
                // A single font name loaded through the query service is used for all four text
                // styles.
                string fontName = GLOBAL_query.SaveRecordFields(StringTable.Get(-371587601), null, null, null);
                string code = searchBox.Text;
                // These keys are the same ones used when the three date fields were registered, so
                // each value comes from its matching box.
                GLOBAL_dateFrom = GLOBAL_binding.GetDate(StringTable.Get(-371526026));
                GLOBAL_dateTo = GLOBAL_binding.GetDate(StringTable.Get(-371526046));
                GLOBAL_asOfDate = GLOBAL_binding.GetDate(StringTable.Get(-371587046));
                // 0001-01-01 serves only as the common base for CountDays, where it cancels out.
                DateTime date1_1 = new DateTime(1, 1, 1);
                var dtDispDateKif = GLOBAL_binding.GetRawText(StringTable.Get(-371531269));
                var dtDispDateNev = GLOBAL_binding.GetRawText(StringTable.Get(-371531335));
                double dbNev = GLOBAL_binding.GetNumber(StringTable.Get(-371586062));

                // Opens the header record for the code in searchBox. PrintPageHeader and the
                // currency value ezHufe both depend on it.
                sqKerdes = GLOBAL_query.OpenByIdWithTransaction(code, null);

                sq1 = GLOBAL_connect.AddQuery(entriesSql, new List<QueryParameter>() {
                CreateParameter(StringTable.Get(-371524298), code),
                CreateParameter(StringTable.Get(-371546803), dtDispDateKif),
                CreateParameter(StringTable.Get(-371546803), dtDispDateNev),
                CreateParameter(StringTable.Get(-371546914), GLOBAL_formatter.FormatDate(GLOBAL_dateFrom)),
                CreateParameter(StringTable.Get(-371546914), GLOBAL_formatter.FormatDate(GLOBAL_dateTo))
                }, true);
                // The report is built only when both the entry query and the header query have a
                // current record. Otherwise the information dialog at the else branch is shown.
                if (sq1.Status && sqKerdes.Status)
                {
                    // The wait cursor is set back to the arrow after the loop and in the catch
                    // block.
                    Mouse.OverrideCursor = Cursors.Wait;

                    // ezHufe is compared with each entry's type and each movement's currency. A
                    // match means the amount is taken from one column and used as is; a mismatch
                    // takes another column and converts by the entry's rate. It also fills the
                    // last column's header.
                    String ezHufe = sqKerdes.FieldGet(StringTable.Get(-371549322));
                    // PrintPageHeader is passed as the header callback. The show mode depends on
                    // the primary sort combo. The document name combines the selected name, title,
                    // date range, a timestamp when the secondary combo matches a given value, and
                    // the lower-cased primary combo value.
                    GLOBAL_class_MSPrint = new PageWriter(this, GLOBAL_localizer.Translate(StringTable.Get(-371586149)), ReportKind.Table, FontUnit.Millimeter, new Action(PrintPageHeader), PageSetting.Default, ((String)sortCombo.PrimaryCombo.SelectedValue == StringTable.Get(-371548732) ? ShowMode.Alternate : ShowMode.Default), GLOBAL_table.GetPageWidth(), outputPath, GLOBAL_formatter.ToFileName(GLOBAL_selectedName) + GLOBAL_formatter.ToFileName(GLOBAL_localizer.Translate(StringTable.Get(-371586149))) + GLOBAL_formatter.FormatDate(GLOBAL_dateFrom) + StringTable.Get(-371548739) + GLOBAL_formatter.FormatDate(GLOBAL_dateTo) + ((String)sortCombo.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? StringTable.Get(-371548739) + GLOBAL_formatter.blj(DateTime.Now) : String.Empty) + StringTable.Get(-371552548) + ((String)sortCombo.PrimaryCombo.SelectedValue).ToLower());

                    // Creates a bold 14 title style, a regular 9 style for cells, a bold 9 style
                    // for header labels and a regular 7 small style.
                    GLOBAL_fontHeDejavu = CreateFont(fontName, true, 14);
                    GLOBAL_fontHeCalibri = CreateFont(fontName, false, 9);
                    GLOBAL_fontHeBCalibri = CreateFont(fontName, true, 9);
                    GLOBAL_fontHeBCalibri08 = CreateFont(fontName, false, 7);

                    GLOBAL_table.SetPageNumber(0);
                    GLOBAL_table.SetTitle(GLOBAL_localizer.Translate(StringTable.Get(-371586149)));
                    GLOBAL_table.SetPeriod(String.Empty);
                    GLOBAL_table.SetCompany(String.Empty);
                    GLOBAL_table.SetExtraText(String.Empty);
                    GLOBAL_table.SetFooter(String.Empty);
                    GLOBAL_table.TitleStyle = GLOBAL_fontHeDejavu;
                    GLOBAL_table.HeaderStyle = GLOBAL_fontHeBCalibri;
                    GLOBAL_table.SmallStyle = GLOBAL_fontHeBCalibri08;

                    // A fresh column list prevents columns from piling up when the report is
                    // printed again from the same window.
                    GLOBAL_table.SetColumns(new List<ColumnDefinition>());
                    AddColumn(1d, 26d, GLOBAL_localizer.Translate(StringTable.Get(-371587618)), TextAlignment.Left);
                    AddColumn(26d, 51d, GLOBAL_localizer.Translate(StringTable.Get(-371587647)), TextAlignment.Left);
                    AddColumn(52d, 74d, GLOBAL_localizer.Translate(StringTable.Get(-371587664)), TextAlignment.Left);
                    AddColumn(75d, 92d, GLOBAL_localizer.Translate(StringTable.Get(-371587677)), TextAlignment.Left);
                    AddColumn(92d, 116d, GLOBAL_localizer.Translate(StringTable.Get(-371587691)), TextAlignment.Right);
                    AddColumn(116d, 136d, GLOBAL_localizer.Translate(StringTable.Get(-371587710)), TextAlignment.Right);
                    AddColumn(136d, 144d, GLOBAL_localizer.Translate(StringTable.Get(-371587728)), TextAlignment.Right);
                    AddColumn(144d, 168d, GLOBAL_localizer.Translate(StringTable.Get(-371587742)), TextAlignment.Right);
                    AddColumn(168d, 194d, String.Format(GLOBAL_localizer.Translate(StringTable.Get(-371587758)), (object)ezHufe), TextAlignment.Right);

                    // Header lines and cells are reset here and again by PrintPageHeader on every
                    // page.
                    GLOBAL_table.SetLineCount(0);
                    GLOBAL_table.SetSummaryRows(new List<SummaryRow>());
                    // The outer loop forms one group per run of consecutive sq1 rows that share
                    // the same account field value. The inner loop consumes that run through
                    // sq1.Skip. Equal values that are not adjacent form separate groups.
                    while (sq1.Status)
                    {
                        // Resetting Row to 999 forces the group's first detail row onto a new
                        // page. dbTMP_VALUE accumulates the group's converted interest for the
                        // total line.
                        GLOBAL_table.Row = 999;
                        var dbTMP_VALUE = 0d;

                        #region ACCOUNT_NUMBER SELECT

                        string accountNumber = sq1.FieldGet(StringTable.Get(-371546803));
                        while (sq1.Status && accountNumber == sq1.FieldGet(StringTable.Get(-371546803)))
                        {
                            var dtDATE1 = sq1.FieldGetDate(StringTable.Get(-371546914));
                            var dtDATE2 = sq1.FieldGetDate(StringTable.Get(-371546958));
                            var sREFERENCE = sq1.FieldGet(StringTable.Get(-371546891));
                            var sREFERENCE_TYPE = sq1.FieldGet(StringTable.Get(-371523656));
                            var dtCurrency = sq1.FieldGetDouble(StringTable.Get(-371587775));
                            var dbJAVITOTT = 0d;
                            // dbJAVITOTT is the balance that earns interest. Movements reduce it
                            // below.
                            if (sREFERENCE_TYPE == ezHufe)
                            {
                                dbJAVITOTT = sq1.FieldGetDouble(StringTable.Get(-371523670));
                            }
                            else
                            {
                                dbJAVITOTT = sq1.FieldGetDouble(StringTable.Get(-371523684));
                            }

                            // Movements for this entry up to the as-of date. The two middle
                            // parameters come from fields of the current sq1 row.
                            Shared.MyQuery sq2 = GLOBAL_connect.AddQuery(movementsSql, new List<QueryParameter>() {
                            CreateParameter(StringTable.Get(-371523698), code),
                            CreateParameter(StringTable.Get(-371523728), sq1.FieldGet(StringTable.Get(-371546905))),
                            CreateParameter(StringTable.Get(-371523742), sq1.FieldGet(StringTable.Get(-371523756))),
                            CreateParameter(StringTable.Get(-371523770), GLOBAL_formatter.FormatDate(GLOBAL_asOfDate))}, true);
                            Shared.MyQuery sqRates;
                            // dtRestStart begins at the entry's second date and moves to the
                            // latest movement date. The remainder calculation after the loop
                            // starts from it.
                            DateTime dtRestStart = dtDATE2;
                            if (sq2.Status)
                            {
                                // date1kulson starts at 0001-01-01 and later holds the day after
                                // the last counted stretch. After each movement it is set to
                                // dtRestStart.
                                DateTime date1kulson = new DateTime(1, 1, 1);
                                while (sq2.Status)
                                {
                                    DateTime movementDate = sq2.FieldGetDate(StringTable.Get(-371523770));
                                    string movementCurrency = sq2.FieldGet(StringTable.Get(-371523782));
                                    // A movement dated after dtDATE2 first earns interest on the
                                    // balance before the movement, up to the movement date. Only
                                    // then is it subtracted. A movement on or before dtDATE2 is
                                    // just subtracted, in the else branches.
                                    if (movementDate > dtDATE2)
                                    {
                                        // Rate periods are queried with dtDATE2 as the parameter.
                                        // The same query is reissued for each such movement and
                                        // for the remainder.
                                        sqRates = GLOBAL_connect.AddQuery(ratesSql, new List<QueryParameter>() {
                                        CreateParameter(StringTable.Get(-371587789), GLOBAL_formatter.FormatDate(dtDATE2))}, true);
                                        if (sqRates.Status)
                                        {
                                            // intNR is 0 until the first counted period, then 1,
                                            // matching the offset rule in CountDays. dtDate1 is
                                            // the movement date that ends this stretch.
                                            int intNR = 0;
                                            DateTime dtDate1 = movementDate;
                                            while (sqRates.Status)
                                            {
                                                DateTime DATE_FROM = sqRates.FieldGetDate(StringTable.Get(-371587803));
                                                DateTime DATE_TO = sqRates.FieldGetDate(StringTable.Get(-371587789));
                                                double rate = sqRates.FieldGetDouble(StringTable.Get(-371587817));
                                                // Rate periods that start on or after the as-of date
                                                // are ignored.
                                                if (GLOBAL_asOfDate > DATE_FROM)
                                                {
                                                    long retVal = 0;
                                                    bool counted = true;
                                                    if (GLOBAL_formatter.nxm(date1kulson))
                                                    {
                                                        // When nxm is true for date1kulson, only the rate
                                                        // period containing date1kulson is counted. Any
                                                        // other period sets counted to false and adds
                                                        // nothing.
                                                        if (DATE_FROM <= date1kulson && DATE_TO >= date1kulson)
                                                        {
                                                            // In each branch where the period reaches the
                                                            // movement date, the stretch ends at the movement
                                                            // date. The next stretch then begins the day after
                                                            // it.
                                                            if (DATE_TO >= dtDate1 && DATE_TO >= GLOBAL_asOfDate)
                                                            {
                                                                retVal = CountDays(date1_1, dtDate1, date1kulson, intNR);
                                                                date1kulson = dtDate1;
                                                                date1kulson = date1kulson.AddDays(1d);
                                                            }
                                                            else if (DATE_TO >= dtDate1)
                                                            {
                                                                if (DATE_TO < GLOBAL_asOfDate)
                                                                {
                                                                    retVal = CountDays(date1_1, dtDate1, date1kulson, intNR);
                                                                    date1kulson = dtDate1;
                                                                    date1kulson = date1kulson.AddDays(1d);
                                                                }
                                                                else
                                                                {
                                                                    retVal = CountDays(date1_1, dtDate1, date1kulson, intNR);
                                                                    date1kulson = dtDate1;
                                                                    date1kulson = date1kulson.AddDays(1d);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // The period ends before the movement, so counting
                                                                // stops at DATE_TO and the next period continues
                                                                // from DATE_TO + 1.
                                                                retVal = CountDays(date1_1, DATE_TO, date1kulson, intNR);
                                                                date1kulson = DATE_TO;
                                                                date1kulson = date1kulson.AddDays(1d);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            counted = false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // This branch counts from dtDATE2 instead of
                                                        // date1kulson and does not check that the period
                                                        // contains that start.
                                                        if (DATE_TO >= dtDate1 && DATE_TO >= GLOBAL_asOfDate)
                                                        {
                                                            retVal = CountDays(date1_1, dtDate1, dtDATE2, intNR);
                                                            date1kulson = dtDate1;
                                                            date1kulson = date1kulson.AddDays(1d);
                                                        }
                                                        else if (DATE_TO >= dtDate1)
                                                        {
                                                            retVal = CountDays(date1_1, dtDate1, dtDATE2, intNR);
                                                            date1kulson = dtDate1;
                                                            date1kulson = date1kulson.AddDays(1d);
                                                        }
                                                        else
                                                        {
                                                            retVal = CountDays(date1_1, DATE_TO, dtDATE2, intNR);
                                                            date1kulson = DATE_TO;
                                                            date1kulson = date1kulson.AddDays(1d);
                                                        }
                                                    }

                                                    if (counted)
                                                    {
                                                        intNR = 1;
                                                        // Worked example: balance 100000, rate 10, dbNev 1
                                                        // and 30 days give 100000 / 100 × 10 × 1 / 365 × 30
                                                        // ≈ 821.92.
                                                        var dbValue = dbJAVITOTT / 100d * rate * dbNev / 365d * retVal;

                                                        double dtTMDByVALUE = 0;

                                                        if (sREFERENCE_TYPE == ezHufe)
                                                        {
                                                            dtTMDByVALUE = dbValue;
                                                        }
                                                        else
                                                        {
                                                            // Entries whose type differs from ezHufe are
                                                            // converted by the entry's own rate field
                                                            // dtCurrency.
                                                            dtTMDByVALUE = dbValue * dtCurrency;
                                                        }

                                                        // Only positive converted amounts are printed and
                                                        // added to the group total. Zero or negative
                                                        // results, for example from a negative day count or
                                                        // balance, are dropped.
                                                        if (dtTMDByVALUE > 0d)
                                                        {
                                                            // The printed rate column is the period rate scaled
                                                            // by dbNev.
                                                            var dbKamatDates = rate * dbNev;
                                                            PrintInterestRow(dtDATE1, dtDATE2, sREFERENCE, sREFERENCE_TYPE, dbJAVITOTT, dbKamatDates, retVal, dbValue, dtTMDByVALUE);
                                                            dbTMP_VALUE += dtTMDByVALUE;
                                                        }
                                                    }
                                                }
                                                sqRates.Skip();
                                            }

                                            // The movement is subtracted only after its interest
                                            // stretch, so later stretches use the reduced balance.
                                            // Because this sits inside the rate-row check, a rate
                                            // query with no rows leaves the balance unchanged.
                                            if (movementCurrency == ezHufe)
                                            {
                                                dbJAVITOTT -= sq2.FieldGetDouble(StringTable.Get(-371523768));
                                            }
                                            else
                                            {
                                                dbJAVITOTT -= sq2.FieldGetDouble(StringTable.Get(-371523796));
                                            }
                                        }
                                        // The rate query is freed once per movement, whether or
                                        // not it returned rows.
                                        sqRates.FreeQuery();
                                    }
                                    else if (movementCurrency == ezHufe)
                                    {
                                        dbJAVITOTT -= sq2.FieldGetDouble(StringTable.Get(-371523768));
                                    }
                                    else
                                    {
                                        dbJAVITOTT -= sq2.FieldGetDouble(StringTable.Get(-371523796));
                                    }
                                    // Keeps the latest movement date, so an earlier-dated movement
                                    // later in the list cannot move the remainder start backwards.
                                    dtRestStart = movementDate > dtRestStart ? movementDate : dtRestStart;
                                    date1kulson = dtRestStart;
                                    sq2.Skip();
                                }
                            }
                            // A zero remaining balance skips the remainder calculation. Otherwise
                            // interest runs from dtRestStart to the as-of date across consecutive
                            // rate periods.
                            if (dbJAVITOTT != 0d)
                            {
                                sqRates = GLOBAL_connect.AddQuery(ratesSql, new List<QueryParameter>() {
                                CreateParameter(StringTable.Get(-371587789), GLOBAL_formatter.FormatDate(dtDATE2))}, true);
                                if (sqRates.Status)
                                {
                                    int intNR = 0;
                                    DateTime dtStart = dtRestStart;
                                    while (sqRates.Status)
                                    {
                                        DateTime DATE_FROM = sqRates.FieldGetDate(StringTable.Get(-371587803));
                                        DateTime DATE_TO = sqRates.FieldGetDate(StringTable.Get(-371587789));
                                        double rate = sqRates.FieldGetDouble(StringTable.Get(-371587817));
                                        // Only the period that contains dtStart and starts before
                                        // the as-of date is counted. Since dtStart then moves to
                                        // DATE_TO + 1, a following period is picked up only if it
                                        // appears later in the query order and covers that day.
                                        if (DATE_FROM <= dtStart && DATE_TO >= dtStart && GLOBAL_asOfDate > DATE_FROM)
                                        {
                                            long retVal;
                                            // The last stretch stops at the as-of date. Earlier
                                            // stretches stop at the period end. For example, a
                                            // start 89 days before the as-of date, within one
                                            // period and with intNR 0, gives 89 days.
                                            if (DATE_TO >= dtStart && DATE_TO >= GLOBAL_asOfDate)
                                            {
                                                retVal = CountDays(date1_1, GLOBAL_asOfDate, dtStart, intNR);
                                            }
                                            else
                                            {
                                                retVal = CountDays(date1_1, DATE_TO, dtStart, intNR);
                                            }
                                            intNR = 1;
                                            dtStart = DATE_TO;
                                            dtStart = dtStart.AddDays(1d);
                                            var dbValue = dbJAVITOTT / 100d * rate * dbNev / 365d * retVal;

                                            double dtTMDByVALUE = 0;

                                            if (sREFERENCE_TYPE == ezHufe)
                                            {
                                                dtTMDByVALUE = dbValue;
                                            }
                                            else
                                            {
                                                dtTMDByVALUE = dbValue * dtCurrency;
                                            }

                                            if (dtTMDByVALUE > 0d)
                                            {
                                                var dbKamatDates = rate * dbNev;
                                                PrintInterestRow(dtDATE1, dtDATE2, sREFERENCE, sREFERENCE_TYPE, dbJAVITOTT, dbKamatDates, retVal, dbValue, dtTMDByVALUE);
                                                dbTMP_VALUE += dtTMDByVALUE;
                                            }
                                        }
                                        sqRates.Skip();
                                    }
                                }
                                sqRates.FreeQuery();
                            }
                            // sq2 is freed even when it returned no rows. Skip then moves sq1 on,
                            // which may end the group or the whole report.
                            sq2.FreeQuery();
                            sq1.Skip();
                        }

                        #endregion ACCOUNT_NUMBER SELECT

                        // After the group's detail rows, a label and the group total are printed
                        // on the current line, with the total in the last column.
                        PrintCell(1d, 51d, GLOBAL_localizer.Translate(StringTable.Get(-371546986)) + StringTable.Get(-371549647), TextAlignment.Left);
                        PrintCell(168d, 194d, dbTMP_VALUE.ToString(StringTable.Get(-371549110)), TextAlignment.Right);
                    }
                    Mouse.OverrideCursor = Cursors.Arrow;
                    // The last page is closed before numbering and saving. The viewer opens only
                    // if at least one page was produced.
                    GLOBAL_class_MSPrint.ClosePage();
                    GLOBAL_class_MSPrint.NumberPages();
                    GLOBAL_class_MSPrint.Save();
                    if (GLOBAL_class_MSPrint.PageCount() > 0)
                    {
                        GLOBAL_class_MSPrint.Show(false);
                    }
                }
                else
                {
                    // Either the header record or the entry query returned nothing, so an
                    // information dialog is shown instead of a report.
                    DialogHelper.Show(this, GLOBAL_localizer.Translate(StringTable.Get(-371548216)), GLOBAL_localizer.Translate(StringTable.Get(-371523877)), MessageKind.Information);
                }
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = Cursors.Arrow;
                DialogHelper.Show(this, GLOBAL_localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
            }
            // Returns false on every path, including after a successful print.
            return false;
        }

        private void AddHeaderCell(string text, TextAlignment alignment, double left, double right, TextStyle font, bool lastInRow)
        {
            List<SummaryRow> cells = GLOBAL_table.GetSummaryRows();
            SummaryRow cell = new SummaryRow() { Desc = text };
            cell.atg(alignment);
            cell.Left = left;
            cell.atg(right);
            cell.atf = font;
            if (lastInRow)
            {
                int row = GLOBAL_table.GetLineCount();
                GLOBAL_table.SetLineCount(row + 1);
                cell.atg(row);
            }
            else
            {
                cell.atg(GLOBAL_table.GetLineCount());
            }
            cells.Add(cell);
        }

        /// <summary>
        /// Called by the PageWriter for each page. It rebuilds the header from the current sq1 and
        /// sqKerdes records, so each page shows the group being printed. Nothing is drawn when
        /// either query is missing or has no current record.
        /// </summary>
        private void PrintPageHeader()
        {
            // Clearing the line count and cells keeps headers from accumulating from page to page.
            GLOBAL_table.SetLineCount(0);
            GLOBAL_table.GetSummaryRows().Clear();
            if (sqKerdes != null && sqKerdes.Status && sq1 != null && sq1.Status)
            {
                // The header has two halves: the left, from 1 to 96, shows sqKerdes values, and
                // the right, from 98 to 194, shows sq1 values. Each row below is a label, a
                // separator and a value.
                AddHeaderCell(GLOBAL_localizer.Translate(StringTable.Get(-371587815)) + StringTable.Get(-371549647), TextAlignment.Left, 1d, 96d, GLOBAL_fontHeBCalibri, false);
                AddHeaderCell(GLOBAL_localizer.Translate(StringTable.Get(-371587029)) + StringTable.Get(-371549647), TextAlignment.Left, 98d, 194d, GLOBAL_fontHeBCalibri, true);

                AddHeaderCell(sqKerdes.FieldGet(StringTable.Get(-371555588)), TextAlignment.Left, 1d, 96d, GLOBAL_fontHeCalibri, false);
                AddHeaderCell(sq1.FieldGet(StringTable.Get(-371546817)), TextAlignment.Left, 98d, 194d, GLOBAL_fontHeCalibri, true);

                AddHeaderCell(sqKerdes.FieldGet(StringTable.Get(-371540030)) + StringTable.Get(-371548964) + sqKerdes.FieldGet(StringTable.Get(-371540044)) + StringTable.Get(-371552553) + sqKerdes.FieldGet(StringTable.Get(-371540058)), TextAlignment.Left, 1d, 96d, GLOBAL_fontHeCalibri, false);
                AddHeaderCell(sq1.FieldGet(StringTable.Get(-371585769)) + StringTable.Get(-371548964) + sq1.FieldGet(StringTable.Get(-371585767)) + StringTable.Get(-371552553) + sq1.FieldGet(StringTable.Get(-371585781)), TextAlignment.Left, 98d, 194d, GLOBAL_fontHeCalibri, true);

                AddHeaderCell(GLOBAL_localizer.Translate(StringTable.Get(-371587831)), TextAlignment.Left, 1d, 24d, GLOBAL_fontHeBCalibri, false);
                AddHeaderCell(StringTable.Get(-371549186), TextAlignment.Left, 30d, 32d, GLOBAL_fontHeBCalibri, false);
                AddHeaderCell(sqKerdes.FieldGet(StringTable.Get(-371527302)), TextAlignment.Left, 33d, 98d, GLOBAL_fontHeCalibri, false);
                AddHeaderCell(GLOBAL_localizer.Translate(StringTable.Get(-371587831)), TextAlignment.Left, 98d, 124d, GLOBAL_fontHeBCalibri, false);
                AddHeaderCell(StringTable.Get(-371549186), TextAlignment.Left, 125d, 127d, GLOBAL_fontHeBCalibri, false);
                AddHeaderCell(sq1.FieldGet(StringTable.Get(-371587845)), TextAlignment.Left, 128d, 194d, GLOBAL_fontHeCalibri, true);

                AddHeaderCell(GLOBAL_localizer.Translate(StringTable.Get(-371587859)), TextAlignment.Left, 1d, 30d, GLOBAL_fontHeBCalibri, false);
                AddHeaderCell(StringTable.Get(-371549186), TextAlignment.Left, 30d, 32d, GLOBAL_fontHeBCalibri, false);
                AddHeaderCell(sqKerdes.FieldGet(StringTable.Get(-371585680)), TextAlignment.Left, 33d, 98d, GLOBAL_fontHeCalibri, false);
                AddHeaderCell(GLOBAL_localizer.Translate(StringTable.Get(-371587859)), TextAlignment.Left, 98d, 124d, GLOBAL_fontHeBCalibri, false);
                AddHeaderCell(StringTable.Get(-371549186), TextAlignment.Left, 125d, 127d, GLOBAL_fontHeBCalibri, false);
                AddHeaderCell(sq1.FieldGet(StringTable.Get(-371546847)), TextAlignment.Left, 128d, 194d, GLOBAL_fontHeCalibri, true);

                AddHeaderCell(GLOBAL_localizer.Translate(StringTable.Get(-371587873)), TextAlignment.Left, 1d, 30d, GLOBAL_fontHeBCalibri, false);
                AddHeaderCell(StringTable.Get(-371549186), TextAlignment.Left, 30d, 32d, GLOBAL_fontHeBCalibri, false);
                // This last labelled row has only a left half, so its value cell closes the line.
                AddHeaderCell(sqKerdes.FieldGet(StringTable.Get(-371585707)), TextAlignment.Left, 33d, 98d, GLOBAL_fontHeCalibri, true);

                // Adds one blank line. With six labelled lines before it the count becomes 7, and
                // v4 = 7 + 2 = 9.
                var v3 = GLOBAL_table.GetLineCount();
                GLOBAL_table.SetLineCount(v3 + 1);
                double v4 = GLOBAL_table.GetLineCount() + 2;

                // Three cells spanning the full width on one line, aligned left, center and right.
                // The values on the next line are aligned the same way so they sit under their
                // labels.
                AddHeaderCell(GLOBAL_localizer.Translate(StringTable.Get(-371587890)), TextAlignment.Left, 1d, 194d, GLOBAL_fontHeBCalibri, false);
                AddHeaderCell(GLOBAL_localizer.Translate(StringTable.Get(-371587910)), TextAlignment.Center, 1d, 194d, GLOBAL_fontHeBCalibri, false);
                AddHeaderCell(GLOBAL_localizer.Translate(StringTable.Get(-371587928)), TextAlignment.Right, 1d, 194d, GLOBAL_fontHeBCalibri, true);

                AddHeaderCell(GLOBAL_formatter.ToDateText(GLOBAL_dateFrom), TextAlignment.Left, 1d, 194d, GLOBAL_fontHeCalibri, false);
                AddHeaderCell(GLOBAL_formatter.ToDateText(GLOBAL_dateTo), TextAlignment.Center, 1d, 194d, GLOBAL_fontHeCalibri, false);
                AddHeaderCell(GLOBAL_formatter.ToDateText(GLOBAL_asOfDate), TextAlignment.Right, 1d, 194d, GLOBAL_fontHeCalibri, true);

                // After the header is drawn, a vertical divider with coordinates 97, 10, 97, 9 × 5
                // = 45 separates the two halves. A horizontal rule at 45 spans the full 0–195
                // width.
                GLOBAL_class_MSPrint.DrawHeader(GLOBAL_table);
                GLOBAL_class_MSPrint.DrawBox(97d, 10d, 97d, GLOBAL_table.GetRowHeight() * v4, Color.FromRgb(0, 0, 0), 1);
                //A VÍZSZINTES VONAL KIHÚZÁSA
                GLOBAL_class_MSPrint.DrawBox(0d, GLOBAL_table.GetRowHeight() * v4, 195d, GLOBAL_table.GetRowHeight() * v4, Color.FromRgb(0, 0, 0), 1);
            }
        }

        #endregion QUERIES
    }

    #endregion Kamatszámítás
}
#endregion FŐPROGRAM OSZTÁLYOK
