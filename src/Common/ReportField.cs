#nullable disable
/// <summary>
/// A kimutatás fejlécének egy mezője: megnevezés és érték (pl. a cég neve, az időszak).
/// </summary>
public sealed class ReportField
{
    private string name;
    private string value;

    public string GetName() => this.name;

    public void SetName(string value) => this.name = value;

    public string GetValue() => this.value;

    public void SetValue(string value) => this.value = value;
}
