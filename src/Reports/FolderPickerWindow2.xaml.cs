/*
 * Lets the user browse drives and folders and pick a file, handing the choice back through the
 * window's Tag. currentPath is the shared state. Drive changes, folder double-clicks and edits in
 * the path box each update it and then call RefreshView, which reloads the folder tree and the
 * file list. The file list is filtered by the combo's selected value. Tag starts as an empty
 * string and is set only when a file is confirmed, so a caller reading Tag after the window closes
 * sees an empty string unless a file was chosen.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class FolderPickerWindow2 : Window
    {
        private Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private List<ListItem> items = new List<ListItem>();
        private string currentPath;
        private bool returnFullPath;

        public FolderPickerWindow2(string path, string item = "", string description = "", bool fullPath = false)
        {
            InitializeComponent();
            currentPath = path;
            returnFullPath = fullPath;
            // The first combo entry is a fixed default filter whose description is localized.
            items.Add(new ListItem() { Item = StringTable.Get(-371679335), Desc = localizer.Translate(StringTable.Get(-371679345)) });
            // A caller entry is added only for a non-empty description. SelectedIndex is then set
            // to Count - 1, so the caller's entry becomes the initial filter when it exists: two
            // entries select index 1, and one entry selects index 0.
            if (description != string.Empty)
            {
                items.Add(new ListItem() { Item = item, Desc = description });
            }
            this.Tag = string.Empty;
            ItemCombo.ItemsSource = items;
            ItemCombo.SelectedIndex = items.Count - 1;
            // Handlers are attached after ItemsSource, SelectedIndex and the drive selection are
            // set, so that setup raises no handler calls. The single RefreshView at the end does
            // the first load.
            ItemCombo.SelectionChanged += OnFilterChanged;
            PathBox.Text = currentPath;
            PathBox.LostFocus += OnPathLostFocus;
            OkButton.Click += OnOkClick;
            DriveList.SelectDriveByPath(currentPath);
            DriveList.driveComboBox.SelectionChanged += OnDriveChanged;
            FolderTree.folderTree.MouseDoubleClick += OnFolderDoubleClick;
            FileList.fileList.MouseDoubleClick += OnFileDoubleClick;
            RefreshView();
        }

        private void OnFilterChanged(object b, SelectionChangedEventArgs e)
        {
            FileList.LoadDirectory(currentPath, (string)ItemCombo.SelectedValue);
        }

        private void RefreshView()
        {
            FolderTree.LoadFolder(currentPath);
            FileList.LoadDirectory(currentPath, (string)ItemCombo.SelectedValue);
        }

        private void OnFolderDoubleClick(object b, MouseButtonEventArgs e)
        {
            string s = FolderTree.GetSelectedPath();
            string x = currentPath;
            // When the selected tree entry equals this fixed string, the path moves to the parent
            // of currentPath instead of into the entry.
            if (s == StringTable.Get(-371679290))
            {
                currentPath = FolderTree.GetParentPath(currentPath);
            }
            else
            {
                currentPath = s;
            }
            // If the new path comes back empty, the previous path saved in x is restored and
            // nothing reloads, so currentPath is never left empty by a double-click.
            if (currentPath != string.Empty)
            {
                PathBox.Text = currentPath;
                RefreshView();
            }
            else
            {
                currentPath = x;
            }
            FolderTree.pathBox.Text = string.Empty;
        }

        /// <summary>
        /// For the fixed tree entry, the path is taken from the path box, dropping its last
        /// character when that character equals a fixed string: a 10-character text keeps its first
        /// 9. The file list then reloads with the default filter, not the combo's selection.
        /// </summary>
        private void OnFolderSelectionChanged(object b, SelectionChangedEventArgs e)
        {
            string s = FolderTree.GetSelectedPath();
            if (s == StringTable.Get(-371679290))
            {
                if (PathBox.Text != string.Empty)
                {
                    s = PathBox.Text;
                    if (s.Substring(PathBox.Text.Length - 1, 1) == StringTable.Get(-371499483))
                    {
                        s = s.Substring(0, s.Length - 1);
                    }
                    currentPath = s;
                }
            }
            else
            {
                currentPath = s;
            }
            PathBox.Text = currentPath;
            FileList.LoadDirectory(currentPath, StringTable.Get(-371679335));
        }

        private void OnDriveChanged(object b, SelectionChangedEventArgs e)
        {
            currentPath = DriveList.GetSelectedDrive();
            PathBox.Text = currentPath;
            RefreshView();
        }

        private void OnFileDoubleClick(object b, MouseButtonEventArgs e)
        {
            // With fullPath set, Tag gets the folder joined with the file name. Otherwise it gets
            // only the file name. OnOkClick does the same.
            if (returnFullPath == true)
            {
                this.Tag = System.IO.Path.Combine(currentPath, FileList.GetSelectedFileName());
            }
            else
            {
                this.Tag = FileList.GetSelectedFileName();
            }
            this.Close();
        }

        private void OnOkClick(object b, RoutedEventArgs e)
        {
            if (returnFullPath == true)
            {
                this.Tag = System.IO.Path.Combine(currentPath, FileList.GetSelectedFileName());
            }
            else
            {
                this.Tag = FileList.GetSelectedFileName();
            }
            this.Close();
        }

        private void OnPathLostFocus(object b, RoutedEventArgs e)
        {
            // Whatever text is in the box is taken as the new path without checks, and both views
            // reload from it.
            currentPath = PathBox.Text;
            RefreshView();
        }
    }
}
