using System.Runtime.InteropServices;

/// <summary>
/// A dBase tábla fejléce, ahogy a fájl elején áll (32 bájt).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
public struct DbfHeader
{
    // A típusbájt nyersen áll: a 131 (0x83, dBase III memóval) ANSI karakterként nem férne el egy bájton
    private byte _fileType;

    /// <summary>Az utolsó módosítás dátuma (év, hónap, nap)</summary>
    public char Year;
    public char Month;
    public char Day;

    /// <summary>A rekordok száma</summary>
    public int RecordNumbers;

    /// <summary>A fejléc hossza: itt kezdődik az első rekord</summary>
    public short Offset;

    /// <summary>Egy rekord hossza a törlésjellel együtt</summary>
    public short RecordSize;

    /// <summary>A mezők száma (a fejléc fenntartott 12-13. bájtján)</summary>
    public short FieldCount;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
    private byte[] _reserved;

    /// <summary>A tábla típusa: 3 dBase III, 131 dBase III memóval, '0' / '1' FoxPro</summary>
    public char FileType
    {
        get { return (char)_fileType; }
        set { _fileType = (byte)value; }
    }
}
