/*
 * Maps each key to one shared BlockCache, creating the map lazily and each entry on first request
 * under a single lock.
 */
using System;
using System.Collections.Generic;

internal sealed class ItemCache
{
    private readonly object syncRoot = new object();
    private Dictionary<CacheKey, BlockCache> lookup = null;

    public ItemCache()
    {
    }

    #region Internal Methods

    internal BlockCache GetOrAdd(CacheKey proposedKey)
    {
        if (proposedKey == null) throw new ArgumentNullException();
        lock (this.syncRoot)
        {
            if (this.lookup == null)
                this.lookup = new Dictionary<CacheKey, BlockCache>();
            BlockCache entry;
            // Key equality follows CacheKey's Equals and GetHashCode, so equal keys share the
            // entry built for the first.
            if (!this.lookup.TryGetValue(proposedKey, out entry))
            {
                entry = new BlockCache(proposedKey);
                this.lookup[proposedKey] = entry;
            }
            return entry;
        }
    }

    #endregion

}
