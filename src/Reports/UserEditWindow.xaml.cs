/*
 * Edits one user record together with a list of per-item rights in a WPF window. The constructor
 * calls LoadUser, which fills the text boxes, fills the database combo through LoadDatabases, and
 * builds _lst from a rights query that falls back to a second query when the first has no row. The
 * browse handlers update the folder boxes, and choosing a data folder reloads the database list.
 * ApplyRights copies five checkbox states onto every item in _lst. Save checks the inputs and
 * then, in one transaction, updates or inserts the user row, runs a statement for the user id, and
 * inserts one rights row per item before it commits or rolls back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Reflection.Emit;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace Reports
{
    /// <summary>
    /// Interaction logic for UserEditWindow.xaml
    /// </summary>
    public sealed partial class UserEditWindow : BaseWindow
    {
        #region Változók

        /// <summary>
        /// Both values come from global settings; the connection is cast directly and used for
        /// every query and the transaction in Save.
        /// </summary>
        private readonly Localizer          _tr = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly Shared.MyConnect  _sv = (Shared.MyConnect ) Formatter.GetGlobal(StringTable.Get(-371555370));

        private string                  _userId;
        /// <summary>
        /// Loaded in LoadUser; LoadDatabases reads its database name to pick the combo selection.
        /// </summary>
        private UserRecord              _fel;
        /// <summary>
        /// Subdirectory list bound to folderComboBox; its positions match the combo's
        /// SelectedIndex.
        /// </summary>
        private List<ListItem>          _dtbs;
        /// <summary>
        /// Save sets IsChanged on it and calls Reload after a successful commit.
        /// </summary>
        private ReportRequest           _win;   // A felhasználók listáját tartalmazó ablak
        private Formatter               _fn   = new Formatter();
        private QueryService            _queries = new QueryService();
        /// <summary>
        /// Bound to resultsList; ApplyRights changes the items in place and Save writes one rights
        /// row per item.
        /// </summary>
        private ObservableCollection<ExportOptions>  _lst = new ObservableCollection<ExportOptions>();
        #endregion

        #region Konstruktorok

        /// <summary>
        /// Bejövő paraméterek:
        /// request: A felhasználók listáját tartalmazó ablak
        /// userId: Felhasználó azonosítója
        /// </summary>
        public UserEditWindow(ReportRequest  request, string userId)
        {
            InitializeComponent();
            _win = request;
            _userId = userId;
            // LoadUser writes into named controls, so it runs after InitializeComponent.
            LoadUser();
        }
        #endregion

        #region Metódusok

        /// <summary>
        /// Az ablak elemeinek inicializálása
        /// </summary>
        private void LoadUser()
        {
            this.Title  += StringTable.Get(-371551719) + _userId;
            _fel         = _queries.LoadRecordDetails(null, _userId);
            displayNameBox.Text    = _fel.GetDisplayName();
            userIdBox.Text    = _fel.GetUserId();
            // The stored password is decrypted and shown in upper case, and the confirm box starts
            // empty. Save compares the two boxes, so a non-empty password cannot be saved until
            // the user types it again into the confirm box.
            passwordBox.Password = Formatter.Decrypt(_fel.GetPassword()).ToUpper();
            confirmPasswordBox.Password = string.Empty;

            homeFolderBox.Text  = _fel.GetHomeFolder();
            exportFolderBox.Text   = _fel.GetExportFolder();
            dataFolderBox.Text  = _fel.GetDataFolder();

            // Passing 1 asks LoadDatabases to select the user's own database instead of the first
            // entry.
            LoadDatabases((string)Formatter.GetGlobal(StringTable.Get(-371514317)),1);

            // Jogosultságok
            string    sql = StringTable.Get(-371514336);
            string    sql2 = StringTable.Get(-371513411);
            List<QueryParameter> prms1 = new List<QueryParameter>();
            QueryParameter userParam = new QueryParameter();
            userParam.SetName(StringTable.Get(-371562637));
            userParam.SetValue(_userId);
            prms1.Add(userParam);
            // When the user-specific query has no row, it is freed and the second SQL runs with an
            // empty parameter list.
            Shared.MyQuery qry = _sv.AddQuery(sql, prms1, true);
            if (!qry.Status)
            {
                qry.FreeQuery();
                prms1.Clear();
                qry = _sv.AddQuery(sql2, prms1, true);
            }
            while (qry.Status)
            {
                // Only rows whose user column equals this user id or is empty are kept, which also
                // filters rows from the fallback query.
                if (qry.FieldGet(StringTable.Get(-371562637)) == _userId || qry.FieldGet(StringTable.Get(-371562637)) == string.Empty)
                {
                    ExportOptions item = new ExportOptions();
                    item.SourcePath(qry.FieldGet(StringTable.Get(-371512333)));
                    item.OutputPath = qry.FieldGet(StringTable.Get(-371561695));
                    item.Prefix(qry.FieldGet(StringTable.Get(-371513485)));
                    item.Pattern = qry.FieldGet(StringTable.Get(-371561666));
                    // An empty comment column is replaced by an id built from the source and
                    // prefix columns through BuildAccountId.
                    item.Comment = qry.FieldGet(StringTable.Get(-371562624)) == string.Empty
                        ? BuildAccountId(qry.FieldGet(StringTable.Get(-371512333)), qry.FieldGet(StringTable.Get(-371513485)))
                        : qry.FieldGet(StringTable.Get(-371562624));
                    // The five flags come from one five-character string, one position per flag,
                    // each compared to the same marker value. Any other string length sets all
                    // five flags to false. Save writes the same format back.
                    item.IsEnabled = qry.FieldGet(StringTable.Get(-371562706)).Length == 5 && qry.FieldGet(StringTable.Get(-371562706)).Substring(0, 1) == StringTable.Get(-371548322);
                    item.IsHidden = qry.FieldGet(StringTable.Get(-371562706)).Length == 5 && qry.FieldGet(StringTable.Get(-371562706)).Substring(1, 1) == StringTable.Get(-371548322);
                    item.IsReadOnly = qry.FieldGet(StringTable.Get(-371562706)).Length == 5 && qry.FieldGet(StringTable.Get(-371562706)).Substring(2, 1) == StringTable.Get(-371548322);
                    item.IsRecursive = qry.FieldGet(StringTable.Get(-371562706)).Length == 5 && qry.FieldGet(StringTable.Get(-371562706)).Substring(3, 1) == StringTable.Get(-371548322);
                    item.IsVerbose = qry.FieldGet(StringTable.Get(-371562706)).Length == 5 && qry.FieldGet(StringTable.Get(-371562706)).Substring(4, 1) == StringTable.Get(-371548322);
                    _lst.Add(item);
                }
                qry.Skip();
            }
            qry.FreeQuery();

            // The list is bound after it is fully loaded.
            resultsList.ItemsSource = _lst;
        }
        #region String feltöltő segédfüggvények

        /// <summary>
        /// Levágja az első paraméter záró nulláit, hozzáfűzi a másodikat, és 10 karakterre egészíti ki nullákkal (pl.: 1100, 12 => 1112000000)
        /// </summary>
        private string BuildAccountId(string prefix, string suffix)
        {
            // Trailing zeros are counted back from the end of the prefix. For example, "2000" and
            // "5" give "25", padded to "2500000000". An all-zero prefix such as "000" with "7"
            // gives "7000000000". PadRight never shortens a result longer than 10 characters.
            int length = prefix.Length;

            while (length > 0 && prefix[length - 1] == '0')
                length--;

            return (prefix.Substring(0, length) + suffix).PadRight(10, '0');
        }

        /// <summary>
        /// Bejövő paraméterek:
        /// path: Elérési út, amelynek szülőkönyvtárában az adatbázisok vannak
        /// selection: 0-az első elem legyen kiválasztva, egyébként a felhasználó adatbázisa
        /// </summary>
        private void LoadDatabases(string path, int selection)
        {
            // Ha utolsó karakter \ akkor töröljük le
            if (path[path.Length - 1] == '\\')
            {
                // The trailing backslash is removed so that the LastIndexOf call below finds the
                // parent separator. For example, X\Y\ becomes X\Y. The path must not be empty,
                // because reading its last character would throw.
                path = path.Substring(0, path.Length - 1);
            }

            // Csak szülő elérési út kell
            int sepIndex = path.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            // X\Y becomes X; a path with no separator is kept as it is.
            if (sepIndex >= 0)
                path = path.Substring(0, sepIndex);

            _dtbs = _queries.ListSubdirectories(path);
            folderComboBox.ItemsSource = _dtbs;
            // With a non-zero selection, the index of the user's database in the list is looked
            // up. SelectedIndex is set only when the list is longer than that index; otherwise the
            // combo keeps its current selection.
            if (selection != 0)
                selection = _fn.FindIndex(_fel.GetDatabase(), _dtbs, MatchMode.Exact);
            if (_dtbs.Count > selection)
                folderComboBox.SelectedIndex = selection;
        }
        #endregion

        #region Gombok eseménykezelői

        /// <summary>
        /// Az első elérési út tallózása
        /// </summary>
        private void BrowseHomeFolder(object sender, RoutedEventArgs e)
        {
            // An empty result from Browse leaves the box unchanged.
            string path = MessageDialog.Browse(this, homeFolderBox.Text);
            if (path != string.Empty)
            {
                homeFolderBox.Text = path;
            }
        }

        /// <summary>
        /// A második elérési út tallózása
        /// </summary>
        private void BrowseExportFolder(object sender, RoutedEventArgs e)
        {
            string path = MessageDialog.Browse(this, exportFolderBox.Text);
            if (path != string.Empty)
            {
                exportFolderBox.Text = path;
            }
        }

        /// <summary>
        /// Az adatok elérési útjának tallózása, majd az adatbázisok újraolvasása
        /// </summary>
        private void BrowseDataFolder(object sender, RoutedEventArgs e)
        {
            string path = MessageDialog.Browse(this, dataFolderBox.Text);
            if (path != string.Empty)
            {
                dataFolderBox.Text = path;
                // The database list is reloaded from the new folder's parent, and the first entry
                // is selected when the list has any.
                LoadDatabases(path, 0);
            }
        }

        /// <summary>
        /// Beállítjuk a jogosultságot
        /// </summary>
        private void ApplyRights(object sender, RoutedEventArgs e)
        {
            // Every item gets the same five values, which replaces any per-item differences loaded
            // from the database.
            foreach(ExportOptions b in _lst)
            {
                b.IsEnabled = readCheck.IsChecked == true;
                b.IsHidden = writeCheck.IsChecked == true;
                b.IsReadOnly = deleteCheck.IsChecked == true;
                b.IsRecursive = printCheck.IsChecked == true;
                b.IsVerbose = adminCheck.IsChecked == true;
            }
            // Refresh re-reads the bound items so the list shows the new flag values.
            resultsList.Items.Refresh();
        }
        #endregion
        #region Mentés

        /// <summary>
        /// A felhasználó adatainak és jogosultságainak mentése
        /// </summary>
        private void Save(object sender, RoutedEventArgs e)
        {
            // A user id is required, and the two password boxes must match without regard to case.
            if (userIdBox.Text != string.Empty)
            {
                if (passwordBox.Password.ToUpper() == confirmPasswordBox.Password.ToUpper())
                {
                    // The password is stored encrypted in upper case, which matches the
                    // upper-casing applied when it is shown in LoadUser.
                    string t = Formatter.Encrypt(passwordBox.Password.ToUpper());
                    string t1 = StringTable.Get(-371561897);

                    //Gets Transaction Begin
                    List<QueryParameter> prms2 = new List<QueryParameter>();
                    QueryParameter idParam = new QueryParameter();
                    idParam.SetName(StringTable.Get(-371561946));
                    idParam.SetValue(userIdBox.Text);
                    prms2.Add(idParam);
                    // Every statement from here to Commit or Rollback uses this transaction id.
                    QueryOptions txnId = _sv.BeginTransaction();
                    Shared.MyQuery qry2 = _sv.AddQuery(txnId, t1, prms2, true);
                    // Whether the lookup by user id returned a row decides between Update and
                    // Insert below.
                    bool sor = qry2.Status;

                    // Field info is cleared so that only the columns set after this call are
                    // written.
                    qry2.ClearFieldsInfo();

                    qry2.FieldPut(StringTable.Get(-371561943), t, true);
                    qry2.FieldPut(StringTable.Get(-371561960), displayNameBox.Text, true);
                    qry2.FieldPut(StringTable.Get(-371563027), exportFolderBox.Text, true);
                    qry2.FieldPut(StringTable.Get(-371563133), homeFolderBox.Text, true);
                    var tdz = (ListItem)folderComboBox.SelectedItem;
                    // The database column is written only when a combo item is selected.
                    if (tdz != null)
                    {
                        qry2.FieldPut(StringTable.Get(-371563150), (tdz as ListItem).Desc, true);
                    }
                    qry2.FieldPut(StringTable.Get(-371563163), dataFolderBox.Text, true);

                    int res2;
                    if (sor)
                        res2 = qry2.Update(StringTable.Get(-371476899), StringTable.Get(-371513502), prms2, txnId);
                    else
                    {
                        // Only an insert sets the id column; an update finds the row through the
                        // same parameter list.
                        qry2.FieldPut(StringTable.Get(-371561946), userIdBox.Text);
                        res2 = qry2.Insert(StringTable.Get(-371476899), txnId);
                    }

                    // The rights rows are rewritten only after the user row has been written.
                    if (qry2.Status && res2 >= 0)
                    {
                        string       sql3 = StringTable.Get(-371514222);
                        string       sql4 = StringTable.Get(-371513505);
                        string        s40;
                        prms2.Clear();
                        QueryParameter userParam = new QueryParameter();
                        userParam.SetName(StringTable.Get(-371562637));
                        userParam.SetValue(userIdBox.Text);
                        prms2.Add(userParam);
                        // The statement runs for the user id before the rights rows are inserted;
                        // a negative result skips all the inserts.
                        res2 = _sv.Execute(sql3, prms2, txnId);
                        if (res2 >= 0)
                        {
                            prms2.Clear();
                            Shared.MyQuery qry = _sv.AddQuery(txnId, sql4, prms2, true);

                            foreach (ExportOptions g in _lst)
                            {
                                // Each item's flags become a five-character string in the same
                                // position order LoadUser reads. For example, enabled and
                                // read-only set give marker, other, marker, other, other.
                                s40 = g.IsEnabled ? StringTable.Get(-371548322) : StringTable.Get(-371548330);
                                s40 += g.IsHidden ? StringTable.Get(-371548322) : StringTable.Get(-371548330);
                                s40 += g.IsReadOnly ? StringTable.Get(-371548322) : StringTable.Get(-371548330);
                                s40 += g.IsRecursive ? StringTable.Get(-371548322) : StringTable.Get(-371548330);
                                s40 += g.IsVerbose ? StringTable.Get(-371548322) : StringTable.Get(-371548330);

                                qry.ClearFieldsInfo();
                                qry.FieldPut(StringTable.Get(-371562624), g.Comment);
                                qry.FieldPut(StringTable.Get(-371562637), userIdBox.Text);
                                qry.FieldPut(StringTable.Get(-371562706), s40);
                                qry.FieldPut(StringTable.Get(-371562735), g.Pattern);
                                res2 = qry.Insert(StringTable.Get(-371476927), txnId);
                                // The loop stops at the first failed insert, and the negative
                                // result leads to a rollback below.
                                if (res2 < 0) break;
                            }

                            qry.FreeQuery();
                        }
                    }
                    qry2.FreeQuery();
                    // On success the transaction is committed, the list window is marked changed
                    // and reloaded, and this window closes.
                    if (res2 >= 0)
                    {
                        //Commits Transaction.
                        _sv.Commit(txnId);
                        _win.IsChanged = true;
                        _win.Reload();
                        this.Close();
                    }
                    else
                        _sv.Rollback(txnId);
                }
                else
                    MessageDialog.ShowMessage(this, _tr.Translate(StringTable.Get(-371548216)), _tr.Translate(StringTable.Get(-371513555)), MessageKind.Information);
            }
            else
                MessageDialog.ShowMessage(this, _tr.Translate(StringTable.Get(-371548216)), _tr.Translate(StringTable.Get(-371513571)), MessageKind.Information);
        }
        #endregion
        #endregion
    }
}
