using System.Collections.Generic;
using System.IO;

/// <summary>
/// A program szövegtáblája: kulcs -> szöveg, a beágyazott StringTable.txt-ből
/// (soronként kulcs TAB szöveg; \n, \r, \t, \0 és \\ escape-elve).
/// </summary>
public static class StringTable
{
    static Dictionary<int, string> texts;

    public static string Get(int p_Key)
    {
        if (texts == null)
        {
            var loaded = new Dictionary<int, string>();
            foreach (KeyValuePair<string, string> entry in Load(typeof(StringTable).Assembly.GetManifestResourceStream("Fokonyv.StringTable.txt")))
                loaded[int.Parse(entry.Key)] = entry.Value;
            texts = loaded;
        }
        string text;
        if (!texts.TryGetValue(p_Key, out text))
            throw new KeyNotFoundException("StringTable: " + p_Key);
        return text;
    }

    /// <summary>Egy kulcs TAB szöveg soros fájl: kulcs -> szöveg (escape-ek feloldva)</summary>
    internal static Dictionary<string, string> Load(Stream p_Stream)
    {
        var result = new Dictionary<string, string>();
        using (var reader = new StreamReader(p_Stream, System.Text.Encoding.UTF8))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                int tab = line.IndexOf('\t');
                if (tab > 0)
                    result[line.Substring(0, tab)] = Unescape(line.Substring(tab + 1));
            }
        }
        return result;
    }

    internal static string Unescape(string p_Text)
    {
        var text = new System.Text.StringBuilder(p_Text.Length);
        for (int i = 0; i < p_Text.Length; i++)
        {
            char c = p_Text[i];
            if (c == '\\' && i + 1 < p_Text.Length)
            {
                char next = p_Text[++i];
                text.Append(next == 'n' ? '\n' : next == 'r' ? '\r' : next == 't' ? '\t' : next == '0' ? '\0' : next);
            }
            else
                text.Append(c);
        }
        return text.ToString();
    }
}
