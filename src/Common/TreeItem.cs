using System.Collections.ObjectModel;

/// <summary>
/// Az objektumfa (ObjectExplorer) egy eleme: a kulcsa (a cég kódja, ezt kapják a fából nyíló ablakok), a felirata
/// és a gyermekei. A fa a feliratát mutatja.
/// </summary>
public class TreeItem
{
    /// <summary>A kulcs: a fából nyíló ablakoknak átadott kód</summary>
    public string Key { get; set; } = string.Empty;

    /// <summary>A fában látszó felirat</summary>
    public string Text { get; set; } = string.Empty;

    /// <summary>A gyermek elemek</summary>
    public ObservableCollection<TreeItem> Items { get; } = new ObservableCollection<TreeItem>();

    /// <summary>A kulcs (üres, ha nincs)</summary>
    public string GetKey() { return Key ?? string.Empty; }

    public override string ToString() { return Text; }
}
