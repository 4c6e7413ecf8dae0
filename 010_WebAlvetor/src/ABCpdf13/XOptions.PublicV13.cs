/*
 * Exposes process-pool settings for the HTML engine selected in an XHtmlOptions. MaxProcesses,
 * PoolHasStarted and ProcessCount look at the options' Engine and use the Gecko, MSHtml, WebKit or
 * Chrome pool, the last for any other engine value, so the same object reports on a different pool
 * after Engine changes. User name, domain, password, profile, idle timeout and retry count pass
 * straight through to the options' Managed settings. Setting MaxProcesses records both the value
 * and the engine it was set for. Commit compares these before StartPool starts the Gecko or
 * default pool.
 */
using System.Security;
using WebAlvetor.ABCpdf13.Internal;
using WebAlvetor.ABCpdf13.Operations;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using WebAlvetor.ABCpdf14.Internal;

namespace WebAlvetor.ABCpdf13
{
	[Category("Settings")]
	[Description("The options for new worker processes.")]
	public sealed class XHtmlProcessOptions
	{
		/// <summary>
		/// Shared options. Engine is read anew on every access.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private XHtmlOptions	mOptions;
		/// <summary>
		/// Value and engine from the last MaxProcesses set. A null mInitEngine means no check is
		/// pending.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int			mMaxProcesses;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private EngineType?	mInitEngine;
		internal XHtmlProcessOptions(XHtmlOptions options)
		{
			mOptions = options;
		}
		[Category("Settings")]
		[Description("The maximum number of processes for the HTML Engine.")]
		public int									MaxProcesses
		{
			get
			{
                switch (mOptions.Engine)
                {
                    case EngineType.Gecko: return ABCpdf14.Internal.Gecko.GeckoRpc.MaxProcesses;
                    case EngineType.MSHtml: return ABCpdf14.Internal.MSHtml.DocAddMSHtml.MaxProcesses;
                    case EngineType.WebKit: return ABCpdf14.Internal.WebKit.WebKitPool.Instance.MaxProcesses;
                    default: return ABCpdf14.Internal.Chrome.ABCChromePool.Instance.MaxProcesses;
                }
			}
			set
			{
                switch (mOptions.Engine)
                {
                    case EngineType.Gecko: ABCpdf14.Internal.Gecko.GeckoRpc.MaxProcesses = value; break;
                    case EngineType.MSHtml: ABCpdf14.Internal.MSHtml.DocAddMSHtml.MaxProcesses = value; break;
                    case EngineType.WebKit: ABCpdf14.Internal.WebKit.WebKitPool.Instance.MaxProcesses = value; break;
                    default: ABCpdf14.Internal.Chrome.ABCChromePool.Instance.MaxProcesses = value; break;
                }
				// Remembered so that Commit can notice a later change of engine.
				mMaxProcesses = value;
				mInitEngine = mOptions.Engine;
			}
		}
		[Category("Settings")]
		[Description("Whether the process pool for the HTML Engine has started.")]
		public bool									PoolHasStarted
		{
			get
			{
                switch (mOptions.Engine)
                {
                    case EngineType.Gecko: return ABCpdf14.Internal.Gecko.GeckoRpc.PoolHasStarted;
                    case EngineType.MSHtml: return ABCpdf14.Internal.MSHtml.DocAddMSHtml.PoolHasStarted;
                    case EngineType.WebKit: return ABCpdf14.Internal.WebKit.WebKitPool.Instance.PoolHasStarted;
                    default: return ABCpdf14.Internal.Chrome.ABCChromePool.Instance.PoolHasStarted;
                }
            }
		}
		[Category("Settings")]
		[Description("The number of existing processes for the HTML Engine.")]
		public int									ProcessCount
		{
			get
			{
                switch (mOptions.Engine)
                {
                    case EngineType.Gecko: return ABCpdf14.Internal.Gecko.GeckoRpc.WorkerCount;
                    case EngineType.MSHtml: return ABCpdf14.Internal.MSHtml.DocAddMSHtml.WorkerCount;
                    case EngineType.WebKit: return ABCpdf14.Internal.WebKit.WebKitPool.Instance.WorkerCount;
                    default: return ABCpdf14.Internal.Chrome.ABCChromePool.Instance.WorkerCount;
                }
            }
		}
		[Category("Settings")]
		[Description("The user name.")]
		public string									UserName
		{
			get { return mOptions.Managed.ProcessStartUserName; }
			set { mOptions.Managed.ProcessStartUserName = value; }
		}
		[Category("Settings")]
		[Description("The domain or server containing the user.")]
		public string									Domain
		{
			get { return mOptions.Managed.ProcessStartDomain; }
			set { mOptions.Managed.ProcessStartDomain = value; }
		}
		[Category("Settings")]
		[Description("The password for the user.")]
		public SecureString								Password
		{
			get { return mOptions.Managed.ProcessStartPassword; }
			set { mOptions.Managed.ProcessStartPassword = value; }
		}
		[Category("Settings")]
		[Description("Whether to load the user profile.")]
		public bool										LoadUserProfile
		{
			get { return mOptions.Managed.ProcessStartLoadUserProfile; }
			set { mOptions.Managed.ProcessStartLoadUserProfile = value; }
		}
		[Category("Settings")]
		[Description("The maximum time for which a process can be idle before being terminated (ms).")]
		public long?									IdleTimeout
		{
            get { return mOptions.Managed.PoolIdleTimeout; }
			set { mOptions.Managed.PoolIdleTimeout = value; }
		}
		[Category("Settings")]
		[Description("The number of times a page should be retried if there is a problem with the process.")]
		public int										RetryCount
		{
            get { return mOptions.Managed.PoolRetryCount; }
			set { mOptions.Managed.PoolRetryCount = value; }
		}
		[Category("Settings")]
		[Description("Skip the check of engine-dependent options that are set since last HTML import.")]
		public void										SkipEngineDependencyCheck()
		{
			// Clears the recorded engine, so the next Commit never throws.
			mInitEngine = null;
		}
		internal void									Commit()
		{
			// Throws only when all three conditions hold: a maximum was set, Engine has changed
			// since then, and the current engine's pool reports a different maximum. For example,
			// 4 set under Gecko followed by a switch to an engine whose pool reports 2 throws,
			// while a pool reporting 4 passes. Either way, the check is then cleared.
			if (mInitEngine != null && mInitEngine != mOptions.Engine && mMaxProcesses != this.MaxProcesses)
				throw ABCpdf14.PDFException.Create("Unable to start the process pool due to newly-changed engine-dependent XHtmlProcessOptions.");

			SkipEngineDependencyCheck();
		}
		[Category("Operation")]
		[Description("Start the process pool for the HTML Engine.")]
		public bool										StartPool()
		{
			// Gecko and the default engine commit first and receive the managed options. MSHtml
			// always throws, and WebKit starts without a commit or options.
			switch (mOptions.Engine)
			{
				case EngineType.Gecko:
                    Commit();
                    return ABCpdf14.Internal.Gecko.GeckoRpc.StartPool(mOptions.mManagedOptions);

                case EngineType.MSHtml:
                    throw ABCpdf14.PDFException.Create("XHtmlProcessOptions.StartPool has not yet been implemented for WebKit");

                case EngineType.WebKit:
                    return ABCpdf14.Internal.WebKit.WebKitPool.StartPool();

                default:
                    Commit();
                    return ABCpdf14.Internal.Chrome.ABCChromePool.StartPool(mOptions.mManagedOptions);
			}
		}
	}
}
