/*
 * Shows a non-modal list window driven by a CalculationContext, and supplies static handlers that
 * act on such a context. Each constructor stores its strings and builds the XAML tree. It then
 * runs InitializeContext, which creates the context with six shortcuts, disables buttons for
 * rejected modes and sets the title, and finally the window shows itself. In Call mode, most Open
 * handlers hand the context to context.ddu[context.dds].rs.akf. Otherwise they open a child window
 * centred on context.Window when the mode is zero or when GetValue for their own key is non-empty.
 * Other handlers set the mode and report values, refresh, close, or colour DataGrid rows.
 */
#pragma warning disable IDE0060 // Remove unused parameter
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace Reports
{
    public sealed partial class RecordListWindow : BaseWindow
    {
        private readonly Formatter formatter = new Formatter();
        /// <summary>
        /// Read once per window during field initialization, before any constructor body runs, so
        /// InitializeContext can pass it on. The cast throws InvalidCastException if the global
        /// stored under this key holds another type.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        /// <summary>
        /// The three string arguments are only handed on to the CalculationContext constructor, so
        /// both constructors assign them before calling InitializeContext.
        /// </summary>
        private string firstArgument;
        private string secondArgument;
        private string thirdArgument;
        private int number;
        /// <summary>
        /// Assigned only in InitializeContext, and stays null until that method has run.
        /// </summary>
        private CalculationContext reportContext;
        /// <summary>
        /// Built from a global string looked up the same way as the connection; InitializeContext
        /// uses it to translate the title suffix.
        /// </summary>
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        /// <summary>
        /// Variant without an explicit owner: the application's main window becomes the owner.
        /// </summary>
        public RecordListWindow(string first, string second, string third, string fourth, int value)
        {
            // Owner is set before InitializeComponent and Show, so the window is already owned
            // when it first appears.
            Owner = Application.Current.MainWindow;
            firstArgument = first;
            secondArgument = second;
            thirdArgument = third;
            number = value;

            // InitializeComponent must come first because it assigns the named buttons and
            // MainPanel that InitializeContext reads. In the other order those references would
            // still be null.
            InitializeComponent();
            InitializeContext();

            // Show is non-modal, so the constructor returns while the window stays open; callers
            // only need to construct it.
            Show();
        }

        /// <summary>
        /// Same sequence as the other constructor, but the caller chooses the owner window.
        /// </summary>
        public RecordListWindow(Window owner, string first, string second, string third, string fourth, int value)
        {
            Owner = owner;
            firstArgument = first;
            secondArgument = second;
            thirdArgument = third;
            number = value;

            InitializeComponent();
            InitializeContext();

            Show();
        }

        /// <summary>
        /// Shows two information dialogs in turn. The first shows the selected cell value formatted
        /// with context.ofs(), and the second shows the value context.GetValue returns for a fixed
        /// key. The returned string is that key's value, not the selected cell value.
        /// </summary>
        public static string ReportResult(CalculationContext context)
        {
            var result = context.SelectedCellValue();
            // The caption is empty; the format string receives the cell value as argument 0 and
            // ofs() as argument 1.
            DialogHelper.Show(context.Window, string.Empty, string.Format(StringTable.Get(-371513246), result, context.ofs()), MessageKind.Information);

            // result is reused, so the cell value is dropped once it has been shown.
            result = context.GetValue(StringTable.Get(-371513287));
            DialogHelper.Show(context.Window, StringTable.Get(-371513302), result, MessageKind.Information);

            return result;
        }

        /// <summary>
        /// Mode is set before reporting, and the new mode stays on the context after the call
        /// returns.
        /// </summary>
        public static string ReportResult(CalculationContext context, EditMode mode)
        {
            context.Mode = mode;
            return ReportResult(context);
        }

        /// <summary>
        /// Takes the mode from the akh member of the rs entry found at index dds in ddu, then
        /// reports exactly as ReportResult does.
        /// </summary>
        public static string SetModeFromSelection(CalculationContext context)
        {
            context.Mode = context.ddu[context.dds].rs.akh;
            return ReportResult(context);
        }

        /// <summary>
        /// Forces Add mode before reporting; SetModeTwo does the same with Modify.
        /// </summary>
        public static string SetModeOne(CalculationContext context)
        {
            context.Mode = EditMode.Add;
            return ReportResult(context);
        }

        public static string SetModeTwo(CalculationContext context)
        {
            context.Mode = EditMode.Modify;
            return ReportResult(context);
        }

        /// <summary>
        /// Delegates to context.ofv and returns an empty string, like the other handlers that have
        /// no value to report.
        /// </summary>
        public static string RefreshContext(CalculationContext context)
        {
            context.ofv();
            return string.Empty;
        }

        /// <summary>
        /// Closes context.Window and returns an empty string.
        /// </summary>
        public static string CloseWindow(CalculationContext context)
        {
            context.Window.Close();
            return string.Empty;
        }

        /// <summary>
        /// Gate shared by most Open handlers. In Call mode the context goes to
        /// context.ddu[context.dds].rs.akf and no window opens. In the zero mode a DetailWindow2
        /// opens unconditionally. In any other mode it opens only when GetValue for this handler's
        /// key is not the empty string; a null result also passes that test, since null differs
        /// from the empty string.
        /// </summary>
        public static string OpenDetailWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371512333)) != string.Empty)
                new DetailWindow2(context)
                {
                    // The new window is owned by context.Window and centred on it before Show
                    // displays it non-modally.
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            // The result is the empty string whichever branch ran, including when nothing opened.
            return string.Empty;
        }

        /// <summary>
        /// Uses the same gate as OpenDetailWindow, but the RecordEditorWindow3 is only constructed
        /// and given its owner and start location; no Show call follows in this method.
        /// </summary>
        public static string OpenEditWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371562624)) != string.Empty)
                _ = new RecordEditorWindow3(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a SearchWindow under the common gate, checking its own key outside zero
        /// mode.
        /// </summary>
        public static string OpenSearchWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371563225)) != string.Empty)
                new SearchWindow(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a RecordEditDialog under the common gate.
        /// </summary>
        public static string OpenReportWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371571914)) != string.Empty)
                new RecordEditDialog(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows an InvoiceEditWindow; only the key checked in non-zero modes
        /// distinguishes it from its neighbours.
        /// </summary>
        public static string OpenSummaryWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371523728)) != string.Empty)
                new InvoiceEditWindow(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a GroupDetailDialog under the common gate.
        /// </summary>
        public static string OpenHistoryWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371540449)) != string.Empty)
                new GroupDetailDialog(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a RecordEditWindow13 under the common gate.
        /// </summary>
        public static string OpenAuditWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371541532)) != string.Empty)
                new RecordEditWindow13(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a RecordEditorWindow5 under the common gate.
        /// </summary>
        public static string OpenSettingsWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371555574)) != string.Empty)
                new RecordEditorWindow5(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a RecordEditWindow11 under the common gate.
        /// </summary>
        public static string OpenExportWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371541540)) != string.Empty)
                new RecordEditWindow11(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a RecordDetailWindow under the common gate.
        /// </summary>
        public static string OpenPrintWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371572162)) != string.Empty)
                new RecordDetailWindow(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a FilterWindow under the common gate.
        /// </summary>
        public static string OpenFilterWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371463027)) != string.Empty)
                new FilterWindow(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a RecordEditWindow10 under the common gate.
        /// </summary>
        public static string OpenImportWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371565326)) != string.Empty)
                new RecordEditWindow10(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a RecordEditWindow9 under the common gate.
        /// </summary>
        public static string OpenLookupWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371546156)) != string.Empty)
                new RecordEditWindow9(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Gated like the others, but the NotesWindow is only constructed and configured, without a
        /// Show call here.
        /// </summary>
        public static string OpenNotesWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371463336)) != string.Empty)
            {
                _ = new NotesWindow(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            }
            return string.Empty;
        }

        /// <summary>
        /// Chooses an entry window in one of two ways. In zero mode the user picks from a modal
        /// ChoiceWindow, and its Tag selects one of eight Formatter form ids, each paired with a
        /// window type. In other non-Call modes the form id is read from the context instead and
        /// mapped with the same id-to-window pairing. A tag or id matching no branch opens nothing.
        /// </summary>
        public static string OpenActionDialog(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else
            {
                // Assigned and read only in the non-zero-mode branch.
                int formId;
                if (context.Mode == 0)
                {
                    var choice = new ChoiceWindow(context.Window)
                    {
                        Owner = context.Window
                    };
                    // ShowDialog blocks until the chooser closes, so Tag is read only after the
                    // user has picked or abandoned a choice. A Tag matching none of the eight keys
                    // opens nothing.
                    _ = choice.ShowDialog();
                    if ((string)choice.Tag == StringTable.Get(-371551224))
                    {
                        // The EntryWindow gets Formatter.bkq, the parent context's value for a
                        // fixed key, a label string and an empty key. It always starts in Insert
                        // mode with the flag true.
                        _ = new EntryWindow(context, context.Window, Formatter.bkq, context.Parent.GetValue(StringTable.Get(-371524298)), StringTable.Get(-371540775), string.Empty, StringTable.Get(-371487633), EditMode.Insert, true)
                        {
                            Owner = context.Window
                        };
                    }
                    else if ((string)choice.Tag == StringTable.Get(-371550237))
                    {
                        // TransactionEntryWindow receives context.Mode, which in this branch is
                        // the zero mode, instead of a fixed mode.
                        _ = new TransactionEntryWindow(context, Formatter.bkr, context.Mode, context.Parent.GetValue(StringTable.Get(-371524298)), StringTable.Get(-371540775), string.Empty, StringTable.Get(-371487633))
                        {
                            Owner = context.Window
                        };
                    }
                    else if ((string)choice.Tag == StringTable.Get(-371540447))
                    {
                        // Same as the previous branch, but with Formatter.bks and a different
                        // label string.
                        _ = new TransactionEntryWindow(context, Formatter.bks, context.Mode, context.Parent.GetValue(StringTable.Get(-371524298)), StringTable.Get(-371562066), string.Empty, StringTable.Get(-371487633))
                        {
                            Owner = context.Window
                        };
                    }
                    else if ((string)choice.Tag == StringTable.Get(-371463546))
                    {
                        // RecordEditorWindow4 takes two empty strings where the transaction
                        // windows take one.
                        _ = new RecordEditorWindow4(context, Formatter.bkt, context.Mode, context.Parent.GetValue(StringTable.Get(-371524298)), StringTable.Get(-371540775), string.Empty, string.Empty, StringTable.Get(-371487633))
                        {
                            Owner = context.Window
                        };
                    }
                    else if ((string)choice.Tag == StringTable.Get(-371560691))
                    {
                        // The last four branches mirror the first four, using bkz, bla, blb and
                        // blc in place of bkq, bkr, bks and bkt. Where the first group passes one
                        // label string the second passes another, except that the bks and blb
                        // branches share theirs.
                        _ = new EntryWindow(context, context.Window, Formatter.bkz, context.Parent.GetValue(StringTable.Get(-371524298)), StringTable.Get(-371546903), string.Empty, StringTable.Get(-371487633), EditMode.Insert, true)
                        {
                            Owner = context.Window
                        };
                    }
                    else if ((string)choice.Tag == StringTable.Get(-371463538))
                    {
                        _ = new TransactionEntryWindow(context, Formatter.bla, context.Mode, context.Parent.GetValue(StringTable.Get(-371524298)), StringTable.Get(-371546903), string.Empty, StringTable.Get(-371487633))
                        {
                            Owner = context.Window
                        };
                    }
                    else if ((string)choice.Tag == StringTable.Get(-371463562))
                    {
                        _ = new TransactionEntryWindow(context, Formatter.blb, context.Mode, context.Parent.GetValue(StringTable.Get(-371524298)), StringTable.Get(-371562066), string.Empty, StringTable.Get(-371487633))
                        {
                            Owner = context.Window
                        };
                    }
                    else if ((string)choice.Tag == StringTable.Get(-371466999))
                    {
                        _ = new RecordEditorWindow4(context, Formatter.blc, context.Mode, context.Parent.GetValue(StringTable.Get(-371524298)), StringTable.Get(-371546903), string.Empty, string.Empty, StringTable.Get(-371487633))
                        {
                            Owner = context.Window
                        };
                    }
                }
                else
                {
                    // A local Formatter is created because this static method cannot reach the
                    // instance field of the same name. It converts field text to int.
                    var formatter = new Formatter();
                    var rowFormId = formatter.ToInt(context.GetValue(StringTable.Get(-371563531)));
                    // Nothing opens unless a second field is non-empty and the converted row id is
                    // neither 9 nor 10. For example, a row whose field converts to 9 is skipped
                    // even when the other field is set.
                    if (context.GetValue(StringTable.Get(-371525681)) != string.Empty && rowFormId != 9 && rowFormId != 10)
                    {
                        // The parent context supplies the first two window arguments; the current
                        // context supplies the key.
                        var firstValue = context.Parent.GetValue(StringTable.Get(-371524298));
                        var secondValue = context.Parent.GetValue(StringTable.Get(-371546905));
                        var key = context.GetValue(StringTable.Get(-371525711));
                        // formId selects the window type with the same Formatter constants as the
                        // zero-mode chooser. Here the window gets context.Mode and the row's key
                        // rather than a fixed or zero mode and an empty key.
                        formId = formatter.ToInt(context.GetValue(StringTable.Get(-371560350)));
                        if (formId == Formatter.bkq)
                        {
                            // The bkq and bkz branches make the same EntryWindow call, differing
                            // only in which id reaches it.
                            _ = new EntryWindow(context, context.Window, formId, firstValue, secondValue, key, StringTable.Get(-371487633), context.Mode, true)
                            {
                                Owner = context.Window
                            };
                        }
                        else if (formId == Formatter.bkz)
                        {
                            _ = new EntryWindow(context, context.Window, formId, firstValue, secondValue, key, StringTable.Get(-371487633), context.Mode, true)
                            {
                                Owner = context.Window
                            };
                        }
                        else if (formId == Formatter.bkr || formId == Formatter.bks)
                        {
                            // Both ids of each pair go to TransactionEntryWindow, with the id
                            // passed through unchanged.
                            _ = new TransactionEntryWindow(context, formId, context.Mode, firstValue, secondValue, key, StringTable.Get(-371487633))
                            {
                                Owner = context.Window
                            };
                        }
                        else if (formId == Formatter.bla || formId == Formatter.blb)
                        {
                            _ = new TransactionEntryWindow(context, formId, context.Mode, firstValue, secondValue, key, StringTable.Get(-371487633))
                            {
                                Owner = context.Window
                            };
                        }
                        else if (formId == Formatter.bkt)
                        {
                            // RecordEditorWindow4 also receives an extra field value from the
                            // context, and no Owner is set for it in this method.
                            _ = new RecordEditorWindow4(context, formId, context.Mode, firstValue, secondValue, key, context.GetValue(StringTable.Get(-371564541)), StringTable.Get(-371487633));
                        }
                        else if (formId == Formatter.blc)
                        {
                            _ = new RecordEditorWindow4(context, formId, context.Mode, firstValue, secondValue, key, context.GetValue(StringTable.Get(-371564541)), StringTable.Get(-371487633));
                        }
                    }
                }
            }
            // Every path, including the ones that open nothing, returns the empty string.
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a RecordEditWindow17 under the common gate.
        /// </summary>
        public static string OpenApprovalWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371587803)) != string.Empty)
                new RecordEditWindow17(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Gated like the others; the RecordEditWindow2 is constructed and configured without a
        /// Show call here.
        /// </summary>
        public static string OpenDraftWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371568558)) != string.Empty)
            {
                _ = new RecordEditWindow2(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            }
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a ScheduleWindow under the common gate.
        /// </summary>
        public static string OpenTransferWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371571746)) != string.Empty)
                new ScheduleWindow(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows an ArchiveWindow under the common gate.
        /// </summary>
        public static string OpenScheduleWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371580988)) != string.Empty)
                new ArchiveWindow(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a MergeWindow under the common gate.
        /// </summary>
        public static string OpenArchiveWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371458459)) != string.Empty)
                new MergeWindow(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows an EntryEditWindow2 under the common gate.
        /// </summary>
        public static string OpenMergeWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371459814)) != string.Empty)
                new EntryEditWindow2(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a RecordEditWindow14 under the common gate.
        /// </summary>
        public static string OpenCompareWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371542214)) != string.Empty)
                new RecordEditWindow14(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Gated like the others; the RecordEditWindow4 is constructed and configured without a
        /// Show call here.
        /// </summary>
        public static string OpenLogWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371543716)) != string.Empty)
            {
                _ = new RecordEditWindow4(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            }
            return string.Empty;
        }

        /// <summary>
        /// Gated like the others; the EntryEditWindow is constructed and configured without a Show
        /// call here.
        /// </summary>
        public static string OpenPreviewWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371532421)) != string.Empty)
            {
                _ = new EntryEditWindow(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            }
            return string.Empty;
        }

        /// <summary>
        /// Departs from the common gate. Zero mode builds an EntryEditWindow over context.Parent,
        /// owned by the parent's window. Modify or Delete build a RecordEditPage over this context
        /// only when its key's value is non-empty. Any other non-Call mode does nothing. Neither
        /// window has Show called in this method.
        /// </summary>
        public static string OpenDefaultWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0)
            {
                _ = new EntryEditWindow(context.Parent)
                {
                    Owner = context.Parent.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            }
            else if (context.Mode == EditMode.Modify || context.Mode == EditMode.Delete)
            {
                if (context.GetValue(StringTable.Get(-371533578)) != string.Empty)
                {
                    _ = new RecordEditPage(context)
                    {
                        Owner = context.Window,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a CodeEditWindow under the common gate.
        /// </summary>
        public static string OpenContactWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371532978)) != string.Empty)
                new CodeEditWindow(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a RecordEditWindow under the common gate.
        /// </summary>
        public static string OpenRequestWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371562403)) != string.Empty)
                new RecordEditWindow(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Opens and shows a DetailEditWindow2 under the common gate.
        /// </summary>
        public static string OpenTemplateWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371522324)) != string.Empty)
                new DetailEditWindow2(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            return string.Empty;
        }

        /// <summary>
        /// Gated like the others; the RecordEditorWindow6 is constructed and configured without a
        /// Show call here.
        /// </summary>
        public static string OpenRuleWindow(CalculationContext context)
        {
            if (context.Mode == EditMode.Call)
                context.ddu[context.dds].rs.akf(context);
            else if (context.Mode == 0 || context.GetValue(StringTable.Get(-371546905)) != string.Empty)
            {
                _ = new RecordEditorWindow6(context)
                {
                    Owner = context.Window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            }
            return string.Empty;
        }

        /// <summary>
        /// Requires InitializeComponent to have run. Builds the shortcut table and creates
        /// reportContext from the stored arguments. It then overrides refresh settings on deh when
        /// its cpc is positive, disables buttons for modes the context rejects, and finally
        /// composes the title.
        /// </summary>
        private void InitializeContext()
        {
            // Each entry binds a label, an on-screen button and a keyboard key; all six entries,
            // Escape and F3 included, are handed to the CalculationContext.
            var list = new List<ShortcutEntry>{new ShortcutEntry
                {
                    Text = StringTable.Get(-371538986),
                    Button = InsertButton,
                    Key = System.Windows.Input.Key.Insert
                },
                new ShortcutEntry
                {
                    Text = StringTable.Get(-371470666),
                    Button = ReturnButton,
                    Key = System.Windows.Input.Key.Return
                },
                new ShortcutEntry
                {
                    Text = StringTable.Get(-371470660),
                    Button = DeleteButton,
                    Key = System.Windows.Input.Key.Delete
                },
                new ShortcutEntry
                {
                    Text = StringTable.Get(-371470686),
                    Button = F9Button,
                    Key = System.Windows.Input.Key.F9
                },
                new ShortcutEntry {
                    Text = StringTable.Get(-371582528),
                    Button = F3Button,
                    Key = System.Windows.Input.Key.F3
                },
                new ShortcutEntry {
                    Text = StringTable.Get(-371479082),
                    Button = EscapeButton,
                    Key = System.Windows.Input.Key.Escape
                }
            };
            // This is the only assignment of reportContext; everything below reads from it, so the
            // order cannot change.
            reportContext = new CalculationContext(this, connection, firstArgument, secondArgument, thirdArgument, MainPanel, false, list);
            // The null check guards the member access on deh. When cpc is zero or below, deh keeps
            // whatever settings the context gave it.
            if (reportContext.deh != null && reportContext.deh.cpc > 0)
            {
                reportContext.deh.cpb = StringTable.Get(-371548998);
                reportContext.deh.cpa = string.Empty;
                // NoRefresh becomes the refresh delegate, so invoking cpe yields an empty string
                // and does nothing else.
                reportContext.deh.cpe = new RefreshHandler(NoRefresh);
            }
            // A negative dfd result for a mode disables that mode's button; for example,
            // dfd(EditMode.Delete) returning -1 disables DeleteButton. A non-negative result
            // leaves the button as the XAML set it, and F3 and Escape are never disabled here.
            if (reportContext.dfd(EditMode.Insert) < 0)
            {
                InsertButton.IsEnabled = false;
            }
            if (reportContext.dfd(EditMode.Modify) < 0)
            {
                ReturnButton.IsEnabled = false;
            }
            if (reportContext.dfd(EditMode.Delete) < 0)
            {
                DeleteButton.IsEnabled = false;
            }
            if (reportContext.dfd(EditMode.Call) < 0)
            {
                F9Button.IsEnabled = false;
            }
            // The title is the context caption, a fixed separator and a translated suffix; it
            // needs reportContext, so it comes last.
            Title = reportContext.Caption() + StringTable.Get(-371551719) + localizer.Translate(StringTable.Get(-371512350));
        }

        /// <summary>
        /// Matches the RefreshHandler shape and ignores its argument.
        /// </summary>
        private static string NoRefresh(CalculationContext context) => string.Empty;

        /// <summary>
        /// Colours every row by whether a named column is blank. Empty or whitespace-only text,
        /// including a database null whose ToString is empty, gives LightBlue; anything else gives
        /// LightYellow. row.Item must implement IDataRecord, or the cast throws
        /// InvalidCastException; context is not read.
        /// </summary>
        public static void ColorEmptyRows(CalculationContext context, DataGridRowEventArgs e)
        {
            var row = e.Row;
            if (((IDataRecord)row.Item)[StringTable.Get(-371512364)].ToString().Trim() == string.Empty)
                row.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightBlue);
            else
                row.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightYellow);
        }

        /// <summary>
        /// Colours rows by a month-number column relative to today's local date; context is not
        /// read.
        /// </summary>
        public static void ColorMonthRows(CalculationContext context, DataGridRowEventArgs e)
        {
            var row = e.Row;
            // A failed parse leaves month at 0, which the range check rejects, so such rows keep
            // their existing background, as do values like 13.
            _ = long.TryParse(((IDataRecord)row.Item)[StringTable.Get(-371512377)].ToString(), out var month);
            // Inside 1 to 12 the red channel month*10+110 runs from 120 for January to 230 for
            // December, so the byte cast never wraps; for example, March gives (140, 238, 247).
            if (month >= 1L && month <= 12L)
            {
                var now = DateTime.Now;
                // Only the current month depends on the date. From day 13 on it gets the same
                // scaled colour as any other month, while on days 1 to 12 it gets the fixed colour
                // (111, 203, 219).
                if (now.Day > 12 && month == now.Month)
                    row.Background = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromArgb(255, (byte)(month * 10L + 110L), 238, 247));
                else if (now.Day <= 12 && month == now.Month)
                    row.Background = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromArgb(255, 111, 203, 219));
                else
                    row.Background = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromArgb(255, (byte)(month * 10L + 110L), 238, 247));
            }
        }
    }
}
