using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Reports
{
    /// <summary>
    /// A program beállításainak átvétele fájlból (SettingsImport): a fájl (a beállítások listájának tagolt szöveges
    /// exportja) választása a dokumentumok mappájából, a beállítások listája, és az átvétel a kapott jogok szerint.
    /// A menü konstruktorával nyílik (felhasználó, jogok, első, második, menüazonosító); a hívó mutatja meg.
    /// </summary>
    public class ImportWindow : BaseWindow
    {
        readonly string rights;
        readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        readonly TextBox pathBox = new TextBox { IsReadOnly = true, Margin = new Thickness(6) };
        readonly ListView rowList = new ListView { Margin = new Thickness(6, 0, 6, 0) };
        readonly Button importButton = new Button { MinWidth = 80, Margin = new Thickness(6), HorizontalAlignment = HorizontalAlignment.Right, IsEnabled = false };
        List<string[]> rows = new List<string[]>();

        public ImportWindow(string p_User, string p_Rights, string p_First, string p_Second, int p_Menu)
        {
            rights = p_Rights ?? string.Empty;
            Title = localizer.Translate(StringTable.Get(-371400522));
            importButton.Content = localizer.Translate(StringTable.Get(-371400521));
            Width = 720;
            Height = 480;
            Button browse = new Button { Content = "...", MinWidth = 30, Margin = new Thickness(0, 6, 6, 6) };
            browse.Click += (sender, e) => Browse();
            importButton.Click += (sender, e) => Import();
            GridView view = new GridView();
            string[] headers = { localizer.Translate(StringTable.Get(-371563225)), localizer.Translate(StringTable.Get(-371571962)), localizer.Translate(StringTable.Get(-371563242)), localizer.Translate(StringTable.Get(-371563381)) };
            for (int i = 0; i < headers.Length; i++)
                view.Columns.Add(new GridViewColumn { Header = headers[i], DisplayMemberBinding = new Binding("[" + i + "]") });
            rowList.View = view;
            DockPanel top = new DockPanel();
            DockPanel.SetDock(browse, Dock.Right);
            top.Children.Add(browse);
            top.Children.Add(pathBox);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(top, Dock.Top);
            DockPanel.SetDock(importButton, Dock.Bottom);
            panel.Children.Add(top);
            panel.Children.Add(importButton);
            panel.Children.Add(rowList);
            Content = panel;
        }

        /// <summary>A fájl választása és beolvasása; az átvétel gombja, ha van beállítás és a jogok engednek valamit</summary>
        void Browse()
        {
            string path = DialogHelper.SelectFile(this, new QueryService().SaveRecordFields(StringTable.Get(-371679715)));
            if (path == string.Empty)
                return;
            try
            {
                rows = SettingsImport.Read(File.ReadAllText(path, BufferedFile.TextEncoding));
            }
            catch (System.Exception ex) when (ex is IOException || ex is System.UnauthorizedAccessException)
            {
                DialogHelper.Show(this, Title, ex.Message, MessageKind.Error);
                return;
            }
            pathBox.Text = path;
            rowList.ItemsSource = rows;
            importButton.IsEnabled = rows.Count > 0 && rights.Length > 1 && (rights[0] == 'I' || rights[1] == 'I');
        }

        /// <summary>Az átvétel; sikernél az átvett sorok száma, hibánál az adatbázis hibája</summary>
        void Import()
        {
            Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
            int count = SettingsImport.Apply(connection, rows, rights);
            if (count < 0)
                DialogHelper.Show(this, Title, connection.LastError, MessageKind.Error);
            else
            {
                DialogHelper.Show(this, Title, string.Format(localizer.Translate(StringTable.Get(-371400523)), count), MessageKind.Information);
                Close();
            }
        }
    }
}
