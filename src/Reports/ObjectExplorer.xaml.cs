using Shared;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Reports;

public sealed partial class ObjectExplorer : System.Windows.Controls.UserControl
{
    private CalculationContext context;

    private System.Windows.Window ownerWindow;

    private ExplorerModel model;

    private string detailsQuery;

    public ObjectExplorer()
    {
        InitializeComponent();
    }

    public void StartSession(System.Windows.Window W, string T, string S)
    {
        ownerWindow = W;
        MyConnect conT = (MyConnect)Formatter.Resolve(StringTable.Get(-371555370));
        QueryService service = new QueryService();
        model = new ExplorerModel();
        detailsQuery = service.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
        itemTree.ItemsSource = model.RootItem.Items;
        List<ShortcutEntry> list_index = new List<ShortcutEntry>();
        if (S[0] == 'I')
        {
            list_index.Add(new ShortcutEntry
            {
                Text = StringTable.Get(-371538986),
                Key = System.Windows.Input.Key.Insert
            });
        }
        if (S[1] == 'I')
        {
            list_index.Add(new ShortcutEntry
            {
                Text = StringTable.Get(-371470666),
                Key = System.Windows.Input.Key.Return
            });
        }
        if (S[2] == 'I')
        {
            list_index.Add(new ShortcutEntry
            {
                Text = StringTable.Get(-371470660),
                Key = System.Windows.Input.Key.Delete
            });
        }
        if (S[3] == 'I')
        {
            list_index.Add(new ShortcutEntry
            {
                Text = StringTable.Get(-371470686),
                Button = runButton,
                Key = System.Windows.Input.Key.F9
            });
        }
        list_index.Add(new ShortcutEntry
        {
            Text = StringTable.Get(-371582528),
            Key = System.Windows.Input.Key.F3
        });
        list_index.Add(new ShortcutEntry
        {
            Text = StringTable.Get(-371479082),
            Key = System.Windows.Input.Key.Escape
        });
        context = new CalculationContext(W, conT, T, S, StringTable.Get(-371477468), editorPane, false, list_index)
        {
            OptionButton = runButton
        };
    }

    public bool HasSession()
    {
        return context != null;
    }

    private void OnTreeSelectionChanged(object s, System.Windows.RoutedPropertyChangedEventArgs<object> e)
    {
        model.ShowDetails(queryBox, context, itemTree, detailsQuery);
    }

    private void OnPropertiesClick(object s, System.Windows.RoutedEventArgs e)
    {
        TreeItem item = (TreeItem)itemTree.SelectedItem;
        context.SelectedKey = item != null ? item.GetKey() : string.Empty;
        new GroupEditorWindow(context)
        {
            Owner = context.OwnerWindow
        }.Show();
    }

    private void OnViewDetailsClick(object s, System.Windows.RoutedEventArgs e)
    {
        TreeItem item = (TreeItem)itemTree.SelectedItem;
        new ReportWindow7(ownerWindow, item != null ? item.GetKey() : string.Empty);
    }

    private void OnRenameClick(object s, System.Windows.RoutedEventArgs e)
    {
        TreeItem item = (TreeItem)itemTree.SelectedItem;
        new ReportWindow(ownerWindow, item != null ? item.GetKey() : string.Empty);
    }

    private void OnCopyClick(object s, System.Windows.RoutedEventArgs e)
    {
        TreeItem item = (TreeItem)itemTree.SelectedItem;
        new ReportWindow9(ownerWindow, item != null ? item.GetKey() : string.Empty);
    }

    private void OnPasteClick(object s, System.Windows.RoutedEventArgs e)
    {
        TreeItem item = (TreeItem)itemTree.SelectedItem;
        new ReportWindow10(ownerWindow, item != null ? item.GetKey() : string.Empty);
    }

    private void OnExportClick(object s, System.Windows.RoutedEventArgs e)
    {
        _ = new QueryDialog(ownerWindow, (string)Formatter.Resolve(StringTable.Get(-371586104)), StringTable.Get(-371586115), StringTable.Get(-371465168));
    }

    private void OnImportClick(object s, System.Windows.RoutedEventArgs e)
    {
        TreeItem item = (TreeItem)itemTree.SelectedItem;
        new ReportWindow20(ownerWindow, item != null ? item.GetKey() : string.Empty);
    }

    private void OnRefreshClick(object s, System.Windows.RoutedEventArgs e)
    {
        TreeItem item = (TreeItem)itemTree.SelectedItem;
        new ReportWindow21(ownerWindow, item != null ? item.GetKey() : string.Empty);
    }

    private void OnDeleteClick(object s, System.Windows.RoutedEventArgs e)
    {
        TreeItem item = (TreeItem)itemTree.SelectedItem;
        new ReportWindow2(ownerWindow, item != null ? item.GetKey() : string.Empty);
    }

    private void OnScriptClick(object s, System.Windows.RoutedEventArgs e)
    {
        TreeItem item = (TreeItem)itemTree.SelectedItem;
        new DeleteWindow(ownerWindow, item != null ? item.GetKey() : string.Empty);
    }

    private void OnReportClick(object s, System.Windows.RoutedEventArgs e)
    {
        TreeItem item = (TreeItem)itemTree.SelectedItem;
        new ReportWindow15(ownerWindow, item != null ? item.GetKey() : string.Empty);
    }

    private void OnHistoryClick(object s, System.Windows.RoutedEventArgs e)
    {
        TreeItem item = (TreeItem)itemTree.SelectedItem;
        new ExportWindow2(ownerWindow, item != null ? item.GetKey() : string.Empty);
    }
}
