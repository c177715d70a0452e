/// <summary>A kimeneti puffer nem fér el az átalakítás eredménye</summary>
internal sealed class BufferTooSmallException : BaseException
{
    public BufferTooSmallException(string message) : base(message)
    {
    }
}
