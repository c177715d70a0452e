using System.Windows;

/// <summary>
/// Üzenetablakok megjelenítése.
/// </summary>
public static partial class DialogHelper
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

    public static string apg(Window p_Owner, string p_Folder) { return apf(p_Owner, p_Folder); }

    /// <summary>Fájl választása megnyitásra a megadott mappától (FolderPickerWindow2), a megadott szűrővel (minta és neve) vagy minden fájlból;
    /// a választott fájl teljes útja, üres, ha nem választottak</summary>
    public static string SelectFile(Window p_Owner, string p_Folder, string p_Mask = "", string p_MaskName = "")
    {
        Reports.FolderPickerWindow2 picker = new Reports.FolderPickerWindow2(p_Folder, p_Mask, p_MaskName, true);
        if (p_Owner != null && p_Owner.IsLoaded)
            picker.Owner = p_Owner;
        picker.ShowDialog();
        return picker.Tag as string ?? string.Empty;
    }

    public static string BrowseFile(Window p_Owner, string p_Folder) { return SelectFile(p_Owner, p_Folder); }

    /// <summary>Fájlnév választása mentésre a program mappájától (FolderPickerWindow, a cím az ablak címe); a választott fájl, üres, ha nem választottak</summary>
    public static string AskSavePath(Window p_Owner, string p_Title)
    {
        Reports.FolderPickerWindow picker = new Reports.FolderPickerWindow(System.AppContext.BaseDirectory) { Title = p_Title };
        if (p_Owner != null && p_Owner.IsLoaded)
            picker.Owner = p_Owner;
        picker.ShowDialog();
        return picker.Tag as string ?? string.Empty;
    }

    public static void SetText(System.Windows.Controls.RichTextBox p_Box, string p_Text, string p_Format) { Reports.MessageDialog.apf(p_Box, p_Text, p_Format); }
    public static string GetText(System.Windows.Controls.RichTextBox p_Box) { return Reports.MessageDialog.apf(p_Box); }
    /// <summary>Dátum választása a program naptárából (CalendarStyleControl) a dátummező dobozához (a doboz dátumától); a választott dátum szövege, üres, ha nem választottak</summary>
    public static string EditText(System.Windows.Controls.TextBox p_Box)
    {
        Formatter formatter = new Formatter();
        Reports.CalendarStyleControl style = new Reports.CalendarStyleControl();
        System.DateTime date = formatter.ParseDate(p_Box.Text);
        Window window = new Window { Content = style, SizeToContent = SizeToContent.WidthAndHeight, WindowStyle = WindowStyle.ToolWindow, Owner = Window.GetWindow(p_Box), WindowStartupLocation = WindowStartupLocation.CenterOwner };
        string chosen = string.Empty;
        style.Loaded += (sender, e) =>
        {
            System.Windows.Controls.Calendar calendar = (System.Windows.Controls.Calendar)style.Template.FindName(StringTable.Get(-371680539), style);
            if (date != System.DateTime.MinValue)
                calendar.DisplayDate = (calendar.SelectedDate = date).Value;
            calendar.SelectedDatesChanged += (source, change) =>
            {
                if (calendar.SelectedDate.HasValue)
                    chosen = formatter.FormatDate(calendar.SelectedDate.Value);
                window.Close();
            };
        };
        window.ShowDialog();
        return chosen;
    }

    public static bool ShowMessage(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return Show(p_Owner, p_Title, p_Message, p_Kind); }
    /// <summary>Kérdés: true, ha OK-val zárták</summary>
    public static bool Ask(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return Show(p_Owner, p_Title, p_Message, p_Kind); }
    public static bool Confirm(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return Show(p_Owner, p_Title, p_Message, p_Kind); }
}
