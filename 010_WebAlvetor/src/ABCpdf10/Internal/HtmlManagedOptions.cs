/*
 * Carries the account details and pool limits for managed HTML work, and copies them onto an
 * InstanceStartInfo and a Pool<T>. The pool fields start at the same defaults SetUpPool falls back
 * on, so an untouched options object and a null one set up a pool alike.
 */
using System.Security;
using WebAlvetor.TaskGarden;

namespace WebAlvetor.ABCpdf10.Internal
{
    sealed class HtmlManagedOptions
    {
        public string ProcessStartUserName;
        public string ProcessStartDomain;
        public System.Security.SecureString ProcessStartPassword;
        public bool ProcessStartLoadUserProfile;

        public long? PoolIdleTimeout = DefaultPoolIdleTimeout;
        public int PoolRetryCount = DefaultPoolRetryCount;

        const int DefaultPoolIdleTimeout = 600000; // 10 minutes
        public const int DefaultPoolRetryCount = 3;

        public void SetUpInstanceStartInfo(InstanceStartInfo info)
        {
            info.UserName = ProcessStartUserName;
            info.Domain = ProcessStartDomain;
            info.SecurePassword = ProcessStartPassword;
            info.LoadUserProfile = ProcessStartLoadUserProfile;
        }

        /// <summary>
        /// When options is present, a null PoolIdleTimeout is passed to the pool as null and is not
        /// replaced by the default.
        /// </summary>
        public static void SetUpPool<T>(HtmlManagedOptions options, Pool<T> pool) where T : class
        {
            if (options != null)
            {
                pool.IdleTimeLimit = options.PoolIdleTimeout;
                pool.AutoRetryCount = options.PoolRetryCount;
            }
            else
            {
                pool.IdleTimeLimit = DefaultPoolIdleTimeout;
                pool.AutoRetryCount = DefaultPoolRetryCount;
            }
        }
    }
}
