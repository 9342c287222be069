/*
 * Stores event handlers as weak references and uses a ConditionalWeakTable keyed by each handler's
 * target to keep the delegate reachable for exactly that target's lifetime. Handlers for static
 * methods have no target and are kept in a strong list until they are removed. RaiseEvent prunes
 * dead entries and copies live ones under a lock, then invokes the copies outside it.
 * RaiseEventAsync schedules that same work through GlobalGalviren.RunTask.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Galviren.Helpers
{
    public class WeakEventManager<TSender, TEventArgs> where TEventArgs : EventArgs
    {
        /// <summary>
        /// A delegate is a separate object from its target. A lone weak reference to a new delegate
        /// could be collected almost at once, which is why the _keepAlive table is needed.
        /// </summary>
        private readonly List<WeakReference<EventHandler<TEventArgs>>> _handlers =
                           new List<WeakReference<EventHandler<TEventArgs>>>();

        // Keeps each delegate alive for as long as its target object lives
        private readonly ConditionalWeakTable<object, List<EventHandler<TEventArgs>>> _keepAlive =
                           new ConditionalWeakTable<object, List<EventHandler<TEventArgs>>>();
        private readonly List<EventHandler<TEventArgs>> _staticHandlers = new List<EventHandler<TEventArgs>>();

        public void AddHandler(EventHandler<TEventArgs> handler)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));

            lock (_handlers)
            {
                _handlers.Add(new WeakReference<EventHandler<TEventArgs>>(handler));
                // Once the target is collected, its table entry and the delegates in it become
                // collectible too. The matching weak references then die and are pruned on the
                // next RaiseEvent.
                if (handler.Target != null) _keepAlive.GetOrCreateValue(handler.Target).Add(handler);
                else _staticHandlers.Add(handler);
            }
        }

        public void RemoveHandler(EventHandler<TEventArgs> handler)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));

            lock (_handlers)
            {
                // Delegate equality compares both target and method, so every copy of the handler
                // is removed, along with any dead references found along the way.
                _handlers.RemoveAll(wr => !wr.TryGetTarget(out var target) || target == handler);
                if (handler.Target == null) _staticHandlers.RemoveAll(h => h == handler);
                else if (_keepAlive.TryGetValue(handler.Target, out var kept)) kept.RemoveAll(h => h == handler);
            }
        }

        public void RaiseEvent(TSender sender, TEventArgs args)
        {
            var validHandlers = new List<EventHandler<TEventArgs>>();

            // Collect all valid handlers and remove dead references
            lock (_handlers)
            {
                // Live handlers are copied into a snapshot while pruning, so adds or removes made
                // during invocation do not affect this raise.
                _handlers.RemoveAll(wr =>
                {
                    if (wr.TryGetTarget(out var handler))
                    {
                        validHandlers.Add(handler);
                        return false; // Keep valid handlers
                    }
                    return true; // Remove dead references
                });
            }

            // Invoke handlers outside lock to allow reentrancy
            foreach (var handler in validHandlers)
            {
                // Handlers run in turn on the calling thread. The first exception stops the loop
                // and propagates to the caller.
                handler?.Invoke(sender, args);
            }
        }
        public void RaiseEventAsync(TSender sender, TEventArgs args)
        {
            // This returns as soon as the work is handed to RunTask. Any handler exception
            // surfaces inside that task, not here.
            GlobalGalviren.RunTask(() => RaiseEvent(sender, args));
        }
    }
}
