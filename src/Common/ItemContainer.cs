/// <summary>
/// Holds one InvoiceDraft reference that can be replaced; it stays null until Items is set.
/// </summary>
public sealed class ItemContainer
{
    private InvoiceDraft items;

    public ItemContainer()
    {
    }

    public InvoiceDraft Items
    {
        get { return items; }
        set { items = value; }
    }
}
