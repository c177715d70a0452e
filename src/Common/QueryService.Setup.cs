/// <summary>
/// A QueryService tagjai az évnyitás (SetupWindow) neveivel.
/// </summary>
public sealed partial class QueryService
{
}
