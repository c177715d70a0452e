using System.Windows;

namespace Reports
{
    /// <summary>
    /// Az üzenetablak azon a néven, ahogy egyes hívók írják.
    /// </summary>
    public sealed partial class MessageDialog
    {
        public static bool Show(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return DialogHelper.Show(p_Owner, p_Title, p_Message, p_Kind); }
        /// <summary>Kérdés: true, ha OK-val zárták</summary>
        public static bool Confirm(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return DialogHelper.Show(p_Owner, p_Title, p_Message, p_Kind); }
        public static bool apf(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return DialogHelper.Show(p_Owner, p_Title, p_Message, p_Kind); }
    }
}
