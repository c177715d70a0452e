/*
 * Shows a non-modal window that takes a name and a start/end date, looks up a code for the name,
 * and on save writes a paged report into a folder beside the executable. Both constructors run
 * InitializeFields, which builds a DocumentController with three input fields, LookupName as its
 * initialize callback and ExportReport as its save callback. ExportReport opens three queries
 * through OpenSection and builds one shared header-field list from the first query. It then calls
 * WriteSection for each query, which places rows with AddCell. The single _layout instance carries
 * the current row position across all sections and exports, so WriteSection resets it at every
 * page start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Windows.Ink;
using System.Reflection.Emit;

using System.Diagnostics;

namespace Reports
{
    /// <summary>
    /// ReportWindow12.xaml interakciója
    /// </summary>
    public sealed partial class ReportWindow12 : BaseWindow
    {
        #region Változók

        private readonly Formatter    _fn  = new Formatter();
        private readonly ConfigStore     _ed  = new ConfigStore();
        /// <summary>
        /// The shared connection comes from a global store through a direct cast, so construction
        /// throws if that global holds an object of another type.
        /// </summary>
        private readonly Shared.MyConnect _sv  = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private string _userName = string.Empty;
        private string _issuerName = string.Empty;
        private string _issuerPhone = string.Empty;
        private int _winner;
        /// <summary>
        /// Created in InitializeFields; ExportReport later reads the start and end dates back from
        /// it by field name.
        /// </summary>
        private DocumentController _binding;

        private readonly Localizer               _tr  = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly QueryService     _queries = new QueryService();
        private ReportDocument _document;
        private string _year;
        private string _code;
        /// <summary>
        /// Built once per window; WriteSection changes its Row value, while the size values set in
        /// CreateLayout stay fixed.
        /// </summary>
        private ReportLayout _layout = CreateLayout();
        private string _initialValue = string.Empty;
        #endregion

        #region Konstruktorok

        /// <summary>
        /// Bejövő paraméterek:
        /// userName: Felhasználónév (Cégnév)
        /// issuerName: A kiállító user neve
        /// issuerPhone: A kiállító user telefonszáma
        /// issuerEmail: A kiállító user e-mail címe
        /// winner: Nyertes-e a felhasználó (1-igen, 0-nem)
        /// </summary>
        public ReportWindow12(string userName, string issuerName, string issuerPhone, string issuerEmail, int winner)
        {
            // InitializeFields hands named controls such as nameTextBox and toolbarPanel to the
            // controller, so it must run after InitializeComponent has created them.
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            _userName = userName;
            _issuerName = issuerName;
            _winner = winner;
            InitializeFields();

            // Show is non-modal, so the constructor returns while the window stays open.
            this.Show();
        }

        /// <summary>
        /// Bejövő paraméterek:
        /// win: A jelenlegi ablak, ahonnan ez hívódott meg
        /// initialValue: A név mező kezdőértéke
        /// </summary>
        public ReportWindow12(Window win, string initialValue)
        {
            // Set before InitializeFields because that method seeds the name field with this
            // value.
            _initialValue = initialValue;
            this.Owner = win;
            InitializeComponent();
            InitializeFields();
            this.Show();
        }
        #endregion

        #region Metódusok

        /// <summary>
        /// Megnyitja az ablakot a kérésben kapott adatokkal
        /// </summary>
        public static string ShowFromRequest(ReportRequest z)
        {
            // The constructor already shows the window, and the method returns an empty string in
            // every case.
            ReportWindow12 w = new ReportWindow12(z.OwnerWindow, z.Parameters.Get(StringTable.Get(-371555574)));
            return string.Empty;
        }

        /// <summary>
        /// A nyomtatási elrendezés alapértékei
        /// </summary>
        private static ReportLayout CreateLayout()
        {
            // WriteSection sets Row to 52 before it draws anything, so the starting value 999 is
            // replaced before any cell is placed. Row, RowHeight and the page sizes share one
            // unit, and each row is 4 units tall.
            ReportLayout layout = new ReportLayout() { Row = 999 };
            layout.RowHeight = 4;
            layout.PageWidth = 195;
            layout.PageHeight = 270;
            layout.TopMargin(0);
            return layout;
        }

        /// <summary>
        /// Az ablak beviteli mezőinek létrehozása
        /// </summary>
        private void InitializeFields()
        {
            // The start field defaults to 31 December of the year returned here, and the end field
            // defaults to the current time.
            _year = _queries.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            DateTime yearEnd = new DateTime(_fn.GetYear(_year), 12, 31);
            // Saving through exportButton calls ExportReport, and the controller calls LookupName
            // as its initialize check.
            _binding = new DocumentController(this)
            {
                Context = string.Empty,
                OwnerWindow = this,
                OnInitialize = new IsReadyCheck(LookupName),
                Mode = EditMode.Report,
                OnSave = new IsEnabledCheck(ExportReport),
                Status = toolbarPanel,
                SaveButton = exportButton
            };
            // The name field is seeded with _initialValue, runs RunReportProcedure as its action,
            // binds F1 to runButton and ShowDetailsDialog, and takes outputPathBox as its linked
            // output control.
            _binding.Fields.Add(_binding.CreateField(StringTable.Get(-371555396), _initialValue, _tr.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(_binding.RunReportProcedure), titleLabel, nameTextBox,
                new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Button = runButton, Action = new IsValidCheck(_binding.ShowDetailsDialog) } }, outputPathBox));
            // Both date fields are created through the FormController view of the controller,
            // validate with ValidateDate and open a calendar on F1. Their names are the same keys
            // ExportReport passes to GetDate.
            _binding.Fields.Add(((FormController)_binding).CreateField(StringTable.Get(-371547584), yearEnd, _tr.Translate(StringTable.Get(-371547593)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(_binding.ValidateDate), startLabel, startBox,
                new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Action = new IsValidCheck(_binding.ShowCalendar) } }, null));
            _binding.Fields.Add(((FormController)_binding).CreateField(StringTable.Get(-371547610), DateTime.Now, _tr.Translate(StringTable.Get(-371547606)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(_binding.ValidateDate), endLabel, endBox,
                new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Action = new IsValidCheck(_binding.ShowCalendar) } }, null));
            // Activate runs only after all three fields are added.
            _binding.Activate();
        }

        /// <summary>
        /// A megadott név alapján kitölti a kimeneti mezőt
        /// </summary>
        private bool LookupName()
        {
            // ExportReport reads outputPathBox as the report code, so the file and folder names
            // depend on this lookup having filled it from the current name text. The method always
            // returns true.
            outputPathBox.Text = _queries.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), nameTextBox.Text, StringTable.Get(-371555588), null);
            return true;
        }

        /// <summary>
        /// Elkészíti és elmenti a riportot
        /// </summary>
        private bool ExportReport()
        {
            try
            {
                _code = outputPathBox.Text;
                // The output folder is a subfolder of the executable's directory, named by a
                // format string applied to the code after ToFileName.
                string folder = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371547622), _fn.ToFileName(_code)));
                string unused;
                string mainTitle = _queries.ReadPairFromCode(StringTable.Get(-371540494), out unused);
                string secondTitle = _queries.ReadPairFromCode(StringTable.Get(-371540508), out unused);
                string thirdTitle = _queries.ReadPairFromCode(StringTable.Get(-371540522), out unused);
                DateTime endDate = _binding.GetDate(StringTable.Get(-371547610));
                DateTime startDate = _binding.GetDate(StringTable.Get(-371547584));

                string format = (string)optionsPanel.PrimaryCombo.SelectedValue;
                // The file name is the code, a separator, and the end-date text with dots turned
                // into dashes. A timestamp is added only when the secondary combo holds one
                // specific value. The chosen format, in lower case, comes last.
                string fileName = _fn.ToFileName(_code) + StringTable.Get(-371540535) + endBox.Text.Replace('.', '-')
                    + ((string)optionsPanel.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? StringTable.Get(-371548739) + _fn.FormatTimestamp(DateTime.Now) : string.Empty)
                    + StringTable.Get(-371552548) + format.ToLower();
                // The primary combo's format value also picks the sort order: one value gives
                // Descending, and any other value gives Ascending.
                _document = new ReportDocument(this, _tr.Translate(StringTable.Get(-371540520)), PageOrientation.Portrait, PageOrientation2.Landscape, null, PageMargin.None,
                    format == StringTable.Get(-371548732) ? SortOrder.Descending : SortOrder.Ascending, _layout.PageWidth, folder, fileName);

                string sql = StringTable.Get(-371540552);
                // All three queries run the same SQL and differ only in the section parameter
                // passed to OpenSection.
                Shared.MyQuery main = OpenSection(sql, StringTable.Get(-371540744));
                Shared.MyQuery second = OpenSection(sql, StringTable.Get(-371540753));
                Shared.MyQuery third = OpenSection(sql, StringTable.Get(-371540782));
                // If any Status is false, no section is written, but the document is still
                // finished, numbered and saved below.
                if (main.Status && second.Status && third.Status)
                {
                    // The wait cursor is cleared in the finally block, so it is reset even when an
                    // exception is thrown.
                    Mouse.OverrideCursor = Cursors.Wait;
                    // The header fields come from the first query's current row and are shared by
                    // all three sections; WriteSection only changes the section entry in them.
                    List<ReportField> fields = BuildHeaderFields(main, endDate, startDate);
                    // Sections are written in the order second, third and then main, each starting
                    // on a new page.
                    WriteSection(_document, second, _layout, fields, StringTable.Get(-371540775), secondTitle);
                    WriteSection(_document, third, _layout, fields, StringTable.Get(-371540786), thirdTitle);
                    WriteSection(_document, main, _layout, fields, StringTable.Get(-371540809), mainTitle);
                }
                _document.FinishPage();
                _document.NumberPages();
                _document.Save();
                // Preview opens only when at least one page exists.
                if (_document.PageCount() > 0)
                {
                    _document.Preview(false);
                }
                main.FreeQuery();
                second.FreeQuery();
                third.FreeQuery();
            }
            catch (Exception ex)
            {
                // Any exception during the build is shown as an error dialog with the exception's
                // message.
                MessageDialog.ShowMessage(this, _tr.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            // Returns false on every path, including after a successful save.
            return false;
        }

        /// <summary>
        /// Lekérdezés megnyitása a megadott szakaszhoz
        /// </summary>
        private Shared.MyQuery OpenSection(string sql, string section)
        {
            // The query is filtered by the current name text and the given section value.
            List<QueryParameter> prms = new List<QueryParameter>();
            prms.Add(CreateParameter(StringTable.Get(-371540732), nameTextBox.Text));
            prms.Add(CreateParameter(StringTable.Get(-371540746), section));
            return _sv.AddQuery(sql, prms, true);
        }

        private static QueryParameter CreateParameter(string name, string value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(name);
            parameter.SetValue(value);
            return parameter;
        }

        /// <summary>
        /// Egy szakasz sorainak kiírása a riportba
        /// </summary>
        private void WriteSection(ReportDocument document, Shared.MyQuery query, ReportLayout layout, List<ReportField> fields, string sectionName, string title)
        {
            // The section entry is filled in before the header block is added, so each section's
            // header shows its own name.
            SetFieldValue(fields, StringTable.Get(-371540804), sectionName);
            document.Add(title, fields, 0, fields.Count);
            document.NewPage();
            document.DrawHeader();
            document.DrawColumnTitles();
            // Row 52 is the first row below the page header and column titles.
            layout.Row = 52;
            string format = StringTable.Get(-371550286);
            while (query.Status)
            {
                // A new page starts when the next row would pass PageHeight. With height 4 and
                // limit 270, rows sit at 52, 56, …, 264, which gives 54 rows per page. A row at
                // 268 would end at 272, so a new page starts instead.
                if (layout.Row + layout.RowHeight > layout.PageHeight)
                {
                    document.NewPage();
                    document.DrawHeader();
                    document.DrawColumnTitles();
                    layout.Row = 52;
                }
                string code = query.FieldGet(StringTable.Get(-371540827));
                string name = query.FieldGet(StringTable.Get(-371540853));
                string prefix = StringTable.Get(-371540867);
                AddCell(document, layout, 1, 10, code, document.Styles[3], TextAlignment.Left);

                TextStyle style;
                // Styles are chosen in this order: the code matches one column → style 3, the code
                // matches another column → style 4, the name starts with the three-character
                // prefix → style 6, otherwise style 5. The length check keeps Substring from
                // throwing on names shorter than three characters.
                if (query.FieldGet(StringTable.Get(-371540841)) == code)
                    style = document.Styles[3];
                else if (query.FieldGet(StringTable.Get(-371540839)) == code)
                    style = document.Styles[4];
                else if (name.Length >= 3 && name.Substring(0, 3) == prefix)
                    style = document.Styles[6];
                else
                    style = document.Styles[5];
                AddCell(document, layout, 11, 110, name, style, TextAlignment.Left);

                // Each amount column is left blank when its value is zero. The third column prints
                // the sum of two values, but only when the first of them is non-zero. For example,
                // 10 and 5 print 15, while 0 and 5 print nothing.
                if (query.FieldGetDouble(StringTable.Get(-371540893)) != 0d)
                    AddCell(document, layout, 112, 129, query.FieldGetDouble(StringTable.Get(-371540893)).ToString(format), document.Styles[7], TextAlignment.Right);
                if (query.FieldGetDouble(StringTable.Get(-371540907)) != 0d)
                    AddCell(document, layout, 131, 149, query.FieldGetDouble(StringTable.Get(-371540907)).ToString(format), document.Styles[7], TextAlignment.Right);
                if (query.FieldGetDouble(StringTable.Get(-371540921)) != 0d)
                    AddCell(document, layout, 151, 169, (query.FieldGetDouble(StringTable.Get(-371540921)) + query.FieldGetDouble(StringTable.Get(-371540919))).ToString(format), document.Styles[7], TextAlignment.Right);
                AddCell(document, layout, 171, 179, query.FieldGet(StringTable.Get(-371540933)), document.Styles[7], TextAlignment.Left);

                // The row advances before Skip moves the query to its next row; the loop ends when
                // Status turns false.
                layout.Row += layout.RowHeight;
                query.Skip();
            }
        }

        /// <summary>
        /// Egy cella kiírása az aktuális sorba
        /// </summary>
        private static void AddCell(ReportDocument document, ReportLayout layout, double left, double right, string text, TextStyle style, TextAlignment alignment)
        {
            // A cell spans from left to right across the page and from Row to Row + RowHeight down
            // it. For example, at row 52 the cell runs from 52 to 56. Text is always black.
            ReportCell2 cell = new ReportCell2() { Left = left, Top = layout.Row };
            cell.SetRight(right);
            cell.SetBottom((double)(layout.Row + layout.RowHeight));
            document.Add(cell, text, style, Color.FromRgb(0, 0, 0), alignment);
        }

        /// <summary>
        /// A riport fejlécének mezői
        /// </summary>
        public List<ReportField> BuildHeaderFields(Shared.MyQuery query, DateTime endDate, DateTime startDate)
        {
            // Eight header entries are built. The fourth joins three columns with two separators.
            // The last is an empty section entry that SetFieldValue fills in for each section.
            List<ReportField> fields = new List<ReportField>();
            fields.Add(CreateReportField(StringTable.Get(-371540947), query.FieldGet(StringTable.Get(-371540963))));
            fields.Add(CreateReportField(StringTable.Get(-371540977), query.FieldGet(StringTable.Get(-371539975))));
            fields.Add(CreateReportField(StringTable.Get(-371539989), query.FieldGet(StringTable.Get(-371555588))));
            fields.Add(CreateReportField(StringTable.Get(-371540004), query.FieldGet(StringTable.Get(-371540030)) + StringTable.Get(-371548964) + query.FieldGet(StringTable.Get(-371540044)) + StringTable.Get(-371552553) + query.FieldGet(StringTable.Get(-371540058))));
            // The dates are formatted here from the controller's values, not from the raw box
            // text.
            fields.Add(CreateReportField(StringTable.Get(-371540056), _fn.FormatDate(startDate)));
            fields.Add(CreateReportField(StringTable.Get(-371540092), _fn.FormatDate(endDate)));
            fields.Add(CreateReportField(StringTable.Get(-371540088), query.FieldGet(StringTable.Get(-371540104))));
            fields.Add(CreateReportField(StringTable.Get(-371540804), string.Empty));
            return fields;
        }

        private static ReportField CreateReportField(string name, string value)
        {
            ReportField field = new ReportField();
            field.SetName(name);
            field.SetValue(value);
            return field;
        }

        /// <summary>
        /// A megadott nevű mező értékének beállítása
        /// </summary>
        public void SetFieldValue(List<ReportField> fields, string name, string value)
        {
            // Only the first field with a matching name is changed; if no name matches, the list
            // is left as it is.
            foreach (ReportField field in fields)
            {
                if (field.GetName() == name)
                {
                    field.SetValue(value);
                    return;
                }
            }
        }
        #endregion
    }
}
