using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Reports
{
    /// <summary>
    /// Pénztár havi összesítése: egy cég egy pénztárának bizonylatai hónaponként összevonva (bevételek, kiadások,
    /// a hónap végi egyenleg a nyitó egyenlegtől), az első sorban a nyitó, az utolsóban az összesen sor.
    /// A pénztárbizonylatok panelje nyitja a kiválasztott bizonylat cégével és pénztárával.
    /// </summary>
    public class ShortcutMergeWindow : BaseWindow
    {
        public ShortcutMergeWindow(Window p_Owner, string p_Company, string p_CashDesk)
        {
            Owner = p_Owner;
            CashDeskSummary summary = CashDeskSummary.Read(p_Company, p_CashDesk);
            Formatter formatter = new Formatter();
            Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
            Title = string.Format(localizer.Translate(StringTable.Get(-371400508)), summary.Company, summary.CashDesk, summary.Name);
            Width = 560;
            Height = 460;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var rows = new List<string[]> { new[] { localizer.Translate(StringTable.Get(-371581280)), string.Empty, string.Empty, formatter.FormatDisplay(summary.Opening, 2) } };
            foreach (CashDeskSummary.Month month in summary.Months)
                rows.Add(new[] { month.Name, formatter.FormatDisplay(month.Receipts, 2), formatter.FormatDisplay(month.Payments, 2), formatter.FormatDisplay(month.Closing, 2) });
            rows.Add(new[] { localizer.Translate(StringTable.Get(-371581263)), formatter.FormatDisplay(summary.Receipts, 2), formatter.FormatDisplay(summary.Payments, 2), formatter.FormatDisplay(summary.Closing, 2) });

            DataGrid grid = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, CanUserAddRows = false, HeadersVisibility = DataGridHeadersVisibility.Column, Margin = new Thickness(6) };
            string[] headers = { localizer.Translate(StringTable.Get(-371512377)), localizer.Translate(StringTable.Get(-371562014)), localizer.Translate(StringTable.Get(-371562029)), localizer.Translate(StringTable.Get(-371581151)) };
            for (int i = 0; i < headers.Length; i++)
            {
                Style right = new Style(typeof(TextBlock));
                right.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, i == 0 ? TextAlignment.Left : TextAlignment.Right));
                grid.Columns.Add(new DataGridTextColumn { Header = headers[i], Binding = new Binding("[" + i + "]"), ElementStyle = right, Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            }
            grid.ItemsSource = rows;

            Button close = new Button { Content = localizer.Translate(StringTable.Get(-371400507)), MinWidth = 80, Margin = new Thickness(6), HorizontalAlignment = HorizontalAlignment.Right, IsCancel = true };
            close.Click += (sender, e) => Close();
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(close, Dock.Bottom);
            panel.Children.Add(close);
            panel.Children.Add(grid);
            Content = panel;
            Show();
        }
    }
}
