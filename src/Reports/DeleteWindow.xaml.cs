using System.Windows;

namespace Reports
{
    /// <summary>
    /// A lista kiválasztott cégének könyvelési tételeit (T001) törli egy időszakra (alapértelmezés a tárgyév),
    /// egy naplóra vagy minden naplóra: előbb megmutatja, hány tétel törlődik, és megerősítést kér.
    /// </summary>
    public sealed partial class DeleteWindow : BaseWindow
    {
        private readonly string company;
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly QueryService queryService = new QueryService();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        public DeleteWindow(Window owner, string companyCode)
        {
            Owner = owner;
            company = companyCode ?? string.Empty;
            InitializeComponent();
            string name = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), company, StringTable.Get(-371555588), null);
            Title = localizer.Translate(StringTable.Get(-371400509)) + StringTable.Get(-371551719) + company + StringTable.Get(-371548964) + name;
            CompanyText.Text = company + StringTable.Get(-371548964) + name;
            string year = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            FromBox.Text = year + StringTable.Get(-371487681);
            ToBox.Text = year + StringTable.Get(-371484900);
            Show();
        }

        /// <summary>A törlendő tételek száma (-1: hibás időszak vagy sikertelen lekérdezés, ezt az állapotsor mondja)</summary>
        private int CountLines()
        {
            if (!LedgerPeriod.IsValid(FromBox.Text.Trim(), ToBox.Text.Trim()))
            {
                StatusText.Text = localizer.Translate(StringTable.Get(-371400510));
                return -1;
            }
            int count = LedgerDeletion.Count(connection, company, FromBox.Text.Trim(), ToBox.Text.Trim(), JournalBox.Text.Trim());
            StatusText.Text = count < 0 ? connection.LastError : string.Format(localizer.Translate(StringTable.Get(-371400511)), count);
            return count;
        }

        private void OnCountClick(object sender, RoutedEventArgs e)
        {
            CountLines();
        }

        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            int count = CountLines();
            if (count < 0)
                return;
            if (count == 0)
            {
                StatusText.Text = localizer.Translate(StringTable.Get(-371541195));
                return;
            }
            if (!DialogHelper.Show(this, Title, string.Format(localizer.Translate(StringTable.Get(-371400512)), count), MessageKind.Question))
                return;
            int deleted = LedgerDeletion.Delete(connection, company, FromBox.Text.Trim(), ToBox.Text.Trim(), JournalBox.Text.Trim());
            StatusText.Text = deleted < 0 ? localizer.Translate(StringTable.Get(-371400513)) : string.Format(localizer.Translate(StringTable.Get(-371400514)), deleted);
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
