using System;
using System.Collections.Generic;
using System.IO;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Fokonyv.Tests")]

/// <summary>
/// Egy adatbázis tábla (vagy nézet) leírása a program sémájából (Database/schema.sql): neve, oszlopai a típusukkal,
/// elsődleges kulcsa, nézetnél a lekérdezése. Az évnyitás ezekből hozza létre az új adatbázist (MyConnect.CreateTable).
/// </summary>
internal sealed class TableDefinition
{
    /// <summary>A tábla (nézet) neve</summary>
    public string Table { get; }

    /// <summary>Az oszlopok a séma sorrendjében: név és típus (pl. T016_07, DECIMAL(15,2))</summary>
    public List<KeyValuePair<string, string>> Columns { get; } = new List<KeyValuePair<string, string>>();

    /// <summary>Az elsődleges kulcs oszlopai</summary>
    public List<string> PrimaryKey { get; } = new List<string>();

    /// <summary>Nézetnél a lekérdezése (a CREATE VIEW ... AS utáni rész), táblánál null</summary>
    public string Query { get; }

    private TableDefinition(string p_Table, string p_Query)
    {
        Table = p_Table;
        Query = p_Query;
    }

    /// <summary>A program mellett szállított séma fájl (Database/schema.sql a program mappájában)</summary>
    public static string SchemaFile
    {
        get { return Path.Combine(AppContext.BaseDirectory, "Database", "schema.sql"); }
    }

    /// <summary>
    /// A séma fájl tábláinak, majd nézeteinek leírása. A fájl utasításai a sor végi pontosvesszőig tartanak (-- megjegyzés, üres sor);
    /// a CREATE TABLE soronként egy oszlopot és a PRIMARY KEY sort tartalmazza, a CREATE VIEW egy utasítás.
    /// </summary>
    public static List<TableDefinition> ReadSchema(string p_File)
    {
        var tables = new List<TableDefinition>();
        var views = new List<TableDefinition>();
        var statement = new List<string>();
        foreach (string line in File.ReadAllLines(p_File))
        {
            if (line.TrimStart().StartsWith("--") || statement.Count == 0 && line.Trim().Length == 0)
                continue;
            statement.Add(line);
            if (!line.TrimEnd().EndsWith(";"))
                continue;
            string first = statement[0].Trim();
            if (first.StartsWith("CREATE TABLE ", StringComparison.OrdinalIgnoreCase))
                tables.Add(ParseTable(statement));
            else if (first.StartsWith("CREATE VIEW ", StringComparison.OrdinalIgnoreCase))
                views.Add(ParseView(string.Join("\n", statement)));
            statement.Clear();
        }
        tables.AddRange(views);
        return tables;
    }

    /// <summary>CREATE TABLE név ( / oszlop típus, / PRIMARY KEY (a, b) / );</summary>
    static TableDefinition ParseTable(List<string> p_Lines)
    {
        string head = p_Lines[0].Trim().Substring("CREATE TABLE ".Length).Trim();
        int bracket = head.IndexOf('(');
        TableDefinition definition = new TableDefinition((bracket < 0 ? head : head.Substring(0, bracket)).Trim(), null);
        for (int i = 1; i < p_Lines.Count; i++)
        {
            string line = p_Lines[i].Trim().TrimEnd(';').Trim();
            if (line.StartsWith(")"))
                continue;
            line = line.TrimEnd(',').Trim();
            if (line.Length == 0)
                continue;
            if (line.StartsWith("PRIMARY KEY", StringComparison.OrdinalIgnoreCase))
            {
                string keys = line.Substring(line.IndexOf('(') + 1);
                keys = keys.Substring(0, keys.LastIndexOf(')'));
                foreach (string key in keys.Split(','))
                    definition.PrimaryKey.Add(key.Trim());
            }
            else
            {
                int space = line.IndexOf(' ');
                definition.Columns.Add(new KeyValuePair<string, string>(line.Substring(0, space), line.Substring(space + 1).Trim()));
            }
        }
        return definition;
    }

    /// <summary>CREATE VIEW név AS SELECT ...;</summary>
    static TableDefinition ParseView(string p_Text)
    {
        string text = p_Text.Trim().TrimEnd(';').Trim().Substring("CREATE VIEW ".Length).Trim();
        int space = text.IndexOf(' ');
        string rest = text.Substring(space).Trim();
        return new TableDefinition(text.Substring(0, space), rest.Substring("AS".Length).Trim());
    }
}
