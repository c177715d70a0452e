#nullable disable
/// <summary>
/// A kimutatás egy csoportja (számlacsoport): kódja, neve, a sorok előtagja, nyomtat-e összesítőt,
/// tartozik és követel összege.
/// </summary>
public sealed class LineItem
{
    private string code;
    private string name;
    private string prefix;
    private bool printTotal;
    private double debit;
    private double credit;

    public string GetCode() => this.code;

    public void SetCode(string value) => this.code = value;

    public string GetName() => this.name;

    public void SetName(string value) => this.name = value;

    public string GetPrefix() => this.prefix;

    public void SetPrefix(string value) => this.prefix = value;

    public bool IsPrintTotal() => this.printTotal;

    public void SetPrintTotal(bool value) => this.printTotal = value;

    public double GetDebit() => this.debit;

    public void SetDebit(double value) => this.debit = value;

    public double GetCredit() => this.credit;

    public void SetCredit(double value) => this.credit = value;
}
