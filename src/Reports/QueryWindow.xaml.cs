/*
 * A WPF window that centres itself on the primary screen, builds a CalculationContext with three
 * keyboard shortcuts and a result view, then shows itself. SaveRecord and ShowPreview act on that
 * context only while a global boolean flag is true. SaveRecord asks for confirmation, then runs
 * two parameterized statements in one transaction on the global connection. ShowPreview copies the
 * current values of the fields named in the context's dcf list into dce and opens an edit window
 * with the first one.
 */
using Shared;
using System.Collections.Generic;
using System.Data.Common;
using System.Windows;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class QueryWindow : BaseWindow
    {
        private string above;
        private string below;
        private string cs_a;
        private int cs_q;
        private CalculationContext bc;
        private BaseWindow baseform;
        /// <summary>
        /// Field initializers run before the constructor body, so the shared connection is already
        /// set when SetupLayout passes it to the context.
        /// </summary>
        private MyConnect db = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly Localizer langdb = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        public QueryWindow(string above, string below, string cs_a, string cs_b, int cs_q)
        {
            InitializeComponent();
            baseform = this;
            base.Owner = Application.Current.MainWindow;
            this.above = above;
            this.below = below;
            this.cs_a = cs_a;
            this.cs_q = cs_q;
            // Layout and context are built before Show, so the title, position and shortcuts exist
            // when the window first appears.
            SetupLayout();
            Show();
        }
        public void SetupLayout()
        {
            Title = langdb.Translate(StringTable.Get(-371514113));
            // This centres on the primary screen using the window's current Width: for example, a
            // screen 1920 wide and a Width of 800 give Left = (1920 - 800) / 2 = 560.
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
            // buttons configuration
            List<ShortcutEntry> key2funcvals = new List<ShortcutEntry> {
                new ShortcutEntry { Text = StringTable.Get(-371470666), Button = runButton, Key = Key.Return},
                new ShortcutEntry { Text = StringTable.Get(-371582528), Button = null, Key = Key.F3},
                new ShortcutEntry { Text = StringTable.Get(-371479082), Button = null, Key = Key.Escape}
            };
            this.bc = new CalculationContext(this, db, (string)Formatter.GetGlobal(StringTable.Get(-371586104)), below, cs_a, resultView, false, key2funcvals);
            // dcf holds the single field name whose value ShowPreview reads, and dce starts empty
            // until a preview fills it.
            this.bc.dcf = new List<string>();
            this.bc.dcf.Add(StringTable.Get(-371561946));
            this.bc.dcm = null;
            this.bc.dce = new List<FieldValue>();

        }
        public static object ReadColumnValue(DbDataRecord dr, CalculationContext bc)
        {
            int index = ColumnIndexer.obh(StringTable.Get(-371514141));
            // A lookup result of -1 means no matching column, so null is returned instead of
            // indexing dej.
            if (index == -1)
            {
                return null;
            }
            else
            {
                return bc.dej[index].bcm;
            }
        }
        public static string SaveRecord(CalculationContext bc)
        {
            // When the global flag is false, nothing is prompted or executed and only the empty
            // string is returned.
            if ((bool)Formatter.GetGlobal(StringTable.Get(-371484176)))
            {
                Localizer _langdb = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386))); ;
                string tablename = bc.GetValue(StringTable.Get(-371561960));
                // If the user declines, no statement runs and no transaction is opened.
                if (DialogHelper.Show(bc.Window, _langdb.Translate(StringTable.Get(-371489227)), string.Format(_langdb.Translate(StringTable.Get(-371514158)), tablename), MessageKind.Question))
                {
                    // update data table
                    string KIND = bc.GetValue(StringTable.Get(-371561946));
                    string true_sql = StringTable.Get(-371514175);
                    string false_sql = StringTable.Get(-371514222);
                    string sql;
                    List<QueryParameter> sqlParams;
                    MyConnect connect;
                    DbTransaction transaction;
                    int i_rows;
                    sqlParams = new List<QueryParameter>();
                    QueryParameter kindParam = new QueryParameter();
                    kindParam.SetName(StringTable.Get(-371561946));
                    kindParam.SetValue(KIND);
                    sqlParams.Add(kindParam);
                    connect = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
                    // Both statements share this transaction so they are committed or rolled back
                    // together.
                    transaction = connect.BeginTransaction();
                    sql = true_sql;
                    i_rows = connect.Execute(sql, sqlParams, transaction);
                    // A row count of zero still counts as success, and only a negative count skips
                    // the second statement.
                    if (i_rows >= 0)
                    {
                        sqlParams.Clear();
                        QueryParameter otherParam = new QueryParameter();
                        otherParam.SetName(StringTable.Get(-371562637));
                        otherParam.SetValue(KIND);
                        sqlParams.Add(otherParam);
                        sql = false_sql;
                        i_rows = connect.Execute(sql, sqlParams, transaction);
                    }
                    // i_rows holds the second statement's count if it ran, or else the first's
                    // negative count, so either failure leads to rollback.
                    if (i_rows >= 0)
                    {
                        connect.Commit(transaction);
                        // Saved and Refresh are reached only after a successful commit.
                        bc.Saved = true;
                        bc.Refresh();
                    }
                    else
                    {
                        connect.Rollback(transaction);
                    }
                }
            }
            return string.Empty;
        }
        public static string ShowPreview(CalculationContext bc)
        {
            if ((bool)Formatter.GetGlobal(StringTable.Get(-371484176)))
            {
                // clear selection
                bc.dce.Clear();
                foreach (string checkBoxName in bc.dcf)
                {
                    FieldValue r0 = new FieldValue();
                    r0.SetField(checkBoxName);
                    r0.SetValue(bc.GetValue(checkBoxName));
                    bc.dce.Add(r0);
                }
                try
                {
                    // With dcf set up as in SetupLayout there is exactly one entry, so dce[0] is
                    // that field's current value.
                    UserEditWindow editWindow = new UserEditWindow(bc, bc.dce[0].chy()) { Owner = bc.Window, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                    editWindow.Show();
                }
                catch { }
            }
            return string.Empty;
        }
    }
}
