using System;
using System.Security.Cryptography;

/// <summary>
/// Kulcsképzés jelszóból (PBKDF2, HMAC-SHA1, RFC 2898) teljesen felügyelt kóddal, a rendszer
/// kriptográfiai szolgáltatása nélkül: a FallbackKeyDerivation ezt használja, ha az Rfc2898DeriveBytes
/// nem működik. Ugyanazt a bájtsort adja, mint az Rfc2898DeriveBytes (SHA1); a GetBytes hívások folytatják egymást.
/// </summary>
internal sealed class ManagedKeyDerivation : DeriveBytes
{
    private readonly byte[] key;
    private readonly byte[] salt;
    private readonly int iterations;
    private uint blockIndex;
    private byte[] block = new byte[0];
    private int blockOffset;

    public ManagedKeyDerivation(byte[] password, byte[] salt, int iterations)
    {
        if (password == null) throw new ArgumentNullException(nameof(password));
        if (salt == null) throw new ArgumentNullException(nameof(salt));
        if (iterations <= 0) throw new ArgumentOutOfRangeException(nameof(iterations));
        key = password.Length > 64 ? Sha1(password) : (byte[])password.Clone();
        this.salt = (byte[])salt.Clone();
        this.iterations = iterations;
    }

    public override byte[] GetBytes(int count)
    {
        if (count <= 0) throw new ArgumentOutOfRangeException(nameof(count));
        byte[] result = new byte[count];
        int written = 0;
        while (written < count)
        {
            if (blockOffset == block.Length)
            {
                block = NextBlock();
                blockOffset = 0;
            }
            int n = Math.Min(count - written, block.Length - blockOffset);
            Buffer.BlockCopy(block, blockOffset, result, written, n);
            blockOffset += n;
            written += n;
        }
        return result;
    }

    public override void Reset()
    {
        blockIndex = 0;
        block = new byte[0];
        blockOffset = 0;
    }

    // T_i = U_1 ^ ... ^ U_c, U_1 = HMAC(P, S || INT(i)), U_j = HMAC(P, U_{j-1})
    private byte[] NextBlock()
    {
        blockIndex++;
        byte[] first = new byte[salt.Length + 4];
        Buffer.BlockCopy(salt, 0, first, 0, salt.Length);
        first[salt.Length] = (byte)(blockIndex >> 24);
        first[salt.Length + 1] = (byte)(blockIndex >> 16);
        first[salt.Length + 2] = (byte)(blockIndex >> 8);
        first[salt.Length + 3] = (byte)blockIndex;
        byte[] u = Hmac(first);
        byte[] t = (byte[])u.Clone();
        for (int j = 1; j < iterations; j++)
        {
            u = Hmac(u);
            for (int k = 0; k < t.Length; k++)
                t[k] ^= u[k];
        }
        return t;
    }

    private byte[] Hmac(byte[] message)
    {
        byte[] inner = new byte[64 + message.Length];
        byte[] outer = new byte[64 + 20];
        for (int i = 0; i < 64; i++)
        {
            byte k = i < key.Length ? key[i] : (byte)0;
            inner[i] = (byte)(k ^ 0x36);
            outer[i] = (byte)(k ^ 0x5c);
        }
        Buffer.BlockCopy(message, 0, inner, 64, message.Length);
        Buffer.BlockCopy(Sha1(inner), 0, outer, 64, 20);
        return Sha1(outer);
    }

    // SHA-1 (FIPS 180-4)
    private static byte[] Sha1(byte[] data)
    {
        uint h0 = 0x67452301, h1 = 0xEFCDAB89, h2 = 0x98BADCFE, h3 = 0x10325476, h4 = 0xC3D2E1F0;
        long bitLength = (long)data.Length * 8;
        int paddedLength = (data.Length + 9 + 63) / 64 * 64;
        byte[] message = new byte[paddedLength];
        Buffer.BlockCopy(data, 0, message, 0, data.Length);
        message[data.Length] = 0x80;
        for (int i = 0; i < 8; i++)
            message[paddedLength - 1 - i] = (byte)(bitLength >> (8 * i));
        uint[] w = new uint[80];
        for (int chunk = 0; chunk < paddedLength; chunk += 64)
        {
            for (int i = 0; i < 16; i++)
                w[i] = (uint)(message[chunk + 4 * i] << 24 | message[chunk + 4 * i + 1] << 16 | message[chunk + 4 * i + 2] << 8 | message[chunk + 4 * i + 3]);
            for (int i = 16; i < 80; i++)
                w[i] = RotateLeft(w[i - 3] ^ w[i - 8] ^ w[i - 14] ^ w[i - 16], 1);
            uint a = h0, b = h1, c = h2, d = h3, e = h4;
            for (int i = 0; i < 80; i++)
            {
                uint f, k;
                if (i < 20) { f = (b & c) | (~b & d); k = 0x5A827999; }
                else if (i < 40) { f = b ^ c ^ d; k = 0x6ED9EBA1; }
                else if (i < 60) { f = (b & c) | (b & d) | (c & d); k = 0x8F1BBCDC; }
                else { f = b ^ c ^ d; k = 0xCA62C1D6; }
                uint temp = RotateLeft(a, 5) + f + e + k + w[i];
                e = d; d = c; c = RotateLeft(b, 30); b = a; a = temp;
            }
            h0 += a; h1 += b; h2 += c; h3 += d; h4 += e;
        }
        byte[] digest = new byte[20];
        uint[] h = { h0, h1, h2, h3, h4 };
        for (int i = 0; i < 5; i++)
        {
            digest[4 * i] = (byte)(h[i] >> 24);
            digest[4 * i + 1] = (byte)(h[i] >> 16);
            digest[4 * i + 2] = (byte)(h[i] >> 8);
            digest[4 * i + 3] = (byte)h[i];
        }
        return digest;
    }

    private static uint RotateLeft(uint value, int bits) => (value << bits) | (value >> (32 - bits));
}
