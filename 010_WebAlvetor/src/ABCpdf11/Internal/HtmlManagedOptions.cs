using System.Security;
using WebAlvetor.TaskGarden;

namespace WebAlvetor.ABCpdf11.Internal {
    /// <summary>
    /// Common class for HTML to Image options.
    /// </summary>
    internal sealed class HtmlManagedOptions {
        public const int DefaultPoolIdleTimeout = 600000;
        public const int DefaultPoolRetryCount = 3;

        public string ProcessStartUserName;
        public string ProcessStartDomain;
        public SecureString ProcessStartPassword;
        public bool ProcessStartLoadUserProfile;
        public long? PoolIdleTimeout;
        public int PoolRetryCount;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public HtmlManagedOptions() {
            PoolIdleTimeout = DefaultPoolIdleTimeout;
            PoolRetryCount = DefaultPoolRetryCount;
        }

        /// <summary>
        /// Shared function to ensure process settings are configured.
        /// </summary>
        /// <param name="info">The start info to configure.</param>
        public void SetUpInstanceStartInfo(InstanceStartInfo info) {
            // Every field is written, so unset null values overwrite whatever info already held.
            info.UserName = this.ProcessStartUserName;
            info.Domain = this.ProcessStartDomain;
            info.SecurePassword = this.ProcessStartPassword;
            info.LoadUserProfile = this.ProcessStartLoadUserProfile;
        }

        /// <summary>
        /// Ensures the pool options are correctly applied.
        /// </summary>
        /// <typeparam name="T">The type parameter.</typeparam>
        /// <param name="options">The options to apply.</param>
        /// <param name="pool">The pool to configure.</param>
        public static void SetUpPool<T>(HtmlManagedOptions options, Pool<T> pool) where T : class {
            if (options != null) {
                // A PoolIdleTimeout deliberately set to null reaches the pool as null; the default
                // applies only when the options object itself is null.
                pool.IdleTimeLimit = options.PoolIdleTimeout;
                pool.AutoRetryCount = options.PoolRetryCount;
            } else {
                // With no options object the pool gets the same values a new instance starts with,
                // so passing null behaves like passing fresh defaults.
                pool.IdleTimeLimit = DefaultPoolIdleTimeout;
                pool.AutoRetryCount = DefaultPoolRetryCount;
            }
        }
    }
}
