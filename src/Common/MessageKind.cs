/// <summary>
/// Az üzenetablak fajtája (ikonja).
/// </summary>
public enum MessageKind
{
    Information,
    Warning,
    Error,
    Question,
    Info = Information, Ok = Information, Elkeszult = Information, Hiba = Error, AppQError = Error, H_Hiba = Error, Stop = Warning, OkCancel = Question
}
