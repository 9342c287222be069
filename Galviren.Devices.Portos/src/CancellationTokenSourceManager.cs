/*
 * Hands out cancellation token sources, drops each from its list once cancelled, and on disposal
 * cancels and disposes every source still held. One lock guards the list, and the disposing flag
 * stops callbacks that fire during disposal from changing the list while it is being looped over.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Galviren.Devices.Portos
{
    class CancellationTokenSourceManager : IDisposable
    {
        ~CancellationTokenSourceManager()
        {
            Dispose(false);
        }

        internal CancellationToken GetNewToken()
        {
            return GetNew().Token;
        }

        public CancellationTokenSource GetNew() => Add(new CancellationTokenSource());

        public CancellationTokenSource Add(CancellationTokenSource cts)
        {
            if (_disposed) throw new ObjectDisposedException(nameof(CancellationTokenSourceManager));

            lock (_lock)
            {
                _cancellationSources.Add(cts);

                // Cancelling the source runs this callback, which removes it from the list; a
                // source that is already cancelled runs it at once.
                cts.Token.Register(() => Remove(cts));

                return cts;
            }
        }

        public void Remove(CancellationTokenSource cts)
        {
            // Cancel inside Dispose calls back here on the same thread, where the lock is
            // reentrant, so removing now would break the foreach.
            if (_disposing) return;

            lock(_lock)
                _cancellationSources.Remove(cts);
        }

        readonly List<CancellationTokenSource> _cancellationSources
                         = new List<CancellationTokenSource>();

        readonly object _lock
                         = new object();

        bool _disposed;
        bool _disposing;

        private void Dispose(bool disposing)
        {
            if (!_disposed && disposing)
            {
                lock (_lock) 
                {
                    _disposing = true;

                    foreach (var cts in _cancellationSources)
                    {
                        // A source the caller already disposed throws here, and is skipped.
                        try { cts?.Cancel(); } catch (ObjectDisposedException) { }
                        cts?.Dispose();
                    }

                    _cancellationSources.Clear();

                    _disposing = false;
                    _disposed = true;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
