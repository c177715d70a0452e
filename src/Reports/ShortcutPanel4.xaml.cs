/*
 * A WPF user control that builds a tree of five CalculationContext objects, each tied to one of
 * the panel's editors, and opens other windows from its menu items and buttons. BuildNodes must
 * run before any click handler, because every handler reads fields that only BuildNodes assigns.
 * The first four characters of the permissions string decide which key shortcuts each context
 * receives, while F3 and Escape are added every time. After creating the contexts, BuildNodes
 * links them so that the first is parent of the second, the second of the third, and the third of
 * both the fourth and the fifth. Handlers pass either a selection taken from the first context or
 * the third context itself to the windows they construct.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Reports
{
    public sealed partial class ShortcutPanel4 : UserControl
    {
        /// <summary>
        /// The five nodes of the context tree. They are null until BuildNodes assigns them, and
        /// HasFirstNode tests the first of them.
        /// </summary>
        private CalculationContext firstContext, secondContext, thirdContext, fourthContext, fifthContext;
        /// <summary>
        /// The window given to BuildNodes. Most handlers use it as the owner of the windows they
        /// open.
        /// </summary>
        private Window ownerWindow;
        public ShortcutPanel4() => InitializeComponent();

        /// <summary>
        /// The permissions string must hold at least four characters, or indexing throws
        /// IndexOutOfRangeException. Characters 0 to 3 gate Insert, Return, Delete and F9, and only
        /// an 'I' enables a key. For example, "IxIx" gives each list Insert, Delete, F3 and Escape,
        /// in that order.
        /// </summary>
        public void BuildNodes(Window owner, string key, string permissions)
        {
            // One connection is fetched here and handed to all five contexts, so they share it.
            Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetResource(StringTable.Get(-371555370)); new QueryService();
            this.ownerWindow = owner; List<ShortcutEntry> firstShortcuts = new List<ShortcutEntry>();
            // The order of the Add calls fixes the order of the entries in each list. The same
            // order is repeated for all five contexts.
            if (permissions[0]=='I') firstShortcuts.Add(new ShortcutEntry {Text = StringTable.Get(-371538986), Key = System.Windows.Input.Key.Insert});
            if (permissions[1] == 'I') firstShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470666), Key = System.Windows.Input.Key.Return });
            if (permissions[2] == 'I') firstShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470660), Key = System.Windows.Input.Key.Delete });
            if (permissions[3] == 'I') firstShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470686), Key = System.Windows.Input.Key.F9 });
            firstShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371582528), Key = System.Windows.Input.Key.F3 });
            firstShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371479082), Key = System.Windows.Input.Key.Escape });
            // The first context is the only one built with false as its boolean argument. The
            // other four get true.
            this.firstContext = new CalculationContext(owner, connection, key, permissions, StringTable.Get(-371514950), this.FirstEditor, false, firstShortcuts);
            
            List<ShortcutEntry> secondShortcuts = new List<ShortcutEntry>();
            if (permissions[0] == 'I') secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371538986), Key = System.Windows.Input.Key.Insert });
            if (permissions[1] == 'I') secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470666), Key = System.Windows.Input.Key.Return });
            if (permissions[2] == 'I') secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470660), Key = System.Windows.Input.Key.Delete });
            if (permissions[3] == 'I') secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470686), Key = System.Windows.Input.Key.F9 });
            secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371582528), Key = System.Windows.Input.Key.F3 });
            secondShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371479082), Key = System.Windows.Input.Key.Escape });
            this.secondContext = new CalculationContext(owner, connection, key, permissions, StringTable.Get(-371515013), this.SecondEditor, true, secondShortcuts); 
            
            List<ShortcutEntry> thirdShortcuts = new List<ShortcutEntry>();
            // Only the third list gives its entries a Button, which ties each key to one of this
            // panel's buttons.
            if (permissions[0] == 'I') thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371538986), Button = this.InsertButton, Key = System.Windows.Input.Key.Insert });
            if (permissions[1] == 'I') thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470666), Button = this.ReturnButton, Key = System.Windows.Input.Key.Return });
            if (permissions[2] == 'I') thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470660), Button = this.DeleteButton, Key = System.Windows.Input.Key.Delete });
            if (permissions[3] == 'I') thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470686), Button = this.F9Button, Key = System.Windows.Input.Key.F9 });
            thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371582528), Button = this.F3Button, Key = System.Windows.Input.Key.F3 });
            thirdShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371479082), Button = this.EscapeButton, Key = System.Windows.Input.Key.Escape });
            // Each of the four gated buttons is disabled when its permission character is not 'I'.
            // The F3 and Escape buttons keep whatever state the markup gives them.
            this.InsertButton.IsEnabled = permissions[0] == 'I'; this.ReturnButton.IsEnabled = permissions[1] == 'I';
            this.DeleteButton.IsEnabled = permissions[2] == 'I'; this.F9Button.IsEnabled = permissions[3] == 'I';
            // The third context also receives F9Button as its ActionButton, on top of the entry
            // that already links that button to F9.
            this.thirdContext = new CalculationContext(owner, connection, key, permissions, StringTable.Get(-371515039), this.ThirdEditor, true, thirdShortcuts)
            { ActionButton = this.F9Button };

            
            List<ShortcutEntry> fourthShortcuts = new List<ShortcutEntry>();
            if (permissions[0] == 'I') fourthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371538986), Key = System.Windows.Input.Key.Insert });
            if (permissions[1] == 'I') fourthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470666), Key = System.Windows.Input.Key.Return });
            if (permissions[2] == 'I') fourthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470660), Key = System.Windows.Input.Key.Delete });
            if (permissions[3] == 'I') fourthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470686), Key = System.Windows.Input.Key.F9 });
            fourthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371582528), Key = System.Windows.Input.Key.F3 });
            fourthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371479082), Key = System.Windows.Input.Key.Escape });
            this.fourthContext = new CalculationContext(owner, connection, key, permissions, StringTable.Get(-371515049), this.FourthEditor, true, fourthShortcuts);

            
            List<ShortcutEntry> fifthShortcuts = new List<ShortcutEntry>();
            if (permissions[0] == 'I') fifthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371538986), Key = System.Windows.Input.Key.Insert });
            if (permissions[1] == 'I') fifthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470666), Key = System.Windows.Input.Key.Return });
            if (permissions[2] == 'I') fifthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470660), Key = System.Windows.Input.Key.Delete });
            if (permissions[3] == 'I') fifthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371470686), Key = System.Windows.Input.Key.F9 });
            fifthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371582528), Key = System.Windows.Input.Key.F3 });
            fifthShortcuts.Add(new ShortcutEntry { Text = StringTable.Get(-371479082), Key = System.Windows.Input.Key.Escape });
            this.fifthContext = new CalculationContext(owner, connection, key, permissions, StringTable.Get(-371582114), this.FifthEditor, true, fifthShortcuts);

            // Each link is set from both sides, with SetChildren on the parent and SetParent on
            // the child. A new node needs both calls.
            this.firstContext.SetChildren(new List<CalculationContext> { this.secondContext });
            this.secondContext.SetParent(this.firstContext);
            this.secondContext.SetChildren(new List<CalculationContext> { this.thirdContext });
            this.thirdContext.SetParent(this.secondContext);
            // The third context is the only node with two children, so the fourth and fifth
            // contexts are siblings under it.
            this.thirdContext.SetChildren(new List<CalculationContext> { this.fourthContext, this.fifthContext });
            this.fourthContext.SetParent(this.thirdContext); this.fifthContext.SetParent(this.thirdContext);
        }

        /// <summary>
        /// Returns true only after BuildNodes has reached the point where it assigns the first
        /// context. Callers can use it to check that the tree exists before relying on it.
        /// </summary>
        public bool HasFirstNode() { return this.firstContext != null; }

        /// <summary>
        /// Writes the selection into the first context's Selection property before the editor
        /// window is built from that context. The new window's owner is the context's OwnerWindow,
        /// not this panel's ownerWindow.
        /// </summary>
        private void ShowDetailMenuItem_Click(object sender, RoutedEventArgs e)
        { this.firstContext.Selection = this.firstContext.GetSelection(StringTable.Get(-371555574)); new GroupEditorWindow(this.firstContext) { Owner = this.firstContext.OwnerWindow }.Show(); }

        /// <summary>
        /// This handler and the six that follow share one pattern. Each constructs a window from
        /// the panel's owner and the first context's selection, using the same string-table key,
        /// and keeps no reference to the result.
        /// </summary>
        private void FirstWindowMenuItem_Click(object sender, RoutedEventArgs e) => new ReportWindow8(this.ownerWindow, this.firstContext.GetSelection(StringTable.Get(-371555574)));

        private void SecondWindowMenuItem_Click(object sender, RoutedEventArgs e) => new ReportPreviewWindow(this.ownerWindow, this.firstContext.GetSelection(StringTable.Get(-371555574)));

        private void ThirdWindowMenuItem_Click(object sender, RoutedEventArgs e) => new ReportWindow11(this.ownerWindow, this.firstContext.GetSelection(StringTable.Get(-371555574)));

        private void FourthWindowMenuItem_Click(object sender, RoutedEventArgs e) => new InterestReportWindow(this.ownerWindow, this.firstContext.GetSelection(StringTable.Get(-371555574)));

        private void FifthWindowMenuItem_Click(object sender, RoutedEventArgs e) => new DeleteWindow(this.ownerWindow, this.firstContext.GetSelection(StringTable.Get(-371555574)));

        private void SixthWindowMenuItem_Click(object sender, RoutedEventArgs e) => new ReportWindow15(this.ownerWindow, this.firstContext.GetSelection(StringTable.Get(-371555574)));

        private void SeventhWindowMenuItem_Click(object sender, RoutedEventArgs e) => new ExportWindow2(this.ownerWindow, this.firstContext.GetSelection(StringTable.Get(-371555574)));

        /// <summary>
        /// Unlike the menu handlers, this one also passes the second context along with the first
        /// context's selection.
        /// </summary>
        private void DetailsButton_Click(object sender, RoutedEventArgs e)
        { PreviewWindow previewWindow = new PreviewWindow(this.ownerWindow, this.firstContext.GetSelection(StringTable.Get(-371555574)), this.secondContext) { Owner = this.ownerWindow }; }

        /// <summary>
        /// This handler and the next pass the third context itself instead of a selection from the
        /// first.
        /// </summary>
        private void HistoryButton_Click(object sender, RoutedEventArgs e) => new ReportWindow14(this.ownerWindow, this.thirdContext);

        /// <summary>
        /// Receives only the third context, with no owner window.
        /// </summary>
        private void ExportButton_Click(object sender, RoutedEventArgs e) => new RecordEditorWindow2(this.thirdContext);
    }
}
