/*
 * Writes a fixed double through the overlapping explicit-layout fields, checks whether the ulong
 * view holds the expected bit pattern, and stores the answer once per type.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
internal struct BitCastProbe {
    public static bool doubleBitsMatch;

    [FieldOffset(0)]
    private ulong bits;

    [FieldOffset(0)]
    private double number;

    static BitCastProbe() {
        BitCastProbe probe = default(BitCastProbe);
        probe.number = 2.584282340946878e+43;
        doubleBitsMatch = probe.bits == 5256416082139472972ul;
    }
}
