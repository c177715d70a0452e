/// <summary>
/// A beállítások két fajtája. A program beállításai (PARAMETEREK) mindenkinek ugyanazok: ezeket írják a beállító
/// ablakok (SaveRecordFields, ReadFieldAndUpdate). A felhasználó saját beállításai (FELH_PARAMETEREK: név, felhasználó,
/// érték) a bejelentkezett felhasználóéi (SaveFieldPair).
/// </summary>
public sealed partial class QueryService
{
    /// <summary>A program beállítása: érték nélkül (null) olvas, értékkel ír (a leírással, ha van); az eredmény a korábbi érték</summary>
    public string ReadOrWriteSetting(string p_Key, string p_Value, string p_Description) { return SaveRecordFields(p_Key, null, p_Value, p_Description); }

    /// <summary>A bejelentkezett felhasználó saját beállítása: érték nélkül (null) olvas, értékkel ír; az eredmény a korábbi érték</summary>
    public string UserSetting(string p_Key, string p_Value, QueryOptions p_Transaction) { return SaveFieldPair(p_Key, (string)Formatter.GetGlobal(StringTable.Get(-371586104)) ?? string.Empty, p_Value ?? string.Empty, p_Transaction); }
}
