/*
 * Holds the window's per-instance state: helper objects created once when the window is
 * constructed, a list of field rows, and the current record id.
 */
#nullable enable
using Shared;
using System.Collections.Generic;

namespace Reports;

public partial class DataEntryWindow
{
    private readonly Formatter      formatter     = new Formatter();
    private readonly CodeValidator  codeValidator = new CodeValidator();
    /// <summary>
    /// The explicit cast throws during construction if the looked-up resource is not a MyConnect.
    /// </summary>
    private readonly MyConnect      connection    = (MyConnect)Formatter.GetResource(StringTable.Get(-371555370));
    private readonly Localizer      localizer     = new Localizer((string)Formatter.GetResource(StringTable.Get(-371555386)));
    private readonly QueryService   queryService  = new QueryService();
    private readonly List<FieldRow> rows          = new List<FieldRow>();
    /// <summary>
    /// Starts empty rather than null.
    /// </summary>
    private          string         recordId      = string.Empty;
}
