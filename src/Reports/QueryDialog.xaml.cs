using Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Reports;

public sealed partial class QueryDialog : BaseWindow
{
    private CalculationContext masterContext;

    private CalculationContext detailContext;

    private string windowKey;

    private string permissions;

    private string queryNames;

    private string activeTab;

    private int level;

    private MyConnect connection = (MyConnect)Formatter.Resolve(StringTable.Get(-371555370));

    public QueryDialog(string W, string T, string S, string R, int L)
    {
        base.Owner = Application.Current.MainWindow;
        windowKey = W;
        permissions = T;
        queryNames = S;
        activeTab = StringTable.Get(-371550237);
        level = L;
        InitializeComponent();
        BuildContexts();
        Show();
    }

    public QueryDialog(System.Windows.Window P, string D, string A, string _)
    {
        base.Owner = P;
        InitializeComponent();
        windowKey = D;
        permissions = A;
        queryNames = _;
        activeTab = StringTable.Get(-371550237);
        level = 0;
        InitializeComponent();
        BuildContexts();
        Show();
    }

    public static string OpenFromContext(CalculationContext P)
    {
        _ = new QueryDialog(P.HostWindow, (string)Formatter.Resolve(StringTable.Get(-371586104)), StringTable.Get(-371586115), StringTable.Get(-371465168));
        return string.Empty;
    }

    private void BuildContexts()
    {
        string[] array = queryNames.Split(';');
        List<ShortcutEntry> list_index = new List<ShortcutEntry>();
        if (permissions[0] == 'I')
        {
            list_index.Add(new ShortcutEntry
            {
                Text = StringTable.Get(-371538986),
                Button = ((activeTab == StringTable.Get(-371551224)) ? insertButton : null),
                Key = System.Windows.Input.Key.Insert
            });
        }
        if (permissions[1] == 'I')
        {
            list_index.Add(new ShortcutEntry
            {
                Text = StringTable.Get(-371470666),
                Button = ((activeTab == StringTable.Get(-371551224)) ? returnButton : null),
                Key = System.Windows.Input.Key.Return
            });
        }
        if (permissions[2] == 'I')
        {
            list_index.Add(new ShortcutEntry
            {
                Text = StringTable.Get(-371470660),
                Button = ((activeTab == StringTable.Get(-371551224)) ? deleteButton : null),
                Key = System.Windows.Input.Key.Delete
            });
        }
        if (permissions[3] == 'I')
        {
            list_index.Add(new ShortcutEntry
            {
                Text = StringTable.Get(-371470686),
                Button = ((activeTab == StringTable.Get(-371551224)) ? f9Button : null),
                Key = System.Windows.Input.Key.F9
            });
        }
        list_index.Add(new ShortcutEntry
        {
            Text = StringTable.Get(-371582528),
            Button = ((activeTab == StringTable.Get(-371551224)) ? f3Button : null),
            Key = System.Windows.Input.Key.F3
        });
        list_index.Add(new ShortcutEntry
        {
            Text = StringTable.Get(-371479082),
            Button = ((activeTab == StringTable.Get(-371551224)) ? escapeButton : null),
            Key = System.Windows.Input.Key.Escape
        });
        masterContext = new CalculationContext(this, connection, windowKey, permissions, array[0], leftPane, false, list_index);
        if (activeTab == StringTable.Get(-371551224))
        {
            insertButton.IsEnabled = masterContext.FindCommand(EditMode.LNF_Insert) >= 0;
            returnButton.IsEnabled = masterContext.FindCommand(EditMode.LNF_Edit) >= 0;
            deleteButton.IsEnabled = masterContext.FindCommand(EditMode.LNF_Delete) >= 0;
            f9Button.IsEnabled = masterContext.FindCommand(EditMode.LNF_Process) >= 0;
            base.Title = masterContext.GetTitle();
        }
        List<ShortcutEntry> list_index_pcp = new List<ShortcutEntry>();
        if (permissions[0] == 'I')
        {
            list_index_pcp.Add(new ShortcutEntry
            {
                Text = StringTable.Get(-371538986),
                Button = ((activeTab == StringTable.Get(-371550237)) ? insertButton : null),
                Key = System.Windows.Input.Key.Insert
            });
        }
        if (permissions[1] == 'I')
        {
            list_index_pcp.Add(new ShortcutEntry
            {
                Text = StringTable.Get(-371470666),
                Button = ((activeTab == StringTable.Get(-371550237)) ? returnButton : null),
                Key = System.Windows.Input.Key.Return
            });
        }
        if (permissions[2] == 'I')
        {
            list_index_pcp.Add(new ShortcutEntry
            {
                Text = StringTable.Get(-371470660),
                Button = ((activeTab == StringTable.Get(-371550237)) ? deleteButton : null),
                Key = System.Windows.Input.Key.Delete
            });
        }
        if (permissions[3] == 'I')
        {
            list_index_pcp.Add(new ShortcutEntry
            {
                Text = StringTable.Get(-371470686),
                Button = ((activeTab == StringTable.Get(-371550237)) ? f9Button : null),
                Key = System.Windows.Input.Key.F9
            });
        }
        list_index_pcp.Add(new ShortcutEntry
        {
            Text = StringTable.Get(-371582528),
            Button = ((activeTab == StringTable.Get(-371550237)) ? f3Button : null),
            Key = System.Windows.Input.Key.F3
        });
        list_index_pcp.Add(new ShortcutEntry
        {
            Text = StringTable.Get(-371479082),
            Button = ((activeTab == StringTable.Get(-371550237)) ? escapeButton : null),
            Key = System.Windows.Input.Key.Escape
        });
        detailContext = new CalculationContext(this, connection, windowKey, permissions, array[1], rightPane, true, list_index_pcp);
        if (activeTab == StringTable.Get(-371550237))
        {
            insertButton.IsEnabled = detailContext.FindCommand(EditMode.LNF_Insert) >= 0;
            returnButton.IsEnabled = detailContext.FindCommand(EditMode.LNF_Edit) >= 0;
            deleteButton.IsEnabled = detailContext.FindCommand(EditMode.LNF_Delete) >= 0;
            f9Button.IsEnabled = detailContext.FindCommand(EditMode.LNF_Process) >= 0;
            base.Title = detailContext.GetTitle();
        }
        detailContext.SetParent(masterContext);
        masterContext.SetChildren(new List<CalculationContext>
        {
            detailContext
        });
    }

    public static string RunCommand(CalculationContext P)
    {
        if (P.Mode == EditMode.LNF_Process)
        {
            P.Shortcuts[P.CommandIndex].Target.Handler(P);
        }
        else if (P.Mode == EditMode.LNF_Edit && P.GetField(StringTable.Get(-371540732)) != string.Empty)
        {
            new ItemEditWindow2(P)
            {
                Owner = P.OwnerWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.Show();
        }
        else if (P.Mode == EditMode.LNF_Delete && P.Master.GetField(StringTable.Get(-371555574)) != string.Empty)
        {
            Localizer conT = new Localizer((string)Formatter.Resolve(StringTable.Get(-371555386)));
            MyConnect myConn = (MyConnect)Formatter.Resolve(StringTable.Get(-371555370));
            if (DialogHelper.Confirm(P.OwnerWindow, conT.Translate(StringTable.Get(-371465182)), conT.Translate(StringTable.Get(-371465200)), MessageKind.OkCancel))
            {
                try
                {
                    DbTransaction associated = myConn.BeginTransaction();
                    QueryParameter parameter = new QueryParameter();
                    parameter.SetName(StringTable.Get(-371540732));
                    parameter.SetValue(P.Master.GetField(StringTable.Get(-371555574)));
                    List<QueryParameter> list_ip_exec = new List<QueryParameter>
                    {
                        parameter
                    };
                    if (myConn.Execute(StringTable.Get(-371465202), list_ip_exec, associated) >= 0)
                    {
                        P.CommitResult = myConn.Commit(associated);
                        P.Refresh();
                    }
                    else
                    {
                        myConn.Rollback(associated);
                        DialogHelper.Show(P.OwnerWindow, conT.Translate(StringTable.Get(-371548216)), conT.Translate(StringTable.Get(-371400513)), MessageKind.Error);
                    }
                }
                catch
                {
                }
            }
        }
        else if (P.Mode == EditMode.LNF_Insert)
        {
            new BalanceUpdateWindow(P).Show();
        }
        return string.Empty;
    }
}
