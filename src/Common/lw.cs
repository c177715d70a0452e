#nullable disable
using System;

/// <summary>
/// A főkönyvi kivonat egy sora (számla vagy tétel): kód, név, két dátum és tíz összeg (nyitó, forgalmak,
/// egyenlegek; az utolsó négyet a kimutatás számolja az elsőkből).
/// </summary>
public sealed class lw
{
    private string code;
    private string name;
    private DateTime firstDate;
    private DateTime secondDate;
    private readonly double[] amounts = new double[10];

    public string ctd() => this.code;

    public void ctd(string value) => this.code = value;

    public string cte() => this.name;

    public void cte(string value) => this.name = value;

    public DateTime odp() => this.firstDate;

    public void ctd(DateTime value) => this.firstDate = value;

    public DateTime odr() => this.secondDate;

    public void cte(DateTime value) => this.secondDate = value;

    public double odq() => this.amounts[0];

    public void ctd(double value) => this.amounts[0] = value;

    public double ods() => this.amounts[1];

    public void cte(double value) => this.amounts[1] = value;

    public double ctf() => this.amounts[2];

    public void ctf(double value) => this.amounts[2] = value;

    public double ctg() => this.amounts[3];

    public void ctg(double value) => this.amounts[3] = value;

    public double cth() => this.amounts[4];

    public void cth(double value) => this.amounts[4] = value;

    public double cti() => this.amounts[5];

    public void cti(double value) => this.amounts[5] = value;

    public double ctj() => this.amounts[6];

    public void ctj(double value) => this.amounts[6] = value;

    public double ctk() => this.amounts[7];

    public void ctk(double value) => this.amounts[7] = value;

    public double ctl() => this.amounts[8];

    public void ctl(double value) => this.amounts[8] = value;

    public double ctm() => this.amounts[9];

    public void ctm(double value) => this.amounts[9] = value;
}
