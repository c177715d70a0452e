using System;
using System.IO;

/// <summary>
/// Fájlkezelés; a program hibanaplója (Fokonyv.log a program mappájában).
/// </summary>
public class BufferedFile
{
    readonly string path;
    readonly int bufferSize;
    FileStream stream;

    public BufferedFile(string p_Path, int p_BufferSize)
    {
        path = p_Path;
        bufferSize = p_BufferSize;
    }

    /// <summary>A fájl megnyitása</summary>
    public void ald(FileMode p_Mode)
    {
        stream = new FileStream(path, p_Mode, p_Mode == FileMode.Open ? FileAccess.Read : FileAccess.ReadWrite, FileShare.Read, bufferSize);
    }

    /// <summary>A fájl lezárása</summary>
    public void ald()
    {
        if (stream != null)
        {
            stream.Dispose();
            stream = null;
        }
    }

    /// <summary>A megnyitott fájl teljes szövege (UTF-8)</summary>
    public string ntv()
    {
        using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8, true, bufferSize, true))
            return reader.ReadToEnd();
    }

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
