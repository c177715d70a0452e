namespace Fokonyv
{
    public sealed class TextInputHolder
    {
        public string Caption;
        public System.Windows.Controls.TextBox InputBox;
        public TextInputHolder()
        {
        }
    }
}
