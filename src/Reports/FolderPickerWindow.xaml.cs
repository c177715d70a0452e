using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class FolderPickerWindow : Window
    {
        private string _path;
        private Localizer _localizer = new Localizer((string)Formatter.GetResource(StringTable.Get(-371555386)));
        public FolderPickerWindow(string path)
        {
            this.Owner = Application.Current.MainWindow;
            this.InitializeComponent();
            _path = path;                           // paraméter átvétele
            this.Tag = string.Empty;

            PathBox.Text = _path;                  // a textboxba beleírom az elérési útvonalat
            PathBox.LostFocus += PathBox_LostFocus;     // fókuszvesztéskor navtreefrissítés
            OkButton.Click += OkButton_Click;         // név felvétele
            DirectoryTree.SelectDriveByPath(_path);                                              // belső komponens elérési útvonalának rögzítése
            DirectoryTree.driveComboBox.SelectionChanged += DriveSelector_SelectionChanged;        // meghajtó választásakor frissítés
            FolderBrowser.FolderTree.MouseDoubleClick += FolderBrowser_MouseDoubleClick;         // dupla kattra azonnal tovább
            FileList.fileList.MouseDoubleClick += FileList_MouseDoubleClick;          // fájlra dupla kattintva a nevét átveszem
            RefreshViews();                                        // gui-alapállapot visszaléptetés
        }
        #region Saját eljárások, függvények
        /// <summary>
        /// TreeView-k alaphelyzetbe léptetése
        /// </summary>
        private void RefreshViews()
        {
            FolderBrowser.LoadPath(_path);
            FileList.LoadDirectory(_path, StringTable.Get(-371679335));
        }
        /// <summary>
        /// Baloldali treeviewban kell a felhasználónak rákattintania, ekkor ez triggereli a jobb oldali menüt.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FolderBrowser_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            string selected = FolderBrowser.GetSelectedPath();                                     // a választott elemet beleírnám az útvonalba
            string previous = _path;                                     // előző állapot megtartása visszaléptetéshez
            if (selected == StringTable.Get(-371679290))
            {
                _path = FolderBrowser.GetParentPath(_path);
            }
            else
            {
                _path = selected;
            }
            if (_path != string.Empty)
            {                                                                        // ha nem üres string
                PathBox.Text = _path;
                RefreshViews();                                                            // és rögtön navigálásra mehet
            }
            else
            {
                _path = previous;                                                       // vissza kell állítani a visszaléptetési értéket
            }
            FolderBrowser.StatusText.Text = string.Empty;
        }
        /// <summary>
        /// A mappa kiválasztásakor frissíti az útvonalat és a jobb oldali listát.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FolderBrowser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string selected = FolderBrowser.GetSelectedPath();
            if (selected == StringTable.Get(-371679290))
            {
                if (PathBox.Text != string.Empty)
                {                                                     // de a mező nem üres
                    selected = PathBox.Text;
                    if (selected.Substring(PathBox.Text.Length - 1, 1) == @"\")
                    {
                        selected = selected.Substring(0, selected.Length - 1);
                    }
                    _path = selected;
                }
            }
            else
            {
                _path = FolderBrowser.GetSelectedPath();
            }
            PathBox.Text = _path;
            FileList.LoadDirectory(_path, StringTable.Get(-371679335));
        }
        /// <summary>
        /// Meghajtó választásakor az útvonal a kiválasztott meghajtóra áll, és frissülnek a nézetek.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DriveSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _path = DirectoryTree.GetSelectedDrive();
            PathBox.Text = _path;
            RefreshViews();
        }
        /// <summary>
        /// A file nevét a jobb oldali listából veszi át, és beírja a fájlnév mezőbe
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string fileName = FileList.GetSelectedFileName();                // lemásolja a file elérési útját
                fileName = fileName.Substring(fileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);   // levágja az utolsó \ karaktertől
                FileNameBox.Text = fileName;                                      // bemásolja a mezőbe
            }
            catch { }
        }
        /// <summary>
        /// Ellenőrzi a könyvtárat és a filenevet, létező file esetén megerősítést kér,
        /// a tag tulajdonságot visszaadja a hívónak
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string fullPath = PathBox.Text;
                if (fullPath[fullPath.Length - 1] != '\\') fullPath = fullPath + @"\";
                if (ArchiveService.DirectoryExists(fullPath))
                {
                    if (FileNameBox.Text != string.Empty)
                    {
                        fullPath += FileNameBox.Text;
                        if (!ArchiveService.FileExists(fullPath))
                        {
                            Tag = fullPath;
                            Close();
                        }
                        else if (DialogHelper.Confirm(this, _localizer.Translate(StringTable.Get(-371679525)), _localizer.Translate(StringTable.Get(-371679561)) + " " + fullPath, MessageKind.Warning))
                        {
                            Tag = fullPath;
                            Close();
                        }
                    }
                    else DialogHelper.Show(this, _localizer.Translate(StringTable.Get(-371679525)), _localizer.Translate(StringTable.Get(-371679571)), MessageKind.Warning);
                }
                else DialogHelper.Show(this, _localizer.Translate(StringTable.Get(-371679525)), _localizer.Translate(StringTable.Get(-371679613)) + " " + fullPath, MessageKind.Warning);
            }
            catch { }
        }
        /// <summary>
        /// a textbox elhagyásakor triggereli a baloldali treeview frissítését.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PathBox_LostFocus(object sender, RoutedEventArgs e)
        {
            _path = PathBox.Text;
            RefreshViews();
        }
        #endregion
    }
}
