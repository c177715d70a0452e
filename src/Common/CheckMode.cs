/// <summary>
/// A kijelölhető lista elemeinek közös jelölése: megfordítás, mind bejelölve, mind törölve.
/// </summary>
public enum CheckMode
{
    Toggle = 0,
    Reverse = Toggle,
    Invert = Toggle,
    CheckAll = 1,
    Set = CheckAll,
    Check = CheckAll,
    Select = CheckAll,
    UncheckAll = 2,
    Reset = UncheckAll,
    Uncheck = UncheckAll,
    Deselect = UncheckAll
}
