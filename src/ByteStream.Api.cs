namespace Fokonyv
{
    internal abstract partial class ByteStream
    {
        /// <summary>Legfeljebb count bájt olvasása a buffer offset helyére; a beolvasott bájtok száma (0: vége)</summary>
        public abstract int Read(byte[] buffer, int offset, int count);

        /// <summary>count bájt írása a buffer offset helyéről</summary>
        public abstract void Write(byte[] buffer, int offset, int count);
    }
}
