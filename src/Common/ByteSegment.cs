using System.Numerics;

/// <summary>
/// Nem negatív nagy egész, bájtsorból (nagy helyiértékű bájt elöl) vagy bájtsorba.
/// </summary>
internal sealed class ByteSegment
{
    private readonly BigInteger _value;

    private ByteSegment(BigInteger value)
    {
        _value = value;
    }

    /// <summary>A szám a puffer egy szakaszából; sign: 1 pozitív, -1 negatív, 0 nulla</summary>
    public ByteSegment(int sign, byte[] buffer, int offset, int size)
    {
        var magnitude = new BigInteger(new System.ReadOnlySpan<byte>(buffer, offset, size), true, true);
        _value = sign < 0 ? -magnitude : sign == 0 ? BigInteger.Zero : magnitude;
    }

    /// <summary>A szám bitjeinek száma</summary>
    public int nxw()
    {
        return (int)_value.GetBitLength();
    }

    /// <summary>Az előjel nélküli bájtsor hossza (nullánál 0)</summary>
    public int bmh()
    {
        return _value.IsZero ? 0 : _value.GetByteCount(true);
    }

    /// <summary>Az előjel nélküli bájtsor beírása a pufferbe az adott helytől</summary>
    public void bme(byte[] buffer, int offset)
    {
        if (!_value.IsZero)
            _value.TryWriteBytes(new System.Span<byte>(buffer, offset, buffer.Length - offset), out _, true, true);
    }

    /// <summary>Hatványozás modulus szerint: this ^ exponent mod modulus</summary>
    public ByteSegment bme(ByteSegment exponent, ByteSegment modulus)
    {
        return new ByteSegment(BigInteger.ModPow(_value, exponent._value, modulus._value));
    }
}
