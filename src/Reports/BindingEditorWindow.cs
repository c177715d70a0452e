using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// A cég kódlistája (pénztárak: főkönyvi számla, napló, nyitó egyenleg, keret, devizanem; V_KODLISTA): a hívó
    /// lista kiválasztott cégének (Argument) sorai, a hívó által átadott kód (dea, pl. a kiválasztott bizonylat
    /// pénztára) sorára állva. A billentyűk és gombok a lista definíciója szerint nyitják a szerkesztőt, a hívó
    /// jogaival; Esc vagy a Bezárás gomb zárja.
    /// </summary>
    public class BindingEditorWindow : BaseWindow
    {
        readonly ReportRequest list;

        public BindingEditorWindow(ReportRequest p_Request)
        {
            Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
            string rights = p_Request != null ? p_Request.ddy : StringTable.Get(-371479076);
            string company = p_Request != null ? p_Request.Argument : string.Empty;
            Width = 720;
            Height = 460;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            RecordNavigator navigator = new RecordNavigator();
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(4) };
            var keys = new List<ShortcutBinding>();
            AddKey(keys, buttons, rights.Length > 0 && rights[0] == 'I', StringTable.Get(-371538986), Key.Insert);
            AddKey(keys, buttons, rights.Length > 1 && rights[1] == 'I', StringTable.Get(-371470666), Key.Return);
            AddKey(keys, buttons, rights.Length > 2 && rights[2] == 'I', StringTable.Get(-371470660), Key.Delete);
            AddKey(keys, buttons, true, StringTable.Get(-371582528), Key.F3);
            Button close = new Button { Content = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386))).Translate(StringTable.Get(-371400507)), MinWidth = 70, Margin = new Thickness(2) };
            close.Click += (sender, e) => Close();
            buttons.Children.Add(close);

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(navigator);
            Content = panel;

            list = new ReportRequest(this, connection, (string)Formatter.GetGlobal(StringTable.Get(-371586104)), rights, StringTable.Get(-371539099), navigator, true, keys);
            list.Argument = company;
            list.Condition = string.Format(StringTable.Get(-371539059), company.Replace("'", "''"));
            list.Refresh();
            if (p_Request != null && p_Request.dea.Length > 0)
                list.Locate(StringTable.Get(-371539093), p_Request.dea);
            Title = list.Caption() + StringTable.Get(-371551719) + company;
            PreviewKeyDown += OnKey;
        }

        /// <summary>A lista egy billentyűje a gombjával (jog nélkül a gomb nem látszik)</summary>
        static void AddKey(List<ShortcutBinding> p_Keys, StackPanel p_Buttons, bool p_Allowed, string p_Text, Key p_Key)
        {
            if (!p_Allowed)
                return;
            Button button = new Button { MinWidth = 70, Margin = new Thickness(2) };
            p_Buttons.Children.Add(button);
            p_Keys.Add(new ShortcutBinding { Text = p_Text, Button = button, Key = p_Key });
        }

        /// <summary>Esc: bezárás, ha a lista definíciója nem ad rá függvényt</summary>
        void OnKey(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && !list.HasKey(StringTable.Get(-371400527)))
            {
                e.Handled = true;
                Close();
            }
        }
    }
}
