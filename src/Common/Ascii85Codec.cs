/*
 * Decodes Ascii85 text into bytes by collecting groups of five characters into a 32-bit value and
 * writing that value out big-endian. A 'z' outside a group stands for four zero bytes. A short
 * final group is padded and written with fewer bytes. The arithmetic runs in a checked block, so a
 * group whose value exceeds the uint range throws OverflowException.
 */
using System;
using System.IO;

internal static class Ascii85Codec
{
    /// <summary>
    /// These are 85 to the powers 4 down to 0, indexed by a character's position in its group, so
    /// the first character carries the highest weight.
    /// </summary>
    private static readonly uint[] PowersOf85 = new uint[5]
    {
        52200625U /*0x031FDB31*/,
        614125U,
        7225U,
        85U,
        1U
    };

    public static byte[] Decode(string text)
    {
        if (text == null)
            throw new Exception();
        // The capacity is only an estimate of the output size: every 5 characters give 4 bytes.
        MemoryStream memoryStream = new MemoryStream(text.Length * 4 / 5);
        try
        {
            int count;
            checked
            {
                count = 0;
                uint tuple = 0U;
                int pad;
                for (int index = 0; index < text.Length; ++index)
                {
                    char ch = text[index];
                    // 'z' is only a shorthand at a group boundary; inside a group it fails the
                    // range check below and throws.
                    if ((int) ch == 122 && count == 0)
                    {
                        WriteTuple((Stream) memoryStream, tuple, 0);
                    }
                    else
                    {
                        // Only '!' (33) to 'u' (117) are accepted, so whitespace and line breaks
                        // also throw.
                        if ((int) ch < 33 || (int) ch > 117)
                            throw new Exception();
                        tuple += (uint) ((long) Ascii85Codec.PowersOf85[count] * ((int) ch - 33));
                        ++count;
                        if (count == 5)
                        {
                            WriteTuple((Stream) memoryStream, tuple, 0);
                            count = 0;
                            tuple = 0U;
                        }
                    }
                }
                // A single leftover character cannot encode a byte, so it is rejected.
                if (count == 1)
                    throw new Exception();
                if (count > 1)
                {
                    // The missing positions are padded with the top digit 84 ('u'). Then 5 - count
                    // bytes are skipped, so 3 leftover characters give skip 2 and 2 bytes written.
                    for (pad = count; pad < 5; ++pad)
                        tuple += 84U * Ascii85Codec.PowersOf85[pad];
                    WriteTuple((Stream) memoryStream, tuple, 5 - count);
                }
                return memoryStream.ToArray();
            }
        }
        finally
        {
            memoryStream.Dispose();
        }
    }

    private static void WriteTuple(Stream stream, uint tuple, int skip)
    {
        // Writes the bytes most significant first. skip 3, 2, 1 or 0 writes 1, 2, 3 or 4 bytes.
        stream.WriteByte((byte) (tuple >> 24));
        if (skip == 3)
            return;
        stream.WriteByte((byte) (tuple >> 16));
        if (skip == 2)
            return;
        stream.WriteByte((byte) (tuple >> 8));
        if (skip == 1)
            return;
        stream.WriteByte((byte) tuple);
    }
}
