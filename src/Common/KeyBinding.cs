/// <summary>
/// Egy mezőhöz rendelt gyorsbillentyű (a mezők listáiban).
/// </summary>
public class KeyBinding
{
}

/// <summary>
/// Egy mező ellenőrző / kiegészítő eljárása.
/// </summary>
public delegate bool ActionHandler();
