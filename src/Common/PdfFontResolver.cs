using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Fonts;

/// <summary>
/// A PDF-író betűkészletei: a rendszer betűkészlet-mappáinak TrueType fájljai családnév és stílus szerint
/// (a fájl name táblájából). Ha a kért család nincs meg, egy meglévő normál betűkészlet áll helyette.
/// </summary>
public class PdfFontResolver : IFontResolver
{
    /// <summary>"család|félkövér|dőlt" (kisbetűvel) -> a fájl útvonala</summary>
    readonly Dictionary<string, string> faces = new Dictionary<string, string>();

    public PdfFontResolver()
    {
        string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        string[] folders =
        {
            Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Windows", "Fonts"),
            "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(home, ".fonts"), Path.Combine(home, ".local", "share", "fonts")
        };
        foreach (string folder in folders.Where(f => f != string.Empty && Directory.Exists(f)))
            foreach (string file in Directory.EnumerateFiles(folder, "*.*", SearchOption.AllDirectories).Where(f => f.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase)))
                Register(file);
    }

    static string Key(string p_Family, bool p_Bold, bool p_Italic)
    {
        return (p_Family + "|" + p_Bold + "|" + p_Italic).ToLowerInvariant();
    }

    public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
    {
        if (faces.ContainsKey(Key(familyName, bold, italic)))
            return new FontResolverInfo(Key(familyName, bold, italic));
        string regular = Key(familyName, false, false);
        if (!faces.ContainsKey(regular))
            regular = new[] { "arial", "dejavu sans", "liberation sans" }.Select(f => Key(f, false, false)).FirstOrDefault(faces.ContainsKey)
                ?? faces.Keys.FirstOrDefault(k => k.EndsWith("|false|false", StringComparison.Ordinal));
        return regular == null ? null : new FontResolverInfo(regular, bold, italic);
    }

    public byte[] GetFont(string faceName)
    {
        return File.ReadAllBytes(faces[faceName]);
    }

    /// <summary>A fájl családneve (name 1) és stílusa (name 2) a name táblából</summary>
    void Register(string p_File)
    {
        try
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(p_File)))
            {
                reader.BaseStream.Position = 4;
                int tables = ReadUInt16(reader);
                for (int i = 0; i < tables; i++)
                {
                    reader.BaseStream.Position = 12 + 16 * i;
                    if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "name")
                        continue;
                    reader.BaseStream.Position += 4;
                    long table = ReadUInt32(reader);
                    reader.BaseStream.Position = table + 2;
                    int count = ReadUInt16(reader);
                    long strings = table + ReadUInt16(reader);
                    string family = null, style = null;
                    for (int j = 0; j < count; j++)
                    {
                        reader.BaseStream.Position = table + 6 + 12 * j;
                        int platform = ReadUInt16(reader), encoding = ReadUInt16(reader), language = ReadUInt16(reader), name = ReadUInt16(reader);
                        int length = ReadUInt16(reader), offset = ReadUInt16(reader);
                        if ((name != 1 && name != 2) || !(platform == 3 && language == 0x409 || platform == 1 && language == 0))
                            continue;
                        reader.BaseStream.Position = strings + offset;
                        byte[] text = reader.ReadBytes(length);
                        string value = platform == 3 ? Encoding.BigEndianUnicode.GetString(text) : Encoding.ASCII.GetString(text);
                        if (name == 1) family = family ?? value; else style = style ?? value;
                    }
                    if (family != null)
                    {
                        string lower = (style ?? string.Empty).ToLowerInvariant();
                        string key = Key(family, lower.Contains("bold"), lower.Contains("italic") || lower.Contains("oblique"));
                        if (!faces.ContainsKey(key))
                            faces.Add(key, p_File);
                    }
                    return;
                }
            }
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }

    static int ReadUInt16(BinaryReader p_Reader)
    {
        byte[] b = p_Reader.ReadBytes(2);
        return b.Length < 2 ? 0 : b[0] << 8 | b[1];
    }

    static long ReadUInt32(BinaryReader p_Reader)
    {
        return (long)ReadUInt16(p_Reader) << 16 | (long)ReadUInt16(p_Reader);
    }
}
