/// <summary>Kódolt formában tárolt dokumentum: a tartalma egy kódolt adatcsomag</summary>
internal sealed class EncodedDocument {
    /// <summary>A dokumentum tartalma</summary>
    public EncodedPayload ctu;
}

/// <summary>Egy kódolt adatcsomag: a bájtjai és két jelzője</summary>
internal sealed class EncodedPayload {
    /// <summary>A csomag bájtjai</summary>
    public byte[] aql;

    /// <summary>A bájtok szövegből (base64) visszafejtve kerültek a csomagba</summary>
    public bool aqm;

    /// <summary>A csomag bájtjai érvényesek (a visszafejtés sikerült)</summary>
    public bool aqn;
}
