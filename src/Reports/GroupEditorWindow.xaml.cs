using System.Collections.Generic;
using System.Windows;

namespace Reports
{
    /// <summary>
    /// Csoportszerkesztő: a lista kiválasztott cégének (a lista átadott értéke, Argument) főkönyvi számlái a
    /// csoportjukkal (besorolásukkal, SZAMLATUKOR_05: vevő, szállító, pénztár ...), amely itt soronként átírható és
    /// egyszerre menthető. Menteni a módosítási joggal (a jogok második betűje I) lehet.
    /// </summary>
    public sealed partial class GroupEditorWindow : BaseWindow
    {
        private readonly ReportRequest request;
        private readonly string company;
        private readonly List<AccountGroupRow> rows;
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        public GroupEditorWindow(ReportRequest p_Request)
        {
            request = p_Request;
            company = request.Argument;
            InitializeComponent();
            string name = new QueryService().BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), company, StringTable.Get(-371555588), null);
            Title = localizer.Translate(StringTable.Get(-371400515)) + StringTable.Get(-371551719) + company + StringTable.Get(-371548964) + name;
            KindColumn.ItemsSource = AccountGroups.Kinds();
            SaveButton.IsEnabled = request.ddy.Length > 1 && request.ddy[1] == 'I';
            AccountGrid.IsReadOnly = !SaveButton.IsEnabled;
            rows = AccountGroups.Load(connection, company);
            AccountGrid.ItemsSource = rows;
            StatusText.Text = rows.Count == 0 ? localizer.Translate(StringTable.Get(-371400516)) : string.Empty;
        }

        /// <summary>A megváltozott csoportok mentése, majd a lista újratöltése</summary>
        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            AccountGrid.CommitEdit();
            AccountGrid.CommitEdit();
            int saved = AccountGroups.Save(connection, company, rows);
            request.Saved = saved >= 0;
            if (saved < 0)
            {
                StatusText.Text = localizer.Translate(StringTable.Get(-371400517));
                return;
            }
            StatusText.Text = string.Format(localizer.Translate(StringTable.Get(-371400518)), saved);
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
