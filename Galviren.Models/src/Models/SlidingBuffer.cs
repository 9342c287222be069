/*
 * Keeps the most recent id-value pairs, up to a fixed count, and drops the oldest when a new one
 * arrives at capacity. Every member locks one shared object, so adds, lookups, removals and
 * enumeration don't interleave. Lookups scan from oldest to newest and return the first match.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Galviren.Models
{
    public class SlidingBuffer<T> : IEnumerable<(string,T)>
    {
        private readonly Queue<(string, T)> _queue;
        private readonly int _maxCount;
        private readonly object _lock = new object();
        
        public SlidingBuffer(int maxCount)
        {
            _maxCount = maxCount;
            _queue = new Queue<(string, T)>(maxCount);
        }

        public void Add(string id, T item)
        {
            lock (_lock)
            {
                // At capacity the oldest entry goes first: with maxCount 3 holding a,b,c, adding d
                // leaves b,c,d. Ids aren't checked, so duplicates can coexist.
                if (_queue.Count == _maxCount)
                {
                    _queue.Dequeue(); // remove oldest
                }
                _queue.Enqueue((id, item));
            }
        }

        public T FindById(string id)
        {
            lock (_lock)
            {
                foreach (var item in _queue)
                {
                    // An entry stored with a null id never matches, even for a null search id;
                    // among duplicate ids the oldest wins.
                    if (item.Item1?.Equals(id) ?? false)
                    {
                        return item.Item2;
                    }
                }
            }
            // A stored default value returns the same result, so a miss can't be told apart from
            // it.
            return default(T);
        }
        
        public bool RemoveById(string id)
        {
            lock (_lock)
            {
                bool found = false;
                // Draining into a second queue and back keeps the survivors in order, and removes
                // every entry with the id, not only the first.
                var newQueue = new Queue<(string, T)>(_queue.Count);

                while (_queue.Count > 0)
                {
                    var item = _queue.Dequeue();
                    if (item.Item1?.Equals(id) ?? false)
                    {
                        found = true;
                    }
                    else
                    {
                        newQueue.Enqueue(item);
                    }
                }

                // restore original with filtered items
                while (newQueue.Count > 0)
                {
                    _queue.Enqueue(newQueue.Dequeue());
                }

                return found;
            }
        }
        public IEnumerator<(string,T)> GetEnumerator()
        {
            lock (_lock)
            {
                // The copy is made under the lock, so callers can enumerate while other threads
                // add or remove.
                return new List<(string,T)>(_queue).GetEnumerator(); // snapshot
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        
        public T Find(Func<T, bool> predicate)
        {
            lock (_lock)
            {
                foreach (var item in _queue)
                {
                    // The predicate runs while the lock is held, so a slow predicate holds up
                    // every other member.
                    if (predicate(item.Item2))
                    {
                        return item.Item2;
                    }
                }
            }
            return default(T);
        }

    }
}
