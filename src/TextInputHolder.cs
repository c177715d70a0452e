/*
 * Pairs a caption string with a WPF TextBox, where bek and bel read and write the same two fields.
 */
namespace Fokonyv
{
    public sealed class TextInputHolder
    {
        public string Caption;
        public System.Windows.Controls.TextBox InputBox;
        public string bek { get { return Caption; } set { Caption = value; } }
        public System.Windows.Controls.TextBox bel { get { return InputBox; } set { InputBox = value; } }
        public TextInputHolder()
        {
        }
    }
}
