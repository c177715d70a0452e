/// <summary>
/// Az új tábla fajtája.
/// </summary>
public enum DbfKind
{
    /// <summary>dBase III (memóval 0x83)</summary>
    DBase,

    /// <summary>FoxPro (0x30)</summary>
    FoxPro
}
