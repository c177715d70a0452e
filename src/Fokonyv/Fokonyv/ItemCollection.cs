using System.Collections.ObjectModel;

internal sealed class ItemCollection : ObservableCollection<TableDefinition>
{
    public ItemCollection()
    {
    }

    public void Refresh()
    {
    }
}
