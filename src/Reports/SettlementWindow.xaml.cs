/*
 * Builds two lists of ledger rows for one window, lets the user open detail windows for them, and
 * posts the checked rows of the first list to the database in a single transaction. Each list
 * starts from JSON kept under a setting key and is then topped up with any rows the query returns
 * that it does not already hold. On unload, both lists are serialized back under the same keys, so
 * checked flags and accounts carry over between sessions. The posting handler locks each checked
 * row and writes pairs of posting and ledger rows for every source line. It draws document and
 * batch numbers from counters and writes the last used values back only when all inserts succeed.
 */
using Newtonsoft.Json;
using Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// Interaction logic for SettlementWindow.xaml
    /// </summary>
    public sealed partial class SettlementWindow : BaseWindow
    {
        /// <summary>
        /// First list: it starts from the setting under key -371486199 and is bound to
        /// OpenItemsList through the same instance, so edits made in the list reach this collection
        /// and are written back on unload.
        /// </summary>
        ObservableCollection<LedgerRow> StackJv = new ObservableCollection<LedgerRow>();
        /// <summary>
        /// Second list: it is filled the same way from key -371479066, with the second-list
        /// defaults, and is bound to ClosedItemsList.
        /// </summary>
        ObservableCollection<LedgerRow> StackEs = new ObservableCollection<LedgerRow>();

        readonly Formatter GC = new Formatter();
        readonly CodeValidator JC = new CodeValidator();
        /// <summary>
        /// The language code comes from a global value read once when the window is built, and
        /// every dialog text and log text below is passed through Translate.
        /// </summary>
        readonly Localizer Lng = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        readonly QueryService F = new QueryService();
        /// <summary>
        /// The shared connection, taken from a global value; the queries, transactions, logs and
        /// inserts below all run on it.
        /// </summary>
        readonly MyConnect _myConn = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));

        /// <summary>
        /// Built in Load_VanVesztett and linked to Tree_EV there, and not read elsewhere in this
        /// class.
        /// </summary>
        CalculationContext Tree_JV;
        CalculationContext Tree_EV;

        /// <summary>
        /// These five fields hold the constructor arguments as given.
        /// </summary>
        string telepId = String.Empty;
        string felnev = String.Empty;
        string idoszak = String.Empty;
        string rogzitesIdo = String.Empty;
        int szamlaSorszam = 0;

        /// <summary>
        /// The caller only needs to construct the window: the constructor sets the owner, loads
        /// both lists and shows the window itself.
        /// </summary>
        public SettlementWindow(string pTelepId, string pFelnev, string pIdoszak, string pRogzitesIdo, int pSorszam)
        {
            // Owner is set before InitializeComponent so the window is tied to the application's
            // main window from the start.
            Owner = Application.Current.MainWindow;

            InitializeComponent();

            telepId = pTelepId;
            felnev = pFelnev;
            idoszak = pIdoszak;
            rogzitesIdo = pRogzitesIdo;
            szamlaSorszam = pSorszam;

            // Loading needs the named controls (OpenItemsList, PrimaryRecords and the rest), so it
            // must come after InitializeComponent.
            Load_VanVesztett();

            // Show, not ShowDialog, so the window is modeless and the constructor returns as soon
            // as it is visible.
            this.Show();
        }

        /// <summary>
        /// Fills both lists, binds them to the two list views, and then builds two
        /// CalculationContext objects on PrimaryRecords and SecondaryRecords, each with an F3 and
        /// an Escape shortcut entry.
        /// </summary>
        private void Load_VanVesztett()
        {
            // The stored lists are read first, so that the query merge that follows only adds rows
            // that are not already present.
            StackJv = Load_Stack(StringTable.Get(-371486199));
            StackEs = Load_Stack(StringTable.Get(-371479066));

            // The second Load_Stack returns the collection it was given, so ItemsSource and
            // StackJv are the same object, and the Checked flags set in the view are the ones that
            // get posted and saved.
            OpenItemsList.ItemsSource = Load_Stack(StackJv, false);
            ClosedItemsList.ItemsSource = Load_Stack(StackEs, true);

            // Each context gets its own list instance. The two lists differ only by reference, and
            // both hold the same F3 and Escape entries.
            var Jobb = new List<ShortcutEntry> { new ShortcutEntry { Text = StringTable.Get(-371582528), Key = Key.F3 }, new ShortcutEntry { Text = StringTable.Get(-371479082), Key = Key.Escape } };
            Tree_JV = new CalculationContext(this, _myConn, (string)Formatter.GetGlobal(StringTable.Get(-371586104)), StringTable.Get(-371479076), StringTable.Get(-371582802), PrimaryRecords, false, Jobb);
            var Eve = new List<ShortcutEntry> { new ShortcutEntry { Text = StringTable.Get(-371582528), Key = Key.F3 }, new ShortcutEntry { Text = StringTable.Get(-371479082), Key = Key.Escape } };
            Tree_EV = new CalculationContext(this, _myConn, (string)Formatter.GetGlobal(StringTable.Get(-371586104)), StringTable.Get(-371479076), StringTable.Get(-371479104), SecondaryRecords, true, Eve);
            // The link goes both ways: Tree_EV gets Tree_JV directly, and Tree_JV gets a one-item
            // list that holds Tree_EV.
            Tree_EV.AddBrotherCB(Tree_JV);
            Tree_JV.AddBrotherCB(new List<CalculationContext> { Tree_EV });
        }

        #region LOAD

        /// <summary>
        /// Rebuilds a stored list from the JSON string returned by F.UserSetting for the key,
        /// leaving out null values while reading.
        /// </summary>
        private ObservableCollection<LedgerRow> Load_Stack(string pKey)
        {
            try
            {
                // When the JSON is the literal null, DeserializeObject returns null and the
                // ObservableCollection constructor throws on it. That lands in the catch below,
                // just as invalid JSON does.
                return new ObservableCollection<LedgerRow>(JsonConvert.DeserializeObject<IList<LedgerRow>>(F.UserSetting(pKey, null, null), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) as List<LedgerRow>);
            }
            catch
            {
                // Any failure gives an empty list, so a missing or unreadable setting means the
                // list is rebuilt from the query alone.
                return new ObservableCollection<LedgerRow>();
            }
        }

        /// <summary>
        /// Merges query rows into pStack. A row whose key field already matches some item.t103_01
        /// is skipped, so stored rows keep their Checked flag and accounts. Any other row is added
        /// with defaults, and pElteres picks the defaults for the first or the second list.
        /// </summary>
        private ObservableCollection<LedgerRow> Load_Stack(ObservableCollection<LedgerRow> pStack, bool pElteres)
        {
            string myCB;

            // These three values are read once before the loop and are shared as the default
            // accounts of every row added in this call.
            string Q_423 = F.SaveRecordFields(StringTable.Get(-371479114), null, null, null);
            string Q_424er = F.SaveRecordFields(StringTable.Get(-371479129), null, null, null);
            string H_261 = F.SaveRecordFields(StringTable.Get(-371479148), null, null, null);

            // The query takes no parameters, and its result is walked row by row with Status and
            // Skip.
            MyQuery Q_423qq = _myConn.AddQuery(StringTable.Get(-371564129), new List<QueryParameter>(), true);

            // Status stays true while a current row exists, so an empty result adds nothing and
            // returns pStack as it was.
            while (Q_423qq.Status)
            {
                bool volt = false;

                // This is a linear search, so each query row is compared with each stored row. For
                // example, 200 query rows against 150 stored rows make up to 30,000 comparisons.
                foreach (LedgerRow item in pStack)
                {
                    if (Q_423qq.FieldGet(StringTable.Get(-371555574)) == item.t103_01)
                    {
                        volt = true;

                        break;
                    }
                }

                // A row is added only when no stored item has the same key. Stored items that no
                // longer appear in the query are kept, because nothing removes them.
                if (volt == false)
                {
                    // The second list and the first list read their value from different keys. The
                    // value goes into t003_02 and is also the lookup argument on the next line.
                    myCB = F.SaveRecordFields(pElteres ? StringTable.Get(-371479179) : StringTable.Get(-371479163), null, null, null);

                    // The out value becomes t003_03, and this call's return value is not checked.
                    F.TryGetFieldValue(Q_423qq.FieldGet(StringTable.Get(-371555574)), myCB, out string out_);

                    // New rows start checked, so a freshly found row is posted unless the user
                    // clears it. Only second-list rows get a result account; on the first list
                    // t002_02Eredmeny is empty.
                    pStack.Add(new LedgerRow
                    {
                        t103_01 = Q_423qq.FieldGet(StringTable.Get(-371555574)),
                        t103_02 = Q_423qq.FieldGet(StringTable.Get(-371555588)),
                        t002_02Start = StringTable.Get(-371548398),
                        t002_02End = pElteres ? StringTable.Get(-371479195) : StringTable.Get(-371548464),
                        t002_02Ellenszamla = pElteres ? Q_424er : Q_423,
                        t002_02Eredmeny = pElteres ? H_261 : String.Empty,
                        Checked = true,
                        t003_02 = myCB,
                        t003_03 = out_
                    });
                }

                // Skip moves to the next row. Without it the loop would never end, since Status
                // would stay true.
                Q_423qq.Skip();
            }

            // The query is freed once the loop has run through every row.
            Q_423qq.FreeQuery();

            // This is the same instance that came in, now holding its original items and the added
            // ones in query order.
            return pStack;
        }

        #endregion

        #region CLOSE
        /// <summary>
        /// Runs on Unloaded, and writes both lists as JSON under the same two keys the constructor
        /// read them from, including any Checked flags changed in the views.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // The whole collection is serialized, with no filter on Checked or on rows that have
            // already been posted.
            F.UserSetting(StringTable.Get(-371486199), JsonConvert.SerializeObject(StackJv), null);
            F.UserSetting(StringTable.Get(-371479066), JsonConvert.SerializeObject(StackEs), null);
        }
        #endregion

        #region TAB INTERACTION
        private void MainTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void OpenTab_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ClosedTab_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ThirdTab_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region LISTVIEW INTERACTION
        /// <summary>
        /// A double click with no row selected does nothing, because the type pattern fails on
        /// null. The window that gets created is given this window, the row and the list, and the
        /// reference to it is discarded.
        /// </summary>
        private void OpenItemsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (OpenItemsList.SelectedItem is LedgerRow sor)
                _ = new InvoiceWindow(this, sor, OpenItemsList);
        }

        /// <summary>
        /// Return does the same thing as a double click, so the keyboard and the mouse open the
        /// same window for the selected row.
        /// </summary>
        private void OpenItemsList_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (OpenItemsList.SelectedItem is LedgerRow sor)
                    _ = new InvoiceWindow(this, sor, OpenItemsList);
            }
        }

        /// <summary>
        /// The second list opens DetailWindow3 instead of InvoiceWindow, with the same arguments
        /// and the same null-selection guard.
        /// </summary>
        private void ClosedItemsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ClosedItemsList.SelectedItem is LedgerRow sor)
                _ = new DetailWindow3(this, sor, ClosedItemsList);
        }

        private void ClosedItemsList_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (ClosedItemsList.SelectedItem is LedgerRow sor)
                    _ = new DetailWindow3(this, sor, ClosedItemsList);
            }
        }

        #endregion

        #region BUTTON FUNKCIÓK
        /// <summary>
        /// Posts every checked row of StackJv in one transaction. Any failed lock, insert or
        /// duplicate check stops the loop, rolls back, and shows an error; otherwise the counters
        /// are updated, the transaction is committed, and all rows are unchecked.
        /// </summary>
        private void OpenItemsButton_Click(object sender, RoutedEventArgs e)
        {
            // result starts as false, and only a lock attempt on a checked row sets it. With no
            // checked rows it stays false, so the method ends in the rollback branch with the
            // error dialog.
            bool result = false;

            // myALT and siteCode below come from the same call with the same key, so they hold the
            // same value. myALT is the prefix of every note and of the codes built in
            // PutLedgerHead.
            string myALT = F.SaveRecordFields(StringTable.Get(-371555379), null, null, null);

            // Cancelling the confirmation returns before any transaction is opened or the cursor
            // is changed.
            if (!DialogHelper.Confirm(this, Lng.Translate(StringTable.Get(-371479212)), Lng.Translate(StringTable.Get(-371479232)), MessageKind.Information))
                return;

            // These six SQL texts are fixed strings. Four of them run with named parameters
            // (source, previous, existing, lock), and two open insert targets (posting and
            // ledger).
            string sourceSql = StringTable.Get(-371479235);
            string previousSql = StringTable.Get(-371479496);
            string existingSql = StringTable.Get(-371478724);
            string ledgerSql = StringTable.Get(-371557166);
            string postingSql = StringTable.Get(-371478785);
            string lockSql = StringTable.Get(-371478836);

            string siteCode = F.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            string noteText = Lng.Translate(StringTable.Get(-371478896));

            // The wait cursor is reset before any dialog below, on both the success path and the
            // failure path.
            Mouse.OverrideCursor = Cursors.Wait;

            // tg is taken once, so every ledger row from the own-vehicle branch carries the same
            // date. The other branch passes DateTime.Now to each call.
            DateTime tg = DateTime.Now;

            // One transaction covers the number draws, the locks and every insert, so a rollback
            // undoes all of them together.
            DbTransaction tranz_id = _myConn.BeginTransaction();

            // Both counters are drawn inside the transaction. docNumber is advanced on every
            // ledger insert, and batchNumber once per row that has source lines; the final values
            // are written back only on commit.
            string docNumber = F.NextNumberCode(StringTable.Get(-371556359), tranz_id);
            string batchNumber = F.NextNumberCode(StringTable.Get(-371556368), tranz_id);

            // The posting query is opened once and reused for every posting insert.
            // ClearFieldsInfo is called before each row, so no field carries over from the
            // previous row.
            MyQuery postings = _myConn.AddQuery(postingSql, new List<QueryParameter>(), true, tranz_id);

            double rate;
            double debitAmount, creditAmount, debitQuantity, creditQuantity;

            // Rows are handled in list order, and the first failure breaks out, so the rows after
            // it are never tried.
            foreach (LedgerRow item in StackJv)
            {
                if (item.Checked == true)
                {
                    // The lock statement runs for each checked row, and any return of zero or more
                    // counts as success.
                    result = _myConn.Execute(lockSql, new List<QueryParameter> { CreateParameter(StringTable.Get(-371478897), item.t103_01) }, tranz_id) >= 0;

                    if (result == true)
                    {
                        _myConn.Log(Lng.Translate(StringTable.Get(-371479212)) + StringTable.Get(-371548970) + item.t103_01 + StringTable.Get(-371551719) + item.t103_02);

                        // The existing check looks for a record with this row's key and contra
                        // account. Only when it finds none is the row posted.
                        MyQuery existing = _myConn.AddQuery(existingSql, new List<QueryParameter> { CreateParameter(StringTable.Get(-371548998), item.t103_01), CreateParameter(StringTable.Get(-371549026), item.t002_02Ellenszamla) }, true, tranz_id);

                        // Status false means the query returned no row, which is the only case in
                        // which posting goes ahead.
                        if (existing.Status == false)
                        {
                            // ownVehicle picks the branch below: source lines whose vehicle field
                            // equals it are posted from their own amounts, and any others are
                            // posted from the matching previous records.
                            string ownVehicle = F.ReadFieldByKey(item.t103_01, tranz_id);

                            // The source lines for this row are limited by the key, the start
                            // account, the end account and the site code, and the parameter name
                            // -371549026 is used twice, for the start and the end.
                            MyQuery source = _myConn.AddQuery(sourceSql, new List<QueryParameter> { CreateParameter(StringTable.Get(-371548998), item.t103_01), CreateParameter(StringTable.Get(-371549026), item.t002_02Start), CreateParameter(StringTable.Get(-371549026), item.t002_02End), CreateParameter(StringTable.Get(-371548683), siteCode) }, true, tranz_id);

                            // With no source lines, the else branch logs and shows a message but
                            // leaves result unchanged, so the loop goes on to the next checked
                            // row.
                            if (source.Status == true)
                            {
                                // The ledger query is used only as an insert target. Its own rows
                                // are never read, and its Status is forced on by the next line.
                                MyQuery ledger = _myConn.AddQuery(ledgerSql, new List<QueryParameter>(), true, tranz_id);

                                // Without this, an empty ledger result would leave Status false
                                // and the loop below would never run.
                                ledger.Status = true;

                                // Every loop checks result, so the first failed insert stops all
                                // remaining source lines and previous records.
                                while (source.Status && ledger.Status && result)
                                {
                                    // vehicle is kept from the first line of a group. It is
                                    // written as the vehicle on the second posting row and the
                                    // second ledger row of each pair, after the source may already
                                    // have moved on.
                                    string vehicle = source.FieldGet(StringTable.Get(-371549560));

                                    // Own-vehicle lines are handled as a group of consecutive
                                    // lines with the same vehicle value. Other lines are handled
                                    // one at a time through the previous query.
                                    if (ownVehicle == vehicle)
                                    {
                                        // The inner loop runs until the vehicle value changes, so
                                        // this method relies on the source lines being returned
                                        // grouped by vehicle.
                                        while (source.Status && vehicle == source.FieldGet(StringTable.Get(-371549560)) && ledger.Status && result)
                                        {
                                            debitAmount = source.FieldGetDouble(StringTable.Get(-371548163));
                                            creditAmount = source.FieldGetDouble(StringTable.Get(-371549568));

                                            // The line amount and the line quantity are taken as
                                            // absolute values. The side they go on is chosen from
                                            // the comparison of debitAmount and creditAmount, not
                                            // from their sign.
                                            double lineAmount = Math.Abs(source.FieldGetDouble(StringTable.Get(-371588832)));

                                            debitQuantity = source.FieldGetDouble(StringTable.Get(-371478926));
                                            creditQuantity = source.FieldGetDouble(StringTable.Get(-371478938));

                                            double lineQuantity = Math.Abs(source.FieldGetDouble(StringTable.Get(-371478934)));

                                            // A line whose amount is zero writes nothing, but it
                                            // is still skipped at the end of the loop.
                                            if (lineAmount != 0d)
                                            {
                                                // First posting row of the pair: the account comes
                                                // from the source line, the contra account is the
                                                // row's t002_02Ellenszamla, and the rate is fixed at
                                                // 1.
                                                postings.ClearFieldsInfo();
                                                postings.FieldPut(StringTable.Get(-371478897), item.t103_01);
                                                postings.FieldPut(StringTable.Get(-371478946), source.FieldGet(StringTable.Get(-371549026)));
                                                postings.FieldPut(StringTable.Get(-371478971), debitAmount, 2, false);
                                                postings.FieldPut(StringTable.Get(-371478968), myALT + noteText);
                                                postings.FieldPut(StringTable.Get(-371478977), item.t002_02Ellenszamla);
                                                // With equal amounts this picks the first string.
                                                // The ledger rows below use a strict comparison, so
                                                // an equal pair takes their else side instead.
                                                postings.FieldPut(StringTable.Get(-371479006), debitAmount >= creditAmount ? StringTable.Get(-371548163) : StringTable.Get(-371549568));
                                                postings.FieldPut(StringTable.Get(-371478999), creditAmount, 2, false);
                                                postings.FieldPut(StringTable.Get(-371479012), StringTable.Get(-371548163));
                                                postings.FieldPut(StringTable.Get(-371479037), debitQuantity, 2, false);
                                                postings.FieldPut(StringTable.Get(-371480074), creditQuantity, 2, false);
                                                rate = 1d;
                                                postings.FieldPut(StringTable.Get(-371480067), 1d, 6, false);
                                                postings.FieldPut(StringTable.Get(-371480096), source.FieldGet(StringTable.Get(-371549560)));
                                                // An insert counts as successful when it returns
                                                // zero or more, and the second row is written only
                                                // if the first succeeds.
                                                result = postings.Insert(StringTable.Get(-371480105), tranz_id) >= 0;

                                                // Second posting row: the account and the contra
                                                // account are swapped, the debit amount goes into
                                                // the credit field and the credit amount into the
                                                // debit field, and the vehicle is the group's.
                                                if (result == true)
                                                {
                                                    postings.ClearFieldsInfo();
                                                    postings.FieldPut(StringTable.Get(-371478897), item.t103_01);
                                                    postings.FieldPut(StringTable.Get(-371478946), item.t002_02Ellenszamla);
                                                    postings.FieldPut(StringTable.Get(-371478971), creditAmount, 2, false);
                                                    postings.FieldPut(StringTable.Get(-371478968), myALT + noteText);
                                                    postings.FieldPut(StringTable.Get(-371478977), source.FieldGet(StringTable.Get(-371549026)));
                                                    postings.FieldPut(StringTable.Get(-371479006), debitAmount >= creditAmount ? StringTable.Get(-371549568) : StringTable.Get(-371548163));
                                                    postings.FieldPut(StringTable.Get(-371478999), debitAmount, 2, false);
                                                    postings.FieldPut(StringTable.Get(-371479012), StringTable.Get(-371480122));
                                                    postings.FieldPut(StringTable.Get(-371479037), creditQuantity, 2, false);
                                                    postings.FieldPut(StringTable.Get(-371480074), debitQuantity, 4, false);
                                                    postings.FieldPut(StringTable.Get(-371480067), 1d, 6, false);
                                                    postings.FieldPut(StringTable.Get(-371480096), vehicle);
                                                    result = postings.Insert(StringTable.Get(-371480105), tranz_id) >= 0;
                                                }

                                                // The two ledger rows mirror each other. For
                                                // example, with debitAmount 120, creditAmount 80 and
                                                // lineAmount 40, debit is greater, so the first row
                                                // gets 0 in field -371548201 and 40 in field
                                                // -371548187, and the second row gets the reverse.
                                                if (result == true)
                                                {
                                                    double ledgerDebit, ledgerCredit, ledgerDebitQuantity, ledgerCreditQuantity;

                                                    PutLedgerHead(ledger, item, source.FieldGet(StringTable.Get(-371549026)), item.t002_02Ellenszamla, myALT, myALT + noteText);
                                                    // PutLedgerHead has just cleared the fields, so
                                                    // every value for this row has to be set after it.
                                                    ledger.FieldPut(StringTable.Get(-371549173), debitAmount > creditAmount ? StringTable.Get(-371549568) : StringTable.Get(-371548163));

                                                    // Only the side with the line amount and the line
                                                    // quantity changes between the two cases; the other
                                                    // side gets zero.
                                                    if (debitAmount > creditAmount)
                                                    {
                                                        ledgerDebit = 0d;
                                                        ledgerDebitQuantity = 0d;
                                                        ledgerCredit = lineAmount;
                                                        ledgerCreditQuantity = lineQuantity;
                                                    }
                                                    else
                                                    {
                                                        ledgerDebit = lineAmount;
                                                        ledgerDebitQuantity = lineQuantity;
                                                        ledgerCredit = 0d;
                                                        ledgerCreditQuantity = 0d;
                                                    }

                                                    ledger.FieldPut(StringTable.Get(-371548201), ledgerDebit, 2, false);
                                                    ledger.FieldPut(StringTable.Get(-371549096), StringTable.Get(-371550229));
                                                    // Each PutLedgerNumbers call uses up one document
                                                    // number, so every ledger row of the pair gets its
                                                    // own number.
                                                    PutLedgerNumbers(ledger, batchNumber, ref docNumber, tg);
                                                    ledger.FieldPut(StringTable.Get(-371548187), ledgerCredit, 2, false);
                                                    ledger.FieldPut(StringTable.Get(-371549084), string.Empty);
                                                    ledger.FieldPut(StringTable.Get(-371549560), source.FieldGet(StringTable.Get(-371549560)));
                                                    ledger.FieldPut(StringTable.Get(-371549574), ledgerDebitQuantity, 2, false);
                                                    ledger.FieldPut(StringTable.Get(-371549588), ledgerCreditQuantity, 2, false);

                                                    // Fields -371557108 and -371556807 get a fixed
                                                    // string when the line's vehicle equals ownVehicle,
                                                    // and otherwise get the rate.
                                                    if (ownVehicle == source.FieldGet(StringTable.Get(-371549560)))
                                                    {
                                                        ledger.FieldPut(StringTable.Get(-371557108), StringTable.Get(-371551224));
                                                        ledger.FieldPut(StringTable.Get(-371556807), StringTable.Get(-371551224));
                                                    }
                                                    else
                                                    {
                                                        ledger.FieldPut(StringTable.Get(-371557108), rate, 2, false);
                                                        ledger.FieldPut(StringTable.Get(-371556807), rate, 2, false);
                                                    }

                                                    PutLedgerTail(ledger);
                                                    ledger.FieldPut(StringTable.Get(-371480153), StringTable.Get(-371548330));
                                                    // Ledger rows go through the insert target with a
                                                    // table name string, and the same success rule of
                                                    // zero or more applies.
                                                    result = ledger.Insert(StringTable.Get(-371556821), tranz_id) >= 0;

                                                    // The mirror row is written only after the first
                                                    // ledger row succeeds.
                                                    if (result == true)
                                                    {
                                                        // The mirror ledger row swaps the account and the
                                                        // contra account, and takes the opposite side string
                                                        // and amounts.
                                                        PutLedgerHead(ledger, item, item.t002_02Ellenszamla, source.FieldGet(StringTable.Get(-371549026)), myALT, myALT + noteText);
                                                        ledger.FieldPut(StringTable.Get(-371549173), debitAmount > creditAmount ? StringTable.Get(-371548163) : StringTable.Get(-371549568));
                                                        ledger.FieldPut(StringTable.Get(-371548201), ledgerCredit, 2, false);
                                                        ledger.FieldPut(StringTable.Get(-371549096), StringTable.Get(-371550229));
                                                        PutLedgerNumbers(ledger, batchNumber, ref docNumber, tg);
                                                        ledger.FieldPut(StringTable.Get(-371548187), ledgerDebit, 2, false);
                                                        ledger.FieldPut(StringTable.Get(-371549084), string.Empty);
                                                        ledger.FieldPut(StringTable.Get(-371549560), vehicle);
                                                        ledger.FieldPut(StringTable.Get(-371549574), ledgerCreditQuantity, 2, false);
                                                        ledger.FieldPut(StringTable.Get(-371549588), ledgerDebitQuantity, 2, false);
                                                        ledger.FieldPut(StringTable.Get(-371557108), rate, 6, false);
                                                        PutLedgerTail(ledger);
                                                        ledger.FieldPut(StringTable.Get(-371556807), rate, 2, false);
                                                        ledger.FieldPut(StringTable.Get(-371480153), StringTable.Get(-371548330));
                                                        result = ledger.Insert(StringTable.Get(-371556821), tranz_id) >= 0;
                                                    }
                                                }
                                            }

                                            // Each source line is skipped whether or not it wrote
                                            // any rows.
                                            source.Skip();
                                        }
                                    }
                                    else
                                    {
                                        // For a line of another vehicle, the previous records are
                                        // looked up by the row's key, the line's account, the site
                                        // code and the line's vehicle. Only records whose side
                                        // amount is non-zero produce rows.
                                        MyQuery previous = _myConn.AddQuery(previousSql, new List<QueryParameter> { CreateParameter(StringTable.Get(-371548998), item.t103_01), CreateParameter(StringTable.Get(-371549026), source.FieldGet(StringTable.Get(-371549026))), CreateParameter(StringTable.Get(-371548683), siteCode), CreateParameter(StringTable.Get(-371549560), source.FieldGet(StringTable.Get(-371549560))) }, true, tranz_id);

                                        // Every matching previous record makes its own set of two
                                        // postings and two ledger rows.
                                        while (source.Status && previous.Status && ledger.Status && result)
                                        {
                                            // Debit-side record: the debit amount and the debit
                                            // quantity are posted, and the credit fields of the
                                            // first posting get a fixed string.
                                            if (previous.FieldGet(StringTable.Get(-371549173)) == StringTable.Get(-371548163) && previous.FieldGetDouble(StringTable.Get(-371548163)) != 0d)
                                            {
                                                debitAmount = previous.FieldGetDouble(StringTable.Get(-371548163));
                                                debitQuantity = previous.FieldGetDouble(StringTable.Get(-371478926));
                                                creditAmount = previous.FieldGetDouble(StringTable.Get(-371549568));
                                                creditQuantity = previous.FieldGetDouble(StringTable.Get(-371478938));

                                                postings.ClearFieldsInfo();
                                                postings.FieldPut(StringTable.Get(-371478897), item.t103_01);
                                                postings.FieldPut(StringTable.Get(-371478946), source.FieldGet(StringTable.Get(-371549026)));
                                                postings.FieldPut(StringTable.Get(-371478971), debitAmount, 2, false);
                                                postings.FieldPut(StringTable.Get(-371478968), myALT + noteText);
                                                postings.FieldPut(StringTable.Get(-371478977), item.t002_02Ellenszamla);
                                                postings.FieldPut(StringTable.Get(-371479006), previous.FieldGet(StringTable.Get(-371549173)));
                                                // In this branch the unused amount and quantity
                                                // fields get the fixed string -371550229 instead of
                                                // a number.
                                                postings.FieldPut(StringTable.Get(-371478999), StringTable.Get(-371550229));
                                                postings.FieldPut(StringTable.Get(-371479012), StringTable.Get(-371548163));
                                                postings.FieldPut(StringTable.Get(-371479037), debitQuantity, 2, false);
                                                postings.FieldPut(StringTable.Get(-371480074), StringTable.Get(-371550229));

                                                // The rate is the amount per unit, kept to 6
                                                // decimals: 250 over 10 gives 25. A zero amount or a
                                                // zero quantity gives 1, so the division never runs
                                                // on zero.
                                                if (debitAmount == 0d)
                                                    rate = 1d;
                                                else if (debitQuantity != 0d)
                                                    rate = debitAmount / debitQuantity;
                                                else
                                                    rate = 1d;

                                                postings.FieldPut(StringTable.Get(-371480067), rate, 6, false);
                                                postings.FieldPut(StringTable.Get(-371480096), source.FieldGet(StringTable.Get(-371549560)));
                                                result = postings.Insert(StringTable.Get(-371480105), tranz_id) >= 0;

                                                if (result == true)
                                                {
                                                    postings.ClearFieldsInfo();
                                                    postings.FieldPut(StringTable.Get(-371478897), item.t103_01);
                                                    postings.FieldPut(StringTable.Get(-371478946), item.t002_02Ellenszamla);
                                                    postings.FieldPut(StringTable.Get(-371478971), StringTable.Get(-371550229));
                                                    postings.FieldPut(StringTable.Get(-371478968), myALT + noteText);
                                                    postings.FieldPut(StringTable.Get(-371478977), source.FieldGet(StringTable.Get(-371549026)));
                                                    // The second posting's side is the opposite of the
                                                    // previous record's side string.
                                                    postings.FieldPut(StringTable.Get(-371479006), previous.FieldGet(StringTable.Get(-371549173)) == StringTable.Get(-371548163) ? StringTable.Get(-371549568) : StringTable.Get(-371548163));
                                                    postings.FieldPut(StringTable.Get(-371478999), debitAmount, 2, false);
                                                    postings.FieldPut(StringTable.Get(-371479012), StringTable.Get(-371480122));
                                                    postings.FieldPut(StringTable.Get(-371479037), StringTable.Get(-371550229));
                                                    postings.FieldPut(StringTable.Get(-371480074), debitQuantity, 2, false);
                                                    postings.FieldPut(StringTable.Get(-371480067), rate, 6, false);
                                                    postings.FieldPut(StringTable.Get(-371480096), vehicle);
                                                    result = postings.Insert(StringTable.Get(-371480105), tranz_id) >= 0;
                                                }

                                                // For a debit-side record the first ledger row is
                                                // written on side -371549568 with the amount in
                                                // field -371548187. The mirror row puts it in field
                                                // -371548201.
                                                if (result == true)
                                                {
                                                    PutLedgerHead(ledger, item, source.FieldGet(StringTable.Get(-371549026)), item.t002_02Ellenszamla, myALT, myALT + noteText);
                                                    ledger.FieldPut(StringTable.Get(-371549173), StringTable.Get(-371549568));
                                                    ledger.FieldPut(StringTable.Get(-371548201), StringTable.Get(-371550229));
                                                    ledger.FieldPut(StringTable.Get(-371549096), StringTable.Get(-371550229));
                                                    // These rows take the current time for each call,
                                                    // while the own-vehicle rows all share tg.
                                                    PutLedgerNumbers(ledger, batchNumber, ref docNumber, DateTime.Now);
                                                    ledger.FieldPut(StringTable.Get(-371548187), debitAmount, 2, false);
                                                    ledger.FieldPut(StringTable.Get(-371549084), string.Empty);
                                                    ledger.FieldPut(StringTable.Get(-371549560), source.FieldGet(StringTable.Get(-371549560)));
                                                    ledger.FieldPut(StringTable.Get(-371549574), StringTable.Get(-371550229));
                                                    ledger.FieldPut(StringTable.Get(-371549588), debitQuantity, 2, false);
                                                    ledger.FieldPut(StringTable.Get(-371557108), rate, 6, false);
                                                    ledger.FieldPut(StringTable.Get(-371556807), rate, 6, false);
                                                    PutLedgerTail(ledger);
                                                    ledger.FieldPut(StringTable.Get(-371480153), StringTable.Get(-371548330));
                                                    result = ledger.Insert(StringTable.Get(-371556821), tranz_id) >= 0;

                                                    if (result == true)
                                                    {
                                                        PutLedgerHead(ledger, item, item.t002_02Ellenszamla, source.FieldGet(StringTable.Get(-371549026)), myALT, myALT + noteText);
                                                        ledger.FieldPut(StringTable.Get(-371549173), StringTable.Get(-371548163));
                                                        ledger.FieldPut(StringTable.Get(-371548201), debitAmount, 2, false);
                                                        ledger.FieldPut(StringTable.Get(-371549096), StringTable.Get(-371550229));
                                                        PutLedgerNumbers(ledger, batchNumber, ref docNumber, DateTime.Now);
                                                        ledger.FieldPut(StringTable.Get(-371548187), StringTable.Get(-371550229));
                                                        ledger.FieldPut(StringTable.Get(-371549084), string.Empty);
                                                        ledger.FieldPut(StringTable.Get(-371549560), vehicle);
                                                        ledger.FieldPut(StringTable.Get(-371549574), debitQuantity, 2, false);
                                                        ledger.FieldPut(StringTable.Get(-371549588), StringTable.Get(-371550229));
                                                        ledger.FieldPut(StringTable.Get(-371557108), rate, 6, false);
                                                        PutLedgerTail(ledger);
                                                        ledger.FieldPut(StringTable.Get(-371556807), rate, 6, false);
                                                        ledger.FieldPut(StringTable.Get(-371480153), StringTable.Get(-371548330));
                                                        result = ledger.Insert(StringTable.Get(-371556821), tranz_id) >= 0;
                                                    }
                                                }
                                            }
                                            else if (previous.FieldGet(StringTable.Get(-371549173)) == StringTable.Get(-371549568) && previous.FieldGetDouble(StringTable.Get(-371549568)) != 0d)
                                            {
                                                // Credit-side record: this mirrors the debit-side
                                                // case using creditAmount and creditQuantity, and
                                                // the unused fields get 0 with no decimals instead
                                                // of the fixed string.
                                                debitAmount = previous.FieldGetDouble(StringTable.Get(-371548163));
                                                debitQuantity = previous.FieldGetDouble(StringTable.Get(-371478926));
                                                creditAmount = previous.FieldGetDouble(StringTable.Get(-371549568));
                                                creditQuantity = previous.FieldGetDouble(StringTable.Get(-371478938));

                                                postings.ClearFieldsInfo();
                                                postings.FieldPut(StringTable.Get(-371478897), item.t103_01);
                                                postings.FieldPut(StringTable.Get(-371478946), source.FieldGet(StringTable.Get(-371549026)));
                                                // The first posting carries no debit, and the credit
                                                // amount goes into field -371478999.
                                                postings.FieldPut(StringTable.Get(-371478971), 0d, 0, false);
                                                postings.FieldPut(StringTable.Get(-371478968), myALT + noteText);
                                                postings.FieldPut(StringTable.Get(-371478977), item.t002_02Ellenszamla);
                                                postings.FieldPut(StringTable.Get(-371479006), previous.FieldGet(StringTable.Get(-371549173)));
                                                postings.FieldPut(StringTable.Get(-371478999), creditAmount, 2, false);
                                                postings.FieldPut(StringTable.Get(-371479012), StringTable.Get(-371548163));
                                                postings.FieldPut(StringTable.Get(-371479037), 0d, 0, false);
                                                postings.FieldPut(StringTable.Get(-371480074), creditQuantity, 2, false);

                                                // This is the same rate rule, based on the credit
                                                // values: 90 over 3 gives 30, and a zero value gives
                                                // 1.
                                                if (creditAmount == 0d)
                                                    rate = 1d;
                                                else if (creditQuantity != 0d)
                                                    rate = creditAmount / creditQuantity;
                                                else
                                                    rate = 1d;

                                                postings.FieldPut(StringTable.Get(-371480067), rate, 6, false);
                                                postings.FieldPut(StringTable.Get(-371480096), source.FieldGet(StringTable.Get(-371549560)));
                                                result = postings.Insert(StringTable.Get(-371480105), tranz_id) >= 0;

                                                if (result == true)
                                                {
                                                    postings.ClearFieldsInfo();
                                                    postings.FieldPut(StringTable.Get(-371478897), item.t103_01);
                                                    postings.FieldPut(StringTable.Get(-371478946), item.t002_02Ellenszamla);
                                                    postings.FieldPut(StringTable.Get(-371478971), creditAmount, 2, false);
                                                    postings.FieldPut(StringTable.Get(-371478968), myALT + noteText);
                                                    postings.FieldPut(StringTable.Get(-371478977), source.FieldGet(StringTable.Get(-371549026)));
                                                    // Only the credit-side case reaches this line, so
                                                    // the comparison always gives -371548163.
                                                    postings.FieldPut(StringTable.Get(-371479006), previous.FieldGet(StringTable.Get(-371549173)) == StringTable.Get(-371548163) ? StringTable.Get(-371549568) : StringTable.Get(-371548163));
                                                    postings.FieldPut(StringTable.Get(-371478999), 0d, 0, false);
                                                    postings.FieldPut(StringTable.Get(-371479012), StringTable.Get(-371480122));
                                                    postings.FieldPut(StringTable.Get(-371479037), creditQuantity, 2, false);
                                                    postings.FieldPut(StringTable.Get(-371480074), 0d, 0, false);
                                                    postings.FieldPut(StringTable.Get(-371480067), rate, 6, false);
                                                    postings.FieldPut(StringTable.Get(-371480096), vehicle);
                                                    result = postings.Insert(StringTable.Get(-371480105), tranz_id) >= 0;
                                                }

                                                if (result == true)
                                                {
                                                    // The first ledger row puts the credit amount in
                                                    // field -371548201 on side -371548163, and the
                                                    // mirror row puts it in field -371548187 on side
                                                    // -371549568.
                                                    PutLedgerHead(ledger, item, source.FieldGet(StringTable.Get(-371549026)), item.t002_02Ellenszamla, myALT, myALT + noteText);
                                                    ledger.FieldPut(StringTable.Get(-371549173), StringTable.Get(-371548163));
                                                    ledger.FieldPut(StringTable.Get(-371548201), creditAmount, 2, false);
                                                    ledger.FieldPut(StringTable.Get(-371549096), 0d, 0, false);
                                                    PutLedgerNumbers(ledger, batchNumber, ref docNumber, DateTime.Now);
                                                    ledger.FieldPut(StringTable.Get(-371548187), 0d, 0, false);
                                                    ledger.FieldPut(StringTable.Get(-371549084), string.Empty);
                                                    ledger.FieldPut(StringTable.Get(-371549560), source.FieldGet(StringTable.Get(-371549560)));
                                                    ledger.FieldPut(StringTable.Get(-371549574), creditQuantity, 2, false);
                                                    ledger.FieldPut(StringTable.Get(-371549588), 0d, 0, false);
                                                    ledger.FieldPut(StringTable.Get(-371557108), rate, 6, false);
                                                    ledger.FieldPut(StringTable.Get(-371556807), rate, 6, false);
                                                    PutLedgerTail(ledger);
                                                    ledger.FieldPut(StringTable.Get(-371480153), StringTable.Get(-371548330));
                                                    result = ledger.Insert(StringTable.Get(-371556821), tranz_id) >= 0;

                                                    if (result == true)
                                                    {
                                                        PutLedgerHead(ledger, item, item.t002_02Ellenszamla, source.FieldGet(StringTable.Get(-371549026)), myALT, myALT + noteText);
                                                        ledger.FieldPut(StringTable.Get(-371549173), StringTable.Get(-371549568));
                                                        ledger.FieldPut(StringTable.Get(-371548201), 0d, 0, false);
                                                        ledger.FieldPut(StringTable.Get(-371549096), 0d, 0, false);
                                                        PutLedgerNumbers(ledger, batchNumber, ref docNumber, DateTime.Now);
                                                        ledger.FieldPut(StringTable.Get(-371548187), creditAmount, 2, false);
                                                        ledger.FieldPut(StringTable.Get(-371549084), string.Empty);
                                                        ledger.FieldPut(StringTable.Get(-371549560), vehicle);
                                                        ledger.FieldPut(StringTable.Get(-371549574), 0d, 0, false);
                                                        ledger.FieldPut(StringTable.Get(-371549588), creditQuantity, 2, false);
                                                        ledger.FieldPut(StringTable.Get(-371557108), rate, 6, false);
                                                        PutLedgerTail(ledger);
                                                        ledger.FieldPut(StringTable.Get(-371556807), rate, 6, false);
                                                        ledger.FieldPut(StringTable.Get(-371480153), StringTable.Get(-371548330));
                                                        result = ledger.Insert(StringTable.Get(-371556821), tranz_id) >= 0;
                                                    }
                                                }
                                            }

                                            // Records that match neither case are skipped without
                                            // writing anything.
                                            previous.Skip();
                                        }

                                        // The previous query is opened anew for each source line
                                        // of another vehicle, so it is freed here each time.
                                        previous.FreeQuery();

                                        // In this branch the source moves on one line at a time,
                                        // so the outer loop reads the vehicle again for the next
                                        // line.
                                        source.Skip();
                                    }
                                }

                                // The ledger target is freed once every source line of this row
                                // has been handled.
                                _myConn.FreeQuery(ledger);

                                // Each row with source lines takes the next batch number: a batch
                                // number that converts to 12 is followed by 13, built with width
                                // 6.
                                batchNumber = GC.PadNumber(GC.ToInt(batchNumber) + 1, 6);
                            }
                            else
                            {
                                // This is logged inside the posting transaction, so a later
                                // rollback also undoes the log entry.
                                _myConn.Log(String.Format(Lng.Translate(StringTable.Get(-371480151)), item.t103_01, item.t103_02), tranz_id);
                                DialogHelper.Show(this, Lng.Translate(StringTable.Get(-371523883)), String.Format(Lng.Translate(StringTable.Get(-371480151)), item.t103_01, item.t103_02), MessageKind.Information);
                            }

                            _myConn.FreeQuery(source);
                        }
                        else
                        {
                            // A duplicate rolls back everything posted so far for earlier rows,
                            // then opens a new transaction just to log and commit the message.
                            _myConn.Rollback(tranz_id);
                            DialogHelper.Show(this, Lng.Translate(StringTable.Get(-371548216)), String.Format(Lng.Translate(StringTable.Get(-371480190)), item.t103_02, item.t002_02Ellenszamla), MessageKind.Error);
                            // tranz_id now refers to the new transaction, which is committed on
                            // the next lines. Setting result to false then ends the loop.
                            tranz_id = _myConn.BeginTransaction();
                            _myConn.Log(String.Format(Lng.Translate(StringTable.Get(-371480190)), item.t103_02, item.t002_02Ellenszamla), tranz_id);
                            _myConn.Commit(tranz_id);
                            // Forcing result to false breaks out of the foreach and leads to the
                            // failure branch after the loop.
                            result = false;
                        }

                        existing.FreeQuery();
                    }

                    // The check sits inside the Checked test, so unchecked rows never end the
                    // loop.
                    if (result == false)
                        break;
                }
            }

            // The cursor is reset before either dialog is shown.
            Mouse.OverrideCursor = Cursors.Arrow;

            // The success path is reached only when the last checked row set result to true and
            // the loop ended normally.
            if (result == true)
            {
                // Both counters store their last used value, which is one less than the next value
                // held in memory. For example, if docNumber reached 42, then 41 is stored.
                F.ExecuteUpdateWithCode(StringTable.Get(-371556368), GC.ToInt(batchNumber) - 1, tranz_id);
                F.ExecuteUpdateWithCode(StringTable.Get(-371556359), GC.ToInt(docNumber) - 1, tranz_id);
                _myConn.Commit(tranz_id);

                // After a commit every row is unchecked, including rows that were never checked,
                // so the next run does not post them again.
                foreach (LedgerRow item in StackJv)
                    item.Checked = false;

                DialogHelper.Show(this, Lng.Translate(StringTable.Get(-371523883)), Lng.Translate(StringTable.Get(-371480193)), MessageKind.Information);
            }
            else
            {
                // The rollback undoes the number draws, the locks and all inserts made in the open
                // transaction.
                _myConn.Rollback(tranz_id);
                DialogHelper.Show(this, Lng.Translate(StringTable.Get(-371548216)), Lng.Translate(StringTable.Get(-371480215)), MessageKind.Error);
            }

            // The posting target is freed on both paths, after the commit or the rollback.
            _myConn.FreeQuery(postings);

            // Checked has changed on the bound items, so the view is refreshed to show the new
            // checkbox states.
            if (OpenItemsList.ItemsSource != null)
                CollectionViewSource.GetDefaultView(OpenItemsList.ItemsSource).Refresh();
        }

        private void ClosedItemsButton_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region LEDGER HELPERS
        /// <summary>
        /// Builds a named query parameter from a string value, and every parameter in this class is
        /// built through it.
        /// </summary>
        private static QueryParameter CreateParameter(string name, string value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(name);
            parameter.SetValue(value);
            return parameter;
        }

        /// <summary>
        /// Starts a ledger row: it clears the fields left from the previous row, then sets the key,
        /// the account, the contra account, the note and two values built from the prefix.
        /// </summary>
        private void PutLedgerHead(MyQuery ledger, LedgerRow item, string account, string contraAccount, string prefix, string note)
        {
            // Clearing first is what lets one ledger query object be reused for every row; each
            // caller must call this before setting any other field.
            ledger.ClearFieldsInfo();
            ledger.FieldPut(StringTable.Get(-371548998), item.t103_01);
            ledger.FieldPut(StringTable.Get(-371549026), account);
            ledger.FieldPut(StringTable.Get(-371548683), GC.Clean(prefix + StringTable.Get(-371480114)));
            ledger.FieldPut(StringTable.Get(-371549056), GC.Clean(prefix + StringTable.Get(-371480114)));
            ledger.FieldPut(StringTable.Get(-371555837), item.t003_02);
            ledger.FieldPut(StringTable.Get(-371549070), StringTable.Get(-371480139));
            ledger.FieldPut(StringTable.Get(-371549098), note);
            ledger.FieldPut(StringTable.Get(-371549133), contraAccount);
        }

        /// <summary>
        /// Writes the batch number and the current document number, then moves docNumber on by one.
        /// The ref means the caller sees the new value and the next row gets the next number.
        /// </summary>
        private void PutLedgerNumbers(MyQuery ledger, string batchNumber, ref string docNumber, DateTime date)
        {
            ledger.FieldPut(StringTable.Get(-371551618), batchNumber);
            ledger.FieldPut(StringTable.Get(-371557102), docNumber);
            // This is the width-7 step: a number that converts to 41 is written, and docNumber
            // then becomes the form of 42.
            docNumber = GC.PadNumber(GC.ToInt(docNumber) + 1, 7);
            ledger.FieldPutDateTime(StringTable.Get(-371556593), GC.ToDate(date));
            ledger.FieldPut(StringTable.Get(-371556623), (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
            ledger.FieldPut(StringTable.Get(-371551648), string.Empty.PadLeft(5, ' '));
        }

        /// <summary>
        /// Writes the fields shared by every ledger row: fixed strings, the machine name and the
        /// current user id, so it carries no state and can be static.
        /// </summary>
        private static void PutLedgerTail(MyQuery ledger)
        {
            ledger.FieldPut(StringTable.Get(-371551604), StringTable.Get(-371556368));
            ledger.FieldPut(StringTable.Get(-371557122), StringTable.Get(-371487431));
            ledger.FieldPut(StringTable.Get(-371557495), string.Empty);
            ledger.FieldPut(StringTable.Get(-371556737), Environment.MachineName);
            ledger.FieldPut(StringTable.Get(-371556767), StringTable.Get(-371548322));
            ledger.FieldPut(StringTable.Get(-371556781), StringTable.Get(-371551224));
            // The user id is cast to double because it goes through the numeric FieldPut overload
            // with 0 decimals.
            ledger.FieldPut(StringTable.Get(-371557152), (double)Formatter.CurrentUserId, 0, false);
            ledger.FieldPut(StringTable.Get(-371556795), StringTable.Get(-371548330));
            ledger.FieldPut(StringTable.Get(-371556809), StringTable.Get(-371548330));
        }
        #endregion
    }
}
