#nullable disable
/// <summary>
/// A bevallás egy már feldolgozott sora: a partner (számla) és a rekord azonosítója,
/// hogy ugyanaz a rekord ne kerüljön kétszer a lapokra.
/// </summary>
public sealed class ProcessedRecord
{
    private string accountId;
    private string recordId;

    public string AccountId() => this.accountId;

    public void AccountId(string value) => this.accountId = value;

    public string RecordId() => this.recordId;

    public void RecordId(string value) => this.recordId = value;
}
