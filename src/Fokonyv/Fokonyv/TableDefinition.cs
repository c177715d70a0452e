/// <summary>
/// Egy adatbázis tábla leírása (az évnyitás táblái); a tagjait a táblákat létrehozó ablak adja.
/// </summary>
internal sealed class TableDefinition
{
}
