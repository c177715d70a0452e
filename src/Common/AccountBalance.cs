using System.Collections.Generic;

/// <summary>
/// A beszámoló (mérleg, eredménykimutatás) egy sora és értékei a számításhoz: a sor kódja, megnevezése, jelei,
/// szintje, képlete, oldala, a negatív egyenleg átvezetése, a sor főkönyvi számlatartományai és az öt érték
/// (előző év, tárgyév forintban, előző évek módosításai, helyesbítés, tárgyév).
/// </summary>
public class AccountBalance
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string FirstCaption { get; set; } = string.Empty;
    public string SecondCaption { get; set; } = string.Empty;
    public string ThirdCaption { get; set; } = string.Empty;
    /// <summary>Oldal: T tartozik, K követel</summary>
    public string Unit { get; set; } = string.Empty;
    public int Level { get; set; }
    /// <summary>Képlet: sorkódok + és - jellel</summary>
    public string Formula { get; set; } = string.Empty;
    /// <summary>Negatív egyenleg átvezetése (I/N)</summary>
    public string StartText { get; set; } = string.Empty;
    /// <summary>Az átvezetés sorának kódja</summary>
    public string EndText { get; set; } = string.Empty;
    public string Comment { get; set; } = string.Empty;
    public double FirstValue { get; set; }
    public double SecondValue { get; set; }
    public double ThirdValue { get; set; }
    public double FourthValue { get; set; }
    public double FifthValue { get; set; }
    public int ChildCount { get; set; }
    /// <summary>A sor főkönyvi számlatartományai</summary>
    public List<BalanceDetail> Details { get; set; }

    public string cyy() { return Code; }
    public void cyy(double p_Value) { FirstValue = p_Value; }
    public double oex() { return FirstValue; }
    public double oez() { return ThirdValue; }
    public double ofa() { return FifthValue; }
    public void cza(double p_Value) { FifthValue = p_Value; }
    public string czf() { return Unit; }
    public string czg() { return StartText; }
    public string czh() { return EndText; }
    public int oey() { return ChildCount; }
    public List<BalanceDetail> oew() { return Details ?? new List<BalanceDetail>(); }
}
