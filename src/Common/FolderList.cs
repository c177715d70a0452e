using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A mappaválasztók mappalistája WPF nélkül (a FolderTreeControl ezt mutatja): a mappa sorai és a szülőmappája.
/// </summary>
public static class FolderList
{
    /// <summary>
    /// A mappa sorai: elöl a szülőmappa sora (".."), ha van szülő, utána az alkönyvtárak nevei. Ha a mappa nem
    /// olvasható, a hiba szövege (különben üres), és az addig összegyűlt sorok.
    /// </summary>
    public static List<string> Read(string p_Path, out string p_Error)
    {
        var items = new List<string>();
        p_Error = string.Empty;
        try
        {
            if (Parent(p_Path) != string.Empty)
                items.Add(StringTable.Get(-371679290));
            foreach (string directory in Directory.GetDirectories(p_Path))
                items.Add(Path.GetFileName(directory));
        }
        catch (Exception ex)
        {
            p_Error = ex.Message;
        }
        return items;
    }

    /// <summary>A mappa szülőmappája; a meghajtó gyökerénél és üres útvonalnál üres</summary>
    public static string Parent(string p_Path)
    {
        DirectoryInfo parent = p_Path == string.Empty ? null : new DirectoryInfo(p_Path).Parent;
        return parent == null ? string.Empty : parent.FullName;
    }
}
