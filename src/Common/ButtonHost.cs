using System.Windows.Controls;

/// <summary>
/// Súgógomb-tartó a beállítási lapokon: egyetlen gomb, amelyre az ablak a súgó (névjegy) ablakot köti.
/// </summary>
public class ButtonHost : UserControl
{
    /// <summary>A súgó gomb</summary>
    public readonly Button InnerButton = new Button { Content = "?", MinWidth = 30, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };

    /// <summary>A súgó gomb (más néven)</summary>
    public Button gmc => InnerButton;

    /// <summary>A súgó gomb (más néven; a szerkesztési jog engedélyezi)</summary>
    public Button gmd => InnerButton;

    public ButtonHost()
    {
        Content = InnerButton;
    }
}
