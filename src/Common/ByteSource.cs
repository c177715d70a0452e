internal abstract class ByteSource
{
    public abstract byte ReadByte();
}
