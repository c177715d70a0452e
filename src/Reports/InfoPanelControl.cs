using System.Windows.Controls;

namespace Reports
{
    /// <summary>
    /// Megjegyzés panel az adatbeviteli ablakokon: formázott szöveg (RTF), amelyet a rekorddal együtt mentenek.
    /// </summary>
    public class InfoPanelControl : UserControl
    {
        /// <summary>A megjegyzés szövege</summary>
        public readonly RichTextBox fbg = new RichTextBox { MinHeight = 60 };
        public RichTextBox Editor { get { return fbg; } }

        public InfoPanelControl()
        {
            Content = fbg;
        }
    }
}
