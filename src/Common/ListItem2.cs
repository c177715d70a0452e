/// <summary>
/// Egy adatbázis-szolgáltató a választólistában (ItemPickerView): a neve az adatbázis típus kódja, amellyel a
/// kapcsolat (Shared.MyConnect) megnyitja.
/// </summary>
public sealed class ListItem2
{
    /// <summary>A típus kódja (MDF: SQLite fájl, MYSQL: MariaDB szerver)</summary>
    public string Name { get; set; } = string.Empty;

    public override string ToString() { return Name; }
}
