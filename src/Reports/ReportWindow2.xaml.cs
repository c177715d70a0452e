/*
 * Builds a landscape account report window. The user picks an account code, a date range, a
 * numeric limit, an account type and whether to show detail rows. `BuildForm` registers these
 * inputs with a `DocumentController`, which calls `filter_initialization` to fill the dependent
 * controls and `btnfilter_Click` to produce the report. `btnfilter_Click` runs one summary query
 * and, if details are on, one detail query per summary row. It draws every row through `DrawCell`
 * at the vertical position held in the shared `ctx` layout, adds a totals row, then writes the
 * document and opens it. `PrintPageHeader` is the header callback given to `ReportDocument`; it
 * numbers pages through the same `ctx`.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace Reports
{
    public sealed partial class ReportWindow2 : BaseWindow
    {
        private readonly Formatter CS = new Formatter();
        private readonly ConfigStore CSK = new ConfigStore();
        /// <summary>
        /// Connection taken from a global registry and cast; it runs both the summary and the
        /// detail queries.
        /// </summary>
        private readonly Shared.MyConnect mCon = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private string sYear = string.Empty;
        private string sMonth = string.Empty;
        private string sType = string.Empty;
        private int nMaxRow;
        private DocumentController controller;
        /// <summary>
        /// Every visible caption, title and column heading passes through this localizer.
        /// </summary>
        private readonly Localizer loc = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly QueryService query = new QueryService();
        private ReportDocument doc;
        private TextStyle titleFont;
        private TextStyle normalFont;
        private TextStyle boldFont;
        private TextStyle smallFont;
        private TextStyle italicFont;
        /// <summary>
        /// Year string read once in `BuildForm`; it sets the default date range and the report's
        /// year field.
        /// </summary>
        private string sClick;
        private string sAccount;
        private DateTime printTime;
        /// <summary>
        /// Built when the field is initialized, so the layout exists before `BuildForm` or any
        /// report run touches it.
        /// </summary>
        private readonly ReportLayout ctx = CreateLayout();
        private string sId = string.Empty;
        /// <summary>
        /// Kept as a field so the combo's `ItemsSource` and the `IndexOf` lookup use the same list
        /// instance.
        /// </summary>
        private List<ListItem> typeItems;

        /// <summary>
        /// Stores year, month and row limit, then builds the form and shows the window; `Show`
        /// returns at once, so the window is not modal.
        /// </summary>
        public ReportWindow2(string year, string month, string typ, string mail, int maxRow)
        {
            this.InitializeComponent();

            Owner = Application.Current.MainWindow;

            sYear = year;
            sMonth = month;
            nMaxRow = maxRow;

            BuildForm();
            Show();
        }

        /// <summary>
        /// Presets the account code field with `ID` (passed to `CreateField` in `BuildForm`).
        /// `Owner` is set before `InitializeComponent` here, and after it in the other constructor.
        /// </summary>
        public ReportWindow2(Window owner, string ID)
        {
            sId = ID;

            Owner = owner;
            InitializeComponent();

            BuildForm();
            Show();
        }

        /// <summary>
        /// Opens the window as a side effect of construction and always returns an empty string,
        /// whatever the request holds.
        /// </summary>
        public static string OpenFromRequest(ReportRequest Proc)
        {
            new ReportWindow2(Proc.OwnerWindow, Proc.Code);

            return string.Empty;
        }

        /// <summary>
        /// Row starts at 999, well past the last usable row (195 − 3 × 4 = 183). So the first row
        /// placed in a run fails the page check and triggers `doc.NewPage` before anything is
        /// drawn. Width 281 leaves room for the rightmost column, which ends at 280.
        /// </summary>
        private static ReportLayout CreateLayout()
        {
            ReportLayout layout = new ReportLayout() { Row = 999 };
            layout.SetRowHeight(4);
            layout.SetPageWidth(281);
            layout.SetPageHeight(195);
            layout.SetPageNumber(0);
            return layout;
        }

        private void BuildForm()
        {
            sClick = query.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            // `sClick` must parse to a year from 1 to 9999 or the `DateTime` constructor throws.
            // With "2023" the default range is 2023-01-01 to 2023-12-31.
            DateTime _From = new DateTime(CS.ToInt(sClick), 1, 1);
            DateTime _To = new DateTime(CS.ToInt(sClick), 12, 31);

            // a felület összeállítása
            controller = new DocumentController(this)
            {
                Title = string.Empty,
                OwnerWindow = this,
                InitializeHandler = new IsReadyCheck(filter_initialization),
                Mode = EditMode.Report,
                RunHandler = new IsEnabledCheck(btnfilter_Click),
                PreviewPanel = previewSurface,
                PrintButton = printButton
            };
            // The account-code field: F1 runs the details dialog through `searchButton`, and
            // `accountNameBox` is the linked box that `filter_initialization` later fills with the
            // account's name.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371555396), sId, loc.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(controller.RunReportProcedure), heading, codeInput, new List<KeyBinding>()
            {
                new KeyBinding() { Key = System.Windows.Input.Key.F1, Button = searchButton, Handler = new IsValidCheck(controller.ShowDetailsDialog) }
            }, accountNameBox));
            // Start and end date fields share the same label, format, validator and F1 calendar.
            // They differ only in key, default value (`_From` versus `_To`) and target box.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371555520), _From, loc.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(controller.ValidateDate), dateLabel, startDateBox, new List<KeyBinding>()
            {
                new KeyBinding() { Key = System.Windows.Input.Key.F1, Handler = new IsValidCheck(controller.ShowCalendar) }
            }, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371555566), _To, loc.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(controller.ValidateDate), dateLabel, endDateBox, new List<KeyBinding>()
            {
                new KeyBinding() { Key = System.Windows.Input.Key.F1, Handler = new IsValidCheck(controller.ShowCalendar) }
            }, null));
            // Numeric limit field. Its key is the same one `btnfilter_Click` passes to
            // `controller.GetNumber`, so renaming one breaks the other.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371544472), query.SaveRecordFields(StringTable.Get(-371544484), null, null, null), loc.Translate(StringTable.Get(-371544499)), StringTable.Get(-371548330), 10, 0, StringTable.Get(-371544515), new ActionHandler(controller.ValidateNumber), yearLabel, yearBox, null, null));
            // `Build` runs after all four fields are added, so the controller sees the complete
            // field list.
            controller.Build();
        }

        /// <summary>
        /// Looks up the account name for the current code and fills the type combo from a
        /// three-item list. It selects the entry matching a fixed key, then returns true so the
        /// controller can continue.
        /// </summary>
        private bool filter_initialization()
        {
            accountNameBox.Text = query.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), codeInput.Text, StringTable.Get(-371555588), null);
            typeItems = query.BuildThreeItemListH();
            accountTypeBox.ItemsSource = typeItems;
            accountTypeBox.SelectedIndex = CS.IndexOf(StringTable.Get(-371551224), typeItems, MatchMode.Exact);

            return true;
        }

        /// <summary>
        /// Runs the report. It always returns false, and any exception is caught and shown in an
        /// error dialog instead of propagating to the controller.
        /// </summary>
        private bool btnfilter_Click()
        {
            try
            {
                sAccount = accountNameBox.Text;
                Shared.MyQuery myq2;
                DateTime dFrom = CS.ParseDate(startDateBox.Text);
                DateTime dMig = CS.ParseDate(endDateBox.Text);
                // The output path is the running executable's folder plus a name formatted from
                // the sanitized account name.
                string sPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371544554), CS.ToSafeName(sAccount)));

                printTime = DateTime.Now;

                double limit = controller.GetNumber(StringTable.Get(-371544472));
                string sMainSql = StringTable.Get(-371545614);
                string sDetailSql = StringTable.Get(-371545975);
                // Indexed by the type combo's value. Index 0 adds nothing to the SQL and 1 and 2
                // add a filter fragment. A value outside 0–2 throws and ends in the error dialog.
                string[] typeFilters = new[] { string.Empty, StringTable.Get(-371545375), StringTable.Get(-371545403) };
                string sRangeFormat = StringTable.Get(-371545415);
                string sLimit = CS.FormatNumber(controller.GetNumber(StringTable.Get(-371544472)), 0);
                int typeIndex = CS.ToInt((string)accountTypeBox.SelectedValue);
                bool showDetails = detailsCheckBox.IsChecked == true;
                string fontName = query.SaveRecordFields(StringTable.Get(-371552152), null, null, null);
                string amountFormat = StringTable.Get(-371550286);
                Color blue = Color.FromRgb(0, 0, 255);

                // Resetting the row and page number per run makes a repeated run restart numbering
                // at page 1 and force a fresh first page.
                ctx.Row = 999;
                ctx.SetPageNumber(0);

                // When the limit is 0, two of the format slots get a fixed string-table entry
                // instead of the formatted limit. The range slot and the other limit slots always
                // get `sLimit`.
                string sSql = string.Format(sMainSql, typeFilters[typeIndex], string.Format(sRangeFormat, sLimit, sLimit), limit == 0d ? StringTable.Get(-371550229) : sLimit, sLimit, limit == 0d ? StringTable.Get(-371550229) : sLimit, sLimit);
                List<QueryParameter> parameters = new List<QueryParameter>();
                // The parameter list is rebuilt for each detail query with the same date and code
                // values, so both queries see identical filters.
                parameters.Add(NewParameter(StringTable.Get(-371548683), CS.ToSqlDate(dFrom)));
                parameters.Add(NewParameter(StringTable.Get(-371548683), CS.ToSqlDate(dMig)));
                parameters.Add(NewParameter(StringTable.Get(-371548998), codeInput.Text));
                myq2 = mCon.AddQuery(sSql, parameters, true);
                // `Status` is true when the query is positioned on a row. With no rows, no
                // document is created, the wait cursor is never set, and only `FreeQuery` runs.
                if (myq2.Status)
                {
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                    // Sort order comes from the primary options combo. The file name joins the
                    // sanitized account name, both dates with dots turned into dashes, an optional
                    // timestamp when the secondary combo matches, and the lower-cased primary
                    // combo value.
                    doc = new ReportDocument(this, loc.Translate(StringTable.Get(-371545516)), PageOrientation.Landscape, PageOrientation2.Horizontal, new Action(PrintPageHeader), PageMargin.Normal, (string)optionsPanel.PrimaryCombo.SelectedValue == StringTable.Get(-371548732) ? SortOrder.Descending : SortOrder.Ascending, ctx.PageWidth, sPath, CS.ToSafeName(sAccount) + StringTable.Get(-371545522) + startDateBox.Text.Replace('.', '-') + StringTable.Get(-371548739) + endDateBox.Text.Replace('.', '-') + ((string)optionsPanel.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? StringTable.Get(-371548739) + CS.FormatTimestamp(DateTime.Now) : string.Empty) + StringTable.Get(-371552548) + ((string)optionsPanel.PrimaryCombo.SelectedValue).ToLower());

                    // Fonts are made after `doc` exists because `CreateFont` scales sizes and
                    // loads fonts through the document.
                    titleFont = CreateFont(fontName, true, false, 14);
                    normalFont = CreateFont(fontName, false, false, 9);
                    boldFont = CreateFont(fontName, true, false, 9);
                    italicFont = CreateFont(fontName, false, true, 9);
                    smallFont = CreateFont(fontName, false, false, 7);

                    ctx.Row = 999;
                    ctx.SetPageNumber(0);
                    ctx.SetTitle(loc.Translate(StringTable.Get(-371545516)));
                    ctx.SetYear(sClick);
                    ctx.SetAccount(sAccount);
                    ctx.SetNote(string.Empty);
                    // Holds the print date only until the first header; `PrintPageHeader` then
                    // overwrites the footer with the page number.
                    ctx.SetFooter(CS.FormatDate(printTime));
                    ctx.TitleFont = titleFont;
                    ctx.BoldFont = boldFont;
                    ctx.SmallFont = smallFont;
                    ctx.SetColumns(new List<ReportColumn>());
                    // Column headings exist only in detail mode. They are made after the fonts
                    // because `CreateColumn` reads `normalFont`.
                    if (showDetails)
                    {
                        ctx.Columns.Add(CreateColumn(1d, 30d, -371545561, TextAlignment.Left));
                        ctx.Columns.Add(CreateColumn(30d, 55d, -371545580, TextAlignment.Left));
                        ctx.Columns.Add(CreateColumn(55d, 80d, -371545598, TextAlignment.Left));
                        ctx.Columns.Add(CreateColumn(80d, 105d, -371546639, TextAlignment.Left));
                        ctx.Columns.Add(CreateColumn(105d, 130d, -371546644, TextAlignment.Left));
                        ctx.Columns.Add(CreateColumn(130d, 155d, -371546661, TextAlignment.Right));
                        ctx.Columns.Add(CreateColumn(155d, 180d, -371546678, TextAlignment.Right));
                        ctx.Columns.Add(CreateColumn(180d, 205d, -371546691, TextAlignment.Right));
                        ctx.Columns.Add(CreateColumn(205d, 230d, -371546708, TextAlignment.Right));
                        ctx.Columns.Add(CreateColumn(230d, 255d, -371546721, TextAlignment.Right));
                        ctx.Columns.Add(CreateColumn(255d, 280d, -371546738, TextAlignment.Right));
                    }

                    ctx.SetCellCount(0);
                    ctx.SetCells(new List<ReportCell>());
                    ReportCell titleCell = new ReportCell();
                    // One centered line across the page, from 1 to page width − 1, restating the
                    // date range and limit in the small font.
                    titleCell.Desc = loc.Translate(StringTable.Get(-371544337)) + StringTable.Get(-371548970) + startDateBox.Text + StringTable.Get(-371548739) + endDateBox.Text + StringTable.Get(-371551719) + loc.Translate(StringTable.Get(-371544499)) + StringTable.Get(-371548970) + sLimit;
                    titleCell.SetAlignment(TextAlignment.Center);
                    titleCell.Left = 1d;
                    titleCell.SetRight(ctx.PageWidth - 1);
                    titleCell.Font = smallFont;
                    // The next free cell index is taken from the count and the count is bumped, so
                    // indexes stay consecutive as cells are added.
                    int cellIndex = ctx.CellCount();
                    ctx.SetCellCount(cellIndex + 1);
                    titleCell.SetIndex(cellIndex);
                    ctx.Cells.Add(titleCell);

                    double totalA = 0d;
                    double totalB = 0d;
                    double totalAB = 0d;
                    double totalC = 0d;
                    double totalD = 0d;
                    double totalCD = 0d;
                    // Each summary row takes one row of height and may start a page. It adds to
                    // six running totals, draws in blue, then optionally lists its detail rows
                    // before moving on.
                    while (myq2.Status)
                    {
                        ctx.Row += ctx.RowHeight;
                        // The page ends when the row passes 195 − 3 × 4 = 183, leaving three rows
                        // of space at the bottom.
                        if (ctx.Row > ctx.PageHeight - ctx.RowHeight * 3)
                            doc.NewPage();

                        double valueA = myq2.FieldGetDouble(StringTable.Get(-371546767));
                        double valueB = myq2.FieldGetDouble(StringTable.Get(-371546781));
                        // The pair sum is taken from unrounded values and rounded by itself, so it
                        // can differ from the sum of the rounded parts. With 0.125 and 0.125, A
                        // and B show 0.13 each but the sum shows 0.25.
                        double sumAB = valueA;
                        sumAB += valueB;
                        valueA = Math.Round(valueA, 2, MidpointRounding.AwayFromZero);
                        valueB = Math.Round(valueB, 2, MidpointRounding.AwayFromZero);
                        sumAB = Math.Round(sumAB, 2, MidpointRounding.AwayFromZero);
                        double valueC = myq2.FieldGetDouble(StringTable.Get(-371546793));
                        double valueD = myq2.FieldGetDouble(StringTable.Get(-371546791));
                        double sumCD = valueC;
                        sumCD += valueD;
                        valueC = Math.Round(valueC, 2, MidpointRounding.AwayFromZero);
                        valueD = Math.Round(valueD, 2, MidpointRounding.AwayFromZero);
                        sumCD = Math.Round(sumCD, 2, MidpointRounding.AwayFromZero);
                        // Totals add the rounded values, so `totalAB` can differ from `totalA +
                        // totalB` by the per-row rounding gaps shown above.
                        totalA += valueA;
                        totalB += valueB;
                        totalAB += sumAB;
                        totalC += valueC;
                        totalD += valueD;
                        totalCD += sumCD;

                        string accountName = myq2.FieldGet(StringTable.Get(-371546817));
                        DrawCell(1d, 30d, myq2.FieldGet(StringTable.Get(-371546803)), normalFont, blue, TextAlignment.Left);
                        // Names over 36 characters are cut to 36 so they fit the 30–99 span.
                        DrawCell(30d, 99d, accountName.Length > 36 ? accountName.Substring(0, 36) : accountName, normalFont, blue, TextAlignment.Left);
                        DrawCell(100d, 130d, myq2.FieldGet(StringTable.Get(-371546847)), normalFont, blue, TextAlignment.Left);
                        DrawCell(130d, 155d, valueA.ToString(amountFormat), boldFont, blue, TextAlignment.Right);
                        DrawCell(155d, 180d, valueB.ToString(amountFormat), boldFont, blue, TextAlignment.Right);
                        DrawCell(180d, 205d, sumAB.ToString(amountFormat), boldFont, blue, TextAlignment.Right);
                        DrawCell(205d, 230d, valueC.ToString(amountFormat), boldFont, blue, TextAlignment.Right);
                        DrawCell(230d, 255d, valueD.ToString(amountFormat), boldFont, blue, TextAlignment.Right);
                        DrawCell(255d, 280d, sumCD.ToString(amountFormat), boldFont, blue, TextAlignment.Right);
                        if (showDetails)
                        {
                            List<QueryParameter> detailParameters = new List<QueryParameter>();
                            detailParameters.Add(NewParameter(StringTable.Get(-371548683), CS.ToSqlDate(dFrom)));
                            detailParameters.Add(NewParameter(StringTable.Get(-371548683), CS.ToSqlDate(dMig)));
                            detailParameters.Add(NewParameter(StringTable.Get(-371548998), codeInput.Text));
                            // The detail query gets the main filters plus this summary row's value
                            // from the same field shown in its first column, tying the details to
                            // that row.
                            detailParameters.Add(NewParameter(StringTable.Get(-371546803), myq2.FieldGet(StringTable.Get(-371546803))));
                            // The detail SQL gets the same type filter. When the limit is 0, it
                            // gets an empty string instead of the formatted limit.
                            var myQuery = mCon.AddQuery(string.Format(sDetailSql, typeFilters[typeIndex], limit == 0d ? string.Empty : sLimit), detailParameters, true);
                            if (myQuery.Status)
                            {
                                while (myQuery.Status)
                                {
                                    // The page check comes before the row increment here, and the
                                    // increment happens only for rows that get drawn.
                                    if (ctx.Row > ctx.PageHeight - ctx.RowHeight * 3)
                                        doc.NewPage();
                                    valueA = myQuery.FieldGetDouble(StringTable.Get(-371546767));
                                    valueB = myQuery.FieldGetDouble(StringTable.Get(-371546781));
                                    // Unlike the summary row, the detail sums are read from their
                                    // own columns rather than added up here.
                                    sumAB = myQuery.FieldGetDouble(StringTable.Get(-371546861));
                                    valueA = Math.Round(valueA, 2, MidpointRounding.AwayFromZero);
                                    valueB = Math.Round(valueB, 2, MidpointRounding.AwayFromZero);
                                    sumAB = Math.Round(sumAB, 2, MidpointRounding.AwayFromZero);
                                    valueC = myQuery.FieldGetDouble(StringTable.Get(-371546793));
                                    valueD = myQuery.FieldGetDouble(StringTable.Get(-371546791));
                                    sumCD = myQuery.FieldGetDouble(StringTable.Get(-371546878));
                                    valueC = Math.Round(valueC, 2, MidpointRounding.AwayFromZero);
                                    valueD = Math.Round(valueD, 2, MidpointRounding.AwayFromZero);
                                    sumCD = Math.Round(sumCD, 2, MidpointRounding.AwayFromZero);
                                    // A detail row whose six rounded values are all zero is
                                    // skipped and takes no vertical space.
                                    if (valueA != 0d || valueB != 0d || sumAB != 0d || valueC != 0d || valueD != 0d || sumCD != 0d)
                                    {
                                        ctx.Row += ctx.RowHeight;
                                        // Rows whose marker field equals a fixed value are set in
                                        // italics; all others use the normal font.
                                        TextStyle rowFont = myQuery.FieldGet(StringTable.Get(-371546905)) == StringTable.Get(-371546903) ? italicFont : normalFont;
                                        // Red when either second value reaches the limit. With a
                                        // limit of 50000, a B of 60000 turns the row red. With a
                                        // limit of 0, any row with a non-negative B or D is red.
                                        Color rowColor = valueB >= limit || valueD >= limit ? Color.FromRgb(255, 0, 0) : Color.FromRgb(0, 0, 0);
                                        DrawCell(1d, 30d, myQuery.FieldGet(StringTable.Get(-371546891)), rowFont, rowColor, TextAlignment.Left);
                                        DrawCell(30d, 55d, CS.FormatDate(myQuery.FieldGetDate(StringTable.Get(-371546914))), rowFont, rowColor, TextAlignment.Left);
                                        DrawCell(55d, 80d, CS.FormatDate(myQuery.FieldGetDate(StringTable.Get(-371546944))), rowFont, rowColor, TextAlignment.Left);
                                        DrawCell(80d, 105d, CS.FormatDate(myQuery.FieldGetDate(StringTable.Get(-371546958))), rowFont, rowColor, TextAlignment.Left);
                                        DrawCell(105d, 130d, myQuery.FieldGet(StringTable.Get(-371546972)), rowFont, rowColor, TextAlignment.Left);
                                        DrawCell(130d, 155d, valueA.ToString(amountFormat), rowFont, rowColor, TextAlignment.Right);
                                        DrawCell(155d, 180d, valueB.ToString(amountFormat), rowFont, rowColor, TextAlignment.Right);
                                        DrawCell(180d, 205d, sumAB.ToString(amountFormat), rowFont, rowColor, TextAlignment.Right);
                                        DrawCell(205d, 230d, valueC.ToString(amountFormat), rowFont, rowColor, TextAlignment.Right);
                                        DrawCell(230d, 255d, valueD.ToString(amountFormat), rowFont, rowColor, TextAlignment.Right);
                                        DrawCell(255d, 280d, sumCD.ToString(amountFormat), rowFont, rowColor, TextAlignment.Right);
                                    }

                                    myQuery.Skip();
                                }
                            }

                            // Freed whether or not the detail query returned rows, so each summary
                            // row releases its own detail query.
                            myQuery.FreeQuery();
                        }

                        myq2.Skip();
                    }

                    // The totals row takes one more row and may start a new page like any other
                    // row. Only its first column and the six amount columns are filled.
                    ctx.Row += ctx.RowHeight;
                    if (ctx.Row > ctx.PageHeight - ctx.RowHeight * 3)
                        doc.NewPage();
                    DrawCell(1d, 30d, loc.Translate(StringTable.Get(-371546986)), normalFont, blue, TextAlignment.Left);
                    DrawCell(130d, 155d, totalA.ToString(amountFormat), boldFont, blue, TextAlignment.Right);
                    DrawCell(155d, 180d, totalB.ToString(amountFormat), boldFont, blue, TextAlignment.Right);
                    DrawCell(180d, 205d, totalAB.ToString(amountFormat), boldFont, blue, TextAlignment.Right);
                    DrawCell(205d, 230d, totalC.ToString(amountFormat), boldFont, blue, TextAlignment.Right);
                    DrawCell(230d, 255d, totalD.ToString(amountFormat), boldFont, blue, TextAlignment.Right);
                    DrawCell(255d, 280d, totalCD.ToString(amountFormat), boldFont, blue, TextAlignment.Right);
                    // The document is finished, written and closed before it is opened, and it is
                    // opened only if at least one page was produced.
                    doc.FinishPage();
                    doc.WriteDocument();
                    doc.Close();
                    if (doc.PageCount() > 0)
                        doc.Open(false);
                }

                // Runs even when the summary query returned no rows.
                myq2.FreeQuery();
            }
            catch (Exception ex)
            {
                MessageDialog.Show(this, loc.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
            }
            finally
            {
                // Clears the wait cursor on every path: success, empty result or exception.
                System.Windows.Input.Mouse.OverrideCursor = null;
            }

            return false;
        }

        /// <summary>
        /// Packs a name and string value into a query parameter; dates arrive already converted by
        /// `ToSqlDate`.
        /// </summary>
        private static QueryParameter NewParameter(string name, string value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(name);
            parameter.SetValue(value);
            return parameter;
        }

        /// <summary>
        /// Requires a live `doc`: the point size is scaled and the font is loaded through it. Only
        /// the bold flag is passed to `LoadFont`, while italic is set on the style alone.
        /// </summary>
        private TextStyle CreateFont(string fontName, bool bold, bool italic, int size)
        {
            TextStyle style = new TextStyle() { Name = fontName, Family = new FontFamily(fontName) };
            style.SetBold(bold);
            style.SetItalic(italic);
            style.SetUnderline(false);
            style.Size = doc.ScaleFontSize(size);
            style.Font = doc.LoadFont(fontName, false, bold, false);
            return style;
        }

        /// <summary>
        /// Column heading text is translated from the given string-table id and always uses
        /// `normalFont`, so that font must already be set.
        /// </summary>
        private ReportColumn CreateColumn(double left, double right, int textId, TextAlignment alignment)
        {
            ReportColumn column = new ReportColumn() { Left = left };
            column.SetRight(right);
            column.Desc = loc.Translate(StringTable.Get(textId));
            column.SetAlignment(alignment);
            column.Font = normalFont;
            return column;
        }

        /// <summary>
        /// Cells span the current row, from `ctx.Row` to `ctx.Row + RowHeight`. Callers must
        /// advance `ctx.Row` before drawing a new line, or the text overlaps the previous one.
        /// </summary>
        private void DrawCell(double left, double right, string text, TextStyle font, Color color, TextAlignment alignment)
        {
            ReportCell2 cell = new ReportCell2() { Left = left, Top = ctx.Row };
            cell.SetRight(right);
            cell.SetBottom(ctx.Row + ctx.RowHeight);
            doc.DrawText(cell, text, font, color, alignment);
        }

        /// <summary>
        /// Header callback handed to `ReportDocument`. Each call raises the page number and
        /// rewrites the footer with it before drawing the header from `ctx`, so page numbering
        /// starts at 1 after the reset to 0.
        /// </summary>
        private void PrintPageHeader()
        {
            ctx.SetPageNumber(ctx.PageNumber + 1);
            ctx.SetFooter(ctx.PageNumber.ToString() + StringTable.Get(-371552548) + loc.Translate(StringTable.Get(-371548228)));
            doc.DrawHeader(ctx);
        }
    }
}
