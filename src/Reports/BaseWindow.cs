using Shared;
using System;
using System.Windows;

namespace Reports
{
    public class BaseWindow : Window
    {
        // Statikus Konstruktor
        static BaseWindow()
        {
            // Olyan stílus tulajdonságot ír felül, ami nem egy osztály példánya. Így a stílusban definiálja a window tartalmát, formáját.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseWindow), new FrameworkPropertyMetadata(typeof(BaseWindow)));
        }

        // Konstruktor
        public BaseWindow() : base() { }

        /// <summary>
        /// Runs once the native window handle exists, so Formatter.bli receives a fully created
        /// window.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            Formatter.bli(string.Empty, Title, this);

            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Ablak bezárásának kezelése, nyomkövetés
        /// </summary>
        /// <param name="e">Paraméter szükséges az override miatt</param>
        protected override void OnClosed(EventArgs e)
        {
            ActivityEntry entry = new ActivityEntry 
                                      { ID = string.Empty,
                                        Desc = Title };
            entry.clg(this);
            Formatter.blj(entry);

            // Owner is null for windows shown without one; only owned windows hand focus back to
            // their owner.
            if (Owner != null)
                ((Window)Owner).Focus();

            base.OnClosed(e);
        }
    }
}
