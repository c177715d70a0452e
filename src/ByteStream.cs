/*
 * Abstract byte stream whose disposal runs through Close into the overridable Dispose2 hook, and
 * whose single-byte reads and writes go through one-byte buffers on Read and Write.
 */
using System;

namespace Fokonyv
{
    internal abstract partial class ByteStream : IDisposable
    {
        public virtual void Close()
        {
            Dispose2(true);
            GC.SuppressFinalize(this);
        }
        public void Dispose()
        {
            this.Close();
        }
        protected virtual void Dispose2(bool b) { }

        #region Api

        public abstract bool CanWrite();
        public abstract void SetLength(long p0);
        public abstract long Seek(long p0, int p1);
        /// <summary>
        /// Returns -1 when Read yields zero bytes; otherwise returns the byte widened to 0 through
        /// 255.
        /// </summary>
        public virtual int ReadByte()
        {
            byte[] _b = new byte[1];
            if (Read(_b, 0, 1) == 0)
                return -1;

            return _b[0];
        }
        public virtual void WriteByte(byte b)
        {
            var _b = new byte[1] { b };
            Write(_b, 0, 1);
        }
        public abstract void SetPosition(long p0);
        #endregion
    }
}
