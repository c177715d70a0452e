/*
 * Builds a three-level chain of ReportRequest objects for the owner window, and offers menu
 * commands that open further windows for the value held by the middle level. Setup must run before
 * any menu click. It reads the rights string, enables or disables the four rights-bound buttons,
 * gives each level its own shortcut list, and ties the second level to six field boxes. It then
 * links the levels as parent and child. The menu handlers read a value from secondRequest, and
 * IsPanelReady reports whether Setup has run.
 */
using Shared;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class ToolbarControl : UserControl
    {
        /// <summary>
        /// Set only by Setup and null until then, which is what IsPanelReady tests.
        /// </summary>
        private ReportRequest firstRequest;
        private ReportRequest secondRequest;
        private ReportRequest thirdRequest;

        /// <summary>
        /// Owner passed to most of the windows the menu items open.
        /// </summary>
        private Window ownerWindow;

        // Konstruktor
        public ToolbarControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Megcsinálja az üzemmód gombokat
        /// </summary>
        public void Setup(Window owner, string userCode, string rights)
        {
            List<ShortcutBinding> firstKeys, secondKeys, thirdKeys;
            // All three requests share this connection object, taken from a global.
            MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
            QueryService queryService = new QueryService();
            ownerWindow = owner;

            // Jogosultságok:       Gomb:
            // Beszúrás:            Gomb1
            // Javítás:             Gomb2
            // Törlés:              Gomb3
            // Pro-operációk:       Gomb4
            if (rights[0] != 'I') InsertButton.IsEnabled = false;
            // rights needs at least four characters. Positions 0 to 3 hold 'I' to grant insert,
            // return, delete and F9, in that order.
            if (rights[1] != 'I') ReturnButton.IsEnabled = false;
            if (rights[2] != 'I') DeleteButton.IsEnabled = false;
            if (rights[3] != 'I') F9Button.IsEnabled = false;

            // Gombok párosítása
            firstKeys = new List<ShortcutBinding>();
            // Bindings follow the same rights, so a denied operation gets no key. F3 and Escape
            // are added regardless of rights.
            if (rights[0] == 'I') firstKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371538986), Key = Key.Insert });
            if (rights[1] == 'I') firstKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371470666), Key = Key.Return });
            if (rights[2] == 'I') firstKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371470660), Key = Key.Delete });
            if (rights[3] == 'I') firstKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371470686), Key = Key.F9 });
            firstKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371582528), Key = Key.F3 });
            firstKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371479082), Key = Key.Escape });
            // The first level uses FirstSelector and passes false for the flag that the other two
            // levels set to true.
            firstRequest = new ReportRequest(owner, connection, userCode, rights, StringTable.Get(-371582802), FirstSelector, false, firstKeys);

            secondKeys = new List<ShortcutBinding>();
            if (rights[0] == 'I') secondKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371538986), Key = Key.Insert });
            if (rights[1] == 'I') secondKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371470666), Key = Key.Return });
            if (rights[2] == 'I') secondKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371470660), Key = Key.Delete });
            if (rights[3] == 'I') secondKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371470686), Key = Key.F9 });
            secondKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371582528), Key = Key.F3 });
            secondKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371479082), Key = Key.Escape });
            secondRequest = new ReportRequest(owner, connection, userCode, rights, StringTable.Get(-371515154), SecondSelector, true, secondKeys);
            // The second level's Argument comes from SaveRecordFields, called with only its first
            // argument set.
            secondRequest.Argument = queryService.SaveRecordFields(StringTable.Get(-371555379), (string)null, (string)null, (string)null);
            // dcq to dcv receive FieldBox1 to FieldBox6 in order.
            secondRequest.dcq = FieldBox1;
            secondRequest.dcr = FieldBox2;
            secondRequest.dcs = FieldBox3;
            secondRequest.dct = FieldBox4;
            secondRequest.dcu = FieldBox5;
            secondRequest.dcv = FieldBox6;
            
            thirdKeys = new List<ShortcutBinding>();
            // Only the third list attaches the toolbar buttons to their keys, so a denied
            // operation also gets no button here.
            if (rights[0] == 'I') thirdKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371538986), Button = InsertButton, Key = Key.Insert });
            if (rights[1] == 'I') thirdKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371470666), Button = ReturnButton, Key = Key.Return });
            if (rights[2] == 'I') thirdKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371470660), Button = DeleteButton, Key = Key.Delete });
            if (rights[3] == 'I') thirdKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371470686), Button = F9Button, Key = Key.F9 });
            thirdKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371582528), Button = F3Button, Key = Key.F3 });
            thirdKeys.Add(new ShortcutBinding { Text = StringTable.Get(-371479082), Button = EscapeButton, Key = Key.Escape });
            // Unlike the checks above, which only disable, these lines also enable. For example,
            // rights "INNI" leaves Insert and F9 enabled and Return and Delete disabled.
            InsertButton.IsEnabled = rights[0] == 'I';
            ReturnButton.IsEnabled = rights[1] == 'I';
            DeleteButton.IsEnabled = rights[2] == 'I';
            F9Button.IsEnabled = rights[3] == 'I';
            // dcw is given the F9 button.
            thirdRequest = new ReportRequest(owner, connection, userCode, rights, StringTable.Get(-371477438), ThirdSelector, true, thirdKeys) 
                { dcw = F9Button };

            // Links are set in both directions: first to second to third, and back.
            firstRequest.SetChildren(new List<ReportRequest>() { secondRequest });
            secondRequest.SetParent(firstRequest);
            secondRequest.SetChildren(new List<ReportRequest>() { thirdRequest });
            thirdRequest.SetParent(secondRequest);
        }

        #region Menu Bejegyzések Eseményei

        private void ToolMenuItem1_Click(object sender, RoutedEventArgs e)
        {
            // The third level's Argument is refreshed from the second level on each click. A
            // non-modal GroupEditorWindow owned by thirdRequest.Window is then shown.
            thirdRequest.Argument = secondRequest.GetValue(StringTable.Get(-371555396));
            new GroupEditorWindow(thirdRequest) { Owner = thirdRequest.Window }.Show();
        }

        private void ToolMenuItem2_Click(object sender, RoutedEventArgs e)
        {
            // Like the other report items, this passes ownerWindow and the value read from
            // secondRequest under the same key. The handler does not call Show itself.
            new ReportWindow7(ownerWindow, secondRequest.GetValue(StringTable.Get(-371555396)));
        }

        private void ToolMenuItem4_Click(object sender, RoutedEventArgs e)
        {
            new ReportWindow9(ownerWindow, secondRequest.GetValue(StringTable.Get(-371555396)));
        }

        private void ToolMenuItem3_Click(object sender, RoutedEventArgs e)
        {
            new ReportWindow(ownerWindow, secondRequest.GetValue(StringTable.Get(-371555396)));
        }

        private void ToolMenuItem5_Click(object sender, RoutedEventArgs e)
        {
            new ReportWindow10(ownerWindow, secondRequest.GetValue(StringTable.Get(-371555396)));
        }

        private void ToolMenuItem6_Click(object sender, RoutedEventArgs e)
        {
            // Uses a global value and two table strings instead of secondRequest.
            new QueryDialog(ownerWindow, (string)Formatter.GetGlobal(StringTable.Get(-371586104)), StringTable.Get(-371586115), StringTable.Get(-371465168));
        }

        private void ToolMenuItem7_Click(object sender, RoutedEventArgs e)
        {
            new ReportWindow20(ownerWindow, secondRequest.GetValue(StringTable.Get(-371555396)));
        }

        private void ToolMenuItem8_Click(object sender, RoutedEventArgs e)
        {
            new ReportWindow21(ownerWindow, secondRequest.GetValue(StringTable.Get(-371555396)));
        }

        private void ToolMenuItem9_Click(object sender, RoutedEventArgs e)
        {
            new ReportWindow2(ownerWindow, secondRequest.GetValue(StringTable.Get(-371555396)));
        }

        private void ToolMenuItem10_Click(object sender, RoutedEventArgs e)
        {
            new DeleteWindow(ownerWindow, secondRequest.GetValue(StringTable.Get(-371555396)));
        }

        private void ToolMenuItem11_Click(object sender, RoutedEventArgs e)
        {
            new ReportWindow15(ownerWindow, secondRequest.GetValue(StringTable.Get(-371555396)));
        }

        private void ToolMenuItem12_Click(object sender, RoutedEventArgs e)
        {
            new ExportWindow2(ownerWindow, secondRequest.GetValue(StringTable.Get(-371555396)));
        }

        #endregion

        public bool IsPanelReady()
        {
            // True once Setup has run.
            return firstRequest != null;
        }
    }
}
