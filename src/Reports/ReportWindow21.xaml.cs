using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.Linq;

namespace Reports
{
    /// <summary>
    /// Háromszintű csoportosított egyenleg kimutatás.
    /// </summary>
    public sealed partial class ReportWindow21 : BaseWindow
    {
        #region Fields

        readonly Formatter formatter = new Formatter();
        readonly CodeValidator codeValidator = new CodeValidator();
        readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetSetting(StringTable.Get(-371555370));
        string firstCode = string.Empty;
        string secondCode = string.Empty;
        string thirdCode = string.Empty;
        int mode;
        BindingHost controller;
        readonly Localizer localizer = new Localizer((string)Formatter.GetSetting(StringTable.Get(-371555386)));
        readonly QueryService queryService = new QueryService();
        PageWriter document; TextStyle titleStyle; TextStyle normalStyle; TextStyle boldStyle; TextStyle smallStyle;
        string workDate; string lookupName; DateTime printTime;
        ReportLayout layout = CreateLayout();
        readonly string initialValue = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Háromszintű csoportosított egyenleg kimutatás.
        /// </summary>
        /// <param name="firstCode">Első kód.</param>
        /// <param name="secondCode">Második kód.</param>
        /// <param name="thirdCode">Harmadik kód.</param>
        /// <param name="fourthCode">Negyedik kód.</param>
        /// <param name="mode">Mód.</param>
        public ReportWindow21(string firstCode, string secondCode, string thirdCode, string fourthCode, int mode)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            this.firstCode = firstCode;
            this.secondCode = secondCode;
            this.mode = mode;
            SetupFields();
            Show();
        }

        /// <summary>
        /// Háromszintű csoportosított egyenleg kimutatás.
        /// </summary>
        /// <param name="owner">A megnyitó ablak.</param>
        /// <param name="value">Az első mező kezdőértéke.</param>
        public ReportWindow21(Window owner, string value)
        {
            initialValue = value;
            Owner = owner;
            InitializeComponent();
            SetupFields();
            Show();
        }

        #endregion

        #region Methods

        // Public Methods (1) 

        /// <summary>
        /// A kimutatás ablak megnyitása.
        /// </summary>
        /// <param name="context">A paraméter osztály.</param>
        public static string OpenFromArgs(CalculationContext context)
        {
            new ReportWindow21(context.OwnerWindow, context.Argument);
            return string.Empty;
        }

        // Private Methods 

        private static ReportLayout CreateLayout()
        {
            ReportLayout newLayout = new ReportLayout { Row = 999 };
            newLayout.SetLineHeight(4);
            newLayout.SetPageWidth(195);
            newLayout.SetPageHeight(270);
            newLayout.SetPageNumber(0);
            return newLayout;
        }

        private void SetupFields()
        {
            this.workDate = this.queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            DateTime startDate = new DateTime(this.formatter.GetYear(this.workDate), 1, 1);
            DateTime endDate = new DateTime(this.formatter.GetYear(this.workDate), 12, 31);
            this.controller = new BindingHost(this)
            {
                Caption = string.Empty,
                HostWindow = this,
                OnInitialize = new InitializeCallback(LookupName),
                Mode = EditMode.Szam,
                OnSave = new SaveCallback(GenerateReport),
                StatusPanel = this.statusPanel,
                SaveButton = this.generateButton
            };
            
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371555396), this.initialValue, this.localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0,
                StringTable.Get(-371555434), new ValidationHandler(this.controller.RunReportProcedure), this.yearLabel, this.yearBox, new List<KeyBinding>()
                {
                    new KeyBinding
                    { 
                        Shortcut = Key.F1, 
                        Handler = new CommandHandler(this.controller.ShowDetailsDialog), 
                        Button = this.lookupButton
                    }, 
                }, this.lookupNameBox));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371540165), string.Empty, this.localizer.Translate(StringTable.Get(-371540201)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.controller.ValidateLookupCode), this.picker1Label, this.picker1Box, new List<KeyBinding>()
                {
                    new KeyBinding
                    { 
                        Shortcut = Key.F1, 
                        Handler = new CommandHandler(ShowPicker1Dialog), 
                        Button = this.picker1Button
                    }, 
                }, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371540199), StringTable.Get(-371548464), this.localizer.Translate(StringTable.Get(-371540201)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.controller.ValidateRangeEnd), this.picker1Label, this.picker2Box, new List<KeyBinding>()
                {
                    new KeyBinding
                    { 
                        Shortcut = Key.F1, 
                        Handler = new CommandHandler(this.ShowPicker2Dialog), 
                        Button = this.picker2Button
                    }, 
                }, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371540233), StringTable.Get(-371551224), this.localizer.Translate(StringTable.Get(-371540254)), StringTable.Get(-371555410), 1, 0, StringTable.Get(-371540267), new ValidationHandler(this.ValidateCode1), this.code1Label, this.code1Box, null, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371540263), string.Empty, this.localizer.Translate(StringTable.Get(-371540299)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.controller.ValidateLookupCode), this.code2Label, this.code2Box, new List<KeyBinding>()
                {
                    new KeyBinding
                    { 
                        Shortcut = Key.F1, 
                        Handler = new CommandHandler(this.ShowCode2Dialog), 
                        Button = this.code2Button
                    }, 
                }, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371540313), StringTable.Get(-371548464), this.localizer.Translate(StringTable.Get(-371540299)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.controller.ValidateRangeEnd), this.code2Label, this.code2AltBox, new List<KeyBinding>()
                {
                    new KeyBinding
                    { 
                        Shortcut = Key.F1, 
                        Handler = new CommandHandler(this.ShowCode2AltDialog), 
                        Button = this.code2AltButton
                    }, 
                }, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371540331), StringTable.Get(-371550237), this.localizer.Translate(StringTable.Get(-371540254)), StringTable.Get(-371555410), 1, 0, StringTable.Get(-371540267), new ValidationHandler(this.ValidateCode3), this.code3Label, this.code3Box, null, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371540352), string.Empty, this.localizer.Translate(StringTable.Get(-371540356)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), new ValidationHandler(this.controller.ValidateLookupCode), this.code4Label, this.code4Box, new List<KeyBinding>()
                {
                    new KeyBinding
                    { 
                        Shortcut = Key.F1, 
                        Handler = new CommandHandler(this.ShowCode4Dialog), 
                        Button = this.code4Button
                    }, 
                }, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371540395), StringTable.Get(-371540413), this.localizer.Translate(StringTable.Get(-371540356)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), new ValidationHandler(this.controller.ValidateLookupCode), this.code4Label, this.code4AltBox, new List<KeyBinding>()
                {
                    new KeyBinding
                    { 
                        Shortcut = Key.F1, 
                        Handler = new CommandHandler(this.ShowCode4AltDialog), 
                        Button = this.code4AltButton
                    }, 
                }, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371540430), StringTable.Get(-371540447), this.localizer.Translate(StringTable.Get(-371540254)), StringTable.Get(-371555410), 1, 0, StringTable.Get(-371540267), new ValidationHandler(this.ValidateCode5), this.code5Label, this.code5Box, null, null));
            this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371555520), startDate, this.localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(this.controller.ValidateDate), this.dateLabel, this.startDateBox, new List<KeyBinding>()
                {
                    new KeyBinding
                    { 
                        Shortcut = Key.F1, 
                        Handler = new CommandHandler(this.controller.ShowCalendar), 
                    }, 
                }, null));
            this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371555566), endDate, this.localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(this.controller.ValidateDate), this.dateLabel, this.endDateBox, new List<KeyBinding>()
                {
                    new KeyBinding
                    { 
                        Shortcut = Key.F1, 
                        Handler = new CommandHandler(this.controller.ShowCalendar), 
                    }, 
                }, null));
            this.controller.Activate();
        }
        private bool ShowPicker1Dialog()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371540439), new List<DialogField>()
            {
                new DialogField { Caption = StringTable.Get(-371540449), InputBox = this.picker1Box }, 
            }, DialogKind.Select)
            {
                Owner = this
            };
            dialog.ShowDialog();
            return true;
        }
        private bool ShowPicker2Dialog()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371540439), new List<DialogField>()
            {
                new DialogField { Caption = StringTable.Get(-371540449), InputBox = this.picker2Box },
            }, DialogKind.Select)
            {
                Owner = this
            };
            dialog.ShowDialog();
            return true;
        }
        private bool ValidateCode1()
        {
            if ((!(this.code1Box.Text == StringTable.Get(-371551224) || this.code1Box.Text == StringTable.Get(-371550237) || this.code1Box.Text == StringTable.Get(-371540447))))
            {
                this.statusPanel.MessageText.Text = this.localizer.Translate(StringTable.Get(-371540479));
            }
            return (this.code1Box.Text == StringTable.Get(-371551224) || this.code1Box.Text == StringTable.Get(-371550237) || this.code1Box.Text == StringTable.Get(-371540447));
        }
        private bool ShowCode2Dialog()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371541506), new List<DialogField>()
            {
                new DialogField { Caption = StringTable.Get(-371541532), InputBox = this.code2Box },
            }, DialogKind.Select)
            {
                Owner = this
            };
            dialog.ShowDialog();
            return true;
        }
        private bool ShowCode2AltDialog()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371541506), new List<DialogField>()
            {
                new DialogField { Caption = StringTable.Get(-371541532), InputBox = this.code2AltBox },
            }, DialogKind.Select)
            {
                Owner = this
            };
            dialog.ShowDialog();
            return true;
        }
        private bool ValidateCode3()
        {
            if ((!(this.code3Box.Text == StringTable.Get(-371551224) || this.code3Box.Text == StringTable.Get(-371550237) || this.code3Box.Text == StringTable.Get(-371540447))))
            {
                this.statusPanel.MessageText.Text = this.localizer.Translate(StringTable.Get(-371540479));
            }
            return (this.code3Box.Text == StringTable.Get(-371551224) || this.code3Box.Text == StringTable.Get(-371550237) || this.code3Box.Text == StringTable.Get(-371540447));
        }
        private bool ShowCode4Dialog()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371541546), new List<DialogField>()
            {
                new DialogField { Caption = StringTable.Get(-371541540), InputBox = this.code4Box },
            }, DialogKind.Select)
            {
                Owner = this
            };
            dialog.ShowDialog();
            return true;
        }
        private bool ShowCode4AltDialog()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371541546), new List<DialogField>()
            {
                new DialogField { Caption = StringTable.Get(-371541540), InputBox = this.code4AltBox },
            }, DialogKind.Select)
            {
                Owner = this
            };
            dialog.ShowDialog();
            return true;
        }
        private bool ValidateCode5()
        {
            if (!((this.code5Box.Text == StringTable.Get(-371551224) || this.code5Box.Text == StringTable.Get(-371550237) || this.code5Box.Text == StringTable.Get(-371540447)) && this.code1Box.Text != this.code3Box.Text && this.code1Box.Text != this.code5Box.Text && this.code3Box.Text != this.code5Box.Text))
            {
                this.statusPanel.MessageText.Text = this.localizer.Translate(StringTable.Get(-371540479));
            }
            return (this.code5Box.Text == StringTable.Get(-371551224) || this.code5Box.Text == StringTable.Get(-371550237) || this.code5Box.Text == StringTable.Get(-371540447)) && this.code1Box.Text != this.code3Box.Text && this.code1Box.Text != this.code5Box.Text && this.code3Box.Text != this.code5Box.Text;
        }
        private bool LookupName()
        {
            this.lookupNameBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), this.yearBox.Text, StringTable.Get(-371555588), null);
            return true;
        }
        private bool GenerateReport()
        {
            try
            {
                ReportDefinition Define(string name, string code, string header, string footer, string sheet, string path, string format)
                {
                    ReportDefinition definition = new ReportDefinition();
                    definition.SetName(name);
                    definition.SetCode(code);
                    definition.SetHeader(header);
                    definition.SetFooter(footer);
                    definition.SetSheet(sheet);
                    definition.SetPath(path);
                    definition.SetExportFormat(format);
                    definition.SetColumns(new List<ReportField2>());
                    return definition;
                }

                QueryParameter Parameter(string name, string value)
                {
                    QueryParameter parameter = new QueryParameter();
                    parameter.SetName(name);
                    parameter.SetValue(value);
                    return parameter;
                }

                TextStyle CreateStyle(string name, int size, bool bold)
                {
                    TextStyle style = new TextStyle { Name = name, Family = new FontFamily(name) };
                    style.SetBold(bold);
                    style.SetItalic(false);
                    style.SetUnderline(false);
                    style.Size = this.document.ScaleFontSize(size);
                    style.Font = this.document.CreateFont(name, false, bold, false);
                    return style;
                }

                ColumnDefinition Column(double left, double right, string desc)
                {
                    ColumnDefinition column = new ColumnDefinition { Left = left };
                    column.SetRight(right);
                    column.Desc = desc;
                    column.SetAlignment(TextAlignment.Left);
                    column.Style = this.normalStyle;
                    return column;
                }

                void NextLine()
                {
                    this.layout.Row += this.layout.GetLineHeight();
                    if (this.layout.Row > this.layout.GetPageHeight() - this.layout.GetLineHeight() * 3)
                    {
                        this.document.NewPage();
                    }
                }

                void WriteCell(double left, double right, string text, TextStyle style, TextAlignment alignment)
                {
                    CellBox box = new CellBox { Left = left, Top = this.layout.Row };
                    box.SetRight(right);
                    box.SetBottom(this.layout.Row + this.layout.GetLineHeight());
                    this.document.WriteText(box, text, style, Color.FromRgb(0, 0, 0), alignment);
                }

                List<ReportDefinition> definitions
                     = new List<ReportDefinition>
                    {
                        Define( StringTable.Get(-371541554), StringTable.Get(-371549147), StringTable.Get(-371540449), StringTable.Get(-371541579), this.localizer.Translate(StringTable.Get(-371541593)), this.code1Box.Text, 
                            StringTable.Get(-371541592)), 
                        Define( StringTable.Get(-371541606), StringTable.Get(-371549161), StringTable.Get(-371541532), StringTable.Get(-371541631), this.localizer.Translate(StringTable.Get(-371541645)), this.code3Box.Text, 
                            StringTable.Get(-371541660)), 
                        Define( StringTable.Get(-371541674), StringTable.Get(-371549159), StringTable.Get(-371541540), StringTable.Get(-371541667), this.localizer.Translate(StringTable.Get(-371541681)), this.code5Box.Text, 
                            StringTable.Get(-371541712)), 
                    };
                definitions.Sort(CompareDefinitions);
                this.lookupName = this.lookupNameBox.Text;
                string filePath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371541726), this.formatter.ToFileName(this.lookupName)));
                this.printTime = DateTime.Now;
                // Alap sql
                string baseSql = string.Format(StringTable.Get(-371541735), definitions[0].GetName(), definitions[0].GetCode(), definitions[0].GetName(), definitions[0].GetHeader(),
                    definitions[1].GetName(), definitions[1].GetCode(), definitions[1].GetName(), definitions[1].GetHeader(),
                    definitions[2].GetName(), definitions[2].GetCode(), definitions[2].GetName(), definitions[2].GetHeader(),
                    definitions[0].GetHeader(), definitions[1].GetHeader(), definitions[2].GetHeader());
                // Adatok
                string fontName = this.queryService.SaveRecordFields(StringTable.Get(-371541016), null, null, null);
                DateTime startDate = this.formatter.ParseDate(this.startDateBox.Text);
                DateTime endDate = this.formatter.ParseDate(this.endDateBox.Text);
                this.layout.Row = 999;
                this.layout.SetPageNumber(0);
                Shared.MyQuery query = this.connection.AddQuery(baseSql, new List<QueryParameter>()
                {
                    Parameter(StringTable.Get(-371548998), this.yearBox.Text),
                    Parameter(StringTable.Get(-371548683), this.formatter.ToSqlDate(startDate)),
                    Parameter(StringTable.Get(-371548683), this.formatter.ToSqlDate(endDate)),

                    Parameter(StringTable.Get(-371549147), this.picker1Box.Text),
                    Parameter(StringTable.Get(-371549147), this.picker2Box.Text),
                    Parameter(StringTable.Get(-371549161), this.code2Box.Text),
                    Parameter(StringTable.Get(-371549161), this.code2AltBox.Text),
                    Parameter(StringTable.Get(-371549159), this.code4Box.Text),
                    Parameter(StringTable.Get(-371549159), this.code4AltBox.Text)
                }, true);
                if (query.Status)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    foreach (ReportDefinition definition in definitions)
                    {
                        Shared.MyQuery subQuery = this.connection.AddQuery(string.Format(StringTable.Get(-371541029), definition.GetName(), definition.GetExportFormat(), definition.GetHeader()), new List<QueryParameter> { }, true);
                        while (subQuery.Status)
                        {
                            ReportField2 field = new ReportField2();
                            field.SetCode(this.formatter.TrimCode(subQuery.FieldGet(definition.GetHeader())));
                            field.SetName(subQuery.FieldGet(definition.GetFooter()));
                            field.SetTotal(0);
                            field.SetUsed(false);
                            definition.GetColumns().Add(field);
                            subQuery.Skip();
                        }
                        subQuery.FreeQuery();
                    }
                    string[,] groups = new string[3, 2]; double[] totals = new double[5];
                    this.document = new PageWriter(this, this.localizer.Translate(StringTable.Get(-371541104)), ReportKind.Normal, FontUnit.Millimeter, new Action(OnNewPage), PageSetting.Default,
                        (string)this.optionsPanel.PrimaryCombo.SelectedValue == StringTable.Get(-371548732) ? ShowMode.Export : ShowMode.Preview, this.layout.GetPageWidth(), filePath,
                        this.formatter.ToFileName(this.lookupName) + StringTable.Get(-371541117) + this.startDateBox.Text.Replace('.', '-') + StringTable.Get(-371548739) + this.endDateBox.Text.Replace('.', '-') +
                        ((string)this.optionsPanel.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? StringTable.Get(-371548739) + this.formatter.ToTimeStamp(DateTime.Now) : string.Empty) + StringTable.Get(-371552548) + ((string)this.optionsPanel.PrimaryCombo.SelectedValue).ToLower());
                    this.titleStyle = CreateStyle(fontName, 14, true);
                    this.normalStyle = CreateStyle(fontName, 10, false);
                    this.boldStyle = CreateStyle(fontName, 10, true);
                    this.smallStyle = CreateStyle(fontName, 7, false);
                    this.layout.Row = 999;
                    this.layout.SetPageNumber(0);
                    this.layout.SetTitle(this.localizer.Translate(StringTable.Get(-371541104)));
                    this.layout.SetPeriod(this.workDate);
                    this.layout.SetHeaderName(this.lookupName);
                    this.layout.SetNote(string.Empty);
                    this.layout.SetFooterText(this.formatter.ToDateTimeText(this.printTime));
                    this.layout.TitleStyle = this.titleStyle;
                    this.layout.BoldStyle = this.boldStyle;
                    this.layout.SmallStyle = this.smallStyle;
                    this.layout.SetColumns(new List<ColumnDefinition>());
                    this.layout.GetColumns().Add(Column(1, 30, definitions[0].GetSheet()));
                    this.layout.GetColumns().Add(Column(31, 60, definitions[1].GetSheet()));
                    this.layout.GetColumns().Add(Column(61, 90, definitions[2].GetSheet()));
                    this.layout.GetColumns().Add(Column(90, 160, this.localizer.Translate(StringTable.Get(-371541135))));
                    this.layout.GetColumns().Add(Column(160, 194, this.localizer.Translate(StringTable.Get(-371541152))));
                    this.layout.SetRowCounter(0);
                    this.layout.SetSummaryRows(new List<SummaryRow>());
                    SummaryRow periodRow = new SummaryRow();
                    periodRow.Desc = string.Format(this.localizer.Translate(StringTable.Get(-371541168)), this.startDateBox.Text, this.endDateBox.Text, this.picker1Box.Text, this.picker2Box.Text, this.code2Box.Text, this.code2AltBox.Text, this.code4Box.Text, this.code4AltBox.Text);
                    periodRow.SetAlignment(TextAlignment.Center);
                    periodRow.Left = 1;
                    periodRow.SetRight(this.layout.GetPageWidth() - 1);
                    periodRow.Style = this.smallStyle;
                    int rowIndex = this.layout.GetRowCounter();
                    this.layout.SetRowCounter(rowIndex + 1);
                    periodRow.SetRowIndex(rowIndex);
                    this.layout.GetSummaryRows().Add(periodRow);
                    totals[0] = 0; 
                    while (query.Status)
                    {
                        groups[0, 0] = query.FieldGet(definitions[0].GetHeader());
                        groups[0, 1] = query.FieldGet(definitions[0].GetFooter());
                        foreach (ReportField2 field in definitions[0].GetColumns())
                        {
                            field.SetTotal(0);
                            field.SetUsed(false);
                        }
                        totals[1] = 0;
                        NextLine();
                        WriteCell(1, 30, groups[0, 0], this.boldStyle, TextAlignment.Left);
                        WriteCell(90, 160, groups[0, 1], this.boldStyle, TextAlignment.Left);
                        while (query.Status && groups[0, 0] == query.FieldGet(definitions[0].GetHeader()))
                        {
                            groups[1, 0] = query.FieldGet(definitions[1].GetHeader());
                            groups[1, 1] = query.FieldGet(definitions[1].GetFooter());
                            foreach (ReportField2 field in definitions[1].GetColumns())
                            {
                                field.SetTotal(0);
                                field.SetUsed(false);
                            }
                            NextLine();
                            WriteCell(31, 60, groups[1, 0], this.boldStyle, TextAlignment.Left);
                            WriteCell(90, 160, groups[1, 1], this.boldStyle, TextAlignment.Left);
                            totals[2] = 0; 
                            while (query.Status && groups[0, 0] == query.FieldGet(definitions[0].GetHeader()) &&
                                groups[1, 0] == query.FieldGet(definitions[1].GetHeader()))
                            {
                                groups[2, 0] = query.FieldGet(definitions[2].GetHeader());
                                groups[2, 1] = query.FieldGet(definitions[2].GetFooter());
                                foreach (ReportField2 field in definitions[2].GetColumns())
                                {
                                    field.SetTotal(0);
                                    field.SetUsed(false);
                                }
                                totals[3] = 0; 
                                while (query.Status && groups[0, 0] == query.FieldGet(definitions[0].GetHeader()) &&
                                    groups[1, 0] == query.FieldGet(definitions[1].GetHeader()) &&
                                    groups[2, 0] == query.FieldGet(definitions[2].GetHeader()))
                                {
                                    if (query.FieldGet(StringTable.Get(-371549173)) == StringTable.Get(-371548163))
                                    {
                                        totals[3] += query.FieldGetDouble(StringTable.Get(-371548201));
                                    }
                                    else
                                    {
                                        totals[3] -= query.FieldGetDouble(StringTable.Get(-371548187));
                                    }
                                    query.Skip();
                                }
                                NextLine();
                                WriteCell(61, 90, groups[2, 0], this.normalStyle, TextAlignment.Left);
                                WriteCell(90, 160, groups[2, 1], this.normalStyle, TextAlignment.Left);
                                WriteCell(160, 194, totals[3].ToString(StringTable.Get(-371549110)), this.normalStyle, TextAlignment.Right);
                                this.AddToSubtotals(definitions[2].GetColumns(), groups[2, 0], totals[3]);
                                this.WriteSubtotals(this.document, definitions[2].GetColumns(), groups[2, 0], query.Status ? query.FieldGet(definitions[2].GetHeader()) : string.Empty, this.layout, 3, this.normalStyle);
                                totals[2] += totals[3];
                            }
                            NextLine();
                            WriteCell(31, 60, groups[1, 0], this.normalStyle, TextAlignment.Left);
                            WriteCell(90, 160, groups[1, 1], this.normalStyle, TextAlignment.Left);
                            WriteCell(160, 194, totals[2].ToString(StringTable.Get(-371549110)), this.normalStyle, TextAlignment.Right);
                            this.AddToSubtotals(definitions[1].GetColumns(), groups[1, 0], totals[2]);
                            this.WriteSubtotals(this.document, definitions[1].GetColumns(), groups[1, 0], query.Status ? query.FieldGet(definitions[1].GetHeader()) : string.Empty, this.layout, 2, this.normalStyle);
                            totals[1] += totals[2];
                        }
                        NextLine();
                        WriteCell(1, 30, groups[0, 0], this.normalStyle, TextAlignment.Left);
                        WriteCell(90, 160, groups[0, 1], this.normalStyle, TextAlignment.Left);
                        WriteCell(160, 194, totals[1].ToString(StringTable.Get(-371549110)), this.normalStyle, TextAlignment.Right);
                        this.AddToSubtotals(definitions[0].GetColumns(), groups[0, 0], totals[1]);
                        this.WriteSubtotals(this.document, definitions[0].GetColumns(), groups[0, 0], query.Status ? query.FieldGet(definitions[0].GetHeader()) : string.Empty, this.layout, 1, this.normalStyle);
                        totals[0] += totals[1];
                    }
                    NextLine();
                    WriteCell(1, 90, this.localizer.Translate(StringTable.Get(-371541182)), this.boldStyle, TextAlignment.Left);
                    WriteCell(160, 194, totals[0].ToString(StringTable.Get(-371549110)), this.normalStyle, TextAlignment.Right);
                    this.document.EndPage();
                    this.document.EndDocument();
                    this.document.Save();
                    if (this.document.GetPageCount() > 0)
                    {
                        this.document.Open(false);
                    }
                }
                else
                {
                    DialogHelper.ShowMessage(this, this.localizer.Translate(StringTable.Get(-371548216)), this.localizer.Translate(StringTable.Get(-371541195)), MessageKind.Error);
                }
                query.FreeQuery();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowMessage(this, this.localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            return false;
        }
        private void WriteSubtotals
                             (PageWriter writer, List<ReportField2> fields, string code, string nextCode, ReportLayout reportLayout, int level, TextStyle style)
        {
            if (fields != null)
            {
                foreach (ReportField2 field in fields)
                {
                    if (field.GetCode().Length > 0 && code.Length >= field.GetCode().Length && code.Substring(0, field.GetCode().Length) == field.GetCode() && field.IsUsed())
                    {
                        reportLayout.Row += reportLayout.GetLineHeight();
                        CellBox codeBox = new CellBox { Left = (level - 1) * 30 + 1, Top = reportLayout.Row };
                        codeBox.SetRight((level - 1) * 30 + 30);
                        codeBox.SetBottom(reportLayout.Row + reportLayout.GetLineHeight());
                        writer.WriteText(codeBox, field.GetCode(), style, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        CellBox nameBox = new CellBox { Left = 90, Top = reportLayout.Row };
                        nameBox.SetRight(160);
                        nameBox.SetBottom(reportLayout.Row + reportLayout.GetLineHeight());
                        writer.WriteText(nameBox, field.GetName(), style, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        CellBox totalBox = new CellBox { Left = 160, Top = reportLayout.Row };
                        totalBox.SetRight(194);
                        totalBox.SetBottom(reportLayout.Row + reportLayout.GetLineHeight());
                        writer.WriteText(totalBox, field.GetTotal().ToString(StringTable.Get(-371549110)), style, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        field.SetTotal(0); field.SetUsed(false);
                        reportLayout.Row += reportLayout.GetLineHeight();
                    }
                }
            }
        }

        private void AddToSubtotals(List<ReportField2> fields, string code, double amount)
        {
            if (fields != null)
            {
                foreach (ReportField2 field in fields)
                {
                    if (field.GetCode().Length > 0 && code.Length >= field.GetCode().Length && code.Substring(0, field.GetCode().Length) == field.GetCode())
                    {
                        field.SetTotal(field.GetTotal() + amount);
                        field.SetUsed(true);
                    }
                }
            }
        }

        private int CompareDefinitions(ReportDefinition first, ReportDefinition second)
        {
            return first.GetPath().CompareTo(second.GetPath());
        }
        private void OnNewPage()
        {
            this.layout.SetPageNumber(this.layout.GetPageNumber() + 1);
            this.layout.SetFooterText(this.layout.GetPageNumber().ToString() + StringTable.Get(-371552548) + this.localizer.Translate(StringTable.Get(-371548228)));
            this.document.WriteHeader(this.layout);
        }

        #endregion Methods
    }
}
