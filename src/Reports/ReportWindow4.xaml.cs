/*
 * Shows a report window in which the user fills in three input fields and then exports a paginated
 * listing of SZAMLATUKOR rows. Bld registers those fields with a BindingHost and hands it two
 * callbacks: _RefreshResult fills the lookup text, and LP_Execute_Delegate builds the report.
 * LP_Execute_Delegate queries the rows and writes one line per row through a PageWriter. That
 * writer is given _Report_AddGridHeader_Simple as its header callback. The shared ReportLayout in
 * _Control holds the row cursor, page number, styles and columns, so the export method and the
 * header callback both read and change the same layout state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace Reports
{
    /// <summary>
    /// Interaction logic for ReportWindow4.xaml
    /// </summary>
    public sealed partial class ReportWindow4 : BaseWindow
    {
        #region Definitions

        private readonly Formatter _Functions = new Formatter();
        private readonly CodeValidator _Cryptography = new CodeValidator();
        /// <summary>
        /// Database connection read from a global by key and cast to MyConnect; LP_Execute_Delegate
        /// runs the export query on it.
        /// </summary>
        private readonly MyConnect _msSQL = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));

        private readonly string _News = string.Empty;
        private readonly string _User = string.Empty;
        private readonly string _Pass = string.Empty;
        /// <summary>
        /// Only the first constructor sets this; the second leaves it at 0.
        /// </summary>
        private readonly int _Version;

        private BindingHost _Core;

        /// <summary>
        /// Localizer built from a global string; every caption, title and error text shown by the
        /// window goes through its Translate.
        /// </summary>
        private readonly Localizer _DesLoc = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly QueryService _Function = new QueryService();

        private PageWriter _Report;
        private TextStyle _ReportGridFirstRowFont;
        private TextStyle _ReportGridFirstRowFontL;
        private TextStyle _ReportGridRowFont;
        private TextStyle _ReportGridRowFontL;
        private string _FileName;

        private readonly string _Path = string.Empty;
        private DateTime _SnapShot;
        /// <summary>
        /// Built once per window by _CreateControl and reused across exports, so each export resets
        /// Row and the page number before writing.
        /// </summary>
        private readonly ReportLayout _Control = _CreateControl();

        #endregion

        #region ctor

        /// <summary>
        /// Both constructors call Show, so creating the object displays the window with no further
        /// call; this one makes the application's main window the owner.
        /// </summary>
        public ReportWindow4(string p_Info, string p_Param, string p_Path, string p_Rest, int p_Vers)
        {
            _News = p_Info;
            _User = p_Param;
            _Version = p_Vers;
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Bld();
            Show();
        }
        /// <summary>
        /// Used by ShowFromRequest; p_Param becomes _Path, which seeds the first field's value in
        /// Bld.
        /// </summary>
        public ReportWindow4(Window p_Owner, string p_Param)
        {
            Owner = p_Owner;
            _Path = p_Param;
            InitializeComponent();
            Bld();
            Show();
        }

        #endregion

        #region Public methods.

        /// <summary>
        /// Opens the window for the context's owner window, passing the context value read under
        /// the first field's key. It always returns an empty string, whatever the window later
        /// does.
        /// </summary>
        public static string ShowFromRequest(CalculationContext p_Core)
        {
            var i_Resp = new ReportWindow4(p_Core.Window, p_Core.GetValue(StringTable.Get(-371555396)));
            return string.Empty;
        }

        #endregion

        #region Private Methods.

        /// <summary>
        /// Page geometry used by the row loop: with height 270 and row height 5, a new page is
        /// started once Row exceeds 265. Row starts at 999 so the first written row always triggers
        /// a page break.
        /// </summary>
        private static ReportLayout _CreateControl()
        {
            var i_Control = new ReportLayout { Row = 999 };
            i_Control.SetRowHeight(5);
            i_Control.SetPageWidth(195);
            i_Control.SetPageHeight(270);
            i_Control.SetPageNumber(0);
            return i_Control;
        }

        /// <summary>
        /// Wires the window into a BindingHost in report mode, with _RefreshResult as the prepare
        /// callback and LP_Execute_Delegate as the save callback behind ExportButton. It then adds
        /// three fields, each with an F1 binding to a help button, and starts the host once all
        /// three are registered.
        /// </summary>
        private void Bld()
        {
            _Core = new BindingHost(this)
            {
                TableName = string.Empty,
                Window = this,
                Prepare = new InitializeCallback(_RefreshResult),
                Mode = EditMode.Report,
                Save = new SaveCallback(LP_Execute_Delegate),
                StatusPanel = ResultViewer,
                SaveButton = ExportButton
            };

            _Core.Fields.Add(_Core.CreateField(StringTable.Get(-371555396), _Path, _DesLoc.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(_Core.RunReportProcedure), FirstLabel, FirstInput, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = FirstHelpButton, Handler = new CommandHandler(_Core.ShowDetailsDialog) } }, FirstResult));
            // The second and third fields share SecondLabel and differ only in key, default, input
            // box and F1 handler.
            _Core.Fields.Add(_Core.CreateField(StringTable.Get(-371548378), StringTable.Get(-371548398), _DesLoc.Translate(StringTable.Get(-371548411)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(_Core.cuv), SecondLabel, SecondInput, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = SecondHelpButton, Handler = new CommandHandler(_Core.CloseRecord) } }, null));
            _Core.Fields.Add(_Core.CreateField(StringTable.Get(-371548446), StringTable.Get(-371548464), _DesLoc.Translate(StringTable.Get(-371548411)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(_Core.cuv), SecondLabel, ThirdInput, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = ThirdHelpButton, Handler = new CommandHandler(_Core.ArchiveRecord) } }, null));
            _Core.Start();
        }
        #region Simple Part.

        /// <summary>
        /// Fills FirstResult with the lookup value for the text in FirstInput; it always reports
        /// success. FirstResult.Text is later reused as the report's company line and file-name
        /// part.
        /// </summary>
        private bool _RefreshResult()
        {
            FirstResult.Text = _Function.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574)
                , FirstInput.Text, StringTable.Get(-371555588), null);
            return true;
        }

        #endregion

        /// <summary>
        /// Runs the export and returns false on every path, including success. Errors from any step
        /// are caught and shown as a warning dialog that carries the exception message.
        /// </summary>
        private bool LP_Execute_Delegate()
        {
            try
            {
                _FileName = FirstResult.Text;
                // The output file goes into the folder of the running executable. The name is a
                // format string made of a table prefix and the file-name-safe report title, filled
                // in with the file-name-safe FirstResult text.
                var i_FullName = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371532021) + _Functions.ToFileName(_DesLoc.Translate(StringTable.Get(-371584706))), _Functions.ToFileName(_FileName)));
                _SnapShot = DateTime.Now;
                var i_SubTitle = _Function.SaveRecordFields("SZAMLATUKOR_BETUTIPUS", null, null, null);
                var i_Columns = new List<QueryParameter>();
                // The layout is reset before the query so a second export starts again from page 0
                // with Row at 999.
                _Control.Row = 999;
                _Control.SetPageNumber(0);
                var i_FirstParam = new QueryParameter();
                i_FirstParam.SetName(StringTable.Get(-371555396));
                // Query parameters take the raw field text read by each field's key, in field
                // order.
                i_FirstParam.SetValue(_Core.GetRawText(StringTable.Get(-371555396)));
                i_Columns.Add(i_FirstParam);
                var i_SecondParam = new QueryParameter();
                i_SecondParam.SetName(StringTable.Get(-371548411));
                i_SecondParam.SetValue(_Core.GetRawText(StringTable.Get(-371548378)));
                i_Columns.Add(i_SecondParam);
                var i_ThirdParam = new QueryParameter();
                i_ThirdParam.SetName(StringTable.Get(-371548411));
                i_ThirdParam.SetValue(_Core.GetRawText(StringTable.Get(-371548446)));
                i_Columns.Add(i_ThirdParam);
                var i_Query = _msSQL.AddQuery("SELECT * FROM SZAMLATUKOR WHERE SZAMLATUKOR_01 = @SZAMLATUKOR_01 AND SZAMLATUKOR_02 >= @SZAMLATUKOR_02 AND SZAMLATUKOR_02 <= @SZAMLATUKOR_02 ORDER BY SZAMLATUKOR_02", i_Columns, true);
                // Status reports whether the query has a current row; with no rows, nothing is
                // written and no file is produced.
                if (i_Query.Status)
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    // Preview is shown only when PrimaryCombo matches a set value. The final
                    // argument joins the file name, both range inputs and, depending on
                    // SecondaryCombo, the current time, followed by a suffix chosen by
                    // PrimaryCombo.
                    _Report = new PageWriter(this, _DesLoc.Translate(StringTable.Get(-371584706)), ReportKind.A4, FontUnit.Vertical, _Report_AddGridHeader_Simple, PageSetting.Free
                        , (string)OptionsPanel.PrimaryCombo.SelectedValue == StringTable.Get(-371548732) ? ShowMode.Yes : ShowMode.No, _Control.GetPageWidth(), i_FullName
                        , _Functions.ToFileName(_FileName) + StringTable.Get(-371584731) + SecondInput.Text + StringTable.Get(-371548739) + ThirdInput.Text
                    + ((string)OptionsPanel.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? StringTable.Get(-371548739) + _Functions.blj(DateTime.Now) : string.Empty)
                    + ((string)OptionsPanel.PrimaryCombo.SelectedValue == StringTable.Get(-371548732) ? StringTable.Get(-371584751) : StringTable.Get(-371536987)));
                    // Four styles share one font family: bold 14 for the title, normal 9 for rows,
                    // bold 9 for headers and highlighted rows, and normal 7 for small text.
                    var i_FirstRowFont = new TextStyle { Name = i_SubTitle, Family = new System.Windows.Media.FontFamily(i_SubTitle) };
                    i_FirstRowFont.SetBold(true);
                    i_FirstRowFont.SetItalic(false);
                    i_FirstRowFont.SetUnderline(false);
                    i_FirstRowFont.Size = _Report.ToFontSize(14);
                    i_FirstRowFont.Font = _Report.CreateFont(i_SubTitle, false, true, false);
                    _ReportGridFirstRowFont = i_FirstRowFont;
                    var i_RowFont = new TextStyle { Name = i_SubTitle, Family = new System.Windows.Media.FontFamily(i_SubTitle) };
                    i_RowFont.SetBold(false);
                    i_RowFont.SetItalic(false);
                    i_RowFont.SetUnderline(false);
                    i_RowFont.Size = _Report.ToFontSize(9);
                    i_RowFont.Font = _Report.CreateFont(i_SubTitle, false, false, false);
                    _ReportGridRowFont = i_RowFont;
                    var i_FirstRowFontL = new TextStyle { Name = i_SubTitle, Family = new System.Windows.Media.FontFamily(i_SubTitle) };
                    i_FirstRowFontL.SetBold(true);
                    i_FirstRowFontL.SetItalic(false);
                    i_FirstRowFontL.SetUnderline(false);
                    i_FirstRowFontL.Size = _Report.ToFontSize(9);
                    i_FirstRowFontL.Font = _Report.CreateFont(i_SubTitle, false, true, false);
                    _ReportGridFirstRowFontL = i_FirstRowFontL;
                    var i_RowFontL = new TextStyle { Name = i_SubTitle, Family = new System.Windows.Media.FontFamily(i_SubTitle) };
                    i_RowFontL.SetBold(false);
                    i_RowFontL.SetItalic(false);
                    i_RowFontL.SetUnderline(false);
                    i_RowFontL.Size = _Report.ToFontSize(7);
                    i_RowFontL.Font = _Report.CreateFont(i_SubTitle, false, false, false);
                    _ReportGridRowFontL = i_RowFontL;
                    _Control.Row = 999;
                    _Control.SetPageNumber(0);
                    _Control.SetTitle(_DesLoc.Translate(StringTable.Get(-371584706)));
                    _Control.SetPeriod(string.Empty);
                    _Control.SetCompany(_FileName);
                    _Control.SetExtraText(_Functions.ToDateText(_SnapShot));
                    _Control.SetFooter(string.Empty);
                    _Control.TitleStyle = _ReportGridFirstRowFont;
                    _Control.HeaderStyle = _ReportGridFirstRowFontL;
                    _Control.SmallStyle = _ReportGridRowFontL;

                    // Two columns: the code column starts at 1 and the description column at 26,
                    // which is 1 plus the 25 given to the first column.
                    _Control.SetColumns(new List<ColumnDefinition>());
                    var i_FirstColumns = _Control.GetColumns();
                    var i_FirstColumn = new ColumnDefinition { Left = 1 };
                    i_FirstColumn.aiy(25);
                    i_FirstColumn.Desc = _DesLoc.Translate(StringTable.Get(-371548411));
                    i_FirstColumn.aiy(TextAlignment.Left);
                    i_FirstColumn.aix = _ReportGridRowFont;
                    i_FirstColumns.Add(i_FirstColumn);
                    var i_SecondColumns = _Control.GetColumns();
                    var i_SecondColumn = new ColumnDefinition { Left = 26 };
                    i_SecondColumn.aiy(194);
                    i_SecondColumn.Desc = _DesLoc.Translate(StringTable.Get(-371549400));
                    i_SecondColumn.aiy(TextAlignment.Left);
                    i_SecondColumn.aix = _ReportGridRowFont;
                    i_SecondColumns.Add(i_SecondColumn);

                    // The line count starts at 0, so the single summary row gets 0 from i_Top and
                    // the count becomes 1.
                    _Control.SetLineCount(0);
                    _Control.SetSummaryRows(new List<SummaryRow>());
                    var i_Rows = _Control.GetSummaryRows();
                    var i_Row = new SummaryRow();
                    i_Row.Desc = _DesLoc.Translate(StringTable.Get(-371584706)) + StringTable.Get(-371551719) + SecondInput.Text + StringTable.Get(-371548739) + ThirdInput.Text;
                    i_Row.atg(TextAlignment.Center);
                    i_Row.Left = 1;
                    i_Row.atg((double)(_Control.GetPageWidth() - 1));
                    i_Row.atf = _ReportGridRowFontL;
                    var i_Top = _Control.GetLineCount();
                    _Control.SetLineCount(i_Top + 1);
                    i_Row.atg(i_Top);
                    i_Rows.Add(i_Row);

                    // Each pass writes one row and then advances both the query and the row
                    // cursor; the loop ends when Skip leaves no current row.
                    while (i_Query.Status)
                    {
                        // The row cursor is not reset here; after NewPage, the next Row value
                        // depends on PageWriter and the header callback.
                        if (_Control.Row > _Control.GetPageHeight() - _Control.GetRowHeight())
                            _Report.NewPage();
                        var i_CodeCell = new CellBox { Left = 1, Top = _Control.Row };
                        i_CodeCell.dbs(25);
                        i_CodeCell.dbt((double)(_Control.Row + _Control.GetRowHeight()));
                        // Rows whose field equals a fixed value are written in the bold 9 style
                        // and all others in the normal 9 style. The description cell below uses
                        // the same test.
                        _Report.WriteText(i_CodeCell, i_Query.FieldGet(StringTable.Get(-371548411)), i_Query.FieldGet(StringTable.Get(-371547357)) == StringTable.Get(-371555223) ? _ReportGridFirstRowFontL : _ReportGridRowFont
                        , System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);

                        var i_DescCell = new CellBox { Left = 26, Top = _Control.Row };
                        i_DescCell.dbs(194);
                        i_DescCell.dbt((double)(_Control.Row + _Control.GetRowHeight()));
                        _Report.WriteText(i_DescCell, i_Query.FieldGet(StringTable.Get(-371549400)).Length > 100 ? i_Query.FieldGet(StringTable.Get(-371549400)).Substring(0, 50) : i_Query.FieldGet(StringTable.Get(-371549400)), i_Query.FieldGet(StringTable.Get(-371547357)) == StringTable.Get(-371555223) ? _ReportGridFirstRowFontL : _ReportGridRowFont
                        , System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);

                        // Example: at Row 40, the cells span 40 to 45, and the next row starts at
                        // 45.
                        _Control.Row += _Control.GetRowHeight();
                        i_Query.Skip();
                    }
                    // The page is closed before numbering and saving; the preview opens only if at
                    // least one page exists.
                    _Report.ClosePage();
                    _Report.NumberPages();
                    _Report.Save();
                    if (_Report.PageCount() > 0)
                        _Report.Show(false);
                    else
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                }
            }
            catch (Exception i_AnyEx)
            {
                DialogHelper.Show(this, _DesLoc.Translate(StringTable.Get(-371548216)), i_AnyEx.Message, MessageKind.Warning);
            }
            finally
            {
                // Runs after success, failure or an empty result, so it also replaces the arrow
                // cursor set in the else branch.
                Mouse.OverrideCursor = null;
            }
            return false;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Header callback passed to PageWriter: the page number goes up by one per call, so the
        /// first header shows page 1. The footer joins that number, a separator and translated text
        /// before the whole layout is drawn as the page header.
        /// </summary>
        private void _Report_AddGridHeader_Simple()
        {
            _Control.SetPageNumber(_Control.GetPageNumber() + 1);
            _Control.SetFooter(_Control.GetPageNumber().ToString() + StringTable.Get(-371552548) + _DesLoc.Translate(StringTable.Get(-371548228)));
            _Report.DrawHeader(_Control);
        }

        #endregion
    }
}
