/// <summary>
/// Egy kijelölt sor egy listában: a sor kódja és a kijelölés azonosítója.
/// </summary>
public sealed class ps
{
    /// <summary>A sor kódja (a lista kijelölő oszlopának értéke)</summary>
    public string dqq;
    /// <summary>A kijelölés azonosítója</summary>
    public long dqm;
}
