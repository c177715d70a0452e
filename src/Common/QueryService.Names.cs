/// <summary>
/// A QueryService tagjai azon a néven, ahogy egyes hívók írják őket.
/// </summary>
public sealed partial class QueryService
{
    public Shared.MyQuery OpenByRecordId(string p_Id) { return OpenByIdentifier(p_Id); }
    public Shared.MyQuery OpenByCode(string p_Code) { return OpenByRateCode(p_Code); }
    public string SaveRecordFields(string p_Key) { return SaveRecordFields(p_Key, null, null, null); }
    public string BuildSelectedFieldValue(string p_Source, string p_KeyField, string p_KeyValue, string p_Field) { return BuildSelectedFieldValue(p_Source, p_KeyField, p_KeyValue, p_Field, null); }
    public string GetSetting(string p_Key, string p_Label, string p_Value, string p_Extra) { return SaveRecordFields(p_Key, p_Label, p_Value, p_Extra); }
    public string LookupValue(string p_Source, string p_KeyField, string p_KeyValue, string p_Field, QueryOptions p_Transaction) { return BuildSelectedFieldValue(p_Source, p_KeyField, p_KeyValue, p_Field, p_Transaction); }
}
