/*
 * Builds a report window with two inputs and, when run, writes a grouped listing to a PDF and
 * optionally to an HTML file. LoadFields registers the inputs and the Click2 and ClickF2 callbacks
 * with a BindingHost. Click2 fills a companion field from a lookup. ClickF2 runs the query, walks
 * its rows and draws them through a PageWriter. Point is handed to that writer and sends the
 * ReportLayout, with a fresh page number, to WriteLayout. _table and _feltoltes are fields shared
 * by ClickF2 and Point, so both must be set before Point runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Shared;

// ReSharper disable LocalizableElement
namespace Reports
{
    public sealed partial class ReportWindow3 : BaseWindow
    {
        private readonly QueryService _cSql;
        /// <summary>
        /// Connection taken from a shared store by key and cast to MyConnect; the cast throws
        /// during construction if the stored object has another type.
        /// </summary>
        private readonly MyConnect _cTeendoBazis = (MyConnect)Formatter.GetShared(StringTable.Get(-371555370));
        private readonly CodeValidator _validator;
        private readonly Localizer _localizer;

        /// <summary>
        /// _aktIdoszak, _akt and _akezdoSor take their values only in the five-argument
        /// constructor; the two-argument one leaves them empty or zero.
        /// </summary>
        private string _aktIdoszak;
        private string _aiktIdoszakId;
        private string _akt;
        private int _akezdoSor;
        private readonly Formatter _cConvert;

        /// <summary>
        /// Created anew on every run in ClickF2 and read by Point.
        /// </summary>
        private PageWriter _feltoltes;
        private BindingHost _export;
        private TextStyle _titleStyle;
        private TextStyle _textStyle;
        private TextStyle _boldStyle;
        private TextStyle _smallStyle;
        /// <summary>
        /// _tab1 is read from a setting in LoadFields and serves both as the second input's default
        /// and as the report subtitle. _tab2 is fileNameInput's text captured at the start of each
        /// run.
        /// </summary>
        private string _tab1;
        private string _tab2;
        private DateTime _ido;
        private ReportLayout _table;
        /// <summary>
        /// Default value of the first input; it stays empty when the five-argument constructor is
        /// used.
        /// </summary>
        private readonly string _command;
        public ReportWindow3(string idoszak, string akt, string k, string e, int sor)
        {
            _cConvert = new Formatter();
            _validator = new CodeValidator();
            _aktIdoszak = string.Empty;
            _akt = string.Empty;
            _aiktIdoszakId = string.Empty;
            _localizer = new Localizer((string)Formatter.GetShared(StringTable.Get(-371555386)));
            _cSql = new QueryService();
            // Row starts at 999, well past the page-break threshold of 270 − 4 × 2 = 262, so the
            // first break check made before drawing starts a new page.
            _table = new ReportLayout { Row = 999, RowHeight = 4, PageWidth = 200, PageHeight = 270, PageNumber = 0 };
            _command = string.Empty;

            // LoadFields must run after InitializeComponent because it hands the named controls to
            // the BindingHost.
            InitializeComponent();

            Owner = Application.Current.MainWindow;
            _aktIdoszak = idoszak;
            _akt = akt;
            _akezdoSor = sor;
            LoadFields();
            // The window shows itself, so callers need not call Show.
            Show();
        }
        /// <summary>
        /// Opens the window under the given owner, with akt as the first input's default value.
        /// </summary>
        public ReportWindow3(Window owner, string akt)
        {
            _cConvert = new Formatter();
            _validator = new CodeValidator();
            _aktIdoszak = string.Empty;
            _akt = string.Empty;
            _aiktIdoszakId = string.Empty;
            _localizer = new Localizer((string)Formatter.GetShared(StringTable.Get(-371555386)));
            _cSql = new QueryService();
            _table = new ReportLayout { Row = 999, RowHeight = 4, PageWidth = 200, PageHeight = 270, PageNumber = 0 };
            _command = string.Empty;

            // Overrides the empty value set just above, so the first field starts with the
            // caller's text.
            _command = akt;

            Owner = owner;
            InitializeComponent();
            LoadFields();
            Show();
        }
        /// <summary>
        /// Reads the subtitle setting, then registers two inputs with a BindingHost and builds it.
        /// Click2 and ClickF2 become the host's OnInitialize and OnSave callbacks.
        /// </summary>
        private void LoadFields()
        {
            _tab1 = _cSql.GetSetting(StringTable.Get(-371555379), null, null, null);

            _export = new BindingHost(this)
            {
                Filter = string.Empty,
                Host = this,
                OnInitialize = Click2,
                Mode = EditMode.Report,
                OnSave = ClickF2,
                StatusPanel = sortSelector,
                RunButton = runButton
            };
            // First input: defaults to _command, is checked with LookupCode, binds F1 and
            // helpButton to the help handler, and is paired with fileNameInput.
            _export.Fields.Add(_export.CreateField(StringTable.Get(-371555396), _command, _localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), _export.LookupCode, titleLabel, nameInput, new List<KeyBinding>
            {
                new KeyBinding
                {
                    Key = Key.F1,
                    Button = helpButton,
                    Handler = _export.OpenHelp
                }
            }, fileNameInput));
            // Second input: defaults to the setting in _tab1 and is checked with CheckText; it has
            // no key bindings.
            _export.Fields.Add(_export.CreateField(StringTable.Get(-371588015), _tab1, _localizer.Translate(StringTable.Get(-371588026)), StringTable.Get(-371555410), 4, 0, StringTable.Get(-371588021), _export.CheckText, statusLabel, subtitleInput, null, null));

            // Build is called only after both fields are in Fields.
            _export.Build();
        }

        /// <summary>
        /// The constructor shows the window itself, so the instance is not kept and an empty string
        /// is returned at once.
        /// </summary>
        public static string ShowReport(CalculationContext b)
        {
            new ReportWindow3(b.Owner, b.Table);
            return string.Empty;
        }

        private bool Click2()
        {
            // Looks up a value for the code typed in nameInput and puts it in fileNameInput; the
            // method returns true whatever the lookup yields.
            fileNameInput.Text = _cSql.LookupValue(StringTable.Get(-371555577), StringTable.Get(-371555574), nameInput.Text, StringTable.Get(-371555588), null);
            return true;
        }

        /// <summary>
        /// Produces the report. It queries the rows that match both inputs and draws grouped detail
        /// lines, group subtotals and a grand total into a PDF, which it then opens. If asked, it
        /// also exports the same rows as HTML. An exception is shown in an error dialog, and the
        /// method returns false on every path.
        /// </summary>
        private bool ClickF2()
        {
            bool b1 = true;
            try
            {
                // A false or null check state both leave the HTML export off.
                var saveHtml = htmlCheckBox.IsChecked == b1;
                _tab2 = fileNameInput.Text;

                // The output goes beside the running executable, in a name formatted from the
                // cleaned text of fileNameInput.
                var myPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371588038), _cConvert.CleanFileName(_tab2)));
                _ido = DateTime.Now;
                var tab = StringTable.Get(-371588095);
                var fontName = _cSql.GetSetting(StringTable.Get(-371587351), null, null, null);

                // Reset before the query so a new run starts with fresh page numbers even after an
                // earlier run stopped midway; they are set again once the writer exists.
                _table.Row = 999;
                _table.PageNumber = 0;

                // Filters by the name and subtitle inputs. Status tells whether a current row
                // exists, so an empty result skips all drawing and export.
                var myQuery = _cTeendoBazis.AddQuery(tab, new List<QueryParameter>
                {
                    new QueryParameter
                    {
                        Name = StringTable.Get(-371543716),
                        Value = nameInput.Text
                    },
                    new QueryParameter
                    {
                        Name = StringTable.Get(-371543774),
                        Value = subtitleInput.Text
                    }
                }, true);

                if (myQuery.Status)
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    // Point is passed as the writer's page callback. Landscape is chosen only when
                    // the primary combo holds one specific value. The output name joins the
                    // cleaned file name, the cleaned title, the subtitle text, a date stamp when
                    // the secondary combo asks for one, and finally the primary combo value in
                    // lower case.
                    _feltoltes = new PageWriter(this, _localizer.Translate(StringTable.Get(-371587368)), ReportKind.Pdf, FontUnit.Millimeter, Point, PageSetting.Default, (string)formatSelector.PrimaryCombo.SelectedValue == StringTable.Get(-371548732) ? ShowMode.Landscape : ShowMode.Portrait, _table.PageWidth, myPath, _cConvert.CleanFileName(_tab2) + StringTable.Get(-371548739) + _cConvert.CleanFileName(_localizer.Translate(StringTable.Get(-371587368))) + StringTable.Get(-371548739) + subtitleInput.Text + ((string)formatSelector.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? StringTable.Get(-371548739) + _cConvert.DateStamp(DateTime.Now) : string.Empty) + StringTable.Get(-371552548) + ((string)formatSelector.PrimaryCombo.SelectedValue).ToLower());

                    // All four styles share the font name read from settings and differ only in
                    // weight and size: 14 bold title, 8 regular body, 8 bold headings, 7 small.
                    _titleStyle = new TextStyle
                    {
                        Name = fontName, Family = new FontFamily(fontName), Bold = true, Italic = false, Underline = false, Size = _feltoltes.FontSize(14), PdfFont = _feltoltes.GetFont(fontName, false, true, false)
                    };
                    _textStyle = new TextStyle
                    {
                        Name = fontName, Family = new FontFamily(fontName), Bold = false, Italic = false, Underline = false, Size = _feltoltes.FontSize(8), PdfFont = _feltoltes.GetFont(fontName, false, false, false)
                    };
                    _boldStyle = new TextStyle
                    {
                        Name = fontName, Family = new FontFamily(fontName), Bold = true, Italic = false, Underline = false, Size = _feltoltes.FontSize(8), PdfFont = _feltoltes.GetFont(fontName, false, true, false)
                    };
                    _smallStyle = new TextStyle
                    {
                        Name = fontName, Family = new FontFamily(fontName), Bold = false, Italic = false, Underline = false, Size = _feltoltes.FontSize(7), PdfFont = _feltoltes.GetFont(fontName, false, false, false)
                    };

                    _table.Row = 999;
                    _table.PageNumber = 0;
                    _table.Title = _localizer.Translate(StringTable.Get(-371587368));
                    _table.Subtitle = _tab1;
                    _table.Description = _tab2;
                    _table.Note = string.Empty;
                    _table.PageText = _cConvert.ToDateText(_ido);
                    _table.TitleFont = _titleStyle;
                    _table.HeaderFont = _boldStyle;
                    _table.SmallFont = _smallStyle;
                    // Ten columns span x from 1 to 199 on the 200-wide page; each detail row below
                    // writes its cells within the same bounds.
                    _table.Columns = new List<ColumnDefinition>();
                    _table.Columns.Add(new ColumnDefinition
                    {
                        Left = 1, Right = 18, Desc = _localizer.Translate(StringTable.Get(-371587378)), Alignment = TextAlignment.Left, Font = _textStyle
                    });
                    _table.Columns.Add(new ColumnDefinition
                    {
                        Left = 19, Right = 38, Desc = _localizer.Translate(StringTable.Get(-371587397)), Alignment = TextAlignment.Left, Font = _textStyle
                    });
                    _table.Columns.Add(new ColumnDefinition
                    {
                        Left = 39, Right = 99, Desc = _localizer.Translate(StringTable.Get(-371587411)), Alignment = TextAlignment.Left, Font = _textStyle
                    });
                    _table.Columns.Add(new ColumnDefinition
                    {
                        Left = 100, Right = 115, Desc = _localizer.Translate(StringTable.Get(-371587428)), Alignment = TextAlignment.Right, Font = _textStyle
                    });
                    _table.Columns.Add(new ColumnDefinition
                    {
                        Left = 116, Right = 131, Desc = _localizer.Translate(StringTable.Get(-371587456)), Alignment = TextAlignment.Left, Font = _textStyle
                    });
                    _table.Columns.Add(new ColumnDefinition
                    {
                        Left = 131, Right = 155, Desc = _localizer.Translate(StringTable.Get(-371587468)), Alignment = TextAlignment.Right, Font = _textStyle
                    });
                    _table.Columns.Add(new ColumnDefinition
                    {
                        Left = 155, Right = 180, Desc = _localizer.Translate(StringTable.Get(-371587481)), Alignment = TextAlignment.Right, Font = _textStyle
                    });
                    _table.Columns.Add(new ColumnDefinition
                    {
                        Left = 181, Right = 186, Desc = _localizer.Translate(StringTable.Get(-371587497)), Alignment = TextAlignment.Left, Font = _textStyle
                    });
                    _table.Columns.Add(new ColumnDefinition
                    {
                        Left = 186, Right = 192, Desc = _localizer.Translate(StringTable.Get(-371587493)), Alignment = TextAlignment.Left, Font = _textStyle
                    });
                    _table.Columns.Add(new ColumnDefinition
                    {
                        Left = 192, Right = 199, Desc = _localizer.Translate(StringTable.Get(-371587505)), Alignment = TextAlignment.Left, Font = _textStyle
                    });
                    // One centered header cell spanning the page width shows the translated
                    // subtitle label followed by the subtitle input.
                    _table.HeaderRow = 0;
                    _table.HeaderCells = new List<SummaryRow>();
                    var mycell = new SummaryRow
                    {
                        Desc = _localizer.Translate(StringTable.Get(-371588026)) + StringTable.Get(-371548970) + subtitleInput.Text, Alignment = TextAlignment.Center, Left = 1, Right = _table.PageWidth - 1, Font = _smallStyle
                    };
                    // HeaderRow is post-incremented, so the cell gets row 0 and HeaderRow becomes
                    // 1.
                    var mytable = _table;
                    var tableP = mytable.HeaderRow;
                    mytable.HeaderRow = tableP + 1;
                    mycell.Row = tableP;
                    _table.HeaderCells.Add(mycell);

                    // Grand totals of the two numeric fields across all groups.
                    double oszszeg1 = 0, oszszeg2 = 0;

                    // Each pass handles one group: consecutive rows with the same key value.
                    // Non-adjacent rows with an equal key form separate groups, so the grouping
                    // follows the query's row order.
                    while (myQuery.Status)
                    {
                        double ofutar = 0, osszevont = 0;

                        var r = myQuery.FieldGet(StringTable.Get(-371541374));
                        // Text of the group's first row, cut to 50 characters; a 62-character
                        // value keeps its first 50.
                        var myszov = myQuery.FieldGet(StringTable.Get(-371549400)).Length > 50 ? myQuery.FieldGet(StringTable.Get(-371549400)).Substring(0, 50) : myQuery.FieldGet(StringTable.Get(-371549400));
                        // A page starts once Row passes 270 − 8 = 262, so a row at 262 still fits
                        // and one at 263 moves to a new page.
                        if (_table.Row > _table.PageHeight - _table.RowHeight * 2)
                        {
                            _feltoltes.NewPage();
                        }

                        // Group heading in blue bold: the key and the shortened text.
                        _feltoltes.WriteText(new CellBox { Left = 1, Top = _table.Row, Right = 18, Bottom = _table.Row + _table.RowHeight }, r, _boldStyle, Color.FromRgb(0, 0, 255), TextAlignment.Left);
                        _feltoltes.WriteText(new CellBox { Left = 19, Top = _table.Row, Right = 99, Bottom = _table.Row + _table.RowHeight }, myszov, _boldStyle, Color.FromRgb(0, 0, 255), TextAlignment.Left);

                        _table.Row = _table.Row + _table.RowHeight;
                        // Ends when the rows run out or the key changes, leaving the query on the
                        // next group's first row for the outer loop.
                        while (myQuery.Status && r == myQuery.FieldGet(StringTable.Get(-371541374)))
                        {
                            if (_table.Row > _table.PageHeight - _table.RowHeight * 2)
                            {
                                _feltoltes.NewPage();
                            }
                            // The two numeric fields are summed per group here and also printed
                            // per row in the columns at 131–155 and 155–180.
                            ofutar += myQuery.FieldGetDouble(StringTable.Get(-371543802));
                            osszevont += myQuery.FieldGetDouble(StringTable.Get(-371543800));

                            _feltoltes.WriteText(new CellBox { Left = 1, Top = _table.Row, Right = 18, Bottom = _table.Row + _table.RowHeight }, myQuery.FieldGet(StringTable.Get(-371543730)), _textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            _feltoltes.WriteText(new CellBox { Left = 19, Top = _table.Row, Right = 38, Bottom = _table.Row + _table.RowHeight }, _cConvert.ToDateText(myQuery.FieldGetDate(StringTable.Get(-371543774))), _textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            _feltoltes.WriteText(new CellBox { Left = 39, Top = _table.Row, Right = 99, Bottom = _table.Row + _table.RowHeight }, myQuery.FieldGet(StringTable.Get(-371543885)), _textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            _feltoltes.WriteText(new CellBox { Left = 100, Top = _table.Row, Right = 115, Bottom = _table.Row + _table.RowHeight }, myQuery.FieldGet(StringTable.Get(-371543828)), _textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            _feltoltes.WriteText(new CellBox { Left = 116, Top = _table.Row, Right = 131, Bottom = _table.Row + _table.RowHeight }, myQuery.FieldGet(StringTable.Get(-371543842)), _textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            _feltoltes.WriteText(new CellBox { Left = 131, Top = _table.Row, Right = 155, Bottom = _table.Row + _table.RowHeight }, myQuery.FieldGetDouble(StringTable.Get(-371543802)).ToString(StringTable.Get(-371549110)), _textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            _feltoltes.WriteText(new CellBox { Left = 155, Top = _table.Row, Right = 180, Bottom = _table.Row + _table.RowHeight }, myQuery.FieldGetDouble(StringTable.Get(-371543800)).ToString(StringTable.Get(-371549110)), _textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            _feltoltes.WriteText(new CellBox { Left = 181, Top = _table.Row, Right = 186, Bottom = _table.Row + _table.RowHeight }, myQuery.FieldGet(StringTable.Get(-371543788)), _textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            _feltoltes.WriteText(new CellBox { Left = 186, Top = _table.Row, Right = 192, Bottom = _table.Row + _table.RowHeight }, myQuery.FieldGet(StringTable.Get(-371587533)), _textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            _feltoltes.WriteText(new CellBox { Left = 192, Top = _table.Row, Right = 199, Bottom = _table.Row + _table.RowHeight }, myQuery.FieldGet(StringTable.Get(-371543760)), _textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            _table.Row = _table.Row + _table.RowHeight;
                            // Without Skip the current row would never change and this loop would
                            // not end.
                            myQuery.Skip();
                        }

                        if (_table.Row > _table.PageHeight - _table.RowHeight * 2)
                        {
                            _feltoltes.NewPage();
                        }
                        // The subtotal line repeats the group heading and adds the group sums in
                        // the numeric columns.
                        _feltoltes.WriteText(new CellBox { Left = 1, Top = _table.Row, Right = 18, Bottom = _table.Row + _table.RowHeight }, r, _boldStyle, Color.FromRgb(0, 0, 255), TextAlignment.Left);
                        _feltoltes.WriteText(new CellBox { Left = 19, Top = _table.Row, Right = 99, Bottom = _table.Row + _table.RowHeight }, myszov, _boldStyle, Color.FromRgb(0, 0, 255), TextAlignment.Left);
                        _feltoltes.WriteText(new CellBox { Left = 131, Top = _table.Row, Right = 155, Bottom = _table.Row + _table.RowHeight }, ofutar.ToString(StringTable.Get(-371549110)), _boldStyle, Color.FromRgb(0, 0, 255), TextAlignment.Right);
                        _feltoltes.WriteText(new CellBox { Left = 155, Top = _table.Row, Right = 180, Bottom = _table.Row + _table.RowHeight }, osszevont.ToString(StringTable.Get(-371549110)), _boldStyle, Color.FromRgb(0, 0, 255), TextAlignment.Right);
                        // Two row heights, 8 units, leave a blank line before the next group.
                        // Group sums of 12.5 and 3 add exactly those amounts to the grand totals.
                        _table.Row = _table.Row + (_table.RowHeight * 2);
                        oszszeg1 += ofutar;
                        oszszeg2 += osszevont;
                    }

                    // The grand total line gets the same page-break check as any other row.
                    if (_table.Row > _table.PageHeight - _table.RowHeight * 2)
                    {
                        _feltoltes.NewPage();
                    }
                    _feltoltes.WriteText(new CellBox { Left = 1, Top = _table.Row, Right = 99, Bottom = _table.Row + _table.RowHeight }, _localizer.Translate(StringTable.Get(-371546986)) + StringTable.Get(-371549647), _boldStyle, Color.FromRgb(0, 0, 255), TextAlignment.Left);
                    _feltoltes.WriteText(new CellBox { Left = 131, Top = _table.Row, Right = 155, Bottom = _table.Row + _table.RowHeight }, oszszeg1.ToString(StringTable.Get(-371549110)), _boldStyle, Color.FromRgb(0, 0, 255), TextAlignment.Right);
                    _feltoltes.WriteText(new CellBox { Left = 155, Top = _table.Row, Right = 180, Bottom = _table.Row + _table.RowHeight }, oszszeg2.ToString(StringTable.Get(-371549110)), _boldStyle, Color.FromRgb(0, 0, 255), TextAlignment.Right);
                    // The writer is ended, finished and saved in this order before Open; Open is
                    // skipped when no page was produced.
                    _feltoltes.EndPage();
                    _feltoltes.Finish();
                    _feltoltes.Save();

                    if (_feltoltes.PageCount() > 0)
                    {
                        _feltoltes.Open(false);
                    }

                    if (saveHtml)
                    {
                        // A second, identical query is needed because the loops above have read
                        // the first one to its end.
                        var mymyQuery = _cTeendoBazis.AddQuery(tab, new List<QueryParameter>
                        {
                            new QueryParameter
                            {
                                Name = StringTable.Get(-371543716),
                                Value = nameInput.Text
                            },
                            new QueryParameter
                            {
                                Name = StringTable.Get(-371543774),
                                Value = subtitleInput.Text
                            }
                        }, true);

                        if (mymyQuery.Status)
                        {
                            // Uses the same name parts as the PDF, without the date stamp, and a
                            // different ending; the file is placed under myPath.
                            var mybujdos = _cConvert.CleanFileName(_tab2) + StringTable.Get(-371548739) + _cConvert.CleanFileName(_localizer.Translate(StringTable.Get(-371587368))) + StringTable.Get(-371548739) + subtitleInput.Text + StringTable.Get(-371547332);
                            var myKimenetpath = Path.Combine(myPath, mybujdos);
                            // Twelve translated headings pair by position with the twelve field
                            // names below. In the flag array, true appears only at zero-based
                            // positions 7 and 8, which line up with the two summed fields.
                            var mysorokdb = new[] { _localizer.Translate(StringTable.Get(-371587547)), _localizer.Translate(StringTable.Get(-371587411)), _localizer.Translate(StringTable.Get(-371587565)), _localizer.Translate(StringTable.Get(-371587571)), _localizer.Translate(StringTable.Get(-371587411)), _localizer.Translate(StringTable.Get(-371587428)),
                                _localizer.Translate(StringTable.Get(-371587456)), _localizer.Translate(StringTable.Get(-371587468)), _localizer.Translate(StringTable.Get(-371587481)), _localizer.Translate(StringTable.Get(-371588612)), _localizer.Translate(StringTable.Get(-371588639)), _localizer.Translate(StringTable.Get(-371588654)) };
                            var mysorfejlecek = new[] { StringTable.Get(-371541374), StringTable.Get(-371549400), StringTable.Get(-371543730), StringTable.Get(-371543774), StringTable.Get(-371543885), StringTable.Get(-371543828),
                                StringTable.Get(-371543842), StringTable.Get(-371543802), StringTable.Get(-371543800), StringTable.Get(-371543788), StringTable.Get(-371587533), StringTable.Get(-371543760) };
                            var mysormeretek = new[] { false, false, false, false, false, false, false, true, true, false, false, false, false, false };

                            if (!mymyQuery.SaveToHTML(myKimenetpath, _localizer.Translate(StringTable.Get(-371587368)), mysorokdb, mysorfejlecek, mysorfejlecek.Length, mysormeretek))
                            {
                                // A false result from SaveToHTML reports the target path in an
                                // error dialog; otherwise the user is asked whether to open the
                                // file.
                                DialogHelper.ShowMessage(this, _localizer.Translate(StringTable.Get(-371548216)), string.Format(_localizer.Translate(StringTable.Get(-371586957)), myKimenetpath), MessageKind.Error);
                            }
                            else if (DialogHelper.Ask(this, _localizer.Translate(StringTable.Get(-371549691)), string.Format(_localizer.Translate(StringTable.Get(-371588665)), myKimenetpath), MessageKind.Information))
                            {
                                // UseShellExecute lets the operating system open the HTML file
                                // with its associated program.
                                Process.Start(new ProcessStartInfo(myKimenetpath) { UseShellExecute = true });
                            }
                        }
                    }
                }
                // Reached whenever no exception occurred, whether or not any row was found.
                myQuery.FreeQuery();
            }
            catch (Exception e)
            {
               DialogHelper.ShowMessage(this, _localizer.Translate(StringTable.Get(-371548216)), e.Message, MessageKind.Error);
            }
            finally
            {
                // Cleared in finally so the wait cursor never stays after an error.
                Mouse.OverrideCursor = null;
            }
            return false;
        }

        /// <summary>
        /// Page callback for the writer. It increments PageNumber, sets the page text to the
        /// number, a separator and a translated word, and passes the whole layout to WriteLayout.
        /// Because ClickF2 resets PageNumber to 0, the first call numbers the page 1.
        /// </summary>
        private void Point()
        {
            int k2 = _table.PageNumber;
            _table.PageNumber = k2 + 1;
            _table.PageText = _table.PageNumber.ToString() + StringTable.Get(-371552548) + _localizer.Translate(StringTable.Get(-371548228));
            _feltoltes.WriteLayout(_table);
        }
    }
}
