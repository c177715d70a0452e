using System.Runtime.InteropServices;

/// <summary>
/// A memófájl (.dbt) fejléce: az első 512 bájtos blokk.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
public struct DbtHeader
{
    /// <summary>A következő szabad blokk száma</summary>
    public int next_block;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
    private byte[] _reserved;

    /// <summary>A memófájl változata (dBase III: 3)</summary>
    public char version;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 495)]
    private byte[] _filler;
}
