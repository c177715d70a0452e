/*
 * Resizes a button nested inside a templated Calendar once the Calendar has loaded.
 * OnTemplateLoaded finds the Calendar by template part name and subscribes OnCalendarLoaded to its
 * Loaded event. That handler then goes through the Calendar's template and then the CalendarItem's
 * template to reach the Button.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace Reports
{
    public sealed partial class CalendarStyleControl : UserControl
    {
        public CalendarStyleControl()
        {
            InitializeComponent();
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
        public override void EndInit()
        {
            base.EndInit();
        }
        private void OnTemplateLoaded(object b, RoutedEventArgs e)
        {
            Calendar myCalendar = this.Template.FindName(StringTable.Get(-371680539), this) as Calendar;
            // Resolving the nested parts waits for the Calendar's Loaded event, because FindName
            // on a control template only finds parts once that template has been applied.
            myCalendar.Loaded += OnCalendarLoaded;
        }
        private void OnCalendarLoaded(object b, RoutedEventArgs e)
        {
            Calendar calendar = b as Calendar;
            CalendarItem calendarItem = calendar.Template.FindName(StringTable.Get(-371680559), calendar) as CalendarItem;

            Button button = calendarItem.Template.FindName(StringTable.Get(-371680567), calendarItem) as Button;
            // The size is set only when the named part resolves to a Button. Otherwise the button
            // keeps its templated size.
            if (button != null)
            {
                button.Height = 30;
                button.Width = 120;
            }
        }
    }
}
