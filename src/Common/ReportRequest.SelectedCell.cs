/// <summary>
/// A lista kiválasztott cellája: a kiválasztott sor értéke a rácsban kiválasztott oszlopban.
/// </summary>
public partial class ReportRequest
{
    /// <summary>A kiválasztott cella értéke szövegként (üres, ha nincs kiválasztott sor vagy oszlop)</summary>
    public string SelectedCellValue()
    {
        return column.Length == 0 ? string.Empty : GetValue(column);
    }
}
