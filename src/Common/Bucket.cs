#nullable disable
/// <summary>
/// Egy összegző szint tartozik és követel összege.
/// </summary>
public sealed class Bucket
{
    private double debit;
    private double credit;

    public double GetDebit() => this.debit;

    public void SetDebit(double value) => this.debit = value;

    public double GetCredit() => this.credit;

    public void SetCredit(double value) => this.credit = value;
}
