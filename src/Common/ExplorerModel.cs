using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

/// <summary>
/// Az objektumfa (ObjectExplorer) adatai: a gyökér alatt a cégek (kód és név, kód szerint rendezve) az
/// adatbázisból. A fában kiválasztott cég sora a lista rácsán is kiválasztódik, a kódja lesz a listából nyíló
/// ablakok kulcsa, és a részletező dobozba a tárgyév és a cég sorának oszlopai kerülnek a lista feliratával.
/// </summary>
public class ExplorerModel
{
    /// <summary>A fa gyökere; a gyermekei a cégek</summary>
    public TreeItem RootItem { get; }

    /// <summary>A cégek az adatbázisból (T103, kód szerint)</summary>
    public ExplorerModel()
    {
        var companies = new List<string[]>();
        Shared.MyQuery query = new QueryService().OpenAllLookups();
        for (; query.Status; query.Skip())
            companies.Add(new[] { query.FieldGet(StringTable.Get(-371555574)), query.FieldGet(StringTable.Get(-371555588)) });
        query.FreeQuery();
        RootItem = Build(companies);
    }

    /// <summary>A fa a sorokból (kód, név): minden nem üres kódú sor egy elem a gyökér alatt, a sorok sorrendjében</summary>
    public static TreeItem Build(IEnumerable<string[]> p_Rows)
    {
        TreeItem root = new TreeItem();
        foreach (string[] row in p_Rows)
        {
            string code = row.Length > 0 ? (row[0] ?? string.Empty).Trim() : string.Empty;
            string name = row.Length > 1 ? (row[1] ?? string.Empty).Trim() : string.Empty;
            if (code.Length > 0)
                root.Items.Add(new TreeItem { Key = code, Text = name.Length > 0 ? code + StringTable.Get(-371551719) + name : code });
        }
        return root;
    }

    /// <summary>
    /// A fában kiválasztott cég: a sora a listán kiválasztva, a kódja a lista kulcsa, a részletei a dobozban
    /// </summary>
    public void ShowDetails(RichTextBox p_Box, ReportRequest p_Context, TreeView p_Tree, string p_Year)
    {
        TreeItem item = p_Tree.SelectedItem as TreeItem;
        if (item != null && p_Context != null)
        {
            p_Context.SelectedKey = item.GetKey();
            if (p_Context.Locate(StringTable.Get(-371555574), item.GetKey()) && p_Context.dbz != null)
                p_Context.dbz.ScrollIntoView(p_Context.dbz.SelectedItem);
        }
        FlowDocument document = new FlowDocument();
        foreach (string line in DetailLines(p_Context, item, p_Year))
            document.Blocks.Add(new Paragraph(new Run(line)) { Margin = new Thickness(0) });
        p_Box.Document = document;
    }

    /// <summary>
    /// A részletező sorai: a tárgyév, és ha a lista kiválasztott sora a kiválasztott cégé, a sor oszlopai
    /// "felirat: érték" alakban (a lista definíciójának oszlopai); különben a fa eleme. Elem nélkül üres.
    /// </summary>
    public static List<string> DetailLines(ReportRequest p_Context, TreeItem p_Item, string p_Year)
    {
        var lines = new List<string>();
        if (p_Item == null)
            return lines;
        lines.Add(string.Format(new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386))).Translate(StringTable.Get(-371400547)), p_Year ?? string.Empty));
        if (p_Context != null && p_Context.dcx >= 0 && p_Context.GetValue(StringTable.Get(-371555574)) == p_Item.GetKey())
            foreach (ListColumn column in p_Context.Columns)
                lines.Add(column.Header + StringTable.Get(-371548970) + p_Context.GetValue(column.Field));
        else
            lines.Add(p_Item.Text);
        return lines;
    }
}
