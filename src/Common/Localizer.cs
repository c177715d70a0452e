using System.Collections.Generic;

/// <summary>
/// A felület szövegei a megadott nyelven, a programmal szállított nyelvi fájlból (Lang/{nyelv}.txt).
/// Aminek nincs szövege, az változatlanul jön vissza.
/// </summary>
public class Localizer
{
    static readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();
    readonly Dictionary<string, string> texts;

    public Localizer(string p_Language)
    {
        string language = string.IsNullOrEmpty(p_Language) ? "hu" : p_Language;
        lock (languages)
        {
            if (!languages.TryGetValue(language, out texts))
            {
                System.IO.Stream stream = typeof(Localizer).Assembly.GetManifestResourceStream("Fokonyv.Lang." + language + ".txt");
                texts = stream == null ? new Dictionary<string, string>() : StringTable.Load(stream);
                languages[language] = texts;
            }
        }
    }

    public string Translate(string p_Key)
    {
        string text;
        return p_Key != null && texts.TryGetValue(p_Key, out text) ? text : p_Key;
    }

    public string Text(string p_Key) { return Translate(p_Key); }
    public string GetString(string p_Key) { return Translate(p_Key); }
}
