using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Reports
{
    /// <summary>
    /// A főablak előnézete a felhasználónak, ahogy a Rendszerbeállítások ablak beállítja: a főablak címszövege és
    /// leírása a felhasználó képmappájának alapképén (a képmappák mappája + a felhasználó képmappája + alap.jpg).
    /// A menü konstruktorával nyílik (felhasználó, jogok, első, második, menüazonosító), és megmutatja magát.
    /// </summary>
    public class PreviewWindow2 : BaseWindow
    {
        public PreviewWindow2(string p_User, string p_Rights, string p_First, string p_Second, int p_Menu)
        {
            QueryService queries = new QueryService();
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Title = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386))).Translate(StringTable.Get(-371400526));
            Width = 800;
            Height = 500;
            StackPanel texts = new StackPanel { Margin = new Thickness(24) };
            texts.Children.Add(new TextBlock { Text = queries.SaveRecordFields(StringTable.Get(-371679694)), FontSize = 28, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap });
            texts.Children.Add(new TextBlock { Text = queries.SaveRecordFields(StringTable.Get(-371679705)), FontSize = 16, TextWrapping = TextWrapping.Wrap });
            Grid grid = new Grid();
            grid.Children.Add(texts);
            string folder = (string)Formatter.GetGlobal(StringTable.Get(-371514317)) ?? string.Empty;
            folder = folder.TrimEnd(Path.DirectorySeparatorChar);
            string image = folder.LastIndexOf(Path.DirectorySeparatorChar) < 0 ? string.Empty
                : Path.Combine(folder.Substring(0, folder.LastIndexOf(Path.DirectorySeparatorChar)), queries.LoadRecordDetails(null, p_User).GetDatabase(), StringTable.Get(-371500572));
            if (File.Exists(image))
                grid.Background = new ImageBrush(new BitmapImage(new Uri(image))) { Stretch = Stretch.UniformToFill };
            Content = grid;
            Show();
        }
    }
}
