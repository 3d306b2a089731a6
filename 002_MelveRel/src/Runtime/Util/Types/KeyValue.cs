using System.Collections.Generic;

namespace MelveRel.Runtime.Util.Types
{
    /// <summary>
    /// Two-way map: each key has one value and each value one key.
    /// </summary>
    public class KeyValue<K, V>
    {
        private readonly Dictionary<K, V> _key2Value = new Dictionary<K, V>();
        private readonly Dictionary<V, K> _value2Key = new Dictionary<V, K>();

        public IEnumerable<K> Keys => _key2Value.Keys;

        public void Add(K key, V value)
        {
            _key2Value.Add(key, value);
            _value2Key.Add(value, key);
        }

        public V Key2Value(K key)
        {
            return _key2Value[key];
        }

        public K Value2Key(V value)
        {
            return _value2Key[value];
        }
    }
}
