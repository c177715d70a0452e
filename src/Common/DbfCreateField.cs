using System;
using System.Runtime.InteropServices;

/// <summary>
/// Egy mezőleíró az új tábla fejlécében (32 bájt).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
public struct DbfCreateField
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
    private byte[] _name;

    /// <summary>A mező típusa (C, N, L, D, M)</summary>
    public char Type;

    /// <summary>A mező helye a rekordban</summary>
    public int Offset;

    /// <summary>A mező hossza</summary>
    public byte Length;

    /// <summary>A tizedesjegyek száma</summary>
    public byte Decimal;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
    private byte[] _reserved;

    /// <summary>A mező neve: legfeljebb 10 bájt, a többi nulla</summary>
    public byte[] Name
    {
        set
        {
            _name = new byte[11];
            Array.Copy(value, _name, Math.Min(value.Length, 10));
        }
    }
}
