/*
 * Two-level map keyed by T1 and then by T2; reading the indexer creates an empty inner dictionary
 * on first use, so dict[a][b] = v needs no setup.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>> 
{
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!base.ContainsKey(key))
            {
                base.Add(key, new Dictionary<T2, T3>());
            }
            Dictionary<T2, T3> result;
            TryGetValue(key, out result);
            return result;
        }
    }

    /// <summary>
    /// Uses TryGetValue, so unlike the indexer it never adds an outer entry for a missing key.
    /// </summary>
    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> subdict;
        TryGetValue(key1, out subdict);

        if (subdict == null)
            return false;

        return subdict.ContainsKey(key2); 
    }
}
