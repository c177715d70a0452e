/*
 * Builds three CalculationContext objects, one for each of firstPanel, secondPanel and thirdPanel,
 * and links them as a master-detail chain: the first is master of the second, and the second is
 * master of the third. Each context gets its own list of keyboard shortcuts, filtered by a
 * permission string, and all three share one connection read from Formatter. BuildBindings must
 * run before any click handler, because every handler except OnQueryDialogClick reads
 * firstContext. Most handlers read one value from firstContext under a fixed key and pass it, with
 * the owner window, to the constructor of another window.
 */
using Shared;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports {
    public sealed partial class ShortcutPanel3 : UserControl {
        /// <summary>
        /// These fields are assigned only in BuildBindings and stay null until it runs. HasBindings
        /// tests firstContext to tell whether that has happened.
        /// </summary>
        CalculationContext firstContext, thirdContext;
        CalculationContext secondContext;
        /// <summary>
        /// The owner passed to BuildBindings, kept for the window constructors in the click
        /// handlers. OnGroupEditorClick uses firstContext.OwnerWindow instead.
        /// </summary>
        Window owner;
        public ShortcutPanel3() {
            InitializeComponent();
        }
        /// <summary>
        /// Characters 0 to 3 of permissions are each compared with 'I' and control Insert, Enter,
        /// Delete and F9 in that order. F3 and Escape are always added. For example, "IxIx" yields
        /// Insert, Delete, F3 and Escape. A permission string shorter than four characters throws
        /// IndexOutOfRangeException at the first missing index.
        /// </summary>
        public void BuildBindings(
            Window owner, string source,
            string permissions) {
            this.owner = owner;
            // The cast throws InvalidCastException if the stored value is not a MyConnect. The
            // same instance is handed to all three contexts.
            MyConnect connection =
                (MyConnect)Formatter.GetValue(
                    StringTable.Get(-371555370));
            List<ShortcutEntry> firstShortcuts =
                new List<ShortcutEntry>();
            // Entries in this first list carry only text and a key, with no Button. The third list
            // is the only one that ties shortcuts to buttons.
            if (permissions[0] == 'I')
                firstShortcuts.Add(
                    new ShortcutEntry() {
                        Text = StringTable.Get(-371538986),
                        Key = Key.Insert
                    });
            if (permissions[1] == 'I')
                firstShortcuts.Add(
                    new ShortcutEntry() {
                        Text = StringTable.Get(-371470666),
                        Key = Key.Enter
                    });
            if (permissions[2] == 'I')
                firstShortcuts.Add(
                    new ShortcutEntry() {
                        Text = StringTable.Get(-371470660),
                        Key = Key.Delete
                    });
            if (permissions[3] == 'I')
                firstShortcuts.Add(
                    new ShortcutEntry() {
                        Text = StringTable.Get(-371470686),
                        Key = Key.F9
                    });
            firstShortcuts.Add(
                new ShortcutEntry() {
                    Text = StringTable.Get(-371582528),
                    Key = Key.F3
                });
            firstShortcuts.Add(
                new ShortcutEntry() {
                    Text = StringTable.Get(-371479082),
                    Key = Key.Escape
                });
            // Only this context passes false for the flag before the shortcut list. The second and
            // third contexts pass true.
            firstContext =
                new CalculationContext(
                    owner, connection, source,
                    permissions, StringTable.Get(-371514950),
                    firstPanel, false, firstShortcuts);
            // The second list repeats the checks of the first but is built separately, so each
            // context owns distinct list and entry objects.
            List<ShortcutEntry> secondShortcuts =
                new List<ShortcutEntry>();
            if (permissions[0] == 'I')
                secondShortcuts.Add(
                    new ShortcutEntry() {
                        Text = StringTable.Get(-371538986),
                        Key = Key.Insert
                    });
            if (permissions[1] == 'I')
                secondShortcuts.Add(
                    new ShortcutEntry() {
                        Text = StringTable.Get(-371470666),
                        Key = Key.Enter
                    });
            if (permissions[2] == 'I')
                secondShortcuts.Add(
                    new ShortcutEntry() {
                        Text = StringTable.Get(-371470660),
                        Key = Key.Delete
                    });
            if (permissions[3] == 'I')
                secondShortcuts.Add(
                    new ShortcutEntry() {
                        Text = StringTable.Get(-371470686),
                        Key = Key.F9
                    });
            secondShortcuts.Add(
                new ShortcutEntry() {
                    Text = StringTable.Get(-371582528),
                    Key = Key.F3
                });
            secondShortcuts.Add(
                new ShortcutEntry() {
                    Text = StringTable.Get(-371479082),
                    Key = Key.Escape
                });
            secondContext =
                new CalculationContext(
                    owner,
                    connection,
                    source,
                    permissions,
                    StringTable.Get(-371582708),
                    secondPanel,
                    true,
                    secondShortcuts);
            // Same filter and order as the first two lists, but each entry also names the button
            // on this control that matches its key.
            List<ShortcutEntry> thirdShortcuts =
                new List<ShortcutEntry>();
            if (permissions[0] == 'I')
                thirdShortcuts.Add(
                    new ShortcutEntry() {
                        Text = StringTable.Get(-371538986),
                        Button = insertButton,
                        Key = Key.Insert
                    });
            if (permissions[1] == 'I')
                thirdShortcuts.Add(
                    new ShortcutEntry() {
                        Text = StringTable.Get(-371470666),
                        Button = returnButton,
                        Key = Key.Enter
                    });
            if (permissions[2] == 'I')
                thirdShortcuts.Add(
                    new ShortcutEntry() {
                        Text = StringTable.Get(-371470660),
                        Button = deleteButton,
                        Key = Key.Delete
                    });
            if (permissions[3] == 'I')
                thirdShortcuts.Add(
                    new ShortcutEntry() {
                        Text = StringTable.Get(-371470686),
                        Button = f9Button,
                        Key = Key.F9
                    });
            thirdShortcuts.Add(
                new ShortcutEntry() {
                    Text = StringTable.Get(-371582528),
                    Button = findNextButton,
                    Key = Key.F3
                });
            thirdShortcuts.Add(
                new ShortcutEntry() {
                    Text = StringTable.Get(-371479082),
                    Button = cancelButton,
                    Key = Key.Escape
                });
            // Each button's enabled state follows the same permission character as its shortcut,
            // so a button is disabled exactly when its entry was left out above. findNextButton
            // and cancelButton are not changed here.
            insertButton.IsEnabled = permissions[0] ==
                'I';
            returnButton.IsEnabled = permissions[1] ==
                'I';
            deleteButton.IsEnabled = permissions[2] ==
                'I';
            f9Button.IsEnabled = permissions[3] ==
                'I';
            // ActionButton is set in an object initializer, after the constructor has run with
            // thirdShortcuts.
            thirdContext =
                new CalculationContext(
                    owner,
                    connection,
                    source,
                    permissions,
                    StringTable.Get(-371477438),
                    thirdPanel,
                    true,
                    thirdShortcuts)
                {
                    ActionButton = f9Button
                };
            // Linking waits until all three contexts exist, because each SetDetails and SetMaster
            // call needs its partner object. Each context gets a one-element detail list, which
            // forms a straight chain.
            firstContext.
                SetDetails(
                    new List<CalculationContext>() {
                        secondContext
                    });
            secondContext.
                SetMaster(firstContext);
            secondContext.
                SetDetails(
                    new List<CalculationContext>() {
                        thirdContext
                    });
            thirdContext.
                SetMaster(secondContext);
        }
        /// <summary>
        /// Returns true once BuildBindings has assigned firstContext. That assignment comes before
        /// the second and third contexts are created.
        /// </summary>
        public bool HasBindings(
            ) {
            return
                firstContext != null;
        }
        /// <summary>
        /// Writes the keyed value into firstContext.SelectedValue before opening the editor, so the
        /// editor can read it through the context it receives. Show opens the window without
        /// blocking this handler.
        /// </summary>
        private void OnGroupEditorClick(
            object sender,
            RoutedEventArgs e) {
            firstContext.
                SelectedValue =
                    firstContext.
                    GetValue(
                        StringTable.Get(-371555574));
            new GroupEditorWindow(
                firstContext)
            {
                Owner = firstContext.OwnerWindow
            }.
                Show();
        }
        /// <summary>
        /// Reads the key at click time, so the window gets the value current at that moment.
        /// Clicking before BuildBindings throws NullReferenceException on firstContext. The other
        /// report handlers below follow this same pattern.
        /// </summary>
        private void OnReportWindow7Click(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow7(
                owner,
                firstContext.
                GetValue(
                    StringTable.Get(-371555574)));
        }
        /// <summary>
        /// Same lookup as the other report handlers, passed to ReportWindow.
        /// </summary>
        private void OnReportWindowClick(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow(
                owner,
                firstContext.
                GetValue(
                    StringTable.Get(-371555574)));
        }
        /// <summary>
        /// Same lookup, passed to ReportWindow9.
        /// </summary>
        private void OnReportWindow9Click(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow9(
                owner,
                firstContext.
                GetValue(
                    StringTable.Get(-371555574)));
        }
        /// <summary>
        /// Same lookup, passed to ReportWindow10.
        /// </summary>
        private void OnReportWindow10Click(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow10(
                owner,
                firstContext.
                GetValue(
                    StringTable.Get(-371555574)));
        }
        /// <summary>
        /// The only handler that does not use firstContext. It passes a value read from Formatter
        /// and cast to string, which throws if the value is not a string, along with two table
        /// strings.
        /// </summary>
        private void OnQueryDialogClick(
            object sender,
            RoutedEventArgs e) {
            new QueryDialog(
                owner,
                (string)
                Formatter.GetValue(
                    StringTable.Get(-371586104)),
                StringTable.Get(-371586115),
                StringTable.Get(-371465168));
        }
        /// <summary>
        /// Same lookup, passed to ReportWindow20.
        /// </summary>
        private void OnReportWindow20Click(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow20(
                owner,
                firstContext.
                GetValue(
                    StringTable.Get(-371555574)));
        }
        /// <summary>
        /// Same lookup, passed to ReportWindow21.
        /// </summary>
        private void OnReportWindow21Click(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow21(
                owner,
                firstContext.
                GetValue(
                    StringTable.Get(-371555574)));
        }
        /// <summary>
        /// Same lookup, passed to ReportWindow2.
        /// </summary>
        private void OnReportWindow2Click(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow2(
                owner,
                firstContext.
                GetValue(
                    StringTable.Get(-371555574)));
        }
        /// <summary>
        /// Passes the same keyed value to DeleteWindow.
        /// </summary>
        private void OnDeleteWindowClick(
            object sender,
            RoutedEventArgs e) {
            new DeleteWindow(
                owner,
                firstContext.
                GetValue(
                    StringTable.Get(-371555574)));
        }
        /// <summary>
        /// Same lookup, passed to ReportWindow15.
        /// </summary>
        private void OnReportWindow15Click(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow15(
                owner,
                firstContext.
                GetValue(
                    StringTable.Get(-371555574)));
        }
        /// <summary>
        /// The handler's name says ExportWindow, but it constructs ExportWindow2, using the same
        /// keyed value as the report handlers.
        /// </summary>
        private void OnExportWindowClick(
            object sender,
            RoutedEventArgs e) {
            new ExportWindow2(
                owner,
                firstContext.
                GetValue(
                    StringTable.Get(-371555574)));
        }
    }
}
