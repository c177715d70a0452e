using Microsoft.Win32;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using IO = System.IO;

namespace Reports
{
    public partial class FolderBrowserWindow : Window
    {
        string sMappa;

        public FolderBrowserWindow(string par)
        {
            InitializeComponent();

            if (par != string.Empty)
            {
                if (par == StringTable.Get(-371473507))
                {
                    sMappa = IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                }
                else
                {
                    sMappa = par;
                }
            }
            else
            {
                sMappa = IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            }

            Tag = string.Empty;

            pathBox.Text = sMappa;
            pathBox.LostFocus += TbxHelyMegad_LostFocus;
            okButton.Click += BtnMentes_Click;

            driveList.SelectDriveByPath(sMappa);
            folderTree.MengyitasFrissit(sMappa);

            folderTree.Mengyitas.MouseDoubleClick += BtnMentes_Click;
            driveList.driveComboBox.SelectionChanged += BtnMentes_Click;
        }

        private void BtnMentes_Click(object sender, RoutedEventArgs e)
        {
            Tag = folderTree.HitGetDirMeghajto();

            if (Tag == null || (string)Tag == string.Empty)
            {
                if (ArchiveService.bdh(pathBox.Text))
                {
                    Tag = pathBox.Text;
                }
                else
                {
                    Tag = string.Empty;
                }
            }

            Close();
        }

        private void TbxHelyMegad_LostFocus(object sender, RoutedEventArgs e)
        {
            sMappa = pathBox.Text;

            folderTree.MengyitasFrissit(sMappa);
        }

        private void BtnMentes_Click(object sender, MouseButtonEventArgs e)
        {
            string megnevezes = folderTree.HitGetDirMeghajto();

            if (megnevezes == "..")
            {
                sMappa = folderTree.MegyFelMappa(sMappa);
            }
            else
            {
                sMappa = megnevezes;
            }

            folderTree.cxgTmp.Text = string.Empty;
            pathBox.Text = sMappa;
            folderTree.MengyitasFrissit(sMappa);
        }

        private void BtnMentes_Click(object sender, SelectionChangedEventArgs e)
        {
            sMappa = driveList.GetSelectedDrive();
            pathBox.Text = sMappa;
            folderTree.MengyitasFrissit(sMappa);
        }
    }
}
