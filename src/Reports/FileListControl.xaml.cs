/*
 * Lists the files of one directory that match a mask, showing name, padded size, formatted
 * creation and write times, and the associated icon. LoadDirectory clears and refills the files
 * collection and binds it to fileList. The search box and the column headers then work on the
 * default collection view of that same collection, so filtering and sorting apply to whatever was
 * loaded last. GetSelectedFileName reads back the chosen file's name, or an empty string when
 * nothing is selected.
 */
using Shared;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Reports
{
    public sealed partial class FileListControl : UserControl
    {
        #region Adatszerkezet felépítése 

        // Nézet
        CollectionView filterView;
        /// <summary>
        /// Holds the last loaded path, with the table suffix appended when it does not end in a
        /// backslash. The file scan itself uses the path argument as given.
        /// </summary>
        private string directoryPath = String.Empty;

        #region Fájllista panel osztályok
        ObservableCollection<FileItem> files = new ObservableCollection<FileItem>();
        #endregion

        #endregion
        // Növekvő(true)/csökkenő(false)
        bool ascending = true;

        // Konstruktor
        public FileListControl(){InitializeComponent();}

        // Szűrés a szó alapján
        private bool FilterItem(object item)
        {
            // Minden megjelenítése, ha nincs megadva szűrési feltétel
            if (string.IsNullOrEmpty(searchBox.Text))
                return true;

            // Szűrés a kiválasztott szó alapján
            FileItem file = item as FileItem;
            // Case-insensitive substring match; for example, "rep" matches "Report.txt".
            bool matches = file.Name.IndexOf(searchBox.Text, StringComparison.OrdinalIgnoreCase) >= 0;
            // Side effect: each tested item's Checked flag follows the match. With an empty search
            // box the method returns before this line, so Checked keeps its last value.
            file.Checked = matches;
            return matches;
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The filter is hooked up once, on the first text change, and needs
            // fileList.ItemsSource to have been set by LoadDirectory. Because LoadDirectory
            // refills the same collection, the same view and filter stay in force after a reload.
            if (filterView == null)
            {
                filterView = (CollectionView)CollectionViewSource.GetDefaultView(fileList.ItemsSource);
                filterView.Filter = new Predicate<object>(FilterItem);
            }

            // Refresh runs FilterItem again over every item.
            CollectionViewSource.GetDefaultView(fileList.ItemsSource).Refresh();
        }

        /// <summary>
        /// Az úszó Panel feltöltése a fájllistával
        /// </summary>
        /// <param name="path">A megjelenítendő fájlok helyét tartalmazza</param>
        /// <param name="mask">A megjelenítendő fájlok maszkja</param>
        public void LoadDirectory(string path, string mask)
        {
            // Every exception is swallowed. If one occurs after ItemsSource was cleared, the list
            // stays empty until the next successful load.
            try
            {
                Formatter formatter = new Formatter();
                
                directoryPath = path;
                // An empty path leaves the current list untouched.
                if (directoryPath != string.Empty)
                {
                    if (directoryPath[directoryPath.Length - 1] != '\\')
                        directoryPath += StringTable.Get(-371499483);

                    // Detaches the list while the collection is cleared and refilled; it is
                    // reattached after the loop.
                    fileList.ItemsSource = null;

                    if (files == null)
                        files = new ObservableCollection<FileItem>();
                    else
                        files.Clear();
                    DirectoryInfo directory = new DirectoryInfo(path);

                    // mask is a GetFiles wildcard pattern, and only matching files are added.
                    foreach (FileInfo file in directory.GetFiles(mask))
                    {
                        Icon icon;
                        // An icon is extracted only when the path has at least two characters and
                        // its first two differ from the table value. Otherwise the item gets no
                        // icon.
                        if (path.Length >= 2 && path.Substring(0, 2) != StringTable.Get(-371681801))
                            icon = Icon.ExtractAssociatedIcon(file.FullName);
                        else
                            icon = null;

                        // Size is stored as text right-aligned in 14 characters; for example, 1024
                        // becomes ten spaces followed by 1024. The icon handle is converted to a
                        // WPF BitmapSource.
                        files.Add(new FileItem { Name       = file.Name,
                                                 Size       = file.Length.ToString().PadLeft(14, ' '),
                                                 Create     = formatter.nxn(file.CreationTime),
                                                 Modify = formatter.nxn(file.LastWriteTime),
                                                 Icon       = icon != null ? System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()) : null
                        });
                    }
                    fileList.ItemsSource = files;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// A fájllistán kiválasztott fájl nevének visszaadása
        /// </summary>
        public string GetSelectedFileName()
        {
            if (fileList.SelectedIndex != -1)
                return ((FileItem)fileList.SelectedItem).Name;
            else
                return string.Empty;
        }

        /// <summary>
        /// A fájllista elemeinek rendezése a fejlécfeliratra kattintva.
        /// </summary>
        private void ColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // Column captions are localized, so each click translates the known captions again to
            // find which column was hit.
            Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
            // Ki lett-e választva valamelyik oszlop fejlécfelirata
            GridViewColumnHeader columnHeader = e.OriginalSource as GridViewColumnHeader;
            // Clicks on a header area that has no column are ignored.
            if (columnHeader == null || columnHeader.Column == null)
                return;
            string header = columnHeader.Column.Header.ToString();
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(fileList.ItemsSource);
            // Direction flips on every click, before the column is identified. The first click
            // therefore sorts descending, and switching to another column also flips direction.
            ascending = !ascending;

            // Only one sort key is kept at a time. An unrecognized header leaves the view
            // unsorted.
            view.SortDescriptions.Clear();
            // Név
            if (header == localizer.Translate(StringTable.Get(-371681796)))
                view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371681813), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            // Méret
            else if (header == localizer.Translate(StringTable.Get(-371681826)))
                view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371681855), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            // Létrehozás
            else if (header == localizer.Translate(StringTable.Get(-371681868)))
                view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371681874), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            // Módosítás
            else if (header == localizer.Translate(StringTable.Get(-371681901)))
                view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371681907), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        }
    }
}
