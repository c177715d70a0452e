using System.Windows;
using Microsoft.Win32;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Reports
{
    /// <summary>
    /// A program indítása: parancssor (adatbázis típus, adatbázis neve vagy fájlja), ennek hiányában a registry
    /// beállításai; a globális értékek beállítása, majd a főablak.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string type = StringTable.Get(-371565134), database = "fokonyv", server = StringTable.Get(-371474145), language = "hu";
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(StringTable.Get(-371484604)))
            {
                if (key != null)
                {
                    type = (string)key.GetValue(StringTable.Get(-371474225), (object)type);
                    database = (string)key.GetValue(StringTable.Get(-371474256), (object)database);
                    server = (string)key.GetValue(StringTable.Get(-371484644), (object)server);
                    language = (string)key.GetValue(StringTable.Get(-371555386), (object)language);
                }
            }
            if (e.Args.Length >= 2)
            {
                type = e.Args[0];
                database = e.Args[1];
            }
            Formatter.SetGlobal(StringTable.Get(-371474225), type);
            Formatter.SetGlobal(StringTable.Get(-371474256), database);
            Formatter.SetGlobal(StringTable.Get(-371484211), server);
            Formatter.SetGlobal(StringTable.Get(-371555386), language);

            MainWindow = new MainWindow2();
            MainWindow.Show();
        }
    }
}
