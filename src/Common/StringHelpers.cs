/*
 * Turns strings into transformed bytes and wipes string contents from memory. CreateDocument wraps
 * the bytes from PayloadReader in an EncodedDocument. TransformString passes UTF-8 bytes to
 * ByteTransformer, together with a key from TransformKeyProvider and a callback that loads
 * resource bytes. ScrubString overwrites a string's characters in place.
 */
using System.Runtime.InteropServices;

internal static class StringHelpers {
    public static EncodedDocument CreateDocument(string text) {
        byte[] data = PayloadReader.cxk(text);
        // A null from the reader gives a null document rather than an empty one.
        if (data == null) {
            return null;
        }

        return new EncodedDocument() {
            ctu = new EncodedPayload() {
                aql = data,
                aqm = true,
                aqn = true
            }
        };
    }

    public static byte[] TransformString(string text) {
        if (text == null) {
            return null;
        }

        // Empty input returns a new empty array without calling the transformer.
        if (text.Length == 0) {
            return new byte[0];
        }

        byte[] plain = global::System.Text.Encoding.UTF8.GetBytes(text);
        byte[] result = ByteTransformer.byi(plain, TransformKeyProvider.wu(), new global::System.Func<byte[]>(ReadKeyBytes));
        // The intermediate UTF-8 copy is zeroed once the result exists.
        global::System.Array.Clear(plain, 0, plain.Length);
        return result;
    }

    public static void ScrubString(string text) {
        // Interned strings are skipped, because one instance is shared by every use of that
        // literal.
        if (string.IsInterned(text) != null) {
            return;
        }

        int offset;
        global::System.IntPtr address;
        GCHandle handle;
        handle = new GCHandle();
        try {
            handle = GCHandle.Alloc(text, GCHandleType.Pinned);
            address = handle.AddrOfPinnedObject();
            bool is32Bit = global::System.IntPtr.Size == 4;
            // Each char is two bytes. Whole pointer-sized words are cleared first, then the tail
            // two bytes at a time; for five chars on 64-bit that is ten bytes, one 8-byte write,
            // then one 2-byte write at offset 8.
            int byteCount = text.Length * 2;
            offset = 0;
            int wordCount = byteCount / global::System.IntPtr.Size;
            for (int i = 0; i < wordCount; i++) {
                if (is32Bit) {
                    Marshal.WriteInt32(address, offset, 0);
                } else {
                    Marshal.WriteInt64(address, offset, 0L);
                }

                offset += global::System.IntPtr.Size;
            }

            for (; offset < byteCount; offset += 2) {
                Marshal.WriteInt16(address, offset, 0);
            }

            handle.Free();
        } catch (global::System.Exception) {
            if (handle.IsAllocated) {
                handle.Free();
            }
        }
    }

    /// <summary>
    /// Supplies key bytes to ByteTransformer on demand, read through ResourceLoader.
    /// </summary>
    private static byte[] ReadKeyBytes() {
        return (byte[])ResourceLoader.wd().ys(ResourceLoader.wf(), "XKAWBV5^Jq", null);
    }
}
