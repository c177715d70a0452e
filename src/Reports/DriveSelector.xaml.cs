using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Controls;
using Fokonyv;

namespace Reports
{
    /// <summary>
    /// Interaction logic for DriveSelector.xaml
    /// </summary>
    public sealed partial class DriveSelector : UserControl
    {
        private string[] drives;
        private ObservableCollection<ThumbnailItem> driveItems = new ObservableCollection<ThumbnailItem>();

        // Konstruktor
        public DriveSelector()
        {
            InitializeComponent();
            try
            {
                // Meghajtók feltérképezése
                drives = Directory.GetLogicalDrives();
                foreach (string drive in drives)
                {
                    driveItems.Add(new ThumbnailItem { Name = drive });
                }
                driveComboBox.ItemsSource = driveItems;
            }
            catch(Exception ex)
            {
                MessageDialog.apf(System.Windows.Application.Current.MainWindow, string.Empty, ex.Message, MessageKind.H_Hiba);
            }
        }

        public void SelectDriveByPath(string path)
        {
            if (path.Length > 0)
            {
                // Végigmegy a meghajtó neveken, és megvizsgálja, hogy melyik meghajtó megnevezés azonos van bent az Útvonalban.
                // A hibái lehetnek ha 2 meghajtó névben azonos a kezdete pl.: C:\, C:\Data, ahol az Útvonal a C:\Data
                for (int i = 0; i < drives.Length; i++)
                {
                    if (drives[i].Length <= path.Length)
                    {
                        if (drives[i].ToLower() == path.Substring(0, drives[i].Length).ToLower())
                        {
                            driveComboBox.SelectedIndex = i;
                            break;
                        }
                    }
                    else
                    {
                        // Alapértelmezetten kiválasztjuk az első meghajtót, mert nem sikerült az útvonalat kategorizálni
                        driveComboBox.SelectedIndex = 0;
                        break;
                    }
                }
                if (driveComboBox.SelectedIndex < 0)
                {
                    // Alapértelmezetten kiválasztjuk az első meghajtót, mert nem sikerült az útvonalat kategorizálni
                    driveComboBox.SelectedIndex = 0;
                }
            }
            else
            {
                // Alapértelmezetten kiválasztjuk az első meghajtót, mert nem sikerült az útvonalat kategorizálni
                driveComboBox.SelectedIndex = 0;
            }
        }

        public string GetSelectedDrive()
        {
            return drives[driveComboBox.SelectedIndex];
        }
    }
}
