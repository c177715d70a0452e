using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ClosedXML.Excel;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

/// <summary>
/// A nyomtatott kimutatások írója: A4-es lapok (a kimutatás szélessége szerint álló vagy fekvő), a lap
/// fejléce a fejléc-eljárással, szöveg a cellákban igazítással, vonalak, keretek, új lap, lapszámozás,
/// mentés a kimeneti mappába a megadott néven, és a mentett fájl megnyitása. A koordináták milliméterek
/// a margón belül. PDF helyett táblázatot (XLSX) ír, ha a kimutatásban ezt választották: a cellák
/// szövegei sorokba (a lap és a cella teteje szerint) és oszlopokba (a cella bal széle szerint) kerülnek.
/// A kimutatás fajtájának, a betűegységnek és a lapbeállításnak a hívóknál ellentmondó nevei vannak (ugyanaz a
/// fekvő kimutatás Landscape, Normal, List, Portre néven is jön): a lap tájolását a kimutatás szélessége adja.
/// A hívók ugyanazt a tagot több néven írják: a második nevek az elsőre mutatnak.
/// </summary>
public class PageWriter
{
    const double MmToPoint = 72d / 25.4d;
    const double A4Width = 210d, A4Height = 297d;

    readonly string title;
    readonly Action pageHeader;
    readonly bool spreadsheet;
    readonly double width;
    readonly string path;
    readonly bool landscape;
    readonly double margin;
    readonly PdfDocument document = new PdfDocument();
    XGraphics graphics;
    /// <summary>Az utoljára rajzolt fejléc (a lapszámok betűje ebből)</summary>
    ReportLayout layout;
    bool numbered, saved;
    /// <summary>Lapszámok a lapok alján (alapértelmezés szerint igen)</summary>
    bool numbering = true;
    /// <summary>A lapok száma (a mentett dokumentum már nem kérdezhető)</summary>
    int pages;
    /// <summary>A nyomtatvány fejlécének címe és mezői (Add), és a fejléc alja (mm)</summary>
    string formTitle = string.Empty;
    List<ReportField> formFields = new List<ReportField>();
    double headerBottom;
    readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

    /// <summary>
    /// A nyomtatványok betűstílusai: 0 cím, 1 alcím, 2 fejléc mező, 3 félkövér, 4 félkövér dőlt, 5 normál, 6 dőlt, 7 szám
    /// </summary>
    public readonly List<TextStyle> Styles = new List<TextStyle>();
    /// <summary>A táblázatba kerülő szövegek: lap, a cella teteje és bal széle, szöveg, jobbra igazított-e</summary>
    readonly List<Tuple<int, double, double, string, bool>> cells = new List<Tuple<int, double, double, string, bool>>();

    static PageWriter()
    {
        if (GlobalFontSettings.FontResolver == null)
            GlobalFontSettings.FontResolver = new PdfFontResolver();
    }

    public PageWriter(Window p_Owner, string p_Title, ReportKind p_Kind, FontUnit p_Unit, Action p_PageHeader, PageSetting p_Setting, ShowMode p_Output, double p_Width, string p_Folder, string p_FileName)
        : this(p_Title, p_Kind, p_Unit, p_PageHeader, p_Setting, p_Output, p_Width, p_Folder, p_FileName)
    {
    }

    public PageWriter(string p_Title, ReportKind p_Kind, FontUnit p_Unit, Action p_PageHeader, PageSetting p_Setting, ShowMode p_Output, double p_Width, string p_Folder, string p_FileName)
    {
        title = p_Title;
        pageHeader = p_PageHeader;
        spreadsheet = p_Output == ShowMode.Spreadsheet;
        width = p_Width;
        path = Path.Combine(p_Folder, p_FileName);
        landscape = p_Width > A4Width;
        margin = Math.Max(0d, ((landscape ? A4Height : A4Width) - p_Width) / 2d);
        document.Info.Title = p_Title ?? string.Empty;
        foreach (var style in new[] { (14d, true, false), (10d, true, false), (9d, false, false), (8d, true, false), (8d, true, true), (8d, false, false), (8d, false, true), (8d, false, false) })
            Styles.Add(new TextStyle { Name = "Arial", Size = style.Item1, Bold = style.Item2, Italic = style.Item3, Font = CreateFont("Arial", style.Item3, style.Item2, false) });
    }

    double PageHeightMm { get { return landscape ? A4Width : A4Height; } }

    /// <summary>Új lap: az előző lap lezárása, majd a fejléc-eljárás</summary>
    public void NewPage()
    {
        ClosePage();
        PdfPage page = document.AddPage();
        pages++;
        page.Size = PdfSharp.PageSize.A4;
        page.Orientation = landscape ? PdfSharp.PageOrientation.Landscape : PdfSharp.PageOrientation.Portrait;
        graphics = XGraphics.FromPdfPage(page);
        pageHeader?.Invoke();
    }

    /// <summary>A betűméret (pont) a rajzoláshoz</summary>
    public double ToFontSize(double p_Size) { return p_Size; }

    /// <summary>Betűkészlet a megadott névvel és stílussal (a méretet a TextStyle.Size adja)</summary>
    public XFont CreateFont(string p_Name, bool p_Italic, bool p_Bold, bool p_Underline)
    {
        XFontStyleEx style = (p_Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (p_Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular) | (p_Underline ? XFontStyleEx.Underline : XFontStyleEx.Regular);
        return new XFont(string.IsNullOrEmpty(p_Name) ? "Arial" : p_Name, 10d, style);
    }

    /// <summary>Szöveg a cellába, a stílus betűjével, színnel, igazítással (TextAlignment: 0 bal, 1 jobb, 2 közép)</summary>
    public void WriteText(CellBox p_Cell, string p_Text, TextStyle p_Style, Color p_Color, TextAlignment p_Alignment)
    {
        Write(p_Cell, p_Text, p_Style, XColor.FromArgb(p_Color.A, p_Color.R, p_Color.G, p_Color.B), (int)p_Alignment);
    }

    public void Write(CellBox p_Cell, string p_Text, TextStyle p_Style, XColor p_Color, int p_Alignment)
    {
        if (graphics == null)
            NewPage();
        if (string.IsNullOrEmpty(p_Text))
            return;
        TextStyle style = p_Style ?? new TextStyle { Name = "Arial", Size = 8d };
        XFontStyleEx fontStyle = style.Font != null ? style.Font.Style
            : (style.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular) | (style.Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular) | (style.Underline ? XFontStyleEx.Underline : XFontStyleEx.Regular);
        XFont font = new XFont(style.Font != null ? style.Font.FontFamily.Name : style.Name ?? "Arial", style.Size > 0d ? style.Size : 8d, fontStyle);
        XStringFormat format = new XStringFormat
        {
            Alignment = p_Alignment == 1 ? XStringAlignment.Far : p_Alignment == 2 ? XStringAlignment.Center : XStringAlignment.Near,
            LineAlignment = XLineAlignment.Center
        };
        graphics.DrawString(p_Text, font, new XSolidBrush(p_Color), Rect(p_Cell.Left, p_Cell.Top, p_Cell.Right, p_Cell.Bottom), format);
        cells.Add(Tuple.Create(pages, p_Cell.Top, p_Cell.Left, p_Text, p_Alignment == 1));
    }

    XRect Rect(double p_Left, double p_Top, double p_Right, double p_Bottom)
    {
        return new XRect((margin + Math.Min(p_Left, p_Right)) * MmToPoint, (margin + Math.Min(p_Top, p_Bottom)) * MmToPoint,
            Math.Abs(p_Right - p_Left) * MmToPoint, Math.Abs(p_Bottom - p_Top) * MmToPoint);
    }

    /// <summary>Keret a két sarokpont között (vonal, ha a keret lapos), a megadott színnel és vastagsággal (pont)</summary>
    public void DrawBox(double p_Left, double p_Top, double p_Right, double p_Bottom, Color p_Color, double p_Width)
    {
        DrawBox(p_Left, p_Top, p_Right, p_Bottom, XColor.FromArgb(p_Color.A, p_Color.R, p_Color.G, p_Color.B), p_Width);
    }

    public void DrawBox(double p_Left, double p_Top, double p_Right, double p_Bottom, XColor p_Color, double p_Width)
    {
        if (graphics == null)
            NewPage();
        XPen pen = new XPen(p_Color, p_Width * 0.5d);
        XRect rect = Rect(p_Left, p_Top, p_Right, p_Bottom);
        if (rect.Width == 0d || rect.Height == 0d)
            graphics.DrawLine(pen, rect.TopLeft, rect.BottomRight);
        else
            graphics.DrawRectangle(pen, rect);
    }

    /// <summary>A kimutatás fejléce a lap tetejére: cím, cég, időszak, lapszöveg, megjegyzés, a fejléc sorai, az
    /// oszlopok feliratai és alattuk vonal; a sor (Row) a fejléc alá kerül</summary>
    public void DrawHeader(ReportLayout p_Layout)
    {
        layout = p_Layout;
        double row = p_Layout.RowHeight > 0 ? p_Layout.RowHeight : 4d;
        double y = 0d;
        XColor black = XColors.Black;
        Write(new CellBox { Left = 0d, Top = y, Right = width, Bottom = y + 2d * row }, p_Layout.Title, p_Layout.TitleStyle, black, 2);
        y += 2d * row;
        CellBox line = new CellBox { Left = 0d, Top = y, Right = width, Bottom = y + row };
        Write(line, p_Layout.Company, p_Layout.HeaderStyle, black, 0);
        Write(line, p_Layout.Period, p_Layout.HeaderStyle, black, 2);
        Write(line, p_Layout.PageText, p_Layout.HeaderStyle, black, 1);
        y += row;
        if (!string.IsNullOrEmpty(p_Layout.Extra))
        {
            Write(new CellBox { Left = 0d, Top = y, Right = width, Bottom = y + row }, p_Layout.Extra, p_Layout.SmallStyle, black, 0);
            y += row;
        }
        foreach (SummaryRow summary in p_Layout.SummaryRows)
            Write(new CellBox { Left = summary.Left, Top = y + summary.RowIndex * row, Right = summary.Right, Bottom = y + (summary.RowIndex + 1) * row },
                summary.Desc, summary.Style ?? p_Layout.SmallStyle, black, summary.AlignmentValue);
        y += p_Layout.HeaderRowCount * row;
        if (p_Layout.Columns.Count > 0)
        {
            foreach (ColumnDefinition column in p_Layout.Columns)
                Write(new CellBox { Left = column.Left, Top = y, Right = column.Right, Bottom = y + row }, column.Desc, column.Style ?? p_Layout.HeaderStyle, black, column.AlignmentValue);
            y += row;
            DrawBox(0d, y, width, y, black, 1d);
        }
        p_Layout.Row = (int)Math.Ceiling(y) + 1;
    }

    /// <summary>A nyomtatvány fejlécének címe és mezői (a mezők p_Start-tól p_Count darab)</summary>
    public void Add(string p_Title, List<ReportField> p_Fields, int p_Start, int p_Count)
    {
        formTitle = p_Title ?? string.Empty;
        formFields = p_Fields.GetRange(p_Start, p_Count);
    }

    /// <summary>A nyomtatvány fejléce a lap tetejére: a cím, alatta a mezők (a megnevezés a nyelvi fájlból, az érték)</summary>
    public void DrawHeader()
    {
        XColor black = XColors.Black;
        Write(new CellBox { Left = 0d, Top = 0d, Right = width, Bottom = 8d }, formTitle, Styles[0], black, 2);
        headerBottom = 8d;
        foreach (ReportField field in formFields)
        {
            Write(new CellBox { Left = 1d, Top = headerBottom, Right = 50d, Bottom = headerBottom + 5d }, localizer.Translate(field.GetName()), Styles[1], black, 0);
            Write(new CellBox { Left = 51d, Top = headerBottom, Right = width, Bottom = headerBottom + 5d }, field.GetValue(), Styles[2], black, 0);
            headerBottom += 5d;
        }
    }

    /// <summary>A fejléc alá az utoljára rajzolt elrendezés oszlopfeliratai (ha volt), alattuk vonal</summary>
    public void DrawColumnTitles()
    {
        double row = layout != null && layout.RowHeight > 0 ? layout.RowHeight : 4d;
        if (layout != null && layout.Columns.Count > 0)
        {
            foreach (ColumnDefinition column in layout.Columns)
                Write(new CellBox { Left = column.Left, Top = headerBottom, Right = column.Right, Bottom = headerBottom + row }, column.Desc, column.Style ?? Styles[3], XColors.Black, column.AlignmentValue);
            headerBottom += row;
        }
        DrawBox(0d, headerBottom, width, headerBottom, XColors.Black, 1d);
    }

    /// <summary>Az utolsó lap lezárása (a rajzolás befejezése)</summary>
    public void ClosePage()
    {
        if (graphics == null)
            return;
        graphics.Dispose();
        graphics = null;
    }

    /// <summary>Lapszámok (lap/összes) minden lap aljára, egyszer</summary>
    public void NumberPages()
    {
        ClosePage();
        if (numbered || !numbering)
            return;
        numbered = true;
        double bottom = PageHeightMm - 2d * margin;
        for (int i = 0; i < pages; i++)
        {
            using (XGraphics page = XGraphics.FromPdfPage(document.Pages[i], XGraphicsPdfPageOptions.Append))
                page.DrawString((i + 1).ToString(CultureInfo.InvariantCulture) + "/" + pages.ToString(CultureInfo.InvariantCulture),
                    new XFont(layout?.SmallStyle?.Name ?? "Arial", 7d), XBrushes.Black, Rect(0d, bottom, width, bottom + 4d), XStringFormats.CenterRight);
        }
    }

    /// <summary>Mentés a kimeneti mappába (PDF vagy táblázat), egyszer; üres kimutatásnál nincs fájl</summary>
    public void Save()
    {
        NumberPages();
        if (saved || pages == 0)
            return;
        saved = true;
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        if (spreadsheet)
            SaveSheet();
        else
            document.Save(path);
    }

    void SaveSheet()
    {
        var rows = cells.Select(c => Tuple.Create(c.Item1, c.Item2)).Distinct().OrderBy(r => r.Item1).ThenBy(r => r.Item2).Select((r, i) => new { r, i }).ToDictionary(x => x.r, x => x.i + 1);
        var columns = cells.Select(c => c.Item3).Distinct().OrderBy(l => l).Select((l, i) => new { l, i }).ToDictionary(x => x.l, x => x.i + 1);
        string name = new string((title ?? string.Empty).Where(c => "[]:*?/\\".IndexOf(c) < 0).Take(31).ToArray());
        using (XLWorkbook book = new XLWorkbook())
        {
            IXLWorksheet sheet = book.Worksheets.Add(name.Trim() == string.Empty ? "1" : name);
            foreach (var cell in cells)
            {
                IXLCell target = sheet.Cell(rows[Tuple.Create(cell.Item1, cell.Item2)], columns[cell.Item3]);
                double number;
                if (cell.Item5 && target.IsEmpty() && double.TryParse(cell.Item4.Replace(" ", string.Empty).Replace("\u00a0", string.Empty).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    target.Value = number;
                else
                    target.Value = target.IsEmpty() ? cell.Item4 : target.GetString() + " " + cell.Item4;
            }
            book.SaveAs(path);
        }
    }

    /// <summary>A lapok száma</summary>
    public int PageCount() { return pages; }

    /// <summary>A kimenet mappája, címe és teljes útja (az e-mail küldő ablak mellékletéhez)</summary>
    public string GetFolder() { return Path.GetDirectoryName(path); }
    public string GetTitle() { return title; }
    public string GetPath() { return path; }

    /// <summary>A mentett fájl megnyitása (vagy nyomtatása) a hozzá rendelt programmal</summary>
    public void Show(bool p_Print)
    {
        Process.Start(new ProcessStartInfo(path) { UseShellExecute = true, Verb = p_Print ? "print" : string.Empty });
    }

    public void ResizerImage() { NewPage(); }
    public double ScaleSize(double p_Size) { return ToFontSize(p_Size); }
    public double FontSize(double p_Size) { return ToFontSize(p_Size); }
    public double ScaleFontSize(double p_Size) { return ToFontSize(p_Size); }
    public double ResizingF(double p_Size) { return ToFontSize(p_Size); }
    public double GetFontSize(double p_Size) { return ToFontSize(p_Size); }
    public XFont GetFont(string p_Name, bool p_Italic, bool p_Bold, bool p_Underline) { return CreateFont(p_Name, p_Italic, p_Bold, p_Underline); }
    public XFont LoadFont(string p_Name, bool p_Italic, bool p_Bold, bool p_Underline) { return CreateFont(p_Name, p_Italic, p_Bold, p_Underline); }
    public XFont WriteFile(string p_Name, bool p_Italic, bool p_Bold, bool p_Underline) { return CreateFont(p_Name, p_Italic, p_Bold, p_Underline); }
    public XFont GetColor(string p_Name, bool p_Italic, bool p_Bold, bool p_Underline) { return CreateFont(p_Name, p_Italic, p_Bold, p_Underline); }
    public void DrawText(CellBox p_Cell, string p_Text, TextStyle p_Style, Color p_Color, TextAlignment p_Alignment) { WriteText(p_Cell, p_Text, p_Style, p_Color, p_Alignment); }
    public void PrintText(CellBox p_Cell, string p_Text, TextStyle p_Style, Color p_Color, TextAlignment p_Alignment) { WriteText(p_Cell, p_Text, p_Style, p_Color, p_Alignment); }
    public void Add(CellBox p_Cell, string p_Text, TextStyle p_Style, Color p_Color, TextAlignment p_Alignment) { WriteText(p_Cell, p_Text, p_Style, p_Color, p_Alignment); }
    /// <summary>A hívó maga írja a lapszámot a lapjaira: akkor az író nem számoz</summary>
    public void dab(bool p_OwnNumbers) { numbering = !p_OwnNumbers; }
    public void DrawRectangle(double p_Left, double p_Top, double p_Right, double p_Bottom, Color p_Color, double p_Width) { DrawBox(p_Left, p_Top, p_Right, p_Bottom, p_Color, p_Width); }
    public void DrawPageHeader(ReportLayout p_Layout) { DrawHeader(p_Layout); }
    public void DrawLayout(ReportLayout p_Layout) { DrawHeader(p_Layout); }
    public void WriteHeader(ReportLayout p_Layout) { DrawHeader(p_Layout); }
    public void WriteLayout(ReportLayout p_Layout) { DrawHeader(p_Layout); }
    public void CloseLastPage() { ClosePage(); }
    public void EndPage() { ClosePage(); }
    public void FinishPage() { ClosePage(); }
    public void WriteFooters() { ClosePage(); }
    public void finishDoc() { ClosePage(); }
    public void AddPageFooters() { NumberPages(); }
    public void EndDocument() { NumberPages(); }
    public void WriteDocument() { NumberPages(); }
    public void FinishDocument() { NumberPages(); }
    public void finishPage() { NumberPages(); }
    public void SaveDocument() { Save(); }
    public void Close() { Save(); }
    public void NewDoc() { Save(); }
    public void Finish() { Save(); }
    public int GetPageCount() { return PageCount(); }
    public int OpenProgramDet() { return PageCount(); }
    public void Open(bool p_Print) { Show(p_Print); }
    public void Display(bool p_Print) { Show(p_Print); }
    public void Preview(bool p_Print) { Show(p_Print); }
    public void Pdf_ProgramDet(bool p_Print) { Show(p_Print); }
}
