using System;
using System.IO;

/// <summary>
/// Fájlkezelés; a program hibanaplója (Fokonyv.log a program mappájában).
/// </summary>
public class BufferedFile
{
    /// <summary>Sor hozzáírása a hibanaplóhoz, időbélyeggel</summary>
    public static void Write(string p_Message)
    {
        try
        {
            File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "Fokonyv.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + p_Message + Environment.NewLine);
        }
        catch (IOException) { }
    }
}
