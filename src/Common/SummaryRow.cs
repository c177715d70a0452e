using System.Windows;

/// <summary>
/// A kimutatás fejlécének egy szövegsora (a hívók ReportCell néven is írják): bal és jobb széle (mm),
/// szövege, igazítása, betűstílusa és hogy a fejléc hányadik sorába kerül.
/// </summary>
public class SummaryRow : ColumnDefinition
{
    /// <summary>A fejléc sora, ahová kerül (0-tól)</summary>
    public int RowIndex { get; set; }

    // A szélek, az igazítás és a betűstílus ColumnDefinition tagjai; a hívók itt így is írják őket
    public void atg(double p_Value) { Right = p_Value; }
    public void atg(System.Windows.TextAlignment p_Value) { Alignment = p_Value; }
    public TextStyle atf { get { return Style; } set { Style = value; } }

    // A fejléc sora
    public void atg(int p_Value) { RowIndex = p_Value; }
    public void SetRowIndex(int p_Value) { RowIndex = p_Value; }
    public void SetRow(int p_Value) { RowIndex = p_Value; }
    public void SetLine(int p_Value) { RowIndex = p_Value; }
    public void SetIndex(int p_Value) { RowIndex = p_Value; }
    public int Row { get { return RowIndex; } set { RowIndex = value; } }
    public int Line { get { return RowIndex; } set { RowIndex = value; } }
    public int Index { get { return RowIndex; } set { RowIndex = value; } }
}
