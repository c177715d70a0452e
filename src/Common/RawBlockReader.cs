using System;
using System.Numerics;
using System.Security.Cryptography;

/// <summary>
/// Nyers RSA-blokk visszafejtése a titkos kulccsal, kitöltés nélkül (ezt a PaddedReader veszi le):
/// a HeaderLength (a modulus hossza) bájtos blokkból a PayloadLength = HeaderLength - 1 bájtos,
/// balról nullákkal kiegészített nagy-endián eredmény. Ha véletlenszám-forrást kap, vakítással számol.
/// </summary>
internal sealed class RawBlockReader : IBlockReader, IDisposable
{
    private BigInteger modulus;
    private BigInteger exponent;
    private BigInteger privateExponent;
    private readonly bool hasPrivateKey;
    private readonly int modulusLength;

    /// <summary>A kulcs: a modulus, a nyilvános és (visszafejtéshez) a titkos kitevő</summary>
    public RawBlockReader(RSAParameters key)
    {
        if (key.Modulus == null || key.Exponent == null)
            throw new ArgumentNullException(nameof(key));
        modulusLength = key.Modulus.Length;
        modulus = new BigInteger(key.Modulus, true, true);
        exponent = new BigInteger(key.Exponent, true, true);
        hasPrivateKey = key.D != null;
        if (hasPrivateKey)
            privateExponent = new BigInteger(key.D, true, true);
    }

    /// <summary>Nem tud visszafejteni: nincs titkos kulcsa (vagy már lezárták)</summary>
    public bool IsUnsupported() => !hasPrivateKey || modulus.IsZero;

    public int HeaderLength => modulusLength;

    public int PayloadLength => modulusLength - 1;

    public int ReadPayload(byte[] input, int offset, int length, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        if (IsUnsupported())
            throw new NotSupportedException();
        if (length > modulusLength)
            throw new ArgumentOutOfRangeException(nameof(length));
        BigInteger value = new BigInteger(new ReadOnlySpan<byte>(input, offset, length), true, true);
        if (value >= modulus)
            throw new CryptographicException();
        BigInteger result;
        if (random == null)
        {
            result = BigInteger.ModPow(value, privateExponent, modulus);
        }
        else
        {
            // vakítás: (c * r^e)^d * r^-1 = c^d (mod n)
            BigInteger blind = RandomBelowModulus(random);
            BigInteger blinded = value * BigInteger.ModPow(blind, exponent, modulus) % modulus;
            result = BigInteger.ModPow(blinded, privateExponent, modulus) * Inverse(blind) % modulus;
        }
        byte[] bytes = result.ToByteArray(true, true);
        if (bytes.Length > PayloadLength)
            throw new CryptographicException();
        int padding = PayloadLength - bytes.Length;
        Array.Clear(output, outputOffset, padding);
        Buffer.BlockCopy(bytes, 0, output, outputOffset + padding, bytes.Length);
        return PayloadLength;
    }

    private BigInteger RandomBelowModulus(RandomNumberGenerator random)
    {
        byte[] bytes = new byte[modulusLength];
        while (true)
        {
            random.GetBytes(bytes);
            BigInteger value = new BigInteger(bytes, true, true) % modulus;
            if (value > 1 && BigInteger.GreatestCommonDivisor(value, modulus).IsOne)
                return value;
        }
    }

    private BigInteger Inverse(BigInteger value)
    {
        BigInteger r0 = modulus, r1 = value, t0 = 0, t1 = 1;
        while (!r1.IsZero)
        {
            BigInteger q = r0 / r1;
            (r0, r1) = (r1, r0 - q * r1);
            (t0, t1) = (t1, t0 - q * t1);
        }
        return t0 < 0 ? t0 + modulus : t0;
    }

    /// <summary>A kulcs törlése</summary>
    public void Dispose()
    {
        modulus = BigInteger.Zero;
        exponent = BigInteger.Zero;
        privateExponent = BigInteger.Zero;
    }
}
