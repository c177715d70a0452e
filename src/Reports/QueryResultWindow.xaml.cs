/*
 * Shows a WPF form where the user enters a source code and two from/to ranges, then prints the
 * matching FOLYOSZAMLAK rows as a paged report and, if a check box is ticked, also exports them to
 * an HTML file. A constructor or Launch stores the captions, calls SetupFields and shows the
 * window. SetupFields registers five input fields with a DocumentController and gives it
 * LoadDefaults and RunReport as its load and run callbacks. RunReport runs the SQL query and fills
 * the shared layout field with fonts, columns and header cells. It then walks the rows, writing
 * detail lines, a subtotal for each subgroup and a total for each group. WritePageHeader is handed
 * to the ReportDocument as an Action; it numbers pages and writes the header from the same layout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace Reports
{
    /// <summary>
    /// Interaction logic for QueryResultWindow.xaml
    /// </summary>
    public sealed partial class QueryResultWindow : BaseWindow
    {
        /// <summary>
        /// Used for integer parsing, file-name sanitising and date formatting in RunReport.
        /// </summary>
        private readonly Formatter formatter = new Formatter();
        private readonly ConfigStore configStore = new ConfigStore();
        /// <summary>
        /// Looked up by a StringTable key through Formatter.FindResource and cast to MyConnect.
        /// Both queries in RunReport are opened on this connection, so the cast throws while the
        /// window is being built if the resource is of another type.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)Formatter.FindResource(StringTable.Get(-371555370));
        private string openerName = String.Empty;
        private string captionText = String.Empty;
        private string extraText = String.Empty;
        private int modeValue;
        private DocumentController controller;
        /// <summary>
        /// Every caption, column title and message text in this window passes through this
        /// localizer. It is built from a string resource looked up the same way as the connection.
        /// </summary>
        private readonly Localizer localizer = new Localizer((String)Formatter.FindResource(StringTable.Get(-371555386)));
        private readonly QueryService queryService = new QueryService();
        /// <summary>
        /// Created anew on each RunReport call once the query has rows. WritePageHeader reads it,
        /// so it must be assigned before the document asks for a page header.
        /// </summary>
        private ReportDocument document;
        private TextStyle titleStyle;
        private TextStyle normalStyle;
        private TextStyle boldStyle;
        private TextStyle smallStyle;
        private String headerText;
        private String reportName;
        private DateTime reportTime;
        /// <summary>
        /// State shared by RunReport and WritePageHeader. A Row of 999 is far past the page-break
        /// limit of 270 - 4 * 3 = 258, so the first break check calls NewPage before anything is
        /// written. A PageWidth of 200 fits the columns, whose last right edge is 199.
        /// </summary>
        private ReportLayout layout = new ReportLayout() { Row = 999, RowHeight = 4, PageWidth = 200, PageHeight = 270, PageNumber = 0 };
        private readonly String windowTitle = String.Empty;
        private String firstCaption = String.Empty;
        private String secondCaption = String.Empty;
        private String thirdCaption = String.Empty;
        private String fourthCaption = String.Empty;
        private readonly NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;

        /// <summary>
        /// Opens the form owned by the application's main window. The four range captions are left
        /// empty here, so SetupFields fills all of them with their StringTable defaults.
        /// windowTitle also stays empty. The window shows itself non-modally before the constructor
        /// returns.
        /// </summary>
        public QueryResultWindow(String opener, String caption, String first, String second, Int32 mode)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;

            this.openerName = opener;
            this.captionText = caption;
            this.modeValue = mode;
            SetupFields();
            this.Show();
        } // Sub New()

        /// <summary>
        /// Opens the form with an explicit owner, a title for the source field and four range
        /// captions. The fields are assigned before InitializeComponent, which is fine because
        /// SetupFields, the only step that reads them, runs afterwards. Any caption passed as an
        /// empty string is replaced by its default.
        /// </summary>
        public QueryResultWindow(System.Windows.Window owner, String title, String first, String second, String third, String fourth)
        {
            this.windowTitle = title;
            this.firstCaption = first;
            this.secondCaption = second;
            this.thirdCaption = third;
            this.fourthCaption = fourth;
            this.Owner = owner;
            InitializeComponent();

            SetupFields();
            this.Show();
        } // Sub New

        /// <summary>
        /// Entry point that builds the window from a ReportRequest. No reference to the window is
        /// kept, because the constructor already shows it. The return value is always an empty
        /// string.
        /// </summary>
        public static String Launch(ReportRequest request)
        {
            new QueryResultWindow(request.Owner, request.Argument, request.dea, request.deb, request.dec, request.ded);
            return String.Empty;
        } // Function

        /// <summary>
        /// Gives each empty range caption its default text, loads the header text and builds the
        /// DocumentController. It registers the source field and the four range fields, each with
        /// an F1 binding that opens a lookup, and starts the controller last. The field creation
        /// calls read the caption fields, so the defaults must be filled in first.
        /// </summary>
        private void SetupFields()
        {
            if (this.firstCaption == String.Empty)
            {
                this.firstCaption = StringTable.Get(-371541257);
            } // if

            if (this.secondCaption == String.Empty)
            {
                this.secondCaption = StringTable.Get(-371541255);
            } // if

            if (this.thirdCaption == String.Empty)
            {
                this.thirdCaption = StringTable.Get(-371548398);
            } // if

            if (this.fourthCaption == String.Empty)
            {
                this.fourthCaption = StringTable.Get(-371548464);
            } // if

            // Stored in headerText and later used as the report's SubTitle in RunReport.
            this.headerText = this.queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);

            // The controller calls LoadDefaults as OnLoad and RunReport as OnRun. It also gets the
            // columnPicker control as its Status and the run button to drive.
            this.controller = new DocumentController(this)
            {
                Filter = String.Empty,
                Window = this,
                OnLoad = new IsReadyCheck(this.LoadDefaults),
                Mode = EditMode.Query,
                OnRun = new IsEnabledCheck(this.RunReport),
                Status = this.columnPicker,
                RunButton = this.runButton
            }; // With
            // Source field. Its handler is the controller's own LookupAndFill, and outputNameBox
            // is passed as the extra box. Its F1 key and button open the controller's details
            // dialog, not one of this window's lookup methods.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371555396), this.windowTitle, this.localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(this.controller.LookupAndFill), this.titleLabel, this.sourceBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Key = System.Windows.Input.Key.F1,
                    Button = this.sourceButton,
                    Handler = new IsValidCheck(this.controller.ShowDetailsDialog)
                }
            }, this.outputNameBox));
            // First range field, the lower bound of the first range. It shares all type and
            // handler arguments with the second field; only the caption, text box and lookup
            // method differ.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371541269), this.firstCaption, this.localizer.Translate(StringTable.Get(-371541306)), StringTable.Get(-371555410), 7, 0, StringTable.Get(-371541304), new ActionHandler(this.controller.cuu), this.firstFieldLabel, this.firstFieldBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Key = System.Windows.Input.Key.F1,
                    Button = this.firstFieldButton,
                    Handler = new IsValidCheck(this.LookupFirstField)
                }
            }, (TextBox)null));
            // Second range field, the upper bound of the first range. Its value becomes firstTo in
            // RunReport and appears after firstFrom in file names and in the header line.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371541338), this.secondCaption, this.localizer.Translate(StringTable.Get(-371541306)), StringTable.Get(-371555410), 7, 0, StringTable.Get(-371541304), new ActionHandler(this.controller.cuu), this.firstFieldLabel, this.secondFieldBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Key = System.Windows.Input.Key.F1,
                    Button = this.secondFieldButton,
                    Handler = new IsValidCheck(this.LookupSecondField)
                }
            }, (TextBox)null));
            // Third range field, the lower bound of the second range. It shares its arguments with
            // the fourth field, which are distinct from those of the first pair.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371541353), this.thirdCaption, this.localizer.Translate(StringTable.Get(-371541374)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(this.controller.cuv), this.thirdFieldLabel, this.thirdFieldBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Key = System.Windows.Input.Key.F1,
                    Button = this.thirdFieldButton,
                    Handler = new IsValidCheck(this.LookupThirdField)
                }
            }, (TextBox)null));
            // Fourth range field, the upper bound of the second range. Its F1 key opens
            // LookupFourthField.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371541388), this.fourthCaption, this.localizer.Translate(StringTable.Get(-371541374)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(this.controller.cuv), this.thirdFieldLabel, this.fourthFieldBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Key = System.Windows.Input.Key.F1,
                    Button = this.fourthFieldButton,
                    Handler = new IsValidCheck(this.LookupFourthField)
                }
            }, (TextBox)null));
            // Called only after all five fields are in controller.Fields, so the controller starts
            // with the full field list.
            this.controller.Start();
        } // Sub

        /// <summary>
        /// Opens a modal lookup bound to firstFieldBox, titled with the current source code. The
        /// chosen value is written into the box through the TextInputHolder, not through the return
        /// value. It returns true however the dialog is closed.
        /// </summary>
        private Boolean LookupFirstField()
        {
            System.String title = System.String.Format(StringTable.Get(-371541403), this.sourceBox.Text);
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371541411), new System.Collections.Generic.List<TextInputHolder>
            {
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371541306),
                    InputBox = this.firstFieldBox
                }
            }, title, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        } // Function

        /// <summary>
        /// Same as LookupFirstField but bound to secondFieldBox, with the same title format and
        /// caption.
        /// </summary>
        private Boolean LookupSecondField()
        {
            System.String title = System.String.Format(StringTable.Get(-371541403), this.sourceBox.Text);
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371541411), new System.Collections.Generic.List<TextInputHolder>
            {
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371541306),
                    InputBox = this.secondFieldBox
                }
            }, title, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        } // Function

        /// <summary>
        /// Lookup for the second range, using its own title, dialog key and caption. It writes into
        /// thirdFieldBox.
        /// </summary>
        private Boolean LookupThirdField()
        {
            System.String title = System.String.Format(StringTable.Get(-371541437), this.sourceBox.Text);
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371541445), new System.Collections.Generic.List<TextInputHolder>
            {
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371548411),
                    InputBox = this.thirdFieldBox
                }
            }, title, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        } // Function

        /// <summary>
        /// Same as LookupThirdField but bound to fourthFieldBox.
        /// </summary>
        private Boolean LookupFourthField()
        {
            System.String title = System.String.Format(StringTable.Get(-371541437), this.sourceBox.Text);
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371541445), new System.Collections.Generic.List<TextInputHolder>
            {
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371548411),
                    InputBox = this.fourthFieldBox
                }
            }, title, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        } // Function

        /// <summary>
        /// Load callback for the controller. It fills outputNameBox by a value lookup keyed on the
        /// current source code and loads both filter combos, selecting the first item of each.
        /// RunReport then reads a selection from both combos, so it finds one even if the user
        /// never touches them.
        /// </summary>
        private Boolean LoadDefaults()
        {
            // The value placed in outputNameBox becomes reportName in RunReport, which names the
            // output folder and files and is the page Caption.
            this.outputNameBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), this.sourceBox.Text, StringTable.Get(-371555588), null);
            this.firstFilterCombo.ItemsSource = (System.Collections.IEnumerable)this.queryService.BuildThreeItemListB();
            this.firstFilterCombo.SelectedIndex = 0;

            this.secondFilterCombo.ItemsSource = (System.Collections.IEnumerable)this.queryService.BuildThreeItemListC();
            this.secondFilterCombo.SelectedIndex = 0;
            return true;
        } // Function

        /// <summary>
        /// Nyomtatás
        /// </summary>
        /// <returns></returns>
        private Boolean RunReport()
        {

            // Any exception, including a bad combo index or a database error, ends up in the catch
            // below, which clears the wait cursor and shows the message. The method returns false
            // on every path.
            try
            {
                String sourceCode = this.sourceBox.Text;
                String firstFrom = this.firstFieldBox.Text;
                String firstTo = this.secondFieldBox.Text;
                String secondFrom = this.thirdFieldBox.Text;
                String secondTo = this.fourthFieldBox.Text;

                // The parsed values index the three-element firstParts and secondParts arrays, so
                // they must be 0, 1 or 2. Any other value throws IndexOutOfRangeException. Index 0
                // adds nothing to the WHERE clause.
                Int32 firstIndex = this.formatter.ToInt32((String)this.firstFilterCombo.SelectedValue);
                Int32 secondIndex = this.formatter.ToInt32((String)this.secondFilterCombo.SelectedValue);
                this.reportName = this.outputNameBox.Text;

                // Output folder: the directory of the running executable, combined with a
                // subfolder name formatted from the sanitised report name. Both the printed
                // document and the HTML export are written there.
                System.String folder = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(
                Process.GetCurrentProcess().MainModule.FileName), System.String.Format(StringTable.Get(-371532021), this.formatter.SafeFileName(this.reportName)));
                this.reportTime = DateTime.Now;

                // The two netto columns are computed in SQL as FOLYOSZAMLAK_23 - FOLYOSZAMLAK_22
                // and FOLYOSZAMLAK_28 - FOLYOSZAMLAK_27, with NULLs treated as 0; for example, 150
                // and 50 give 100. The {0}{1} placeholders add optional conditions at the end of
                // the WHERE clause. The ORDER BY keeps rows that share key values next to each
                // other, and the grouping loops below depend on that.
                String queryName = "SELECT FOLYOSZAMLAK.FOLYOSZAMLAK_01 AS FOLYOSZAMLAK_01, COALESCE(T103.T103_02, '') AS T103_02, FOLYOSZAMLAK.FOLYOSZAMLAK_12 AS FOLYOSZAMLAK_12, COALESCE(SZAMLATUKOR.SZAMLATUKOR_03, '') AS SZAMLATUKOR_03, FOLYOSZAMLAK.FOLYOSZAMLAK_02 AS FOLYOSZAMLAK_02, FOLYOSZAMLAK.FOLYOSZAMLAK_04 AS FOLYOSZAMLAK_04, COALESCE(FOLYOSZAMLAK.FOLYOSZAMLAK_23, 0) AS FOLYOSZAMLAK_23, COALESCE(FOLYOSZAMLAK.FOLYOSZAMLAK_22, 0) AS FOLYOSZAMLAK_22, COALESCE(FOLYOSZAMLAK.FOLYOSZAMLAK_23, 0) - COALESCE(FOLYOSZAMLAK.FOLYOSZAMLAK_22, 0) AS SZAMVITELI_NETTO, COALESCE(FOLYOSZAMLAK.FOLYOSZAMLAK_28, 0) AS FOLYOSZAMLAK_28, COALESCE(FOLYOSZAMLAK.FOLYOSZAMLAK_27, 0) AS FOLYOSZAMLAK_27, COALESCE(FOLYOSZAMLAK.FOLYOSZAMLAK_28, 0) - COALESCE(FOLYOSZAMLAK.FOLYOSZAMLAK_27, 0) AS ADOZASI_NETTO FROM FOLYOSZAMLAK LEFT JOIN T103 ON T103.T103_01 = FOLYOSZAMLAK.FOLYOSZAMLAK_01 LEFT JOIN SZAMLATUKOR ON SZAMLATUKOR.SZAMLATUKOR_01 = FOLYOSZAMLAK.FOLYOSZAMLAK_01 AND SZAMLATUKOR.SZAMLATUKOR_02 = FOLYOSZAMLAK.FOLYOSZAMLAK_12 WHERE FOLYOSZAMLAK.FOLYOSZAMLAK_01 = @FOLYOSZAMLAK_01 AND FOLYOSZAMLAK.FOLYOSZAMLAK_02 >= @FOLYOSZAMLAK_02 AND FOLYOSZAMLAK.FOLYOSZAMLAK_02 <= @FOLYOSZAMLAK_02 AND FOLYOSZAMLAK.FOLYOSZAMLAK_12 >= @FOLYOSZAMLAK_12 AND FOLYOSZAMLAK.FOLYOSZAMLAK_12 <= @FOLYOSZAMLAK_12{0}{1} ORDER BY FOLYOSZAMLAK.FOLYOSZAMLAK_01, FOLYOSZAMLAK.FOLYOSZAMLAK_12, FOLYOSZAMLAK.FOLYOSZAMLAK_02";
                // Choice for placeholder {0}. Entry 2 keeps only rows whose FOLYOSZAMLAK_17 is not
                // NULL.
                String[] firstParts = { string.Empty, StringTable.Get(-371529981), " AND FOLYOSZAMLAK.FOLYOSZAMLAK_17 IS NOT NULL" };
                String[] secondParts = { string.Empty, StringTable.Get(-371536796), StringTable.Get(-371536805) };
                // Font family name used for all four text styles below.
                String fontName = this.queryService.SaveRecordFields(StringTable.Get(-371530434), null, null, null);
                // Decides whether RunReport also writes the HTML export once the printed document
                // is saved.
                Boolean saveHtml = this.includeTotalsBox.IsChecked == true;

                // The layout field outlives a single run, so Row and PageNumber are reset here. A
                // second run from the same window would otherwise continue the page numbering of
                // the first.
                this.layout.Row = 999;
                this.layout.PageNumber = 0;

                // The parameters are passed in this order: source code, first from, first to,
                // second from, second to. The same parameter list is built again for the HTML
                // query below and must be kept in step with it.
                MyQuery query = this.connection.AddQuery(System.String.Format(queryName, firstParts[firstIndex], secondParts[secondIndex]),
                    new List<QueryParameter>
                    {
                        new QueryParameter()
                        {
                            Name = StringTable.Get(-371542214),
                            Value = sourceCode
                        },
                        new QueryParameter()
                        {
                            Name = StringTable.Get(-371541306),
                            Value = firstFrom
                        },
                        new QueryParameter()
                        {
                            Name = StringTable.Get(-371541306),
                            Value = firstTo
                        },
                        new QueryParameter()
                        {
                            Name = StringTable.Get(-371541374),
                            Value = secondFrom
                        },
                        new QueryParameter()
                        {
                            Name = StringTable.Get(-371541374),
                            Value = secondTo
                        }
                    }, true);
                // A query with no rows skips all report output, yet is still freed after this
                // block.
                if (query.Status)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    // Row 0 holds group totals and row 1 holds subgroup totals. Columns 0 to 5
                    // follow the six numeric report columns: value A, value B, A - B, value C,
                    // value D and C - D.
                    double[,] totals = new double[2, 6];
                    int rowCount = 0;

                    // Document file name: the safe report name, the safe translated title and both
                    // first-range bounds, joined by the same separator. A file date is added when
                    // the secondary option matches a given key, then the lower-cased primary
                    // option value is appended. The primary option also chooses descending or
                    // ascending SortOrder.
                    this.document = new ReportDocument(this, this.localizer.Translate(StringTable.Get(-371400580)), PageOrientation.Portrait, PageOrientation2.Normal, new Action(WritePageHeader), PageMargin.Default,
                        (String)this.optionsPanel.PrimaryCombo.SelectedValue == StringTable.Get(-371548732) ? SortOrder.Descending : SortOrder.Ascending,
                        this.layout.PageWidth, folder, this.formatter.SafeFileName(this.reportName) + StringTable.Get(-371545522) + this.formatter.SafeFileName(this.localizer.Translate(StringTable.Get(-371400580))) + StringTable.Get(-371545522) + firstFrom + StringTable.Get(-371545522) + firstTo +
                        ((String)this.optionsPanel.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? StringTable.Get(-371545522) + this.formatter.FileDate(DateTime.Now) : System.String.Empty)
                                        + StringTable.Get(-371552548) + ((String)this.optionsPanel.PrimaryCombo.SelectedValue).ToLower());

                    // Title style: the chosen font, bold, with the document's size for 14.
                    this.titleStyle = new TextStyle
                    {
                        Name = fontName,
                        FontFamily = new System.Windows.Media.FontFamily(fontName)
                    };
                    this.titleStyle.Bold = true;
                    this.titleStyle.Italic = false;
                    this.titleStyle.Underline = false;
                    this.titleStyle.Size = this.document.GetFontSize(14);
                    this.titleStyle.Color = this.document.GetColor(fontName, false, true, false);
                    // Normal style at size 8. Every detail line and all column definitions use it.
                    this.normalStyle = new TextStyle
                    {
                        Name = fontName,
                        FontFamily = new System.Windows.Media.FontFamily(fontName)
                    };
                    this.normalStyle.Bold = false;
                    this.normalStyle.Italic = false;
                    this.normalStyle.Underline = false;
                    this.normalStyle.Size = this.document.GetFontSize(8);
                    this.normalStyle.Color = this.document.GetColor(fontName, false, false, false);
                    // Bold style at size 8. It is used for subgroup header lines, subtotals, group
                    // totals and as the layout's HeaderStyle.
                    this.boldStyle = new TextStyle
                    {
                        Name = fontName,
                        FontFamily = new System.Windows.Media.FontFamily(fontName)
                    };
                    this.boldStyle.Bold = true;
                    this.boldStyle.Italic = false;
                    this.boldStyle.Underline = false;
                    this.boldStyle.Size = this.document.GetFontSize(8);
                    this.boldStyle.Color = this.document.GetColor(fontName, false, true, false);
                    // Small style at size 7. The range header cell and the layout's SmallStyle use
                    // it.
                    this.smallStyle = new TextStyle
                    {
                        Name = fontName,
                        FontFamily = new System.Windows.Media.FontFamily(fontName)
                    };
                    this.smallStyle.Bold = false;
                    this.smallStyle.Italic = false;
                    this.smallStyle.Underline = false;
                    this.smallStyle.Size = this.document.GetFontSize(7);
                    this.smallStyle.Color = this.document.GetColor(fontName, false, false, false);

                    // Set again now that the document exists, so the header callback starts from
                    // page 0 and the first break check fires.
                    this.layout.Row = 999;
                    this.layout.PageNumber = 0;
                    this.layout.Title = this.localizer.Translate(StringTable.Get(-371400580));
                    this.layout.SubTitle = this.headerText;
                    this.layout.Caption = this.reportName;
                    this.layout.Extra = string.Empty;
                    // PageInfo starts as the formatted report time. WritePageHeader replaces it
                    // with the page number text before each header is written.
                    this.layout.PageInfo = this.formatter.FormatDateTime(this.reportTime);
                    this.layout.TitleStyle = this.titleStyle;
                    this.layout.HeaderStyle = this.boldStyle;
                    this.layout.SmallStyle = this.smallStyle;
                    // Eight columns across the page, from 1 to 199. Their Left and Right bounds
                    // are the same as those used by the WriteText calls in the row loops, so a
                    // change here must be made there too.
                    this.layout.Columns = new List<ReportColumn>();

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 1.0,
                        Right = 18.0,
                        Desc = this.localizer.Translate(StringTable.Get(-371530492)),
                        Alignment = TextAlignment.Left,
                        Style = this.normalStyle
                    });

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 19.0,
                        Right = 74.0,
                        Desc = this.localizer.Translate(StringTable.Get(-371530512)),
                        Alignment = TextAlignment.Left,
                        Style = this.normalStyle
                    });

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 74.0,
                        Right = 95.0,
                        Desc = this.localizer.Translate(StringTable.Get(-371543988)),
                        Alignment = TextAlignment.Right,
                        Style = this.normalStyle
                    });

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 95.0,
                        Right = 116.0,
                        Desc = this.localizer.Translate(StringTable.Get(-371543070)),
                        Alignment = TextAlignment.Right,
                        Style = this.normalStyle
                    });

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 116.0,
                        Right = 137.0,
                        Desc = this.localizer.Translate(StringTable.Get(-371543627)),
                        Alignment = TextAlignment.Right,
                        Style = this.normalStyle
                    });

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 137.0,
                        Right = 158.0,
                        Desc = this.localizer.Translate(StringTable.Get(-371544002)),
                        Alignment = TextAlignment.Right,
                        Style = this.normalStyle
                    });

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 158.0,
                        Right = 179.0,
                        Desc = this.localizer.Translate(StringTable.Get(-371543084)),
                        Alignment = TextAlignment.Right,
                        Style = this.normalStyle
                    });

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 179.0,
                        Right = 199.0,
                        Desc = this.localizer.Translate(StringTable.Get(-371543667)),
                        Alignment = TextAlignment.Right,
                        Style = this.normalStyle
                    });
                    this.layout.HeaderLines = 0;
                    this.layout.HeaderCells = new List<ReportCell>();

                    // One centred line across the page width (1 to 199) that shows both ranges
                    // with their translated labels and the four bound values. It is built from the
                    // text boxes as they are when the report runs.
                    ReportCell headerCell = new ReportCell()
                    {
                        Desc = new System.Text.StringBuilder(this.localizer.Translate(StringTable.Get(-371541306))).Append(StringTable.Get(-371548970)).Append(this.firstFieldBox.Text).Append(StringTable.Get(-371548739)).Append(this.secondFieldBox.Text).Append(StringTable.Get(-371551719)).Append(this.localizer.Translate(StringTable.Get(-371541374))).Append(StringTable.Get(-371548970)).Append(this.thirdFieldBox.Text).Append(StringTable.Get(-371548739)).Append(this.fourthFieldBox.Text).ToString(),
                        Alignment = TextAlignment.Center,
                        Left = 1.0d,
                        Right = this.layout.PageWidth - 1,
                        Style = this.smallStyle
                    };
                    headerCell.Line = this.layout.HeaderLines++;
                    this.layout.HeaderCells.Add(headerCell);

                    // Outer loop, one pass per group key. Each pass clears the group totals,
                    // forces a page break and keeps reading until the key changes or the rows run
                    // out.
                    while (query.Status)
                    {
                        for (int i = 0; i < 6; i++)
                        {
                            totals[0, i] = 0.0d;
                        } // For
                        // 9999 is above the break limit, so the next check calls NewPage and each
                        // group starts on a fresh page.
                        this.layout.Row = 9999;

                        // The group key and name are read once from the first row of the group.
                        // The name printed on the total line therefore comes from that row.
                        System.String groupKey = query.FieldGet(StringTable.Get(-371542214));
                        System.String groupName = query.FieldGet(StringTable.Get(-371555588));
                        // Middle loop, one pass per subgroup within the current group. It clears
                        // the subgroup totals, writes a bold subgroup header, the detail lines and
                        // a blue subtotal line.
                        while (query.Status && groupKey == query.FieldGet(StringTable.Get(-371542214)))
                        {
                            for (int i = 0; i < 6; i++)
                            {
                                totals[1, i] = 0.0d;
                            } // For
                            // Page-break rule used throughout: break when Row exceeds PageHeight -
                            // 3 * RowHeight, which is 258 with the defaults. This leaves room for
                            // a line plus spacing.
                            if (this.layout.Row > this.layout.PageHeight - this.layout.RowHeight * 3)
                            {
                                this.document.NewPage();
                            } // If

                            System.String subKey = query.FieldGet(StringTable.Get(-371541374));
                            System.String exitText = query.FieldGet(StringTable.Get(-371549400));
                            // The subgroup text is cut to its first 50 characters so it fits the
                            // 19 to 74 column.
                            exitText = exitText.Length > 50 ? exitText.Substring(0, 50) : exitText;

                            this.document.WriteText(new ReportCell2() { Left = 1.0, Top = this.layout.Row, Right = 18.0, Bottom = this.layout.Row + this.layout.RowHeight }, subKey, this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            this.document.WriteText(new ReportCell2() { Left = 19.0, Top = this.layout.Row, Right = 74.0, Bottom = this.layout.Row + this.layout.RowHeight }, exitText, this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            // After this step and the one at the start of the inner loop, one
                            // blank line separates the subgroup header from the first detail line.
                            this.layout.Row += this.layout.RowHeight;

                            // Inner loop over detail rows with the same group and subgroup key. It
                            // writes each row across all eight columns, adds its values to the
                            // subgroup totals and advances the query with Skip. Skip is the only
                            // call that moves the query forward.
                            while (query.Status && (groupKey == query.FieldGet(StringTable.Get(-371542214)) && subKey == query.FieldGet(StringTable.Get(-371541374))))
                            {
                                if (this.layout.Row > this.layout.PageHeight - this.layout.RowHeight * 3)
                                {
                                    this.document.NewPage();
                                } // If
                                // Row moves down before the line is written, so the Row checked
                                // for the page break is the one above the new line.
                                this.layout.Row += this.layout.RowHeight;
                                this.document.WriteText(new ReportCell2() { Left = 1.0, Top = this.layout.Row, Right = 18.0, Bottom = this.layout.Row + this.layout.RowHeight }, query.FieldGet(StringTable.Get(-371541306)), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                this.document.WriteText(new ReportCell2() { Left = 19.0, Top = this.layout.Row, Right = 74.0, Bottom = this.layout.Row + this.layout.RowHeight }, query.FieldGet(StringTable.Get(-371543885)), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                this.document.WriteText(new ReportCell2() { Left = 74.0, Top = this.layout.Row, Right = 95.0, Bottom = this.layout.Row + this.layout.RowHeight }, query.FieldGetDouble(StringTable.Get(-371543988)).ToString(StringTable.Get(-371549110)), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                this.document.WriteText(new ReportCell2() { Left = 95.0, Top = this.layout.Row, Right = 116.0, Bottom = this.layout.Row + this.layout.RowHeight }, query.FieldGetDouble(StringTable.Get(-371543070)).ToString(StringTable.Get(-371549110)), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                totals[1, 0] += query.FieldGetDouble(StringTable.Get(-371543988));
                                totals[1, 1] += query.FieldGetDouble(StringTable.Get(-371543070));
                                // Row difference A - B, for example 100 - 40 = 60. It is printed
                                // in the 116 to 137 column and added to subgroup total column 2,
                                // which then equals total 0 minus total 1.
                                Double difference = query.FieldGetDouble(StringTable.Get(-371543988));
                                difference -= query.FieldGetDouble(StringTable.Get(-371543070));
                                totals[1, 2] += difference;
                                this.document.WriteText(new ReportCell2() { Left = 116.0, Top = this.layout.Row, Right = 137.0, Bottom = this.layout.Row + this.layout.RowHeight }, difference.ToString(StringTable.Get(-371549110)), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                this.document.WriteText(new ReportCell2() { Left = 137.0, Top = this.layout.Row, Right = 158.0, Bottom = this.layout.Row + this.layout.RowHeight }, query.FieldGetDouble(StringTable.Get(-371544002)).ToString(StringTable.Get(-371549110)), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                this.document.WriteText(new ReportCell2() { Left = 158.0, Top = this.layout.Row, Right = 179.0, Bottom = this.layout.Row + this.layout.RowHeight }, query.FieldGetDouble(StringTable.Get(-371543084)).ToString(StringTable.Get(-371549110)), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                totals[1, 3] += query.FieldGetDouble(StringTable.Get(-371544002));
                                totals[1, 4] += query.FieldGetDouble(StringTable.Get(-371543084));
                                // The variable is reused for C - D, which goes to the 179 to 199
                                // column and to subgroup total column 5.
                                difference = query.FieldGetDouble(StringTable.Get(-371544002));
                                difference -= query.FieldGetDouble(StringTable.Get(-371543084));
                                totals[1, 5] += difference;
                                this.document.WriteText(new ReportCell2() { Left = 179.0, Top = this.layout.Row, Right = 199.0, Bottom = this.layout.Row + this.layout.RowHeight }, difference.ToString(StringTable.Get(-371549110)), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                // rowCount is only incremented, for every detail row.
                                rowCount++;
                                query.Skip();
                            } // While
                            // One blank line before the subtotal line, then a break check so the
                            // subtotal does not fall below the limit.
                            this.layout.Row += this.layout.RowHeight;
                            if (this.layout.Row > this.layout.PageHeight - this.layout.RowHeight * 3)
                            {
                                this.document.NewPage();
                            } // If

                            // Subtotal line in blue. The label is the subgroup key joined with a
                            // translated suffix and spans the two text columns (1 to 74).
                            this.document.WriteText(new ReportCell2() { Left = 1.0, Top = this.layout.Row, Right = 74.0, Bottom = this.layout.Row + this.layout.RowHeight }, subKey + StringTable.Get(-371548964) + this.localizer.Translate(StringTable.Get(-371535972)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Left);
                            this.document.WriteText(new ReportCell2() { Left = 74.0, Top = this.layout.Row, Right = 95.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[1, 0].ToString(StringTable.Get(-371549110)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                            this.document.WriteText(new ReportCell2() { Left = 95.0, Top = this.layout.Row, Right = 116.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[1, 1].ToString(StringTable.Get(-371549110)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                            this.document.WriteText(new ReportCell2() { Left = 116.0, Top = this.layout.Row, Right = 137.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[1, 2].ToString(StringTable.Get(-371549110)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                            this.document.WriteText(new ReportCell2() { Left = 137.0, Top = this.layout.Row, Right = 158.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[1, 3].ToString(StringTable.Get(-371549110)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                            this.document.WriteText(new ReportCell2() { Left = 158.0, Top = this.layout.Row, Right = 179.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[1, 4].ToString(StringTable.Get(-371549110)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                            this.document.WriteText(new ReportCell2() { Left = 179.0, Top = this.layout.Row, Right = 199.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[1, 5].ToString(StringTable.Get(-371549110)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);

                            // Subgroup totals are added to the group totals only after the
                            // subtotal line is written. Because row 1 is cleared at the start of
                            // each subgroup, no amount is counted twice.
                            for (int i = 0; i < 6; i++)
                            {
                                totals[0, i] += totals[1, i];
                            } // For
                            // Two row heights of spacing after each subtotal.
                            this.layout.Row += this.layout.RowHeight * 2;
                        } // While

                        // Group total line in blue: the key and name from the first row of the
                        // group, then the six group totals.
                        if (this.layout.Row > this.layout.PageHeight - this.layout.RowHeight * 3)
                        {
                            this.document.NewPage();
                        } // If
                        this.document.WriteText(new ReportCell2() { Left = 1.0, Top = this.layout.Row, Right = 18.0, Bottom = this.layout.Row + this.layout.RowHeight }, groupKey, this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Left);
                        this.document.WriteText(new ReportCell2() { Left = 19.0, Top = this.layout.Row, Right = 74.0, Bottom = this.layout.Row + this.layout.RowHeight }, groupName, this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Left);
                        this.document.WriteText(new ReportCell2() { Left = 74.0, Top = this.layout.Row, Right = 95.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[0, 0].ToString(StringTable.Get(-371549110)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                        this.document.WriteText(new ReportCell2() { Left = 95.0, Top = this.layout.Row, Right = 116.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[0, 1].ToString(StringTable.Get(-371549110)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                        this.document.WriteText(new ReportCell2() { Left = 116.0, Top = this.layout.Row, Right = 137.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[0, 2].ToString(StringTable.Get(-371549110)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                        this.document.WriteText(new ReportCell2() { Left = 137.0, Top = this.layout.Row, Right = 158.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[0, 3].ToString(StringTable.Get(-371549110)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                        this.document.WriteText(new ReportCell2() { Left = 158.0, Top = this.layout.Row, Right = 179.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[0, 4].ToString(StringTable.Get(-371549110)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                        this.document.WriteText(new ReportCell2() { Left = 179.0, Top = this.layout.Row, Right = 199.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[0, 5].ToString(StringTable.Get(-371549110)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                    } // While
                    // The wait cursor is cleared before saving and opening. This line runs only
                    // when no exception occurred; the catch clears it otherwise.
                    Mouse.OverrideCursor = null;
                    this.document.EndPage();
                    this.document.FinishDocument();
                    this.document.Save();
                    // The saved document is opened only if at least one page was produced.
                    if (this.document.PageCount() > 0)
                    {
                        this.document.Open(false);
                    } // If

                    // The first query has been read to its end by the print loops, so the export
                    // opens a new query with the same SQL and parameters.
                    if (saveHtml)
                    {
                        MyQuery htmlQuery = this.connection.AddQuery(System.String.Format(queryName, firstParts[firstIndex], secondParts[secondIndex]),
                            new List<QueryParameter>
                    {
                        new QueryParameter()
                        {
                            Name = StringTable.Get(-371542214),
                            Value = sourceCode
                        },
                        new QueryParameter()
                        {
                            Name = StringTable.Get(-371541306),
                            Value = firstFrom
                        },
                        new QueryParameter()
                        {
                            Name = StringTable.Get(-371541306),
                            Value = firstTo
                        },
                        new QueryParameter()
                        {
                            Name = StringTable.Get(-371541374),
                            Value = secondFrom
                        },
                        new QueryParameter()
                        {
                            Name = StringTable.Get(-371541374),
                            Value = secondTo
                        }
                    }, true);
                        if (htmlQuery.Status)
                        {
                            // The HTML file name follows the first part of the document name
                            // (report name, title, first-range bounds), with no date or option
                            // suffix and a fixed .html extension.
                            String fileName = this.formatter.SafeFileName(this.reportName) + StringTable.Get(-371545522) + this.formatter.SafeFileName(this.localizer.Translate(StringTable.Get(-371400580)))
                                 + StringTable.Get(-371545522) + firstFrom + StringTable.Get(-371545522) + firstTo + ".html";
                            fileName = System.IO.Path.Combine(folder, fileName);
                            // Ten column headers, one for each entry of the fields array below, in
                            // the same order. The two arrays must stay aligned.
                            String[] headers =  {this.localizer.Translate(StringTable.Get(-371541374)), this.localizer.Translate(StringTable.Get(-371530512)),
                                        this.localizer.Translate(StringTable.Get(-371530623)), this.localizer.Translate(StringTable.Get(-371530512)),
                                        this.localizer.Translate(StringTable.Get(-371543988)), this.localizer.Translate(StringTable.Get(-371543070)),
                                        this.localizer.Translate(StringTable.Get(-371543627)), this.localizer.Translate(StringTable.Get(-371544002)),
                                        this.localizer.Translate(StringTable.Get(-371543084)), this.localizer.Translate(StringTable.Get(-371543667))};

                            // The two netto columns are read by the aliases the SQL gives them,
                            // not by computing them in C#.
                            String[] fields = { StringTable.Get(-371541374), StringTable.Get(-371549400), StringTable.Get(-371541306), StringTable.Get(-371543885),
                                        StringTable.Get(-371543988), StringTable.Get(-371543070), "SZAMVITELI_NETTO", StringTable.Get(-371544002),
                                        StringTable.Get(-371543084), "ADOZASI_NETTO"};
                            // If the export fails, an error naming the file is shown. On success
                            // the user is asked whether to open it, and the file is opened through
                            // the shell on a yes.
                            if (!htmlQuery.SaveToHTML(fileName, this.localizer.Translate(StringTable.Get(-371400580)), headers, fields, fields.Length, null))
                            {
                                MessageDialog.Show(this, this.localizer.Translate(StringTable.Get(-371548216)), System.String.Format(this.localizer.Translate(StringTable.Get(-371586957)), fileName), MessageKind.Error);
                            }
                            else if (MessageDialog.Ask(this, this.localizer.Translate(StringTable.Get(-371549691)), System.String.Format(this.localizer.Translate(StringTable.Get(-371550730)), fileName), MessageKind.Question))
                            {
                                Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
                            } // If
                        } // If
                    } // If
                } // If
                // Freed on both the rows and no-rows paths. An exception before this line skips
                // it.
                query.FreeQuery();
            } // Try
            catch (System.Exception ex)
            {
                // An exception thrown inside the row loops would otherwise leave the wait cursor
                // set.
                Mouse.OverrideCursor = null;
                MessageDialog.Show(this, this.localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
            } // Catch
            return false;
        } // Function

        /// <summary>
        /// Header action passed to the ReportDocument. Each call adds 1 to PageNumber (so the first
        /// header shows 1 after the reset to 0), rewrites PageInfo as the page number plus a
        /// translated suffix, and writes the header from the shared layout.
        /// </summary>
        private void WritePageHeader()
        {
            this.layout.PageNumber += 1;
            this.layout.PageInfo = this.layout.PageNumber.ToString() + StringTable.Get(-371552548) + this.localizer.Translate(StringTable.Get(-371548228));
            this.document.WriteHeader(this.layout);
        } // Sub
    } // Class
} // Namespace
