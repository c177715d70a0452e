using System.Collections.Generic;

/// <summary>
/// Egy nyomtatott kimutatás lapjának elrendezése: az aktuális sor helye, a sormagasság, a lap mérete (mm)
/// és száma, a fejléc szövegei (cím, időszak, cég vagy számla neve, kiegészítő szöveg, a jobb felső sarok
/// szövege, pl. "3. oldal"), a táblázatfej oszlopai, a fejléc további szövegsorai és a betűstílusok.
/// A nyomtatási motor (PageWriter) ebből rajzolja a lapok fejlécét.
/// </summary>
public class ReportLayout
{
    /// <summary>Az aktuális sor helye a lapon (mm)</summary>
    public int Row { get; set; }
    /// <summary>Egy sor magassága (mm)</summary>
    public int RowHeight { get; set; }
    /// <summary>A lap nyomtatható szélessége (mm)</summary>
    public int PageWidth { get; set; }
    /// <summary>A lap nyomtatható magassága (mm)</summary>
    public int PageHeight { get; set; }
    /// <summary>Az aktuális lap sorszáma</summary>
    public int PageNumber { get; set; }
    /// <summary>A kimutatás címe</summary>
    public string Title { get; set; } = string.Empty;
    /// <summary>Az időszak (üzleti év) vagy alcím</summary>
    public string Period { get; set; } = string.Empty;
    /// <summary>A cég, számla vagy partner neve</summary>
    public string Company { get; set; } = string.Empty;
    /// <summary>Kiegészítő szöveg (megjegyzés, szakasz)</summary>
    public string Extra { get; set; } = string.Empty;
    /// <summary>A jobb felső sarok szövege: kezdetben a nyomtatás ideje, lapváltáskor "3. oldal"</summary>
    public string PageText { get; set; } = string.Empty;
    /// <summary>A táblázatfej oszlopai</summary>
    public List<ColumnDefinition> Columns { get; set; } = new List<ColumnDefinition>();
    /// <summary>A fejléc további szövegsorai</summary>
    public List<SummaryRow> SummaryRows { get; set; } = new List<SummaryRow>();
    /// <summary>A fejléc szövegsorai által használt sorok száma</summary>
    public int HeaderRowCount { get; set; }
    /// <summary>A cím betűstílusa</summary>
    public TextStyle TitleStyle { get; set; }
    /// <summary>A táblázatfej (félkövér) betűstílusa</summary>
    public TextStyle HeaderStyle { get; set; }
    /// <summary>A fejléc apró betűstílusa (időszak, oldalszám, szövegsorok)</summary>
    public TextStyle SmallStyle { get; set; }

    // Sormagasság
    public void SetRowHeight(int p_Value) { RowHeight = p_Value; }
    public int GetRowHeight() { return RowHeight; }
    public void SetLineHeight(int p_Value) { RowHeight = p_Value; }
    public int GetLineHeight() { return RowHeight; }
    public int LineHeight { get { return RowHeight; } set { RowHeight = value; } }

    // Lapszélesség
    public void SetPageWidth(int p_Value) { PageWidth = p_Value; }
    public int GetPageWidth() { return PageWidth; }
    public void SetWidth(int p_Value) { PageWidth = p_Value; }
    public int GetWidth() { return PageWidth; }

    // Lapmagasság
    public void SetPageHeight(int p_Value) { PageHeight = p_Value; }
    public int GetPageHeight() { return PageHeight; }
    public void SetHeight(int p_Value) { PageHeight = p_Value; }
    public int GetHeight() { return PageHeight; }

    // Lapszám
    public void SetPageNumber(int p_Value) { PageNumber = p_Value; }
    public int GetPageNumber() { return PageNumber; }
    public void SetPage(int p_Value) { PageNumber = p_Value; }
    public int GetPage() { return PageNumber; }
    public void StartRow(int p_Value) { PageNumber = p_Value; }
    public void TopMargin(int p_Value) { PageNumber = p_Value; }

    // Cím
    public void SetTitle(string p_Value) { Title = p_Value; }

    // Időszak
    public void SetPeriod(string p_Value) { Period = p_Value; }
    public void SetYear(string p_Value) { Period = p_Value; }
    public void SetHeader(string p_Value) { Period = p_Value; }
    public void SetSubtitle(string p_Value) { Period = p_Value; }
    public string Subtitle { get { return Period; } set { Period = value; } }
    public string SubTitle { get { return Period; } set { Period = value; } }

    // Cég / számla neve
    public void SetCompany(string p_Value) { Company = p_Value; }
    public void SetAccount(string p_Value) { Company = p_Value; }
    public void SetHeaderName(string p_Value) { Company = p_Value; }
    public void SetSection(string p_Value) { Company = p_Value; }
    public string Caption { get { return Company; } set { Company = value; } }
    public string Description { get { return Company; } set { Company = value; } }

    // Kiegészítő szöveg
    public void SetNote(string p_Value) { Extra = p_Value; }
    public void SetExtraText(string p_Value) { Extra = p_Value; }
    public string Note { get { return Extra; } set { Extra = value; } }
    public string SectionTitle { get { return Extra; } set { Extra = value; } }

    // A jobb felső sarok szövege
    public void SetFooter(string p_Value) { PageText = p_Value; }
    public void SetFooterText(string p_Value) { PageText = p_Value; }
    public void SetRightText(string p_Value) { PageText = p_Value; }
    public string PageInfo { get { return PageText; } set { PageText = value; } }

    // Oszlopok
    public void SetColumns(List<ColumnDefinition> p_Value) { Columns = p_Value; }
    public List<ColumnDefinition> GetColumns() { return Columns; }

    // A fejléc szövegsorai
    public void SetSummaryRows(List<SummaryRow> p_Value) { SummaryRows = p_Value; }
    public List<SummaryRow> GetSummaryRows() { return SummaryRows; }
    public void SetHeaderRows(List<SummaryRow> p_Value) { SummaryRows = p_Value; }
    public List<SummaryRow> GetHeaderRows() { return SummaryRows; }
    public void SetRows(List<SummaryRow> p_Value) { SummaryRows = p_Value; }
    public List<SummaryRow> GetRows() { return SummaryRows; }
    public void SetCells(List<SummaryRow> p_Value) { SummaryRows = p_Value; }
    public List<SummaryRow> Cells { get { return SummaryRows; } set { SummaryRows = value; } }
    public List<SummaryRow> HeaderCells { get { return SummaryRows; } set { SummaryRows = value; } }

    // A fejléc sorainak száma
    public void SetLineCount(int p_Value) { HeaderRowCount = p_Value; }
    public int GetLineCount() { return HeaderRowCount; }
    public void SetRowCounter(int p_Value) { HeaderRowCount = p_Value; }
    public int GetRowCounter() { return HeaderRowCount; }
    public void SetRowIndex(int p_Value) { HeaderRowCount = p_Value; }
    public int GetRowIndex() { return HeaderRowCount; }
    public void SetCellCount(int p_Value) { HeaderRowCount = p_Value; }
    public int CellCount() { return HeaderRowCount; }
    public int CellIndex { get { return HeaderRowCount; } set { HeaderRowCount = value; } }
    public int HeaderLine { get { return HeaderRowCount; } set { HeaderRowCount = value; } }
    public int HeaderLines { get { return HeaderRowCount; } set { HeaderRowCount = value; } }
    public int HeaderRow { get { return HeaderRowCount; } set { HeaderRowCount = value; } }

    // Betűstílusok
    public TextStyle TitleFont { get { return TitleStyle; } set { TitleStyle = value; } }
    public TextStyle BoldStyle { get { return HeaderStyle; } set { HeaderStyle = value; } }
    public TextStyle BoldFont { get { return HeaderStyle; } set { HeaderStyle = value; } }
    public TextStyle HeaderFont { get { return HeaderStyle; } set { HeaderStyle = value; } }
    public TextStyle ColumnFont { get { return HeaderStyle; } set { HeaderStyle = value; } }
    public TextStyle SmallFont { get { return SmallStyle; } set { SmallStyle = value; } }
    public TextStyle BodyFont { get { return SmallStyle; } set { SmallStyle = value; } }
    public TextStyle BodyStyle { get { return SmallStyle; } set { SmallStyle = value; } }
    public TextStyle FooterStyle { get { return SmallStyle; } set { SmallStyle = value; } }
}
