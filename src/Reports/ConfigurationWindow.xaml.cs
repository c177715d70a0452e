/*
 * Hosts a tabbed settings window whose tabs are shown or collapsed from stored settings and whose
 * panels are built only when their tab is first selected. The constructor reads the settings,
 * hides the disabled tabs, initializes the general panel and shows the window.
 * MainTabs_SelectionChanged then builds each remaining panel once, keyed by tab index. For tabs 9
 * and 10 it creates chains of linked CalculationContext objects. The static helpers act on a
 * single CalculationContext: RefreshQueryTotals fills its six total boxes from a parameterised
 * query, RunMenuAction opens a window chosen by the current row's fields, and the Open*Menu
 * methods pop up a button's context menu over a list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class ConfigurationWindow : BaseWindow
    {
        /// <summary>
        /// Tab visibility flags. LoadSettings sets them and reads them straight away; nothing else
        /// in this class reads them.
        /// </summary>
        private bool showGeneralTabs = false;
        private bool showSecurityTab = false;
        private bool showUpdatesTab = false;
        private bool showShortcutsTab = false;
        /// <summary>
        /// Lists for tabs 9 and 10, created lazily. They stay null until their tab is first
        /// selected. MainTabs_SelectionChanged uses primaryList and secondList being null as its
        /// "not built yet" test, so each chain is built only once.
        /// </summary>
        private CalculationContext primaryList;
        private CalculationContext extraList;
        private CalculationContext thirdList;
        private CalculationContext secondList;
        private CalculationContext fourthList;

        /// <summary>
        /// Passed unchanged to every panel and CalculationContext that the window creates.
        /// </summary>
        private readonly string userCode;
       
        /// <summary>
        /// Characters 0 to 3 act as per-action flags, where 'I' enables Insert, Return, Delete and
        /// F9 in turn. The tab 9 and 10 branches index them directly, so the string needs at least
        /// four characters by the time either tab is opened.
        /// </summary>
        private readonly string permissions;

        /// <summary>
        /// Read from a shared setting once per window and cast to Shared.MyConnect. Every
        /// CalculationContext built here gets this same instance.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetSetting(StringTable.Get(-371555370));
        /// <summary>
        /// Used only by LoadSettings to fetch the record that ConfigReader parses.
        /// </summary>
        private readonly QueryService queryService = new QueryService();

        /// <summary>
        /// Owner is set before InitializeComponent, and LoadSettings runs after it because
        /// LoadSettings touches the named tab controls that InitializeComponent creates. Show()
        /// comes last, so the window first appears with the disabled tabs already collapsed.
        /// </summary>
        public ConfigurationWindow(string userCode, string permissions, string caption, string section, Int32 menuId)
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            this.userCode = userCode;
            this.permissions = permissions;
            
            LoadSettings();
            Show();
        }

        private void LoadSettings()
        {
            // Each flag is true only when its setting equals the same comparison string. A missing
            // or different value gives false, and the matching tabs are then collapsed.
            ConfigReader settings = new(StringTable.Get(-371581407), queryService.SaveRecordFields(StringTable.Get(-371581409), null, null, null));
            showGeneralTabs = settings.GetValue(StringTable.Get(-371581428)) == StringTable.Get(-371551224);
            showSecurityTab = settings.GetValue(StringTable.Get(-371582466)) == StringTable.Get(-371551224);
            showUpdatesTab = settings.GetValue(StringTable.Get(-371582493)) == StringTable.Get(-371551224);
            showShortcutsTab = settings.GetValue(StringTable.Get(-371582507)) == StringTable.Get(-371551224);

            // One flag governs four tabs at once. A collapsed TabItem still keeps its position in
            // MainTabs, so the indices used in MainTabs_SelectionChanged do not shift.
            if (!showGeneralTabs)
            {
                GeneralTab.Visibility = Visibility.Collapsed;
                GeneralNetworkTab.Visibility = Visibility.Collapsed;
                GeneralLoggingTab.Visibility = Visibility.Collapsed;
                GeneralAdvancedTab.Visibility = Visibility.Collapsed;
            }
            if (!showSecurityTab)
            {
                SecurityTab.Visibility = Visibility.Collapsed;
            }
            if (!showUpdatesTab)
            {
                UpdatesTab.Visibility = Visibility.Collapsed;
            }
            if (!showShortcutsTab)
            {
                ShortcutsTab.Visibility = Visibility.Collapsed;
            }

            // This is the only panel initialized up front. Every other panel waits until its tab
            // is selected.
            GeneralView.InitializePanel(this, userCode, permissions);
        }

        /// <summary>
        /// Each branch first requires that the window is loaded and active. It then checks the
        /// panel's own "already built" test before calling its initializer. Selection events that
        /// arrive before the window is shown, or repeat ones, therefore build nothing and repeat
        /// nothing. The branches are tied to tab positions, so reordering the tabs in XAML means
        /// renumbering these branches.
        /// </summary>
        private void MainTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MainTabs.SelectedIndex == 0)
            {
                
            }
            else if (MainTabs.SelectedIndex == 1)
            {
                // Runs ConfigureNavigators only while SecurityView reports no primary navigator.
                // Reselecting the tab leaves existing state alone.
                if (this.IsLoaded && this.IsActive && !SecurityView.HasPrimaryNavigator())
                {
                    SecurityView.ConfigureNavigators(this, userCode, permissions);
                }
            }
            else if (MainTabs.SelectedIndex == 2)
            {
                if (this.IsLoaded && this.IsActive && !NetworkView.HasSession())
                {
                    NetworkView.StartSession(this, userCode, permissions);
                }
            }
            else if (MainTabs.SelectedIndex == 3)
            {
                if (this.IsLoaded && this.IsActive && !LoggingView.HasBindings())
            {
                    LoggingView.BuildBindings(this, userCode, permissions);
                }
            }
            else if (MainTabs.SelectedIndex == 4)
            {
                if (this.IsLoaded && this.IsActive && !BackupView.HasPrimaryGroup())
                {
                    BackupView.InitializeShortcuts(this, userCode, permissions);
                }
            }
            else if (MainTabs.SelectedIndex == 5)
            {
                if (this.IsLoaded && this.IsActive && !UpdatesView.HasBindings())
                {
                    UpdatesView.BuildBindings(this, userCode, permissions);
                }
            }
            else if (MainTabs.SelectedIndex == 6)
            {
                if (this.IsLoaded && this.IsActive && !ProxyView.HasPrimaryBinding())
                {
                    ProxyView.SetupBindings(this, userCode, permissions);
                }
            }
            else if (MainTabs.SelectedIndex == 7)
            {
                if (this.IsLoaded && this.IsActive && !CertificateView.HasFirstNode())
                {
                    CertificateView.BuildNodes(this, userCode, permissions);
                }
            }
            else if (MainTabs.SelectedIndex == 8)
            {
                if (this.IsLoaded && this.IsActive && !AdvancedView.HasContent())
                {
                    AdvancedView.LoadContent(this, userCode, permissions);
                }
            }
            else if (MainTabs.SelectedIndex == 9)
            {
                // Tab 9 builds three contexts, each with its own shortcut list. Permission
                // positions 0 to 3 add Insert, Return, Delete and F9. F3 and Escape are always
                // added. For example, permissions starting "ININ" give Insert, Delete, F3 and
                // Escape, so four entries.
                if (this.IsLoaded && this.IsActive && primaryList == null)
                {
                    List<ShortcutEntry> primaryShortcuts = [];
                    if (permissions[0] == 'I')
                    {
                        primaryShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371538986), Key = Key.Insert });
                    }
                    if (permissions[1] == 'I')
                    {
                        primaryShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470666), Key = Key.Return });
                    }
                    if (permissions[2] == 'I')
                    {
                        primaryShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470660), Key = Key.Delete });
                    }
                    if (permissions[3] == 'I')
                    {
                        primaryShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470686), Key = Key.F9 });
                    }
                    primaryShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371582528), Key = Key.F3 });
                    primaryShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371479082), Key = Key.Escape });

                    // primaryList gets a shortcut list without buttons and false for the boolean
                    // argument. extraList and thirdList get true.
                    primaryList = new CalculationContext(this, connection, userCode, permissions, StringTable.Get(-371470680), PrimaryListEditor, false, primaryShortcuts);

                    // extraShortcuts repeats the same permission rules. It also binds each
                    // shortcut to a menu button so that the key and the button share one entry.
                    List<ShortcutEntry> extraShortcuts = [];
                    if (permissions[0] == 'I')
                    {
                        extraShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371538986), Button = InsertMenuButton, Key = Key.Insert });
                    }
                    if (permissions[1] == 'I')
                    {
                        extraShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470666), Button = ReturnMenuButton, Key = Key.Return });
                    }
                    if (permissions[2] == 'I')
                    {
                        extraShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470660), Button = DeleteMenuButton, Key = Key.Delete });
                    }
                    if (permissions[3] == 'I')
                    {
                        extraShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470686), Button = F9MenuButton, Key = Key.F9 });
                    }
                    extraShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371582528), Button = F3MenuButton, Key = Key.F3 });
                    extraShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371479082), Button = EscapeMenuButton, Key = Key.Escape });

                    // Button enabled state follows the same permission characters as the shortcut
                    // list. A button whose action was left out of extraShortcuts is therefore also
                    // disabled.
                    InsertMenuButton.IsEnabled = permissions[0] == 'I';
                    ReturnMenuButton.IsEnabled = permissions[1] == 'I';
                    DeleteMenuButton.IsEnabled = permissions[2] == 'I';
                    F9MenuButton.IsEnabled = permissions[3] == 'I';

                    extraList = new CalculationContext(this, connection, userCode, permissions, StringTable.Get(-371470690), ExtraListEditor, true, extraShortcuts);

                    List<ShortcutEntry> thirdShortcuts = [];
                    if (permissions[0] == 'I')
                    {
                        thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371538986), Key = Key.Insert });
                    }
                    if (permissions[1] == 'I')
                    {
                        thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470666), Key = Key.Return });
                    }
                    if (permissions[2] == 'I')
                    {
                        thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470660), Key = Key.Delete });
                    }
                    if (permissions[3] == 'I')
                    {
                        thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470686), Key = Key.F9 });
                    }
                    thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371582528), Key = Key.F3 });
                    thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371479082), Key = Key.Escape });

                    thirdList = new CalculationContext(this, connection, userCode, permissions, StringTable.Get(-371470716), ThirdListEditor, true, thirdShortcuts);

                    // The links are made only after all three contexts exist. The result is a
                    // parent-to-child chain primary → extra → third, with back-references set on
                    // each child. The nested menu helpers depend on those ParentContext
                    // back-references.
                    primaryList.SetChildren([extraList]);
                    extraList.SetParent(primaryList);
                    extraList.SetChildren([thirdList]);
                    thirdList.SetParent(extraList);
                }
            }
            else if (MainTabs.SelectedIndex == 10)
            {
                // Tab 10 follows the tab 9 pattern but builds a two-level chain, second → fourth.
                // Only fourthList's shortcuts are bound to the Alt buttons.
                if (this.IsLoaded && this.IsActive && secondList == null)
                {
                    List<ShortcutEntry> secondShortcuts = [];
                    if (permissions[0] == 'I')
                    {
                        secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371538986), Key = Key.Insert });
                    }
                    if (permissions[1] == 'I')
                    {
                        secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470666), Key = Key.Return });
                    }
                    if (permissions[2] == 'I')
                    {
                        secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470660), Key = Key.Delete });
                    }
                    if (permissions[3] == 'I')
                    {
                        secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470686), Key = Key.F9 });
                    }
                    secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371582528), Key = Key.F3 });
                    secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371479082), Key = Key.Escape });

                    secondList = new CalculationContext(this, connection, userCode, permissions, StringTable.Get(-371582802), SecondListEditor, false, secondShortcuts);

                    List<ShortcutEntry> fourthShortcuts = [];
                    if (permissions[0] == 'I')
                    {
                        fourthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371538986), Button = InsertAltButton, Key = Key.Insert });
                    }
                    if (permissions[1] == 'I')
                    {
                        fourthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470666), Button = ReturnAltButton, Key = Key.Return });
                    }
                    if (permissions[2] == 'I')
                    {
                        fourthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470660), Button = DeleteAltButton, Key = Key.Delete });
                    }
                    if (permissions[3] == 'I')
                    {
                        fourthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470686), Button = F9AltButton, Key = Key.F9 });
                    }
                    fourthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371582528), Button = F3AltButton, Key = Key.F3 });
                    fourthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371479082), Button = EscapeAltButton, Key = Key.Escape });

                    // Disables the Alt buttons whose permission character is not 'I', keeping them
                    // in step with fourthShortcuts.
                    InsertAltButton.IsEnabled = permissions[0] == 'I';
                    ReturnAltButton.IsEnabled = permissions[1] == 'I';
                    DeleteAltButton.IsEnabled = permissions[2] == 'I';
                    F9AltButton.IsEnabled = permissions[3] == 'I';

                    fourthList = new CalculationContext(this, connection, userCode, permissions, StringTable.Get(-371470710), FourthListEditor, true, fourthShortcuts);

                    // The parent and child links are set only after both contexts are constructed.
                    secondList.SetChildren([fourthList]);
                    fourthList.SetParent(secondList);
                }
            }
            else if (MainTabs.SelectedIndex == 11)
            {
                if (this.IsLoaded && this.IsActive && !ShortcutsView.HasSession())
                {
                    ShortcutsView.Configure(this, userCode, permissions);
                }
            }
        }

        /// <summary>
        /// Static, so it fetches the connection setting again instead of using the instance field.
        /// It runs one query with three parameters: the context's two range fields and its
        /// FilterValue. It sums every returned row into the totals, and into the subtotals only
        /// rows whose compared field differs from the context's excluded value. All six results are
        /// written to the context's text boxes using one shared format.
        /// </summary>
        public static void RefreshQueryTotals(CalculationContext context)
        {
            Shared.MyQuery query;
            double totalIn, totalOut, totalBalance, subtotalIn, subtotalOut, subtotalBalance;
            string sql = StringTable.Get(-371470736), fromValue = context.GetField(StringTable.Get(-371555396)), toValue = context.GetField(StringTable.Get(-371548411)),
            excludedValue = context.GetField(StringTable.Get(-371549322));
            // Zeroing the accumulators means an empty result set still displays six formatted
            // zeros.
            totalOut = 0;
            totalBalance = 0;
            totalIn = 0;
            subtotalIn = 0;
            subtotalBalance = 0;
            subtotalOut = 0;
            Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetSetting(StringTable.Get(-371555370));
            List<QueryParameter> parameters = [];
            QueryParameter fromParameter = new();
            fromParameter.SetName(StringTable.Get(-371548998));
            fromParameter.SetValue(fromValue);
            parameters.Add(fromParameter);
            QueryParameter toParameter = new();
            toParameter.SetName(StringTable.Get(-371549026));
            toParameter.SetValue(toValue);
            parameters.Add(toParameter);
            QueryParameter filterParameter = new();
            filterParameter.SetName(StringTable.Get(-371548683));
            filterParameter.SetValue(context.FilterValue);
            parameters.Add(filterParameter);
            query = connection.AddQuery(sql, parameters, true);
            // Status reports whether a current row exists, and Skip() at the end of the body
            // advances to the next one. Each row is read before it is skipped.
            while (query.Status)
            {
                // Balance is in minus out, accumulated per row. For example, rows (in 100, out 40)
                // and (in 50, out 0) give totalIn 150, totalOut 40 and totalBalance 110.
                totalIn = totalIn + query.FieldGetDouble(StringTable.Get(-371548163));
                totalOut = totalOut + query.FieldGetDouble(StringTable.Get(-371549568));
                totalBalance = totalBalance + query.FieldGetDouble(StringTable.Get(-371548163));
                totalBalance = totalBalance - query.FieldGetDouble(StringTable.Get(-371549568));
                // Subtotals are read from a second pair of columns. A row whose compared field
                // equals excludedValue adds to the totals but not to the subtotals.
                if (excludedValue != query.FieldGet(StringTable.Get(-371549560)))
                {
                    subtotalIn = subtotalIn + query.FieldGetDouble(StringTable.Get(-371586695));
                    subtotalOut = subtotalOut + query.FieldGetDouble(StringTable.Get(-371586706));
                    subtotalBalance = subtotalBalance + query.FieldGetDouble(StringTable.Get(-371586695));
                    subtotalBalance = subtotalBalance - query.FieldGetDouble(StringTable.Get(-371586706));
                }
                query.Skip();
            }
            context.SubtotalInBox.Text = subtotalIn.ToString(StringTable.Get(-371549110));
            context.SubtotalOutBox.Text = subtotalOut.ToString(StringTable.Get(-371549110));
            context.SubtotalBalanceBox.Text = subtotalBalance.ToString(StringTable.Get(-371549110));
            context.TotalInBox.Text = totalIn.ToString(StringTable.Get(-371549110));
            context.TotalOutBox.Text = totalOut.ToString(StringTable.Get(-371549110));
            context.TotalBalanceBox.Text = totalBalance.ToString(StringTable.Get(-371549110));
            // The query is released only after its sums have been written to the boxes.
            query.FreeQuery();
        }

        /// <summary>
        /// Dispatches on the context's mode, then on fields of the current row. It always returns
        /// an empty string.
        /// </summary>
        public static string RunMenuAction(CalculationContext context)
        {
            if (context.Mode == EditMode.Select)
            {
                // In Select mode it runs the handler of the selected shortcut's target instead of
                // opening a window. SelectedShortcutIndex must lie within Shortcuts.
                context.Shortcuts[context.SelectedShortcutIndex].Target.Handler(context);
            }
            else if (context.Mode == EditMode.View)
            {
                // In View mode it always constructs a DetailWindow, whatever the row contains.
                DetailWindow detailWindow = new(context) { Owner = context.HostWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }; 
            }
            else if (context.GetField(StringTable.Get(-371548998)) != string.Empty)
            {
                if (context.GetSelectionState() != StringTable.Get(-371551648))
                {
                    Formatter formatter = new();
                    Int32 status = formatter.ToInt(context.GetField(StringTable.Get(-371556781)));
                    // Rows whose status field converts to 9 or 10 open nothing.
                    if (status != 9 && status != 10)
                    {
                        Int32 recordType = formatter.ToInt(context.GetField(StringTable.Get(-371557152)));
                        // The type field picks the window. Two values open a DetailWindow. The
                        // next two values each pick among EntryWindow, TransactionEntryWindow and
                        // RecordEditorWindow4 by matching recordType against that group's three
                        // Formatter constants. A recordType matching none of the three opens
                        // nothing.
                        if (context.GetField(StringTable.Get(-371551604)) == StringTable.Get(-371556368) || context.GetField(StringTable.Get(-371551604)) == StringTable.Get(-371471957))
                        {
                            DetailWindow detailWindow = new(context) { Owner = context.HostWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                        }
                        else if (context.GetField(StringTable.Get(-371551604)) == StringTable.Get(-371546903))
                        {
                            if (recordType == Formatter.FirstGroupEntryType)
                            {
                                EntryWindow entryWindow = new(context, context.HostWindow, recordType, context.GetField(StringTable.Get(-371548998)), context.GetField(StringTable.Get(-371551604)), context.GetField(StringTable.Get(-371551618)), StringTable.Get(-371471984), context.Mode, true) { Owner = context.HostWindow };
                            }
                            else if (recordType == Formatter.FirstGroupTransactionType)
                            {
                                TransactionEntryWindow transactionWindow = new(context, recordType, context.Mode, context.GetField(StringTable.Get(-371548998)), context.GetField(StringTable.Get(-371551604)), context.GetField(StringTable.Get(-371551618)), StringTable.Get(-371471984)) { Owner = context.HostWindow };
                            }
                            else if (recordType == Formatter.FirstGroupRecordType)
                            {
                                // Unlike the other two choices, this constructor is not given an
                                // Owner, and it also receives a further row field.
                                RecordEditorWindow4 editorWindow = new(context, recordType, context.Mode, context.GetField(StringTable.Get(-371548998)), context.GetField(StringTable.Get(-371551604)), context.GetField(StringTable.Get(-371551618)), context.GetField(StringTable.Get(-371557122)), StringTable.Get(-371471984));
                            }
                        }
                        else if (context.GetField(StringTable.Get(-371551604)) == StringTable.Get(-371540775))
                        {
                            if (recordType == Formatter.SecondGroupEntryType)
                            {
                                EntryWindow entryWindow = new(context, context.HostWindow, recordType, context.GetField(StringTable.Get(-371548998)), context.GetField(StringTable.Get(-371551604)), context.GetField(StringTable.Get(-371551618)), StringTable.Get(-371471984), context.Mode, true) { Owner = context.HostWindow };
                            }
                            else if (recordType == Formatter.SecondGroupTransactionType)
                            {
                                TransactionEntryWindow transactionWindow = new(context, recordType, context.Mode, context.GetField(StringTable.Get(-371548998)), context.GetField(StringTable.Get(-371551604)), context.GetField(StringTable.Get(-371551618)), StringTable.Get(-371471984)) { Owner = context.HostWindow };
                            }
                            else if (recordType == Formatter.SecondGroupRecordType)
                            {
                                RecordEditorWindow4 editorWindow = new(context, recordType, context.Mode, context.GetField(StringTable.Get(-371548998)), context.GetField(StringTable.Get(-371551604)), context.GetField(StringTable.Get(-371551618)), context.GetField(StringTable.Get(-371557122)), StringTable.Get(-371471984));
                            }
                        }
                        else if (context.GetField(StringTable.Get(-371551604)) == StringTable.Get(-371562066))
                        {
                            // This type copies the row's record-type field into FilterValue before
                            // opening the window. RefreshQueryTotals later passes FilterValue as
                            // its filter parameter.
                            context.FilterValue = context.GetField(StringTable.Get(-371557152));
                            TransactionEntryWindow transactionWindow = new(context, recordType, context.Mode, context.GetField(StringTable.Get(-371548998)), context.GetField(StringTable.Get(-371551604)), context.GetField(StringTable.Get(-371551618)), StringTable.Get(-371471984)) { Owner = context.HostWindow };
                        }
                        else if (context.GetField(StringTable.Get(-371551604)) == StringTable.Get(-371471993))
                        {
                            // This type shows an information message instead of a window. The text
                            // is translated with a Localizer built from the language setting.
                            Localizer localizer = new((string)Formatter.GetSetting(StringTable.Get(-371555386)));
                            DialogHelper.Show(context.HostWindow, localizer.Translate(StringTable.Get(-371523883)), localizer.Translate(StringTable.Get(-371471988)), MessageKind.Information);
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Opens MenuButton's context menu positioned over the context's own list. A context
        /// without a menu button is ignored.
        /// </summary>
        public static string OpenContextMenu(CalculationContext context)
        {
            if (context.MenuButton != null)
            {
                context.MenuButton.ContextMenu.PlacementTarget = context.ListControl;
                context.MenuButton.ContextMenu.IsOpen = true;
            }
            return string.Empty;
        }

        public static string OpenEditMenu(CalculationContext context)
        {
            if (context.MenuButton != null)
            {
                context.MenuButton.ContextMenu.PlacementTarget = context.ListControl;
                context.MenuButton.ContextMenu.IsOpen = true;
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the parent's menu button and positions it over the parent's list. ParentContext
        /// must be set, which SetParent does only for child contexts such as extraList, thirdList
        /// and fourthList.
        /// </summary>
        public static string OpenNestedMenu(CalculationContext context)
        {
            if (context.ParentContext.MenuButton != null)
            {
                context.ParentContext.MenuButton.ContextMenu.PlacementTarget = context.ParentContext.ListControl;
                context.ParentContext.MenuButton.ContextMenu.IsOpen = true;
            }
            return string.Empty;
        }

        public static string OpenViewMenu(CalculationContext context)
        {
            if (context.MenuButton != null)
            {
                context.MenuButton.ContextMenu.PlacementTarget = context.ListControl;
                context.MenuButton.ContextMenu.IsOpen = true;
            }
            return string.Empty;
        }

        public static string OpenListMenu(CalculationContext context)
        {
            if (context.MenuButton != null)
            {
                context.MenuButton.ContextMenu.PlacementTarget = context.ListControl;
                context.MenuButton.ContextMenu.IsOpen = true;
            }
            return string.Empty;
        }

        /// <summary>
        /// Also uses the parent's menu button and needs ParentContext set. Unlike OpenNestedMenu,
        /// it anchors the menu to this context's own list.
        /// </summary>
        public static string OpenNestedEditMenu(CalculationContext context)
        {
            if (context.ParentContext.MenuButton != null)
            {
                context.ParentContext.MenuButton.ContextMenu.PlacementTarget = context.ListControl;
                context.ParentContext.MenuButton.ContextMenu.IsOpen = true;
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Same behaviour as OpenNestedEditMenu: the parent's menu is opened over this context's
        /// list, and ParentContext must be non-null.
        /// </summary>
        public static string OpenNestedListMenu(CalculationContext context)
        {
            if (context.ParentContext.MenuButton != null)
            {
                context.ParentContext.MenuButton.ContextMenu.PlacementTarget = context.ListControl;
                context.ParentContext.MenuButton.ContextMenu.IsOpen = true;
            }
            return string.Empty;
        }
    }
}
