using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

/// <summary>
/// A főablak indulásának lépései: bejelentkezés, a felhasználó menüje és eszköztára, az induló menüpont.
/// </summary>
public sealed class StartupTasks
{
    readonly Window mainWindow;
    readonly QueryService queryService = new QueryService();

    public StartupTasks(Window p_MainWindow)
    {
        mainWindow = p_MainWindow;
    }

    /// <summary>
    /// Bejelentkezés (sikertelen bejelentkezésnél a program kilép), majd a felhasználó menüje és eszköztára
    /// </summary>
    public Task cjw()
    {
        Reports.LoginWindow login = new Reports.LoginWindow();
        if (login.ShowDialog() != true)
        {
            Application.Current.Shutdown();
            Environment.Exit(0);
        }

        string userCode = (string)Formatter.GetGlobal(StringTable.Get(-371586104));
        UserRecord user = new QueryService().LoadRecordDetails(null, userCode);
        Formatter.SetGlobal(StringTable.Get(-371484176), user.GetCheckRights());

        new MenuBuilder().BuildMenus(userCode, (Menu)Formatter.GetGlobal(StringTable.Get(-371484336)), (ToolBar)Formatter.GetGlobal(StringTable.Get(-371484349)));
        ((Image)Formatter.GetGlobal(StringTable.Get(-371484367))).Source = new BitmapImage(new Uri(StringTable.Get(-371507724), UriKind.Absolute));
        ((TextBlock)Formatter.GetGlobal(StringTable.Get(-371484244))).Text = userCode;
        string background = (string)Formatter.GetGlobal(StringTable.Get(-371484383));
        if (!string.IsNullOrEmpty(background))
            ((Grid)((TextBlock)Formatter.GetGlobal(StringTable.Get(-371484227))).Parent).Background = new System.Windows.Media.ImageBrush(new BitmapImage(new Uri(background, UriKind.Absolute)));
        return Task.CompletedTask;
    }

    /// <summary>Van-e induláskor megnyitandó menüpont (a beállításban a menüpont azonosítója)</summary>
    public Task<bool> ocq()
    {
        return Task.FromResult(queryService.SaveRecordFields(StringTable.Get(-371514788), null, null, null) != string.Empty);
    }

    /// <summary>A beállításban megadott menüpont futtatása</summary>
    public Task cjw(Window p_Window, string p_Setting)
    {
        int id = new Formatter().ToInt(queryService.SaveRecordFields(p_Setting, null, null, null));
        MenuBuilder.RunMenuAction((string)Formatter.GetGlobal(StringTable.Get(-371586104)), (List<MenuBuilder.MenuEntry>)Formatter.GetGlobal(StringTable.Get(-371508114)), id, (bool)Formatter.GetGlobal(StringTable.Get(-371484176)));
        p_Window.Activate();
        return Task.CompletedTask;
    }
}
