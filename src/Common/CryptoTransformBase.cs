/*
 * Gives default implementations for the overloads of ICipherTransform. Each overload reduces to
 * the abstract array-returning Transform or to the parameterless Transform. The overloads that
 * fill a caller's buffer first produce a result array and check that it fits at the offset. Only
 * then do they copy it. The final overloads process the input and then append the parameterless
 * Transform's output directly after it.
 */
using System;

internal abstract partial class CryptoTransformBase : ICipherTransform
{
    protected static readonly byte[] EmptyBuffer = new byte[0];

    public virtual byte[] Transform(byte[] input) => this.Transform(input, 0, ((Array) input).Length);

    public virtual int Transform(byte[] input, byte[] output, int outputOffset) => this.Transform(input, 0, ((Array) input).Length, output, outputOffset);

    /// <summary>
    /// A null result writes nothing and reports 0 bytes. Otherwise the fit is checked before
    /// copying, so on BufferTooSmallException the output buffer is left untouched.
    /// </summary>
    public virtual int Transform(byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
    {
        byte[] array = this.Transform(input, inputOffset, length);
        if (array == null)
            return 0;
        if (outputOffset + ((Array) array).Length > ((Array) output).Length)
            throw new BufferTooSmallException(StringTable.Get(-371554713));
        ((Array) array).CopyTo((Array) output, outputOffset);
        return ((Array) array).Length;
    }

    public virtual byte[] TransformFinal(byte[] input) => this.TransformFinal(input, 0, ((Array) input).Length);

    /// <summary>
    /// Writes whatever the parameterless Transform returns at outputOffset and returns its length.
    /// Unlike the overload above, it has no null check.
    /// </summary>
    public virtual int Transform(byte[] output, int outputOffset)
    {
        byte[] array = this.Transform();
        if (outputOffset + ((Array) array).Length > ((Array) output).Length)
            throw new BufferTooSmallException(StringTable.Get(-371554713));
        ((Array) array).CopyTo((Array) output, outputOffset);
        return ((Array) array).Length;
    }

    public virtual int TransformFinal(byte[] input, byte[] output, int outputOffset) => this.TransformFinal(input, 0, ((Array) input).Length, output, outputOffset);

    /// <summary>
    /// The pending output lands right after the input's bytes. For example, 16 bytes from the first
    /// call followed by 8 from the second gives 24 in total, ending at outputOffset + 24. These
    /// overloads never call the abstract TransformFinal(byte[], int, int).
    /// </summary>
    public virtual int TransformFinal(byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
    {
        int num = this.Transform(input, inputOffset, length, output, outputOffset);
        num += this.Transform(output, outputOffset + num);
        return num;
    }

    public abstract void Transform(bool forEncryption, CompletionCallback callback);

    public abstract int Transform(int length);

    public abstract int TransformFinal(int length);

    public abstract byte[] Transform(byte[] input, int inputOffset, int length);

    public abstract byte[] TransformFinal(byte[] input, int inputOffset, int length);
}
