using System.Windows.Controls;

namespace Reports
{
    /// <summary>
    /// Az adatbeviteli ablakok állapotsora: egy sor, amelyben a mezők ellenőrzése üzen.
    /// </summary>
    public class StatusPanel : UserControl
    {
        /// <summary>Az üzenet szövege</summary>
        public readonly TextBlock MessageText = new TextBlock { Foreground = System.Windows.Media.Brushes.Red, TextWrapping = System.Windows.TextWrapping.Wrap };

        public StatusPanel()
        {
            Content = MessageText;
        }

        public TextBlock MessageBlock { get { return MessageText; } }
    }
}
