using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// Kereső ablak: megmutatja a listát, amelyet az első paramétere megnevez (a hívó szűrőjével), és a
    /// kiválasztott sor oszlopait (DialogField.Caption) a mezők dobozaiba (DialogField.InputBox) írja.
    /// Enter vagy dupla kattintás: kiválasztás; Esc: kilépés választás nélkül.
    /// </summary>
    public class InputDialog : BaseWindow
    {
        readonly List<DialogField> fields;
        readonly ReportRequest request;

        public InputDialog(string p_List, List<DialogField> p_Fields, DialogKind p_Kind) : this(p_List, p_Fields, string.Empty, p_Kind) { }

        public InputDialog(string p_List, List<DialogField> p_Fields, string p_Filter, DialogKind p_Kind)
        {
            fields = p_Fields ?? new List<DialogField>();
            Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
            RecordNavigator navigator = new RecordNavigator();
            Content = navigator;
            Width = 640;
            Height = 420;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            request = new ReportRequest(this, connection, (string)Formatter.GetGlobal(StringTable.Get(-371586104)), StringTable.Get(-371479076), p_List, navigator, true, null);
            request.Condition = p_Filter ?? string.Empty;
            request.Refresh();
            Title = request.Caption();
            PreviewKeyDown += OnKey;
            navigator.resultGrid.MouseDoubleClick += (sender, e) => Choose();
        }

        void OnKey(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                e.Handled = true;
                Choose();
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                Close();
            }
        }

        /// <summary>A kiválasztott sor oszlopai a mezőkbe</summary>
        void Choose()
        {
            if (request.dcx < 0)
                return;
            foreach (DialogField field in fields)
                if (field.InputBox != null)
                    field.InputBox.Text = request.GetValue(field.Caption);
            DialogResult = true;
        }
    }
}
