using System;
using System.Collections.Generic;

internal sealed partial class BlockCache
{
    private CacheSlot[] slots;
    private Dictionary<int, CacheSlot> index;
    private volatile bool initialized;
    private CacheKey settings;
    private Dictionary<int, WeakReference> weakBlocks;
    private object weakLock;
    private int weakLimit;
    private object[] keepAlive;
    private int keepAliveIndex;
    private readonly object syncRoot = new object();

    public BlockCache(CacheKey settings)
    {
        this.settings = settings;
    }

    private void EnsureInitialized()
    {
        if (initialized)
        {
            return;
        }
        lock (syncRoot)
        {
            if (initialized)
            {
                return;
            }
            slots = new CacheSlot[settings.SlotCount()];
            for (int i = 0; i < settings.SlotCount(); i++)
            {
                slots[i] = new CacheSlot();
            }
            index = new Dictionary<int, CacheSlot>();
            weakBlocks = new Dictionary<int, WeakReference>();
            weakLock = new object();
            weakLimit = settings.WeakCapacity();
            keepAlive = new object[settings.KeepAliveCount()];
            initialized = true;
        }
    }

    public void Put(CacheSlot source)
    {
        EnsureInitialized();
        lock (syncRoot)
        {
            CacheSlot slot;
            if (index.TryGetValue(source.Id, out slot) && slot != null)
            {
                slot.LastUsed = source.LastUsed;
                return;
            }
            int oldest = 0;
            DateTime oldestTime = slots[0].LastUsed;
            for (int i = 1; i < settings.SlotCount(); i++)
            {
                if (slots[i].LastUsed < oldestTime)
                {
                    oldest = i;
                    oldestTime = slots[i].LastUsed;
                }
            }
            slot = slots[oldest];
            if (slot.Data == null)
            {
                slot.Data = new byte[settings.BlockSize()];
            }
            else
            {
                index[slot.Id] = null;
            }
            CopySlot(source, slot);
            index[slot.Id] = slot;
            if (index.Count > settings.SlotCount() * 2)
            {
                PurgeEmpty();
            }
        }
    }

    private void PurgeEmpty()
    {
        Dictionary<int, CacheSlot> entries = index;
        List<int> emptyKeys = new List<int>();
        foreach (KeyValuePair<int, CacheSlot> entry in entries)
        {
            if (entry.Value == null)
            {
                emptyKeys.Add(entry.Key);
            }
        }
        foreach (int key in emptyKeys)
        {
            entries.Remove(key);
        }
    }

    public bool TryGetSlot(int id, ref CacheSlot target)
    {
        if (!initialized)
        {
            return false;
        }
        lock (syncRoot)
        {
            CacheSlot slot;
            if (index.TryGetValue(id, out slot) && slot != null)
            {
                CopySlot(slot, target);
                return true;
            }
        }
        return false;
    }

    private void CopySlot(CacheSlot source, CacheSlot target)
    {
        source.LastUsed = DateTime.UtcNow;
        target.Id = source.Id;
        target.Size = source.Size;
        target.LastUsed = source.LastUsed;
        Buffer.BlockCopy(source.Data, 0, target.Data, 0, settings.BlockSize());
    }

    private void KeepAlive(object block)
    {
        for (int i = 0; i < keepAlive.Length; i++)
        {
            if (keepAlive[i] == block)
            {
                return;
            }
        }
        keepAlive[keepAliveIndex] = block;
        keepAliveIndex++;
        if (keepAliveIndex == keepAlive.Length)
        {
            keepAliveIndex = 0;
        }
    }

    private void CompactWeakEntries()
    {
        if (weakBlocks.Count >= weakLimit)
        {
            Dictionary<int, WeakReference> alive = new Dictionary<int, WeakReference>();
            foreach (KeyValuePair<int, WeakReference> entry in weakBlocks)
            {
                if (entry.Value.IsAlive)
                {
                    alive.Add(entry.Key, entry.Value);
                }
            }
            weakBlocks = alive;
            weakLimit = Math.Max(alive.Count * 2, 10);
        }
    }

    public void PutBytes(int id, byte[] data, int offset, int count, bool complete)
    {
        EnsureInitialized();
        lock (weakLock)
        {
            WeakReference reference;
            CachedBlock block = null;
            if (weakBlocks.TryGetValue(id, out reference))
            {
                block = reference.Target as CachedBlock;
            }
            if (block != null)
            {
                if (block.Data.Length < count)
                {
                    block.Assign(data, offset, count, complete);
                }
            }
            else
            {
                CompactWeakEntries();
                block = new CachedBlock(data, offset, count, complete);
                weakBlocks[id] = new WeakReference(block);
            }
            KeepAlive(block);
        }
    }

    public bool TryGetBytes(int id, byte[] buffer, int offset, int count, out int read)
    {
        read = 0;
        if (!initialized)
        {
            return false;
        }
        lock (weakLock)
        {
            WeakReference reference;
            if (!weakBlocks.TryGetValue(id, out reference))
            {
                return false;
            }
            CachedBlock block = reference.Target as CachedBlock;
            if (block == null)
            {
                return false;
            }
            int available = block.Data.Length;
            read = count;
            if (available < count)
            {
                if (!block.Complete)
                {
                    return false;
                }
                read = available;
            }
            Buffer.BlockCopy(block.Data, 0, buffer, offset, read);
            KeepAlive(block);
            return true;
        }
    }

    private sealed partial class CachedBlock
    {
        public byte[] Data;
        public bool Complete;

        public CachedBlock()
        {
        }

        public CachedBlock(byte[] data, int offset, int count, bool complete)
        {
            Assign(data, offset, count, complete);
        }
    }
}
