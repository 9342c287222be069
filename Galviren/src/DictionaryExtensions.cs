/*
 * Extension helpers over IDictionary: a lookup with a fallback, get-or-add and conditional update
 * under a lock on the dictionary object itself, and removal of every entry a predicate matches
 * under that same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galviren;


    /// <summary>
    /// Extensions
    /// </summary>
    public static class DictionaryExtensions
    {
        #region TryGetValue
    public static T? TryGetValue<K,T>(this IDictionary<K, T> dic, K key, Func<T>? defaultValue=null)
    {
       
        if (!dic.TryGetValue(key, out var value))
        {
            // A missing key with no fallback gives default(T), which is null for reference types
            // and 0 for int; the fallback runs only when the key is missing.
            return defaultValue == null? default(T):defaultValue();
        }
        return value;
    }



    
    public static T TryGetOrAdd<K, T>(this IDictionary<K, T> dic, K key, Func<T> create)
    {
        // The first lookup runs without the lock; only on a miss is the lock taken and the key
        // checked again, so two racing callers of this method do not both run create.
        return TryGetValue(dic, key, () =>
        {
            lock (dic)
            {
                return TryGetValue(dic, key, () =>
                {
                   return dic[key] = create();
                });
            }
        })!;
    }

    public static void TryUpdate<K,T>(this IDictionary<K,T> dic, K key,Func<T, T> update)
    {
        lock (dic)
        {
            // An absent key leaves the dictionary unchanged, and update is never called for it.
            if (dic.ContainsKey(key))
            {
                dic[key] = update(dic[key]);
            }
        }
 
    }
        #endregion

    #region TryRemove
    public static void TryRemove<K, T>(this IDictionary<K, T> dic, Func<KeyValuePair<K, T>, bool> predicte)
    {
        lock (dic)
        {
            // The matching entries are copied to a list first, so removing them does not disturb
            // an enumeration of the live collection.
            IEnumerableExtensions.Iter(dic.Where(predicte).ToList(), k => dic.Remove(k.Key));
        }
    }
    #endregion
    }
