/// <summary>
/// Holds a 32-bit integer for the ValueBase2 hierarchy and passes kind code 15 to the base
/// constructor. Values arrive boxed through SetObjectValue, or from another ValueBase2 through
/// CopyFrom, which switches on the source's kind code and narrows the value to int. Clone copies
/// both the integer and the state returned by odl().
/// </summary>
internal sealed class ValueNode : ValueBase2 {
    private int value;

    public ValueNode() : base(15) {
    }

    public ValueNode(int value) : this() {
        this.value = value;
    }

    public int GetValue() {
        return this.value;
    }

    public void SetValue(int value) {
        this.value = value;
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override object GetObjectValue() {
        return this.GetValue();
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override void SetObjectValue(object value) {
        // Each numeric type is unboxed to its exact type before the cast, because casting a boxed
        // long straight to int would throw. The casts are unchecked by default, so a long
        // 4294967297 becomes 1.
        if (value is long) {
            this.SetValue((int)(long)value);
            return;
        }

        if (value is ushort) {
            this.SetValue((int)(ushort)value);
            return;
        }

        if (value is uint) {
            this.SetValue((int)(uint)value);
            return;
        }

        if (value is ulong) {
            this.SetValue((int)(ulong)value);
            return;
        }

        if (value is float) {
            this.SetValue((int)(float)value);
            return;
        }

        if (value is double) {
            this.SetValue((int)(double)value);
            return;
        }

        // Other types go through Convert.ToInt32, which throws OverflowException for out-of-range
        // values, unlike the unchecked casts above.
        this.SetValue(global::System.Convert.ToInt32(value));
    }

    public override ValueBase2 Clone() {
        ValueNode copy = new ValueNode();
        copy.SetValue(this.value);
        // The extra state from odl() is carried over to the copy through cph.
        copy.cph(this.odl());
        return copy;
    }

    public override ValueBase2 CopyFrom(ValueBase2 source) {
        // This state is taken from the source before the value, so it is already set if an
        // unsupported kind then throws.
        this.cph(source.odl());
        // The kind code selects the concrete source type; 15 is this same type, and unknown codes
        // throw ArgumentOutOfRangeException.
        switch (source.cph()) {
        case 19:
            // Byte values go through Convert.ToByte before widening.
            this.SetValue((int)global::System.Convert.ToByte(((ByteValue)source).bde()));
            break;
        case 23:
            this.SetValue((int)((LongValue2)source).cso());
            break;
        case 20:
            this.SetValue((int)((Int16Value)source).GetValue());
            break;
        case 15:
            this.SetValue(((ValueNode)source).GetValue());
            break;
        case 18:
            this.SetValue((int)((UShortValue)source).aqj());
            break;
        case 9:
            this.SetValue((int)((UIntValue)source).cjq());
            break;
        case 26:
            this.SetValue(global::System.Convert.ToInt32(((DecimalValue2)source).dku()));
            break;
        case 10:
            this.SetValue(global::System.Convert.ToInt32((object)((DecimalValue)source).dje()));
            break;
        case 7:
            this.SetValue(global::System.Convert.ToInt32(((ObjectValue)source).dnq()));
            break;
        case 22:
            this.SetValue((int)(global::System.IntPtr)((IntPtrValue)source).cxf());
            break;
        case 14:
            // Native unsigned values are narrowed through uint, which drops the upper bits on
            // 64-bit.
            this.SetValue((int)(uint)(global::System.UIntPtr)((NativeIntValue)source).Value());
            break;
        case 24:
            this.SetValue((int)((LongValue)source).chq());
            break;
        case 11:
            this.SetValue((int)((FloatValue)source).amk());
            break;
        case 17:
            this.SetValue((int)((CharValue)source).wh());
            break;
        case 21:
            this.SetValue((int)((DoubleValue)source).cvd());
            break;
        default:
            throw new global::System.ArgumentOutOfRangeException();
        }
        // Returns this node so that calls can be chained.
        return this;
    }
}
