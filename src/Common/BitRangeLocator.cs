/*
 * Works out two byte indices from a bit count read through the source given to Initialize, then
 * uses them to pad and finish ByteSegment output. Initialize must run first, because FillRemainder
 * needs the last index and Complete calls the source.
 */
using System;

internal sealed class BitRangeLocator
{
    private RecordSource _source;
    private int _bitCount;
    private int _firstByte;
    private int _lastByte;

    public void Initialize(bool reverse, RecordSource source)
    {
        _source = source;
        _bitCount = _source.oge().nxw();
        SetFirstByte(ComputeFirstByte(_bitCount, reverse));
        SetLastByte(ComputeLastByte(_bitCount, reverse));
    }

    public int GetFirstByte()
    {
        return _firstByte;
    }

    private void SetFirstByte(int value)
    {
        _firstByte = value;
    }

    public int GetLastByte()
    {
        return _lastByte;
    }

    private void SetLastByte(int value)
    {
        _lastByte = value;
    }


    /// <summary>
    /// Going forward, the first index is the bit count rounded up to whole bytes, and in reverse it
    /// is the byte that holds the final bit. For 20 bits that gives 3 forward and 2 in reverse.
    /// </summary>
    private static int ComputeFirstByte(int bitCount, bool reverse)
    {
        return reverse ? (bitCount - 1) / 8 : (bitCount + 7) / 8;
    }


    private static int ComputeLastByte(int bitCount, bool reverse)
    {
        return reverse ? (bitCount + 7) / 8 : (bitCount - 1) / 8;
    }


    public ByteSegment CreateWriter(byte[] buffer, int offset, int size)
    {
        return new ByteSegment(1, buffer, offset, size);
    }


    public int FillRemainder(ByteSegment segment, byte[] result, int offset)
    {
        // The gap is the last index minus the segment's bmh() value, and Array.Clear throws if
        // that gap is negative.
        int skip = GetLastByte() - segment.bmh();
        Array.Clear(result, offset, skip);
        offset += skip;
        segment.bme(result, offset);
        return GetLastByte();
    }


    public ByteSegment Complete(ByteSegment segment)
    {
        return segment.bme(_source.dfq(), _source.oge());
    }
}
