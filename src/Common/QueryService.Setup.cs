/// <summary>
/// A QueryService tagjai az évnyitás (SetupWindow) neveivel.
/// </summary>
public sealed partial class QueryService
{
    /// <summary>A BEALLITASOK szöveges beállítás értéke (ha p_Value nem null, előbb beírja); GetOrSetValue</summary>
    public string bes(string p_Key, string p_Value, QueryOptions p_Transaction) { return GetOrSetValue(p_Key, p_Value, p_Transaction); }
}
