using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    /// <summary>
    /// Reading an unknown outer key adds an empty inner dictionary, so plain lookups grow the map.
    /// </summary>
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!ContainsKey(key))
            {
                // the inner dictionary is generated on demand
                Add(key, new Dictionary<T2, T3>());
            }
            Dictionary<T2, T3> ret;
            TryGetValue(key, out ret);
            return ret;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        // Unlike the indexer, this two-key check never creates entries.
        Dictionary<T2, T3> ret;
        TryGetValue(key1, out ret);
        if (ret == null)
        {
            return false;
        }
        return ret.ContainsKey(key2);
    }
}
