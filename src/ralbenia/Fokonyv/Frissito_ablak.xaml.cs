using Shared;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports {
    public sealed partial class ShortcutPanel3 : UserControl {
        CalculationContext firstContext, thirdContext;
        CalculationContext secondContext;
        Window owner;
        public ShortcutPanel3() {
            InitializeComponent();
        }
        public void BuildBindings(
            Window owner, string source,
            string permissions) {
            this.owner = owner;
            MyConnect connection =
                (MyConnect)Formatter.GetValue(
                    "II1519479");
            List<ShortcutEntry> firstShortcuts =
                new List<ShortcutEntry>();
            if (permissions[0] == 'I')
                firstShortcuts.Add(
                    new ShortcutEntry() {
                        Text = "II1503095",
                        Key = Key.Insert
                    });
            if (permissions[1] == 'I')
                firstShortcuts.Add(
                    new ShortcutEntry() {
                        Text = "II1434775",
                        Key = Key.Enter
                    });
            if (permissions[2] == 'I')
                firstShortcuts.Add(
                    new ShortcutEntry() {
                        Text = "II1434769",
                        Key = Key.Delete
                    });
            if (permissions[3] == 'I')
                firstShortcuts.Add(
                    new ShortcutEntry() {
                        Text = "II1434795",
                        Key = Key.F9
                    });
            firstShortcuts.Add(
                new ShortcutEntry() {
                    Text = "II1546637",
                    Key = Key.F3
                });
            firstShortcuts.Add(
                new ShortcutEntry() {
                    Text = "II1443191",
                    Key = Key.Escape
                });
            firstContext =
                new CalculationContext(
                    owner, connection, source,
                    permissions, "II1479059",
                    firstPanel, false, firstShortcuts);
            List<ShortcutEntry> secondShortcuts =
                new List<ShortcutEntry>();
            if (permissions[0] == 'I')
                secondShortcuts.Add(
                    new ShortcutEntry() {
                        Text = "II1503095",
                        Key = Key.Insert
                    });
            if (permissions[1] == 'I')
                secondShortcuts.Add(
                    new ShortcutEntry() {
                        Text = "II1434775",
                        Key = Key.Enter
                    });
            if (permissions[2] == 'I')
                secondShortcuts.Add(
                    new ShortcutEntry() {
                        Text = "II1434769",
                        Key = Key.Delete
                    });
            if (permissions[3] == 'I')
                secondShortcuts.Add(
                    new ShortcutEntry() {
                        Text = "II1434795",
                        Key = Key.F9
                    });
            secondShortcuts.Add(
                new ShortcutEntry() {
                    Text = "II1546637",
                    Key = Key.F3
                });
            secondShortcuts.Add(
                new ShortcutEntry() {
                    Text = "II1443191",
                    Key = Key.Escape
                });
            secondContext =
                new CalculationContext(
                    owner,
                    connection,
                    source,
                    permissions,
                    "II1479591",
                    secondPanel,
                    true,
                    secondShortcuts);
            List<ShortcutEntry> thirdShortcuts =
                new List<ShortcutEntry>();
            if (permissions[0] == 'I')
                thirdShortcuts.Add(
                    new ShortcutEntry() {
                        Text = "II1503095",
                        Button = insertButton,
                        Key = Key.Insert
                    });
            if (permissions[1] == 'I')
                thirdShortcuts.Add(
                    new ShortcutEntry() {
                        Text = "II1434775",
                        Button = returnButton,
                        Key = Key.Enter
                    });
            if (permissions[2] == 'I')
                thirdShortcuts.Add(
                    new ShortcutEntry() {
                        Text = "II1434769",
                        Button = deleteButton,
                        Key = Key.Delete
                    });
            if (permissions[3] == 'I')
                thirdShortcuts.Add(
                    new ShortcutEntry() {
                        Text = "II1434795",
                        Button = f9Button,
                        Key = Key.F9
                    });
            thirdShortcuts.Add(
                new ShortcutEntry() {
                    Text = "II1546637",
                    Button = findNextButton,
                    Key = Key.F3
                });
            thirdShortcuts.Add(
                new ShortcutEntry() {
                    Text = "II1443191",
                    Button = cancelButton,
                    Key = Key.Escape
                });
            insertButton.IsEnabled = permissions[0] ==
                'I';
            returnButton.IsEnabled = permissions[1] ==
                'I';
            deleteButton.IsEnabled = permissions[2] ==
                'I';
            f9Button.IsEnabled = permissions[3] ==
                'I';
            thirdContext =
                new CalculationContext(
                    owner,
                    connection,
                    source,
                    permissions,
                    "II1547195",
                    thirdPanel,
                    true,
                    thirdShortcuts)
                {
                    ActionButton = f9Button
                };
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
        public bool HasBindings(
            ) {
            return
                firstContext != null;
        }
        private void OnGroupEditorClick(
            object sender,
            RoutedEventArgs e) {
            firstContext.
                SelectedValue =
                    firstContext.
                    GetValue(
                        "II1492479");
            new GroupEditorWindow(
                firstContext)
            {
                Owner = firstContext.OwnerWindow
            }.
                Show();
        }
        private void OnReportWindow7Click(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow7(
                owner,
                firstContext.
                GetValue(
                    "II1492479"));
        }
        private void OnReportWindowClick(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow(
                owner,
                firstContext.
                GetValue(
                    "II1492479"));
        }
        private void OnReportWindow9Click(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow9(
                owner,
                firstContext.
                GetValue(
                    "II1492479"));
        }
        private void OnReportWindow10Click(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow10(
                owner,
                firstContext.
                GetValue(
                    "II1492479"));
        }
        private void OnQueryDialogClick(
            object sender,
            RoutedEventArgs e) {
            new QueryDialog(
                owner,
                (string)
                Formatter.GetValue(
                    "II1578887"),
                "II1716641",
                "II1451801");
        }
        private void OnReportWindow20Click(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow20(
                owner,
                firstContext.
                GetValue(
                    "II1492479"));
        }
        private void OnReportWindow21Click(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow21(
                owner,
                firstContext.
                GetValue(
                    "II1492479"));
        }
        private void OnReportWindow2Click(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow2(
                owner,
                firstContext.
                GetValue(
                    "II1492479"));
        }
        private void OnDeleteWindowClick(
            object sender,
            RoutedEventArgs e) {
            new DeleteWindow(
                owner,
                firstContext.
                GetValue(
                    "II1492479"));
        }
        private void OnReportWindow15Click(
            object sender,
            RoutedEventArgs e) {
            new ReportWindow15(
                owner,
                firstContext.
                GetValue(
                    "II1492479"));
        }
        private void OnExportWindowClick(
            object sender,
            RoutedEventArgs e) {
            new ExportWindow2(
                owner,
                firstContext.
                GetValue(
                    "II1492479"));
        }
    }
}
