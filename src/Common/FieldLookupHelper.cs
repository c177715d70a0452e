/*
 * Checks codes typed into WPF text boxes against a table, fills the matching name box, and reports
 * misses on the form's status line. The two check methods pad differently. ValidateCodeInput pads
 * on the right to eight characters with zeros and asks the query service for the name.
 * LookupCodeInput pads on the left to three characters and reads the name from a query that it
 * frees afterwards. The two dialog methods show the code box and name box in a display-mode input
 * dialog, and one of them adds any text the formatter returns for the code.
 */
using System.Collections.Generic;

public sealed class FieldLookupHelper {
    private readonly Formatter formatter = new Formatter();
    private readonly QueryService queryService = new QueryService();
    /// <summary>
    /// The localizer is built from the string Formatter.GetGlobal returns for a string-table key,
    /// and it translates every status message below.
    /// </summary>
    private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

    public FieldLookupHelper() {
    }

    /// <summary>
    /// Returns true when the code was found, or when the box is blank and allowEmpty is set; a
    /// blank box always clears the name box.
    /// </summary>
    public bool ValidateCodeInput(FormController form, string table, global::System.Windows.Controls.TextBox codeBox, global::System.Windows.Controls.TextBox nameBox, bool allowEmpty) {
        if (codeBox.Text.Trim() != string.Empty) {
            // Padding is written back into the box, so "12" becomes "12000000"; text that is
            // already eight or more characters long is left unchanged.
            codeBox.Text = codeBox.Text.PadRight(8, '0');
            string name;
            bool found = this.queryService.TryGetFieldWithTransaction(table, codeBox.Text, out name, null);
            if (found) {
                nameBox.Text = name;
            } else {
                // The message appends the padded code, so a miss on "12" reports "12000000".
                form.StatusPanel.MessageText.Text = this.localizer.Translate(StringTable.Get(-371488574)) + codeBox.Text;
                nameBox.Text = string.Empty;
            }

            return found;
        }

        // Whitespace-only input counts as blank, but only the name box is cleared here, not the
        // code box.
        nameBox.Text = string.Empty;
        if (!allowEmpty) {
            form.StatusPanel.MessageText.Text = this.localizer.Translate(StringTable.Get(-371488577));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Always returns true; the dialog's result is never read.
    /// </summary>
    public bool ShowEscapedInputDialog(global::System.Windows.Window owner, string title, global::System.Windows.Controls.TextBox codeBox, global::System.Windows.Controls.TextBox nameBox) {
        string message = string.Format(StringTable.Get(-371541437), title);
        string invalid = this.formatter.FormatValue(codeBox.Text);
        if (invalid != string.Empty) {
            // Apostrophes become spaces in the shown text, and its length is the first format
            // argument, so a return of "a'b" shows as "a b" with count 3.
            message += string.Format(StringTable.Get(-371488599), invalid.Length, invalid.Replace('\'', ' '));
        }

        List<TextInputHolder> inputs = new List<TextInputHolder> {
            new TextInputHolder {
                Caption = StringTable.Get(-371548411),
                InputBox = codeBox
            }
        };
        // The name row is optional: with a null name box, only the code row is shown.
        if (nameBox != null) {
            inputs.Add(new TextInputHolder {
                Caption = StringTable.Get(-371549400),
                InputBox = nameBox
            });
        }

        Reports.InputDialog dialog = new Reports.InputDialog(StringTable.Get(-371488655), inputs, message, DialogMode.Display);
        dialog.Owner = owner;
        // ShowDialog blocks until the dialog closes.
        dialog.ShowDialog();
        return true;
    }

    public bool LookupCodeInput(FormController form, string table, global::System.Windows.Controls.TextBox codeBox, global::System.Windows.Controls.TextBox nameBox) {
        // Unlike ValidateCodeInput, this pads on the left to three characters ("7" becomes "007")
        // and looks up even blank input, which becomes "000".
        codeBox.Text = codeBox.Text.PadLeft(3, '0');
        Shared.MyQuery query = this.queryService.OpenByLinkedPair(table, codeBox.Text);
        // The query's Status tells whether a row matched.
        bool found = query.Status;
        if (!found) {
            form.StatusPanel.MessageText.Text = this.localizer.Translate(StringTable.Get(-371488665)) + codeBox.Text;
            if (nameBox != null) {
                nameBox.Text = string.Empty;
            }
        } else {
            // A match clears any earlier status message.
            form.StatusPanel.MessageText.Text = string.Empty;
            if (nameBox != null) {
                nameBox.Text = query.FieldGet(StringTable.Get(-371549012));
            }
        }

        // The query is freed on both paths, after the name has been read from it.
        query.FreeQuery();
        return found;
    }

    /// <summary>
    /// Always returns true; both rows are always added, and the message carries no formatter text.
    /// </summary>
    public bool ShowLookupDialog(global::System.Windows.Window owner, string title, global::System.Windows.Controls.TextBox codeBox, global::System.Windows.Controls.TextBox nameBox) {
        string message = string.Format(StringTable.Get(-371488688), title);
        Reports.InputDialog dialog = new Reports.InputDialog(StringTable.Get(-371488696), new List<TextInputHolder> {
            new TextInputHolder {
                Caption = StringTable.Get(-371548984),
                InputBox = codeBox
            },
            new TextInputHolder {
                Caption = StringTable.Get(-371549012),
                InputBox = nameBox
            }
        }, message, DialogMode.Display);
        dialog.Owner = owner;
        dialog.ShowDialog();
        return true;
    }
}
