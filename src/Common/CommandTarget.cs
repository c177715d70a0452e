/// <summary>
/// Egy lista billentyűjének művelete a lista definíciójából: az üzemmód, amelyet beállít, és a függvény, amelyet futtat.
/// </summary>
public sealed class CommandTarget
{
    /// <summary>A futtatott függvény</summary>
    public Shared.PreDefinedFunc akf;
    /// <summary>A beállított üzemmód</summary>
    public EditMode akh;

    public Shared.PreDefinedFunc Handler { get { return akf; } set { akf = value; } }
}
