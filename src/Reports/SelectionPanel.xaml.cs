using System.Collections.ObjectModel;
using System.Windows.Controls;
namespace Reports
{
    public sealed partial class SelectionPanel : UserControl
    {
        public sealed class ItemList
        {
            private ObservableCollection<ListItem> items;
            public ObservableCollection<ListItem> Items
            {
                get
                {
                    return items;
                }

                set
                {
                    items = value;
                }
            }
        }

        private readonly QueryService queryService = new QueryService();
        public SelectionPanel()
        {
            InitializeComponent();
            PrimaryCombo.ItemsSource = BuildPrimaryItems().Items;
            SecondaryCombo.ItemsSource = BuildSecondaryItems().Items;
        }
        private void PrimaryCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (queryService != null)
            {
                queryService.SaveRecordFields(StringTable.Get(-371681293), StringTable.Get(-371548317), (string)PrimaryCombo.SelectedValue, null);
            }
        }
        public ItemList BuildPrimaryItems()
        {
            Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
            var list = new ItemList
            {
                Items = new ObservableCollection<ListItem>()
            };
            if (localizer != null)
            {
                list.Items.Add(new ListItem { Item = StringTable.Get(-371567832), Desc = localizer.Translate(StringTable.Get(-371567842)) });
                list.Items.Add(new ListItem { Item = StringTable.Get(-371548732), Desc = localizer.Translate(StringTable.Get(-371567861)) });
            }

            return list;
        }
        private void SecondaryCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (queryService != null)
            {
                queryService.SaveRecordFields(StringTable.Get(-371681309), StringTable.Get(-371548317), (string)SecondaryCombo.SelectedValue, null);
            }
        }
        public ItemList BuildSecondaryItems()
        {
            Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
            var list = new ItemList
            {
                Items = new ObservableCollection<ListItem>()
            };
            if (localizer != null)
            {
                list.Items.Add(new ListItem { Item = StringTable.Get(-371548763), Desc = localizer.Translate(StringTable.Get(-371681338)) });
                list.Items.Add(new ListItem { Item = StringTable.Get(-371681325), Desc = localizer.Translate(StringTable.Get(-371681358)) });
            }

            return list;
        }
        private void SelectionPanel_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (queryService != null)
            {
                PrimaryCombo.SelectedIndex = queryService.SaveRecordFields(StringTable.Get(-371681293), null, null, null) == StringTable.Get(-371548732) ? 1 : 0;
                SecondaryCombo.SelectedIndex = queryService.SaveRecordFields(StringTable.Get(-371681309), null, null, null) == StringTable.Get(-371681325) ? 1 : 0;
            }
        }
    }
}
