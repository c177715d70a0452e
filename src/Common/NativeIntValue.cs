/*
 * A value of kind 14 that stores an unsigned native-sized integer. CopyFrom converts into it from
 * eleven source kinds, each cast to its concrete class, and throws ArgumentOutOfRangeException for
 * any other kind. Clone copies the stored number and the cph setting into a new instance.
 */
using System;

internal sealed class NativeIntValue : ValueBase2
{
    private UIntPtr value;

    public NativeIntValue() : base(14)
    {
    }

    public UIntPtr Value() => this.value;

    public void Value(UIntPtr value) => this.value = value;

    public override ValueBase2 Clone()
    {
        NativeIntValue copy = new NativeIntValue();
        copy.Value(this.value);
        copy.cph(this.odl());
        return (ValueBase2) copy;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object GetObjectValue() => (object) this.Value();

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetObjectValue(object value) => this.Value((UIntPtr) value);

    public override ValueBase2 CopyFrom(ValueBase2 source)
    {
        // This is applied before the switch, so it has already happened even when the default case
        // throws.
        this.cph(source.odl());
        switch (source.cph())
        {
            // Each case casts source to the class that matches its kind. A kind whose object is of
            // another class fails with InvalidCastException.
            case 7:
                this.Value((UIntPtr) ((ObjectValue) source).dnq());
                break;
            case 9:
                // Kinds 9 and 23 pass through uint first, so the stored value never exceeds 32
                // bits.
                this.Value((UIntPtr) (uint) ((UIntValue) source).cjq());
                break;
            case 10:
                // Kind 10 is the only case converted with Convert.ToUInt64 instead of a cast.
                this.Value(new UIntPtr(Convert.ToUInt64(((DecimalValue) source).dje())));
                break;
            case 11:
                this.Value((UIntPtr) (ulong) ((FloatValue) source).amk());
                break;
            case 14:
                // When both sides are kind 14, the value is copied unchanged.
                this.Value(((NativeIntValue) source).Value());
                break;
            case 15:
                this.Value((UIntPtr) (ulong) ((ValueNode) source).GetValue());
                break;
            case 17:
                this.Value((UIntPtr) ((CharValue) source).wh());
                break;
            case 21:
                this.Value((UIntPtr) ((DoubleValue) source).cvd());
                break;
            case 23:
                this.Value((UIntPtr) (uint) ((LongValue2) source).cso());
                break;
            case 24:
                this.Value((UIntPtr) (ulong) ((LongValue) source).chq());
                break;
            case 26:
                this.Value((UIntPtr) (ulong) ((DecimalValue2) source).dku());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return (ValueBase2) this;
    }
}
