/*
 * Hosts a master-detail pair of CalculationContext grids, built from two query names separated by
 * ';' and a permission string. Each context receives keyboard shortcuts chosen by the permissions,
 * and the detail shortcuts are also bound to on-screen buttons. Once both contexts exist, the
 * detail is linked to its master and the master to its detail list. When the window loads, the
 * first row of the primary grid is selected.
 */
using System.Windows;
using System.Windows.Controls;
using Shared;
using System.Windows.Input;
using static Reports.ShortcutWindow2;
using Reports;
using System;
using System.Collections.Generic;

namespace Reports
{
    /// <summary>
    /// Interaction logic for AlapBizonylat.xaml
    /// </summary>
    public sealed partial class ShortcutWindow2 : BaseWindow
    {
        private CalculationContext master;
        private CalculationContext detail;
        private string moduleName;
        private string permissions;
        private string queryNames;
        private string caption;
        private int level;
        private MyConnect connection = (MyConnect)Formatter.GetSetting(StringTable.Get(-371555370));

        public ShortcutWindow2(string moduleName, string permissions, string queryNames, string caption, int level)
        {
            // Without an explicit owner, the application's main window becomes the owner.
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            this.moduleName = moduleName;
            this.permissions = permissions;
            this.queryNames = queryNames;
            this.caption = caption;
            this.level = level;
            SetupGrids();
            Show();
        }

        public ShortcutWindow2(Window owner, string moduleName, string permissions, string queryNames, string caption, int level)
        {
            Owner = owner;
            InitializeComponent();

            this.moduleName = moduleName;
            this.permissions = permissions;
            this.queryNames = queryNames;
            this.caption = caption;
            this.level = level;
            SetupGrids();
            Show();
        }
        private void SetupGrids()
        {
            // parts[0] names the master query and parts[1] the detail query, so queryNames must
            // contain at least one ';'.
            var parts = queryNames.Split(';');
            var masterKeys = new List<ShortcutEntry>();
            // Positions 0 to 3 of permissions each enable one shortcut when they hold 'I'; the
            // string needs at least four characters. For "IIxI" the list gets Insert, Return and
            // F9, then F3 and Escape, which are added unconditionally.
            if (permissions[0] == 'I')
                masterKeys.Add(new() { Text = StringTable.Get(-371538986), Key = Key.Insert });
            if (permissions[1] == 'I')
                masterKeys.Add(new() { Text = StringTable.Get(-371470666), Key = Key.Return });
            if (permissions[2] == 'I')
                masterKeys.Add(new() { Text = StringTable.Get(-371470660), Key = Key.Delete });
            if (permissions[3] == 'I')
                masterKeys.Add(new() { Text = StringTable.Get(-371470686), Key = Key.F9 });
            masterKeys.Add(new() { Text = StringTable.Get(-371582528), Key = Key.F3 });
            masterKeys.Add(new() { Text = StringTable.Get(-371479082), Key = Key.Escape });
            // The master uses PrimaryHost with false; the detail below uses SecondaryHost with
            // true.
            master = new CalculationContext(this, connection, moduleName, permissions, parts[0], PrimaryHost, false, masterKeys);
            Title = master.GetTitle();
            var detailKeys = new List<ShortcutEntry>();
            if (permissions[0] == 'I')
                detailKeys.Add(new() { Text = StringTable.Get(-371538986), Button = InsertButton, Key = Key.Insert });
            if (permissions[1] == 'I')
                detailKeys.Add(new() { Text = StringTable.Get(-371470666), Button = ReturnButton, Key = Key.Return });
            if (permissions[2] == 'I')
                detailKeys.Add(new() { Text = StringTable.Get(-371470660), Button = DeleteButton, Key = Key.Delete });
            if (permissions[3] == 'I')
                detailKeys.Add(new() { Text = StringTable.Get(-371470686), Button = F9Button, Key = Key.F9 });
            detailKeys.Add(new() { Text = StringTable.Get(-371582528), Button = F3Button, Key = Key.F3 });
            detailKeys.Add(new() { Text = StringTable.Get(-371479082), Button = EscapeButton, Key = Key.Escape });
            // The same permission rules as the master list, but here each entry is also tied to a
            // button.
            detail = new CalculationContext(this, connection, moduleName, permissions, parts[1], SecondaryHost, true, detailKeys);
            // The button states come from the detail context's IndexOfMode, not directly from the
            // permission string.
            InsertButton.IsEnabled = detail.IndexOfMode(EditMode.Insert) >= 0;
            ReturnButton.IsEnabled = detail.IndexOfMode(EditMode.Modify) >= 0;
            DeleteButton.IsEnabled = detail.IndexOfMode(EditMode.Delete) >= 0;
            F9Button.IsEnabled = detail.IndexOfMode(EditMode.Copy) >= 0;
            // Overwrites the master's title set above, so the window ends up showing the detail's
            // title.
            Title = detail.GetTitle();
            // Linked in both directions only after both contexts exist.
            detail.SetMaster(master);
            master.SetDetails(new List<CalculationContext>() { detail });
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Selects the first row of the master grid once the window has loaded.
            PrimaryHost.resultGrid.SelectRow(0);
        }
    }
}
