using System.IO;

/// <summary>
/// Fájl- és mappaműveletek.
/// </summary>
public static class ArchiveService
{
    /// <summary>Létezik-e a fájl</summary>
    public static bool bdi(string p_Path)
    {
        return File.Exists(p_Path);
    }

    /// <summary>Létezik-e a mappa</summary>
    public static bool bdh(string p_Path)
    {
        return Directory.Exists(p_Path);
    }

    public static bool FileExists(string p_Path) { return bdi(p_Path); }
    public static bool DirectoryExists(string p_Path) { return bdh(p_Path); }

    /// <summary>Írható-e a fájl: létrehozható, vagy a meglévő felülírható (nem csak olvasható, más nem tartja nyitva)</summary>
    public static bool CanWrite(string p_Path)
    {
        try
        {
            bool existed = File.Exists(p_Path);
            using (new FileStream(p_Path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
            {
            }
            if (!existed)
                File.Delete(p_Path);
            return true;
        }
        catch (System.Exception ex) when (ex is IOException || ex is System.UnauthorizedAccessException || ex is System.ArgumentException || ex is System.NotSupportedException)
        {
            return false;
        }
    }

    /// <summary>A mappa létrehozása (ha már van, nem hiba)</summary>
    public static void CreateFolder(string p_Path)
    {
        Directory.CreateDirectory(p_Path);
    }

    public static void EnsureFolder(string p_Path) { CreateFolder(p_Path); }

    /// <summary>A fájl törlése (ha nincs, nem hiba)</summary>
    public static void DeleteFile(string p_Path)
    {
        File.Delete(p_Path);
    }

    /// <summary>A feldolgozott fájl áthelyezése a mappája Archiv almappájába</summary>
    public static bool bdj(string p_Path)
    {
        try
        {
            string folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(p_Path)), "Archiv");
            Directory.CreateDirectory(folder);
            File.Move(p_Path, Path.Combine(folder, Path.GetFileName(p_Path)), true);
            return true;
        }
        catch (System.Exception ex) when (ex is IOException || ex is System.UnauthorizedAccessException)
        {
            return false;
        }
    }
}
