using System.Windows;
using System.Windows.Controls;

namespace Reports
{
    /// <summary>
    /// Súgó (névjegy) ablak: a téma nyelvi kulcsának szövegét mutatja a felhasználó nyelvén, görgethetően.
    /// A második paraméter: az ablak a többi fölött marad-e.
    /// </summary>
    public class AboutWindow : BaseWindow
    {
        public AboutWindow(string p_Topic, bool p_Topmost)
        {
            Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
            Title = localizer.Translate(StringTable.Get(-371400524));
            Topmost = p_Topmost;
            Width = 520;
            Height = 400;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Button close = new Button { Content = localizer.Translate(StringTable.Get(-371400525)), MinWidth = 80, Margin = new Thickness(6), HorizontalAlignment = HorizontalAlignment.Right, IsCancel = true };
            close.Click += (sender, e) => Close();
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(close, Dock.Bottom);
            panel.Children.Add(close);
            panel.Children.Add(new TextBox { Text = localizer.Translate(p_Topic), IsReadOnly = true, TextWrapping = TextWrapping.Wrap, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Margin = new Thickness(6) });
            Content = panel;
        }
    }
}
