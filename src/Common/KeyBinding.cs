using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// Egy mezőhöz rendelt gyorsbillentyű (a mezők listáiban): a billentyű, a mellette álló gomb és a parancs,
/// amelyet mindkettő futtat (F1: keresés a listában, naptár ...). A hívók a tagokat több néven írják.
/// </summary>
public class KeyBinding
{
    /// <summary>A billentyű</summary>
    public Key cmr;
    /// <summary>A parancs</summary>
    public CommandHandler cms;
    /// <summary>Aszinkron parancs (pl. árfolyam lekérdezés)</summary>
    public AsyncCheck cmt;
    /// <summary>A gomb, amely ugyanezt futtatja</summary>
    public Button cmu;

    public Key Key { get { return cmr; } set { cmr = value; } }
    public Key Shortcut { get { return cmr; } set { cmr = value; } }
    public Key ShortcutKey { get { return cmr; } set { cmr = value; } }
    public Key PressedKey { get { return cmr; } set { cmr = value; } }
    public CommandHandler Handler { get { return cms; } set { cms = value; } }
    public CommandHandler Command { get { return cms; } set { cms = value; } }
    public CommandHandler Action { get { return cms; } set { cms = value; } }
    public CommandHandler Check { get { return cms; } set { cms = value; } }
    public CommandHandler Selected { get { return cms; } set { cms = value; } }
    public AsyncCheck AsyncHandler { get { return cmt; } set { cmt = value; } }
    public AsyncCheck AsyncAction { get { return cmt; } set { cmt = value; } }
    public Button Button { get { return cmu; } set { cmu = value; } }
    public Button TriggerButton { get { return cmu; } set { cmu = value; } }
    public Button ObjBtn { get { return cmu; } set { cmu = value; } }
    public Button Target { get { return cmu; } set { cmu = value; } }
}

/// <summary>
/// Egy mező ellenőrző / kiegészítő eljárása.
/// </summary>
public delegate bool ActionHandler();
