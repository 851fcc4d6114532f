/*
 * JsonUtility.ToJson calls OnBeforeSerialize, which copies the wrapped dictionary into keys and
 * values. FromJson calls OnAfterDeserialize, which rebuilds a dictionary from them by position for
 * ToDictionary. A key repeated in the JSON makes Add throw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// JsonUtility has no dictionaries: a dictionary goes out and comes back as {"keys":[…],"values":[…]}.
[Serializable]
public class Serialization<TKey, TValue> : ISerializationCallbackReceiver
{
    public List<TKey> keys;
    public List<TValue> values;

    private Dictionary<TKey, TValue> _target;

    public Serialization() { }

    public Serialization(Dictionary<TKey, TValue> target)
    {
        _target = target;
    }

    public Dictionary<TKey, TValue> ToDictionary()
    {
        return _target;
    }

    public void OnBeforeSerialize()
    {
        // Reads _target, so only instances built from a dictionary can be serialized.
        keys = new List<TKey>(_target.Keys);
        values = new List<TValue>(_target.Values);
    }

    public void OnAfterDeserialize()
    {
        _target = new Dictionary<TKey, TValue>();
        for (int i = 0; i < keys.Count; i++)
            _target.Add(keys[i], values[i]);
    }
}
