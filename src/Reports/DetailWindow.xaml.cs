using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Windows;

namespace Reports
{
    /// <summary>
    /// Egy könyvelési tétel részletei, csak olvasásra: a lista kiválasztott sorának tétele (cég T001_01, tételszám
    /// T001_03, csoport T001_04) minden sora, alatta a tartozik és a követel összege. A ConfigurationWindow nyitja
    /// meg azokra a tételekre, amelyeknek nincs szerkesztő ablaka, és a lista megtekintő üzemmódjában.
    /// </summary>
    public sealed partial class DetailWindow : BaseWindow
    {
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private static readonly CultureInfo hungarian = new CultureInfo("hu-HU");

        public DetailWindow(ReportRequest p_Request)
        {
            Owner = p_Request.HostWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            InitializeComponent();
            string batch = p_Request.GetField(StringTable.Get(-371551618));
            Title = p_Request.GetTitle() + StringTable.Get(-371551719) + p_Request.GetField(StringTable.Get(-371548998)) + " " + batch + " " + p_Request.GetField(StringTable.Get(-371551604));
            List<DbDataRecord> lines = LedgerBatch.Load(connection, p_Request.GetField(StringTable.Get(-371548998)), batch, p_Request.GetField(StringTable.Get(-371551604)));
            LineGrid.ItemsSource = lines;
            double debit = 0d, credit = 0d;
            foreach (DbDataRecord line in lines)
            {
                debit += Number(line["T001_06"]);
                credit += Number(line["T001_07"]);
            }
            TotalsText.Text = "Tartozik: " + debit.ToString("N2", hungarian) + "   Követel: " + credit.ToString("N2", hungarian);
            Show();
        }

        private static double Number(object p_Value)
        {
            double value;
            return double.TryParse(Shared.MyQuery.AsText(p_Value), NumberStyles.Any, CultureInfo.InvariantCulture, out value) ? value : 0d;
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
