namespace org.bouncycastle.ocsp
{
    /// <summary>The status codes and messages that a server can return.</summary>
    internal class OCSPRespStatus
    {
        /// <summary>Note 4 is not used.</summary>
        public static readonly int SUCCESSFUL = 0;
        public static readonly int MALFORMED_REQUEST = 1;
        public static readonly int INTERNAL_ERROR = 2;
        public static readonly int TRY_LATER = 3;
        /// <summary>
        /// The numbering skips 4, so SIGREQUIRED is 5 and UNAUTHORIZED is 6.
        /// </summary>
        public static readonly int SIGREQUIRED = 5;
        public static readonly int UNAUTHORIZED = 6;
    }
}
