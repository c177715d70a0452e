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
            MyConnect r = (MyConnect)Application.Current.Resources["MClaa"];
            this.tableName = tableName;
            this.rights = rights;
            this.ownerWindow = owner;
            if (rights[0] != 'I') this.insertButton.IsEnabled = false;
            if (rights[1] != 'I') this.returnButton.IsEnabled = false;
            if (rights[2] != 'I') this.deleteButton.IsEnabled = false;
            if (rights[3] != 'I') this.f9Button.IsEnabled = false;
            List<ShortcutEntry> primaryShortcuts = new List<ShortcutEntry>();

            if (rights[0] == 'I')
                primaryShortcuts.Add(new ShortcutEntry() { Text = "Új tétel", Key = Key.Insert });

            if (rights[1] == 'I')
                primaryShortcuts.Add(new ShortcutEntry() { Text = "Tallózás/Rögzítés", Key = Key.Return });

            if (rights[2] == 'I')
                primaryShortcuts.Add(new ShortcutEntry() { Text = "Törlés", Key = Key.Delete });

            if (rights[3] == 'I')
                primaryShortcuts.Add(new ShortcutEntry() { Text = "Zárolás/Feloldás", Key = Key.F9 });

            primaryShortcuts.Add(new ShortcutEntry() { Text = "Keresés", Key = Key.F3 });

            primaryShortcuts.Add(new ShortcutEntry() { Text = "Kilépés", Key = Key.Escape });

            this.primaryContext = new CalculationContext(owner, r, tableName, rights, "Számla", this.primaryGrid, false, primaryShortcuts);
            List<ShortcutEntry> secondaryShortcuts = new List<ShortcutEntry>();

            if (rights[0] == 'I')
            {
                secondaryShortcuts.Add(new ShortcutEntry() { Text = "Új tétel", Button = this.insertButton, Key = Key.Insert });
            }

            if (rights[1] == 'I')
            {
                secondaryShortcuts.Add(new ShortcutEntry() { Text = "Tallózás/Rögzítés", Button = this.returnButton, Key = Key.Return });
            }

            if (rights[2] == 'I')
            {
                secondaryShortcuts.Add(new ShortcutEntry() { Text = "Törlés", Button = this.deleteButton, Key = Key.Delete });
            }

            if (rights[3] == 'I')
            {
                secondaryShortcuts.Add(new ShortcutEntry() { Text = "Zárolás/Feloldás", Button = this.f9Button, Key = Key.F9 });
            }

            secondaryShortcuts.Add(new ShortcutEntry() { Text = "Keresés", Button = this.f3Button, Key = Key.F3 });
            secondaryShortcuts.Add(new ShortcutEntry() { Text = "Kilépés", Button = this.escapeButton, Key = Key.Escape });

            this.insertButton.IsEnabled = rights[0] == 'I';
            this.returnButton.IsEnabled = rights[1] == 'I';
            this.deleteButton.IsEnabled = rights[2] == 'I';
            this.f9Button.IsEnabled = rights[3] == 'I';

            this.secondaryContext = new CalculationContext(owner, r, tableName, rights, "Tételek", this.secondaryGrid, true, secondaryShortcuts) { LockButton = this.f9Button };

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
            string s = (string)this.primaryContext.GetValue("Tallozashoz");

            this.primaryContext.BrowseValue = s;
            GroupEditorWindow editor = new GroupEditorWindow(this.primaryContext) { Owner = this.primaryContext.OwnerWindow };
            editor.Show();
        }

        private void OnReportWindow7Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue("Tallozashoz");

            new ReportWindow7(this.ownerWindow, p);
        }

        private void OnReportWindowClick(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue("Tallozashoz");

            new ReportWindow(this.ownerWindow, p);
        }

        private void OnReportWindow9Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue("Tallozashoz");

            new ReportWindow9(this.ownerWindow, p);
        }

        private void OnReportWindow10Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue("Tallozashoz");

            new ReportWindow10(this.ownerWindow, p);
        }
        private void OnQueryDialogClick(object sender, RoutedEventArgs e)
        {
            string x = (string)Application.Current.Resources["lll1iIli11ii"];

            _ = new QueryDialog(this.ownerWindow, x, "Anyagok", "E_KULCS");
        }

        private void OnReportWindow20Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue("Tallozashoz");

            new ReportWindow20(this.ownerWindow, p);
        }


        private void OnReportWindow21Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue("Tallozashoz");

            new ReportWindow21(this.ownerWindow, p);
        }

        private void OnReportWindow2Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue("Tallozashoz");

            new ReportWindow2(this.ownerWindow, p);
        }

        private void OnDeleteWindowClick(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue("Tallozashoz");

            new DeleteWindow(this.ownerWindow, p);
        }

        private void OnReportWindow15Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue("Tallozashoz");

            new ReportWindow15(this.ownerWindow, p);
        }

        private void OnExportWindow2Click(object sender, RoutedEventArgs e)
        {
            string p = (string)this.primaryContext.GetValue("Tallozashoz");

            new ExportWindow2(this.ownerWindow, p);
        }
    }
}
