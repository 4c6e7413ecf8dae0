using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security;
using WebAlvetor.ABCpdf14;
using WebAlvetor.ABCpdf14.Internal;
using WebAlvetor.ABCpdf14.Internal.Gecko;
using WebAlvetor.ABCpdf14.Internal.MSHtml;
using WebAlvetor.ABCpdf14.Internal.Chrome;
using WebAlvetor.ABCpdf14.Internal.WebKit;
#if WPF
#elif MAUI
using ABCpdf.Maui;
#endif

namespace WebAlvetor.ABCpdf12
{
    #region XHtmlProcessOptions

    [Category("Settings"), Description("The options for new worker processes.")]
    public sealed class XHtmlProcessOptions
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private XHtmlOptions Options;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int mMaxProcesses;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EngineType? mEngine;

        internal XHtmlProcessOptions(XHtmlOptions options)
        {
            Options = options;
        }

        #region Document
      
        #region MaxProcesses(+S)

        [Category("Settings"), Description("The maximum number of processes for the HTML Engine.")]
        public int MaxProcesses
        {
            get
            {
                switch (Options.Engine)
                {
                    case EngineType.Gecko: return GeckoRpc.MaxProcesses;
                    case EngineType.MSHtml: return DocAddMSHtml.MaxProcesses;
                    case EngineType.Chrome65:
                    case EngineType.Chrome86:
                        return ABCChromePool.Instance.MaxProcesses;
                    case EngineType.WebKit:
                        return WebKitPool.Instance.MaxProcesses;
                    default: throw XUtils.NewInvalidHtmlEngineException();
                }
            }

            set
            {
                switch (Options.Engine)
                {
                    case EngineType.Gecko: GeckoRpc.MaxProcesses = value; break;
                    case EngineType.MSHtml: DocAddMSHtml.MaxProcesses = value; break;
                    case EngineType.Chrome65:
                    case EngineType.Chrome86:
                        ABCChromePool.Instance.MaxProcesses = value;
                        break;
                    case EngineType.WebKit:
                        WebKitPool.Instance.MaxProcesses = value;
                        break;
                    default: throw XUtils.NewInvalidHtmlEngineException();
                }

                mMaxProcesses = value;
                mEngine = Options.Engine;
            }
        }

        #endregion

        #region PoolHasStarted(+G)

        [Category("Settings"), Description("Whether the process pool for the HTML Engine has started.")]
        public bool PoolHasStarted
        {
            get
            {
                switch (Options.Engine)
                {
                    case EngineType.Gecko: return GeckoRpc.PoolHasStarted;
                    case EngineType.MSHtml: return DocAddMSHtml.PoolHasStarted;
                    case EngineType.Chrome65:
                    case EngineType.Chrome86:
                        return ABCChromePool.Instance.PoolHasStarted;
                    case EngineType.WebKit:
                        return WebKitPool.Instance.PoolHasStarted;
                    default: throw XUtils.NewInvalidHtmlEngineException();
                }
            }
        }

        #endregion

        #region ProcessCount(+G)

        [Category("Settings"), Description("The number of existing processes for the HTML Engine.")]
        public int ProcessCount
        {
            get
            {
                switch (Options.Engine)
                {
                    case EngineType.Gecko: return GeckoRpc.WorkerCount;
                    case EngineType.MSHtml: return DocAddMSHtml.WorkerCount;
                    case EngineType.Chrome65:
                    case EngineType.Chrome86:
                        return ABCChromePool.Instance.WorkerCount;
                    case EngineType.WebKit:
                        return WebKitPool.Instance.WorkerCount;
                    default: throw XUtils.NewInvalidHtmlEngineException();
                }
            }
        }

        #endregion

        #region UserName(+S)

        [Category("Settings"), Description("The user name.")]
        public string UserName
        {
            get
            {
                return Options.Managed.ProcessStartUserName;
            }

            set
            {
                Options.Managed.ProcessStartUserName = value;
            }
        }

        #endregion

        #region Domain(+S)

        [Category("Settings"), Description("The domain or server containing the user.")]
        public string Domain
        {
            get
            {
                return Options.Managed.ProcessStartDomain;
            }

            set
            {
                Options.Managed.ProcessStartDomain = value;
            }
        }

        #endregion

        #region Password(+S)

        [Category("Settings"), Description("The password for the user.")]
        public SecureString Password
        {
            get
            {
                return Options.Managed.ProcessStartPassword;
            }

            set
            {
                Options.Managed.ProcessStartPassword = value;
            }
        }

        #endregion

        #region LoadUserProfile(+S)

        [Category("Settings"), Description("Whether to load the user profile.")]
        public bool LoadUserProfile
        {
            get
            {
                return Options.Managed.ProcessStartLoadUserProfile;
            }

            set
            {
                Options.Managed.ProcessStartLoadUserProfile = value;
            }
        }

        #endregion

        #region IdleTimeout(+S)

        [Category("Settings"), Description("The maximum time for which a process can be idle before being terminated (ms).")]
        public long? IdleTimeout
        {
            get
            {
                return Options.Managed.PoolIdleTimeout;
            }

            set
            {
                Options.Managed.PoolIdleTimeout = value;
            }
        }

        #endregion

        #region RetryCount(+S)

        [Category("Settings"), Description("The number of times a page should be retried if there is a problem with the process.")]
        public int RetryCount
        {
            get
            {
                return Options.Managed.PoolRetryCount;
            }

            set
            {
                Options.Managed.PoolRetryCount = value;
            }
        }

        #endregion

        #region SkipEngineDependencyCheck(-)

        [Category("Settings"), Description("Skip the check of engine-dependent options that are set since last HTML import.")]
        public void SkipEngineDependencyCheck()
        {
            mEngine = null;
        }

        #endregion

        #endregion

        #region Worker

        #region Commit(-+)

        internal void Commit()
        {
            if (mEngine.HasValue && mEngine.Value != Options.Engine && mMaxProcesses != MaxProcesses)
            {
                throw PDFException.Create(StringTable.XHtmlProcessOptions_MaxProcesses_EngineMismatch);
            }
            SkipEngineDependencyCheck();
        }

        #endregion

        #region StartPool(-+)

        [Category("Operation"), Description("Start the process pool for the HTML Engine.")]
        public bool StartPool()
        {
            switch (Options.Engine)
            {
                case EngineType.Gecko: Commit(); return GeckoRpc.StartPool(Options.mManagedOptions);
                case EngineType.MSHtml: throw PDFException.Create(StringTable.XHtmlProcessOptions_StartPool_MSHtml);
                case EngineType.Chrome65:
                case EngineType.Chrome86:
                    Commit();
                    return ABCChromePool.StartPool(Options.mManagedOptions);
                case EngineType.WebKit:
                    return WebKitPool.StartPool();
                default: throw XUtils.NewInvalidHtmlEngineException();
            }
        }
        #endregion

        #endregion
    }

    #endregion
}
