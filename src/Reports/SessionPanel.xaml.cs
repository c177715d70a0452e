using Shared;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class SessionPanel : UserControl
    {
        private string tableName;
        private string rights;
        private Window ownerWindow;
        private CalculationContext primaryContext;
        private CalculationContext secondaryContext;

        public SessionPanel()
        {
            this.InitializeComponent();
        }

        public void ConfigureNavigators(Window owner, string tableName, string rights)
        {
            MyConnect r = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
            this.tableName = tableName;
            this.rights = rights;
            this.ownerWindow = owner;
            if (rights[0] != 'I') this.insertButton.IsEnabled = false;
            if (rights[1] != 'I') this.returnButton.IsEnabled = false;
            if (rights[2] != 'I') this.deleteButton.IsEnabled = false;
            if (rights[3] != 'I') this.f9Button.IsEnabled = false;
            List<ShortcutEntry> primaryShortcuts = new List<ShortcutEntry>();

            if (rights[0] == 'I')
                primaryShortcuts.Add(new ShortcutEntry() { Text = StringTable.Get(-371538986), Key = Key.Insert });

            if (rights[1] == 'I')
                primaryShortcuts.Add(new ShortcutEntry() { Text = StringTable.Get(-371470666), Key = Key.Return });

            if (rights[2] == 'I')
                primaryShortcuts.Add(new ShortcutEntry() { Text = StringTable.Get(-371470660), Key = Key.Delete });

            if (rights[3] == 'I')
                primaryShortcuts.Add(new ShortcutEntry() { Text = StringTable.Get(-371470686), Key = Key.F9 });

            primaryShortcuts.Add(new ShortcutEntry() { Text = StringTable.Get(-371582528), Key = Key.F3 });

            primaryShortcuts.Add(new ShortcutEntry() { Text = StringTable.Get(-371479082), Key = Key.Escape });

            this.primaryContext = new CalculationContext(owner, r, tableName, rights, StringTable.Get(-371582708), this.primaryGrid, false, primaryShortcuts);
            List<ShortcutEntry> secondaryShortcuts = new List<ShortcutEntry>();

            if (rights[0] == 'I')
            {
                secondaryShortcuts.Add(new ShortcutEntry() { Text = StringTable.Get(-371538986), Button = this.insertButton, Key = Key.Insert });
            }

            if (rights[1] == 'I')
            {
                secondaryShortcuts.Add(new ShortcutEntry() { Text = StringTable.Get(-371470666), Button = this.returnButton, Key = Key.Return });
            }

            if (rights[2] == 'I')
            {
                secondaryShortcuts.Add(new ShortcutEntry() { Text = StringTable.Get(-371470660), Button = this.deleteButton, Key = Key.Delete });
            }

            if (rights[3] == 'I')
            {
                secondaryShortcuts.Add(new ShortcutEntry() { Text = StringTable.Get(-371470686), Button = this.f9Button, Key = Key.F9 });
            }

            secondaryShortcuts.Add(new ShortcutEntry() { Text = StringTable.Get(-371582528), Button = this.f3Button, Key = Key.F3 });
            secondaryShortcuts.Add(new ShortcutEntry() { Text = StringTable.Get(-371479082), Button = this.escapeButton, Key = Key.Escape });

            this.insertButton.IsEnabled = rights[0] == 'I';
            this.returnButton.IsEnabled = rights[1] == 'I';
            this.deleteButton.IsEnabled = rights[2] == 'I';
            this.f9Button.IsEnabled = rights[3] == 'I';

            this.secondaryContext = new CalculationContext(owner, r, tableName, rights, StringTable.Get(-371477462), this.secondaryGrid, true, secondaryShortcuts) { LockButton = this.f9Button };

            if (this.secondaryContext.Source != null)
            {
                _ = this.secondaryContext.Source.Current;
            }

            this.primaryContext.SetChildren(new List<CalculationContext>() { this.secondaryContext });
            this.secondaryContext.SetParent(this.primaryContext);
        }

        public bool HasPrimaryNavigator()
        {
            return this.primaryContext != null;
        }

        private void OnGroupEditorClick(object sender, RoutedEventArgs e)
        {
            string s = (string)this.primaryContext.GetValue(StringTable.Get(-371555396));

            this.primaryContext.BrowseValue = s;
            GroupEditorWindow editor = new GroupEditorWindow(this.primaryContext) { Owner = this.primaryContext.OwnerWindow };
            editor.Show();
        }

        private void OnReportWindow7Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue(StringTable.Get(-371555396));

            new ReportWindow7(this.ownerWindow, p);
        }

        private void OnReportWindowClick(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue(StringTable.Get(-371555396));

            new ReportWindow(this.ownerWindow, p);
        }

        private void OnReportWindow9Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue(StringTable.Get(-371555396));

            new ReportWindow9(this.ownerWindow, p);
        }

        private void OnReportWindow10Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue(StringTable.Get(-371555396));

            new ReportWindow10(this.ownerWindow, p);
        }
        private void OnQueryDialogClick(object sender, RoutedEventArgs e)
        {
            string x = (string)Formatter.GetGlobal(StringTable.Get(-371586104));

            _ = new QueryDialog(this.ownerWindow, x, StringTable.Get(-371586115), StringTable.Get(-371465168));
        }

        private void OnReportWindow20Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue(StringTable.Get(-371555396));

            new ReportWindow20(this.ownerWindow, p);
        }


        private void OnReportWindow21Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue(StringTable.Get(-371555396));

            new ReportWindow21(this.ownerWindow, p);
        }

        private void OnReportWindow2Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue(StringTable.Get(-371555396));

            new ReportWindow2(this.ownerWindow, p);
        }

        private void OnDeleteWindowClick(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue(StringTable.Get(-371555396));

            new DeleteWindow(this.ownerWindow, p);
        }

        private void OnReportWindow15Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue(StringTable.Get(-371555396));

            new ReportWindow15(this.ownerWindow, p);
        }

        private void OnExportWindow2Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue(StringTable.Get(-371555396));

            new ExportWindow2(this.ownerWindow, p);
        }
    }
}
