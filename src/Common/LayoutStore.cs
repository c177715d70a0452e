using Microsoft.Win32;

/// <summary>
/// Ablak helyzete és mérete a registryben, két futás között.
/// </summary>
public static class LayoutStore
{
    static string KeyPath(string p_Path)
    {
        return string.IsNullOrEmpty(p_Path) ? StringTable.Get(-371484604) : p_Path;
    }

    static object Value(RegistryKey p_Key, string p_Name, int p_Default)
    {
        return p_Key == null ? p_Default : p_Key.GetValue(p_Name, p_Default);
    }

    /// <summary>A mentett helyzet és méret betöltése; ha nincs mentve, a teljes képernyő</summary>
    public static void cbn(string p_Path, ref int p_Left, ref int p_Top, ref int p_Width, ref int p_Height)
    {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath(p_Path)))
        {
            p_Left = (int)Value(key, "Bal", 0);
            p_Top = (int)Value(key, "Fent", 0);
            p_Width = (int)Value(key, "Szelesseg", (int)System.Windows.SystemParameters.PrimaryScreenWidth);
            p_Height = (int)Value(key, "Magassag", (int)System.Windows.SystemParameters.PrimaryScreenHeight);
        }
    }

    /// <summary>Az ablak mentett helyzete és mérete; p_Maximized: teljes képernyőn nyílik</summary>
    public static void Restore(System.Windows.Window p_Window, string p_Path, bool p_Maximized)
    {
        int left = 0, top = 0, width = 0, height = 0;
        cbn(p_Path, ref left, ref top, ref width, ref height);
        p_Window.Left = left;
        p_Window.Top = top;
        p_Window.Width = width;
        p_Window.Height = height;
        if (p_Maximized)
            p_Window.WindowState = System.Windows.WindowState.Maximized;
    }

    public static void Save(string p_Path, int p_Left, int p_Top, int p_Width, int p_Height) { cbn(p_Path, p_Left, p_Top, p_Width, p_Height); }

    /// <summary>A helyzet és méret mentése</summary>
    public static void cbn(string p_Path, int p_Left, int p_Top, int p_Width, int p_Height)
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath(p_Path)))
        {
            key.SetValue("Bal", p_Left, RegistryValueKind.DWord);
            key.SetValue("Fent", p_Top, RegistryValueKind.DWord);
            key.SetValue("Szelesseg", p_Width, RegistryValueKind.DWord);
            key.SetValue("Magassag", p_Height, RegistryValueKind.DWord);
        }
    }
}
