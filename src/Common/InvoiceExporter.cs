/// <summary>
/// Számlák exportja (NAV Online Számla XML) egy adatszolgáltatóhoz.
/// </summary>
public class InvoiceExporter
{
    /// <summary>Az adatszolgáltató (cég) kódja</summary>
    readonly string entityCode;

    public InvoiceExporter(string p_EntityCode)
    {
        entityCode = p_EntityCode ?? string.Empty;
    }
}
