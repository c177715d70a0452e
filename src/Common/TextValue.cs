/*
 * A value of kind 2 that holds a string. It copies from another kind-2 value, or takes the result
 * of dnq() cast to string when the source is kind 7. Any other kind throws
 * ArgumentOutOfRangeException.
 */
using System;

internal sealed class TextValue : ValueBase2
{
    private string text;

    public TextValue() : base(2)
    {
    }

    public string Text() => this.text;

    public void Text(string value) => this.text = value;

    [System.Runtime.CompilerServices.SpecialName]
    public override object GetObjectValue() => (object) this.Text();

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetObjectValue(object value) => this.Text((string) value);

    public override ValueBase2 CopyFrom(ValueBase2 source)
    {
        // This runs before the kind check, so it is applied even when the switch throws.
        this.cph(source.odl());
        switch (source.cph())
        {
            case 2:
                this.Text(((TextValue) source).Text());
                break;
            case 7:
                this.Text((string) ((ObjectValue) source).dnq());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return (ValueBase2) this;
    }

    public override ValueBase2 Clone()
    {
        TextValue copy = new TextValue();
        // The clone shares the same string, which is immutable, so the two values stay
        // independent.
        copy.Text(this.text);
        copy.cph(this.odl());
        return (ValueBase2) copy;
    }
}
