using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Reports
{
    /// <summary>
    /// Pénztár egyeztetése: egy cég egy pénztárának záró egyenlege a pénztárbizonylatai szerint (nyitó egyenleg +
    /// bevételek - kiadások) összevetve a pénztár főkönyvi számlájának tárgyévi egyenlegével, és az eltérés.
    /// A pénztárbizonylatok panelje nyitja a kiválasztott bizonylat cégével és pénztárával.
    /// </summary>
    public class ShortcutCompareWindow : BaseWindow
    {
        public ShortcutCompareWindow(Window p_Owner, string p_Company, string p_CashDesk)
        {
            Owner = p_Owner;
            CashDeskSummary summary = CashDeskSummary.Read(p_Company, p_CashDesk);
            Formatter formatter = new Formatter();
            Title = "Pénztár egyeztetése - " + summary.Company + " / " + summary.CashDesk + " " + summary.Name;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            Grid grid = new Grid { Margin = new Thickness(10) };
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new GridLength(160) });
            string[,] lines =
            {
                { "Pénztár", summary.CashDesk + " " + summary.Name },
                { "Főkönyvi számla", summary.Account },
                { "Nyitó egyenleg", formatter.FormatDisplay(summary.Opening, 2) },
                { "Bevételek (" + summary.Documents + " bizonylat)", formatter.FormatDisplay(summary.Receipts, 2) },
                { "Kiadások", formatter.FormatDisplay(summary.Payments, 2) },
                { "Záró egyenleg a bizonylatok szerint", formatter.FormatDisplay(summary.Closing, 2) },
                { "A főkönyvi számla egyenlege", formatter.FormatDisplay(summary.LedgerBalance, 2) },
                { "Eltérés", formatter.FormatDisplay(summary.Difference, 2) }
            };
            for (int i = 0; i < lines.GetLength(0); i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                TextBlock label = new TextBlock { Text = lines[i, 0], Margin = new Thickness(0, 2, 12, 2) };
                TextBlock value = new TextBlock { Text = lines[i, 1], Margin = new Thickness(0, 2, 0, 2), TextAlignment = i < 2 ? TextAlignment.Left : TextAlignment.Right };
                if (i == lines.GetLength(0) - 1)
                {
                    label.FontWeight = value.FontWeight = FontWeights.Bold;
                    if (summary.Difference != 0)
                        value.Foreground = Brushes.Red;
                }
                Grid.SetRow(label, i);
                Grid.SetRow(value, i);
                Grid.SetColumn(value, 1);
                grid.Children.Add(label);
                grid.Children.Add(value);
            }
            Button close = new Button { Content = "Bezárás", MinWidth = 80, Margin = new Thickness(0, 10, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, IsCancel = true, IsDefault = true };
            close.Click += (sender, e) => Close();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(close, lines.GetLength(0));
            Grid.SetColumnSpan(close, 2);
            grid.Children.Add(close);
            Content = grid;
            Show();
        }
    }
}
