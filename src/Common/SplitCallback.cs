/// <summary>
/// A számla egy tételének megosztása (LineSplitDialog) fajtája. A fajta csak azt dönti el, melyik beállítás adja
/// a megtartott rész alapértelmezett százalékát, és milyen cím és ikon jelenik meg; a megosztás maga mindkettőnél
/// ugyanaz (a tétel sorainak százalékon felüli része egy új tételre kerül az első sor számlájára).
/// </summary>
public enum SplitCallback
{
    /// <summary>Első fajta: a százalék a PARAMETEREK -371473332 kulcsú beállítása (a beállítások ablakában is szerkeszthető)</summary>
    Primary,
    /// <summary>Második fajta: a százalék a PARAMETEREK -371517258 kulcsú beállítása</summary>
    Secondary
}
