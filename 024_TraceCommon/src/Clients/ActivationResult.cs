using System;

namespace Trace.Common.Clients
{
    /// <summary>
    /// Outcome of ApiBridge.ActivateUser: the user profile on success, otherwise the exception
    /// that stopped the sign-in.
    /// </summary>
    public class ActivationResult
    {
        public User UserData { get; set; }
        public Exception ActivationException { get; set; }
    }
}
