/// <summary>
/// Pairs a ReportRequest with a label that starts empty, not null.
/// </summary>
public sealed class TableState
{
    public ReportRequest Buffer;
    public string Label = string.Empty;
}
