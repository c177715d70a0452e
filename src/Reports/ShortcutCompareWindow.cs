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
            Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
            Title = string.Format(localizer.Translate(StringTable.Get(-371400501)), summary.Company, summary.CashDesk, summary.Name);
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            Grid grid = new Grid { Margin = new Thickness(10) };
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new GridLength(160) });
            string[,] lines =
            {
                { localizer.Translate(StringTable.Get(-371461919)), summary.CashDesk + StringTable.Get(-371548964) + summary.Name },
                { localizer.Translate(StringTable.Get(-371488726)), summary.Account },
                { localizer.Translate(StringTable.Get(-371581280)), formatter.FormatDisplay(summary.Opening, 2) },
                { string.Format(localizer.Translate(StringTable.Get(-371400502)), summary.Documents), formatter.FormatDisplay(summary.Receipts, 2) },
                { localizer.Translate(StringTable.Get(-371400503)), formatter.FormatDisplay(summary.Payments, 2) },
                { localizer.Translate(StringTable.Get(-371400504)), formatter.FormatDisplay(summary.Closing, 2) },
                { localizer.Translate(StringTable.Get(-371400505)), formatter.FormatDisplay(summary.LedgerBalance, 2) },
                { localizer.Translate(StringTable.Get(-371400506)), formatter.FormatDisplay(summary.Difference, 2) }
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
            Button close = new Button { Content = localizer.Translate(StringTable.Get(-371400507)), MinWidth = 80, Margin = new Thickness(0, 10, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, IsCancel = true, IsDefault = true };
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
