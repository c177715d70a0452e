/// <summary>
/// Az üzenetablak fajtája (ikonja).
/// </summary>
public enum MessageKind
{
    Information,
    Warning,
    Error,
    Question
}
