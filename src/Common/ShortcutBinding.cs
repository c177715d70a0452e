public sealed class ShortcutBinding
{
    public string Text;
    public System.Windows.Input.Key Key;
    public System.Windows.Controls.Button Button;
    public CommandTarget Target;

    /// <summary>A billentyű művelete (Target)</summary>
    public CommandTarget rs { get { return Target; } set { Target = value; } }
}
