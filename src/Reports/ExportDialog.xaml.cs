/*
 * Lets the user choose a target path and one of three formats for a CalculationContext, then
 * passes both to the context's Export. The constructor proposes a default file in a folder beside
 * the running executable and creates that folder if needed. FormatChanged swaps the file extension
 * when the format changes, and BrowseClick stores the chosen folder through QueryService. Display
 * shows the dialog modally, centred on the context's owner window.
 */
#nullable disable

using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Shared;
using System.IO;
using System;
using System.ComponentModel.Design;
using System.Reflection.Emit;
using System.Media;
using static Reports.ExportDialog;
using Reports;

namespace Reports
{
    public sealed partial class ExportDialog : Window
    {
        private CalculationContext context;
        private Formatter formatter = new Formatter();
        private QueryService queryService = new QueryService();
        /// <summary>
        /// The order matters: FormatChanged maps indexes 0, 1 and 2 to extensions, and OkClick
        /// passes the Item at the selected index to Export.
        /// </summary>
        private readonly List<ListItem> formats = new List<ListItem>();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetSetting(StringTable.Get(-371555386)));

        public ExportDialog(CalculationContext source)
        {
            InitializeComponent();
            context = source;
            Title = localizer.Translate(StringTable.Get(-371549691)) + StringTable.Get(-371551719) + source.GetTitle();
            // The folder is the executable's directory combined with a name formatted from a
            // TextBlock held in settings, passed through ToFileName.
            var folder = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371685290), formatter.ToFileName(((TextBlock)Formatter.GetSetting(StringTable.Get(-371484227))).Text)));
            // The default file name is the context title plus the same extension that
            // FormatChanged uses for index 0, which matches the initial selection.
            var file = Path.Combine(folder, formatter.ToFileName(source.GetTitle()) + StringTable.Get(-371547332));
            ArchiveService.EnsureFolder(folder);
            PathBox.Text = file;
            formats.Add(new ListItem() { Item = StringTable.Get(-371501824), Desc = StringTable.Get(-371686395) });
            formats.Add(new ListItem() { Item = StringTable.Get(-371683798), Desc = StringTable.Get(-371685377) });
            formats.Add(new ListItem() { Item = StringTable.Get(-371683823), Desc = StringTable.Get(-371683823) });
            FormatBox.ItemsSource = formats;
            FormatBox.SelectedIndex = 0;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // With an empty path nothing is exported.
            if (PathBox.Text != string.Empty)
                context.Export(PathBox.Text, formats[FormatBox.SelectedIndex].Item);
        }

        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            var path = string.Empty;
            // With an empty box the start location comes from SaveRecordFields called with only
            // the first key and nulls. Otherwise it is the folder part of the current path, e.g.
            // C:\out\a.x gives C:\out, or a fixed string when there is no separator.
            path = PathBox.Text == string.Empty
                ? DialogHelper.BrowseFile(this, queryService.SaveRecordFields(StringTable.Get(-371685406), null, null, null))
                : DialogHelper.BrowseFile(this, PathBox.Text.LastIndexOf(Path.DirectorySeparatorChar) >= 0 ? PathBox.Text.Substring(0, PathBox.Text.LastIndexOf(Path.DirectorySeparatorChar)) : StringTable.Get(-371473507));
            // An empty result leaves the path box unchanged.
            if (path != string.Empty)
            {
                PathBox.Text = path;
                var separator = path.LastIndexOf(Path.DirectorySeparatorChar);
                // Only the folder part is stored, and only when the path contains a separator.
                if (separator >= 0)
                {
                    queryService.SaveRecordFields(StringTable.Get(-371685406), StringTable.Get(-371685422), path.Substring(0, separator), StringTable.Get(-371685416));
                }
            }
        }
        /// <summary>
        /// Blocks until the dialog closes and returns an empty string in every case.
        /// </summary>
        public static string Display(CalculationContext source)
        {
            new ExportDialog(source) { Owner = source.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
            return string.Empty;
        }

        private void FormatChanged(object sender, SelectionChangedEventArgs e)
        {
            // Without a dot the text stays as it is; otherwise everything after the last dot is
            // replaced with the extension for the selected index.
            var dot = PathBox.Text.LastIndexOf('.');
            if (dot >= 0)
            {
                var changed = PathBox.Text.Substring(0, dot) + (FormatBox.SelectedIndex == 0 ? StringTable.Get(-371547332) : FormatBox.SelectedIndex == 1 ? StringTable.Get(-371685442) : StringTable.Get(-371686019));
                PathBox.Text = changed;
            }
        }
    }
}
