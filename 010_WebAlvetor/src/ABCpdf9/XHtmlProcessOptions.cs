using System.ComponentModel;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf9
{
    /// <summary>
    /// The global options controlling the HTML engine.
    /// </summary>
    [Category("Settings")]
    [Description("The options for new worker processes.")]
    public sealed class XHtmlProcessOptions
    {
        /// <summary>
        /// Holds the shared options object rather than a copy, so every setter below writes
        /// straight into it.
        /// </summary>
        internal XHtmlProcessOptions(XHtmlOptions options)
        {
            mOptions = options;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private XHtmlOptions mOptions;

        /// <summary>
        /// Whether the process pool for the HTML Engine has started.
        /// </summary>
        [Category("Settings")]
        [Description("Whether the process pool for the HTML Engine has started.")]
        public bool PoolHasStarted
        {
            get
            {
                // Pool state is kept per engine, so the answer depends on the engine selected at
                // the time of the call. Any other engine value throws.
                switch (mOptions.Engine)
                {
                    case EngineType.Classic:
                        return WebAlvetor.ABCpdf14.Internal.MSHtml.DocAddMSHtml.PoolHasStarted;
                    case EngineType.Gecko:
                        return WebAlvetor.ABCpdf14.Internal.Gecko.GeckoRpc.PoolHasStarted;
                    default:
                        throw WebAlvetor.ABCpdf14.Internal.XUtils.NewInvalidHtmlEngineException();
                }
            }
        }

        /// <summary>
        /// The number of existing processes for the HTML Engine.
        /// </summary>
        [Category("Settings")]
        [Description("The number of existing processes for the HTML Engine.")]
        public int ProcessCount
        {
            get
            {
                switch (mOptions.Engine)
                {
                    case EngineType.Classic:
                        return WebAlvetor.ABCpdf14.Internal.MSHtml.DocAddMSHtml.WorkerCount;
                    case EngineType.Gecko:
                        return WebAlvetor.ABCpdf14.Internal.Gecko.GeckoRpc.WorkerCount;
                    default:
                        throw WebAlvetor.ABCpdf14.Internal.XUtils.NewInvalidHtmlEngineException();
                }
            }
        }

                /// <summary>
        /// Whether to load the user profile.
        /// </summary>
        [Category("Settings")]
        [Description("Whether to load the user profile.")]
        public bool LoadUserProfile
        {
            // Along with the two settings below, this is stored in the managed options and applies
            // to worker processes started after it is set.
            get { return mOptions.Managed.ProcessStartLoadUserProfile; }
            set { mOptions.Managed.ProcessStartLoadUserProfile = value; }
        }

        /// <summary>
        /// The maximum time for which a process can be idle before being terminated (ms).
        /// </summary>
        [Category("Settings")]
        [Description("The maximum time for which a process can be idle before being terminated (ms).")]
        public long? IdleTimeout
        {
            // A null value is passed through unchanged.
            get { return mOptions.Managed.PoolIdleTimeout; }
            set { mOptions.Managed.PoolIdleTimeout = value; }
        }

        /// <summary>
        /// The number of times a page should be retried if there is a problem with the process.
        /// </summary>
        [Category("Settings")]
        [Description("The number of times a page should be retried if there is a problem with the process.")]
        public int RetryCount
        {
            get { return mOptions.Managed.PoolRetryCount; }
            set { mOptions.Managed.PoolRetryCount = value; }
        }

        /// <summary>
        /// Start the process pool for the HTML Engine.
        /// </summary>
        [Category("Operation")]
        [Description("Start the process pool for the HTML Engine.")]
        public bool StartPool()
        {
            // Only the Gecko engine can start its pool on demand. Classic always throws, and any
            // other engine throws as an invalid engine.
            switch (mOptions.Engine)
            {
                case EngineType.Classic:
                    throw WebAlvetor.ABCpdf14.PDFException.Create("Not Implemented");
                case EngineType.Gecko:
                    // Receives the managed options that the properties above have filled in.
                    return WebAlvetor.ABCpdf14.Internal.Gecko.GeckoRpc.StartPool(mOptions.mManagedOptions);
                default:
                    throw WebAlvetor.ABCpdf14.Internal.XUtils.NewInvalidHtmlEngineException();
            }
        }
    }
}
