using System;

internal sealed class Int16Value : ValueBase2
{
    private short value;

    public Int16Value() : base(20)
    {
    }

    public short GetValue()
    {
        return value;
    }

    public void SetValue(short newValue)
    {
        value = newValue;
    }

    public override object Value
    {
        get
        {
            return GetValue();
        }
        set
        {
            if (value is int)
            {
                SetValue((short)(int)value);
                return;
            }
            if (value is long)
            {
                SetValue((short)(long)value);
                return;
            }
            if (value is ushort)
            {
                SetValue((short)(ushort)value);
                return;
            }
            if (value is uint)
            {
                SetValue((short)(uint)value);
                return;
            }
            if (value is ulong)
            {
                SetValue((short)(ulong)value);
                return;
            }
            if (value is float)
            {
                SetValue((short)(float)value);
                return;
            }
            if (value is double)
            {
                SetValue((short)(double)value);
                return;
            }
            SetValue(Convert.ToInt16(value));
        }
    }

    public override ValueBase2 Clone()
    {
        Int16Value copy = new Int16Value();
        copy.SetValue(value);
        copy.SetFlags(GetFlags());
        return copy;
    }

    public override ValueBase2 AssignFrom(ValueBase2 other)
    {
        SetFlags(other.GetFlags());
        switch (other.GetKind())
        {
            case 19:
                SetValue((short)Convert.ToByte(((ByteValue)other).GetValue()));
                break;
            case 23:
                SetValue((short)((LongValue2)other).GetValue());
                break;
            case 18:
                SetValue((short)((UShortValue)other).GetValue());
                break;
            case 20:
                SetValue(((Int16Value)other).GetValue());
                break;
            case 15:
                SetValue((short)((ValueNode)other).GetValue());
                break;
            case 26:
                SetValue((short)((DecimalValue2)other).GetValue());
                break;
            case 10:
                SetValue(Convert.ToInt16(((DecimalValue)other).GetValue()));
                break;
            case 9:
                SetValue((short)((UIntValue)other).GetValue());
                break;
            case 21:
                SetValue((short)((DoubleValue)other).GetValue());
                break;
            case 17:
                SetValue((short)((CharValue)other).GetValue());
                break;
            case 11:
                SetValue((short)((FloatValue)other).GetValue());
                break;
            case 24:
                SetValue((short)((LongValue)other).GetValue());
                break;
            case 22:
                SetValue((short)(int)((IntPtrValue)other).GetValue());
                break;
            case 7:
                SetValue(Convert.ToInt16(((ObjectValue)other).GetValue()));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
