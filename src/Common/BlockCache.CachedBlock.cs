using System;

internal sealed partial class BlockCache
{
    private sealed partial class CachedBlock
    {
        /// <summary>A blokk adata: a megadott rész másolata</summary>
        public void Assign(byte[] data, int offset, int count, bool complete)
        {
            Data = new byte[count];
            Buffer.BlockCopy(data, offset, Data, 0, count);
            Complete = complete;
        }
    }
}
