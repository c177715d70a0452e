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
}
