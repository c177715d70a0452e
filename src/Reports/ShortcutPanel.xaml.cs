using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class ShortcutPanel : UserControl
    {
        private ReportRequest primaryRequest;
        private ReportRequest secondaryRequest;
        private ReportRequest tertiaryRequest;
        private ReportRequest quaternaryRequest;
        private Window ownerWindow;
        /// <summary>
        ///  Inicializálási rész
        /// </summary>
        public ShortcutPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nyomógomb és menük inicializálása
        /// </summary>
        /// <param name="window">Window</param>
        /// <param name="elements">Elemek</param>
        /// <param name="mode">Jelenlegi üzemmód</param>
        public void BuildBindings(Window window, string elements, string mode)
        {
            Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
            new QueryService();
            ownerWindow = window;
            List<ShortcutBinding> primaryBindings = CreateBindings(mode, false);
            primaryRequest = new ReportRequest(window, connection, elements, mode, StringTable.Get(-371514950), PrimaryKeyBox, false, primaryBindings);
            List<ShortcutBinding> secondaryBindings = CreateBindings(mode, true);
            this.InsertButton.IsEnabled = mode[0] == 'I';
            this.ReturnButton.IsEnabled = mode[1] == 'I';
            this.DeleteButton.IsEnabled = mode[2] == 'I';
            this.F9Button.IsEnabled = mode[3] == 'I';
            secondaryRequest = new ReportRequest(window, connection, elements, mode, StringTable.Get(-371514458), SecondaryKeyBox, true, secondaryBindings) { dcw = F9Button };
            List<ShortcutBinding> tertiaryBindings = CreateBindings(mode, false);
            tertiaryRequest = new ReportRequest(window, connection, elements, mode, StringTable.Get(-371514452), TertiaryKeyBox, true, tertiaryBindings);
            List<ShortcutBinding> quaternaryBindings = CreateBindings(mode, false);
            quaternaryRequest = new ReportRequest(window, connection, elements, mode, StringTable.Get(-371514478), QuaternaryKeyBox, true, quaternaryBindings);
            primaryRequest.SetChildren(new List<ReportRequest> { secondaryRequest });
            secondaryRequest.SetParent(primaryRequest);
            secondaryRequest.SetChildren(new List<ReportRequest> { quaternaryRequest, tertiaryRequest });
            quaternaryRequest.SetParent(secondaryRequest);
            tertiaryRequest.SetParent(secondaryRequest);
        }

        private List<ShortcutBinding> CreateBindings(string mode, bool withButtons)
        {
            List<ShortcutBinding> bindings = new List<ShortcutBinding>();
            if (mode[0] == 'I') AddBinding(bindings, StringTable.Get(-371538986), withButtons ? InsertButton : null, Key.Insert);
            if (mode[1] == 'I') AddBinding(bindings, StringTable.Get(-371470666), withButtons ? ReturnButton : null, Key.Return);
            if (mode[2] == 'I') AddBinding(bindings, StringTable.Get(-371470660), withButtons ? DeleteButton : null, Key.Delete);
            if (mode[3] == 'I') AddBinding(bindings, StringTable.Get(-371470686), withButtons ? F9Button : null, Key.F9);
            AddBinding(bindings, StringTable.Get(-371582528), withButtons ? F3Button : null, Key.F3);
            AddBinding(bindings, StringTable.Get(-371479082), withButtons ? EscapeButton : null, Key.Escape);
            return bindings;
        }

        private static void AddBinding(List<ShortcutBinding> bindings, string text, Button button, Key key)
        {
            ShortcutBinding binding = new ShortcutBinding { Text = text };
            if (button != null) binding.Button = button;
            binding.Key = key;
            bindings.Add(binding);
        }

        /// <summary>
        /// UC OK-e DBconnect betöltése?
        /// </summary>
        /// <returns>Igaz/hamis</returns>
        public bool HasBindings()
        {
            return primaryRequest != null;
        }

        private void EditorMenuItem_Click(object sender, RoutedEventArgs e)
        {
            primaryRequest.Argument = primaryRequest.GetValue(StringTable.Get(-371555574));
            new BindingEditorWindow(this.primaryRequest) { Owner = this.primaryRequest.Window }.Show();
        }
        private void CompareMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new StatementWindow(ownerWindow, primaryRequest.GetValue(StringTable.Get(-371555574)), secondaryRequest.GetValue(StringTable.Get(-371541306)), secondaryRequest.GetValue(StringTable.Get(-371541306)), secondaryRequest.GetValue(StringTable.Get(-371541374)), secondaryRequest.GetValue(StringTable.Get(-371541374)));
        }
        private void MergeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new QueryResultWindow(ownerWindow, primaryRequest.GetValue(StringTable.Get(-371555574)), secondaryRequest.GetValue(StringTable.Get(-371541306)), secondaryRequest.GetValue(StringTable.Get(-371541306)), secondaryRequest.GetValue(StringTable.Get(-371541374)), secondaryRequest.GetValue(StringTable.Get(-371541374)));
        }
        private void HistoryMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new PaymentEntryWindow(secondaryRequest) { Owner = this.ownerWindow }.Show();
        }
        private void DetailsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new ReportWindow5(ownerWindow, primaryRequest.GetValue(StringTable.Get(-371555574)));
        }
        private void ReportMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new ReportWindow17(ownerWindow, primaryRequest.GetValue(StringTable.Get(-371555574)), secondaryRequest.GetValue(StringTable.Get(-371541306)), secondaryRequest.GetValue(StringTable.Get(-371541306)), secondaryRequest.GetValue(StringTable.Get(-371541374)), secondaryRequest.GetValue(StringTable.Get(-371541374)));
        }
        private void PreviewMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new ReportWindow3(ownerWindow, primaryRequest.GetValue(StringTable.Get(-371555574)));
        }
        private void ConfigMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new InterestWindow(secondaryRequest) { Owner = this.ownerWindow }.Show();
        }
        private void ConfigButton_Click(object sender, RoutedEventArgs e)
        {
            new InterestWindow(secondaryRequest) { Owner = this.ownerWindow }.Show();
        }
        private void HistoryButton_Click(object sender, RoutedEventArgs e)
        {
            new PaymentEntryWindow(secondaryRequest) { Owner = this.ownerWindow }.Show();
        }
    }
}
