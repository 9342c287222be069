/*
 * Exposes session lookup, start and removal as static calls that forward to one shared provider
 * instance. The provider is built lazily on first use from the type registered through
 * RegisterSessionProvider, and registering a new type discards the current instance. If no type is
 * registered, or building the registered one fails, a built-in in-memory dictionary provider is
 * used instead.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Tools;

namespace Galviren.Core
{
    public class Sessions
    { 
        /// <summary>
        /// Volatile so the unlocked first check in the getter sees an instance that was fully
        /// written under the lock.
        /// </summary>
        static volatile ISessionsProvider _sessionsProvider = null;

        static readonly object initLock = new Object();

        protected static ISessionsProvider SessionProvider
        {
            get
            {
                if (_sessionsProvider == null)
                {
                    lock (initLock)
                    {
                        // Checked again inside the lock because another thread may have built the
                        // provider while this one was waiting.
                        if (_sessionsProvider == null)
                        {
                            try
                            {
                                if (sessionProviderType != null)
                                    _sessionsProvider = (ISessionsProvider) Activator.CreateInstance(sessionProviderType);
                            }
                            catch
                            {

                            }
                            finally
                            {
                                // Runs for all three failure cases: no registered type,
                                // CreateInstance throwing, or the created object failing the cast,
                                // which the empty catch also absorbs.
                                if (_sessionsProvider == null)
                                    _sessionsProvider = new SarCoreSessionProvider();
                            }

                        }
                    }
                }

                return _sessionsProvider;
            }
        }

        static Type sessionProviderType = null;

        public static void RegisterSessionProvider(Type providerType)
        {
            lock (initLock)
            {
                sessionProviderType = providerType;
                // Clearing the instance makes the next access build one from the new type;
                // sessions held by the dropped provider are no longer reachable through these
                // methods.
                _sessionsProvider = null;
            }
        }

        public static Session GetSession(string sessionId)
        {
            return SessionProvider?.GetSession(sessionId);
        }

        public static Session StartSession(String sessionId)
        {
            // A blank ID is rejected before the provider is created or called.
            if (String.IsNullOrWhiteSpace(sessionId))
                throw new Exception("Session ID cannot be empty.");

            return SessionProvider?.StartSession(sessionId);
        }

        public static string GetSessionId()
        {
            return SessionProvider?.GetSessionId();
        }

        public static void SetSessionId(string sessionId)
        {
            SessionProvider?.SetSessionId(sessionId);
        }

        public static void RemoveSession(String sessionId)
        {
            SessionProvider?.RemoveSession(sessionId);
        }

        class SarCoreSessionProvider : ISessionsProvider
        { 
            /// <summary>
            /// A plain dictionary with no lock of its own; every access locks on it so concurrent
            /// starts and removals on this store are coordinated.
            /// </summary>
            IDictionary<String, Session> sessions = new Dictionary<string, Session>();

            public Session GetSession(string sessionId)
            {
                lock (sessions)
                {
                    // A null ID becomes an empty string because Dictionary throws on null keys.
                    return sessions.TryGetValue(sessionId ?? "", null);
                }
            }

            public Session StartSession(String sessionId)
            {
                if (String.IsNullOrWhiteSpace(sessionId))
                    throw new Exception("Session ID cannot be empty.");

                lock (sessions)
                {
                    // Holding the lock across the lookup and the factory call keeps concurrent
                    // starts from interleaving on the dictionary.
                    return sessions.TryGetOrAdd(sessionId, () => new Session(sessionId));
                }
            }

            public void RemoveSession(string sessionId)
            {
                lock (sessions)
                {
                    sessions.Remove(sessionId);
                }
            }

            /// <summary>
            /// The built-in provider tracks no current-session ID, so this always returns null and
            /// SetSessionId discards its value.
            /// </summary>
            public string GetSessionId()
            {
                return null;
            }

            public void SetSessionId(string sessionId)
            {
                
            }
        }
    }
}
