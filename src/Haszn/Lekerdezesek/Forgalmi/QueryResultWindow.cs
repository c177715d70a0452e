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
        private readonly Formatter formatter = new Formatter();
        private readonly ConfigStore configStore = new ConfigStore();
        private readonly MyConnect connection = (MyConnect)Formatter.FindResource("myConnect");
        private string openerName = String.Empty;
        private string captionText = String.Empty;
        private string extraText = String.Empty;
        private int modeValue;
        private DocumentController controller;
        private readonly Localizer localizer = new Localizer((String)Formatter.FindResource("Forgalmi_VonalkodStat"));
        private readonly QueryService queryService = new QueryService();
        private ReportDocument document;
        private TextStyle titleStyle;
        private TextStyle normalStyle;
        private TextStyle boldStyle;
        private TextStyle smallStyle;
        private String headerText;
        private String reportName;
        private DateTime reportTime;
        private ReportLayout layout = new ReportLayout() { Row = 999, RowHeight = 4, PageWidth = 200, PageHeight = 270, PageNumber = 0 };
        private readonly String windowTitle = String.Empty;
        private String firstCaption = String.Empty;
        private String secondCaption = String.Empty;
        private String thirdCaption = String.Empty;
        private String fourthCaption = String.Empty;
        private readonly NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;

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

        public static String Launch(ReportRequest request)
        {
            new QueryResultWindow(request.Owner, request.Title, request.FirstCaption, request.SecondCaption, request.ThirdCaption, request.FourthCaption);
            return String.Empty;
        } // Function

        private void SetupFields()
        {
            if (this.firstCaption == String.Empty)
            {
                this.firstCaption = "Rendszámok";
            } // if

            if (this.secondCaption == String.Empty)
            {
                this.secondCaption = "Forgalmiszámok";
            } // if

            if (this.thirdCaption == String.Empty)
            {
                this.thirdCaption = "Stranak";
            } // if

            if (this.fourthCaption == String.Empty)
            {
                this.fourthCaption = "Időszak";
            } // if

            this.headerText = this.queryService.SaveRecordFields("Haszn\\Folyolista", null, null, null);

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
            this.controller.Fields.Add(this.controller.CreateField("KIRJ.Kir", this.windowTitle, this.localizer.Translate("KIRJ.Kir"), "SQuery", 3, 0, "PK_KIRJ", new ActionHandler(this.controller.LookupAndFill), this.titleLabel, this.sourceBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Key = System.Windows.Input.Key.F1,
                    Button = this.sourceButton,
                    Handler = new IsValidCheck(this.controller.ShowDetailsDialog)
                }
            }, this.outputNameBox));
            this.controller.Fields.Add(this.controller.CreateField("TOLFORG.Front", this.firstCaption, this.localizer.Translate("Folyamat"), "SQuery", 7, 0, "TOLFORG.Front", new ActionHandler(this.controller.CheckTextField), this.firstFieldLabel, this.firstFieldBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Key = System.Windows.Input.Key.F1,
                    Button = this.firstFieldButton,
                    Handler = new IsValidCheck(this.LookupFirstField)
                }
            }, (TextBox)null));
            this.controller.Fields.Add(this.controller.CreateField("TOLFORG.Hatul", this.secondCaption, this.localizer.Translate("Folyamat"), "SQuery", 7, 0, "TOLFORG.Front", new ActionHandler(this.controller.CheckTextField), this.firstFieldLabel, this.secondFieldBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Key = System.Windows.Input.Key.F1,
                    Button = this.secondFieldButton,
                    Handler = new IsValidCheck(this.LookupSecondField)
                }
            }, (TextBox)null));
            this.controller.Fields.Add(this.controller.CreateField("ParkValas", this.thirdCaption, this.localizer.Translate("Stra"), "SQuery", 8, 0, "Stra", new ActionHandler(this.controller.CheckDateField), this.thirdFieldLabel, this.thirdFieldBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Key = System.Windows.Input.Key.F1,
                    Button = this.thirdFieldButton,
                    Handler = new IsValidCheck(this.LookupThirdField)
                }
            }, (TextBox)null));
            this.controller.Fields.Add(this.controller.CreateField("TOLFORG.Parking", this.fourthCaption, this.localizer.Translate("Stra"), "SQuery", 8, 0, "Stra", new ActionHandler(this.controller.CheckDateField), this.thirdFieldLabel, this.fourthFieldBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Key = System.Windows.Input.Key.F1,
                    Button = this.fourthFieldButton,
                    Handler = new IsValidCheck(this.LookupFourthField)
                }
            }, (TextBox)null));
            this.controller.Start();
        } // Sub

        private Boolean LookupFirstField()
        {
            System.String title = System.String.Format("({0}) Rendszámok", this.sourceBox.Text);
            LookupDialog dialog = new LookupDialog("TOLFORG", new System.Collections.Generic.List<TextInputHolder>
            {
                new TextInputHolder()
                {
                    Caption = "Folyamat",
                    InputBox = this.firstFieldBox
                }
            }, title, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        } // Function

        private Boolean LookupSecondField()
        {
            System.String title = System.String.Format("({0}) Rendszámok", this.sourceBox.Text);
            LookupDialog dialog = new LookupDialog("TOLFORG", new System.Collections.Generic.List<TextInputHolder>
            {
                new TextInputHolder()
                {
                    Caption = "Folyamat",
                    InputBox = this.secondFieldBox
                }
            }, title, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        } // Function

        private Boolean LookupThirdField()
        {
            System.String title = System.String.Format("({0}) Parkolás", this.sourceBox.Text);
            LookupDialog dialog = new LookupDialog("Parkolás", new System.Collections.Generic.List<TextInputHolder>
            {
                new TextInputHolder()
                {
                    Caption = "Parkolás",
                    InputBox = this.thirdFieldBox
                }
            }, title, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        } // Function

        private Boolean LookupFourthField()
        {
            System.String title = System.String.Format("({0}) Parkolás", this.sourceBox.Text);
            LookupDialog dialog = new LookupDialog("Parkolás", new System.Collections.Generic.List<TextInputHolder>
            {
                new TextInputHolder()
                {
                    Caption = "Parkolás",
                    InputBox = this.fourthFieldBox
                }
            }, title, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        } // Function

        private Boolean LoadDefaults()
        {
            this.outputNameBox.Text = this.queryService.BuildSelectedFieldValue("Bitxuviirv_Avaialbe", "LD", this.sourceBox.Text, "Nev", null);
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

            try
            {
                String sourceCode = this.sourceBox.Text;
                String firstFrom = this.firstFieldBox.Text;
                String firstTo = this.secondFieldBox.Text;
                String secondFrom = this.thirdFieldBox.Text;
                String secondTo = this.fourthFieldBox.Text;

                Int32 firstIndex = this.formatter.ToInt32((String)this.firstFilterCombo.SelectedValue);
                Int32 secondIndex = this.formatter.ToInt32((String)this.secondFilterCombo.SelectedValue);
                this.reportName = this.outputNameBox.Text;

                System.String folder = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(
                Process.GetCurrentProcess().MainModule.FileName), System.String.Format("{0}", this.formatter.SafeFileName(this.reportName)));
                this.reportTime = DateTime.Now;

                String queryName = "Forgalmi_VonalkodStat";
                String[] firstParts = { string.Empty, "_1", "_2" };
                String[] secondParts = { string.Empty, "_A", "_B" };
                String fontName = this.queryService.SaveRecordFields("Haszn\\Folyolista", null, null, null);
                Boolean saveHtml = this.includeTotalsBox.IsChecked == true;

                this.layout.Row = 999;
                this.layout.PageNumber = 0;

                MyQuery query = this.connection.AddQuery(System.String.Format(queryName, firstParts[firstIndex], secondParts[secondIndex]),
                    new List<QueryParameter>
                    {
                        new QueryParameter()
                        {
                            Name = "WbHely",
                            Value = sourceCode
                        },
                        new QueryParameter()
                        {
                            Name = "Folyamat",
                            Value = firstFrom
                        },
                        new QueryParameter()
                        {
                            Name = "Folyamat",
                            Value = firstTo
                        },
                        new QueryParameter()
                        {
                            Name = "Stra",
                            Value = secondFrom
                        },
                        new QueryParameter()
                        {
                            Name = "Stra",
                            Value = secondTo
                        }
                    }, true);
                if (query.Status)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    double[,] totals = new double[2, 6];
                    int rowCount = 0;

                    this.document = new ReportDocument(this, this.localizer.Translate("Forgalmi_VonalkodStat"), PageOrientation.Portrait, PageOrientation2.Normal, new Action(WritePageHeader), PageMargin.Default,
                        (String)this.optionsPanel.PrimaryCombo.SelectedValue == "XLSX" ? SortOrder.Descending : SortOrder.Ascending,
                        this.layout.PageWidth, folder, this.formatter.SafeFileName(this.reportName) + "_" + this.formatter.SafeFileName(this.localizer.Translate("Forgalmi_VonalkodStat")) + "_" + firstFrom + "_" + firstTo +
                        ((String)this.optionsPanel.SecondaryCombo.SelectedValue == "Igen" ? "_" + this.formatter.FileDate(DateTime.Now) : System.String.Empty)
                                        + "." + ((String)this.optionsPanel.PrimaryCombo.SelectedValue).ToLower());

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

                    this.layout.Row = 999;
                    this.layout.PageNumber = 0;
                    this.layout.Title = this.localizer.Translate("Forgalmi_VonalkodStat");
                    this.layout.SubTitle = this.headerText;
                    this.layout.Caption = this.reportName;
                    this.layout.Extra = string.Empty;
                    this.layout.PageInfo = this.formatter.FormatDateTime(this.reportTime);
                    this.layout.TitleStyle = this.titleStyle;
                    this.layout.HeaderStyle = this.boldStyle;
                    this.layout.SmallStyle = this.smallStyle;
                    this.layout.Columns = new List<ReportColumn>();

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 1.0,
                        Right = 18.0,
                        Desc = this.localizer.Translate("Kezdete"),
                        Alignment = TextAlignment.Left,
                        Style = this.normalStyle
                    });

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 19.0,
                        Right = 74.0,
                        Desc = this.localizer.Translate("Folyam azonosító"),
                        Alignment = TextAlignment.Left,
                        Style = this.normalStyle
                    });

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 74.0,
                        Right = 95.0,
                        Desc = this.localizer.Translate("Folyamat"),
                        Alignment = TextAlignment.Right,
                        Style = this.normalStyle
                    });

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 95.0,
                        Right = 116.0,
                        Desc = this.localizer.Translate("SortiMozgo"),
                        Alignment = TextAlignment.Right,
                        Style = this.normalStyle
                    });

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 116.0,
                        Right = 137.0,
                        Desc = this.localizer.Translate("Elfutott"),
                        Alignment = TextAlignment.Right,
                        Style = this.normalStyle
                    });

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 137.0,
                        Right = 158.0,
                        Desc = this.localizer.Translate("Kibol"),
                        Alignment = TextAlignment.Right,
                        Style = this.normalStyle
                    });

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 158.0,
                        Right = 179.0,
                        Desc = this.localizer.Translate("Eletszakadt"),
                        Alignment = TextAlignment.Right,
                        Style = this.normalStyle
                    });

                    this.layout.Columns.Add(new ReportColumn()
                    {
                        Left = 179.0,
                        Right = 199.0,
                        Desc = this.localizer.Translate("Rossz"),
                        Alignment = TextAlignment.Right,
                        Style = this.normalStyle
                    });
                    this.layout.HeaderLines = 0;
                    this.layout.HeaderCells = new List<ReportCell>();

                    ReportCell headerCell = new ReportCell()
                    {
                        Desc = new System.Text.StringBuilder(this.localizer.Translate("Folyamat")).Append(": ").Append(this.firstFieldBox.Text).Append("_").Append(this.secondFieldBox.Text).Append("; ").Append(this.localizer.Translate("Stra")).Append(": ").Append(this.thirdFieldBox.Text).Append("_").Append(this.fourthFieldBox.Text).ToString(),
                        Alignment = TextAlignment.Center,
                        Left = 1.0d,
                        Right = this.layout.PageWidth - 1,
                        Style = this.smallStyle
                    };
                    headerCell.Line = this.layout.HeaderLines++;
                    this.layout.HeaderCells.Add(headerCell);

                    while (query.Status)
                    {
                        for (int i = 0; i < 6; i++)
                        {
                            totals[0, i] = 0.0d;
                        } // For
                        this.layout.Row = 9999;

                        System.String groupKey = query.FieldGet("WbHely");
                        System.String groupName = query.FieldGet("Nev");
                        while (query.Status && groupKey == query.FieldGet("WbHely"))
                        {
                            for (int i = 0; i < 6; i++)
                            {
                                totals[1, i] = 0.0d;
                            } // For
                            if (this.layout.Row > this.layout.PageHeight - this.layout.RowHeight * 3)
                            {
                                this.document.NewPage();
                            } // If

                            System.String subKey = query.FieldGet("Stra");
                            System.String exitText = query.FieldGet("ExitF");
                            exitText = exitText.Length > 50 ? exitText.Substring(0, 50) : exitText;

                            this.document.WriteText(new ReportCell2() { Left = 1.0, Top = this.layout.Row, Right = 18.0, Bottom = this.layout.Row + this.layout.RowHeight }, subKey, this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            this.document.WriteText(new ReportCell2() { Left = 19.0, Top = this.layout.Row, Right = 74.0, Bottom = this.layout.Row + this.layout.RowHeight }, exitText, this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            this.layout.Row += this.layout.RowHeight;

                            while (query.Status && (groupKey == query.FieldGet("WbHely") && subKey == query.FieldGet("Stra")))
                            {
                                if (this.layout.Row > this.layout.PageHeight - this.layout.RowHeight * 3)
                                {
                                    this.document.NewPage();
                                } // If
                                this.layout.Row += this.layout.RowHeight;
                                this.document.WriteText(new ReportCell2() { Left = 1.0, Top = this.layout.Row, Right = 18.0, Bottom = this.layout.Row + this.layout.RowHeight }, query.FieldGet("Folyamat"), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                this.document.WriteText(new ReportCell2() { Left = 19.0, Top = this.layout.Row, Right = 74.0, Bottom = this.layout.Row + this.layout.RowHeight }, query.FieldGet("FolyamID"), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                this.document.WriteText(new ReportCell2() { Left = 74.0, Top = this.layout.Row, Right = 95.0, Bottom = this.layout.Row + this.layout.RowHeight }, query.FieldGetDouble("VDb").ToString(System.String.Empty), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                this.document.WriteText(new ReportCell2() { Left = 95.0, Top = this.layout.Row, Right = 116.0, Bottom = this.layout.Row + this.layout.RowHeight }, query.FieldGetDouble("Mozgottdb").ToString(System.String.Empty), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                totals[1, 0] += query.FieldGetDouble("VDb");
                                totals[1, 1] += query.FieldGetDouble("Mozgottdb");
                                Double difference = query.FieldGetDouble("VDb");
                                difference -= query.FieldGetDouble("Mozgottdb");
                                totals[1, 2] += difference;
                                this.document.WriteText(new ReportCell2() { Left = 116.0, Top = this.layout.Row, Right = 137.0, Bottom = this.layout.Row + this.layout.RowHeight }, difference.ToString(System.String.Empty), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                this.document.WriteText(new ReportCell2() { Left = 137.0, Top = this.layout.Row, Right = 158.0, Bottom = this.layout.Row + this.layout.RowHeight }, query.FieldGetDouble("KVWDb").ToString(System.String.Empty), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                this.document.WriteText(new ReportCell2() { Left = 158.0, Top = this.layout.Row, Right = 179.0, Bottom = this.layout.Row + this.layout.RowHeight }, query.FieldGetDouble("ELSZ").ToString(System.String.Empty), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                totals[1, 3] += query.FieldGetDouble("KVWDb");
                                totals[1, 4] += query.FieldGetDouble("ELSZ");
                                difference = query.FieldGetDouble("KVWDb");
                                difference -= query.FieldGetDouble("ELSZ");
                                totals[1, 5] += difference;
                                this.document.WriteText(new ReportCell2() { Left = 179.0, Top = this.layout.Row, Right = 199.0, Bottom = this.layout.Row + this.layout.RowHeight }, difference.ToString(System.String.Empty), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                rowCount++;
                                query.Skip();
                            } // While
                            this.layout.Row += this.layout.RowHeight;
                            if (this.layout.Row > this.layout.PageHeight - this.layout.RowHeight * 3)
                            {
                                this.document.NewPage();
                            } // If

                            this.document.WriteText(new ReportCell2() { Left = 1.0, Top = this.layout.Row, Right = 74.0, Bottom = this.layout.Row + this.layout.RowHeight }, subKey + " " + this.localizer.Translate("ÖSSZES"), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Left);
                            this.document.WriteText(new ReportCell2() { Left = 74.0, Top = this.layout.Row, Right = 95.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[1, 0].ToString(System.String.Empty), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                            this.document.WriteText(new ReportCell2() { Left = 95.0, Top = this.layout.Row, Right = 116.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[1, 1].ToString(System.String.Empty), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                            this.document.WriteText(new ReportCell2() { Left = 116.0, Top = this.layout.Row, Right = 137.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[1, 2].ToString(System.String.Empty), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                            this.document.WriteText(new ReportCell2() { Left = 137.0, Top = this.layout.Row, Right = 158.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[1, 3].ToString(System.String.Empty), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                            this.document.WriteText(new ReportCell2() { Left = 158.0, Top = this.layout.Row, Right = 179.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[1, 4].ToString(System.String.Empty), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                            this.document.WriteText(new ReportCell2() { Left = 179.0, Top = this.layout.Row, Right = 199.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[1, 5].ToString(System.String.Empty), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);

                            for (int i = 0; i < 6; i++)
                            {
                                totals[0, i] += totals[1, i];
                            } // For
                            this.layout.Row += this.layout.RowHeight * 2;
                        } // While

                        if (this.layout.Row > this.layout.PageHeight - this.layout.RowHeight * 3)
                        {
                            this.document.NewPage();
                        } // If
                        this.document.WriteText(new ReportCell2() { Left = 1.0, Top = this.layout.Row, Right = 18.0, Bottom = this.layout.Row + this.layout.RowHeight }, groupKey, this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Left);
                        this.document.WriteText(new ReportCell2() { Left = 19.0, Top = this.layout.Row, Right = 74.0, Bottom = this.layout.Row + this.layout.RowHeight }, groupName, this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Left);
                        this.document.WriteText(new ReportCell2() { Left = 74.0, Top = this.layout.Row, Right = 95.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[0, 0].ToString(System.String.Empty), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                        this.document.WriteText(new ReportCell2() { Left = 95.0, Top = this.layout.Row, Right = 116.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[0, 1].ToString(System.String.Empty), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                        this.document.WriteText(new ReportCell2() { Left = 116.0, Top = this.layout.Row, Right = 137.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[0, 2].ToString(System.String.Empty), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                        this.document.WriteText(new ReportCell2() { Left = 137.0, Top = this.layout.Row, Right = 158.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[0, 3].ToString(System.String.Empty), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                        this.document.WriteText(new ReportCell2() { Left = 158.0, Top = this.layout.Row, Right = 179.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[0, 4].ToString(System.String.Empty), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                        this.document.WriteText(new ReportCell2() { Left = 179.0, Top = this.layout.Row, Right = 199.0, Bottom = this.layout.Row + this.layout.RowHeight }, totals[0, 5].ToString(System.String.Empty), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
                    } // While
                    this.document.EndPage();
                    this.document.FinishDocument();
                    this.document.Save();
                    if (this.document.PageCount() > 0)
                    {
                        this.document.Open(false);
                    } // If

                    if (saveHtml)
                    {
                        MyQuery htmlQuery = this.connection.AddQuery(System.String.Format(queryName, firstParts[firstIndex], secondParts[secondIndex]),
                            new List<QueryParameter>
                    {
                        new QueryParameter()
                        {
                            Name = "WbHely",
                            Value = sourceCode
                        },
                        new QueryParameter()
                        {
                            Name = "Folyamat",
                            Value = firstFrom
                        },
                        new QueryParameter()
                        {
                            Name = "Folyamat",
                            Value = firstTo
                        },
                        new QueryParameter()
                        {
                            Name = "Stra",
                            Value = secondFrom
                        },
                        new QueryParameter()
                        {
                            Name = "Stra",
                            Value = secondTo
                        }
                    }, true);
                        if (htmlQuery.Status)
                        {
                            String fileName = this.formatter.SafeFileName(this.reportName) + "_" + this.formatter.SafeFileName(this.localizer.Translate("Forgalmi_VonalkodStat"))
                                 + "_" + firstFrom + "_" + firstTo + ".html";
                            fileName = System.IO.Path.Combine(folder, fileName);
                            String[] headers =  {this.localizer.Translate("Stra"), this.localizer.Translate("Folyam azonosító"),
                                        this.localizer.Translate("SortiMozgo"), this.localizer.Translate("Folyam azonosító"),
                                        this.localizer.Translate("Kibol"), this.localizer.Translate("Eletszakadt"),
                                        this.localizer.Translate("Rossz"), this.localizer.Translate("AJTONYITAS"),
                                        this.localizer.Translate("Eletszakadt"), this.localizer.Translate("Rossz")};

                            String[] fields = { "Stra", "ExitF", "Folyamat", "FolyamID",
                                        "VDb", "Mozgottdb", "RossDb", "KVWDb",
                                        "ELSZ", "TBEVEG"};
                            if (!htmlQuery.SaveToHTML(fileName, this.localizer.Translate("Forgalmi_VonalkodStat"), headers, fields, fields.Length, null))
                            {
                                MessageDialog.Show(this, this.localizer.Translate("Hiba"), System.String.Format(this.localizer.Translate("Sikertelen mentés, fájl megnyitva? : {0}"), fileName), MessageKind.Error);
                            }
                            else if (MessageDialog.Ask(this, this.localizer.Translate("Kérdés"), System.String.Format(this.localizer.Translate("Sikeres mentés, megnyitjuk a mappát? : {0}"), fileName), MessageKind.Question))
                            {
                                Process.Start(fileName);
                            } // If
                        } // If
                    } // If
                } // If
                query.FreeQuery();
            } // Try
            catch (System.Exception ex)
            {
                MessageDialog.Show(this, this.localizer.Translate("Hiba"), ex.Message, MessageKind.Error);
            } // Catch
            return false;
        } // Function

        private void WritePageHeader()
        {
            this.layout.PageNumber += 1;
            this.layout.PageInfo = this.layout.PageNumber.ToString() + "." + this.localizer.Translate("oldalak hossza");
            this.document.WriteHeader(this.layout);
        } // Sub
    } // Class
} // Namespace
