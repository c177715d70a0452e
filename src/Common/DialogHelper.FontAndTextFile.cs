using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

/// <summary>
/// A betűtípus-választó ablak (SelectionDialog), és egy szövegfájl betöltése a formázott szövegdobozba.
/// </summary>
public static partial class DialogHelper
{
    /// <summary>Betűtípus választása a képernyő közepén nyíló listából; a választott betűtípus neve, üres, ha nem választottak</summary>
    public static string apf(Window p_Owner)
    {
        Reports.SelectionDialog dialog = new Reports.SelectionDialog(DialogKind.Center);
        if (p_Owner != null && p_Owner.IsLoaded)
            dialog.Owner = p_Owner;
        dialog.ShowDialog();
        return dialog.Tag as string ?? string.Empty;
    }

    /// <summary>
    /// A program mappájában álló fájl (RTF, más kiterjesztésnél sima szöveg) betöltése a formázott szövegdobozba;
    /// a doboz csak akkor szerkeszthető, ha a hívó kéri. Ha nincs ilyen fájl, a doboz üres marad; ha nem
    /// olvasható, a hibát üzenet mutatja.
    /// </summary>
    public static void apf(Window p_Owner, RichTextBox p_Box, string p_File, bool p_Editable)
    {
        p_Box.IsReadOnly = !p_Editable;
        string path = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), p_File);
        if (!File.Exists(path))
            return;
        try
        {
            using (FileStream stream = File.OpenRead(path))
                new TextRange(p_Box.Document.ContentStart, p_Box.Document.ContentEnd).Load(stream, Path.GetExtension(path).ToLowerInvariant() == ".rtf" ? DataFormats.Rtf : DataFormats.Text);
        }
        catch (System.Exception ex) when (ex is IOException || ex is System.UnauthorizedAccessException || ex is System.ArgumentException)
        {
            Show(p_Owner, p_File, ex.Message, MessageKind.Error);
        }
    }
}
