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
        public ListBox folderTree { get { return FolderTree; } }
        public TextBlock pathBox { get { return StatusText; } }

        /// <summary>A mappa alkönyvtárainak betöltése</summary>
        public void LoadPath(string p_Path)
        {
            path = p_Path;
            FolderTree.Items.Clear();
            string error;
            foreach (string item in FolderList.Read(path, out error))
                FolderTree.Items.Add(item);
            StatusText.Text = error;
        }

        public void MengyitasFrissit(string p_Path) { LoadPath(p_Path); }
        public void LoadFolder(string p_Path) { LoadPath(p_Path); }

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
            return FolderList.Parent(p_Path);
        }

        public string MegyFelMappa(string p_Path) { return GetParentPath(p_Path); }
    }
}
