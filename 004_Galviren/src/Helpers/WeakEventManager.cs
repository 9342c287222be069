using System;
using System.Collections.Generic;

namespace Galviren.Helpers
{
    public class WeakEventManager<TSender, TEventArgs> where TEventArgs : EventArgs
    {
        private readonly List<WeakReference<EventHandler<TEventArgs>>> _handlers =
                           new List<WeakReference<EventHandler<TEventArgs>>>();

        public void AddHandler(EventHandler<TEventArgs> handler)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));

            lock (_handlers)
            {
                _handlers.Add(new WeakReference<EventHandler<TEventArgs>>(handler));
            }
        }

        public void RemoveHandler(EventHandler<TEventArgs> handler)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));

            lock (_handlers)
            {
                _handlers.RemoveAll(wr => !wr.TryGetTarget(out var target) || target == handler);
            }
        }

        public void RaiseEvent(TSender sender, TEventArgs args)
        {
            var validHandlers = new List<EventHandler<TEventArgs>>();

            // Collect all valid handlers and remove dead references
            lock (_handlers)
            {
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
                handler?.Invoke(sender, args);
            }
        }
        public void RaiseEventAsync(TSender sender, TEventArgs args)
        {
            GlobalGalviren.RunTask(() => RaiseEvent(sender, args));
        }
    }
}
