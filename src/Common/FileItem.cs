using System.Windows.Media;

/// <summary>
/// Egy fájl a fájllistán (FileListControl): neve, mérete (jobbra igazított szöveg), létrehozása és módosítása
/// (éééé-hh-nn óó:pp:mm), ikonja, és hogy a keresőszó illik-e rá.
/// </summary>
public sealed class FileItem
{
    public string Name { get; set; } = string.Empty;
    public string Size { get; set; } = string.Empty;
    public string Create { get; set; } = string.Empty;
    public string Modify { get; set; } = string.Empty;
    /// <summary>A fájltípus ikonja (hálózati útvonalon nincs)</summary>
    public ImageSource Icon { get; set; }
    /// <summary>A keresőszó illik-e a nevére</summary>
    public bool Checked { get; set; }
}
