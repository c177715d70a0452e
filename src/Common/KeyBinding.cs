using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// Egy mezőhöz rendelt gyorsbillentyű (a mezők listáiban): a billentyű, a mellette álló gomb és a parancs,
/// amelyet mindkettő futtat (F1: keresés a listában, naptár ...). A hívók a tagokat több néven írják.
/// </summary>
public class KeyBinding
{
    /// <summary>A billentyű</summary>
    public Key Key;
    /// <summary>A parancs</summary>
    public CommandHandler Handler;
    /// <summary>Aszinkron parancs (pl. árfolyam lekérdezés)</summary>
    public AsyncCheck AsyncHandler;
    /// <summary>A gomb, amely ugyanezt futtatja</summary>
    public Button Button;

    public Key Shortcut { get { return Key; } set { Key = value; } }
    public Key ShortcutKey { get { return Key; } set { Key = value; } }
    public Key PressedKey { get { return Key; } set { Key = value; } }
    public CommandHandler Command { get { return Handler; } set { Handler = value; } }
    public CommandHandler Action { get { return Handler; } set { Handler = value; } }
    public CommandHandler Check { get { return Handler; } set { Handler = value; } }
    public CommandHandler Selected { get { return Handler; } set { Handler = value; } }
    public AsyncCheck AsyncAction { get { return AsyncHandler; } set { AsyncHandler = value; } }
    public Button TriggerButton { get { return Button; } set { Button = value; } }
    public Button ObjBtn { get { return Button; } set { Button = value; } }
    public Button Target { get { return Button; } set { Button = value; } }
}

/// <summary>
/// Egy mező ellenőrző / kiegészítő eljárása.
/// </summary>
public delegate bool ActionHandler();
