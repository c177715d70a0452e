using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace Reports
{
    /// <summary>
    /// Főkönyvi számlakarton: a lista kiválasztott cégének egy főkönyvi számlája egy időszakban (alapértelmezés a
    /// tárgyév), tételenként a halmozott egyenleggel, alatta a nyitó egyenleg, a forgalom és a záró egyenleg.
    /// </summary>
    public sealed partial class ReportWindow10 : BaseWindow
    {
        private readonly string company;
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly QueryService queryService = new QueryService();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private static readonly CultureInfo hungarian = new CultureInfo("hu-HU");

        public ReportWindow10(Window owner, string companyCode)
        {
            Owner = owner;
            company = companyCode ?? string.Empty;
            InitializeComponent();
            string name = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), company, StringTable.Get(-371555588), null);
            Title = localizer.Translate(StringTable.Get(-371400519)) + StringTable.Get(-371551719) + company + StringTable.Get(-371548964) + name;
            CompanyText.Text = company + StringTable.Get(-371548964) + name;
            List<AccountGroupRow> accounts = AccountGroups.Load(connection, company);
            AccountCombo.ItemsSource = accounts;
            if (accounts.Count > 0)
                AccountCombo.SelectedIndex = 0;
            string year = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            FromBox.Text = year + StringTable.Get(-371487681);
            ToBox.Text = year + StringTable.Get(-371484900);
            Show();
        }

        /// <summary>A választott számla kartonja az időszakra</summary>
        private void OnRunClick(object sender, RoutedEventArgs e)
        {
            AccountGroupRow account = AccountCombo.SelectedItem as AccountGroupRow;
            if (account == null)
            {
                TotalsText.Text = string.Format(localizer.Translate(StringTable.Get(-371467930)), string.Empty);
                return;
            }
            if (!LedgerPeriod.IsValid(FromBox.Text.Trim(), ToBox.Text.Trim()))
            {
                TotalsText.Text = localizer.Translate(StringTable.Get(-371400510));
                return;
            }
            AccountSheet sheet = AccountSheet.Build(connection, company, account.Account, FromBox.Text.Trim(), ToBox.Text.Trim());
            LineGrid.ItemsSource = sheet.Lines;
            TotalsText.Text = string.Format(hungarian, localizer.Translate(StringTable.Get(-371400520)), sheet.Opening, sheet.TotalDebit, sheet.TotalCredit, sheet.Closing);
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
