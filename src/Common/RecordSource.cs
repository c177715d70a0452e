/// <summary>
/// Egy RSA kulcs: a modulus és a kitevő.
/// </summary>
internal sealed class RecordSource
{
    private readonly ByteSegment _modulus;
    private readonly ByteSegment _exponent;

    public RecordSource(ByteSegment modulus, ByteSegment exponent)
    {
        _modulus = modulus;
        _exponent = exponent;
    }

    /// <summary>A modulus</summary>
    public ByteSegment oge()
    {
        return _modulus;
    }

    /// <summary>A kitevő</summary>
    public ByteSegment dfq()
    {
        return _exponent;
    }
}
