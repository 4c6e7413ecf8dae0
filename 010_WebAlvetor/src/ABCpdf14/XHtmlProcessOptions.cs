/*
 * Routes process-pool settings and queries to the pool that matches the current engine of the
 * wrapped options. Gecko, MSHtml and WebKit each have their own pool, and any other engine value
 * goes to the Chrome pool. Process-start credentials, idle timeout and retry count are stored on
 * the managed options, so they do not depend on the engine. Setting MaxProcesses records the value
 * and the engine it was set for. Before StartPool starts a Gecko or Chrome pool, Commit checks
 * that record against the current engine and then clears it.
 */
using System.Security;
using WebAlvetor.ABCpdf14.Internal;
using WebAlvetor.ABCpdf14.Internal.Chrome;
using WebAlvetor.ABCpdf14.Internal.MSHtml;
using WebAlvetor.ABCpdf14.Internal.WebKit;
using WebAlvetor.ABCpdf14.Internal.Gecko;
using System.ComponentModel;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf14
{
    /// <summary>
    /// The options for new worker processes.
    /// </summary>
    [Category("Settings"), Description("The options for new worker processes.")]
    public sealed class XHtmlProcessOptions
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private XHtmlOptions mOptions;
        /// <summary>
        /// Last value written through MaxProcesses. It only matters while
        /// mChangedProcessesEngineType has a value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mChangedMaxProcessesTo;
        /// <summary>
        /// Engine that was current when MaxProcesses was last set. Null means there is no pending
        /// change to check, either because none was made or because SkipEngineDependencyCheck or
        /// Commit cleared it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EngineType? mChangedProcessesEngineType;

        /// <summary>
        /// Only a reference to the options is held. The engine is read again on every call, so
        /// changing options.Engine later redirects every property below to a different pool.
        /// </summary>
        internal XHtmlProcessOptions(XHtmlOptions options)
        {
            mOptions = options;
        }

        /// <summary>
        /// The maximum number of processes for the HTML Engine.
        /// </summary>
        [Category("Settings"), Description("The maximum number of processes for the HTML Engine.")]
        public int MaxProcesses
        {
            get
            {
                switch (mOptions.Engine)
                {
                    case EngineType.Gecko: return GeckoRpc.MaxProcesses;
                    case EngineType.MSHtml: return DocAddMSHtml.MaxProcesses;
                    case EngineType.WebKit: return WebKitPool.Instance.MaxProcesses;
                }
                // Every engine value other than the three cases above, Chrome included, uses the
                // Chrome pool.
                return ABCChromePool.Instance.MaxProcesses;
            }
            set
            {
                // The limit is written to the pool of the engine current at this moment. Pools of
                // other engines are not changed.
                switch (mOptions.Engine)
                {
                    case EngineType.Gecko:
                        GeckoRpc.MaxProcesses = value;
                        break;
                    case EngineType.MSHtml:
                        DocAddMSHtml.MaxProcesses = value;
                        break;
                    case EngineType.WebKit:
                        WebKitPool.Instance.MaxProcesses = value;
                        break;
                    default:
                        ABCChromePool.Instance.MaxProcesses = value;
                        break;
                }
                // Both the value and its engine are recorded so that Commit can detect a limit
                // that was set for one engine and left behind when the engine changed.
                mChangedMaxProcessesTo = value;
                mChangedProcessesEngineType = mOptions.Engine;
            }
        }

        /// <summary>
        /// Whether the process pool for the HTML Engine has started.
        /// </summary>
        [Category("Settings"), Description("Whether the process pool for the HTML Engine has started.")]
        public bool PoolHasStarted
        {
            get
            {
                switch (mOptions.Engine)
                {
                    case EngineType.Gecko: return GeckoRpc.PoolHasStarted;
                    case EngineType.MSHtml: return DocAddMSHtml.PoolHasStarted;
                    case EngineType.WebKit: return WebKitPool.Instance.PoolHasStarted;
                }
                return ABCChromePool.Instance.PoolHasStarted;
            }
        }

        /// <summary>
        /// The number of existing processes for the HTML Engine.
        /// </summary>
        [Category("Settings"), Description("The number of existing processes for the HTML Engine.")]
        public int ProcessCount
        {
            get
            {
                switch (mOptions.Engine)
                {
                    case EngineType.Gecko: return GeckoRpc.WorkerCount;
                    case EngineType.MSHtml: return DocAddMSHtml.WorkerCount;
                    case EngineType.WebKit: return WebKitPool.Instance.WorkerCount;
                }
                return ABCChromePool.Instance.WorkerCount;
            }
        }

        /// <summary>
        /// The user name.
        /// </summary>
        [Category("Settings"), Description("The user name.")]
        public string UserName
        {
            // This and the settings below pass straight through to mOptions.Managed. No engine
            // pool is consulted.
            get { return mOptions.Managed.ProcessStartUserName; }
            set { mOptions.Managed.ProcessStartUserName = value; }
        }

        /// <summary>
        /// The domain or server containing the user.
        /// </summary>
        [Category("Settings"), Description("The domain or server containing the user.")]
        public string Domain
        {
            get { return mOptions.Managed.ProcessStartDomain; }
            set { mOptions.Managed.ProcessStartDomain = value; }
        }

        /// <summary>
        /// The password for the user.
        /// </summary>
        [Category("Settings"), Description("The password for the user.")]
        public SecureString Password
        {
            get { return mOptions.Managed.ProcessStartPassword; }
            set { mOptions.Managed.ProcessStartPassword = value; }
        }

        /// <summary>
        /// Whether to load the user profile.
        /// </summary>
        [Category("Settings"), Description("Whether to load the user profile.")]
        public bool LoadUserProfile
        {
            get { return mOptions.Managed.ProcessStartLoadUserProfile; }
            set { mOptions.Managed.ProcessStartLoadUserProfile = value; }
        }

        /// <summary>
        /// The maximum time for which a process can be idle before being terminated (ms).
        /// </summary>
        [Category("Settings"), Description("The maximum time for which a process can be idle before being terminated (ms).")]
        public long? IdleTimeout
        {
            get { return mOptions.Managed.PoolIdleTimeout; }
            set { mOptions.Managed.PoolIdleTimeout = value; }
        }

        /// <summary>
        /// The number of times a page should be retried if there is a problem with the process.
        /// </summary>
        [Category("Settings"), Description("The number of times a page should be retried if there is a problem with the process.")]
        public int RetryCount
        {
            get { return mOptions.Managed.PoolRetryCount; }
            set { mOptions.Managed.PoolRetryCount = value; }
        }

        /// <summary>
        /// Skip the check of engine-dependent options that are set since last HTML import.
        /// </summary>
        [Category("Settings"), Description("Skip the check of engine-dependent options that are set since last HTML import.")]
        public void SkipEngineDependencyCheck()
        {
            // Clearing the recorded engine makes the next Commit skip its mismatch test.
            mChangedProcessesEngineType = null;
        }

        internal void Commit()
        {
            // Throws only when all three conditions hold: a change is pending, the engine has
            // changed since it was made, and the current pool's limit differs. For example, set 4
            // while on Gecko, then switch to an engine whose pool reports 2: 4 != 2, so it throws.
            // If that pool also reported 4, the check passes.
            if (mChangedProcessesEngineType.HasValue && mChangedProcessesEngineType.Value != mOptions.Engine &&
                mChangedMaxProcessesTo != MaxProcesses)
                throw PDFException.Create(ad.bjx(1460778284));

            // The record is cleared after a passing check, so each change is checked only once.
            SkipEngineDependencyCheck();
        }

        /// <summary>
        /// Start the process pool for the HTML Engine.
        /// </summary>
        [Category("Operation"), Description("Start the process pool for the HTML Engine.")]
        public bool StartPool()
        {
            // MSHtml always throws here. WebKit starts without Commit and without the managed
            // options. Gecko and Chrome run Commit first, so a mismatched pending limit throws
            // before any pool starts.
            switch (mOptions.Engine)
            {
                case EngineType.Gecko: Commit(); return GeckoRpc.StartPool(mOptions.mManagedOptions);
                case EngineType.MSHtml: throw PDFException.Create(ad.bjx(1460748261));
                case EngineType.WebKit: return WebKitPool.StartPool();
            }
            Commit(); return ABCChromePool.StartPool(mOptions.mManagedOptions);
        }
    }
}
