/*
 * Copies checked records from a second database into the database of the shared main connection.
 * The second database is reached through a connection built from the window's input boxes.
 * LoadDefaults fills those boxes from stored settings, with the current key lowered by one.
 * LoadItems lists the source records and pre-checks those that the main database does not yet hold
 * for the current key. TransferSelected opens its own source connection and hands each checked
 * entry of the shared items collection to TransferItem. TransferItem does all writes for one entry
 * inside one transaction on the main connection, reserving number codes up front, and commits or
 * rolls back the entry as a whole.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class DatabaseCopyWindow : BaseWindow
    {
        #region Propertys

        /// <summary>
        /// Constructor arguments, assigned once in the constructor and read-only afterwards.
        /// </summary>
        private readonly string initialCode;
        private readonly string initialName;
        private readonly string initialType;
        private readonly int initialNumber;
        /// <summary>
        /// Translates the keys of captions and messages. Its argument is a shared value fetched by
        /// key through Formatter.GetGlobal and cast to string.
        /// </summary>
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        /// <summary>
        /// Shared connection to the target database, fetched from the same global store. The
        /// duplicate checks in LoadItems and every write in TransferItem go through it. The other
        /// connection is built anew from the input boxes in LoadItems and TransferSelected.
        /// </summary>
        private readonly Shared.MyConnect mainConnection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        /// <summary>
        /// Supplies stored settings, next number codes, log entries and counter updates. The calls
        /// in TransferItem pass the open transaction so that they become part of it.
        /// </summary>
        private readonly QueryService queryService = new QueryService();
        /// <summary>
        /// One collection instance for the window's lifetime. LoadItems clears and refills it, the
        /// check buttons change its flags, and TransferSelected walks it to find checked entries.
        /// </summary>
        private ObservableCollection<SelectableItem> items = new ObservableCollection<SelectableItem>();
        private readonly Formatter formatter = new Formatter();

        #endregion

        #region Init

        /// <summary>
        /// Owner is set first so that the window belongs to the application's main window. The
        /// constructor then keeps the arguments, builds the controls, fills the defaults and shows
        /// the window.
        /// </summary>
        public DatabaseCopyWindow(string code, string name, string type, string extra, int number)
        {
            Owner = Application.Current.MainWindow;

            initialCode = code;
            initialName = name;
            initialType = type;
            initialNumber = number;

            // InitializeComponent must run before LoadDefaults, because LoadDefaults writes to the
            // combo box and text boxes that it creates.
            InitializeComponent();

            LoadDefaults();

            // Show returns at once, so the window opens without blocking the caller.
            Show();
        }

        /// <summary>
        /// Fills the connection inputs from three stored values: the current key, a server value
        /// and a database type. The combo box receives the two connection types. The branch that
        /// matches the stored type then fills either the server fields or a file path, and only the
        /// file-path branch loads the item list straight away.
        /// </summary>
        private void LoadDefaults()
        {
            // Each call returns a stored text value for the given key. These values are read again
            // in ConnectionTypeBox_SelectionChanged and LoadItems rather than kept in fields.
            string currentKey = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            string serverName = queryService.SaveRecordFields(StringTable.Get(-371480896), null, null, null);
            string databaseType = queryService.SaveRecordFields(StringTable.Get(-371480907), null, null, null);

            // Item holds the raw type value that MyConnect and the comparisons below use, and Desc
            // holds the translated caption. Index 0 is the file-path type and index 1 the server
            // type, and SelectedIndex below relies on that order.
            List<ListItem> types = new List<ListItem>()
                       {
                           new ListItem
                           {
                               Item = StringTable.Get(-371480318),
                               Desc = localizer.Translate(StringTable.Get(-371480329))
                           },
                           new ListItem
                           {
                               Item = StringTable.Get(-371565134),
                               Desc = localizer.Translate(StringTable.Get(-371480355))
                           }
                       };

            ConnectionTypeBox.ItemsSource = types;
            // Any stored type other than the file-path value selects index 1, so an unknown or
            // empty stored value falls back to the server type.
            ConnectionTypeBox.SelectedIndex = databaseType != StringTable.Get(-371480318) ? 1 : 0;

            if (databaseType != StringTable.Get(-371480318))
            {
                // Points the server value at the previous key: every occurrence of the current key
                // text is replaced with the text ToText gives for the key minus one. With a key of
                // 12, each 12 in the stored value becomes 11. Because Replace changes every
                // occurrence, a 12 elsewhere in the value changes too.
                ServerBox.Text = serverName.Replace(currentKey, formatter.ToText(formatter.ToInt(currentKey) - 1, 0));
                UserBox.Text = queryService.SaveRecordFields(StringTable.Get(-371480922), null, null, null);
                DatabaseBox.Text = queryService.SaveRecordFields(StringTable.Get(-371480938), null, null, null);
            }
            else
            {
                // Builds the default file path in the folder of the running executable from a
                // fixed prefix, the key minus one and a fixed suffix. With a key of 12, the name
                // is built from 11.
                FilePathBox.Text = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), StringTable.Get(-371480933) + formatter.ToText(formatter.ToInt(currentKey) - 1, 0) + StringTable.Get(-371480950));
                // The server branch does not call this method, so there the list stays empty until
                // LoadButton_Click runs.
                LoadItems();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Enables the inputs that match the chosen connection type and fills defaults only into
        /// boxes that are still empty. Switching back and forth therefore keeps what the user
        /// typed.
        /// </summary>
        private void ConnectionTypeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListItem selected = (ListItem)ConnectionTypeBox.SelectedItem;
            // The file path box and the browse button are enabled only for the file-path type. The
            // server, user, password and database boxes are enabled for the server type or for one
            // further type value compared here.
            BrowseButton.IsEnabled = FilePathBox.IsEnabled = selected.Item == StringTable.Get(-371480318);
            ServerBox.IsEnabled = UserBox.IsEnabled = PasswordBox.IsEnabled = DatabaseBox.IsEnabled = selected.Item == StringTable.Get(-371565134) || selected.Item == StringTable.Get(-371480414);
            // serverName is declared here but assigned only in the server branch below.
            string currentKey = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null), serverName;

            if (selected.Item == StringTable.Get(-371480318))
            {
                // An empty box gets the same default as in LoadDefaults, built from the executable
                // folder and the key minus one.
                if (FilePathBox.Text == string.Empty)
                {
                    FilePathBox.Text = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), StringTable.Get(-371480933) + formatter.ToText(formatter.ToInt(currentKey) - 1, 0) + StringTable.Get(-371480950));
                }
            }
            else
            {
                serverName = queryService.SaveRecordFields(StringTable.Get(-371480896), null, null, null);

                // Each of the three boxes is filled only when empty. The server default again
                // swaps the current key text for the key minus one.
                if (ServerBox.Text == string.Empty)
                {
                    ServerBox.Text = serverName.Replace(currentKey, formatter.ToText(formatter.ToInt(currentKey) - 1, 0));
                }

                if (UserBox.Text == string.Empty)
                {
                    UserBox.Text = queryService.SaveRecordFields(StringTable.Get(-371480922), null, null, null);
                }

                if (DatabaseBox.Text == string.Empty)
                {
                    DatabaseBox.Text = queryService.SaveRecordFields(StringTable.Get(-371480938), null, null, null);
                }
            }
        }

        /// <summary>
        /// Lets the user pick a file, starting in the executable's folder.
        /// </summary>
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            string path = DialogHelper.SelectFile(this, Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));

            // A cancelled or empty choice leaves FilePathBox as it was.
            if (path != null && path != string.Empty)
            {
                FilePathBox.Text = path;
            }
        }

        #region ListView

        /// <summary>
        /// Sets every entry's Checked flag according to the mode. Toggle inverts each flag,
        /// CheckAll sets all of them and UncheckAll clears all of them. Any other mode changes
        /// nothing but still refreshes. An empty source only triggers the refresh.
        /// </summary>
        public void ApplyCheckAction(ListView list, ObservableCollection<SelectableItem> source, CheckMode mode)
        {
            foreach (SelectableItem entry in source)
            {
                if (mode == CheckMode.Toggle)
                {
                    entry.Checked = !entry.Checked;
                }
                else if (mode == CheckMode.CheckAll)
                {
                    entry.Checked = true;
                }
                else if (mode == CheckMode.UncheckAll)
                {
                    entry.Checked = false;
                }
            }

            // Refresh regenerates the list's items from their source, so the new flags appear even
            // though they were changed directly on the data objects.
            list.Items.Refresh();
        }

        /// <summary>
        /// The three check buttons apply their mode to the whole items collection, not only to
        /// selected rows.
        /// </summary>
        private void ToggleAllButton_Click(object sender, RoutedEventArgs e) 
            => ApplyCheckAction(ItemList, items, CheckMode.Toggle);

        private void CheckAllButton_Click(object sender, RoutedEventArgs e) 
            => ApplyCheckAction(ItemList, items, CheckMode.CheckAll);

        private void UncheckAllButton_Click(object sender, RoutedEventArgs e) 
            => ApplyCheckAction(ItemList, items, CheckMode.UncheckAll);

        /// <summary>
        /// Reloads the list using whatever connection values are currently in the boxes.
        /// </summary>
        private void LoadButton_Click(object sender, RoutedEventArgs e) 
            => LoadItems();

        /// <summary>
        /// Opens a short-lived connection from the input boxes and reads the source list. For each
        /// row it asks the main connection whether a match already exists for the current key. Rows
        /// without a match start checked, and rows with one start unchecked. An exception frees the
        /// open query, disconnects and shows its message; a failed login only disconnects, without
        /// a message.
        /// </summary>
        private void LoadItems()
        {
            Shared.MyQuery query = null;
            Shared.MyConnect connection = null;

            try
            {
                ListItem selected = (ListItem)ConnectionTypeBox.SelectedItem;

                // For the file-path type, the file path goes into the server argument of
                // MyConnect; the other types use ServerBox there. User, database and password are
                // passed in every case, and the last argument is empty.
                connection = new Shared.MyConnect(selected.Item, UserBox.Text, selected.Item == StringTable.Get(-371480318) ? FilePathBox.Text : ServerBox.Text, DatabaseBox.Text, PasswordBox.Password, string.Empty);

                if (connection.Login())
                {
                    // Reconnect is turned off right after login for this connection.
                    connection.Reconnect = false;
                    query = connection.AddQuery(StringTable.Get(-371480475), new List<QueryParameter>(), true);

                    // items is cleared only when the query's Status is true, so a false Status
                    // leaves the previous list and binding in place.
                    if (query.Status)
                    {
                        string currentKey = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
                        
                        items.Clear();

                        // The loop reads rows until Skip leaves Status false.
                        while (query.Status)
                        {
                            // The existence check runs on the main connection with two parameters,
                            // the source row's ID field and the current key. A record therefore
                            // counts as present only for that key.
                            Shared.MyQuery existing = mainConnection.AddQuery(StringTable.Get(-371482043), new List<QueryParameter>
                                                                                      {
                                                                                          new QueryParameter
                                                                                          {
                                                                                              Name = StringTable.Get(-371546905),
                                                                                              Value = query.FieldGet(StringTable.Get(-371555574))
                                                                                          },
                                                                                          new QueryParameter
                                                                                          {
                                                                                              Name = StringTable.Get(-371546914),
                                                                                              Value = currentKey
                                                                                          }
                                                                                      }, true);

                            // Checked is the inverse of the check query's Status. With no match
                            // the entry is marked for transfer; with a match it starts unchecked.
                            items.Add(new SelectableItem
                            {
                                ID = query.FieldGet(StringTable.Get(-371555574)),
                                Desc = query.FieldGet(StringTable.Get(-371555588)),
                                Checked = !existing.Status
                            });

                            // Each check query is freed before Skip, so only one is open at a
                            // time.
                            existing.FreeQuery();
                            query.Skip();
                        }

                        // Assigning the same collection again keeps the list bound to the instance
                        // that was just refilled.
                        ItemList.ItemsSource = items;
                    }

                    query.FreeQuery();
                }

                // Disconnect runs whether or not login succeeded.
                connection.Disconnect();
            }
            catch (Exception ex)
            {
                // Either variable can still be null when the exception came before it was
                // assigned, hence the null-conditional calls.
                query?.FreeQuery();
                connection?.Disconnect();

                DialogHelper.ShowMessage(this, localizer.Translate(StringTable.Get(-371480503)), ex.Message, MessageKind.Error);
            }
        }

        #endregion

        /// <summary>
        /// Asks for confirmation first; declining changes nothing.
        /// </summary>
        private void TransferButton_Click(object sender, RoutedEventArgs e)
        {
            if (DialogHelper.Confirm(this, localizer.Translate(StringTable.Get(-371523883)), localizer.Translate(StringTable.Get(-371482098)), MessageKind.Question))
            {
                TransferSelected();
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Opens its own source connection from the input boxes and transfers every checked entry,
        /// in list order, through TransferItem. Each failure is reported with the entry's ID and
        /// description. Nothing is transferred if login fails.
        /// </summary>
        private void TransferSelected()
        {
            Shared.MyConnect connection;
            bool result = true;
            int count = 0;

            ListItem selected = (ListItem)ConnectionTypeBox.SelectedItem;
            // Built the same way as in LoadItems, so it reaches the database the list came from
            // only if the boxes were not changed since loading.
            connection = new Shared.MyConnect(selected.Item, UserBox.Text, selected.Item == StringTable.Get(-371480318) ? FilePathBox.Text : ServerBox.Text, DatabaseBox.Text, PasswordBox.Password, string.Empty);

            if (connection.Login())
            {
                connection.Reconnect = false;

                // The wait cursor covers the whole loop, including the dialogs that TransferItem
                // shows, and is set back to the arrow afterwards.
                Mouse.OverrideCursor = Cursors.Wait;

                foreach (SelectableItem item in items)
                {
                    if (item.Checked)
                    {
                        count++;
                        // The three option boxes map to onlyUnbalanced, copyOpenings and
                        // copyArchive, in that order. A null IsChecked counts as false.
                        result = TransferItem(this, connection, item, FirstOptionBox.IsChecked == true, SecondOptionBox.IsChecked == true, ThirdOptionBox.IsChecked == true);

                        if (!result)
                        {
                            DialogHelper.ShowMessage(this, localizer.Translate(StringTable.Get(-371523883)), string.Format(localizer.Translate(StringTable.Get(-371474951)), item.ID, item.Desc), MessageKind.Error);
                        }
                    }
                }

                Mouse.OverrideCursor = Cursors.Arrow;

                // result is overwritten by each checked entry, so the closing message depends on
                // the last entry handled and on at least one entry being checked. Earlier failures
                // were already shown one by one.
                if (count > 0 & result)
                {
                    DialogHelper.ShowMessage(this, localizer.Translate(StringTable.Get(-371523883)), localizer.Translate(StringTable.Get(-371474979)), MessageKind.Information);
                }
            }

            connection?.Disconnect();
        }

        /// <summary>
        /// Moves one entry into the main database inside a single transaction. With copyArchive it
        /// prepares the target, deletes and clears the entry's existing data, re-links codes
        /// against the source, updates type values and copies the source records. With copyOpenings
        /// it copies header rows, filtered by onlyUnbalanced, together with their lines and items
        /// under newly numbered codes. It then writes the five counters back, stamps the entry and
        /// commits; failure paths roll back, some of them reporting and logging first.
        /// </summary>
        private bool TransferItem(Window owner, Shared.MyConnect source, SelectableItem item, bool onlyUnbalanced, bool copyOpenings, bool copyArchive)
        {
            bool success = true;

            /*
             * 1-es lépés tranzakció megnyitása, hogy majd bármiféle hiba esetén onnan vissza tudjak lépni
             */
            string recordQueryText = StringTable.Get(-371475023);
            DbTransaction transaction = mainConnection.BeginTransaction();

            // accountKey is read once per entry. It later decides which pair of amount fields the
            // unbalanced check compares.
            string accountKey = queryService.ReadFieldByKey(item.ID, transaction);
            // Five counters are read at the start, inside the transaction: three for header codes
            // by record type, one for line numbers and one for item numbers. Each holds the next
            // code to assign and advances locally as rows are copied. The end of the method stores
            // each value minus one.
            string firstCode = queryService.NextNumberCode(StringTable.Get(-371546903), transaction);
            string secondCode = queryService.NextNumberCode(StringTable.Get(-371540775), transaction);
            string thirdCode = queryService.NextNumberCode(StringTable.Get(-371562066), transaction);
            string lineCode = queryService.NextNumberCode(StringTable.Get(-371557542), transaction);
            string itemCode = queryService.NextNumberCode(StringTable.Get(-371556359), transaction);
            string headerQueryText = StringTable.Get(-371475069);
            string lineQueryText = StringTable.Get(-371475141);
            string itemQueryText = StringTable.Get(-371475292);
            string sourceQueryText = StringTable.Get(-371475423);
            string firstPrepareText = StringTable.Get(-371474436);
            string secondPrepareText = StringTable.Get(-371474841);
            string deleteQueryText = StringTable.Get(-371476249);
            string firstLookupText = StringTable.Get(-371475514);
            string secondLookupText = StringTable.Get(-371475578);
            string thirdLookupText = StringTable.Get(-371475642);
            string updateReferenceText = StringTable.Get(-371475712);
            string updateTypeText = StringTable.Get(-371475817);
            string countQueryText = StringTable.Get(-371475875);
            string clearQueryText = StringTable.Get(-371475961);
            string finishQueryText = StringTable.Get(-371477013);
            string prepareText;

            // The start of the transfer is logged inside the transaction, so this entry is kept
            // only if the transaction commits.
            queryService.WriteLogEntry(string.Format(localizer.Translate(StringTable.Get(-371477041)), item.ID, item.Desc), transaction);

            // Everything in this block is skipped when copyArchive is false, and success then
            // stays true for the openings part.
            if (copyArchive)
            {
                // The preparatory statement depends on the main database type. The server-type
                // value picks firstPrepareText, the file-path value picks secondPrepareText, and
                // any other type gets an empty statement. Success is read from the connection's
                // Status afterwards, not from a return value.
                prepareText = mainConnection.GetDatabaseType() == StringTable.Get(-371565134) ? firstPrepareText : (mainConnection.GetDatabaseType() == StringTable.Get(-371480318) ? secondPrepareText : string.Empty);

                mainConnection.Execute(prepareText,
                            new List<QueryParameter>(),
                            transaction);

                success = mainConnection.Status;

                if (success)
                {
                    // Execute's result counts as success at zero or above, so deleting no rows
                    // still succeeds; only a negative result stops the chain.
                    success = mainConnection.Execute(deleteQueryText,
                                      new List<QueryParameter>
                                      {
                                          new QueryParameter
                                          {
                                              Name = StringTable.Get(-371527089),
                                              Value = item.ID
                                          }
                                      },
                                      transaction) >= 0;

                    if (success)
                    {
                        // Runs only after the delete succeeded, with the same entry ID parameter.
                        success = mainConnection.Execute(clearQueryText,
                                          new List<QueryParameter>
                                          {
                                              new QueryParameter
                                              {
                                                  Name = StringTable.Get(-371527089),
                                                  Value = item.ID
                                              }
                                          },
                                          transaction) >= 0;

                        if (success)
                        {
                            string lookupText = string.Empty;
                            int counter;
                            // The count is read on the source connection, outside the transaction.
                            Shared.MyQuery countQuery = source.AddQuery(countQueryText,
                                                            new List<QueryParameter>
                                                            {
                                                                new QueryParameter
                                                                {
                                                                    Name = StringTable.Get(-371527089),
                                                                    Value = item.ID
                                                                }
                                            }, true);

                            if (countQuery.Status)
                            {
                                // The count comes back as a double and is truncated to an int. It
                                // seeds the numbering of new codes further down; a false Status
                                // gives zero.
                                counter = (int)countQuery.FieldGetDouble(StringTable.Get(-371572575));
                            }
                            else
                            {
                                counter = 0;
                            }

                            source.FreeQuery(countQuery);

                            // With a count of zero the re-linking loop is skipped, and the method
                            // goes straight on to the type updates.
                            if (counter != 0)
                            {
                                List<QueryParameter> lookupParameters = new List<QueryParameter>();
                                // targetQuery is opened with a fixed ID value and is used only as
                                // an insert buffer. Each new record's fields are put into it and
                                // written with Insert.
                                Shared.MyQuery targetQuery = mainConnection.AddQuery(recordQueryText,
                                                                  new List<QueryParameter>
                                                                  {
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371527089),
                                                                          Value = StringTable.Get(-371563768)
                                                                      }
                                                                  }, true, transaction);

                                // The rows to re-link are read on the main connection inside the
                                // transaction, after the delete and clear above have run.
                                Shared.MyQuery sourceQuery = mainConnection.AddQuery(sourceQueryText,
                                                                 new List<QueryParameter>
                                                                 {
                                                                     new QueryParameter
                                                                     {
                                                                         Name = StringTable.Get(-371527089),
                                                                         Value = item.ID
                                                                     }
                                                                 }, true, transaction);

                                // Stops at the end of the rows or at the first failed step.
                                while (sourceQuery.Status & success)
                                {
                                    lookupParameters.Clear();

                                    // Picks how to find the matching source record. A non-blank
                                    // first reference field uses firstLookupText with the row's ID
                                    // and that field. Otherwise a non-blank second reference field
                                    // uses secondLookupText. Otherwise a type field equal to a
                                    // fixed value uses thirdLookupText with the ID alone.
                                    // lookupParameters is cleared first, so parameters from one
                                    // row never carry over to the next.
                                    if (sourceQuery.FieldGet(StringTable.Get(-371531540)).Trim() != string.Empty)
                                    {
                                        lookupText = firstLookupText;
                                        lookupParameters.Add(new QueryParameter
                                                {
                                                    Name = StringTable.Get(-371527089),
                                                    Value = sourceQuery.FieldGet(StringTable.Get(-371527089))
                                                });
                                        lookupParameters.Add(new QueryParameter
                                                {
                                                    Name = StringTable.Get(-371531540),
                                                    Value = sourceQuery.FieldGet(StringTable.Get(-371531540))
                                                });
                                    } else if (sourceQuery.FieldGet(StringTable.Get(-371531554)).Trim() != string.Empty)
                                    {
                                        lookupText = secondLookupText;
                                        lookupParameters.Add(new QueryParameter
                                                {
                                                    Name = StringTable.Get(-371527089),
                                                    Value = sourceQuery.FieldGet(StringTable.Get(-371527089))
                                                });
                                        lookupParameters.Add(new QueryParameter
                                                {
                                                    Name = StringTable.Get(-371531554),
                                                    Value = sourceQuery.FieldGet(StringTable.Get(-371531554))
                                                });
                                    } else if (sourceQuery.FieldGet(StringTable.Get(-371525667)) == StringTable.Get(-371531305))
                                    {
                                        lookupText = thirdLookupText;
                                        lookupParameters.Add(new QueryParameter
                                                {
                                                    Name = StringTable.Get(-371527089),
                                                    Value = sourceQuery.FieldGet(StringTable.Get(-371527089))
                                                });
                                    } else if (sourceQuery.FieldGet(StringTable.Get(-371531540))
                                                      .Trim() == string.Empty && sourceQuery.FieldGet(StringTable.Get(-371531554))
                                                                                    .Trim() == string.Empty)
                                    {
                                        // This branch is reached only after both reference fields
                                        // were found blank, so its condition holds whenever it is
                                        // tested. The transaction is rolled back and the user sees
                                        // the entry description with two fields of the row. The
                                        // message is then logged in a new transaction that is
                                        // committed at once, so the log survives the rollback;
                                        // null marks the transaction as closed.
                                        mainConnection.Rollback(transaction);

                                        success = false;

                                        string errorMessage = string.Format(localizer.Translate(StringTable.Get(-371477085)), item.Desc, sourceQuery.FieldGet(StringTable.Get(-371525667)),
                                                                   sourceQuery.FieldGet(StringTable.Get(-371546817)));

                                        DialogHelper.ShowMessage(owner, localizer.Translate(StringTable.Get(-371548216)), errorMessage, MessageKind.Error);

                                        transaction = mainConnection.BeginTransaction();

                                        mainConnection.Log(errorMessage);

                                        mainConnection.Commit(transaction);
                                        transaction = null;
                                    }

                                    if (success)
                                    {
                                        // The lookup runs on the source connection. Its Status
                                        // decides between re-linking to the found code and
                                        // inserting a new record.
                                        Shared.MyQuery lookupQuery = source.AddQuery(lookupText, lookupParameters, true);

                                        success = lookupQuery.Status;

                                        if (success)
                                        {
                                            // Three updates re-link references from the old code
                                            // to the found code, one for each of the three header
                                            // counter keys, each paired with its own type value.
                                            // Parameters go in the order: new code, type, entry
                                            // ID, old code, key. Two of the names appear twice, so
                                            // the list order must match the statement. Each update
                                            // runs only if the one before it succeeded.
                                            success = mainConnection.Execute(updateReferenceText,
                                                              new List<QueryParameter>
                                                              {
                                                                  new QueryParameter
                                                                  {
                                                                      Name = StringTable.Get(-371546803),
                                                                      Value = lookupQuery.FieldGet(StringTable.Get(-371525667))
                                                                  },
                                                                  new QueryParameter
                                                                  {
                                                                      Name = StringTable.Get(-371546905),
                                                                      Value = StringTable.Get(-371489001)
                                                                  },
                                                                  new QueryParameter
                                                                  {
                                                                      Name = StringTable.Get(-371524298),
                                                                      Value = item.ID
                                                                  },
                                                                  new QueryParameter
                                                                  {
                                                                      Name = StringTable.Get(-371546803),
                                                                      Value = sourceQuery.FieldGet(StringTable.Get(-371525667))
                                                                  },
                                                                  new QueryParameter
                                                                  {
                                                                      Name = StringTable.Get(-371546905),
                                                                      Value = StringTable.Get(-371546903)
                                                                  }
                                                              }, transaction) >= 0;

                                            if (success)
                                            {
                                                success = mainConnection.Execute(updateReferenceText,
                                                                  new List<QueryParameter>
                                                                  {
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371546803),
                                                                          Value = lookupQuery.FieldGet(StringTable.Get(-371525667))
                                                                      },
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371546905),
                                                                          Value = StringTable.Get(-371477113)
                                                                      },
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371524298),
                                                                          Value = item.ID
                                                                      },
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371546803),
                                                                          Value = sourceQuery.FieldGet(StringTable.Get(-371525667))
                                                                      },
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371546905),
                                                                          Value = StringTable.Get(-371540775)
                                                                      }
                                                                  }, transaction) >= 0;
                                            }

                                            if (success)
                                            {
                                                success = mainConnection.Execute(updateReferenceText,
                                                                  new List<QueryParameter>
                                                                  {
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371546803),
                                                                          Value = lookupQuery.FieldGet(StringTable.Get(-371525667))
                                                                      },
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371546905),
                                                                          Value = StringTable.Get(-371477108)
                                                                      },
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371524298),
                                                                          Value = item.ID
                                                                      },
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371546803),
                                                                          Value = sourceQuery.FieldGet(StringTable.Get(-371525667))
                                                                      },
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371546905),
                                                                          Value = StringTable.Get(-371562066)
                                                                      }
                                                                  }, transaction) >= 0;
                                            }
                                        } else
                                        {
                                            // No match means a new record. Its code continues
                                            // after the source count: with a counter of 37, the
                                            // first new code is made from 38 at width 5 and the
                                            // next from 39. A missing match is therefore not an
                                            // error, since the Insert below sets success again.
                                            string newCode = formatter.ToPaddedText(++counter, 5);

                                            targetQuery.ClearFieldsInfo();

                                            // Fields are copied by position, so the source and
                                            // target queries must return matching columns in the
                                            // same order.
                                            for (int index = 0; index < sourceQuery.FieldCount; index++)
                                            {
                                                targetQuery.FieldPut(index, sourceQuery.FieldGet(index));
                                            }
                                            
                                            // After the positional copy, one numeric field is put
                                            // again as a double with 2 decimals, and then the code
                                            // field is overwritten with newCode.
                                            targetQuery.FieldPut(StringTable.Get(-371477131), sourceQuery.FieldGetDouble(StringTable.Get(-371477131)), 2, false);
                                            targetQuery.FieldPut(StringTable.Get(-371525667), newCode);

                                            // The row goes into a fixed table within the
                                            // transaction. The three updates below then point
                                            // references from the old code to newCode, with the
                                            // same order and pairing as in the match branch.
                                            success = targetQuery.Insert(StringTable.Get(-371564777), transaction) >= 0;

                                            if (success)
                                            {
                                                success = mainConnection.Execute(updateReferenceText,
                                                                  new List<QueryParameter>
                                                                  {
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371546803),
                                                                          Value = newCode
                                                                      },
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371546905),
                                                                          Value = StringTable.Get(-371489001)
                                                                      },
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371524298),
                                                                          Value = item.ID
                                                                      },
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371546803),
                                                                          Value = sourceQuery.FieldGet(StringTable.Get(-371525667))
                                                                      },
                                                                      new QueryParameter
                                                                      {
                                                                          Name = StringTable.Get(-371546905),
                                                                          Value = StringTable.Get(-371546903)
                                                                      }
                                                                  }, transaction) >= 0;

                                                if (success)
                                                {
                                                    success = mainConnection.Execute(updateReferenceText,
                                                                      new List<QueryParameter>
                                                                      {
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371546803),
                                                                              Value = newCode
                                                                          },
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371546905),
                                                                              Value = StringTable.Get(-371477113)
                                                                          },
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371524298),
                                                                              Value = item.ID
                                                                          },
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371546803),
                                                                              Value = sourceQuery.FieldGet(StringTable.Get(-371525667))
                                                                          },
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371546905),
                                                                              Value = StringTable.Get(-371540775)
                                                                          }
                                                                      }, transaction) >= 0;
                                                }

                                                if (success)
                                                {
                                                    success = mainConnection.Execute(updateReferenceText,
                                                                      new List<QueryParameter>
                                                                      {
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371546803),
                                                                              Value = newCode
                                                                          },
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371546905),
                                                                              Value = StringTable.Get(-371477108)
                                                                          },
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371524298),
                                                                              Value = item.ID
                                                                          },
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371546803),
                                                                              Value = sourceQuery.FieldGet(StringTable.Get(-371525667))
                                                                          },
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371546905),
                                                                              Value = StringTable.Get(-371562066)
                                                                          }
                                                                      }, transaction) >= 0;
                                                }
                                            }
                                        }

                                        // The lookup query is freed on the source connection, and
                                        // the cursor advances only for a row that reached this
                                        // point.
                                        source.FreeQuery(lookupQuery);

                                        sourceQuery.Skip();
                                    }
                                }

                                // Both queries belong to the main connection and are freed there.
                                mainConnection.FreeQuery(sourceQuery);
                                mainConnection.FreeQuery(targetQuery);
                            }

                        }

                        if (success)
                        {
                            // Three type updates for the entry, each with a type value, the entry
                            // ID and a second type value, using the same pairings as the re-link
                            // updates. They also run when the count was zero, but not after an
                            // earlier failure.
                            success = mainConnection.Execute(updateTypeText,
                                              new List<QueryParameter>
                                              {
                                                  new QueryParameter
                                                  {
                                                      Name = StringTable.Get(-371546905),
                                                      Value = StringTable.Get(-371546903)
                                                  },
                                                  new QueryParameter
                                                  {
                                                      Name = StringTable.Get(-371524298),
                                                      Value = item.ID
                                                  },
                                                  new QueryParameter
                                                  {
                                                      Name = StringTable.Get(-371546905),
                                                      Value = StringTable.Get(-371489001)
                                                  }
                                              }, transaction) >= 0;

                            if (success)
                            {
                                success = mainConnection.Execute(updateTypeText,
                                                  new List<QueryParameter>
                                                  {
                                                      new QueryParameter
                                                      {
                                                          Name = StringTable.Get(-371546905),
                                                          Value = StringTable.Get(-371540775)
                                                      },
                                                      new QueryParameter
                                                      {
                                                          Name = StringTable.Get(-371524298),
                                                          Value = item.ID
                                                      },
                                                      new QueryParameter
                                                      {
                                                          Name = StringTable.Get(-371546905),
                                                          Value = StringTable.Get(-371477113)
                                                      }
                                                  }, transaction) >= 0;
                            }

                            if (success)
                            {
                                success = mainConnection.Execute(updateTypeText,
                                                  new List<QueryParameter>
                                                  {
                                                      new QueryParameter
                                                      {
                                                          Name = StringTable.Get(-371546905),
                                                          Value = StringTable.Get(-371562066)
                                                      },
                                                      new QueryParameter
                                                      {
                                                          Name = StringTable.Get(-371524298),
                                                          Value = item.ID
                                                      },
                                                      new QueryParameter
                                                      {
                                                          Name = StringTable.Get(-371546905),
                                                          Value = StringTable.Get(-371477108)
                                                      }
                                                  }, transaction) >= 0;
                            }
                        }

                        if (success)
                        {
                            // This is the same query text as recordQueryText. It is used twice: as
                            // an insert buffer on the main connection with the fixed ID value, and
                            // as a read of the entry's rows on the source.
                            string copyQueryText = StringTable.Get(-371475023);
                            Shared.MyQuery insertQuery = mainConnection.AddQuery(copyQueryText,
                                                           new List<QueryParameter>
                                                           {
                                                               new QueryParameter
                                                               {
                                                                   Name = StringTable.Get(-371527089),
                                                                   Value = StringTable.Get(-371563768)
                                                               }
                                                           }, true, transaction);
                            Shared.MyQuery readQuery = source.AddQuery(copyQueryText,
                                                            new List<QueryParameter>
                                                            {
                                                                new QueryParameter
                                                                {
                                                                    Name = StringTable.Get(-371527089),
                                                                    Value = item.ID
                                                                }
                                                            }, true);

                            // Every source row of the entry is copied by position, with the same
                            // 2-decimal numeric field put again, until the rows run out or an
                            // insert fails.
                            while (readQuery.Status && success)
                            {
                                for (int index = 0; index < readQuery.FieldCount; index++)
                                {
                                    insertQuery.FieldPut(index, readQuery.FieldGet(index));
                                }
                                
                                insertQuery.FieldPut(StringTable.Get(-371477131), readQuery.FieldGetDouble(StringTable.Get(-371477131)), 2, false);

                                success = insertQuery.Insert(StringTable.Get(-371564777), transaction) >= 0;
                                readQuery.Skip();
                            }

                            mainConnection.FreeQuery(insertQuery);
                            source.FreeQuery(readQuery);
                        }
                        else
                        {
                            // Reached when the clear or a later archive step failed. The
                            // transaction is rolled back without a message of its own here, and
                            // null marks it as closed.
                            mainConnection.Rollback(transaction);
                            transaction = null;
                        }
                    }
                    else
                    {
                        // Reached when the delete failed: roll back, mark the transaction closed,
                        // and show an error with the entry's ID and description.
                        mainConnection.Rollback(transaction);

                        transaction = null;

                        DialogHelper.ShowMessage(owner, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371477145)), item.ID, item.Desc), MessageKind.Error);
                    }

                    // Closes the archive part; as with the preparatory step, its result is read
                    // from Status.
                    if (success)
                    {
                        mainConnection.Execute(finishQueryText,
                                    new List<QueryParameter>(),
                                    transaction);
                        success = mainConnection.Status;
                    }
                }
                else
                {
                    // Reached when the preparatory statement failed; an error with the entry's ID
                    // and description follows.
                    mainConnection.Rollback(transaction);

                    transaction = null;

                    DialogHelper.ShowMessage(owner, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371477157)), item.ID, item.Desc), MessageKind.Error);
                }
            }

            // The openings part runs when the archive part succeeded or was not requested. Three
            // insert buffers on the main connection and one header read on the source are opened
            // whether or not copyOpenings is set, and all four are freed at the end.
            if (success)
            {
                // The header text gets its placeholder filled with a fixed value through
                // string.Format. The same formatted text serves as insert buffer here and as the
                // source read by entry ID below.
                Shared.MyQuery headerInsert = mainConnection.AddQuery(string.Format(headerQueryText, StringTable.Get(-371555223)),
                                      new List<QueryParameter>
                                      {
                                          new QueryParameter
                                          {
                                              Name = StringTable.Get(-371524298),
                                              Value = item.ID
                                          }
                                      }, true, transaction);

                // Status is set to true on each buffer right after opening, overriding what the
                // fixed-value query reported.
                headerInsert.Status = true;

                Shared.MyQuery lineInsert = mainConnection.AddQuery(lineQueryText,
                                          new List<QueryParameter>
                                          {
                                              new QueryParameter
                                              {
                                                  Name = StringTable.Get(-371523698),
                                                  Value = StringTable.Get(-371563768)
                                              },
                                              new QueryParameter
                                              {
                                                  Name = StringTable.Get(-371523728),
                                                  Value = StringTable.Get(-371563768)
                                              },
                                              new QueryParameter
                                              {
                                                  Name = StringTable.Get(-371523742),
                                                  Value = StringTable.Get(-371563768)
                                              }
                                          }, true, transaction);

                lineInsert.Status = true;

                Shared.MyQuery itemInsert = mainConnection.AddQuery(itemQueryText,
                                          new List<QueryParameter>
                                          {
                                              new QueryParameter
                                              {
                                                  Name = StringTable.Get(-371525725),
                                                  Value = StringTable.Get(-371563768)
                                              },
                                              new QueryParameter
                                              {
                                                  Name = StringTable.Get(-371525681),
                                                  Value = StringTable.Get(-371563768)
                                              },
                                              new QueryParameter
                                              {
                                                  Name = StringTable.Get(-371525711),
                                                  Value = StringTable.Get(-371563768)
                                              }
                                          }, true, transaction);

                itemInsert.Status = true;

                // Read on the source connection, outside the transaction, for the entry's ID.
                Shared.MyQuery headerRead = source.AddQuery(string.Format(headerQueryText, StringTable.Get(-371555223)),
                                                    new List<QueryParameter>
                                                    {
                                                        new QueryParameter
                                                        {
                                                            Name = StringTable.Get(-371524298),
                                                            Value = item.ID
                                                        }
                                                    }, true);

                // Copying runs only when the source has header rows and copyOpenings is set;
                // success is always true at this point.
                if (headerRead.Status & success & copyOpenings)
                {
                    while (headerRead.Status & success)
                    {
                        string groupKey;

                        /*azhoz veszek id-t*/
                        groupKey = headerRead.FieldGet(StringTable.Get(-371524298));
                        // The inner loop walks consecutive rows with the same key. When the key
                        // changes, the outer loop reads the new key and continues. Nothing runs
                        // between groups, so every row is visited once, in the order the source
                        // returns them.
                        while (headerRead.Status && groupKey == headerRead.FieldGet(StringTable.Get(-371524298)) & success)
                        {
                            bool copyRow;
                            double firstAmount, secondAmount;

                            // With onlyUnbalanced, rows of the third header type are skipped
                            // outright, and other rows are copied only when their two amounts
                            // differ after rounding. Without it, every row is copied.
                            if (onlyUnbalanced)
                            {
                                if (headerRead.FieldGet(StringTable.Get(-371546905)) == StringTable.Get(-371562066))
                                {
                                    copyRow = false;
                                }
                                else
                                {
                                    // Which pair of amounts is compared depends on whether the
                                    // row's account field equals the accountKey read at the start.
                                    if (accountKey == headerRead.FieldGet(StringTable.Get(-371523656)))
                                    {
                                        firstAmount = headerRead.FieldGetDouble(StringTable.Get(-371523670));
                                        secondAmount = headerRead.FieldGetDouble(StringTable.Get(-371558437));
                                    }
                                    else
                                    {
                                        firstAmount = headerRead.FieldGetDouble(StringTable.Get(-371523684));
                                        secondAmount = headerRead.FieldGetDouble(StringTable.Get(-371558451));
                                    }

                                    // Both amounts are rounded to 2 decimals, with midpoints away
                                    // from zero, before comparing. So 12.344 and 12.341 both
                                    // become 12.34 and the row is skipped, while 12.35 against
                                    // 12.34 copies it.
                                    firstAmount = Math.Round(firstAmount, 2, MidpointRounding.AwayFromZero);
                                    secondAmount = Math.Round(secondAmount, 2, MidpointRounding.AwayFromZero);

                                    if (firstAmount != secondAmount)
                                    {
                                        copyRow = true;
                                    }
                                    else
                                    {
                                        copyRow = false;
                                    }
                                }
                            }
                            else
                            {
                                copyRow = true;
                            }

                            // Each copied header is written with a new code for its type, and then
                            // its lines and items are copied under that code. Skipped rows only
                            // advance the cursor.
                            if (copyRow)
                            {
                                string recordType, assignedCode, oldCode;

                                headerInsert.ClearFieldsInfo();

                                recordType = headerRead.FieldGet(StringTable.Get(-371546905));
                                // oldCode is saved before the fields are overwritten, because it
                                // selects this header's lines and items in the source.
                                oldCode = headerRead.FieldGet(StringTable.Get(-371523756));

                                for (int index = 0; index < headerRead.FieldCount; index++)
                                {
                                    headerInsert.FieldPut(index, headerRead.FieldGet(index));
                                }

                                // After the positional copy, these numeric fields are put again as
                                // doubles with 6 or 2 decimals each.
                                headerInsert.FieldPut(StringTable.Get(-371587775), headerRead.FieldGetDouble(StringTable.Get(-371587775)), 6, false);
                                headerInsert.FieldPut(StringTable.Get(-371523670), headerRead.FieldGetDouble(StringTable.Get(-371523670)), 2, false);
                                headerInsert.FieldPut(StringTable.Get(-371523684), headerRead.FieldGetDouble(StringTable.Get(-371523684)), 2, false);
                                headerInsert.FieldPut(StringTable.Get(-371558437), headerRead.FieldGetDouble(StringTable.Get(-371558437)), 2, false);
                                headerInsert.FieldPut(StringTable.Get(-371558451), headerRead.FieldGetDouble(StringTable.Get(-371558451)), 2, false);
                                headerInsert.FieldPut(StringTable.Get(-371477185), headerRead.FieldGetDouble(StringTable.Get(-371477185)), 6, false);
                                headerInsert.FieldPut(StringTable.Get(-371477215), headerRead.FieldGetDouble(StringTable.Get(-371477215)), 2, false);

                                // The new code comes from the counter for the row's type, and that
                                // counter then advances. With firstCode holding 41, the row gets
                                // 41 and firstCode becomes ToPaddedText(42, 6). A type outside the
                                // three gets an empty code and leaves every counter unchanged.
                                if (recordType == StringTable.Get(-371546903))
                                {
                                    assignedCode = firstCode;
                                    firstCode = formatter.ToPaddedText(formatter.ToInt(firstCode) + 1, 6);
                                } else if (recordType == StringTable.Get(-371540775))
                                {
                                    assignedCode = secondCode;
                                    secondCode = formatter.ToPaddedText(formatter.ToInt(secondCode) + 1, 6);
                                } else if (recordType == StringTable.Get(-371562066))
                                {
                                    assignedCode = thirdCode;
                                    thirdCode = formatter.ToPaddedText(formatter.ToInt(thirdCode) + 1, 6);
                                }
                                else
                                {
                                    assignedCode = string.Empty;
                                }

                                headerInsert.FieldPut(StringTable.Get(-371523756), assignedCode);
                                // Another field is set to an empty string on every copied header.
                                headerInsert.FieldPut(StringTable.Get(-371567313), string.Empty);

                                // Lines and items are copied only after the header insert
                                // succeeded.
                                success = headerInsert.Insert(StringTable.Get(-371564714), transaction) >= 0;

                                if (success)
                                {
                                    // Lines are read from the source by entry ID, record type and
                                    // the header's old code, so only this header's lines are
                                    // picked up.
                                    Shared.MyQuery lineRead = source.AddQuery(lineQueryText,
                                                                      new List<QueryParameter>
                                                                      {
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371523698),
                                                                              Value = item.ID
                                                                          },
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371523728),
                                                                              Value = recordType
                                                                          },
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371523742),
                                                                              Value = oldCode
                                                                          }
                                                                      }, true);

                                    while (lineRead.Status & success)
                                    {
                                        string lineNumber;

                                        lineInsert.ClearFieldsInfo();

                                        // Each line takes the current lineCode, and lineCode then
                                        // advances at width 7. This counter runs across all
                                        // headers of the entry, not per header.
                                        lineNumber = lineCode;
                                        lineCode = formatter.ToPaddedText(formatter.ToInt(lineCode) + 1, 7);

                                        for (int index = 0; index < lineRead.FieldCount; index++)
                                        {
                                            lineInsert.FieldPut(index, lineRead.FieldGet(index));
                                        }

                                        lineInsert.FieldPut(StringTable.Get(-371523768), lineRead.FieldGetDouble(StringTable.Get(-371523768)), 2, false);
                                        lineInsert.FieldPut(StringTable.Get(-371557855), lineRead.FieldGetDouble(StringTable.Get(-371557855)), 0, false);
                                        lineInsert.FieldPut(StringTable.Get(-371557869), lineRead.FieldGetDouble(StringTable.Get(-371557869)), 6, false);
                                        lineInsert.FieldPut(StringTable.Get(-371523796), lineRead.FieldGetDouble(StringTable.Get(-371523796)), 2, false);
                                        lineInsert.FieldPut(StringTable.Get(-371523810), lineRead.FieldGetDouble(StringTable.Get(-371523810)), 0, false);
                                        // The line is linked to the new header through
                                        // assignedCode and gets its own new number; the numeric
                                        // fields before this are put again with 2, 0 or 6
                                        // decimals.
                                        lineInsert.FieldPut(StringTable.Get(-371523742), assignedCode);
                                        lineInsert.FieldPut(StringTable.Get(-371570838), lineNumber);

                                        success = lineInsert.Insert(StringTable.Get(-371561718), transaction) >= 0;
                                        lineRead.Skip();
                                    }

                                    source.FreeQuery(lineRead);
                                }

                                if (success)
                                {
                                    // Items are read the same way as lines: by entry ID, record
                                    // type and old header code.
                                    Shared.MyQuery itemRead = source.AddQuery(itemQueryText,
                                                                      new List<QueryParameter>
                                                                      {
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371525725),
                                                                              Value = item.ID
                                                                          },
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371525681),
                                                                              Value = recordType
                                                                          },
                                                                          new QueryParameter
                                                                          {
                                                                              Name = StringTable.Get(-371525711),
                                                                              Value = oldCode
                                                                          }
                                                                      }, true);

                                    while (itemRead.Status & success)
                                    {
                                        string itemNumber;

                                        itemInsert.ClearFieldsInfo();

                                        itemNumber = itemCode;
                                        itemCode = formatter.ToPaddedText(formatter.ToInt(itemCode) + 1, 7);

                                        for (int index = 0; index < itemRead.FieldCount; index++)
                                        {
                                            itemInsert.FieldPut(index, itemRead.FieldGet(index));
                                        }

                                        itemInsert.FieldPut(StringTable.Get(-371586779), itemRead.FieldGetDouble(StringTable.Get(-371586779)), 2, false);
                                        itemInsert.FieldPut(StringTable.Get(-371586943), itemRead.FieldGetDouble(StringTable.Get(-371586943)), 2, false);
                                        itemInsert.FieldPut(StringTable.Get(-371563531), itemRead.FieldGetDouble(StringTable.Get(-371563531)), 0, false);
                                        itemInsert.FieldPut(StringTable.Get(-371586791), itemRead.FieldGetDouble(StringTable.Get(-371586791)), 2, false);
                                        itemInsert.FieldPut(StringTable.Get(-371586793), itemRead.FieldGetDouble(StringTable.Get(-371586793)), 2, false);
                                        itemInsert.FieldPut(StringTable.Get(-371586805), itemRead.FieldGetDouble(StringTable.Get(-371586805)), 2, false);
                                        itemInsert.FieldPut(StringTable.Get(-371586819), itemRead.FieldGetDouble(StringTable.Get(-371586819)), 6, false);
                                        itemInsert.FieldPut(StringTable.Get(-371560390), itemRead.FieldGetDouble(StringTable.Get(-371560390)), 6, false);
                                        // Three fields take values from the source item, two of
                                        // them its original type and header code. The header code
                                        // field is then overwritten with assignedCode, and the
                                        // item gets its number from itemCode.
                                        itemInsert.FieldPut(StringTable.Get(-371560404), itemRead.FieldGet(StringTable.Get(-371525681)));
                                        itemInsert.FieldPut(StringTable.Get(-371560418), itemRead.FieldGet(StringTable.Get(-371525711)));
                                        itemInsert.FieldPut(StringTable.Get(-371560448), itemRead.FieldGet(StringTable.Get(-371564541)));
                                        itemInsert.FieldPut(StringTable.Get(-371559452), itemRead.FieldGetDouble(StringTable.Get(-371559452)), 2, false);
                                        itemInsert.FieldPut(StringTable.Get(-371525711), assignedCode);
                                        itemInsert.FieldPut(StringTable.Get(-371560364), itemNumber);

                                        success = itemInsert.Insert(StringTable.Get(-371564631), transaction) >= 0;
                                        itemRead.Skip();
                                    }

                                    itemRead.FreeQuery();
                                }
                            }

                            // The cursor advances for copied and skipped rows alike; a failure
                            // ends both loops at their next test.
                            headerRead.Skip();
                        }
                    }
                } else if (copyOpenings)
                {
                    // Reached when copyOpenings is set but the source has no header rows for the
                    // entry. Everything done so far for the entry is rolled back and the result
                    // becomes false. The message is shown as information and logged in a new
                    // transaction that is committed at once.
                    mainConnection.Rollback(transaction);

                    success = false;

                    DialogHelper.ShowMessage(owner, localizer.Translate(StringTable.Get(-371523883)), string.Format(localizer.Translate(StringTable.Get(-371477229)), item.ID, item.Desc), MessageKind.Information);

                    transaction = mainConnection.BeginTransaction();

                    mainConnection.Log(string.Format(localizer.Translate(StringTable.Get(-371477229)), item.ID, item.Desc), transaction);

                    mainConnection.Commit(transaction);
                    transaction = null;
                }

                // All four queries are freed here, whether or not anything was copied.
                headerInsert.FreeQuery();
                lineInsert.FreeQuery();
                itemInsert.FreeQuery();
                headerRead.FreeQuery();
            }

                // Each counter holds the next unused code, so one less is stored. If firstCode
                // started at 41 and two headers took 41 and 42, it now holds 43 and 42 is written.
                // A counter that assigned nothing stores its start value minus one. The five
                // writes run in order and stop at the first failure.
                if (success)
                {
                    success = queryService.ExecuteUpdateWithCode(StringTable.Get(-371546903), formatter.ToInt(firstCode) - 1, transaction);

                    if (success)
                    {
                        success = queryService.ExecuteUpdateWithCode(StringTable.Get(-371540775), formatter.ToInt(secondCode) - 1, transaction);
                    }

                    if (success)
                    {
                        success = queryService.ExecuteUpdateWithCode(StringTable.Get(-371562066), formatter.ToInt(thirdCode) - 1, transaction);
                    }

                    if (success)
                    {
                        success = queryService.ExecuteUpdateWithCode(StringTable.Get(-371557542), formatter.ToInt(lineCode) - 1, transaction);
                    }

                    if (success)
                    {
                        success = queryService.ExecuteUpdateWithCode(StringTable.Get(-371556359), formatter.ToInt(itemCode) - 1, transaction);
                    }

                    if (success)
                    {
                        // Stamps the entry with the current date and time as text, keyed by its
                        // ID.
                        success = mainConnection.Execute(StringTable.Get(-371477257),
                                          new List<QueryParameter>
                                          {
                                              new QueryParameter
                                              {
                                                  Name = StringTable.Get(-371477297),
                                                  Value = formatter.ToDateTimeText(DateTime.Now)
                                              },
                                              new QueryParameter
                                              {
                                                  Name = StringTable.Get(-371555574),
                                                  Value = item.ID
                                              }
                                          }, transaction) >= 0;
                    }
                }

                if (success)
                {
                    // The whole entry is committed first. The success message is then shown and
                    // logged in a second transaction of its own.
                    mainConnection.Commit(transaction);

                    DialogHelper.ShowMessage(owner, localizer.Translate(StringTable.Get(-371523883)), string.Format(localizer.Translate(StringTable.Get(-371477327)), item.ID, item.Desc), MessageKind.Information);

                    transaction = mainConnection.BeginTransaction();

                    mainConnection.Log(string.Format(localizer.Translate(StringTable.Get(-371477327)), item.ID, item.Desc), transaction);

                    mainConnection.Commit(transaction);
                }
                else
                {
                    // A null transaction was already rolled back or committed by an earlier
                    // branch, so only one that is still open is rolled back here.
                    if (transaction != null)
                    {
                        mainConnection.Rollback(transaction);
                    }
                }

            // True only when the main transaction for this entry was committed.
            return success;
        }

        #endregion
    }
}
