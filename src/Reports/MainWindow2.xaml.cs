/*
 * Acts as the application's main shell window. It publishes itself and its menu, toolbar, tray
 * image and text controls into the Formatter global store, where other code reads them through
 * GetGlobal. Loading runs the startup tasks, sets the title and then either restores a saved
 * layout or maximizes. Closing logs an entry, saves the window bounds and disconnects both global
 * connections. A right-click on the tray image rebuilds a context menu from the window list that
 * Formatter.bli returns, together with cascade, tile and close-all actions. Keys F1 to F8 resolve
 * a menu command through SaveRecordFields and run it with MenuBuilder, while Escape asks for
 * confirmation before exiting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Reports
{
    public sealed partial class MainWindow2 : Window
    {
        /// <summary>
        /// Registration comes after InitializeComponent so that the named controls exist when they
        /// are stored.
        /// </summary>
        public MainWindow2()
        {
            InitializeComponent();
            Formatter.SetGlobal(StringTable.Get(-371514848), this);
            Formatter.SetGlobal(StringTable.Get(-371484336), MainMenu);
            Formatter.SetGlobal(StringTable.Get(-371484349), MainToolBar);
            Formatter.SetGlobal(StringTable.Get(-371484367), TrayImage);
            Formatter.SetGlobal(StringTable.Get(-371484227), TitleText);
            Formatter.SetGlobal(StringTable.Get(-371484244), StatusText);
            Formatter.SetGlobal(StringTable.Get(-371482834), StringTable.Get(-371514857));
        }

        /// <summary>
        /// The menu is rebuilt on every right-click, so it reflects the windows that bli returns at
        /// that moment. Each item's Tag holds its ActivityEntry so that ActivateWindow_Click can
        /// reach the window.
        /// </summary>
        private void TrayImage_MouseRightButtonDown(object b, MouseButtonEventArgs e)
        {
            Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
            List<ActivityEntry> windows = Formatter.bli();
            TrayImage.ContextMenu = new ContextMenu();
            MenuItem loc, item1, item3, item2;
            Image loctmpimg, loctmpimg2, loctmpimg3, loctmpimg4, loctmpimg5;
            foreach (ActivityEntry entry in windows)
            {
                loc = new MenuItem { Header = entry.Desc, Tag = entry };
                loctmpimg5 = new Image { Source = new BitmapImage(new Uri(entry.clg().Icon.ToString(), UriKind.Absolute)) };
                loc.Icon = loctmpimg5;
                loc.Click += new RoutedEventHandler(ActivateWindow_Click);
                TrayImage.ContextMenu.Items.Add(loc);
            }
            // The nested braces only open scopes and change nothing. The arrange submenu receives
            // cascade, tile and close-all in that order, and is appended to the context menu after
            // the per-window items.
            var arrange = new MenuItem { Header = localizer.Translate(StringTable.Get(-371514854)) };
            {
                loctmpimg = new Image { Source = new BitmapImage(new Uri(StringTable.Get(-371507724), UriKind.Absolute)) };
                arrange.Icon = loctmpimg;
                item3 = new MenuItem { Header = localizer.Translate(StringTable.Get(-371507773)) };
                {
                    loctmpimg3 = new Image { Source = new BitmapImage(new Uri(StringTable.Get(-371507779), UriKind.Absolute)) };
                    item3.Icon = loctmpimg3;
                    item3.Click += new RoutedEventHandler(CascadeWindows_Click);
                    arrange.Items.Add(item3);
                    item1 = new MenuItem { Header = localizer.Translate(StringTable.Get(-371507849)) };
                    {
                        loctmpimg2 = new Image { Source = new BitmapImage(new Uri(StringTable.Get(-371507870), UriKind.Absolute)) };
                        item1.Icon = loctmpimg2;
                        item1.Click += new RoutedEventHandler(TileWindows_Click);
                        arrange.Items.Add(item1);
                        item2 = new MenuItem { Header = localizer.Translate(StringTable.Get(-371507919)) };
                        {
                            loctmpimg4 = new Image { Source = new BitmapImage(new Uri(StringTable.Get(-371507923), UriKind.Absolute)) };
                            item2.Icon = loctmpimg4;
                            item2.Click += new RoutedEventHandler(CloseAllWindows_Click);
                            arrange.Items.Add(item2);
                            TrayImage.ContextMenu.Items.Add(arrange);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The closes run over a separate copy of the entries rather than over the collection bli
        /// returned.
        /// </summary>
        private void CloseAllWindows_Click(object b, RoutedEventArgs e)
        {
            var iteratepcfchild = Formatter.bli();
            var closepcfchild = new List<ActivityEntry>();
            foreach (ActivityEntry pcfchild in iteratepcfchild)
            {
                closepcfchild.Add(pcfchild);
            }
            foreach (ActivityEntry pcfchild in closepcfchild)
            {
                pcfchild.clg().Close();
            }
        }

        /// <summary>
        /// Grid size by window count: up to 2 gives 2x1, 3 to 4 gives 2x2, 5 to 9 gives 3x3, and so
        /// on up to 6x6 for 36. With more than 36 windows, columns stays 0 and nothing is moved.
        /// </summary>
        private void TileWindows_Click(object b, RoutedEventArgs e)
        {
            var windows = Formatter.bli();
            int columns = 0, rows = 0;
            int index = 0;

            if (windows.Count() <= 2) { columns = 2; rows = 1; }
            else if (windows.Count() > 2 && windows.Count() <= 4) { columns = 2; rows = 2; }
            else if (windows.Count() > 4 && windows.Count() <= 9) { columns = 3; rows = 3; }
            else if (windows.Count() > 9 && windows.Count() <= 16) { columns = 4; rows = 4; }
            else if (windows.Count() > 16 && windows.Count() <= 25) { columns = 5; rows = 5; }
            else if (windows.Count() > 25 && windows.Count() <= 36) { columns = 6; rows = 6; }

            if (columns != 0)
            {
                int column = 0;
                // This 100-pixel margin is subtracted from the screen size, and half of it offsets
                // every position. For example, on a 1920x1080 screen with 4 windows each cell is
                // 910x490, and the windows land at (50,50), (960,50), (50,540) and (960,540).
                int fuggelekes = 100;
                double cellWidth = SystemParameters.PrimaryScreenWidth - fuggelekes;
                cellWidth /= columns;

                double cellHeight = SystemParameters.PrimaryScreenHeight - fuggelekes;
                cellHeight /= rows;
                int leftvalue = 0, topvalue = 0;
                for (index = 0; index < windows.Count; index++)
                {
                    windows[index].clg().Left = leftvalue + (fuggelekes / 2);
                    windows[index].clg().Top = topvalue + (fuggelekes / 2);
                    // Windows with NoResize are only moved, never resized.
                    if (windows[index].clg().ResizeMode != ResizeMode.NoResize)
                    {
                        windows[index].clg().Width = (int)cellWidth;
                        windows[index].clg().Height = (int)cellHeight;
                    }

                    // After the last column the position wraps to the next row, one cell height
                    // lower.
                    column++;
                    if (columns == column)
                    {
                        leftvalue = 0;
                        topvalue += (int)cellHeight;
                        column = 0;
                    }
                    else leftvalue += (int)cellWidth;
                }
            }
        }

        /// <summary>
        /// Windows step 30 pixels right and down from (40,60). Either axis resets to 40 when it
        /// passes three quarters of the screen width or half of the screen height. On a
        /// 1080-pixel-high screen the top goes 60, 90 and so on up to 540, then 570 resets it to
        /// 40. The last window placed gets focus.
        /// </summary>
        private void CascadeWindows_Click(object b, RoutedEventArgs e)
        {
            int leftValue = 40, topValue = 60;
            int leftValuedadd = 30;
            int leftValuemax = (int)(SystemParameters.PrimaryScreenWidth / 4 * 3);
            int topValuemax = (int)(SystemParameters.PrimaryScreenHeight / 2);
            Window active = null;
            foreach (ActivityEntry add in Formatter.bli())
            {
                add.clg().Left = leftValue;
                add.clg().Top = topValue;
                leftValue += leftValuedadd;
                topValue += leftValuedadd;
                if (leftValue > leftValuemax) leftValue = 40;
                if (topValue > topValuemax) topValue = 40;
                active = add.clg();
            }
            if (active != null) active.Focus();
        }

        private void ActivateWindow_Click(object b, RoutedEventArgs e)
        {
            ((ActivityEntry)((MenuItem)b).Tag).clg().Activate();
        }

        /// <summary>
        /// Each startup step runs in sequence. Any exception ends the remaining steps with no
        /// message, because the catch is empty.
        /// </summary>
        async private void Window_Loaded(object b, RoutedEventArgs e)
        {
            try
            {
                StartupTasks startup = new StartupTasks(this);
                await startup.cjw();
                new InvoiceExporter(StringTable.Get(-371514780));

                QueryService queries = new QueryService();

                Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
                this.Title = localizer.Translate(StringTable.Get(-371539784)) + StringTable.Get(-371551719) + (string)Formatter.GetGlobal(StringTable.Get(-371474256));
                // A saved layout is restored only when this SaveRecordFields result matches the
                // compared value; otherwise the window is maximized.
                if (queries.SaveRecordFields(StringTable.Get(-371514774), null, null, null) == StringTable.Get(-371551224))
                {
                    int left = 0; int top = 0; int width = 0; int height = 0;

                    LayoutStore.cbn(StringTable.Get(-371484604), ref left, ref top, ref width, ref height);
                    // A saved rectangle that exactly covers the primary screen at the origin is
                    // treated as maximized rather than applied as explicit bounds.
                    if (left == 0 && top == 0 && width == SystemParameters.PrimaryScreenWidth && height == SystemParameters.PrimaryScreenHeight)
                    {
                        WindowState = WindowState.Maximized;
                    }
                    else
                    {
                        this.Left = left; this.Top = top;
                        this.Width = width; this.Height = height;
                    }
                }
                else
                {
                    WindowState = WindowState.Maximized;
                }

                // The result of ocq decides whether the second cjw overload runs with this window.
                if (await startup.ocq())
                {
                    await startup.cjw(this, StringTable.Get(-371514788));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The order is: write the log entry, save the bounds, then disconnect each global
        /// connection that is present.
        /// </summary>
        private void Window_Closing(object b, CancelEventArgs e)
        {
            QueryService queries = new QueryService();
            Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
            queries.WriteLogEntry(localizer.Translate(StringTable.Get(-371507975)), (QueryOptions)null);
            LayoutStore.cbn(string.Empty, (int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height);

            Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370)); Shared.MyConnect secondConnection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371480579));
            if (connection != null) connection.Disconnect();
            if (secondConnection != null) secondConnection.Disconnect();
        }

        /// <summary>
        /// Each function key passes its own StringTable key to SaveRecordFields, and the result is
        /// the command. Keys not listed leave the command empty, so nothing runs.
        /// </summary>
        private void Window_KeyDown(object b, KeyEventArgs e)
        {
            QueryService queries = new QueryService();
            Formatter formatter = new Formatter();
            string command = string.Empty;
            if (e.Key == Key.F1) command = queries.SaveRecordFields(StringTable.Get(-371508010), null, null, null);
            else if (e.Key == Key.F2) command = queries.SaveRecordFields(StringTable.Get(-371508005), null, null, null);
            else if (e.Key == Key.F3) command = queries.SaveRecordFields(StringTable.Get(-371508020), null, null, null);
            else if (e.Key == Key.F4) command = queries.SaveRecordFields(StringTable.Get(-371508047), null, null, null);
            else if (e.Key == Key.F5) command = queries.SaveRecordFields(StringTable.Get(-371508062), null, null, null);
            else if (e.Key == Key.F6) command = queries.SaveRecordFields(StringTable.Get(-371508073), null, null, null);
            else if (e.Key == Key.F7) command = queries.SaveRecordFields(StringTable.Get(-371508072), null, null, null);
            else if (e.Key == Key.F8) command = queries.SaveRecordFields(StringTable.Get(-371508083), null, null, null);
            else if (e.Key == Key.Escape)
            {
                Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
                if (DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371489227)), localizer.Translate(StringTable.Get(-371508098)), MessageKind.Question))
                    Environment.Exit(0);
            }
            // The command text is converted by ToInt and passed, together with three globals, to
            // RunMenuAction.
            if (command != string.Empty) MenuBuilder.RunMenuAction((string)Formatter.GetGlobal(StringTable.Get(-371586104)), (List<MenuBuilder.MenuEntry>)Formatter.GetGlobal(StringTable.Get(-371508114)), formatter.ToInt(command), (bool)Formatter.GetGlobal(StringTable.Get(-371484176)));
        }
    }
}
