using System.Windows.Media;

/// <summary>
/// Egy kép a képmappa listáján (SettingsWindow2): a fájl neve és a kép.
/// </summary>
public sealed class ImageItem
{
    public string FileName { get; set; } = string.Empty;
    public ImageSource Image { get; set; }
}
