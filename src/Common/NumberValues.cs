using System;

// A számértékek fajtái: a ValueBase2 leszármazottai, egy-egy típusú értékkel.
// Más fajtából a CopyFrom a dobozolt értéket alakítja át (Convert).

/// <summary>uint érték (9-es fajta)</summary>
internal sealed class UIntValue : ValueBase2
{
    private uint value;

    public UIntValue() : base(9)
    {
    }

    public uint GetValue() => this.value;

    /// <summary>Az érték (GetValue)</summary>
    public uint cjq() => this.value;

    public override object GetObjectValue() => this.value;

    public override void SetObjectValue(object value) => this.value = Convert.ToUInt32(value);
}

/// <summary>decimal érték (10-es fajta)</summary>
internal sealed class DecimalValue : ValueBase2
{
    private decimal value;

    public DecimalValue() : base(10)
    {
    }

    public decimal GetValue() => this.value;

    /// <summary>Az érték (GetValue)</summary>
    public decimal dje() => this.value;

    public override object GetObjectValue() => this.value;

    public override void SetObjectValue(object value) => this.value = Convert.ToDecimal(value);
}

/// <summary>float érték (11-es fajta)</summary>
internal sealed class FloatValue : ValueBase2
{
    private float value;

    public FloatValue() : base(11)
    {
    }

    public float GetValue() => this.value;

    /// <summary>Az érték (GetValue)</summary>
    public float amk() => this.value;

    public override object GetObjectValue() => this.value;

    public override void SetObjectValue(object value) => this.value = Convert.ToSingle(value);
}

/// <summary>char érték (17-es fajta)</summary>
internal sealed class CharValue : ValueBase2
{
    private char value;

    public CharValue() : base(17)
    {
    }

    public char GetValue() => this.value;

    /// <summary>Az érték (GetValue)</summary>
    public char wh() => this.value;

    public override object GetObjectValue() => this.value;

    public override void SetObjectValue(object value) => this.value = Convert.ToChar(value);
}

/// <summary>ushort érték (18-es fajta)</summary>
internal sealed class UShortValue : ValueBase2
{
    private ushort value;

    public UShortValue() : base(18)
    {
    }

    public ushort GetValue() => this.value;

    /// <summary>Az érték (GetValue)</summary>
    public ushort aqj() => this.value;

    public override object GetObjectValue() => this.value;

    public override void SetObjectValue(object value) => this.value = Convert.ToUInt16(value);
}

/// <summary>byte érték (19-es fajta)</summary>
internal sealed class ByteValue : ValueBase2
{
    private byte value;

    public ByteValue() : base(19)
    {
    }

    public byte GetValue() => this.value;

    /// <summary>Az érték (GetValue)</summary>
    public byte bde() => this.value;

    public override object GetObjectValue() => this.value;

    public override void SetObjectValue(object value) => this.value = Convert.ToByte(value);
}

/// <summary>double érték (21-es fajta)</summary>
internal sealed class DoubleValue : ValueBase2
{
    private double value;

    public DoubleValue() : base(21)
    {
    }

    public double GetValue() => this.value;

    /// <summary>Az érték (GetValue)</summary>
    public double cvd() => this.value;

    public override object GetObjectValue() => this.value;

    public override void SetObjectValue(object value) => this.value = Convert.ToDouble(value);
}

/// <summary>IntPtr érték (22-es fajta)</summary>
internal sealed class IntPtrValue : ValueBase2
{
    private IntPtr value;

    public IntPtrValue() : base(22)
    {
    }

    public IntPtr GetValue() => this.value;

    /// <summary>Az érték (GetValue)</summary>
    public IntPtr cxf() => this.value;

    public override object GetObjectValue() => this.value;

    public override void SetObjectValue(object value) => this.value = value is IntPtr pointer ? pointer : new IntPtr(Convert.ToInt64(value));
}

/// <summary>long érték (23-es fajta)</summary>
internal sealed class LongValue2 : ValueBase2
{
    private long value;

    public LongValue2() : base(23)
    {
    }

    public long GetValue() => this.value;

    /// <summary>Az érték (GetValue)</summary>
    public long cso() => this.value;

    public override object GetObjectValue() => this.value;

    public override void SetObjectValue(object value) => this.value = Convert.ToInt64(value);
}

/// <summary>long érték (24-es fajta)</summary>
internal sealed class LongValue : ValueBase2
{
    private long value;

    public LongValue() : base(24)
    {
    }

    public long GetValue() => this.value;

    /// <summary>Az érték (GetValue)</summary>
    public long chq() => this.value;

    public override object GetObjectValue() => this.value;

    public override void SetObjectValue(object value) => this.value = Convert.ToInt64(value);
}

/// <summary>decimal érték (26-es fajta)</summary>
internal sealed class DecimalValue2 : ValueBase2
{
    private decimal value;

    public DecimalValue2() : base(26)
    {
    }

    public decimal GetValue() => this.value;

    /// <summary>Az érték (GetValue)</summary>
    public decimal dku() => this.value;

    public override object GetObjectValue() => this.value;

    public override void SetObjectValue(object value) => this.value = Convert.ToDecimal(value);
}
