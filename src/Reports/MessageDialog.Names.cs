using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Reports
{
    /// <summary>
    /// Az üzenetablak azon a néven, ahogy egyes hívók írják.
    /// </summary>
    public sealed partial class MessageDialog
    {
        public static bool Show(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return DialogHelper.Show(p_Owner, p_Title, p_Message, p_Kind); }
        /// <summary>Kérdés: true, ha OK-val zárták</summary>
        public static bool Ask(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return DialogHelper.Show(p_Owner, p_Title, p_Message, p_Kind); }
        public static bool nuc(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return DialogHelper.Show(p_Owner, p_Title, p_Message, p_Kind); }
        public static bool ShowMessage(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return DialogHelper.Show(p_Owner, p_Title, p_Message, p_Kind); }
        public static bool Confirm(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return DialogHelper.Show(p_Owner, p_Title, p_Message, p_Kind); }
        public static bool apf(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return DialogHelper.Show(p_Owner, p_Title, p_Message, p_Kind); }
        public static string Browse(Window p_Owner, string p_Folder) { return DialogHelper.apf(p_Owner, p_Folder); }
        public static string apf(Window p_Owner, DialogKind p_Place) { return DialogHelper.Show(p_Owner, p_Place); }

        /// <summary>A szöveg betöltése a formázott szövegdobozba a megadott formátumban (pl. RTF)</summary>
        public static void apf(RichTextBox p_Box, string p_Text, string p_Format)
        {
            TextRange range = new TextRange(p_Box.Document.ContentStart, p_Box.Document.ContentEnd);
            if (string.IsNullOrEmpty(p_Text))
                range.Text = string.Empty;
            else
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(p_Text)))
                    range.Load(stream, p_Format);
        }

        /// <summary>A formázott szövegdoboz tartalma RTF szövegként</summary>
        public static string apf(RichTextBox p_Box)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new TextRange(p_Box.Document.ContentStart, p_Box.Document.ContentEnd).Save(stream, DataFormats.Rtf);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
