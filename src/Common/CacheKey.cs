using System;

/// <summary>
/// Egy blokk-gyorsítótár beállításai; az azonos beállítású gyorsítótárak közösek (ItemCache).
/// </summary>
internal sealed class CacheKey : IEquatable<CacheKey>
{
    private readonly int slotCount;
    private readonly int blockSize;
    private readonly int weakCapacity;
    private readonly int keepAliveCount;

    public CacheKey(int slotCount, int blockSize, int weakCapacity, int keepAliveCount)
    {
        this.slotCount = slotCount;
        this.blockSize = blockSize;
        this.weakCapacity = weakCapacity;
        this.keepAliveCount = keepAliveCount;
    }

    /// <summary>A rögzített blokkhelyek száma</summary>
    public int SlotCount() { return slotCount; }

    /// <summary>Egy blokk mérete bájtban</summary>
    public int BlockSize() { return blockSize; }

    /// <summary>A gyengén tartott blokkok száma, amely fölött a halottak kikerülnek</summary>
    public int WeakCapacity() { return weakCapacity; }

    /// <summary>A legutóbb használt, erősen tartott blokkok száma</summary>
    public int KeepAliveCount() { return keepAliveCount; }

    public bool Equals(CacheKey other)
    {
        return other != null && slotCount == other.slotCount && blockSize == other.blockSize && weakCapacity == other.weakCapacity && keepAliveCount == other.keepAliveCount;
    }

    public override bool Equals(object obj) { return Equals(obj as CacheKey); }

    public override int GetHashCode() { return HashCode.Combine(slotCount, blockSize, weakCapacity, keepAliveCount); }
}

/// <summary>
/// Egy blokkhely a gyorsítótárban: azonosító, hasznos méret, utolsó használat és az adat.
/// </summary>
internal sealed class CacheSlot
{
    public int Id;
    public int Size;
    public DateTime LastUsed;
    public byte[] Data;
}
