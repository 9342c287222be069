/*
 * Holds one client's key–value items in a concurrent dictionary and casts each stored object back
 * to the type the caller requests.
 */
using System.Collections.Concurrent;

namespace Galviren.Core
{
    public class Session
    {
        public readonly string SessionId;
        private ConcurrentDictionary<string, object> sessionItems = new ConcurrentDictionary<string, object>();

        public Session(string sessionId)
        {
            SessionId = sessionId;
        }

        public T GetItem<T>(string key, T defaultValue)
        {
            // A missing key returns defaultValue without storing it. A value stored under another
            // type makes the cast throw InvalidCastException.
            return sessionItems.ContainsKey(key) ? (T)sessionItems[key] : defaultValue;
        }

        public T GetItem<T>(string key, System.Func<T> getInitValue)
        {
            // The result is cast to T, so a value stored earlier under another type throws
            // InvalidCastException.
            return ((T)sessionItems.TryGetOrAdd(key, () => (object)getInitValue()));
        }

        public void SetItem<T>(string key, T value)
        {
            // Overwrites without condition. Null can be stored, and ContainsKeyNotNull tells it
            // apart from a real value.
            sessionItems[key] = value;
        }

        public void RemoveItem(string key)
        {
            // Removing an absent key does nothing.
            sessionItems.TryRemove(key, out _);
        }

        public bool ContainsKey(string key)
        {
            return sessionItems.ContainsKey(key);
        }

        public bool ContainsKeyNotNull(string key)
        {
            return sessionItems.ContainsKey(key) && sessionItems[key] != null;
        }
    }
}
