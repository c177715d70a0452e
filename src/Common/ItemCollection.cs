global using TextHolder = ItemCollection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// Az adatbázis tábláinak és nézeteinek leírása a program sémájából (TableDefinition); az évnyitás ablaka
/// (SetupWindow) TextHolder néven használja.
/// </summary>
internal sealed class ItemCollection : ObservableCollection<TableDefinition>
{
    public ItemCollection()
    {
        Refresh();
    }

    /// <summary>A leírások újraolvasása a séma fájlból</summary>
    public void Refresh()
    {
        Clear();
        foreach (TableDefinition definition in TableDefinition.ReadSchema(TableDefinition.SchemaFile))
            Add(definition);
    }

    /// <summary>A séma összes táblája, majd nézete</summary>
    public IEnumerable<TableDefinition> vm()
    {
        return this;
    }

    /// <summary>A tábla (nézet) leírása a neve alapján; null, ha a sémában nincs ilyen</summary>
    public TableDefinition vm(string p_Table)
    {
        return this.FirstOrDefault(definition => string.Equals(definition.Table, p_Table, StringComparison.OrdinalIgnoreCase));
    }
}
