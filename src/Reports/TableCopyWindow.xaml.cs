/*
 * Lets the user copy selected tables from a second data source into the program's main connection.
 * Each table's header rows, line rows, an info value and a counter are copied. The user picks one
 * of two connection kinds in ActionComboBox: the first uses a folder path, the second a server,
 * database name, user and password. InitializeSettings and the selection handler pre-fill these
 * from stored settings, with the year moved back by one. LoadTables lists the source's tables into
 * the shared items collection, and CopyTables then calls CopyTable for each checked item, which
 * does its deletes and inserts in one transaction on the main connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    using Shared;

    public sealed partial class TableCopyWindow : BaseWindow
    {
        /// <summary>
        /// Translator built from a global value; every dialog text and combo box label in this
        /// window goes through it.
        /// </summary>
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        /// <summary>
        /// Main connection from the global store. LoadTables asks it which items already exist, and
        /// CopyTable deletes and writes all target rows through it, while the source is a separate
        /// MyConnect built from the dialog fields each time.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        /// <summary>
        /// Reads the stored values the code treats as year, database name, database type, server
        /// and user, each through SaveRecordFields with three null arguments.
        /// </summary>
        private readonly QueryService queryService = new QueryService();
        /// <summary>
        /// Rows bound to TableList: LoadTables refills it, the three check buttons change its
        /// Checked flags, and CopyTables copies the rows whose flag is set.
        /// </summary>
        private ObservableCollection<SelectableItem> items = new ObservableCollection<SelectableItem>();
        private readonly Formatter formatter = new Formatter();
        private readonly string itemCode;
        private readonly string itemName;
        private readonly string itemDescription;
        private readonly int itemKind;

        /// <summary>
        /// Stores the arguments, builds the controls, fills them from settings and shows the window
        /// modelessly with the main window as owner. InitializeComponent has to run before
        /// InitializeSettings, which writes into the named controls and may call LoadTables.
        /// </summary>
        public TableCopyWindow(string code, string name, string description, string extra, int kind)
        {
            this.Owner = Application.Current.MainWindow;
            this.itemCode = code;
            this.itemName = name;
            this.itemDescription = description;
            this.itemKind = kind;
            this.InitializeComponent();
            this.InitializeSettings();
            this.Show();
        }

        /// <summary>
        /// Fills the action list with two options and pre-selects the one whose key matches the
        /// stored database type, then pre-fills the fields for that mode.
        /// </summary>
        private void InitializeSettings()
        {
            string year = this.queryService.SaveRecordFields(StringTable.Get(-371555379), (string)null, (string)null, (string)null);
            string databaseName = this.queryService.SaveRecordFields(StringTable.Get(-371480896), (string)null, (string)null, (string)null);
            string databaseType = this.queryService.SaveRecordFields(StringTable.Get(-371480907), (string)null, (string)null, (string)null);
            List<ListItem> list = new List<ListItem>()
            {
                new ListItem() { Item = StringTable.Get(-371480318), Desc = this.localizer.Translate(StringTable.Get(-371480329)) },
                new ListItem() { Item = StringTable.Get(-371565134), Desc = this.localizer.Translate(StringTable.Get(-371480355)) }
            };
            this.ActionComboBox.ItemsSource = (IEnumerable)list;
            // Index 0 when the type equals the first option's key, 1 for any other value,
            // including an empty one.
            this.ActionComboBox.SelectedIndex = !(databaseType == StringTable.Get(-371480318)) ? 1 : 0;
            if (databaseType != StringTable.Get(-371480318))
            {
                // Suggests the previous year's database: every occurrence of the year text in the
                // stored name is replaced with year minus one as rendered by FormatValue, e.g.
                // year 15 and name ACC15 give ACC14 if FormatValue(14, 0) yields 14.
                this.DatabaseBox.Text = databaseName.Replace(year, this.formatter.FormatValue(this.formatter.ToInt(year) - 1, 0));
                // Server and user come straight from settings; the password box is never
                // pre-filled.
                this.ServerBox.Text = this.queryService.SaveRecordFields(StringTable.Get(-371480922), (string)null, (string)null, (string)null);
                this.UserNameBox.Text = this.queryService.SaveRecordFields(StringTable.Get(-371480938), (string)null, (string)null, (string)null);
            }
            else
            {
                // The suggested folder sits next to the running executable, named from a prefix,
                // year minus one and a suffix. Only this mode loads the table list right away; in
                // server mode the list is filled when the load button is pressed.
                this.FolderPathBox.Text = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), StringTable.Get(-371480933) + this.formatter.FormatValue(this.formatter.ToInt(year) - 1, 0) + StringTable.Get(-371480950));
                this.LoadTables();
            }
        }

        /// <summary>
        /// Enables the folder controls only for the first option's key, and the server, database,
        /// user and password controls for the second option's key or a third key. It then fills
        /// whichever of those boxes are still empty with the same suggestions as
        /// InitializeSettings, so text already typed survives switching back and forth.
        /// </summary>
        private void ActionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListItem selectedItem = (ListItem)this.ActionComboBox.SelectedItem;
            // Chained assignment: one comparison result goes to both IsEnabled properties.
            this.BrowseButton.IsEnabled = this.FolderPathBox.IsEnabled = selectedItem.Item == StringTable.Get(-371480318);
            bool serverEnabled;
            this.DatabaseBox.IsEnabled = serverEnabled = this.ServerBox.IsEnabled = selectedItem.Item == StringTable.Get(-371565134) || selectedItem.Item == StringTable.Get(-371480414);
            this.PasswordInput.IsEnabled = this.UserNameBox.IsEnabled = serverEnabled;
            string year = this.queryService.SaveRecordFields(StringTable.Get(-371555379), (string)null, (string)null, (string)null);
            if (selectedItem.Item == StringTable.Get(-371480318))
            {
                // Returns early once the folder box has text, so a path picked by hand is kept.
                if (!(this.FolderPathBox.Text == string.Empty))
                    return;
                this.FolderPathBox.Text = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), StringTable.Get(-371480933) + this.formatter.FormatValue(this.formatter.ToInt(year) - 1, 0) + StringTable.Get(-371480950));
            }
            else
            {
                string databaseName = this.queryService.SaveRecordFields(StringTable.Get(-371480896), (string)null, (string)null, (string)null);
                // Database and server are filled independently; the early return below only
                // affects the user name.
                if (this.DatabaseBox.Text == string.Empty)
                    this.DatabaseBox.Text = databaseName.Replace(year, this.formatter.FormatValue(this.formatter.ToInt(year) - 1, 0));
                if (this.ServerBox.Text == string.Empty)
                    this.ServerBox.Text = this.queryService.SaveRecordFields(StringTable.Get(-371480922), (string)null, (string)null, (string)null);
                if (!(this.UserNameBox.Text == string.Empty))
                    return;
                this.UserNameBox.Text = this.queryService.SaveRecordFields(StringTable.Get(-371480938), (string)null, (string)null, (string)null);
            }
        }

        /// <summary>
        /// Opens a folder picker through DialogHelper.apg, starting in the executable's directory.
        /// A null or empty result means nothing was picked and the current path stays.
        /// </summary>
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            string folder = DialogHelper.apg((Window)this, System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName));
            if (folder == null || folder == string.Empty)
                return;
            this.FolderPathBox.Text = folder;
        }

        /// <summary>
        /// Applies one CheckMode to every item: Invert flips each flag on its own, so a mixed
        /// selection becomes its reverse, while Check and Uncheck set all flags alike. Any other
        /// mode leaves the flags as they are.
        /// </summary>
        public void SetAllChecked(ListView list, ObservableCollection<SelectableItem> tables, CheckMode mode)
        {
            foreach (SelectableItem item in tables)
            {
                if (mode == CheckMode.Invert)
                    item.Checked = !item.Checked;
                else if (mode == CheckMode.Check)
                    item.Checked = true;
                else if (mode == CheckMode.Uncheck)
                    item.Checked = false;
            }
            // Makes the ListView re-read its rows so the changed flags are shown.
            list.Items.Refresh();
        }

        private void ToggleAllButton_Click(object sender, RoutedEventArgs e) => this.SetAllChecked(this.TableList, this.items, CheckMode.Invert);

        private void CheckAllButton_Click(object sender, RoutedEventArgs e) => this.SetAllChecked(this.TableList, this.items, CheckMode.Check);

        private void UncheckAllButton_Click(object sender, RoutedEventArgs e) => this.SetAllChecked(this.TableList, this.items, CheckMode.Uncheck);

        private void LoadButton_Click(object sender, RoutedEventArgs e) => this.LoadTables();

        /// <summary>
        /// Connects to the source described by the dialog and lists its tables. For each source row
        /// the main connection is asked whether that ID already exists. IDs it finds come in
        /// unchecked and IDs it lacks come in checked, so by default only tables missing from the
        /// main connection are marked for copying.
        /// </summary>
        private void LoadTables()
        {
            MyQuery myQuery = null;
            MyConnect myConnect = null;
            try
            {
                ListItem selectedItem = (ListItem)this.ActionComboBox.SelectedItem;
                // Arguments: the option key, server, then the folder path in the first mode or the
                // database name otherwise, user, password and an empty string.
                myConnect = new MyConnect(selectedItem.Item, this.ServerBox.Text, selectedItem.Item == StringTable.Get(-371480318) ? this.FolderPathBox.Text : this.DatabaseBox.Text, this.UserNameBox.Text, this.PasswordInput.Password, string.Empty);
                if (myConnect.Login())
                {
                    myConnect.Reconnect = false;
                    myQuery = myConnect.AddQuery(StringTable.Get(-371480475), new List<QueryParameter>(), true);
                    if (myQuery.Status)
                    {
                        // The list is cleared only when the source returned at least one row, so
                        // an empty result or a failed login leaves the previous list on screen.
                        this.items.Clear();
                        // The loop relies on Skip moving to the next row and Status turning false
                        // after the last one.
                        while (myQuery.Status)
                        {
                            List<QueryParameter> parameters = new List<QueryParameter>();
                            QueryParameter parameter = new QueryParameter();
                            parameter.SetName(StringTable.Get(-371542214));
                            parameter.SetValue(myQuery.FieldGet(StringTable.Get(-371555574)));
                            parameters.Add(parameter);
                            // One lookup per source row, freed straight after its Status has been
                            // read.
                            MyQuery existingQuery = this.connection.AddQuery(StringTable.Get(-371480975), parameters, true);
                            this.items.Add(new SelectableItem()
                            {
                                ID = myQuery.FieldGet(StringTable.Get(-371555574)),
                                Desc = myQuery.FieldGet(StringTable.Get(-371555588)),
                                Checked = !existingQuery.Status
                            });
                            existingQuery.FreeQuery();
                            myQuery.Skip();
                        }
                        this.TableList.ItemsSource = (IEnumerable)this.items;
                    }
                    myQuery.FreeQuery();
                }
                // Also reached after a failed login, in which case nothing is shown to the user.
                myConnect.Disconnect();
            }
            catch (Exception ex)
            {
                // Either object may still be null if the exception came from building the
                // connection or from login, hence the null-conditional calls; the dialog shows the
                // exception's message.
                myQuery?.FreeQuery();
                myConnect?.Disconnect();
                DialogHelper.Show((Window)this, this.localizer.Translate(StringTable.Get(-371480503)), ex.Message, MessageKind.Error);
            }
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogHelper.Show returns false unless the user confirms, and then nothing is
            // copied.
            if (!DialogHelper.Show((Window)this, this.localizer.Translate(StringTable.Get(-371523883)), this.localizer.Translate(StringTable.Get(-371481022)), MessageKind.Question))
                return;
            this.CopyTables();
        }

        /// <summary>
        /// Builds a new source connection from the dialog, with the same arguments as LoadTables,
        /// and copies every checked item in turn, each in its own transaction inside CopyTable. A
        /// failed table shows an error naming its Desc but does not stop the loop.
        /// </summary>
        private void CopyTables()
        {
            MyConnect myConnect = (MyConnect)null;
            int copiedCount = 0;
            bool isSuccessful = true;
            ListItem selectedItem = (ListItem)this.ActionComboBox.SelectedItem;
            myConnect = new MyConnect(selectedItem.Item, this.ServerBox.Text, selectedItem.Item == StringTable.Get(-371480318) ? this.FolderPathBox.Text : this.DatabaseBox.Text, this.UserNameBox.Text, this.PasswordInput.Password, string.Empty);
            if (myConnect.Login())
            {
                myConnect.Reconnect = false;
                Mouse.OverrideCursor = Cursors.Wait;
                foreach (SelectableItem table in this.items.Where<SelectableItem>(item => item.Checked))
                {
                    ++copiedCount;
                    // The overwrite box is read again for each table; an indeterminate (null)
                    // state counts as false.
                    bool? isChecked = this.OverwriteCheckBox.IsChecked;
                    isSuccessful = this.CopyTable((Window)this, myConnect, table, isChecked.GetValueOrDefault() == true & isChecked.HasValue);
                    if (!isSuccessful)
                        DialogHelper.Show((Window)this, this.localizer.Translate(StringTable.Get(-371523883)), string.Format(this.localizer.Translate(StringTable.Get(-371481027)), (object)table.Desc), MessageKind.Error);
                }
                Mouse.OverrideCursor = Cursors.Arrow;
                // isSuccessful holds only the last table's result, so the success message appears
                // when at least one table was processed and the last one succeeded, even if an
                // earlier one failed and already showed its error. With nothing checked, or after
                // a failed login, no message appears.
                if (copiedCount > 0 & isSuccessful)
                {
                    DialogHelper.Show((Window)this, this.localizer.Translate(StringTable.Get(-371523883)), this.localizer.Translate(StringTable.Get(-371481071)), MessageKind.Information);
                }
            }
            // Runs after a failed login as well.
            myConnect?.Disconnect();
        }

        /// <summary>
        /// Replaces one table's data in the main connection with the source's. In one transaction
        /// it deletes the existing header and line rows for table.ID, then inserts each source
        /// header with that ID, followed by that header's lines. It then copies an info value for
        /// the table and a counter value. Source reads happen outside the transaction. A negative
        /// result from any Execute or Insert sets isSuccessful false, skips the remaining writes
        /// and leads to a rollback; the method returns that flag.
        /// </summary>
        private bool CopyTable(Window owner, MyConnect source, SelectableItem table, bool overwrite)
        {
            string clearHeadersSql = StringTable.Get(-371482123);
            string clearLinesSql = StringTable.Get(-371482152);
            // The start log entry is written inside this transaction; the failure messages further
            // down are logged without it, after the rollback.
            DbTransaction transaction = this.connection.BeginTransaction();
            this.connection.Log(string.Format(this.localizer.Translate(StringTable.Get(-371482193)), (object)table.ID, (object)table.Desc), transaction);
            List<QueryParameter> clearHeadersParameters = new List<QueryParameter>();
            QueryParameter clearHeadersKey = new QueryParameter();
            clearHeadersKey.SetName(StringTable.Get(-371542214));
            clearHeadersKey.SetValue(table.ID);
            clearHeadersParameters.Add(clearHeadersKey);
            // Zero affected rows still counts as success, so a table with no existing rows passes;
            // only a negative result stops the copy.
            bool isSuccessful = this.connection.Execute(clearHeadersSql, clearHeadersParameters, transaction) >= 0;
            if (isSuccessful)
            {
                List<QueryParameter> clearLinesParameters = new List<QueryParameter>();
                QueryParameter clearLinesKey = new QueryParameter();
                clearLinesKey.SetName(StringTable.Get(-371543716));
                clearLinesKey.SetValue(table.ID);
                clearLinesParameters.Add(clearLinesKey);
                isSuccessful = this.connection.Execute(clearLinesSql, clearLinesParameters, transaction) >= 0;
            }
            if (isSuccessful)
            {
                // The header SQL is formatted with the same value for target and source and takes
                // the overwrite mode as its second parameter in both cases.
                string headerSql = StringTable.Get(-371482237);
                string lineSql = StringTable.Get(-371482357);
                string tableInfoSql = StringTable.Get(-371579091);
                string tableInfoUpdateSql = StringTable.Get(-371482452);
                string counterSql = StringTable.Get(-371482524);
                string counterUpdateSql = StringTable.Get(-371482572);
                List<QueryParameter> targetHeaderParameters = new List<QueryParameter>();
                QueryParameter targetHeaderKey = new QueryParameter();
                targetHeaderKey.SetName(StringTable.Get(-371542214));
                targetHeaderKey.SetValue(table.ID);
                targetHeaderParameters.Add(targetHeaderKey);
                QueryParameter targetHeaderMode = new QueryParameter();
                targetHeaderMode.SetName(StringTable.Get(-371482613));
                targetHeaderMode.SetValue(overwrite ? StringTable.Get(-371548322) : StringTable.Get(-371548330));
                targetHeaderParameters.Add(targetHeaderMode);
                MyQuery headerTarget = this.connection.AddQuery(string.Format(headerSql, (object)StringTable.Get(-371555223)), targetHeaderParameters, true, transaction);
                // headerTarget and lineTarget are only written to in the code below, never read.
                // Each loop pass clears their fields, fills them and inserts, and their Status is
                // forced to true beforehand.
                headerTarget.Status = true;
                List<QueryParameter> targetLineParameters = new List<QueryParameter>();
                QueryParameter targetLineKey = new QueryParameter();
                targetLineKey.SetName(StringTable.Get(-371543716));
                // The target line query gets empty key and serial values, since it is only filled
                // and inserted.
                targetLineKey.SetValue(string.Empty);
                targetLineParameters.Add(targetLineKey);
                QueryParameter targetLineSerial = new QueryParameter();
                targetLineSerial.SetName(StringTable.Get(-371543730));
                targetLineSerial.SetValue(string.Empty);
                targetLineParameters.Add(targetLineSerial);
                MyQuery lineTarget = this.connection.AddQuery(lineSql, targetLineParameters, true, transaction);
                lineTarget.Status = true;
                List<QueryParameter> sourceHeaderParameters = new List<QueryParameter>();
                QueryParameter sourceHeaderKey = new QueryParameter();
                sourceHeaderKey.SetName(StringTable.Get(-371542214));
                sourceHeaderKey.SetValue(table.ID);
                sourceHeaderParameters.Add(sourceHeaderKey);
                QueryParameter sourceHeaderMode = new QueryParameter();
                sourceHeaderMode.SetName(StringTable.Get(-371482613));
                sourceHeaderMode.SetValue(overwrite ? StringTable.Get(-371548322) : StringTable.Get(-371548330));
                sourceHeaderParameters.Add(sourceHeaderMode);
                MyQuery headerSource = source.AddQuery(string.Format(headerSql, (object)StringTable.Get(-371555223)), sourceHeaderParameters, true);
                if (headerSource.Status && isSuccessful)
                {
                    // A FieldPos of -1 is taken to mean the column is absent. The flag is decided
                    // once from the header result and also decides the three extra fields on the
                    // line rows.
                    bool dateFieldsAvailable = headerSource.FieldPos(StringTable.Get(-371481603)) != -1;
                    // Key of the first header row. The loop below runs only while rows carry
                    // table.ID, so this key equals table.ID whenever lines are fetched with it.
                    string headerKey = headerSource.FieldGet(StringTable.Get(-371542214));
                    // Stops at the first row whose key differs from table.ID, after a failed
                    // insert, or when the rows run out.
                    while (headerSource.Status && isSuccessful && table.ID == headerSource.FieldGet(StringTable.Get(-371542214)))
                    {
                        string headerSerial = headerSource.FieldGet(StringTable.Get(-371541306));
                        // Clearing first keeps values of the previous header out of this insert.
                        // Text fields are copied as text, dates through FieldGetDate and amounts
                        // through FieldGetDouble, passing 2 and false to FieldPut.
                        headerTarget.ClearFieldsInfo();
                        headerTarget.FieldPut(StringTable.Get(-371542214), headerSource.FieldGet(StringTable.Get(-371542214)));
                        headerTarget.FieldPut(StringTable.Get(-371541306), headerSource.FieldGet(StringTable.Get(-371541306)));
                        headerTarget.FieldPut(StringTable.Get(-371543885), headerSource.FieldGet(StringTable.Get(-371543885)));
                        headerTarget.FieldPut(StringTable.Get(-371543249), headerSource.FieldGet(StringTable.Get(-371543249)));
                        headerTarget.FieldPut(StringTable.Get(-371481617), headerSource.FieldGet(StringTable.Get(-371481617)));
                        headerTarget.FieldPut(StringTable.Get(-371481647), headerSource.FieldGet(StringTable.Get(-371481647)));
                        headerTarget.FieldPut(StringTable.Get(-371481661), headerSource.FieldGet(StringTable.Get(-371481661)));
                        headerTarget.FieldPut(StringTable.Get(-371481675), headerSource.FieldGet(StringTable.Get(-371481675)));
                        headerTarget.FieldPut(StringTable.Get(-371543400), headerSource.FieldGet(StringTable.Get(-371543400)));
                        headerTarget.FieldPut(StringTable.Get(-371481689), headerSource.FieldGet(StringTable.Get(-371481689)));
                        headerTarget.FieldPut(StringTable.Get(-371541374), headerSource.FieldGet(StringTable.Get(-371541374)));
                        headerTarget.FieldPut(StringTable.Get(-371530463), headerSource.FieldGet(StringTable.Get(-371530463)));
                        headerTarget.FieldPut(StringTable.Get(-371543351), headerSource.FieldGet(StringTable.Get(-371543351)));
                        headerTarget.FieldPut(StringTable.Get(-371543427), headerSource.FieldGet(StringTable.Get(-371543427)));
                        headerTarget.FieldPut(StringTable.Get(-371543458), headerSource.FieldGet(StringTable.Get(-371543458)));
                        headerTarget.FieldPut(StringTable.Get(-371543220), headerSource.FieldGetDate(StringTable.Get(-371543220)));
                        headerTarget.FieldPut(StringTable.Get(-371543296), headerSource.FieldGetDate(StringTable.Get(-371543296)));
                        headerTarget.FieldPut(StringTable.Get(-371543337), headerSource.FieldGetDate(StringTable.Get(-371543337)));
                        headerTarget.FieldPut(StringTable.Get(-371530156), headerSource.FieldGetDouble(StringTable.Get(-371530156)), 2, false);
                        headerTarget.FieldPut(StringTable.Get(-371543114), headerSource.FieldGetDate(StringTable.Get(-371543114)));
                        headerTarget.FieldPut(StringTable.Get(-371543141), headerSource.FieldGetDate(StringTable.Get(-371543141)));
                        headerTarget.FieldPut(StringTable.Get(-371543070), headerSource.FieldGetDouble(StringTable.Get(-371543070)), 2, false);
                        headerTarget.FieldPut(StringTable.Get(-371543988), headerSource.FieldGetDouble(StringTable.Get(-371543988)), 2, false);
                        headerTarget.FieldPut(StringTable.Get(-371544036), headerSource.FieldGetDouble(StringTable.Get(-371544036)), 2, false);
                        headerTarget.FieldPut(StringTable.Get(-371543112), headerSource.FieldGetDate(StringTable.Get(-371543112)));
                        headerTarget.FieldPut(StringTable.Get(-371543155), headerSource.FieldGetDate(StringTable.Get(-371543155)));
                        headerTarget.FieldPut(StringTable.Get(-371543084), headerSource.FieldGetDouble(StringTable.Get(-371543084)), 2, false);
                        headerTarget.FieldPut(StringTable.Get(-371544002), headerSource.FieldGetDouble(StringTable.Get(-371544002)), 2, false);
                        headerTarget.FieldPut(StringTable.Get(-371544050), headerSource.FieldGetDouble(StringTable.Get(-371544050)), 2, false);
                        headerTarget.FieldPut(StringTable.Get(-371481687), headerSource.FieldGet(StringTable.Get(-371481687)));
                        headerTarget.FieldPut(StringTable.Get(-371481701), headerSource.FieldGet(StringTable.Get(-371481701)));
                        headerTarget.FieldPut(StringTable.Get(-371481715), headerSource.FieldGet(StringTable.Get(-371481715)));
                        headerTarget.FieldPut(StringTable.Get(-371543501), headerSource.FieldGet(StringTable.Get(-371543501)));
                        headerTarget.FieldPut(StringTable.Get(-371481729), headerSource.FieldGet(StringTable.Get(-371481729)));
                        headerTarget.FieldPut(StringTable.Get(-371481759), headerSource.FieldGet(StringTable.Get(-371481759)));
                        headerTarget.FieldPut(StringTable.Get(-371482613), headerSource.FieldGet(StringTable.Get(-371482613)));
                        headerTarget.FieldPut(StringTable.Get(-371481773), headerSource.FieldGetDouble(StringTable.Get(-371481773)), 2, false);
                        headerTarget.FieldPut(StringTable.Get(-371481787), headerSource.FieldGetDouble(StringTable.Get(-371481787)), 2, false);
                        if (dateFieldsAvailable)
                        {
                            // This date-time is derived from the mode field's value through
                            // ParseDate and nxn, not read from a source column of the same name.
                            headerTarget.FieldPutDateTime(StringTable.Get(-371481603), this.formatter.nxn(this.formatter.ParseDate(headerSource.FieldGet(StringTable.Get(-371482613)))));
                            headerTarget.FieldPut(StringTable.Get(-371481801), headerSource.FieldGet(StringTable.Get(-371481801)));
                            headerTarget.FieldPut(StringTable.Get(-371481799), headerSource.FieldGet(StringTable.Get(-371481799)));
                        }
                        // A negative Insert result ends both loops and leads to a rollback.
                        isSuccessful = headerTarget.Insert(StringTable.Get(-371564787), transaction) >= 0;
                        if (isSuccessful)
                        {
                            // Lines are fetched per header, by key and by that header's serial.
                            List<QueryParameter> sourceLineParameters = new List<QueryParameter>();
                            QueryParameter sourceLineKey = new QueryParameter();
                            sourceLineKey.SetName(StringTable.Get(-371542214));
                            sourceLineKey.SetValue(headerKey);
                            sourceLineParameters.Add(sourceLineKey);
                            QueryParameter sourceLineSerial = new QueryParameter();
                            sourceLineSerial.SetName(StringTable.Get(-371543730));
                            sourceLineSerial.SetValue(headerSerial);
                            sourceLineParameters.Add(sourceLineSerial);
                            MyQuery lineSource = source.AddQuery(lineSql, sourceLineParameters, true);
                            while (lineSource.Status && isSuccessful)
                            {
                                lineTarget.ClearFieldsInfo();
                                lineTarget.FieldPut(StringTable.Get(-371543716), lineSource.FieldGet(StringTable.Get(-371543716)));
                                lineTarget.FieldPut(StringTable.Get(-371543730), lineSource.FieldGet(StringTable.Get(-371543730)));
                                lineTarget.FieldPut(StringTable.Get(-371543774), lineSource.FieldGetDate(StringTable.Get(-371543774)));
                                lineTarget.FieldPut(StringTable.Get(-371543814), lineSource.FieldGet(StringTable.Get(-371543814)));
                                lineTarget.FieldPut(StringTable.Get(-371543828), lineSource.FieldGet(StringTable.Get(-371543828)));
                                lineTarget.FieldPut(StringTable.Get(-371543842), lineSource.FieldGet(StringTable.Get(-371543842)));
                                lineTarget.FieldPut(StringTable.Get(-371543802), lineSource.FieldGetDouble(StringTable.Get(-371543802)), 2, false);
                                lineTarget.FieldPut(StringTable.Get(-371543788), lineSource.FieldGet(StringTable.Get(-371543788)));
                                lineTarget.FieldPut(StringTable.Get(-371587533), lineSource.FieldGet(StringTable.Get(-371587533)));
                                lineTarget.FieldPut(StringTable.Get(-371543800), lineSource.FieldGetDouble(StringTable.Get(-371543800)), 2, false);
                                lineTarget.FieldPut(StringTable.Get(-371481813), lineSource.FieldGetDate(StringTable.Get(-371481813)));
                                lineTarget.FieldPut(StringTable.Get(-371481827), lineSource.FieldGet(StringTable.Get(-371481827)));
                                lineTarget.FieldPut(StringTable.Get(-371481841), lineSource.FieldGet(StringTable.Get(-371481841)));
                                lineTarget.FieldPut(StringTable.Get(-371543760), lineSource.FieldGet(StringTable.Get(-371543760)));
                                lineTarget.FieldPut(StringTable.Get(-371568479), lineSource.FieldGet(StringTable.Get(-371568479)));
                                if (dateFieldsAvailable)
                                {
                                    // As for the header, this date-time is parsed from a source
                                    // text field and passed through nxn before it is put.
                                    lineTarget.FieldPutDateTime(StringTable.Get(-371481871), this.formatter.nxn(this.formatter.ParseDate(lineSource.FieldGet(StringTable.Get(-371481871)))));
                                    lineTarget.FieldPut(StringTable.Get(-371481885), lineSource.FieldGet(StringTable.Get(-371481885)));
                                    lineTarget.FieldPut(StringTable.Get(-371481899), lineSource.FieldGet(StringTable.Get(-371481899)));
                                }
                                // A failed line insert still runs Skip, then the loop exits
                                // because isSuccessful is false.
                                isSuccessful = lineTarget.Insert(StringTable.Get(-371561798), transaction) >= 0;
                                lineSource.Skip();
                            }
                            lineSource.FreeQuery();
                            // Advances to the next header only after all of its lines were
                            // inserted; after a failure the outer loop exits on isSuccessful
                            // instead.
                            headerSource.Skip();
                        }
                    }
                    // Runs even after a failed insert: the source info query is always issued and
                    // freed, and only the update is skipped.
                    List<QueryParameter> tableInfoParameters = new List<QueryParameter>();
                    QueryParameter tableInfoKey = new QueryParameter();
                    tableInfoKey.SetName(StringTable.Get(-371555574));
                    tableInfoKey.SetValue(table.ID);
                    tableInfoParameters.Add(tableInfoKey);
                    MyQuery tableInfoSource = source.AddQuery(tableInfoSql, tableInfoParameters, true);
                    // With no info row in the source, the update is skipped and the copy still
                    // counts as successful.
                    if (isSuccessful && tableInfoSource.Status)
                    {
                        List<QueryParameter> tableInfoUpdateParameters = new List<QueryParameter>();
                        QueryParameter tableInfoValue = new QueryParameter();
                        tableInfoValue.SetName(StringTable.Get(-371481913));
                        tableInfoValue.SetValue(tableInfoSource.FieldGet(StringTable.Get(-371481913)));
                        tableInfoUpdateParameters.Add(tableInfoValue);
                        QueryParameter tableInfoUpdateKey = new QueryParameter();
                        tableInfoUpdateKey.SetName(StringTable.Get(-371555574));
                        tableInfoUpdateKey.SetValue(table.ID);
                        tableInfoUpdateParameters.Add(tableInfoUpdateKey);
                        isSuccessful = this.connection.Execute(tableInfoUpdateSql, tableInfoUpdateParameters, transaction) >= 0;
                    }
                    tableInfoSource.FreeQuery();
                    // The counter is read from the source with no parameters and written to the
                    // main connection as FormatValue(value, 0); if the source returns no row, the
                    // target counter is left as it is.
                    MyQuery counterSource = source.AddQuery(counterSql, new List<QueryParameter>(), true);
                    if (isSuccessful && counterSource.Status)
                    {
                        List<QueryParameter> counterUpdateParameters = new List<QueryParameter>();
                        QueryParameter counterValue = new QueryParameter();
                        counterValue.SetName(StringTable.Get(-371562907));
                        counterValue.SetValue(this.formatter.FormatValue(counterSource.FieldGetDouble(StringTable.Get(-371562907)), 0));
                        counterUpdateParameters.Add(counterValue);
                        isSuccessful = this.connection.Execute(counterUpdateSql, counterUpdateParameters, transaction) >= 0;
                    }
                    counterSource.FreeQuery();
                    // Commits only when every write that ran reported success, otherwise undoes
                    // the deletes and inserts together.
                    if (isSuccessful)
                        this.connection.Commit(transaction);
                    else
                        this.connection.Rollback(transaction);
                }
                else
                {
                    // Reached when the source header query returns no row. The deletes already run
                    // are rolled back, so the existing target data stays, and the user gets an
                    // information message, which is logged too. isSuccessful is still true here,
                    // so CopyTables shows no error for this table.
                    this.connection.Rollback(transaction);
                    DialogHelper.Show(owner, this.localizer.Translate(StringTable.Get(-371523883)), string.Format(this.localizer.Translate(StringTable.Get(-371481911)), (object)table.ID, (object)table.Desc), MessageKind.Information);
                    this.connection.Log(string.Format(this.localizer.Translate(StringTable.Get(-371481911)), (object)table.ID, (object)table.Desc));
                }
                // Releases both target queries and the header source; each line source was freed
                // inside the loop.
                this.connection.FreeQuery(headerTarget);
                this.connection.FreeQuery(lineTarget);
                source.FreeQuery(headerSource);
            }
            else
            {
                // A delete failed: rolls back, tells the user and logs it. The method returns
                // false, so CopyTables also shows its own error for this table.
                this.connection.Rollback(transaction);
                DialogHelper.Show(owner, this.localizer.Translate(StringTable.Get(-371523883)), string.Format(this.localizer.Translate(StringTable.Get(-371481939)), (object)table.ID, (object)table.Desc), MessageKind.Information);
                this.connection.Log(string.Format(this.localizer.Translate(StringTable.Get(-371481939)), (object)table.ID, (object)table.Desc));
            }
            return isSuccessful;
        }
    }
}
