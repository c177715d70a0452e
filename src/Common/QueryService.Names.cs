/// <summary>
/// A QueryService tagjai azon a néven, ahogy egyes hívók írják őket.
/// </summary>
public sealed partial class QueryService
{
    public Shared.MyQuery OpenByRecordId(string p_Id) { return OpenByIdentifier(p_Id); }
    public Shared.MyQuery OpenByCode(string p_Code) { return OpenByRateCode(p_Code); }
}
