/*
 * Tracks jobs keyed by a string guid in two dictionaries: pending items in enqueued and recently
 * finished ones in dequeued. Enqueue adds a guid once, and MakeActive points the active item at a
 * pending entry. SetAnswer marks an entry answered, runs its callback and moves it to dequeued
 * through Dequeue. FlushBuffer trims both dictionaries, oldest by Enqueued time first. Writes lock
 * on the dictionaries themselves, taking enqueued before dequeued when both are needed, while
 * several read checks run without a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galviren.Devices.ServerService;
using Galviren.Properties;
using Tools;

namespace Galviren
{
    [Serializable]
    public class QueuedItem<T>
    {
        public QueuedItem(T item, string guid)
        {
            Item = item;
            Guid = guid;
        }

        public T Item { get; set; }
        public string Guid { get; set; }
        public DateTime Enqueued { get; set; }
        public DateTime? Started { get; set; }
        public DateTime? Finished { get; set; }
        /// <summary>
        /// Counts as finished once either Finished is set or the item is marked answered.
        /// </summary>
        public bool IsFinished { get { return Finished.HasValue || Answered; } }

        public bool Answered { get; set; }

        /// <summary>
        /// The callback receives the item and its Answered flag. SetAnswer passes true, and
        /// JobQueueProcess passes false.
        /// </summary>
        public Action<T, bool> JobStatusAction { get; set; }


    }

    public class QueueWithActiveItem<T>
    {
        /// <summary>
        /// Both limits default to 20. A BufferLengthDequed of 0 turns off the dequeued history
        /// entirely.
        /// </summary>
        public QueueWithActiveItem(int bufferLength = 20, int bufferLengthDequed = 20)
        {
            this.BufferLength = bufferLength;
            this.BufferLengthDequed = bufferLengthDequed;
        }

        private Dictionary<string,QueuedItem<T>> enqueued = new Dictionary<string, QueuedItem<T>>();
        private Dictionary<string,QueuedItem<T>> dequeued = new Dictionary<string, QueuedItem<T>>();

        public int BufferLength;
        public int BufferLengthDequed;

        /// <summary>
        /// Refers to an entry in enqueued. It is cleared when that guid goes through Dequeue or
        /// RemoveItem.
        /// </summary>
        private QueuedItem<T> activeItem;
        public QueuedItem<T> ActiveItem => this.activeItem;

        /// <summary>
        /// Returns a copy made under the lock, so callers can iterate it while the queue changes.
        /// </summary>
        public List<string> EnqueuedGuids
        {
            get
            {
                lock (enqueued)
                {
                    return enqueued.Keys.ToList();
                }
            }
        }
        /// <summary>
        /// Reads the count without taking the lock.
        /// </summary>
        public int QueueLength => this.enqueued.Count();

        public List<string> DenqueuedGuids
        {
            get
            {
                lock (dequeued)
                {
                    return dequeued.Keys.ToList();
                }
            }
        }

        /// <summary>
        /// Returns false and leaves the existing entry untouched when the guid is already pending.
        /// The Enqueued time stamped here decides which entries trimming removes first.
        /// </summary>
        public bool Enqueue(T item, string guid, Action<T, bool> jobStatus = null)
        {
            lock (enqueued)
            {
                if (!enqueued.ContainsKey(guid))
                {
                    enqueued[guid] = new QueuedItem<T>(item, guid){ Enqueued = DateTime.Now, JobStatusAction = jobStatus };
                    return true;
                } 
            }
            return false;
        }

        /// <summary>
        /// Only the first answer for a pending guid sets Finished and Answered and triggers the
        /// callback. Dequeue runs in every case and does nothing for a guid that is no longer
        /// pending.
        /// </summary>
        public void SetAnswer(string guid)
        {
            QueuedItem<T> item = null;
            lock (enqueued)
            {
                if (enqueued.ContainsKey(guid))
                {
                    if (!enqueued[guid].Answered)
                    {
                        item = enqueued[guid];
                        item.Finished = DateTime.Now;
                        item.Answered = true;
                    }
                }
            }
            
            // item is null when the guid is unknown or already answered, so no callback fires. The
            // callback runs after the lock is released.
            item?.JobStatusAction?.Invoke(item.Item, item.Answered);

            Dequeue(guid);
        }


        public bool IsDequeueJob(string guid)
        {
            return this.dequeued.ContainsKey(guid);
        }

        public bool IsEqueueJob(string guid)
        {
            return this.enqueued.ContainsKey(guid);
        }

        /// <summary>
        /// Collects pending, unanswered items that have a callback under the lock, then invokes
        /// them outside it. Each call repeats the callbacks for any item still pending.
        /// </summary>
        public void JobQueueProcess()
        {
            List<QueuedItem<T>> notAnsweredEnqueued;

            lock (enqueued)
            {
                notAnsweredEnqueued = enqueued.Where(x => !x.Value.Answered && !x.Value.Finished.HasValue && x.Value.JobStatusAction != null).Select(i => i.Value).ToList();
            }

            notAnsweredEnqueued.ForEach(i =>
            {
                i.JobStatusAction?.Invoke(i.Item, i.Answered);
            });

        }

        /// <summary>
        /// Throws if the guid is not pending. Otherwise it replaces any previous active item
        /// without changing it.
        /// </summary>
        public void MakeActive(string guid)
        {
            lock (enqueued)
            {
                if (!enqueued.ContainsKey(guid))
                {
                    throw new Exception("Item " + guid + " isn't enqueued.");
                }

                activeItem = this.enqueued[guid];

            }
        }

        /// <summary>
        /// For an unknown guid, GetDequeue gives null, so this throws rather than returning
        /// default(T).
        /// </summary>
        public T GetDequeueItem(string guid)
        {
            return GetDequeue(guid).Item;
        }

        public QueuedItem<T> GetDequeue(string guid)
        {
            if (!dequeued.ContainsKey(guid)) return null;

            QueuedItem<T> requestItem;
            lock (dequeued)
            {
                requestItem = dequeued[guid];
            }

            return requestItem;
        }

        public T GetEnqueueItem(string guid)
        {
            return GetEnqueue(guid).Item;
        }

        /// <summary>
        /// The existence check runs before the lock, and a missing guid yields null.
        /// </summary>
        public QueuedItem<T> GetEnqueue(string guid)
        {
            if (!enqueued.ContainsKey(guid)) return null;

            QueuedItem<T> requestItem;
            lock (enqueued)
            {
                requestItem = enqueued[guid];
            }

            return requestItem;
        }

        /// <summary>
        /// Koncová operace se zpracováním - nemusí být z jakéhokoliv důvodu kompletně zpracována
        /// Požadavek již nemusí existovat : exp. při hromadném kompletním odstranění 
        /// </summary>
        /// <param name="guid"></param>
        public void Dequeue(string guid)
        {
            // The move runs under the enqueued lock with dequeued locked inside it, so the entry
            // is never absent from both dictionaries while another locked reader looks.
            lock (this.enqueued)
            {
                if (enqueued.ContainsKey(guid))
                {
                    if (BufferLengthDequed > 0) // == 0 není bufer
                    {
                        lock (dequeued)
                        {
                            dequeued[guid] = enqueued[guid];
                        }
                    }
                    
                    enqueued.Remove(guid);
                    if (ActiveItem != null && ActiveItem.Guid == guid)
                    {
                        this.activeItem = null;
                    }

                    // Runs while still holding the enqueued lock. The same thread can take that
                    // lock again inside FlushBuffer.
                    FlushBuffer();
                }
            }

         
        }

        private void FlushBuffer()
        {
            if (enqueued.Count > BufferLength)
            {
                lock (enqueued)
                {
                    if (enqueued.Count > BufferLength)
                    {
                        // OrderBy sorts all entries before yielding the first key, so removing
                        // from the dictionary inside the loop does not disturb the enumeration.
                        foreach (var key in enqueued.OrderBy(x => x.Value.Enqueued).Take(enqueued.Count - BufferLength).Select(x=> x.Key))
                        {
                            enqueued.Remove(key);
                        }
                    }
                }
            }

           
            if (BufferLengthDequed > 0)
            {
                // The history is trimmed only after it exceeds twice the limit, and then cut back
                // to the limit. For example, with 20, nothing is removed until 41 entries exist,
                // and then the 21 oldest are removed, leaving 20.
                if (dequeued.Count > BufferLengthDequed * 2)
                {
                    lock (dequeued)
                    {
                        if (dequeued.Count > BufferLengthDequed * 2)
                        {
                            foreach (var key in dequeued.OrderBy(x => x.Value.Enqueued).Take(dequeued.Count - BufferLengthDequed).Select(x=> x.Key))
                            {
                                dequeued.Remove(key);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Nouzové řešení - je snaha aby souběh či chybované operace byly uklizeny.
        /// </summary>
        /// <param name="guid"></param>
        public void RemoveItem(string guid)
        {           
            // Each dictionary is checked, then locked and checked again. The two locks are taken
            // one after the other, never nested.
            if (dequeued.ContainsKey(guid))
            {
                lock (dequeued)
                {
                    if (dequeued.ContainsKey(guid))
                        dequeued.Remove(guid);
                }
            }

            // Prohledat strukturu a remove - může tam být aktuální doposud aktivní item
            if (this.enqueued.ContainsKey(guid))
            {
                lock (this.enqueued)
                {
                    if (this.enqueued.ContainsKey(guid))
                        this.enqueued.Remove(guid);
            
                    // Jen pokud je to skutečně aktuální položka
                    if (this.activeItem != null && this.activeItem.Guid == guid)
                    {
                        this.activeItem = null;
                    }
                }
            }
        }


        #region Events

        public delegate void QueueDoneHandler(object sender, QueueDoneArgs e);
        public class QueueDoneArgs
        {
            public string Guid;
        }

        public event QueueDoneHandler QueueDone;
        /// <summary>
        /// Subscriber exceptions are swallowed. A throwing handler silently stops the handlers
        /// after it.
        /// </summary>
        public void OnQueueDone(object sender, QueueDoneArgs e)
        {
            try
            {
                QueueDone?.Invoke(sender, e);
            }
            catch (Exception)
            {
            }
        }


        #endregion

    }
}
