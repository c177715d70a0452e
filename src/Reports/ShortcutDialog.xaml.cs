/*
 * Provides a user control with a master grid and a detail grid, each bound to its own
 * CalculationContext. Configure must run before the control is used. It builds two shortcut lists
 * from the same rights string, one with keys only for the primary grid and one with keys tied to
 * buttons for the secondary grid. It then links the two contexts as master and detail. In the
 * rights string, positions 0–3 each gate one action when they hold 'I', and F3 and Escape are
 * always added. HasSession reports whether Configure has run. The click handlers open other
 * windows, or run an import batch on the detail context, using values from the master's current
 * row.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Reports {
    public sealed partial class ShortcutDialog: UserControl {
        /// <summary>
        /// Master grid context; it stays null until Configure runs, which is what HasSession tests.
        /// </summary>
        private CalculationContext primaryContext;
        /// <summary>
        /// Detail grid context, linked to primaryContext at the end of Configure.
        /// </summary>
        private CalculationContext secondaryContext;
        private Window ownerWindow;
        public ShortcutDialog() {
            InitializeComponent();
        }
        /// <summary>
        /// The rights string needs at least four characters, or indexing throws. Each position
        /// holding 'I' enables one action; any other character leaves it out. For example, "IxIx"
        /// adds Insert and Delete, omits Return and F9, and then adds F3 and Escape, giving four
        /// entries.
        /// </summary>
        public void Configure(Window owner, string source, string rights)
        {
            // One connection, read from Formatter, is shared by both contexts.
            MyConnect connection = (MyConnect)Formatter.GetValue(StringTable.Get(-371555370));
            ownerWindow = owner;
            List<ShortcutEntry> keyBindings = new List<ShortcutEntry>();
            if (rights[0] == 'I')
            {
                keyBindings.Add(new ShortcutEntry()
                {
                    Text = StringTable.Get(-371538986),
                    Key = Key.Insert
                });
            }
            if (rights[1] == 'I')
            {
                keyBindings.Add(new ShortcutEntry()
                {
                    Text = StringTable.Get(-371470666),
                    Key = Key.Return
                });
            }
            if (rights[2] == 'I')
            {
                keyBindings.Add(new ShortcutEntry()
                {
                    Text = StringTable.Get(-371470660),
                    Key = Key.Delete
                });
            }
            if (rights[3] == 'I')
            {
                keyBindings.Add(new ShortcutEntry()
                {
                    Text = StringTable.Get(-371470686),
                    Key = Key.F9
                });
            }
            // F3 and Escape are added whatever the rights say.
            keyBindings.Add(new ShortcutEntry()
            {
                Text = StringTable.Get(-371582528),
                Key = Key.F3
            });
            keyBindings.Add(new ShortcutEntry()
            {
                Text = StringTable.Get(-371479082),
                Key = Key.Escape
            });
            // The primary context receives the key-only list. The secondary context receives the
            // list that also carries buttons.
            primaryContext = new CalculationContext(owner, connection, source, rights, StringTable.Get(-371514950), PrimaryGrid, false, keyBindings);
            // Repeats the same rights checks, attaching the on-screen button for each key.
            List<ShortcutEntry> buttonBindings = new List<ShortcutEntry>();
            if (rights[0] == 'I')
            {
                buttonBindings.Add(new ShortcutEntry()
                {
                    Text = StringTable.Get(-371538986),
                    Button = InsertKeyButton,
                    Key = Key.Insert
                });
            }
            if (rights[1] == 'I')
            {
                buttonBindings.Add(new ShortcutEntry()
                {
                    Text = StringTable.Get(-371470666),
                    Button = ReturnKeyButton,
                    Key = Key.Return
                });
            }
            if (rights[2] == 'I')
            {
                buttonBindings.Add(new ShortcutEntry()
                {
                    Text = StringTable.Get(-371470660),
                    Button = DeleteKeyButton,
                    Key = Key.Delete
                });
            }
            if (rights[3] == 'I')
            {
                buttonBindings.Add(new ShortcutEntry()
                {
                    Text = StringTable.Get(-371470686),
                    Button = F9KeyButton,
                    Key = Key.F9
                });
            }
            buttonBindings.Add(new ShortcutEntry()
            {
                Text = StringTable.Get(-371582528),
                Button = F3KeyButton,
                Key = Key.F3
            });
            buttonBindings.Add(new ShortcutEntry()
            {
                Text = StringTable.Get(-371479082),
                Button = EscapeKeyButton,
                Key = Key.Escape
            });
            // Button states follow the same positions. AddButton and EditButton follow position 0,
            // the insert right, and ViewButton follows position 3, like F9.
            InsertKeyButton.IsEnabled = rights[0] == 'I';
            ReturnKeyButton.IsEnabled = rights[1] == 'I';
            DeleteKeyButton.IsEnabled = rights[2] == 'I';
            AddButton.IsEnabled = rights[0] == 'I';
            EditButton.IsEnabled = rights[0] == 'I';
            F9KeyButton.IsEnabled = rights[3] == 'I';
            ViewButton.IsEnabled = rights[3] == 'I';
            secondaryContext = new CalculationContext(owner, connection, source, rights, StringTable.Get(-371564895), SecondaryGrid, true, buttonBindings)
            {
                ActionButton = F9KeyButton
            };
            // Both directions of the link are set: the primary lists the secondary as its detail,
            // and the secondary names the primary as its master.
            primaryContext.SetDetails(new List<CalculationContext>() {
                secondaryContext
            });
            secondaryContext.SetMaster(primaryContext);
        }
        public bool HasSession()
        {
            return primaryContext != null;
        }
        private void OnViewClick(object sender, RoutedEventArgs e)
        {
            // Opens a report window for the owner, passing a value from the master's current row.
            ReportWindow16 reportWindow = new ReportWindow16(ownerWindow, primaryContext.GetFieldValue(StringTable.Get(-371555574)));
        }
        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            // The Add and Edit handlers differ only in the third string argument passed to
            // RecordListWindow.
            RecordListWindow recordListWindow = new RecordListWindow(ownerWindow, (string)Formatter.GetValue(StringTable.Get(-371586104)), StringTable.Get(-371586115), StringTable.Get(-371458222), string.Empty, -1);
        }
        private void OnEditClick(object sender, RoutedEventArgs e)
        {
            RecordListWindow recordListWindow = new RecordListWindow(ownerWindow, (string)Formatter.GetValue(StringTable.Get(-371586104)), StringTable.Get(-371586115), StringTable.Get(-371488732), string.Empty, -1);
        }
        private void OnPrintClick(object sender, RoutedEventArgs e)
        {
            // Acts only when this field of the master row is non-empty. It then asks for
            // confirmation, showing that value, and on yes applies the import batch to the detail
            // context, keyed by the same field the View handler uses.
            if (primaryContext.GetFieldValue(StringTable.Get(-371555588)) != string.Empty)
            {
                Localizer localizer = new Localizer((string)Formatter.GetValue(StringTable.Get(-371555386)));
                if (DialogHelper.Confirm(ownerWindow, localizer.Translate(StringTable.Get(-371489227)), primaryContext.GetFieldValue(StringTable.Get(-371555588)), MessageKind.Question))
                {
                    QueryService queryService = new QueryService();
                    queryService.ApplyImportBatch(secondaryContext, primaryContext.GetFieldValue(StringTable.Get(-371555574)));
                }
            }
        }
    }
}
