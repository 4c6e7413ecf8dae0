namespace Trace.Common.Clients
{
    /// <summary>
    /// Key values for the x-trace HTTP request headers
    /// </summary>
    /// <remarks>
    /// This class represents all key values for all the http header tokens for the WEB API
    /// </remarks>
    public static class ClientApiHeaders
    {
        /// <summary>
        /// Each constant is an HTTP header name; header names are case-insensitive, but renaming
        /// one breaks clients that still send the old name.
        /// </summary>
        public const string WEB_CLIENTID_TOKEN = "X-Trace-ClientID-Token";
        public const string WEB_PATIENTINDEX_TOKEN = "X-Trace-PatientIndex-Token";
        public const string WEB_CSNOTES_TOKEN = "X-Trace-CSNotes-Token";
        public const string WEB_TRACEFILE_TOKEN = "X-Trace-File-Token";
        public const string WEB_FORWARDFAX_TOKEN = "X-Trace-ForwardFax-Token";
        public const string WEB_USER_TOKEN = "X-Trace-User-Token";
        public const string WEB_SEARCH_TOKEN = "X-Trace-Search-Token";
        public const string WEB_TRANSACTION_TOKEN = "X-Trace-Transaction-Token";
        public const string WEB_NOTIFICATION_TOKEN = "X-Trace-Notification-Token";
    }
}
