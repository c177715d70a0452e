/*
 * Builds a three-level chain of ReportRequest objects and hands them the menu and button handlers.
 * Each level gets the same owner window, connection and code, its own editor control, and a list
 * of keyboard shortcuts filtered by a four-character rights string. The first level is the parent
 * of the second and the second is the parent of the third. The handlers read values from the first
 * two levels to open other windows or post the second request. SetupBindings must run before any
 * handler fires, since every handler dereferences the request fields.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class ShortcutPanel5 : UserControl
    {
        /// <summary>
        /// Top of the chain; stays null until SetupBindings runs, which is what HasPrimaryBinding
        /// tests.
        /// </summary>
        private ReportRequest firstRequest;
        /// <summary>
        /// Middle of the chain: the only level whose shortcuts carry buttons, and the one most
        /// handlers read from.
        /// </summary>
        private ReportRequest secondRequest;
        private ReportRequest thirdRequest;
        /// <summary>
        /// Kept from SetupBindings so the menu handlers can pass it to the windows they open.
        /// </summary>
        private Window ownerWindow;

        public ShortcutPanel5()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Positions 0 to 3 of rights gate Insert, Return, Delete and F9, granted only by the
        /// character 'I'. For example "IxIx" yields Insert, Delete, F3 and Escape. A rights string
        /// shorter than four characters throws IndexOutOfRangeException at the first missing index.
        /// </summary>
        public void SetupBindings(Window owner, string code, string rights)
        {
            // Taken from the global store and cast; a stored object of another type throws
            // InvalidCastException here. The same connection is shared by all three requests.
            Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
            new QueryService();
            ownerWindow = owner;
            // The first level's shortcuts carry only text and key, with no button.
            var source = new List<ShortcutBinding>();
            if (rights[0] == 'I')
            {
                source.Add(new ShortcutBinding
                {
                    Text = StringTable.Get(-371538986),
                    Key = Key.Insert
                });
            }
            if (rights[1] == 'I')
            {
                source.Add(new ShortcutBinding
                {
                    Text = StringTable.Get(-371470666),
                    Key = Key.Return
                });
            }
            if (rights[2] == 'I')
            {
                source.Add(new ShortcutBinding
                {
                    Text = StringTable.Get(-371470660),
                    Key = Key.Delete
                });
            }
            if (rights[3] == 'I')
            {
                source.Add(new ShortcutBinding
                {
                    Text = StringTable.Get(-371470686),
                    Key = Key.F9
                });
            }
            // F3 and Escape are added regardless of rights, so every list has at least these two
            // entries, always last and in this order.
            source.Add(new ShortcutBinding
            {
                Text = StringTable.Get(-371582528),
                Key = Key.F3
            });
            source.Add(new ShortcutBinding
            {
                Text = StringTable.Get(-371479082),
                Key = Key.Escape
            });
            // Passes false for the flag that the second and third requests receive as true.
            firstRequest = new ReportRequest(owner, connection, code, rights, StringTable.Get(-371514950), firstEditor, false, source);
            // Same filtering as the first list, but each entry is also tied to its toolbar button.
            var list2 = new List<ShortcutBinding>();
            if (rights[0] == 'I')
            {
                list2.Add(new ShortcutBinding
                {
                    Text = StringTable.Get(-371538986),
                    Button = insertButton,
                    Key = Key.Insert
                });
            }
            if (rights[1] == 'I')
            {
                list2.Add(new ShortcutBinding
                {
                    Text = StringTable.Get(-371470666),
                    Button = returnButton,
                    Key = Key.Return
                });
            }
            if (rights[2] == 'I')
            {
                list2.Add(new ShortcutBinding
                {
                    Text = StringTable.Get(-371470660),
                    Button = deleteButton,
                    Key = Key.Delete
                });
            }
            if (rights[3] == 'I')
            {
                list2.Add(new ShortcutBinding
                {
                    Text = StringTable.Get(-371470686),
                    Button = f9Button,
                    Key = Key.F9
                });
            }
            list2.Add(new ShortcutBinding
            {
                Text = StringTable.Get(-371582528),
                Button = findNextButton,
                Key = Key.F3
            });
            list2.Add(new ShortcutBinding
            {
                Text = StringTable.Get(-371479082),
                Button = cancelButton,
                Key = Key.Escape
            });
            // Buttons follow the same rights positions, so a denied action is both disabled and
            // left out of list2. The find-next and cancel buttons are not touched here.
            insertButton.IsEnabled = rights[0] == 'I';
            returnButton.IsEnabled = rights[1] == 'I';
            deleteButton.IsEnabled = rights[2] == 'I';
            f9Button.IsEnabled = rights[3] == 'I';
            // This request also receives f9Button through dcw, separately from its entry in list2.
            secondRequest = new ReportRequest(owner, connection, code, rights, StringTable.Get(-371515354), secondEditor, true, list2)
            {
                dcw = f9Button
            };
            // Rebuilt with the same filtering as the first list rather than shared with it, so
            // each request owns a distinct list.
            var list3 = new List<ShortcutBinding>();
            if (rights[0] == 'I')
            {
                list3.Add(new ShortcutBinding
                {
                    Text = StringTable.Get(-371538986),
                    Key = Key.Insert
                });
            }
            if (rights[1] == 'I')
            {
                list3.Add(new ShortcutBinding
                {
                    Text = StringTable.Get(-371470666),
                    Key = Key.Return
                });
            }
            if (rights[2] == 'I')
            {
                list3.Add(new ShortcutBinding
                {
                    Text = StringTable.Get(-371470660),
                    Key = Key.Delete
                });
            }
            if (rights[3] == 'I')
            {
                list3.Add(new ShortcutBinding
                {
                    Text = StringTable.Get(-371470686),
                    Key = Key.F9
                });
            }
            list3.Add(new ShortcutBinding
            {
                Text = StringTable.Get(-371582528),
                Key = Key.F3
            });
            list3.Add(new ShortcutBinding
            {
                Text = StringTable.Get(-371479082),
                Key = Key.Escape
            });
            thirdRequest = new ReportRequest(owner, connection, code, rights, StringTable.Get(-371582899), thirdEditor, true, list3);
            // Links run both ways: each parent lists its single child, and each child is told its
            // parent.
            firstRequest.SetChildren(new List<ReportRequest>
            {
                secondRequest
            });
            secondRequest.SetParent(firstRequest);
            secondRequest.SetChildren(new List<ReportRequest>
            {
                thirdRequest
            });
            thirdRequest.SetParent(secondRequest);
        }

        /// <summary>
        /// Becomes true once SetupBindings has run and stays true afterwards.
        /// </summary>
        public bool HasPrimaryBinding()
        {
            return firstRequest != null;
        }

        /// <summary>
        /// Copies the current values of both levels onto the first request before the editor opens,
        /// so the editor sees the present selection. The editor's owner is the request's Window,
        /// not ownerWindow.
        /// </summary>
        private void ShowMenuItem_Click(object sender, RoutedEventArgs e)
        {
            firstRequest.Argument = firstRequest.GetValue(StringTable.Get(-371555574));
            firstRequest.dea = secondRequest.GetValue(StringTable.Get(-371538980));
            new BindingEditorWindow(firstRequest)
            {
                Owner = firstRequest.Window
            }.Show();
        }

        private void ExportMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Passes one value read from the first request and four read from the second.
            new ReportWindow18(ownerWindow, firstRequest.GetValue(StringTable.Get(-371555574)), secondRequest.GetValue(StringTable.Get(-371538980)), secondRequest.GetValue(StringTable.Get(-371539011)), secondRequest.GetValue(StringTable.Get(-371539011)), secondRequest.GetValue(StringTable.Get(-371532435)));
        }

        private void CompareMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Reads the same two keys as ShowMenuItem_Click, from the first and second requests.
            new ShortcutCompareWindow(ownerWindow, firstRequest.GetValue(StringTable.Get(-371555574)), secondRequest.GetValue(StringTable.Get(-371538980)));
        }

        private void MergeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new ShortcutMergeWindow(ownerWindow, firstRequest.GetValue(StringTable.Get(-371555574)), secondRequest.GetValue(StringTable.Get(-371538980)));
        }

        private void ResetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Reset and close both post the middle request through the same call, with identical
            // arguments.
            EntryEditWindow.PostDocument(ownerWindow, secondRequest);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            EntryEditWindow.PostDocument(ownerWindow, secondRequest);
        }
    }
}
