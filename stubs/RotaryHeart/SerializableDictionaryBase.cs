// Stand-in for Serializable Dictionary (RotaryHeart.Lib.SerializableDictionary): a dictionary Unity can serialise.
using System;
using System.Collections.Generic;

namespace RotaryHeart.Lib.SerializableDictionary
{
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
