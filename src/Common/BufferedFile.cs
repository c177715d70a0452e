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
    /// <summary>A szövegírás kódlapja: a magyar Windows kódlapja (1250), az eredeti program Encoding.Default-ja</summary>
    public static readonly System.Text.Encoding TextEncoding = System.Text.CodePagesEncodingProvider.Instance.GetEncoding(1250);
    System.Text.Encoding encoding = TextEncoding;

    public BufferedFile(string p_Path, int p_BufferSize)
    {
        path = p_Path;
        bufferSize = p_BufferSize;
    }

    /// <summary>Hibás pozíció jele (mint a Win32 INVALID_SET_FILE_POINTER)</summary>
    const long InvalidPosition = 4294967295L;

    /// <summary>A fájl megnyitása írásra-olvasásra (más is megnyithatja, a területeket zárolással védjük);
    /// a létező, nem írható fájl csak olvasásra nyílik. Sikertelen megnyitáskor false.</summary>
    public bool ald(FileMode p_Mode)
    {
        try
        {
            stream = new FileStream(path, p_Mode, FileAccess.ReadWrite, FileShare.ReadWrite, bufferSize);
        }
        catch (UnauthorizedAccessException) when (p_Mode == FileMode.Open)
        {
            try { stream = new FileStream(path, p_Mode, FileAccess.Read, FileShare.ReadWrite, bufferSize); }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }
        catch (IOException) { return false; }
        catch (UnauthorizedAccessException) { return false; }
        return true;
    }

    public bool Open(FileMode p_Mode) { return ald(p_Mode); }

    /// <summary>A fájl neve</summary>
    public string ntz() { return path; }
    public string FileName() { return path; }
    public string GetFileName() { return path; }

    /// <summary>A szövegírás kódlapja</summary>
    public void SetEncoding(System.Text.Encoding p_Encoding) { encoding = p_Encoding; }

    /// <summary>A fájl lezárása</summary>
    public void Close() { ald(); }

    public void ald()
    {
        if (stream != null)
        {
            stream.Dispose();
            stream = null;
        }
    }

    /// <summary>Pozicionálás; az új pozíció, hibánál 4294967295</summary>
    public long ald(long p_Offset, SeekOrigin p_Origin)
    {
        if (stream == null)
            return InvalidPosition;
        try
        {
            return stream.Seek(p_Offset, p_Origin);
        }
        catch (IOException) { return InvalidPosition; }
    }

    /// <summary>Az aktuális pozíció</summary>
    public long ale()
    {
        return stream.Position;
    }

    /// <summary>A fájl hossza</summary>
    public long ntu()
    {
        return stream.Length;
    }

    /// <summary>Olvasás a pufferbe az aktuális pozíciótól; a beolvasott bájtok száma (fájl végén kevesebb)</summary>
    public int nty(byte[] p_Buffer, int p_Offset, int p_Count)
    {
        int total = 0;
        try
        {
            while (total < p_Count)
            {
                int read = stream.Read(p_Buffer, p_Offset + total, p_Count - total);
                if (read == 0)
                    break;
                total += read;
            }
        }
        catch (IOException) { }
        return total;
    }

    /// <summary>Olvasás egy új pufferbe (p_Offset + p_Count hosszú); a beolvasott bájtok száma</summary>
    public int ald(out byte[] p_Buffer, int p_Offset, int p_Count)
    {
        p_Buffer = new byte[p_Offset + p_Count];
        return nty(p_Buffer, p_Offset, p_Count);
    }

    public bool Write(string p_Text, int p_Offset, int p_Count) { return ald(p_Text, p_Offset, p_Count); }

    /// <summary>Bájtok írása az aktuális pozícióra</summary>
    public bool ald(byte[] p_Data, int p_Offset, int p_Count)
    {
        try
        {
            stream.Write(p_Data, p_Offset, p_Count);
            stream.Flush();
            return true;
        }
        catch (IOException) { return false; }
    }

    /// <summary>Szöveg (p_Offset-től p_Count karakter) írása az aktuális pozícióra, a beállított kódlappal</summary>
    public bool ald(string p_Text, int p_Offset, int p_Count)
    {
        byte[] data = encoding.GetBytes(p_Text.Substring(p_Offset, p_Count));
        return ald(data, 0, data.Length);
    }

    /// <summary>Terület zárolása (más folyamat nem írhatja); sikertelen, ha már más zárolta</summary>
    public bool ald(int p_Offset, int p_Length)
    {
        try
        {
            stream.Lock(p_Offset, p_Length);
            return true;
        }
        catch (IOException) { return false; }
    }

    /// <summary>Terület zárolásának feloldása</summary>
    public bool ale(int p_Offset, int p_Length)
    {
        try
        {
            stream.Unlock(p_Offset, p_Length);
            return true;
        }
        catch (IOException) { return false; }
    }

    /// <summary>A megnyitott fájl teljes szövege (UTF-8)</summary>
    public string ntv()
    {
        using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8, true, bufferSize, true))
            return reader.ReadToEnd();
    }

    public static void WriteLog(string p_Message) { Write(p_Message); }
    public static void Log(string p_Message) { Write(p_Message); }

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
