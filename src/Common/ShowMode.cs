/// <summary>
/// Egy lista sorainak kijelölése: több sor (jelölőnégyzet) vagy egyetlen sor (választógomb).
/// </summary>
public enum ShowMode
{
    CheckBox = 0,
    RadioButton = 1
}
