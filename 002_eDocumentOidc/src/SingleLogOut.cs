using System;
using System.Collections.Concurrent;

namespace eDocument.Oidc
{
    /// <summary>
    /// Sessions ended by a single log-out from the identity provider. A token that still names such a session is
    /// no longer accepted as a login.
    /// </summary>
    public static class SingleLogOut
    {
        private static readonly ConcurrentDictionary<string, DateTime> LoggedOutSessions = new ConcurrentDictionary<string, DateTime>();

        /// <summary>Records that the identity provider ended the session.</summary>
        public static void LoggedOut(string sessionIndex)
        {
            if (!string.IsNullOrWhiteSpace(sessionIndex))
                LoggedOutSessions[sessionIndex] = DateTime.Now;
        }

        /// <summary>A token without a session index comes from a local login and is never logged out here.</summary>
        public static bool IsLoggedOut(string sessionIndex)
        {
            return !string.IsNullOrWhiteSpace(sessionIndex) && LoggedOutSessions.ContainsKey(sessionIndex);
        }
    }
}
