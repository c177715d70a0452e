/*
 * Creates the database for the year after the stored one and copies the current data into it. The
 * constructor fills the form through SetupControls and shows the window at once. The mode combo
 * then controls which inputs can be edited, and the browse button picks the output folder.
 * CreateButton_Click does the work. It creates or prepares the target in the chosen mode and opens
 * a second MyConnect to it. It then builds the tables and copies a fixed list of tables row by row
 * from the shared connection. A final transaction resets base data, swaps the old year for the new
 * one in stored records and in database objects (through UpdateStoredProcedures), and saves a
 * shortcut through CreateShortcut. Each stage runs only while every earlier stage has succeeded,
 * tracked in a single flag.
 */
using IWshRuntimeLibrary;
using Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// Interaction logic for SetupWindow.xaml
    /// </summary>
    public sealed partial class SetupWindow : BaseWindow
    {
        // saját típusok
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));// nyelvi szövegek
        /// <summary>
        /// The shared connection taken from the global store. It is the source the tables are read
        /// from, and in the second mode it also runs the clearing statement and the settings
        /// update.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));// adatbázis
        /// <summary>
        /// Settings access. SaveRecordFields supplies the stored year, server, user and mode, and
        /// ReadFieldAndUpdate writes values back inside a caller's transaction.
        /// </summary>
        private readonly QueryService queryService = new QueryService();// beállítások
        /// <summary>
        /// Used for the year arithmetic, for value conversion during the row copy and for
        /// formatting the dates of the year range.
        /// </summary>
        private readonly Formatter formatter = new Formatter();// formázó

        // saját változók
        private readonly string currentDatabase;// aktuális adatbázis
        private readonly string taxName;// ADONÉV
        private readonly string turnoverId;// FORGALMID
        private readonly int bookingYear;// könyvelés éve

        /// <summary>
        /// konstruktor
        /// </summary>
        /// <param name="p_db">aktuális adatbázis</param>
        /// <param name="p_adonev">ADONÉV</param>
        /// <param name="p_forgalmi">FORGALMID</param>
        /// <param name="p_ev">könyvelés éve</param>
        public SetupWindow(string p_db, string p_adonev, string p_forgalmi, string p_nev, int p_ev)
        {
            // The main window becomes the owner, so this window is tied to it from the moment it
            // is created.
            Owner = Application.Current.MainWindow;

            // paraméterek feldolgozása
            currentDatabase = p_db;
            taxName = p_adonev;
            turnoverId = p_forgalmi;
            bookingYear = p_ev;

            // InitializeComponent must run before SetupControls, which writes into the named
            // controls it creates.
            InitializeComponent();

            SetupControls();

            // Show is modeless, so the constructor returns while the window stays open. Creating
            // the object is all a caller needs to display it.
            Show();
        }

        /// <summary>
        /// beállítja az ablakot
        /// </summary>
        private void SetupControls()
        {
            // adatbázis
            List<ListItem> locComboItems = new List<ListItem>
            {
                new ListItem { Item = StringTable.Get(-371480318), Desc = localizer.Translate(StringTable.Get(-371480329)) },
                new ListItem { Item = StringTable.Get(-371565134), Desc = localizer.Translate(StringTable.Get(-371480355)) },
            };

            // szöveges mezők
            databaseNameBox.Text = StringTable.Get(-371477399) + formatter.bli(formatter.ToInt(queryService.SaveRecordFields(StringTable.Get(-371555379))) + 1);
            // Server and user come straight from the stored settings. The name box above gets a
            // fixed prefix plus formatter.bli of the stored year plus one, so a stored 2023 is
            // shown with the value built from 2024.
            serverBox.Text = queryService.SaveRecordFields(StringTable.Get(-371480922));
            userBox.Text = queryService.SaveRecordFields(StringTable.Get(-371480938));

            // adatbázis módok
            modeSelector.ItemsSource = locComboItems;
            // Index 0 is chosen only when the stored mode equals the first item's key. Every other
            // stored value, including an empty one, selects the second item. Each ListItem pairs a
            // key with a translated label, and only the key is compared anywhere else in the
            // class.
            modeSelector.SelectedIndex = (queryService.SaveRecordFields(StringTable.Get(-371480907)) == StringTable.Get(-371480318)) ? 0 : 1;

            // fájlútvonal alapértelmezetten az alkalmazás mappája
            outputPathBox.Text = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        }

        /// <summary>
        /// eseménykezelő
        /// 
        /// változások adatbázis módok között
        /// </summary>
        /// <param name="p_sender">küldő objektum</param>
        /// <param name="p_eventArgs">vezérlő kijelöléseinek változása</param>
        private void ModeSelector_SelectionChanged(object p_sender, System.Windows.Controls.SelectionChangedEventArgs p_eventArgs)
        {
            // SelectedItem is cast straight to ListItem. The five inputs are enabled only for the
            // second item's key or one further key, and are disabled for the first item, whose
            // target is a file under outputPathBox.
            ListItem locSelectedItem = (ListItem)modeSelector.SelectedItem;

            // beviteli mezők aktiválása vagy inaktiválása
            databaseNameBox.IsEnabled = serverBox.IsEnabled = userBox.IsEnabled = passwordBox.IsEnabled = clearExistingCheckBox.IsEnabled = (locSelectedItem.Item == StringTable.Get(-371565134) || locSelectedItem.Item == StringTable.Get(-371480414));
        }

        /// <summary>
        /// eseménykezelő
        /// 
        /// mappaválasztó gomb kattintása
        /// </summary>
        /// <param name="p_sender">küldő objektum</param>
        /// <param name="p_eventArgs">esemény paraméterei</param>
        private void BrowseButton_Click(object p_sender, RoutedEventArgs p_eventArgs)
        {
            // The current folder text is handed to DialogHelper.apf together with this window as
            // owner.
            string locFilePath = DialogHelper.apf(this, outputPathBox.Text);

            // A null or empty result leaves the previous folder in place, so dismissing the picker
            // keeps the default program folder.
            if (locFilePath != null && locFilePath != string.Empty)
            {
                outputPathBox.Text = locFilePath;
            }
        }

        /// <summary>
        /// aktiválja a tárolt eljárások használatát és a tárolt eljárásban szereplő régi év értékét kicseréli az újra
        /// </summary>
        /// <param name="p_sender">MyConnnec objektum a kapcsolat végpontjával</param>
        /// <param name="p_oldYear">régi érték, amit ki kell cserélni</param>
        /// <param name="p_newYear">új érték, erre kell kicserélni a régit</param>
        /// <param name="p_transaction">tranzakció amihez a lekérdezés tartozik</param>
        /// <returns>sikeres végrehajtás esetén true</returns>
        private bool UpdateStoredProcedures(MyConnect p_sender, string p_oldYear, string p_newYear, DbTransaction p_transaction)
        {
            // Starts as true and turns false at the first failed step. The loop condition reads
            // it, so no further object is altered after a failure.
            bool result = true;

            // Both year strings must be exactly four characters. Anything else returns false at
            // once without querying: "2024" with "24" fails.
            if (p_oldYear.Length == 4 && p_newYear.Length == 4)
            {
                // kicserélendő adatbázis objektumok
                string[] locDatabaseObjects = new[]
                {
                    StringTable.Get(-371477412),
                    StringTable.Get(-371582708),
                    StringTable.Get(-371477438),
                    StringTable.Get(-371477432),
                    StringTable.Get(-371477442),
                    StringTable.Get(-371582966),
                    StringTable.Get(-371477468),
                    StringTable.Get(-371477462),
                    StringTable.Get(-371477488),
                    StringTable.Get(-371477498),
                    StringTable.Get(-371477492),
                    StringTable.Get(-371582243),
                    StringTable.Get(-371476494),
                    StringTable.Get(-371476488),
                    StringTable.Get(-371476498),
                };

                // lekérdezés száma
                for (int locQuery = 0; locQuery < locDatabaseObjects.Length && result; locQuery++)
                {
                    MyQuery locQueryResult;
                    // For each object name, the definition query runs with the name as its single
                    // parameter. The altered text is then written back with the alter statement,
                    // which takes both the definition and the name.
                    string locDefString = StringTable.Get(-371476524);
                    string locAlterString = StringTable.Get(-371476562);

                    QueryParameter locObjectParameter = new QueryParameter();
                    locObjectParameter.SetName(StringTable.Get(-371476633));
                    locObjectParameter.SetValue(locDatabaseObjects[locQuery]);

                    // The read runs inside the caller's transaction, so a later rollback by the
                    // caller also undoes every definition rewritten here.
                    locQueryResult = p_sender.AddQuery(locDefString, new List<QueryParameter>
                    {
                        locObjectParameter,
                    }, true, p_transaction);

                    // A failed read ends the loop with false. The definition field is read only
                    // when the query succeeded.
                    if (locQueryResult.Status)
                    {
                        string locOldDef;
                        string locNewDef;
                        locOldDef = locQueryResult.FieldGet(StringTable.Get(-371476632));
                        // string.Replace changes every occurrence of the old year in the
                        // definition text. With "2023" and "2024", each "2023" becomes "2024", and
                        // a definition without the old year is written back unchanged.
                        locNewDef = locOldDef.Replace(p_oldYear, p_newYear);

                        QueryParameter locDefParameter = new QueryParameter();
                        locDefParameter.SetName(StringTable.Get(-371476632));
                        locDefParameter.SetValue(locNewDef);

                        QueryParameter locNameParameter = new QueryParameter();
                        locNameParameter.SetName(StringTable.Get(-371476633));
                        locNameParameter.SetValue(locDatabaseObjects[locQuery]);

                        // Execute must return zero or more to count as success. A negative return
                        // sets result to false and stops the loop.
                        result = p_sender.Execute(locAlterString, new List<QueryParameter>
                        {
                            locDefParameter,
                            locNameParameter,
                        }, p_transaction) >= 0;
                    }
                    else
                    {
                        result = false;
                    }

                    // The query is freed on both the success and the failure path before the loop
                    // condition checks result again.
                    p_sender.FreeQuery(locQueryResult);
                }
            }
            else
            {
                result = false;
            }

            // True only when all fifteen objects were read and rewritten, and false on bad year
            // lengths or the first failed step.
            return result;
        }

        /// <summary>
        /// létrehoz egy parancsikont
        /// </summary>
        /// <param name="p_path">munkakönyvtár a parancsikonnak</param>
        /// <param name="p_exe">futtatandó alkalmazás útvonala</param>
        /// <param name="p_name">fájlnév a parancsikonnak</param>
        /// <param name="p_dbtype">adatbázis módja</param>
        /// <param name="p_alias">alapadatbázis neve vagy szervernév</param>
        /// <returns>kimeneti paraméter: sikeres műveletvégzés esetén a parancsikon leírása különben üres karakterlánc</returns>
        private string CreateShortcut(string p_path, string p_exe, string p_name, string p_dbtype, string p_alias)
        {
            // Stays empty unless execution reaches the description assignment. It is the only
            // value returned.
            string locExportStatus = string.Empty;// exportálási műveletvégzés

            try
            {
                ShellHost locShell;
                string locTargetLink;
                string locDescription;
                // Held as object because Items.Item takes its key by ref.
                object locFolder = StringTable.Get(-371476643);

                locShell = new ShellHost();
                // The link path is the folder value returned for locFolder, then a fixed string,
                // the shortcut name and a fixed suffix.
                locTargetLink = (string)((IShortcutCollection)locShell).Items.Item(ref locFolder) + StringTable.Get(-371476718) + p_name + StringTable.Get(-371476739);

                // GetItem returns a shortcut object for that path. Its properties are only written
                // to disk when Save runs.
                IWshShortcut locWshShortcut = (IWshShortcut)((IShortcutCollection)locShell).GetItem(locTargetLink);// Windows Script Host objektuma

                // leírás lementése a kimeneti paraméterbe
                locWshShortcut.Description = locDescription = StringTable.Get(-371476768) + p_name;
                // The description is copied into the return value before the target, arguments and
                // working directory are set and saved.
                locExportStatus = locDescription;
                // végrehajtás útvonala
                locWshShortcut.TargetPath = p_exe;
                // paraméterek
                locWshShortcut.Arguments = p_dbtype + StringTable.Get(-371548964) + p_alias;
                // indítópath
                locWshShortcut.WorkingDirectory = p_path;

                // parancsikon mentése
                locWshShortcut.Save();
            }
            catch
            {
            }

            // Any exception from the shell objects is swallowed, and the method returns whatever
            // locExportStatus held at that moment.
            return locExportStatus;
        }

        /// <summary>
        /// eseménykezelő
        /// 
        /// új adatbázis hozzáadása gomb kattintása
        /// </summary>
        /// <param name="p_sender">küldő objektum</param>
        /// <param name="p_eventArgs">esemény paraméterei</param>
        private void CreateButton_Click(object p_sender, RoutedEventArgs p_eventArgs)
        {
            // This single flag carries success through every stage. Each later block checks it, so
            // a failure in one stage skips all the rest.
            bool locContinue = true;// folytatás feltételének vizsgálata

            // The wait cursor is set application-wide and put back to the arrow as the last step
            // of the method.
            Mouse.OverrideCursor = Cursors.Wait;

            MyConnect locNewDatabase;

            ListItem locSelectedItem = (ListItem)modeSelector.SelectedItem;

            // The typed name is used only for the clearing statement. The target year is
            // recomputed from the stored year below rather than read from the box.
            string locNewYear = databaseNameBox.Text;
            string locOldYear;
            locOldYear = queryService.SaveRecordFields(StringTable.Get(-371555379));
            string locDatabase;
            // locDatabase is formatter.bli of the stored year plus one, the same value
            // SetupControls shows after the prefix. It names the file, sets the date range,
            // replaces the old year and names the shortcut.
            locDatabase = formatter.bli(formatter.ToInt(locOldYear) + 1);
            string locMdfFileName = string.Empty;

            // The first mode builds a file target in the output folder, and the second works on a
            // server database. Any other selection skips both blocks with the flag still true.
            if (locSelectedItem.Item == StringTable.Get(-371480318))
            {
                // The file name comes from a fixed format filled with locDatabase, joined onto the
                // folder typed or picked in outputPathBox.
                locMdfFileName = Path.Combine(outputPathBox.Text, string.Format(StringTable.Get(-371476791), locDatabase));

                string locMdfPath = locMdfFileName;

                // When ArchiveService.bdi returns true for the path, an error naming the path is
                // shown, the flag turns false and nothing is created.
                if (!ArchiveService.bdi(locMdfPath))
                {
                    locContinue = true;
                }
                else
                {
                    DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371476829)), locMdfPath), MessageKind.Error);
                    locContinue = false;
                }

                if (locContinue)
                {
                    // CreateDatabase reports success as a bool. On false, the connection's
                    // LastError is shown and the flag stays false.
                    locContinue = connection.CreateDatabase(locMdfFileName);

                    if (!locContinue)
                    {
                        DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), connection.LastError, MessageKind.Error);
                    }
                }
            }
            else if (locSelectedItem.Item == StringTable.Get(-371565134))
            {
                // Only a checked box runs the clearing statement. An unchecked box leaves the flag
                // true and goes straight to connecting.
                if (clearExistingCheckBox.IsChecked == true)
                {
                    DbTransaction locTransaction = connection.BeginTransaction();
                    // The statement is a fixed prefix, the typed name with one fixed substring
                    // removed, and a fixed suffix, run in a transaction on the shared connection.
                    connection.Execute(StringTable.Get(-371476833) + (locNewYear.Replace(StringTable.Get(-371553918), string.Empty)) + StringTable.Get(-371476874), new List<QueryParameter>(), locTransaction);

                    // Success is read from connection.Status after Execute, not from Execute's
                    // return value.
                    locContinue = connection.Status;

                    if (connection.Status)
                    {
                        // Mode, server, name and user are stored in the same transaction. They are
                        // saved only when the clearing statement succeeded and the commit runs.
                        queryService.ReadFieldAndUpdate(locTransaction, StringTable.Get(-371480907), (string)modeSelector.SelectedValue);
                        queryService.ReadFieldAndUpdate(locTransaction, StringTable.Get(-371480922), serverBox.Text);
                        queryService.ReadFieldAndUpdate(locTransaction, StringTable.Get(-371480896), databaseNameBox.Text);
                        queryService.ReadFieldAndUpdate(locTransaction, StringTable.Get(-371480938), userBox.Text);

                        connection.Commit(locTransaction);
                    }
                    else
                    {
                        // On failure, the settings are not written, the transaction is rolled back
                        // and LastError is shown.
                        connection.Rollback(locTransaction);
                        DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), connection.LastError, MessageKind.Error);
                    }
                }
            }

            if (locContinue)
            {
                // The second connection targets the created file in the first mode and the typed
                // name otherwise, using the typed server, user and password.
                locNewDatabase = new MyConnect(
                    locSelectedItem.Item, 
                    serverBox.Text, 
                    (locSelectedItem.Item == StringTable.Get(-371480318) ? locMdfFileName : databaseNameBox.Text), 
                    userBox.Text, 
                    passwordBox.Password,
                    string.Empty
                );

                // A failed connect skips every copy step and goes to the error branch near the
                // end, which shows and logs the server and name.
                if (locNewDatabase.Connect(userBox.Text,passwordBox.Password,string.Empty, string.Empty))
                {
                    int locCounter;
                    string[] locTables2019;
                    string locSelect;

                    // Reconnect is switched off on the new connection before any schema or data
                    // work begins.
                    locNewDatabase.Reconnect = false;
                    // locCounter indexes locTables2019 in the copy loop and advances once per
                    // name, whether or not the table was copied.
                    locCounter = 0;
                    // átmásolandó táblák
                    locTables2019 = new[]
                    {
                        StringTable.Get(-371476887),
                        StringTable.Get(-371476899),
                        StringTable.Get(-371476927),
                        StringTable.Get(-371476939),
                        StringTable.Get(-371563448),
                        StringTable.Get(-371562551),
                        StringTable.Get(-371476935),
                        StringTable.Get(-371571911),
                        StringTable.Get(-371476947),
                        StringTable.Get(-371476975),
                        StringTable.Get(-371476989),
                        StringTable.Get(-371478027),
                        StringTable.Get(-371561712),
                        StringTable.Get(-371561721),
                        StringTable.Get(-371541554),
                        StringTable.Get(-371541606),
                        StringTable.Get(-371555577),
                        StringTable.Get(-371541674),
                        StringTable.Get(-371478041),
                        StringTable.Get(-371479902),
                        StringTable.Get(-371562916),
                        StringTable.Get(-371479939),
                        StringTable.Get(-371480012),
                        StringTable.Get(-371479895),
                        StringTable.Get(-371478038),
                        StringTable.Get(-371564856),
                        StringTable.Get(-371546168),
                        StringTable.Get(-371561743),
                        StringTable.Get(-371479933),
                        StringTable.Get(-371478063),
                        StringTable.Get(-371561756),
                        StringTable.Get(-371478076),
                        StringTable.Get(-371478069),
                        StringTable.Get(-371561749),
                        StringTable.Get(-371561792),
                        StringTable.Get(-371564895),
                        StringTable.Get(-371479946),
                        StringTable.Get(-371564915),
                        StringTable.Get(-371478082),
                        StringTable.Get(-371561801),
                        StringTable.Get(-371478107),
                        StringTable.Get(-371479968),
                        StringTable.Get(-371479977),
                        StringTable.Get(-371561823),
                        StringTable.Get(-371479974),
                        StringTable.Get(-371478104),
                        StringTable.Get(-371479999),
                        StringTable.Get(-371488412)
                    };

                    // One TextHolder supplies both the full definition sequence for the schema
                    // step and the lookup by table name in the copy step.
                    TextHolder locThisYearTablexes = new TextHolder();// tábladefiníciók
                    // locSelect is a format string; each table's name is filled into it for both
                    // the source read and the insert buffer.
                    locSelect = StringTable.Get(-371562485);

                    // séma ellenőrzése/létrehozása
                    foreach (TableDefinition locTableDefinition in locThisYearTablexes.vm())
                    {
                        // Null entries are skipped. Each definition is created in its own
                        // transaction, and the first failure breaks out with the flag false, which
                        // also keeps the copy loop from starting.
                        if (locTableDefinition != null)
                        {
                            DbTransaction locTableCreate;

                            locTableCreate = locNewDatabase.BeginTransaction();
                            locContinue = locNewDatabase.CreateTable(locTableDefinition, locTableCreate);

                            if (locContinue)
                            {
                                connection.Commit(locTableCreate);
                            }
                            else
                            {
                                connection.Rollback(locTableCreate);
                                break;
                            }
                        }
                    }

                    // táblafeltöltések
                    while (locContinue && locCounter < locTables2019.Length)
                    {
                        // Tables are copied in the order of locTables2019. The loop ends after the
                        // last name or at the first table whose insert failed.
                        TableDefinition locTableDefName;

                        // tábladefiníció keresése név alapján
                        locTableDefName = locThisYearTablexes.vm(locTables2019[locCounter]);

                        // A name with no matching definition is skipped, and the counter still
                        // advances to the next name.
                        if (locTableDefName != null)
                        {
                            string locDefinedSelect;
                            MyQuery locSelectRecord;
                            MyQuery locInsertRecord;
                            DbTransaction locCopyTransaction;

                            locDefinedSelect = string.Format(locSelect, locTableDefName.Table);
                            // Rows are read from the shared connection, which is the source of the
                            // copy.
                            locSelectRecord = connection.AddQuery(locDefinedSelect, new List<QueryParameter>(), true);

                            // If the source query does not succeed, this table is skipped without
                            // changing the flag.
                            if (locSelectRecord.Status)
                            {
                                // adatok beillesztése
                                locInsertRecord = locNewDatabase.AddQuery(locDefinedSelect, new List<QueryParameter>(), true);
                                // The same select text opened on the new database serves as the
                                // buffer whose fields are filled and inserted. Every row of one
                                // table goes into a single transaction.
                                locCopyTransaction = locNewDatabase.BeginTransaction();
                                locContinue = true;

                                // The loop runs while the source still has a current row. Skip
                                // below moves on, and Status turning false ends the table.
                                while (locSelectRecord.Status && locContinue)
                                {
                                    object locValue;
                                    string locValueType;// mező adattípusa

                                    for (int index = 0; index < locSelectRecord.FieldCount; index++)
                                    {
                                        // The type name picks how the value moves. The first,
                                        // fifth and fallback branches copy it as returned. The
                                        // second and third pass it through formatter.nxq with 0 or
                                        // 6 and false. The fourth puts nothing for that index. The
                                        // single time type copies the raw object.
                                        locValueType = locSelectRecord.GetType(index);
                                        if (locValueType == StringTable.Get(-371481198)
                                             || locValueType == StringTable.Get(-371481204)
                                             || locValueType == StringTable.Get(-371481221)
                                             || locValueType == StringTable.Get(-371481239)
                                             || locValueType == StringTable.Get(-371481274)
                                        )
                                        {
                                            // karakter típusú értékadás
                                            locInsertRecord.FieldPut(index, locSelectRecord.FieldGet(index));
                                        }
                                        else if (locValueType == StringTable.Get(-371481292)
                                                 || locValueType == StringTable.Get(-371481311)
                                                 || locValueType == StringTable.Get(-371481327)
                                        )
                                        {
                                            locValue = locSelectRecord.FieldGet(index);
                                            // The third argument is the only difference from the
                                            // next group, which passes 6 instead of 0.
                                            locInsertRecord.FieldPut(index, formatter.nxq(locValue), 0, false);
                                        }
                                        else if (locValueType == StringTable.Get(-371481334)
                                                 || locValueType == StringTable.Get(-371481350)
                                                 || locValueType == StringTable.Get(-371481365)
                                                 || locValueType == StringTable.Get(-371481384)
                                                 || locValueType == StringTable.Get(-371481399)
                                                 || locValueType == StringTable.Get(-371481434)
                                        )
                                        {
                                            locValue = locSelectRecord.FieldGet(index);
                                            locInsertRecord.FieldPut(index, formatter.nxq(locValue), 6, false);
                                        }
                                        else if (locValueType == StringTable.Get(-371481450)
                                                 || locValueType == StringTable.Get(-371481466)
                                                 || locValueType == StringTable.Get(-371481482)
                                        )
                                        {
                                            // ezek a típusok nem kerülnek átmásolásra
                                        }
                                        else if (locValueType == StringTable.Get(-371481498))
                                        {
                                            // idő típusú értékadás
                                            locValue = locSelectRecord.FieldGet(index);
                                            locInsertRecord.FieldPut(index, locValue);
                                        }
                                        else if (locValueType == StringTable.Get(-371481516)
                                                 || locValueType == StringTable.Get(-371481522)
                                                 || locValueType == StringTable.Get(-371481561)
                                                 || locValueType == StringTable.Get(-371481581)
                                                 || locValueType == StringTable.Get(-371481585)
                                        )
                                        {
                                            // bináris és egyéb típusok
                                            locInsertRecord.FieldPut(index, locSelectRecord.FieldGet(index));
                                        }
                                        else// egyéb típus
                                        {
                                            locInsertRecord.FieldPut(index, locSelectRecord.FieldGet(index));
                                        }
                                    }

                                    // Insert must return zero or more. A negative result ends this
                                    // table after the current row with the flag false.
                                    locContinue = locInsertRecord.Insert(locTableDefName.Table, locCopyTransaction) >= 0;
                                    // Skip advances the source even after a failed insert, but the
                                    // loop condition then stops the table.
                                    locSelectRecord.Skip();
                                }

                                // The table is committed as a whole, or rolled back, in which case
                                // the break leaves the copy loop with the flag false.
                                if (locContinue)
                                {
                                    locNewDatabase.Commit(locCopyTransaction);
                                }
                                else
                                {
                                    locNewDatabase.Rollback(locCopyTransaction);
                                    break;
                                }

                                // After a committed table, the insert buffer and then the source
                                // query are freed before the next name.
                                locInsertRecord.FreeQuery();
                            }

                            locSelectRecord.FreeQuery();
                        }

                        locCounter++;
                    }

                    // alapadatok táblatörlés
                    string locFundamentalDelete = queryService.GetOrSetValue(StringTable.Get(-371478113), null, null);

                    // The final transaction runs only with a non-empty stored statement and a
                    // successful schema and copy. Otherwise the else branch reports and logs an
                    // error.
                    if (locFundamentalDelete != string.Empty && locContinue)
                    {
                        DbTransaction locFundamentalDeletion;

                        // One transaction covers the stored statement, the date range, two further
                        // statements, the year replacement, the stored procedure update, the log
                        // and the commit, so any failure rolls all of them back together.
                        locFundamentalDeletion = locNewDatabase.BeginTransaction();
                        // The return value of this Execute is not checked, so the date block
                        // always runs next.
                        locNewDatabase.Execute(locFundamentalDelete, new List<QueryParameter>(), locFundamentalDeletion);

                        // kezdő- és záróidőpont beszúrása
                        if (locContinue)
                        {
                            DateTime locStart;
                            DateTime locEnd;

                            // The year is locDatabase converted back to an integer. For 2024 the
                            // range is 1 January 2024 to 31 December 2024, both passed through
                            // FormatDate.
                            locStart = new DateTime(formatter.ToInt(locDatabase), 1, 1);
                            locEnd = new DateTime(formatter.ToInt(locDatabase), 12, 31);

                            QueryParameter locStartParameter = new QueryParameter();
                            locStartParameter.SetName(StringTable.Get(-371487959));
                            locStartParameter.SetValue(formatter.FormatDate(locStart));

                            QueryParameter locEndParameter = new QueryParameter();
                            locEndParameter.SetName(StringTable.Get(-371487973));
                            locEndParameter.SetValue(formatter.FormatDate(locEnd));

                            locContinue = locNewDatabase.Execute(StringTable.Get(-371478129), new List<QueryParameter>
                            {
                                locStartParameter,
                                locEndParameter,
                            }, locFundamentalDeletion) >= 0;
                        }

                        if (locContinue)
                        {
                            // Each of these two fixed statements must return zero or more to keep
                            // the flag true.
                            locContinue = locNewDatabase.Execute(StringTable.Get(-371478182), new List<QueryParameter>(), locFundamentalDeletion) >= 0;
                        }

                        if (locContinue)
                        {
                            locContinue = locNewDatabase.Execute(StringTable.Get(-371478231), new List<QueryParameter>(), locFundamentalDeletion) >= 0;
                        }

                        // évszám cseréje a tárolt rekordokban
                        if (locContinue)
                        {
                            string locQuerySelect;
                            MyQuery locSelectResult;

                            locQuerySelect = StringTable.Get(-371563239);
                            // Rows are selected with a format filled with the stored year. Each
                            // row's value field is written back with the old year replaced by
                            // locDatabase, keyed by its key field.
                            locSelectResult = locNewDatabase.AddQuery(string.Format(StringTable.Get(-371478283), locOldYear), new List<QueryParameter>(), true, locFundamentalDeletion);

                            while (locSelectResult.Status && locContinue)
                            {
                                QueryParameter locReplacedParameter = new QueryParameter();
                                locReplacedParameter.SetName(StringTable.Get(-371563242));
                                // Replace changes every occurrence of the old year, so "2023"
                                // becomes "2024" wherever it appears, and a value without it is
                                // written back unchanged.
                                locReplacedParameter.SetValue(locSelectResult.FieldGet(StringTable.Get(-371563242)).Replace(locOldYear, locDatabase));

                                QueryParameter locKeyParameter = new QueryParameter();
                                locKeyParameter.SetName(StringTable.Get(-371563225));
                                locKeyParameter.SetValue(locSelectResult.FieldGet(StringTable.Get(-371563225)));

                                // The update must return zero or more. A failure ends the loop,
                                // and the later steps are skipped.
                                locContinue = locNewDatabase.Execute(locQuerySelect, new List<QueryParameter>
                                {
                                    locReplacedParameter,
                                    locKeyParameter
                                }, locFundamentalDeletion) >= 0;

                                locSelectResult.Skip();
                            }

                            // The selection is freed whether the loop ran out of rows or stopped
                            // on a failed update.
                            locSelectResult.FreeQuery();
                        }

                        // tárolt eljárások évszámának cseréje
                        if (locContinue)
                        {
                            // Both years must be four characters long here too, or
                            // UpdateStoredProcedures returns false and the transaction is rolled
                            // back.
                            locContinue = UpdateStoredProcedures(locNewDatabase, locOldYear, locDatabase, locFundamentalDeletion);
                        }

                        // exportálási parancsikon készítése
                        if (locContinue)
                        {
                            // The shortcut's working directory and its target program both sit in
                            // the running program's own folder.
                            string locExportTargetPathTemp = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                            string locExportStatus;

                            // The shortcut is named by locDatabase and gets the mode key plus an
                            // alias. In the first mode the alias is the file path wrapped in a
                            // fixed string on both sides; otherwise it is the typed name.
                            locExportStatus = CreateShortcut(locExportTargetPathTemp, Path.Combine(locExportTargetPathTemp, StringTable.Get(-371478325)), locDatabase, locSelectedItem.Item, locSelectedItem.Item == StringTable.Get(-371480318) ? StringTable.Get(-371400583) + locMdfFileName + StringTable.Get(-371400583) : databaseNameBox.Text);

                            // The result of CreateShortcut is not checked. Its description, or an
                            // empty string, goes into the log inside the same transaction and into
                            // the message after the commit.
                            locNewDatabase.Log(string.Format(localizer.Translate(StringTable.Get(-371478343)), locExportStatus), locFundamentalDeletion);

                            locNewDatabase.Commit(locFundamentalDeletion);
                            DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371523883)), string.Format(localizer.Translate(StringTable.Get(-371478343)), locExportStatus), MessageKind.Information);
                        }
                        else
                        {
                            // On failure everything since the transaction began is rolled back, so
                            // the error is logged in a fresh transaction that is committed on its
                            // own.
                            locNewDatabase.Rollback(locFundamentalDeletion);
                            DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371478379)), MessageKind.Error);

                            locFundamentalDeletion = locNewDatabase.BeginTransaction();
                            locNewDatabase.Log(localizer.Translate(StringTable.Get(-371478379)), locFundamentalDeletion);
                            locNewDatabase.Commit(locFundamentalDeletion);
                        }
                    }
                    else
                    {
                        DbTransaction locLogTransaction;

                        // This branch covers an empty stored statement as well as a failed schema
                        // or copy step. The error is shown and logged in its own transaction.
                        DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371478399)), MessageKind.Error);

                        locLogTransaction = locNewDatabase.BeginTransaction();
                        locNewDatabase.Log(localizer.Translate(StringTable.Get(-371478399)), locLogTransaction);
                        locNewDatabase.Commit(locLogTransaction);
                    }
                }
                else
                {
                    // The translated message is joined with the server and name by a fixed
                    // separator, and the same text is logged through the new connection.
                    DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371478403)) + StringTable.Get(-371548739) + serverBox.Text + StringTable.Get(-371548739) + databaseNameBox.Text, MessageKind.Error);

                    DbTransaction locLogTransaction = locNewDatabase.BeginTransaction();
                    locNewDatabase.Log(localizer.Translate(StringTable.Get(-371478403)) + StringTable.Get(-371548739) + serverBox.Text + StringTable.Get(-371548739) + databaseNameBox.Text, locLogTransaction);
                    locNewDatabase.Commit(locLogTransaction);
                }

                // kapcsolat bontása
                locNewDatabase.Disconnect();
            }

            // The arrow cursor is restored at the end of each path through the method.
            Mouse.OverrideCursor = Cursors.Arrow;
        }
    }
}
