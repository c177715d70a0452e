/*
 * Lets the user pick one of eight options and hands the choice back to whoever opened the window
 * through the Tag property. Tag starts empty. When the confirm button is clicked, the first
 * checked option is mapped to its entry from StringTable, that text is stored in Tag, and the
 * window closes. The caller should read Tag only after the window has closed.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Baml2006;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Windows.Xps.Serialization;

namespace Reports
{
    public sealed partial class ChoiceWindow : BaseWindow
    {
        public ChoiceWindow(Window owner)
        {
            InitializeComponent();
            // Tag starts as an empty string, so a caller that reads it after the window closes
            // without a confirm gets an empty string rather than null.
            Tag = string.Empty;
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            string text = string.Empty;
            // IsChecked is a nullable bool, so comparing it with true treats both unchecked and
            // indeterminate as not selected. The options are tested in order, so if several are
            // checked, the earliest one in this chain wins.
            if (OptionOne.IsChecked == true)
            {
                text = StringTable.Get(-371551224);
            }
            else
            {
                if (OptionTwo.IsChecked == true)
                {
                    text = StringTable.Get(-371550237);
                }
                else
                {
                    if (OptionThree.IsChecked == true)
                    {
                        text = StringTable.Get(-371540447);
                    }
                    else
                    {
                        if (OptionFour.IsChecked == true)
                        {
                            text = StringTable.Get(-371463546);
                        }
                        else
                        {
                            if (OptionFive.IsChecked == true)
                            {
                                text = StringTable.Get(-371560691);
                            }
                            else
                            {
                                if (OptionSix.IsChecked == true)
                                {
                                    text = StringTable.Get(-371463538);
                                }
                                else
                                {
                                    if (OptionSeven.IsChecked == true)
                                    {
                                        text = StringTable.Get(-371463562);
                                    }
                                    else
                                    {
                                        // If no option is checked, text keeps its empty value and
                                        // Tag ends up empty.
                                        if (OptionEight.IsChecked == true)
                                        {
                                            text = StringTable.Get(-371466999);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Tag is assigned before Close, so the result is already in place once the window has
            // closed.
            Tag = text;
            Close();
        }
    }
}
