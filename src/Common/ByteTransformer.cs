using System.Security.Cryptography;

/// <summary>Bájtok titkosítása AES-sel (CBC): a kimenet a 16 bájtos kezdővektor és a titkosított bájtok</summary>
internal static class ByteTransformer {
    /// <summary>
    /// A bájtok titkosítva; a kulcs a megadott kulcs és a kiegészítő kulcsbájtok (ha vannak) SHA-256 kivonata.
    /// A levezetett kulcsot a művelet után törli.
    /// </summary>
    public static byte[] byi(byte[] data, byte[] key, global::System.Func<byte[]> extraKey) {
        byte[] extra = extraKey == null ? null : extraKey();
        byte[] material = new byte[key.Length + (extra == null ? 0 : extra.Length)];
        key.CopyTo(material, 0);
        if (extra != null) {
            extra.CopyTo(material, key.Length);
        }

        byte[] aesKey = SHA256.HashData(material);
        try {
            using (Aes aes = Aes.Create()) {
                aes.Key = aesKey;
                byte[] iv = RandomNumberGenerator.GetBytes(16);
                byte[] cipher = aes.EncryptCbc(data, iv);
                byte[] result = new byte[iv.Length + cipher.Length];
                iv.CopyTo(result, 0);
                cipher.CopyTo(result, iv.Length);
                return result;
            }
        } finally {
            global::System.Array.Clear(material, 0, material.Length);
            global::System.Array.Clear(aesKey, 0, aesKey.Length);
        }
    }
}
