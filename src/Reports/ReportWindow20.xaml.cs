using System.Collections.Generic;
using System.Windows.Controls;
using Shared;
namespace Reports
{

    /// <summary>
    /// A wpf kimutatas neveert es datumat vekezo panel logikaja.
    /// </summary>
    public sealed partial class ReportWindow20 : BaseWindow
    {

        private readonly Formatter formatter = new Formatter();
        private string callerKey = string.Empty;
        private string callerName = string.Empty;
        private string callerText = string.Empty;
        private int callerMode;
        private BindingHost controller;
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly CodeValidator codeValidator = new CodeValidator();
        private readonly QueryService queryService = new QueryService();
        private PageWriter writer;
        private TextStyle titleStyle;
        private TextStyle normalStyle;
        private TextStyle boldStyle;
        private TextStyle smallStyle;
        private string businessYear;
        private string outputName;
        private System.DateTime createdAt;
        private ReportLayout layout = CreateLayout();
        private readonly string initialValue = string.Empty;

        public ReportWindow20(string b, string e, string g, string r, int @as)
        {
            this.InitializeComponent();
            this.Owner = System.Windows.Application.Current.MainWindow;
            this.callerKey = b;
            this.callerName = e;
            this.callerMode = @as;
            this.BuildFields();
            this.Show();
        }

        public ReportWindow20(System.Windows.Window b, string e)
        {
            this.initialValue = e;
            this.Owner = b;
            this.InitializeComponent();
            this.BuildFields();
            this.Show();
        }

        public static string Open(CalculationContext b)
        {
            new ReportWindow20(b.Window, b.Argument);
            return string.Empty;
        }

        /// <summary>
        /// A kimutatas elrendezesenek alapertekei.
        /// </summary>
        private static ReportLayout CreateLayout()
        {
            ReportLayout result = new ReportLayout() { Row = 999 };
            result.SetRowHeight(5);
            result.SetPageWidth(285);
            result.SetPageHeight(195);
            result.SetPageNumber(0);
            return result;
        }

        /// <summary>
        /// A kimutatas meghivasakor meghivodo fuggveny, ami a neveert es a datumot kerdezi be.
        /// </summary>
        private void BuildFields()
        {
            this.businessYear = queryService.SaveRecordFields(StringTable.Get(-371555379), null!, null!, null!);
            System.DateTime yearStart = new System.DateTime(this.formatter.ToInt(this.businessYear), 1, 1);
            System.DateTime yearEnd = new System.DateTime(this.formatter.ToInt(this.businessYear), 12, 31);
            this.controller = new BindingHost(this)
            {
                TableName = string.Empty,
                Window = this,
                Prepare = new InitializeCallback(this.FillOutputPath),
                Mode = EditMode.Month,
                Save = new SaveCallback(this.CreateReport),
                StatusPanel = this.resultGrid,
                SaveButton = this.runButton
            };
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371555396), this.initialValue, this.localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(this.controller.RunReportProcedure), this.periodLabel, this.periodFromBox, new List<KeyBinding> { new KeyBinding { Key = System.Windows.Input.Key.F1, Button = this.periodFromButton, Handler = new CommandHandler(this.controller.ShowDetailsDialog) } }, this.outputPathBox));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371548378), StringTable.Get(-371548398), this.localizer.Translate(StringTable.Get(-371548411)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.controller.cuv), this.accountLabel, this.accountFromBox, new List<KeyBinding> { new KeyBinding { Key = System.Windows.Input.Key.F1, Button = this.accountFromButton, Handler = new CommandHandler(this.controller.CloseRecord) } }, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371548446), StringTable.Get(-371548464), this.localizer.Translate(StringTable.Get(-371548411)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.controller.cuv), this.accountLabel, this.accountToBox, new List<KeyBinding> { new KeyBinding { Key = System.Windows.Input.Key.F1, Button = this.accountToButton, Handler = new CommandHandler(this.controller.ArchiveRecord) } }, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371534751), string.Empty, this.localizer.Translate(StringTable.Get(-371548411)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), new ValidationHandler(this.controller.ValidateValue), this.customerLabel, this.customerFromBox, new List<KeyBinding> { new KeyBinding { Key = System.Windows.Input.Key.F1, Button = this.customerFromButton, Handler = new CommandHandler(this.LookupCustomerFrom) } }, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371534755), StringTable.Get(-371540413), this.localizer.Translate(StringTable.Get(-371548411)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), new ValidationHandler(this.controller.ValidateValue), this.customerLabel, this.customerToBox, new List<KeyBinding> { new KeyBinding { Key = System.Windows.Input.Key.F1, Button = this.customerToButton, Handler = new CommandHandler(this.LookupCustomerTo) } }, null));
            this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371555520), yearStart, this.localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(this.controller.ValidateDate), this.dateLabel, this.dateFromBox, new List<KeyBinding> { new KeyBinding { Key = System.Windows.Input.Key.F1, Handler = new CommandHandler(this.controller.ShowCalendar) } }, null));
            this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371555566), yearEnd, this.localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(this.controller.ValidateDate), this.dateLabel, this.dateToBox, new List<KeyBinding> { new KeyBinding { Key = System.Windows.Input.Key.F1, Handler = new CommandHandler(this.controller.ShowCalendar) } }, null));
            this.controller.Start();
        }

        /// <summary>
        /// A kimutatas kezdo szereplojenek kivalasztasa.
        /// </summary>
        /// <returns>
        /// bool, ami visszateres utân tovabb hivuja a parancok teljesiteset.
        /// </returns>
        private bool LookupCustomerFrom()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371541546), new List<DialogField> { new DialogField() { bek = StringTable.Get(-371541540), bel = this.customerFromBox } }, DialogKind.Modus);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// A kimutatas zaro szereplojenek kivalasztasa.
        /// </summary>
        /// <returns>
        /// bool, ami visszateres utân tovabb hivuja a parancok teljesiteset.
        /// </returns>
        private bool LookupCustomerTo()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371541546), new List<DialogField> { new DialogField() { bek = StringTable.Get(-371541540), bel = this.customerToBox } }, DialogKind.Modus);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// A megadott kod alapjan kitolti a kimeneti mezot.
        /// </summary>
        /// <returns>
        /// bool, ami visszateres utân tovabb hivuja a parancok teljesiteset.
        /// </returns>
        private bool FillOutputPath()
        {
            this.outputPathBox.Text = this.queryService
                .BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), this.periodFromBox.Text, StringTable.Get(-371555588), null!);
            return true;
        }

        /// <summary>
        /// A kimutatas file letrehozasakor meghivodo fuggveny, amiben lefut a PDF generalas.
        /// </summary>
        /// <returns>
        /// bool, ami visszateres utân tovabb hivuja a parancok teljesiteset.
        /// </returns>
        private bool CreateReport()
        {
            try
            {
                this.outputName = this.outputPathBox.Text;
                string outputFolder = System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(System.Diagnostics.Process
                .GetCurrentProcess().MainModule.FileName)
                , string.Format(StringTable.Get(-371534773), this.formatter.ToFileName(this.outputName)));
                this.createdAt = System.DateTime.Now;
                Shared.MyQuery query;
                string fontName;
                SummaryRow summaryRow;
                double debitTotal, creditTotal;
                string groupKey, partnerCode, partnerName;
                int counter;
                string queryText = StringTable.Get(-371534805);
                fontName = this.queryService.SaveRecordFields(StringTable.Get(-371533989), null!, null!, null!);
                System.DateTime dateFrom = this.formatter.ParseDate(this.dateFromBox.Text);
                System.DateTime dateTo = this.formatter.ParseDate(this.dateToBox.Text);
                this.layout.Row = 999;
                this.layout.SetPageNumber(0);
                query = this.connection.AddQuery(queryText,
                new List<QueryParameter>
                {
                    CreateParameter(StringTable.Get(-371555396), this.periodFromBox.Text),
                    CreateParameter(StringTable.Get(-371555396), this.periodFromBox.Text),
                    CreateParameter(StringTable.Get(-371549026), this.accountFromBox.Text),
                    CreateParameter(StringTable.Get(-371549026), this.accountToBox.Text),
                    CreateParameter(StringTable.Get(-371549159), this.customerFromBox.Text),
                    CreateParameter(StringTable.Get(-371549159), this.customerToBox.Text),
                    CreateParameter(StringTable.Get(-371548683), this.formatter.FormatDate(dateFrom)),
                    CreateParameter(StringTable.Get(-371548683), this.formatter.FormatDate(dateTo)),
                }, true);
                if (query.Status)
                {
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    this.writer = new PageWriter(this,
                    this.localizer.Translate(StringTable.Get(-371534006)), ReportKind.Portre, FontUnit.Save,
                    this.WriteHeader, PageSetting.Export, this.optionsPanel.PrimaryCombo.SelectedValue as string == StringTable.Get(-371548732) ? ShowMode.With_cell_border : ShowMode.No_border,
                    this.layout.GetPageWidth(), outputFolder, this.formatter.ToFileName(this.outputName) + StringTable.Get(-371534019) +
                    this.dateFromBox.Text.Replace('.', '-') + StringTable.Get(-371548739) +
                    this.dateToBox.Text.Replace('.', '-') + (this.optionsPanel.SecondaryCombo.SelectedValue as string == StringTable.Get(-371548763) ? StringTable.Get(-371548739) +
                    this.formatter.blj(System.DateTime.Now) : string.Empty) +
                    StringTable.Get(-371552548) + (this.optionsPanel.PrimaryCombo.SelectedValue as string)!.ToLower());
                    this.titleStyle = new() { Name = fontName, Family = new(fontName) };
                    this.titleStyle.SetBold(true); this.titleStyle.SetItalic(false); this.titleStyle.SetUnderline(false); this.titleStyle.Size = this.writer.ToFontSize(14); this.titleStyle.Font = this.writer.CreateFont(fontName, false, true, false);
                    this.normalStyle = new() { Name = fontName, Family = new(fontName) };
                    this.normalStyle.SetBold(false); this.normalStyle.SetItalic(false); this.normalStyle.SetUnderline(false); this.normalStyle.Size = this.writer.ToFontSize(10); this.normalStyle.Font = this.writer.CreateFont(fontName, false, false, false);
                    this.boldStyle = new() { Name = fontName, Family = new(fontName) };
                    this.boldStyle.SetBold(true); this.boldStyle.SetItalic(false); this.boldStyle.SetUnderline(false); this.boldStyle.Size = this.writer.ToFontSize(10); this.boldStyle.Font = this.writer.CreateFont(fontName, false, true, false);
                    this.smallStyle = new() { Name = fontName, Family = new(fontName) };
                    this.smallStyle.SetBold(false); this.smallStyle.SetItalic(false); this.smallStyle.SetUnderline(false); this.smallStyle.Size = this.writer.ToFontSize(7); this.smallStyle.Font = this.writer.CreateFont(fontName, false, false, false);
                    this.layout.Row = 999; this.layout.SetPageNumber(0);
                    this.layout.SetTitle(this.localizer.Translate(StringTable.Get(-371534006)));
                    this.layout.SetPeriod(this.businessYear);
                    this.layout.SetCompany(this.outputName);
                    this.layout.SetExtraText(string.Empty);
                    this.layout.SetFooter(this.formatter.ToDateText(this.createdAt));
                    this.layout.TitleStyle = this.titleStyle; this.layout.HeaderStyle = this.boldStyle; this.layout.SmallStyle = this.smallStyle;

                    this.layout.SetColumns(new List<ColumnDefinition>());
                    this.AddColumn(1, 20, this.localizer.Translate(StringTable.Get(-371534059)), System.Windows.TextAlignment.Left);
                    this.AddColumn(21, 40, this.localizer.Translate(StringTable.Get(-371534073)), System.Windows.TextAlignment.Left);
                    this.AddColumn(41, 85, this.localizer.Translate(StringTable.Get(-371534090)), System.Windows.TextAlignment.Left);
                    this.AddColumn(86, 135, this.localizer.Translate(StringTable.Get(-371534106)), System.Windows.TextAlignment.Left);
                    this.AddColumn(136, 234, this.localizer.Translate(StringTable.Get(-371534104)), System.Windows.TextAlignment.Left);
                    this.AddColumn(235, 260, this.localizer.Translate(StringTable.Get(-371534115)), System.Windows.TextAlignment.Right);
                    this.AddColumn(260, 284, this.localizer.Translate(StringTable.Get(-371534143)), System.Windows.TextAlignment.Right);
                    this.layout.SetLineCount(0);
                    this.layout.SetSummaryRows(new List<SummaryRow>());
                    summaryRow = new SummaryRow();
                    summaryRow.Desc = string.Format(this.localizer.Translate(StringTable.Get(-371534155)),
                        this.accountFromBox.Text, this.accountToBox.Text, this.dateFromBox.Text, this.dateToBox.Text, this.customerFromBox.Text, this.customerToBox.Text);
                    summaryRow.atg(System.Windows.TextAlignment.Center);
                    summaryRow.Left = 1;
                    summaryRow.atg((double)(this.layout.GetPageWidth() - 1));
                    summaryRow.atf = this.smallStyle;
                    counter = this.layout.GetLineCount();
                    this.layout.SetLineCount(counter + 1);
                    summaryRow.atg(counter);
                    this.layout.GetSummaryRows().Add(summaryRow);
                    while (query.Status)
                    {
                        groupKey = query.FieldGet(StringTable.Get(-371548998));
                        while (query.Status && groupKey == query.FieldGet(StringTable.Get(-371548998)))
                        {
                            partnerCode = query.FieldGet(StringTable.Get(-371549159));
                            partnerName = query.FieldGet(StringTable.Get(-371541667));
                            debitTotal = 0;
                            creditTotal = 0;
                            if (this.layout.Row > this.layout.GetPageHeight() - this.layout.GetRowHeight() * 2) { this.writer.NewPage(); }
                            this.layout.Row += this.layout.GetRowHeight();
                            this.DrawCell(1, 100,
                            string.Format(StringTable.Get(-371534169), this.localizer.Translate(StringTable.Get(-371534189)), partnerCode, partnerName), this.boldStyle, System.Windows.TextAlignment.Left);
                            this.layout.Row += this.layout.GetRowHeight();
                            while (query.Status && groupKey == query.FieldGet(StringTable.Get(-371548998)) && partnerCode == query.FieldGet(StringTable.Get(-371549159)))
                            {
                                if (this.layout.Row > this.layout.GetPageHeight() - this.layout.GetRowHeight() * 2) { this.writer.NewPage(); }
                                this.layout.Row += this.layout.GetRowHeight();
                                this.DrawCell(1, 20,
                                this.formatter.ToDateText(query.FieldGetDate(StringTable.Get(-371548683))), this.normalStyle, System.Windows.TextAlignment.Left);
                                this.DrawCell(21, 40,
                                this.formatter.ToDateText(query.FieldGetDate(StringTable.Get(-371549056))), this.normalStyle, System.Windows.TextAlignment.Left);
                                this.DrawCell(41, 85,
                                query.FieldGet(StringTable.Get(-371549070)), this.normalStyle, System.Windows.TextAlignment.Left);
                                this.DrawCell(86, 135,
                                query.FieldGet(StringTable.Get(-371549084)), this.normalStyle, System.Windows.TextAlignment.Left);
                                this.DrawCell(136, 153,
                                query.FieldGet(StringTable.Get(-371549026)), this.normalStyle, System.Windows.TextAlignment.Left);
                                this.DrawCell(154, 244,
                                query.FieldGet(StringTable.Get(-371549400)).Length > 50 ? query.FieldGet(StringTable.Get(-371549400)).Substring(0, 50) : query.FieldGet(StringTable.Get(-371549400)), this.normalStyle, System.Windows.TextAlignment.Left);
                                if (query.FieldGet(StringTable.Get(-371549173)) == StringTable.Get(-371548163))
                                {
                                    this.DrawCell(235, 260,
                                    query.FieldGetDouble(StringTable.Get(-371548201)).ToString(StringTable.Get(-371549110)), this.normalStyle, System.Windows.TextAlignment.Right);
                                    debitTotal += query.FieldGetDouble(StringTable.Get(-371548201));
                                }
                                else
                                {
                                    this.DrawCell(260, 284,
                                    query.FieldGetDouble(StringTable.Get(-371548187)).ToString(StringTable.Get(-371549110)), this.normalStyle, System.Windows.TextAlignment.Right);
                                    creditTotal += query.FieldGetDouble(StringTable.Get(-371548187));
                                }
                                query.Skip();
                            }
                            this.layout.Row += this.layout.GetRowHeight() + this.layout.GetRowHeight();
                            if (this.layout.Row > this.layout.GetPageHeight() - this.layout.GetRowHeight() * 2) { this.writer.NewPage(); }
                            this.DrawCell(1, 100,
                            this.localizer.Translate(StringTable.Get(-371534204)) + partnerName, this.boldStyle, System.Windows.TextAlignment.Left);
                            if (debitTotal != 0) { this.DrawCell(235, 260, debitTotal.ToString(StringTable.Get(-371549110)), this.normalStyle, System.Windows.TextAlignment.Right); }
                            if (creditTotal != 0) { this.DrawCell(260, 284, creditTotal.ToString(StringTable.Get(-371549110)), this.normalStyle, System.Windows.TextAlignment.Right); }
                            this.layout.Row += this.layout.GetRowHeight();
                        }
                    }
                    writer.ClosePage();
                    writer.NumberPages();
                    writer.Save();
                    if (this.writer.PageCount() > 0)
                    {
                        writer.Show(false);
                    }
                }
                else
                {
                    DialogHelper.Show(
                    this,
                    this.localizer.Translate(StringTable.Get(-371548216)),
                    this.localizer.Translate(StringTable.Get(-371541195)),
                    MessageKind.Error);
                }
                query.FreeQuery();
            }
            catch (System.Exception)
            {
                DialogHelper.Show(
                    this,
                    this.localizer.Translate(StringTable.Get(-371548216)),
                    this.localizer.Translate(StringTable.Get(-371541195)),
                    MessageKind.Error);
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
            return false;
        }

        /// <summary>
        /// Lekerdezesi parameter letrehozasa nevvel es ertekkel.
        /// </summary>
        private static QueryParameter CreateParameter(string name, string value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(name);
            parameter.SetValue(value);
            return parameter;
        }

        /// <summary>
        /// A kimutatas egy oszlopanak felvetele.
        /// </summary>
        private void AddColumn(double left, double right, string caption, System.Windows.TextAlignment alignment)
        {
            ColumnDefinition column = new ColumnDefinition() { Left = left };
            column.aiy(right);
            column.Desc = caption;
            column.aiy(alignment);
            column.aix = this.normalStyle;
            this.layout.GetColumns().Add(column);
        }

        /// <summary>
        /// Egy cella kiirasa az aktualis sorba.
        /// </summary>
        private void DrawCell(double left, double right, string text, TextStyle style, System.Windows.TextAlignment alignment)
        {
            CellBox cell = new CellBox() { Left = left, Top = this.layout.Row };
            cell.dbs(right);
            cell.dbt((double)(this.layout.Row + this.layout.GetRowHeight()));
            this.writer.WriteText(cell, text, style, System.Windows.Media.Color.FromRgb(0, 0, 0), alignment);
        }

        /// <summary>
        /// A kimutatas oldalfejlecenek kiirasa.
        /// </summary>
        private void WriteHeader()
        {
            this.layout.SetPageNumber(layout.GetPageNumber() + 1);
            this.layout.SetFooter(layout.GetPageNumber().ToString() + StringTable.Get(-371552548) + this.localizer.Translate(StringTable.Get(-371548228)));
            writer.DrawHeader(this.layout);
        }
    }
}
