#nullable disable
/// <summary>
/// A kimutatás egy oszlopa (egy csoportosító tábla egy kódja): kód, név, összeg, szerepel-e adat.
/// </summary>
public sealed class ReportField2
{
    private string code;
    private string name;
    private double total;
    private bool used;

    public string GetCode() => this.code;

    public void SetCode(string value) => this.code = value;

    public string GetName() => this.name;

    public void SetName(string value) => this.name = value;

    public double GetTotal() => this.total;

    public void SetTotal(double value) => this.total = value;

    public bool IsUsed() => this.used;

    public void SetUsed(bool value) => this.used = value;
}
