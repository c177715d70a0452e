using System;
using System.Collections.Generic;
using System.Data.Common;

/// <summary>
/// A lista keresése (RecordSearchWindow, F3): a rácsban kiválasztott oszlop neve, típusa és felirata, a keresés
/// állapota, és az "összes ilyen sor" keresés, amely a feltételt SQL-feltétellé alakítja, és a nézet minden
/// így talált sorát kijelöli. A QueryDialog nevei a lista tagjaira.
/// </summary>
public partial class ReportRequest
{
    /// <summary>A kereső ablak nyitva van</summary>
    public bool ddc;
    /// <summary>A keresés kezdő szövege (a rácsba gépelt karakterek, amelyekkel a keresés indult)</summary>
    public string ddb = string.Empty;
    /// <summary>Az utolsó keresés feltételei (SQL-feltételek, a keresett oszlop nevű paraméterrel)</summary>
    public List<string> ddl = new List<string>();
    /// <summary>A keresett értékek (legfeljebb három feltétel)</summary>
    public string[] ddf = new string[] { string.Empty, string.Empty, string.Empty };
    /// <summary>A keresett oszlopok (a ddf értékeihez)</summary>
    public string[] ddg = new string[] { string.Empty, string.Empty, string.Empty };
    /// <summary>A keresés további feltétele (SQL, üres: nincs)</summary>
    public string dev = string.Empty;

    /// <summary>Az utoljára lenyomott billentyű sorszáma</summary>
    public int CommandIndex { get { return dds; } }
    /// <summary>A szülő lista</summary>
    public ReportRequest Master { get { return Parent; } }
    public bool CommitResult { get { return Saved; } set { Saved = value; } }
    public int FindCommand(EditMode p_Mode) { return dfd(p_Mode); }

    /// <summary>A kiválasztott sor sorszáma (-1: nincs)</summary>
    public int dfd() { return dcx; }

    /// <summary>Az oszlop sorszáma a lista soraiban (-1: nincs ilyen oszlop, vagy nincs sor)</summary>
    public int ofw(string p_Column)
    {
        return rows.Count == 0 || string.IsNullOrEmpty(p_Column) ? -1 : FieldIndex(rows[0], p_Column);
    }

    /// <summary>
    /// Az oszlop típusa a keresésnek: INTEGER a dátum (a kereső ablak dátumként olvassa), FLOAT a szám,
    /// VARCHAR a szöveg (és a sorok nélküli lista oszlopa)
    /// </summary>
    public string dfe(string p_Column)
    {
        string type = ColumnType(rows.Count == 0 ? null : rows[0], p_Column);
        if (type == StringTable.Get(-371555547))
            return "INTEGER";
        return type == StringTable.Get(-371548330) ? "FLOAT" : "VARCHAR";
    }

    /// <summary>A rácsban kiválasztott oszlop felirata a definíció szerint (definíció nélkül a neve)</summary>
    public string dff()
    {
        string[] definition = columns.Find(c => string.Equals(c[0], column, StringComparison.OrdinalIgnoreCase));
        return definition == null ? column : definition[1];
    }

    /// <summary>
    /// A keresés feltétele SQL-ben a keresett oszlop nevű paraméterrel: 0 =, 1 &lt;&gt;, 2 &lt;, 3 &lt;=, 4 &gt;, 5 &gt;=,
    /// 6 tartalmazza (LIKE)
    /// </summary>
    public static string SearchCondition(string p_Column, int p_Operator)
    {
        string[] operators = { " = ", " <> ", " < ", " <= ", " > ", " >= ", " LIKE " };
        return p_Column + operators[p_Operator >= 0 && p_Operator < operators.Length ? p_Operator : 0] + "@" + p_Column;
    }

    /// <summary>
    /// A keresett érték a feltétel paraméterének: a szám tizedesponttal (a gép tizedesjelétől függetlenül), a dátum
    /// éééé-hh-nn, a tartalmazás % jelek között
    /// </summary>
    public static string SearchValue(string p_Type, string p_Value, int p_Operator)
    {
        string value = p_Value ?? string.Empty;
        if (p_Type == "FLOAT")
            value = new Formatter().blm(value);
        return p_Operator == 6 ? "%" + value + "%" : value;
    }

    /// <summary>
    /// Keresés a lista nézetében: a feltétel (oszlop, típus, érték, művelet, további SQL-feltétel) a keresés
    /// feltételei közé kerül, és a nézet minden olyan sora, amely a lista szűrésének (szülő sora, feltétel) és a
    /// keresésnek megfelel, kijelölt lesz a kijelölő oszlop értékével (egy soros kijelölésnél csak az első).
    /// A talált sorok száma (-1: hibás lekérdezés).
    /// </summary>
    public int dfd(string p_Column, string p_Type, string p_Value, int p_Operator, string p_Extra)
    {
        string search = SearchCondition(p_Column, p_Operator);
        ddl.Add(search);
        dev = p_Extra ?? string.Empty;
        var conditions = new List<string>();
        var parameters = new List<QueryParameter>();
        AddFilters(conditions, parameters);
        conditions.Add(search);
        parameters.Add(new QueryParameter { Name = p_Column, Value = SearchValue(p_Type, p_Value, p_Operator) });
        if (dev.Length > 0)
            conditions.Add("(" + dev + ")");
        List<DbDataRecord> found = connection.ReadRecords("SELECT * FROM " + listName + " WHERE " + string.Join(" AND ", conditions), parameters);
        if (!connection.Status)
            return -1;
        int mark = found.Count == 0 || ddw.Length == 0 ? -1 : FieldIndex(found[0], ddw);
        if (mark >= 0)
            foreach (DbDataRecord record in found)
            {
                string code = Shared.MyQuery.AsText(record.GetValue(mark));
                if (IsMarked(code))
                    continue;
                if (dby == ShowMode.RadioButton && ddm.Count > 0)
                    break;
                ddm.Add(new ps { dqq = code, dqm = markKey });
            }
        ofv();
        return found.Count;
    }

    /// <summary>A gyermek lista a szülőhöz kötve (a szülő sorára szűrve újratölt)</summary>
    public void dfd(ReportRequest p_Parent, ReportRequest p_Child) { p_Child.SetParent(p_Parent); }
}
