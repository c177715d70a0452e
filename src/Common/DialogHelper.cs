using System.Windows;

/// <summary>
/// Üzenetablakok megjelenítése.
/// </summary>
public static class DialogHelper
{
    /// <summary>Üzenet a MessageDialog ablakban; true, ha OK-val zárták</summary>
    public static bool Show(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind)
    {
        Reports.MessageDialog dialog = new Reports.MessageDialog(p_Title, p_Message, p_Kind);
        if (p_Owner != null && p_Owner.IsLoaded)
            dialog.Owner = p_Owner;
        dialog.ShowDialog();
        return (string)dialog.Tag == "Yes";
    }

    /// <summary>Színválasztó ablak a megadott helyen; a választott szín (RGB egész) szövegként, üres, ha nem választottak</summary>
    public static string Show(Window p_Owner, DialogKind p_Place)
    {
        Reports.ColorPickerWindow picker = new Reports.ColorPickerWindow(p_Place);
        if (p_Owner != null && p_Owner.IsLoaded)
            picker.Owner = p_Owner;
        picker.ShowDialog();
        return picker.Tag as string ?? string.Empty;
    }

    /// <summary>Mappaválasztó ablak a megadott mappától; a választott mappa, üres, ha nem választottak</summary>
    public static string apf(Window p_Owner, string p_Folder)
    {
        Reports.FolderBrowserWindow browser = new Reports.FolderBrowserWindow(p_Folder);
        if (p_Owner != null && p_Owner.IsLoaded)
            browser.Owner = p_Owner;
        browser.ShowDialog();
        return browser.Tag as string ?? string.Empty;
    }

    public static bool apf(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return Show(p_Owner, p_Title, p_Message, p_Kind); }
    public static string apg(Window p_Owner, string p_Folder) { return apf(p_Owner, p_Folder); }

    /// <summary>Fájl választása megnyitásra a megadott mappától; a választott fájl, üres, ha nem választottak</summary>
    public static string SelectFile(Window p_Owner, string p_Folder)
    {
        Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { InitialDirectory = p_Folder };
        return dialog.ShowDialog(p_Owner) == true ? dialog.FileName : string.Empty;
    }

    public static string BrowseFile(Window p_Owner, string p_Folder) { return SelectFile(p_Owner, p_Folder); }

    /// <summary>Fájlnév választása mentésre (a cím az ablak címe); a választott fájl, üres, ha nem választottak</summary>
    public static string AskSavePath(Window p_Owner, string p_Title)
    {
        Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog { Title = p_Title };
        return dialog.ShowDialog(p_Owner) == true ? dialog.FileName : string.Empty;
    }

    public static void SetText(System.Windows.Controls.RichTextBox p_Box, string p_Text, string p_Format) { Reports.MessageDialog.apf(p_Box, p_Text, p_Format); }
    public static string GetText(System.Windows.Controls.RichTextBox p_Box) { return Reports.MessageDialog.apf(p_Box); }
    /// <summary>Dátum választása naptárból a dátummező dobozához (a doboz dátumától); a választott dátum szövege, üres, ha nem választottak</summary>
    public static string EditText(System.Windows.Controls.TextBox p_Box)
    {
        Formatter formatter = new Formatter();
        System.Windows.Controls.Calendar calendar = new System.Windows.Controls.Calendar();
        System.DateTime date = formatter.nwr(p_Box.Text);
        if (date != System.DateTime.MinValue)
            calendar.DisplayDate = (calendar.SelectedDate = date).Value;
        Window window = new Window { Content = calendar, SizeToContent = SizeToContent.WidthAndHeight, WindowStyle = WindowStyle.ToolWindow, Owner = Window.GetWindow(p_Box), WindowStartupLocation = WindowStartupLocation.CenterOwner };
        string chosen = string.Empty;
        calendar.SelectedDatesChanged += (sender, e) =>
        {
            if (calendar.SelectedDate.HasValue)
                chosen = formatter.FormatDate(calendar.SelectedDate.Value);
            window.Close();
        };
        window.ShowDialog();
        return chosen;
    }

    public static bool ShowMessage(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return Show(p_Owner, p_Title, p_Message, p_Kind); }
    /// <summary>Kérdés: true, ha OK-val zárták</summary>
    public static bool Ask(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return Show(p_Owner, p_Title, p_Message, p_Kind); }
    public static bool Confirm(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return Show(p_Owner, p_Title, p_Message, p_Kind); }
    public static bool nuc(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return Show(p_Owner, p_Title, p_Message, p_Kind); }
}
