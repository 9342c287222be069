/*
 * Routes per-caller session lookups through a session id kept by Sessions. The current id, or
 * "Single" when none is set, selects the Session that the storage helpers use, and that Session is
 * started on first access. WithClient swaps the id only for the length of a callback and puts the
 * previous id back even if the callback throws. The SetCurrentSessionId methods only raise a
 * global event and swallow any exception it throws.
 */
using System;

namespace Galviren.Core
{
    public class ClientSessionManagement
    {
        public static string ClientIdentThread
        {
            get
            {
                return Sessions.GetSessionId();
            }
            set
            {
                Sessions.SetSessionId(value);
            }
        }

        /// <summary>
        /// Callers that have no id all fall back to the one shared "Single" key, so they share one
        /// session.
        /// </summary>
        public static string ClientIdent => ClientIdentThread ?? "Single";

        public static Session QuerySession
        {
            get
            {
                return Sessions.GetSession(ClientIdent);
            }
        }

        public static void ClearCurrentSession()
        {
            Sessions.RemoveSession(ClientIdent);
        }
        public static Session Session
        {
            get
            {
                // QuerySession may hold no session; IfNone then starts one under the same key, so
                // this getter always ends up with a session.
                return QuerySession.IfNone(() => Sessions.StartSession(ClientIdent));
            }
        }

        public static void WithClient(string ident, Action action)
        {
            // The Action is wrapped into the generic overload with a dummy true result, so both
            // overloads share one restore path.
            WithClient(ident, () => { action(); return true; });
        }

        public static T WithClient<T>(string ident, Func<T> action)
        {
            // The previous id is captured before switching, so nested WithClient calls unwind to
            // their caller's id in the finally block.
            var oldIdent = ClientIdentThread;
            ClientIdentThread = ident;
            try
            {
                return action();
            }
            finally
            {
                ClientIdentThread = oldIdent;
            }
        }

        public static void SetCurrentSessionId(string ident)
        {
            try
            {
                // Any exception from the event handlers is discarded, so callers get no sign that
                // it failed.
                GlobalGalviren.OnSetCurrentSessionId(null, new GlobalGalviren.SetCurrentSessionIdArgs() { SessionId = ident});
            }
            catch
            {

            }
        }

        public static void SetCurrentSessionIdEmpty()
        {
            try
            {
                GlobalGalviren.OnSetCurrentSessionId(null, new GlobalGalviren.SetCurrentSessionIdArgs() { SessionId = null });
            }
            catch
            {

            }
        }
    }
}
