using System.Collections.Generic;
using System.Windows;

namespace Reports
{
    /// <summary>
    /// Csoportszerkesztő: a lista kiválasztott cégének (a lista átadott értéke, ddz) főkönyvi számlái a
    /// csoportjukkal (besorolásukkal, SZAMLATUKOR_05: vevő, szállító, pénztár ...), amely itt soronként átírható és
    /// egyszerre menthető. Menteni a módosítási joggal (a jogok második betűje I) lehet.
    /// </summary>
    public sealed partial class GroupEditorWindow : BaseWindow
    {
        private readonly ReportRequest request;
        private readonly string company;
        private readonly List<AccountGroupRow> rows;
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));

        public GroupEditorWindow(ReportRequest p_Request)
        {
            request = p_Request;
            company = request.ddz;
            InitializeComponent();
            string name = new QueryService().BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), company, StringTable.Get(-371555588), null);
            Title = "Számlák csoportjai" + StringTable.Get(-371551719) + company + " " + name;
            KindColumn.ItemsSource = AccountGroups.Kinds();
            SaveButton.IsEnabled = request.ddy.Length > 1 && request.ddy[1] == 'I';
            AccountGrid.IsReadOnly = !SaveButton.IsEnabled;
            rows = AccountGroups.Load(connection, company);
            AccountGrid.ItemsSource = rows;
            StatusText.Text = rows.Count == 0 ? "A cégnek nincsenek főkönyvi számlái" : string.Empty;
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
                StatusText.Text = "A mentés nem sikerült, a változások visszavonva";
                return;
            }
            StatusText.Text = saved + " számla csoportja mentve";
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
