/*
 * Builds a printable report for one account. A DocumentController form gathers the account, two
 * codes, a date range, report and print dates, customer details and notes, and Ok turns them into
 * a paged ReportDocument. Ok opens innen, with one row per match of the two codes and the account,
 * and runs two detail queries for each row. Rugo writes the item rows whose amount differs from
 * the payments summed for them, then closes each block with totals. Oke, the callback handed to
 * ReportDocument, rebuilds each page header from partnerQuery, the current innen row and customer
 * fields that Ok copies in first. layout.Row is the vertical cursor that every writer reads and
 * advances.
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
    public sealed partial class ReportPreviewWindow : BaseWindow
    {
        private readonly Formatter formatter = new Formatter();
        private readonly ConfigStore configStore = new ConfigStore();
        /// <summary>
        /// Connection read from a global registered under a StringTable key; every AddQuery in this
        /// window runs on it.
        /// </summary>
        private readonly Shared.MyConnect myConnect = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private string act_startdate = string.Empty;
        private string act_enddate = string.Empty;
        private string act_period = string.Empty;
        private int autostart = 0;
        /// <summary>
        /// Created by FullUp. It holds the input fields that Ok reads back by the same StringTable
        /// keys used to create them.
        /// </summary>
        private DocumentController controller;
        /// <summary>
        /// Translates every caption and label; its constructor argument is another global read when
        /// the window is constructed.
        /// </summary>
        private readonly Localizer otthon = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly QueryService liKonyvteca = new QueryService();
        /// <summary>
        /// Read once in FullUp; its numeric value gives the year of the default date range.
        /// </summary>
        private string businessYear;
        /// <summary>
        /// Copied from the print date field in Ok so that Oke can print it in the header and footer
        /// of every page.
        /// </summary>
        private DateTime printDate;
        /// <summary>
        /// Report under construction. Ok creates it before calling NewStyle, which needs it to size
        /// and create fonts.
        /// </summary>
        private ReportDocument varazsloszelvenye;
        /// <summary>
        /// Text styles set in Ok: normal is 14 bold for the title, fejlec is 10 regular for body
        /// rows and header values, vegso is 10 bold for header labels, and fooldaltablazat is 7
        /// regular as the small style.
        /// </summary>
        private TextStyle normal;
        private TextStyle fejlec;
        private TextStyle vegso;
        private TextStyle fooldaltablazat;
        /// <summary>
        /// Page geometry in report units: width 195, height 270, row height 5. Row is the current
        /// vertical position, and its starting value of 999 lies past 270, so the first page check
        /// finds the page full.
        /// </summary>
        private ReportLayout layout;
        /// <summary>
        /// Account preselected by the second constructor; it stays empty when the first constructor
        /// is used.
        /// </summary>
        private readonly string accountCode = string.Empty;
        /// <summary>
        /// These customer fields are copied from the form in Ok and read by Oke each time it builds
        /// a page header.
        /// </summary>
        private string customerName = string.Empty;
        private string customerCode = string.Empty;
        private string customerAddress = string.Empty;
        private string notes = string.Empty;
        /// <summary>
        /// innen is the outer query that Ok walks row by row, and partnerQuery holds the account's
        /// record. Oke prints from both and skips the header when either one is null or has no
        /// current row.
        /// </summary>
        private Shared.MyQuery innen;
        private Shared.MyQuery partnerQuery;

        /// <summary>
        /// Opens the window for a date range, owned by the main application window. The dates and
        /// autos are stored, then FullUp builds the form and Show displays it without blocking.
        /// </summary>
        public ReportPreviewWindow(string fromdate, string todate, string company, string partner, int autos)
        {
            // Layout is set up before anything else. Ok and Rugo read these sizes, and Oke raises
            // the page number from 0.
            layout = new ReportLayout { Row = 999 };
            layout.SetRowHeight(5);
            layout.SetPageWidth(195);
            layout.SetPageHeight(270);
            layout.SetPageNumber(0);
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            act_startdate = fromdate;
            act_enddate = todate;
            autostart = autos;
            FullUp();
            Show();
        }

        /// <summary>
        /// Opens the window preset to one account and owned by wi.
        /// </summary>
        public ReportPreviewWindow(Window wi, string account)
        {
            layout = new ReportLayout { Row = 999 };
            layout.SetRowHeight(5);
            layout.SetPageWidth(195);
            layout.SetPageHeight(270);
            layout.SetPageNumber(0);
            // Must be assigned before FullUp, which passes accountCode as the first field's
            // initial value.
            accountCode = account;
            Owner = wi;
            InitializeComponent();
            FullUp();
            Show();
        }

        /// <summary>
        /// Entry point for a ReportRequest. The constructor shows the window itself, so the
        /// instance is not kept and an empty string is returned at once.
        /// </summary>
        public static string ShowForRequest(ReportRequest request)
        {
            new ReportPreviewWindow(request.Window, request.Argument);
            return string.Empty;
        }

        private void FullUp()
        {
            // Read before the fields are created because the default dates below depend on it.
            businessYear = liKonyvteca.SaveRecordFields(StringTable.Get(-371555379), null, null, null);

            // The default range runs from the first to the last day of the year taken from
            // businessYear. DateTime throws ArgumentOutOfRangeException if ToInt yields a year
            // outside 1 to 9999.
            DateTime d1 = new DateTime(formatter.ToInt(businessYear), 1, 1);
            DateTime d2 = new DateTime(formatter.ToInt(businessYear), 12, 31);

            // Start is registered as Prepare and Ok as Save, so those two methods are the
            // controller's hooks into this window. closeButton serves as its save button.
            controller = new DocumentController(this)
            {
                TableName = string.Empty,
                Window = this,
                Prepare = new IsReadyCheck(Start),
                Mode = EditMode.Report,
                Save = new IsEnabledCheck(Ok),
                StatusPanel = summaryPanel,
                SaveButton = closeButton
            };
            // Account field, prefilled with accountCode. F1 or accountSearchButton opens the
            // details dialog, and accountNameBox is passed along with the account box.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371555396), accountCode, otthon.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(controller.LookupAndFill), labelAccount, accountCodeBox,
                        new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = accountSearchButton, Handler = new IsValidCheck(controller.ShowDetailsDialog) } }, accountNameBox));
            // The two code fields supply innen's parameters in Ok; each one has its own F1 button
            // and handler.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371531269), StringTable.Get(-371531305), otthon.Translate(StringTable.Get(-371531301)), StringTable.Get(-371555410), 5, 0, StringTable.Get(-371531319), new ActionHandler(controller.cuu), labelFirstCode, firstCodeBox,
                        new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = firstCodeButton, Handler = new IsValidCheck(controller.ShowNotice) } }, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371531335), StringTable.Get(-371531369), otthon.Translate(StringTable.Get(-371531301)), StringTable.Get(-371555410), 5, 0, StringTable.Get(-371531319), new ActionHandler(controller.cuu), labelFirstCode, secondCodeBox,
                        new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = secondCodeButton, Handler = new IsValidCheck(controller.ShowWarning) } }, null));
            // Date fields: from defaults to d1, to and report date default to d2, and print date
            // defaults to now. Ok reads them back with GetDate using these same keys, so a key
            // changed here must also be changed there.
            controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371526026), d1, otthon.Translate(StringTable.Get(-371546914)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(controller.ValidateDate), labelFromDate, fromDateBox,
                        new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(controller.ShowCalendar) } }, null));
            controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371526046), d2, otthon.Translate(StringTable.Get(-371546914)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(controller.ValidateDate), labelFromDate, toDateBox,
                        new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(controller.ShowCalendar) } }, null));
            controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371546958), d2, otthon.Translate(StringTable.Get(-371546958)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(controller.ValidateDate), labelToDate, reportDateBox,
                        new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(controller.ShowCalendar) } }, null));
            controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371526064), DateTime.Now, otthon.Translate(StringTable.Get(-371526074)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(controller.ValidateDate), labelPrintDate, printDateBox,
                        new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(controller.ShowCalendar) } }, null));
            // Free-text customer fields. Start fills them through LoadCustomer, and Ok copies them
            // into the customer fields used in the page header.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371526089), string.Empty, otthon.Translate(StringTable.Get(-371526088)), StringTable.Get(-371555410), 40, 0, StringTable.Get(-371526103), new ActionHandler(controller.ValidateValue), labelCustomerName, customerNameBox, null, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371526116), string.Empty, otthon.Translate(StringTable.Get(-371526142)), StringTable.Get(-371555410), 20, 0, StringTable.Get(-371527184), new ActionHandler(controller.ValidateValue), labelCustomerCode, customerCodeBox, null, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371527193), string.Empty, otthon.Translate(StringTable.Get(-371527193)), StringTable.Get(-371555410), 40, 0, StringTable.Get(-371526103), new ActionHandler(controller.ValidateValue), labelCustomerAddress, customerAddressBox, null, null));
            // Runs only after every field has been added.
            controller.Start();
        }

        /// <summary>
        /// Shows the lookup dialog modally with notesBox as its single input, so a choice made
        /// there lands in the notes that Oke prints on every page.
        /// </summary>
        private void Open(object sender, RoutedEventArgs e)
        {
            string qlista = string.Format(StringTable.Get(-371527189), StringTable.Get(-371527223));

            LookupDialog lista = new LookupDialog(StringTable.Get(-371527235), new List<TextInputHolder> {
                new TextInputHolder { Caption = StringTable.Get(-371527261), InputBox = notesBox } },
                qlista,
                DialogMode.File);
            lista.Owner = this;
            lista.ShowDialog();
        }

        /// <summary>
        /// Refills notesBox when the output type changes. The selected value picks one of two
        /// codes, and the first part of the pair read for that code becomes the notes text. The
        /// local vegso hides the vegso style field and receives the second part, which this method
        /// does not show.
        /// </summary>
        private void ValtozasEljaras(object sender, SelectionChangedEventArgs e)
        {
            string vegso = string.Empty, v1 = string.Empty;
            if ((string)outputCombo.SelectedValue == StringTable.Get(-371550229))
            {
                v1 = liKonyvteca.ReadPairFromCode(StringTable.Get(-371527278), out vegso);
            }
            else
            {
                v1 = liKonyvteca.ReadPairFromCode(StringTable.Get(-371527289), out vegso);
            }
            notesBox.Text = v1;
        }

        /// <summary>
        /// Fills the three customer boxes from the record opened for vv, or clears all three when
        /// the record does not open. The query is freed in both cases.
        /// </summary>
        private void LoadCustomer(string vv)
        {
            Shared.MyQuery kq = liKonyvteca.OpenByIdWithTransaction(vv, null);
            if (kq.Status)
            {
                customerNameBox.Text = kq.FieldGet(StringTable.Get(-371527288));
                customerCodeBox.Text = kq.FieldGet(StringTable.Get(-371527302));
                customerAddressBox.Text = kq.FieldGet(StringTable.Get(-371527316));
            }
            else
            {
                customerNameBox.Text = string.Empty;
                customerCodeBox.Text = string.Empty;
                customerAddressBox.Text = string.Empty;
            }
            kq.FreeQuery();
        }

        /// <summary>
        /// Prepare hook. It looks up the account name, loads the three combos with default
        /// selections (second item for report type, first item for period and output), and loads
        /// the customer for the account. It always returns true.
        /// </summary>
        private bool Start()
        {
            accountNameBox.Text = liKonyvteca.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), accountCodeBox.Text, StringTable.Get(-371555588), (QueryOptions)null);

            reportTypeCombo.ItemsSource = liKonyvteca.BuildTwoItemListE();
            reportTypeCombo.SelectedIndex = 1;
            periodCombo.ItemsSource = liKonyvteca.BuildOneItemList();
            periodCombo.SelectedIndex = 0;
            outputCombo.ItemsSource = liKonyvteca.BuildTwoItemListF();
            outputCombo.SelectedIndex = 0;

            LoadCustomer(accountCodeBox.Text);
            return true;
        }

        /// <summary>
        /// Save hook. It reads all inputs and opens innen and partnerQuery; when both have a row,
        /// it builds, saves and shows the report. Every path returns false.
        /// </summary>
        private bool Ok()
        {
            // The wait cursor stays on until rendering ends; both branches below restore the
            // arrow.
            Mouse.OverrideCursor = Cursors.Wait;
            string fontName;
            List<QueryParameter> paramok;
            Shared.MyQuery firstItems, secondItems;
            ListItem tip = (ListItem)outputCombo.SelectedItem;
            string account = accountCodeBox.Text;
            string accountName = accountNameBox.Text;
            string title = tip.Desc;
            // Output goes next to the running executable. The file name comes from a format string
            // plus the title, with the account name as its argument.
            string outputPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371532021) + formatter.ToFileName(title), formatter.ToFileName(accountName)));
            // kind picks the filter inserted into the detail query: 0 takes the first entry and 1
            // takes the empty string, which adds no filter text.
            string[] kindFilters = new string[] { StringTable.Get(-371527330), string.Empty };
            string accountQuery = StringTable.Get(-371527369);
            string detailTemplate = StringTable.Get(-371527500);
            string itemQuery = StringTable.Get(-371526878);
            string firstTable = StringTable.Get(-371526981);
            string secondTable = StringTable.Get(-371527051);
            DateTime fromDate = controller.GetDate(StringTable.Get(-371526026));
            DateTime toDate = controller.GetDate(StringTable.Get(-371526046));
            DateTime reportDate = controller.GetDate(StringTable.Get(-371546958));
            DateTime printedOn = controller.GetDate(StringTable.Get(-371526064));
            int kind = formatter.ToInt((string)reportTypeCombo.SelectedValue);
            string firstCode = controller.GetRawText(StringTable.Get(-371531269));
            string secondCode = controller.GetRawText(StringTable.Get(-371531335));
            // Stored in fields rather than locals because Oke reads them when each page header is
            // drawn.
            customerName = controller.GetRawText(StringTable.Get(-371526089));
            customerCode = controller.GetRawText(StringTable.Get(-371526116));
            customerAddress = controller.GetRawText(StringTable.Get(-371527193));
            notes = notesBox.Text;
            string partnerField = liKonyvteca.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), account, StringTable.Get(-371549322), (QueryOptions)null);
            string partnerKind = StringTable.Get(-371540775);
            // Kept in a field for Oke, since the account record supplies the page header.
            partnerQuery = liKonyvteca.OpenByIdWithTransaction(account, null);

            // innen binds firstCode and secondCode under the same parameter name, plus the
            // account.
            innen = myConnect.AddQuery(accountQuery, new List<QueryParameter>
            {
                Param(StringTable.Get(-371525667), firstCode),
                Param(StringTable.Get(-371525667), secondCode),
                Param(StringTable.Get(-371527089), account)
            }, true);

            // Nothing is built unless both queries have a current row; otherwise only the cursor
            // is restored.
            if (innen.Status && partnerQuery.Status)
            {
                fontName = liKonyvteca.SaveRecordFields(StringTable.Get(-371527119), null, null, null);

                // Oke is handed over as the document's callback. Sort order is descending only
                // when the primary option matches one value. The last argument joins the account
                // name, title, from and to dates, an optional value formatted from DateTime.Now
                // when the secondary option matches, and the primary option in lowercase.
                varazsloszelvenye = new ReportDocument(this, title, PageOrientation.Portrait, PageOrientation2.Portrait, new Action(Oke), PageMargin.Normal,
                    (string)printOptionsPanel.PrimaryCombo.SelectedValue == StringTable.Get(-371548732) ? SortOrder.Descending : SortOrder.Ascending,
                    layout.GetPageWidth(), outputPath,
                    formatter.ToFileName(accountName) + StringTable.Get(-371548739) + formatter.ToFileName(tip.Desc) + StringTable.Get(-371548739) + formatter.FormatDate(fromDate) + StringTable.Get(-371548739) + formatter.FormatDate(toDate)
                    + (((string)printOptionsPanel.SecondaryCombo.SelectedValue == StringTable.Get(-371548763)) ? StringTable.Get(-371548739) + formatter.blj(DateTime.Now) : string.Empty)
                    + StringTable.Get(-371552548) + ((string)printOptionsPanel.PrimaryCombo.SelectedValue).ToLower());

                // Styles are created after the document because NewStyle asks it for the font size
                // and the font.
                normal = NewStyle(fontName, true, 14);
                fejlec = NewStyle(fontName, false, 10);
                vegso = NewStyle(fontName, true, 10);
                fooldaltablazat = NewStyle(fontName, false, 7);
                printDate = printedOn;
                layout.SetTitle(tip.Desc);
                layout.SetPeriod(string.Empty);
                layout.SetCompany(string.Empty);
                layout.SetExtraText(string.Empty);
                layout.SetFooter(string.Empty);
                layout.TitleStyle = normal;
                layout.HeaderStyle = vegso;
                layout.SmallStyle = fooldaltablazat;
                layout.SetColumns(new List<ReportColumn>());
                // Column spans are in page units out of a width of 195, and the last column ends
                // at 194. Rugo writes its cells at nearly the same x positions, so a column moved
                // here needs its cells moved there too.
                AddColumn(1d, 40d, otthon.Translate(StringTable.Get(-371527136)), TextAlignment.Left);
                AddColumn(40d, 65d, otthon.Translate(StringTable.Get(-371527149)), TextAlignment.Left);
                AddColumn(63d, 88d, otthon.Translate(StringTable.Get(-371527163)), TextAlignment.Left);
                AddColumn(90d, 115d, otthon.Translate(StringTable.Get(-371585548)), TextAlignment.Left);
                AddColumn(115d, 145d, otthon.Translate(StringTable.Get(-371585561)), TextAlignment.Right);
                AddColumn(145d, 175d, otthon.Translate(StringTable.Get(-371585580)), TextAlignment.Right);
                AddColumn(176d, 194d, otthon.Translate(StringTable.Get(-371585596)), TextAlignment.Left);
                layout.SetLineCount(0);
                layout.SetSummaryRows(new List<ReportCell>());
                // A single parameter list, cleared and refilled for each innen row.
                paramok = new List<QueryParameter>();

                while (innen.Status)
                {
                    // Each innen row starts its own block. Page numbering restarts, and Row is set
                    // to 9999, past the 250 limit (270 − 4 × 5), so the first Rugo check starts a
                    // fresh page for the block.
                    layout.SetPageNumber(0);
                    layout.Row = 9999;
                    paramok.Clear();
                    paramok.Add(Param(StringTable.Get(-371524298), account));
                    paramok.Add(Param(StringTable.Get(-371546905), partnerKind));
                    // The current innen row's value is bound twice under the same name.
                    paramok.Add(Param(StringTable.Get(-371546803), innen.FieldGet(StringTable.Get(-371525667))));
                    paramok.Add(Param(StringTable.Get(-371546803), innen.FieldGet(StringTable.Get(-371525667))));
                    paramok.Add(Param(StringTable.Get(-371546914), formatter.FormatDate(fromDate)));
                    paramok.Add(Param(StringTable.Get(-371546914), formatter.FormatDate(toDate)));
                    // The report date is bound only for kind 0.
                    if (kind == 0)
                        paramok.Add(Param(StringTable.Get(-371546958), formatter.FormatDate(reportDate)));

                    // Both detail queries share the template and the parameters, and differ only
                    // in two inserted parts: a StringTable entry and the table name.
                    firstItems = myConnect.AddQuery(string.Format(detailTemplate, StringTable.Get(-371585610), partnerField, kindFilters[kind], firstTable), paramok, true);
                    secondItems = myConnect.AddQuery(string.Format(detailTemplate, StringTable.Get(-371585604), partnerField, kindFilters[kind], secondTable), paramok, true);
                    // Each query that has a row goes through Rugo in turn, first then second, and
                    // both share the same page and Row cursor.
                    if (firstItems.Status || secondItems.Status)
                    {
                        if (firstItems.Status)
                            Rugo(firstItems, account, partnerKind, reportDate, itemQuery);
                        if (secondItems.Status)
                            Rugo(secondItems, account, partnerKind, reportDate, itemQuery);
                    }
                    // Freed on every pass, whether or not they returned rows, before innen moves
                    // to its next row.
                    secondItems.FreeQuery();
                    firstItems.FreeQuery();
                    innen.Skip();
                }
                Mouse.OverrideCursor = Cursors.Arrow;
                // Finishing steps: close the last page, number the pages, save, and show the
                // preview only when at least one page was produced.
                varazsloszelvenye.ClosePage();
                varazsloszelvenye.NumberPages();
                varazsloszelvenye.Save();
                if (varazsloszelvenye.PageCount() > 0)
                    varazsloszelvenye.Show(false);
            }
            else
            {
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            // innen is freed on both branches.
            innen.FreeQuery();

            return false;
        }

        /// <summary>
        /// Writes one block of item rows from rugot. For each row it sums the payments that
        /// itemQuery returns and prints the row only when the formatted amount and formatted paid
        /// values differ, then adds a totals line and a remaining line. Example: an amount of 100
        /// with payments of 40 and 60 is skipped. With only 40 paid, the row prints, the totals
        /// become 100 and 40, and remaining is 60.
        /// </summary>
        private void Rugo(Shared.MyQuery rugot, string account, string partnerKind, DateTime reportDate, string itemQuery)
        {
            Shared.MyQuery ujlekerdezes;
            double Osszbrutto = 0, Osszbrutto_forintban = 0;
            double paid, remaining;
            // azon is read from the first row before the loop and repeated on both summary lines.
            string azon = rugot.FieldGet(StringTable.Get(-371523656));

            while (rugot.Status)
            {
                // With a height of 270 and a row height of 5, a new page starts once Row passes
                // 250, which keeps the bottom four rows free. Oke's footer sits between 260 and
                // 265.
                if (layout.Row > layout.GetPageHeight() - layout.GetRowHeight() * 4)
                    varazsloszelvenye.NewPage();

                // Payments are queried for each item row, keyed by account, partnerKind, a field
                // of that row and the report date.
                ujlekerdezes = myConnect.AddQuery(itemQuery, new List<QueryParameter>
                {
                    Param(StringTable.Get(-371523698), account),
                    Param(StringTable.Get(-371523728), partnerKind),
                    Param(StringTable.Get(-371523742), rugot.FieldGet(StringTable.Get(-371523756))),
                    Param(StringTable.Get(-371523770), formatter.FormatDate(reportDate))
                }, true);

                paid = 0;
                while (ujlekerdezes.Status)
                {
                    // A payment row counts toward paid only when its field equals the same rugot
                    // field that fills azon and the last column.
                    if (rugot.FieldGet(StringTable.Get(-371523656)) == ujlekerdezes.FieldGet(StringTable.Get(-371523782)))
                        paid += ujlekerdezes.FieldGetDouble(StringTable.Get(-371523768));
                    ujlekerdezes.Skip();
                }
                ujlekerdezes.FreeQuery();

                // Both values are formatted with the same format string before comparison, so they
                // count as equal exactly when their printed texts match.
                if (rugot.FieldGetDouble(StringTable.Get(-371523670)).ToString(StringTable.Get(-371549110)) != paid.ToString(StringTable.Get(-371549110)))
                {
                    if (layout.Row > layout.GetPageHeight() - layout.GetRowHeight() * 4)
                        varazsloszelvenye.NewPage();
                    varazsloszelvenye.WriteText(Cell(1d, 40d), rugot.FieldGet(StringTable.Get(-371546891)), fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                    varazsloszelvenye.WriteText(Cell(40d, 65d), formatter.ToDateText(rugot.FieldGetDate(StringTable.Get(-371546914))), fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                    varazsloszelvenye.WriteText(Cell(63d, 90d), formatter.ToDateText(rugot.FieldGetDate(StringTable.Get(-371546958))), fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                    varazsloszelvenye.WriteText(Cell(90d, 115d), formatter.ToDateText(rugot.FieldGetDate(StringTable.Get(-371546944))), fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                    varazsloszelvenye.WriteText(Cell(115d, 145d), rugot.FieldGetDouble(StringTable.Get(-371523670)).ToString(StringTable.Get(-371549110)), fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    varazsloszelvenye.WriteText(Cell(145d, 175d), paid.ToString(StringTable.Get(-371549110)), fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    varazsloszelvenye.WriteText(Cell(176d, 194d), rugot.FieldGet(StringTable.Get(-371523656)), fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                    // The totals include only printed rows, so fully paid items affect neither
                    // total.
                    Osszbrutto += rugot.FieldGetDouble(StringTable.Get(-371523670));
                    Osszbrutto_forintban += paid;
                    // Row advances by one row height per written line, and every Cell reads it as
                    // its top.
                    layout.Row += layout.GetRowHeight();
                }
                rugot.Skip();
            }
            // remaining is the total amount minus the total paid, taken over the printed rows.
            remaining = Osszbrutto;
            remaining -= Osszbrutto_forintban;

            // A rule across the full width sits above the totals, and another one after the
            // remaining line closes the block.
            varazsloszelvenye.DrawBox(0d, (double)layout.Row, (double)layout.GetPageWidth(), (double)layout.Row, Color.FromRgb(0, 0, 0), 1);
            if (layout.Row > layout.GetPageHeight() - layout.GetRowHeight() * 4)
                varazsloszelvenye.NewPage();

            varazsloszelvenye.WriteText(Cell(1d, 40d), otthon.Translate(StringTable.Get(-371546986)) + StringTable.Get(-371549647), fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Left);
            varazsloszelvenye.WriteText(Cell(115d, 145d), Osszbrutto.ToString(StringTable.Get(-371549110)), fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            varazsloszelvenye.WriteText(Cell(145d, 175d), Osszbrutto_forintban.ToString(StringTable.Get(-371549110)), fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            varazsloszelvenye.WriteText(Cell(176d, 194d), azon, fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Left);

            layout.Row += layout.GetRowHeight();
            if (layout.Row > layout.GetPageHeight() - layout.GetRowHeight() * 4)
                varazsloszelvenye.NewPage();

            varazsloszelvenye.WriteText(Cell(1d, 40d), otthon.Translate(StringTable.Get(-371585629)), fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Left);
            varazsloszelvenye.WriteText(Cell(145d, 175d), remaining.ToString(StringTable.Get(-371549110)), fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            varazsloszelvenye.WriteText(Cell(176d, 194d), azon, fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Left);

            layout.Row += layout.GetRowHeight();
            varazsloszelvenye.DrawBox(0d, (double)layout.Row, (double)layout.GetPageWidth(), (double)layout.Row, Color.FromRgb(0, 0, 0), 1);
        }

        /// <summary>
        /// Callback given to ReportDocument. It raises the page number, sets the footer text, and
        /// rebuilds the header rows from empty so each page header is complete on its own. Header
        /// rows are written only while innen and partnerQuery are open and positioned on a row.
        /// </summary>
        private void Oke()
        {
            layout.SetPageNumber(layout.GetPageNumber() + 1);
            layout.SetFooter(layout.GetPageNumber().ToString() + StringTable.Get(-371552548) + otthon.Translate(StringTable.Get(-371548228)));
            layout.SetLineCount(0);
            layout.GetSummaryRows().Clear();
            if (innen != null && innen.Status && partnerQuery != null && partnerQuery.Status)
            {
                AddHeaderLabel(otthon.Translate(StringTable.Get(-371585647)));
                AddHeaderValue(partnerQuery.FieldGet(StringTable.Get(-371555588)), 40d, (double)(layout.GetPageWidth() - 1));
                AddHeaderValue(partnerQuery.FieldGet(StringTable.Get(-371540030)) + StringTable.Get(-371548964) + partnerQuery.FieldGet(StringTable.Get(-371540044)) + StringTable.Get(-371552553) + partnerQuery.FieldGet(StringTable.Get(-371540058)), 40d, (double)(layout.GetPageWidth() - 1));
                AddHeaderLabel(otthon.Translate(StringTable.Get(-371585650)));
                AddHeaderValue(partnerQuery.FieldGet(StringTable.Get(-371585680)), 40d, (double)(layout.GetPageWidth() - 1));
                AddHeaderLabel(otthon.Translate(StringTable.Get(-371585694)));
                AddHeaderValue(partnerQuery.FieldGet(StringTable.Get(-371585707)), 40d, (double)(layout.GetPageWidth() - 1));
                AddHeaderLabel(otthon.Translate(StringTable.Get(-371585721)));
                AddHeaderValue(partnerQuery.FieldGet(StringTable.Get(-371539975)), 40d, (double)(layout.GetPageWidth() - 1));
                AddHeaderLabel(otthon.Translate(StringTable.Get(-371585738)));
                // The print date value stops at half the page width; the other values stop at the
                // width minus 1.
                AddHeaderValue(formatter.ToDateText(printDate), 40d, (double)(layout.GetPageWidth() / 2));
                AddHeaderLabel(otthon.Translate(StringTable.Get(-371526088)));
                AddHeaderValue(customerName, 40d, (double)(layout.GetPageWidth() - 1));
                AddHeaderLabel(otthon.Translate(StringTable.Get(-371526142)));
                AddHeaderValue(customerCode, 40d, (double)(layout.GetPageWidth() - 1));
                AddHeaderLabel(otthon.Translate(StringTable.Get(-371527193)));
                AddHeaderValue(customerAddress, 40d, (double)(layout.GetPageWidth() - 1));

                // Raising the line count leaves a blank header line between groups.
                layout.SetLineCount(layout.GetLineCount() + 1);

                // This second group describes the current innen row, so the header changes when Ok
                // moves innen to its next row.
                AddHeaderLabel(otthon.Translate(StringTable.Get(-371585735)));
                AddHeaderValue(innen.FieldGet(StringTable.Get(-371546817)), 40d, (double)(layout.GetPageWidth() - 1));
                AddHeaderValue(innen.FieldGet(StringTable.Get(-371585769)) + StringTable.Get(-371548964) + innen.FieldGet(StringTable.Get(-371585767)) + StringTable.Get(-371552553) + innen.FieldGet(StringTable.Get(-371585781)), 40d, (double)(layout.GetPageWidth() - 1));

                layout.SetLineCount(layout.GetLineCount() + 1);

                // Notes become one header line per line break, with carriage returns turned into
                // spaces: "a\r\nb" gives "a " and "b". Empty notes still produce one empty line.
                string[] mini = notes.Replace('\r', ' ').Split('\n');
                for (int v = 0; v < mini.Length; v++)
                {
                    AddHeaderValue(mini[v], 1d, (double)(layout.GetPageWidth() - 1));
                }
                // The header is drawn only after all of its rows are queued.
                varazsloszelvenye.DrawHeader(layout);

                // The footer occupies the band from 260 to 265, which is 270 minus two row heights
                // and minus one row height.
                ReportCell2 footer = new ReportCell2 { Left = 1d, Top = layout.GetPageHeight() - layout.GetRowHeight() * 2 };
                footer.dbs((double)(layout.GetPageWidth() - 1));
                footer.dbt((double)(layout.GetPageHeight() - layout.GetRowHeight()));
                varazsloszelvenye.WriteText(footer, partnerQuery.FieldGet(StringTable.Get(-371540044)) + StringTable.Get(-371552553) + formatter.ToDateText(printDate), fejlec, Color.FromRgb(0, 0, 0), TextAlignment.Left);
            }
        }

        /// <summary>
        /// Builds a named query parameter. Values are passed as strings, so dates are formatted
        /// before they are bound.
        /// </summary>
        private static QueryParameter Param(string name, string value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(name);
            parameter.SetValue(value);
            return parameter;
        }

        /// <summary>
        /// Builds a style that is neither italic nor underlined. varazsloszelvenye must already
        /// exist, because the size and font come from it.
        /// </summary>
        private TextStyle NewStyle(string fontName, bool bold, int size)
        {
            TextStyle style = new TextStyle
            {
                Name = fontName,
                Family = new FontFamily(fontName)
            };
            style.SetBold(bold);
            style.SetItalic(false);
            style.SetUnderline(false);
            style.Size = varazsloszelvenye.ToFontSize(size);
            style.Font = varazsloszelvenye.CreateFont(fontName, false, bold, false);
            return style;
        }

        /// <summary>
        /// Adds a header column using fejlec to the layout's column list, which Ok resets before
        /// adding columns.
        /// </summary>
        private void AddColumn(double left, double right, string desc, TextAlignment alignment)
        {
            ReportColumn column = new ReportColumn { Left = left };
            column.aiy(right);
            column.Desc = desc;
            column.aiy(alignment);
            column.aix = fejlec;
            layout.GetColumns().Add(column);
        }

        /// <summary>
        /// The cell spans left to right horizontally and one row height down from the current Row;
        /// for example, a Row of 30 gives a top of 30 and a bottom of 35.
        /// </summary>
        private ReportCell2 Cell(double left, double right)
        {
            ReportCell2 cell = new ReportCell2 { Left = left, Top = layout.Row };
            cell.dbs(right);
            cell.dbt((double)(layout.Row + layout.GetRowHeight()));
            return cell;
        }

        /// <summary>
        /// Queues a label at x 1 to 35 and a mark at 35 to 37 on the current header line without
        /// advancing the line, so the AddHeaderValue call that follows lands on the same line.
        /// </summary>
        private void AddHeaderLabel(string desc)
        {
            ReportCell label = new ReportCell { Desc = desc };
            label.atg(TextAlignment.Left);
            label.Left = 1d;
            label.atg(35d);
            label.atf = vegso;
            label.atg(layout.GetLineCount());
            layout.GetSummaryRows().Add(label);

            ReportCell mark = new ReportCell { Desc = StringTable.Get(-371549186) };
            mark.atg(TextAlignment.Left);
            mark.Left = 35d;
            mark.atg(37d);
            mark.atf = vegso;
            mark.atg(layout.GetLineCount());
            layout.GetSummaryRows().Add(mark);
        }

        /// <summary>
        /// Queues a value on the current header line and then advances the line count, so
        /// consecutive values stack on separate lines. A value without a preceding label, such as
        /// the second partner line, sits under the previous one.
        /// </summary>
        private void AddHeaderValue(string desc, double left, double right)
        {
            ReportCell value = new ReportCell { Desc = desc };
            value.atg(TextAlignment.Left);
            value.Left = left;
            value.atg(right);
            value.atf = fejlec;
            int row = layout.GetLineCount();
            layout.SetLineCount(row + 1);
            value.atg(row);
            layout.GetSummaryRows().Add(value);
        }
    }
}
