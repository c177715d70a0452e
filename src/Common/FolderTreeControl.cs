using System;
using System.IO;
using System.Windows.Controls;

namespace Reports
{
    /// <summary>
    /// A mappaválasztók mappalistája: a megnyitott mappa alkönyvtárai (elöl a szülőmappa ".." sora),
    /// alatta egy állapotsor, amelyben a mappa olvasásának hibája jelenik meg.
    /// </summary>
    public class FolderTreeControl : UserControl
    {
        /// <summary>A mappák listája</summary>
        public readonly ListBox FolderTree = new ListBox();
        /// <summary>Állapotsor</summary>
        public readonly TextBlock StatusText = new TextBlock();
        string path = string.Empty;

        public FolderTreeControl()
        {
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(StatusText, Dock.Bottom);
            panel.Children.Add(StatusText);
            panel.Children.Add(FolderTree);
            Content = panel;
        }

        public ListBox Mengyitas { get { return FolderTree; } }
        public TextBlock cxgTmp { get { return StatusText; } }

        /// <summary>A mappa alkönyvtárainak betöltése</summary>
        public void LoadPath(string p_Path)
        {
            path = p_Path;
            FolderTree.Items.Clear();
            StatusText.Text = string.Empty;
            try
            {
                if (GetParentPath(path) != string.Empty)
                    FolderTree.Items.Add(StringTable.Get(-371679290));
                foreach (string directory in Directory.GetDirectories(path))
                    FolderTree.Items.Add(Path.GetFileName(directory));
            }
            catch (Exception ex)
            {
                StatusText.Text = ex.Message;
            }
        }

        public void MengyitasFrissit(string p_Path) { LoadPath(p_Path); }

        /// <summary>A kijelölt mappa teljes útvonala; a szülőmappa sora ".."-ként jön vissza, üres, ha nincs kijelölés</summary>
        public string GetSelectedPath()
        {
            string name = FolderTree.SelectedItem as string;
            if (name == null)
                return string.Empty;
            return name == StringTable.Get(-371679290) ? name : Path.Combine(path, name);
        }

        public string HitGetDirMeghajto() { return GetSelectedPath(); }

        /// <summary>A mappa szülőmappája; a meghajtó gyökerénél üres</summary>
        public string GetParentPath(string p_Path)
        {
            DirectoryInfo parent = p_Path == string.Empty ? null : new DirectoryInfo(p_Path).Parent;
            return parent == null ? string.Empty : parent.FullName;
        }

        public string MegyFelMappa(string p_Path) { return GetParentPath(p_Path); }
    }
}
