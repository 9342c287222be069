/*
 * A thin static facade over the current client's Session. Each call resolves
 * ClientSessionManagement.Session again, so values go to whichever session the current id selects,
 * and a session is started on first use.
 */
using System;

namespace Galviren.Core
{
    public class ClientStorage
    {
        public static T GetItemOrDefault<T>(string key, T defaultValue = default)
        {
            // The default is wrapped in a factory so it goes through the same get-or-init path
            // that GetItem uses.
            return ClientSessionManagement.Session.GetItem(key, () => defaultValue);
        }

        public static T GetItem<T>(string key, Func<T> getInitValue)
        {
            return ClientSessionManagement.Session.GetItem(key, getInitValue);
        }

        public static void SetItem<T>(string key, T value)
        {
            ClientSessionManagement.Session.SetItem(key, value);
        }

        public static void RemoveItem(string key)
        {
            ClientSessionManagement.Session.RemoveItem(key);
        }

        public static bool IsSet(string key)
        {
            // Returns false both for a key that is absent and for a key stored with a null value.
            return ClientSessionManagement.Session.ContainsKeyNotNull(key);
        }
    }
}
