namespace Tools
{
    public static class DictionaryExtensions
    {
        /// <summary>Adds the value under a new key; an existing key gets update(key, old value).</summary>
        public static V AddOrUpdate<K, V>(this IDictionary<K, V> dic, K key, V value, Func<K, V, V> update)
        {
            return dic[key] = dic.TryGetValue(key, out V old) ? update(key, old) : value;
        }
    }
}
