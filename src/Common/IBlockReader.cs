using System.Security.Cryptography;

/// <summary>
/// Blokkonként olvasó (visszafejtő) művelet: egy bemeneti blokkból (HeaderLength bájt) legfeljebb
/// PayloadLength bájt hasznos adatot ír ki. Megvalósítja a nyers RSA-blokk (RawBlockReader) és a
/// kitöltést eltávolító PaddedReader.
/// </summary>
internal interface IBlockReader
{
    /// <summary>Egy bemeneti blokk hossza bájtban</summary>
    int HeaderLength { get; }

    /// <summary>Egy blokkból kapható hasznos adat legnagyobb hossza bájtban</summary>
    int PayloadLength { get; }

    /// <summary>Egy blokk visszafejtése az output tömbbe; a kiírt bájtok száma</summary>
    int ReadPayload(byte[] input, int offset, int length, byte[] output, int outputOffset, RandomNumberGenerator random);
}
