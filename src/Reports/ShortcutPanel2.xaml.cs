/*
 * Sets up three linked calculation contexts from a four-character rights string, then opens
 * report, editor, export and delete windows from menu handlers. Each context gets its own list of
 * key shortcuts: an entry is added for Insert, Return, Delete or F9 only when the matching
 * character of rights, at positions 0 to 3, is 'I', and F3 and Escape entries are always added.
 * The contexts form a chain: the first is the parent of the second, and the second is the parent
 * of the third. InitializeShortcuts must run before any menu handler, because every handler except
 * the sixth reads from firstContext.
 */
namespace Reports
{
    using Shared;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;

    public sealed partial class ShortcutPanel2 : UserControl
    {
        /// <summary>
        /// Top of the chain; every menu handler except the sixth reads its lookup value from this
        /// context.
        /// </summary>
        private CalculationContext firstContext;
        private CalculationContext secondContext;
        private CalculationContext thirdContext;
        private Window ownerWindow;

        public ShortcutPanel2()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// rights needs at least four characters, because positions 0 to 3 are indexed directly; a
        /// shorter string throws IndexOutOfRangeException. For example, rights "IxIx" gives each
        /// list Insert, Delete, F3 and Escape entries.
        /// </summary>
        public void InitializeShortcuts(Window owner, string name, string rights)
        {
            this.ownerWindow = owner;
            // A single connection, taken from a global lookup and cast to MyConnect, is shared by
            // all three contexts; a value of another type makes the cast throw.
            MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
            List<ShortcutEntry> firstShortcuts = [];
            if (rights[0] == 'I')
            {
                firstShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371538986), Key = Key.Insert });
            }
            if (rights[1] == 'I')
            {
                firstShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470666), Key = Key.Return });
            }
            if (rights[2] == 'I')
            {
                firstShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470660), Key = Key.Delete });
            }
            if (rights[3] == 'I')
            {
                firstShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470686), Key = Key.F9 });
            }
            firstShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371582528), Key = Key.F3 });
            firstShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371479082), Key = Key.Escape });
            // The first context is the only one built with false for this flag; the second and
            // third pass true.
            this.firstContext = new CalculationContext(owner, connection, name, rights, StringTable.Get(-371514950), this.FirstSource, false, firstShortcuts);
            List<ShortcutEntry> secondShortcuts = [];
            if (rights[0] == 'I')
            {
                secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371538986), Key = Key.Insert });
            }
            if (rights[1] == 'I')
            {
                secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470666), Key = Key.Return });
            }
            if (rights[2] == 'I')
            {
                secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470660), Key = Key.Delete });
            }
            if (rights[3] == 'I')
            {
                secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470686), Key = Key.F9 });
            }
            secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371582528), Key = Key.F3 });
            secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371479082), Key = Key.Escape });
            this.secondContext = new CalculationContext(owner, connection, name, rights, StringTable.Get(-371582708), this.SecondSource, true, secondShortcuts);
            // Unlike the first two lists, this one binds each shortcut to an on-screen button as
            // well as to a key.
            List<ShortcutEntry> thirdShortcuts = [];
            if (rights[0] == 'I')
            {
                thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371538986), Button = this.InsertButton, Key = Key.Insert });
            }
            if (rights[1] == 'I')
            {
                thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470666), Button = this.ReturnButton, Key = Key.Return });
            }
            if (rights[2] == 'I')
            {
                thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470660), Button = this.DeleteButton, Key = Key.Delete });
            }
            if (rights[3] == 'I')
            {
                thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470686), Button = this.F9Button, Key = Key.F9 });
            }
            thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371582528), Button = this.F3Button, Key = Key.F3 });
            thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371479082), Button = this.EscapeButton, Key = Key.Escape });
            // Button enabling follows the same rights characters as the shortcut list. The F3 and
            // Escape buttons are not changed here.
            this.InsertButton.IsEnabled = rights[0] == 'I';
            this.ReturnButton.IsEnabled = rights[1] == 'I';
            this.DeleteButton.IsEnabled = rights[2] == 'I';
            this.F9Button.IsEnabled = rights[3] == 'I';
            this.thirdContext = new CalculationContext(owner, connection, name, rights, StringTable.Get(-371477462), this.ThirdSource, true, thirdShortcuts)
            {
                dcw = this.F9Button
            };
            // Each SetChildren call is paired with a SetParent call, so the link is set from both
            // sides.
            this.firstContext.SetChildren(new List<CalculationContext> { this.secondContext });
            this.secondContext.SetParent(this.firstContext);
            this.secondContext.SetChildren(new List<CalculationContext> { this.thirdContext });
            this.thirdContext.SetParent(this.secondContext);
        }

        /// <summary>
        /// Returns true once InitializeShortcuts has assigned the first context, and false before
        /// that.
        /// </summary>
        public bool HasPrimaryGroup()
        {
            return this.firstContext != null;
        }

        private void OnMenuItemOneClick(object sender, RoutedEventArgs e)
        {
            // The looked-up value is stored in Argument before the editor is built, so the editor
            // is created with it already set. The editor is owned by the context's window and
            // opens without blocking through Show.
            this.firstContext.Argument = this.firstContext.GetValue(StringTable.Get(-371555574));
            new GroupEditorWindow(this.firstContext)
            {
                Owner = this.firstContext.Window
            }.Show();
        }

        private void OnMenuItemTwoClick(object sender, RoutedEventArgs e)
        {
            // The window is built from the owner and the first context's value, and no reference
            // to it is kept here. The other report, delete and export handlers below follow the
            // same pattern.
            new ReportWindow7(this.ownerWindow, this.firstContext.GetValue(StringTable.Get(-371555574)));
        }

        private void OnMenuItemThreeClick(object sender, RoutedEventArgs e)
        {
            new ReportWindow(this.ownerWindow, this.firstContext.GetValue(StringTable.Get(-371555574)));
        }

        private void OnMenuItemFourClick(object sender, RoutedEventArgs e)
        {
            new ReportWindow9(this.ownerWindow, this.firstContext.GetValue(StringTable.Get(-371555574)));
        }

        private void OnMenuItemFiveClick(object sender, RoutedEventArgs e)
        {
            new ReportWindow10(this.ownerWindow, this.firstContext.GetValue(StringTable.Get(-371555574)));
        }

        private void OnMenuItemSixClick(object sender, RoutedEventArgs e)
        {
            // This handler does not use any context: it passes a global value, cast to string, and
            // two fixed table strings.
            new QueryDialog(this.ownerWindow, (string)Formatter.GetGlobal(StringTable.Get(-371586104)), StringTable.Get(-371586115), StringTable.Get(-371465168));
        }

        private void OnMenuItemSevenClick(object sender, RoutedEventArgs e)
        {
            new ReportWindow20(this.ownerWindow, this.firstContext.GetValue(StringTable.Get(-371555574)));
        }

        private void OnMenuItemEightClick(object sender, RoutedEventArgs e)
        {
            new ReportWindow21(this.ownerWindow, this.firstContext.GetValue(StringTable.Get(-371555574)));
        }

        private void OnMenuItemNineClick(object sender, RoutedEventArgs e)
        {
            new ReportWindow2(this.ownerWindow, this.firstContext.GetValue(StringTable.Get(-371555574)));
        }

        private void OnMenuItemTenClick(object sender, RoutedEventArgs e)
        {
            new DeleteWindow(this.ownerWindow, this.firstContext.GetValue(StringTable.Get(-371555574)));
        }

        private void OnMenuItemElevenClick(object sender, RoutedEventArgs e)
        {
            new ReportWindow15(this.ownerWindow, this.firstContext.GetValue(StringTable.Get(-371555574)));
        }

        private void OnMenuItemTwelveClick(object sender, RoutedEventArgs e)
        {
            new ExportWindow2(this.ownerWindow, this.firstContext.GetValue(StringTable.Get(-371555574)));
        }
    }
}
