/*
 * Builds a WPF menu and toolbar from per-user menu rows read through a database connection, and
 * sends clicks on those controls to registered actions. BuildMenus reads a comma-separated id list
 * through a ConnectionDescriptor. LoadEntries fills a list of MenuEntry values and also stores an
 * image folder and a background image path as Formatter globals. That list is saved as a Formatter
 * global before BuildMenuItems, BuildSubMenu and BuildToolbar turn it into controls. Each
 * clickable control keeps its entry Id in Tag, and the click handlers read the user code, the list
 * and a flag back from globals and pass them to the static RunMenuAction, which parses the entry's
 * Command text into an action name and up to two arguments.
 */
using System;
using System.Collections.Generic;
#nullable disable
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Shared;

/// <summary>
/// Only hiddenIds carries state between calls; RunMenuAction is static and can run without an
/// instance.
/// </summary>
internal sealed class MenuBuilder
{
    private ConnectionDescriptor connectionDescriptor;
    private readonly Formatter formatter;
    private QueryService queryService;
    /// <summary>
    /// Comma-separated ids: LoadEntries drops every row whose id field equals one of the trimmed
    /// items, and when this is null or empty it drops nothing and skips the per-row category query.
    /// </summary>
    private string hiddenIds;

    /// <summary>
    /// Order matters: hiddenIds must be set before LoadEntries filters on it, and the entry list
    /// must be stored as a global before any click, because both handlers fetch it from there
    /// instead of from this instance.
    /// </summary>
    public void BuildMenus(string userCode, Menu menu, ToolBar toolBar)
    {
        ConnectionDescriptor descriptor = new ConnectionDescriptor(StringTable.Get(-371581407), this.queryService.SaveRecordFields(StringTable.Get(-371581409), null, null, null));
        this.hiddenIds = descriptor.vz(StringTable.Get(-371499438));
        List<MenuItem> menuItems = new List<MenuItem>();
        List<MenuBuilder.MenuEntry> entries = new List<MenuBuilder.MenuEntry>();
        this.LoadEntries(entries, userCode);
        // The handlers cast this global back to List<MenuBuilder.MenuEntry>, so the key here must
        // match the one they read.
        Formatter.SetGlobal(StringTable.Get(-371508114), entries);
        this.BuildMenuItems(menu, menuItems, entries);
        menu.ItemsSource = (System.Collections.IEnumerable) menuItems;
        this.BuildToolbar(entries, toolBar);
    }

    /// <summary>
    /// Only enabled entries (Category character 3 or 4 equal to 'I') whose toolbar icon file exists
    /// get a button, and their display order follows the entry list.
    /// </summary>
    private void BuildToolbar(List<MenuBuilder.MenuEntry> entries, ToolBar toolBar)
    {
        string iconPath;
        List<Button> buttons = new List<Button>();
        for (int index = 0; index < entries.Count; ++index)
        {
            // Category is indexed at positions 3 and 4, so it needs at least five characters.
            if (entries[index].Category[3] == 'I' || entries[index].Category[4] == 'I')
            {
                if (entries[index].ToolbarIconPath.Length != 0)
                {
                    iconPath = entries[index].ToolbarIconPath;
                    if (File.Exists(iconPath))
                    {
                        // An exception while building one button, for example when the bitmap
                        // cannot be loaded, skips only that entry, because the button is added to
                        // the list as the last step of the try block.
                        try
                        {
                            StackPanel stackPanel;
                            Image image = new Image()
                            {
                                Source = (System.Windows.Media.ImageSource)new BitmapImage(new Uri(iconPath)),
                                ToolTip = (object)entries[index].Header
                            };
                            stackPanel = new StackPanel()
                            {
                                Orientation = System.Windows.Controls.Orientation.Horizontal,
                                Margin = new System.Windows.Thickness(1.0)
                            };
                            stackPanel.Children.Add((System.Windows.UIElement)image);
                            var button = new Button()
                            {
                                Content = (object)stackPanel,
                                MinWidth = 10.0,
                                MinHeight = 10.0,
                                Tag = (object)entries[index].Id
                            };
                            button.Click += new System.Windows.RoutedEventHandler(this.OnToolbarButtonClick);
                            // The suffix counts buttons already created, not entry indices: if
                            // only entries 0 and 2 qualify, their names end in 0 and 1.
                            button.Name = StringTable.Get(-371499454) + buttons.Count.ToString();
                            buttons.Add(button);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        toolBar.ItemsSource = (System.Collections.IEnumerable) buttons;
    }

    /// <summary>
    /// Any exception, including one from a missing folder or a bad id, shows its message and stops
    /// loading, so the entries added before it stay in the list.
    /// </summary>
    private void LoadEntries(List<MenuBuilder.MenuEntry> entries, string userCode)
    {
        try
        {
            string imageFolder = string.Empty;
            MyConnect connection = (MyConnect) Formatter.GetGlobal(StringTable.Get(-371555370));
            string[] pictureFiles;
            string imageName;
            List<QueryParameter> parameters;
            string categorySql = StringTable.Get(-371562752);
            string menuSql = StringTable.Get(-371513411);
            string settingsSql = StringTable.Get(-371561897);
            List<QueryParameter> initialParameters;
            QueryParameter userParameter = new QueryParameter();
            userParameter.SetName(StringTable.Get(-371561946));
            userParameter.SetValue(userCode);
            (initialParameters = new List<QueryParameter>()).Add(userParameter);
            parameters = initialParameters;
            // Both queries get the same one-parameter list; the list is cleared and refilled for
            // each category query later, after these two have been issued.
            MyQuery menuQuery = connection.AddQuery(menuSql, parameters, true);
            MyQuery settingsQuery = connection.AddQuery(settingsSql, parameters, true);
            if (settingsQuery.Status)
            {
                QueryService service = new QueryService();
                bool flag = service.SaveRecordFields(StringTable.Get(-371499468), null, null, null) != StringTable.Get(-371550229);
                imageFolder = settingsQuery.FieldGet(StringTable.Get(-371563163)).Trim();
                // The field must not be empty, or Substring throws. A folder that starts with the
                // marker string is made relative to the executable's directory, and a
                // two-character prefix is dropped when it matches the second marker.
                if (imageFolder.Substring(0, 1) == StringTable.Get(-371552548))
                    imageFolder = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + StringTable.Get(-371499483) + (imageFolder.Substring(0, 2) == StringTable.Get(-371499475) ? imageFolder.Substring(2) : imageFolder);
                // 92 is the backslash character, so a folder without a trailing backslash gets the
                // separator appended before the subfolder name is added.
                if ((int) imageFolder[imageFolder.Length - 1] != 92)
                    imageFolder += StringTable.Get(-371499483);
                imageFolder = imageFolder + settingsQuery.FieldGet(StringTable.Get(-371563150)).Trim() + StringTable.Get(-371499483);
                string picturesFolder;
                string backgroundPath;
                string defaultPath;
                // When flag is set, a random file matching the pattern is taken from the
                // configured pictures folder, or from the user's My Pictures folder when that
                // setting is blank; with no matching files it falls back to the fixed name in the
                // image folder.
                if (flag)
                {
                    picturesFolder = service.SaveRecordFields(StringTable.Get(-371499502), null, null, null).Trim();
                    if (picturesFolder == string.Empty)
                        picturesFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    pictureFiles = Directory.GetFiles(picturesFolder, StringTable.Get(-371499517));
                    if (pictureFiles.Length != 0)
                    {
                        Random random = new Random();
                        int maxValue = pictureFiles.Length;
                        // Random.Next(maxValue) returns 0 to maxValue - 1, so with three files the
                        // index is 0, 1 or 2.
                        int index = random.Next(maxValue);
                        imageName = pictureFiles[index];
                        backgroundPath = imageName;
                    }
                    else
                    {
                        imageName = StringTable.Get(-371500553);
                        backgroundPath = imageFolder + imageName;
                    }
                }
                else
                {
                    imageName = StringTable.Get(-371500553);
                    backgroundPath = imageFolder + imageName;
                }
                // Consumers of the background global always get a string: the chosen path if it
                // exists, otherwise the default image in the image folder if that exists,
                // otherwise an empty string.
                Formatter.SetGlobal(StringTable.Get(-371514317), imageFolder);
                if (File.Exists(backgroundPath))
                {
                    Formatter.SetGlobal(StringTable.Get(-371484383), backgroundPath);
                }
                else
                {
                    defaultPath = imageFolder + StringTable.Get(-371500572);
                    if (File.Exists(defaultPath))
                        Formatter.SetGlobal(StringTable.Get(-371484383), defaultPath);
                    else
                        Formatter.SetGlobal(StringTable.Get(-371484383), string.Empty);
                }
            }
            settingsQuery.FreeQuery();
            // The loop depends on the Skip call at the end of each pass to move to the next row.
            while (menuQuery.Status)
            {
                MenuBuilder.MenuEntry entry = new MenuBuilder.MenuEntry()
                {
                    Code = menuQuery.FieldGet(StringTable.Get(-371512333)).Trim()
                };
                // Only the last '&' is removed, so "&File" becomes the header "File".
                int num = menuQuery.FieldGet(StringTable.Get(-371561695)).LastIndexOf('&');
                if (num != -1)
                    entry.Header = menuQuery.FieldGet(StringTable.Get(-371561695)).Trim().Remove(num, 1);
                else
                    entry.Header = menuQuery.FieldGet(StringTable.Get(-371561695)).Trim();
                entry.Group = menuQuery.FieldGet(StringTable.Get(-371513485)).Trim();
                entry.Command = menuQuery.FieldGet(StringTable.Get(-371512364)).Trim();
                // A non-numeric id field makes int.Parse throw, which ends loading through the
                // outer catch.
                entry.Id = int.Parse(menuQuery.FieldGet(StringTable.Get(-371561666)));
                entry.IconPath = string.Empty;
                entry.ToolbarIconPath = string.Empty;
                // Icon names from the row are relative to the resolved image folder.
                if (menuQuery.FieldGet(StringTable.Get(-371509429)).Length != 0)
                    entry.IconPath = imageFolder + menuQuery.FieldGet(StringTable.Get(-371509429)).Trim();
                if (menuQuery.FieldGet(StringTable.Get(-371509471)).Length != 0)
                    entry.ToolbarIconPath = imageFolder + menuQuery.FieldGet(StringTable.Get(-371509471)).Trim();
                if (this.hiddenIds != null && this.hiddenIds != string.Empty)
                {
                    // Trimmed list items are compared with the raw id field, so a list "3, 7"
                    // excludes rows whose id field is "3" or "7".
                    if (!Array.Exists(this.hiddenIds.Split(','), hiddenId => hiddenId.Trim() == menuQuery.FieldGet(StringTable.Get(-371561666))))
                    {
                        // The shared parameter list is rebuilt for each kept row, holding the user
                        // code and that row's id, so the category reflects this user and this
                        // entry; with no matching row the default category is used.
                        parameters.Clear();
                        List<QueryParameter> userParameters = parameters;
                        QueryParameter ownerParameter = new QueryParameter();
                        ownerParameter.SetName(StringTable.Get(-371562637));
                        ownerParameter.SetValue(userCode);
                        userParameters.Add(ownerParameter);
                        List<QueryParameter> idParameters = parameters;
                        QueryParameter idParameter = new QueryParameter();
                        idParameter.SetName(StringTable.Get(-371562735));
                        idParameter.SetValue(menuQuery.FieldGet(StringTable.Get(-371561666)));
                        idParameters.Add(idParameter);
                        MyQuery categoryQuery = connection.AddQuery(categorySql, parameters, true);
                        if (categoryQuery.Status)
                            entry.Category = categoryQuery.FieldGet(StringTable.Get(-371562706));
                        else
                            entry.Category = StringTable.Get(-371479076);
                        categoryQuery.FreeQuery();
                        entries.Add(entry);
                    }
                }
                else
                {
                    // With no id list there is no per-row lookup, and every entry gets the default
                    // category string.
                    entry.Category = StringTable.Get(-371479076);
                    entries.Add(entry);
                }
                menuQuery.Skip();
            }
            menuQuery.FreeQuery();
            connection.FreeResource();
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(ex.Message);
        }
    }

    /// <summary>
    /// num is the nesting depth passed by reference into BuildSubMenu, and it starts at 1 for the
    /// top level.
    /// </summary>
    private void BuildMenuItems(Menu menu, List<MenuItem> menuItems, List<MenuBuilder.MenuEntry> entries)
    {
        int num = 1;
        string subCode = string.Empty;
        // this is for the first level of buttons and menu entries
        for (int index = 0; index < entries.Count && entries[index].Code.CompareTo(StringTable.Get(-371500587)) == 0; ++index)
        {
            // An entry with an empty Command opens a submenu and gets no click handler; one with a
            // Command becomes a clickable leaf tagged with its Id.
            if (entries[index].Command.Length == 0)
            {
                if (entries[index].Category[3] == 'I' ||
                    entries[index].Category[4] == 'I')
                {
                    // The child code replaces characters 2-3 of Code with the first two characters
                    // of Group: Code "000000" with Group "03" gives "000300".
                    subCode = entries[index].Code.Substring(0, 2) + entries[index].Group.Substring(0, 2) + entries[index].Code.Substring(4);
                    var menuItem = new MenuItem()
                    {
                        Header = (object) entries[index].Header
                    };
                    if (entries[index].IconPath.Length != 0 && File.Exists(entries[index].IconPath))
                    {
                        menuItem.Icon = (object) new Image() { Source = new BitmapImage(new Uri(entries[index].IconPath)) };
                    }
                    this.BuildSubMenu(entries, menuItem, subCode, ref num);
                    menuItems.Add(menuItem);
                }
            }
            else if (entries[index].Category[3] == 'I' ||
                     entries[index].Category[4] == 'I')
            {
                MenuItem menuItem = new MenuItem()
                {
                    Header = (object) entries[index].Header
                };
                if (entries[index].IconPath.Length != 0 && File.Exists(entries[index].IconPath))
                {
                    menuItem.Icon = (object) new Image() { Source = new BitmapImage(new Uri(entries[index].IconPath)) };
                }
                menuItem.Click += new System.Windows.RoutedEventHandler(this.OnMenuItemClick);
                menuItem.Tag = (object) entries[index].Id;
                menuItems.Add(menuItem);
            }
        }
    }

    /// <summary>
    /// Children are the contiguous run of entries whose Code equals code, so the query must return
    /// siblings next to each other; entries with the same code that appear after the run are
    /// ignored.
    /// </summary>
    private void BuildSubMenu(List<MenuBuilder.MenuEntry> entries, MenuItem parent, string code, ref int level)
    {
        // At depth level the group fills the two-character slot starting at level * 2, so Code
        // must be at least level * 2 + 2 characters long.
        ++level;
        int index;
        // The empty loop only moves index to the first entry whose code matches.
        for (index = 0; index < entries.Count && entries[index].Code.CompareTo(code) != 0; ++index)
        {
        }
        for (int index1 = index; index1 < entries.Count && entries[index1].Code.CompareTo(code) == 0; ++index1)
        {
            if (entries[index1].Command.Length == 0)
            {
                if (entries[index1].Category[3] == 'I' ||
                    entries[index1].Category[4] == 'I')
                {
                    string str = entries[index1].Code.Substring(0, level * 2);
                    string b1 = str + entries[index1].Group.Substring(0, 2);
                    // At level 2, Code "000300" with Group "07" gives "0003" + "07" + "" =
                    // "000307", the code its children must have.
                    string b2 = b1 + entries[index1].Code.Substring(level * 2 + 2);
                    MenuItem menuItem1 = new MenuItem()
                    {
                        Header = (object)entries[index1].Header
                    };
                    if (entries[index1].IconPath.Length != 0 && File.Exists(entries[index1].IconPath))
                    {
                        menuItem1.Icon = (object) new Image() { Source = new BitmapImage(new Uri(entries[index1].IconPath)) };
                    }
                    parent.Items.Add((object)menuItem1);
                    this.BuildSubMenu(entries, menuItem1, b2, ref level);
                }
            }
            else if (entries[index1].Category[3] == 'I' ||
                     entries[index1].Category[4] == 'I')
            {
                MenuItem menuItem1 = new MenuItem()
                {
                    Header = (object)entries[index1].Header
                };
                if (entries[index1].IconPath.Length != 0 && File.Exists(entries[index1].IconPath))
                {
                    menuItem1.Icon = (object) new Image() { Source = new BitmapImage(new Uri(entries[index1].IconPath)) };
                }
                menuItem1.Click += new System.Windows.RoutedEventHandler(this.OnMenuItemClick);
                menuItem1.Tag = (object)entries[index1].Id;
                parent.Items.Add((object)menuItem1);
            }
        }
        // Restoring the depth lets the next sibling submenu in the caller's loop build its child
        // codes at the same level.
        level--;
    }

    /// <summary>
    /// Tag holds the entry Id set when the item was built. The user code and flag globals must
    /// already be set before any click, because the casts throw on a missing or wrong-typed value.
    /// </summary>
    public void OnMenuItemClick(object sender, EventArgs e)
    {
        MenuBuilder.RunMenuAction((string) Formatter.GetGlobal(StringTable.Get(-371586104)), ( List<MenuBuilder.MenuEntry>) Formatter.GetGlobal(StringTable.Get(-371508114)),
            (int) ((MenuItem) sender).Tag, (bool) Formatter.GetGlobal(StringTable.Get(-371484176)));
    }

    public void OnToolbarButtonClick(object sender, EventArgs e)
    {
        MenuBuilder.RunMenuAction((string) Formatter.GetGlobal(StringTable.Get(-371586104)), ( List<MenuBuilder.MenuEntry>) Formatter.GetGlobal(StringTable.Get(-371508114)),
            (int) ((Button) sender).Tag, (bool) Formatter.GetGlobal(StringTable.Get(-371484176)));
    }

    /// <summary>
    /// When checkStatus is false the default category string stands in for a looked-up status, and
    /// the same 'I' test at positions 3 and 4 applies.
    /// </summary>
    public static void RunMenuAction(string userCode, List<MenuBuilder.MenuEntry> entries, int id, bool checkStatus)
    {
        MyConnect connection = (MyConnect) Formatter.GetGlobal(StringTable.Get(-371555370));
        // This global is reset to an empty string before any lookup or action runs.
        Formatter.SetGlobal(StringTable.Get(-371500606), string.Empty);
        QueryService queryService = new QueryService();
        Formatter formatter = new Formatter();
        // First of all we retrieves the actual status of the button
        string status = checkStatus ? queryService.FindFieldValue(connection, userCode, id.ToString()) : StringTable.Get(-371479076);
        if (status[3] == 'I' || status[4] == 'I')
        {
            int index = 0;
            // A linear search takes the first entry with this Id; if none matches, nothing happens
            // and no warning is shown.
            while (index < entries.Count && entries[index].Id != id)
                ++index;
            if (index < entries.Count)
            {
                string command = entries[index].Command;
                string action = string.Empty;
                string firstArgument = string.Empty;
                string secondArgument = string.Empty;
                int position = 0;
                int length = command.Length;
                // Command "OPEN(A, B)" parses to action "OPEN", first argument "A" and second
                // argument "B"; any text after the second argument is ignored.
                while (position < length && command[position] != '(')
                {
                    action += command[position];
                    ++position;
                }
                // Without '(' the position goes past the end, so both arguments stay empty; "RUN"
                // gives action "RUN" with no arguments.
                ++position;
                if (position < length)
                {
                    while (position < length && command[position] != ')' && command[position] != ',')
                    {
                        firstArgument += command[position];
                        ++position;
                    }
                    if (position < length)
                    {
                        ++position;
                        while (position < length && command[position] != ')' && command[position] != ',')
                        {
                            secondArgument += command[position];
                            ++position;
                        }
                    }
                }
                // Upper-casing makes the lookup key independent of the command's letter case.
                action = action.Trim().ToUpper();
                firstArgument = firstArgument.Trim();
                secondArgument = secondArgument.Trim();

                formatter.bli(ref firstArgument);
                formatter.bli(ref secondArgument);

                // The null-conditional call means an action name with no registered delegate does
                // nothing.
                ActionRegistry.nyi(action)?.Invoke(userCode, status, firstArgument, secondArgument, id);
            }
        }
        else
            DialogHelper.Show(System.Windows.Application.Current.MainWindow, StringTable.Get(-371500618), StringTable.Get(-371500614), MessageKind.Warning);
    }

    public MenuBuilder()
    {
        // hiddenIds starts empty, so no ids are excluded until BuildMenus reads the list.
        this.connectionDescriptor = (ConnectionDescriptor) null;
        this.formatter = new Formatter();
        this.queryService = new QueryService();
        this.hiddenIds = string.Empty;
    }

    // Questo è il DTO per passare dati strutturati a MenuBuilder.RunMenuAction
    public struct MenuEntry
    {
        /// <summary>
        /// Made of two-character slots that give the entry's place in the menu tree; a submenu's
        /// children share the code formed by putting its Group into the slot for its depth.
        /// </summary>
        public string Code;
        public string Header;
        public string Group;
        public string Command;
        /// <summary>
        /// Parsed from the row's id field and stored in each control's Tag, where RunMenuAction
        /// matches it against this list.
        /// </summary>
        public int Id;
        public string IconPath;
        public string ToolbarIconPath;
        /// <summary>
        /// Status string checked at positions 3 and 4 for 'I', both when building controls and when
        /// running an action.
        /// </summary>
        public string Category;
    }
}
