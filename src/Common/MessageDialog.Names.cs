using System.Windows;

namespace Reports
{
    /// <summary>
    /// Az üzenetablak azon a néven, ahogy egyes hívók írják.
    /// </summary>
    public sealed partial class MessageDialog
    {
        public static bool apf(Window p_Owner, string p_Title, string p_Message, MessageKind p_Kind) { return DialogHelper.Show(p_Owner, p_Title, p_Message, p_Kind); }
    }
}
