#region -- using --

using System.ComponentModel;
using System.Diagnostics;
using System.Security;
using S = WebAlvetor.ABCpdf14.Internal.Sentinels;
using WebAlvetor.ABCpdf14;
using WebAlvetor.ABCpdf14.Internal;

#endregion

namespace WebAlvetor.ABCpdf11 {
	/// <summary>
	/// The options for new worker processes.
	/// </summary>
	[Category("Settings"), Description("The options for new worker processes.")]
	public sealed class XHtmlProcessOptions {

		#region -- instance fields ------------------------------------------------------

		/// <summary>
		/// Reached only through the options object that created this instance; every
		/// engine-dependent member reads the engine from it at call time.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly XHtmlOptions mOptions;
		/// <summary>
		/// Last value given to MaxProcesses, kept so Commit can compare it with what the current
		/// engine reports.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int mMaxProcesses;
		/// <summary>
		/// Engine that was selected when MaxProcesses was last set; null once Commit or
		/// SkipEngineDependencyCheck has run.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private EngineType? mResetEngine;
    
		#endregion
		#region -- ctors ----------------------------------------------------------------


		/// <summary>
		/// Instance constructor.
		/// </summary>
		internal XHtmlProcessOptions(XHtmlOptions options) {
			mOptions = options;
		}

		#endregion
		#region -- properties -----------------------------------------------------------


		/// <summary>
		/// The maximum number of processes for the HTML Engine.
		/// </summary>
		[Category("Settings"), Description("The maximum number of processes for the HTML Engine.")]
		public int MaxProcesses {
			// The count is kept by the engine's shared pool, not by this object, so it follows
			// whichever engine is selected at the moment of the call.
			get {
				switch (mOptions.Engine) {
					case EngineType.Gecko: {
						return WebAlvetor.ABCpdf14.Internal.Gecko.GeckoRpc.MaxProcesses;
					}
					case EngineType.MSHtml: {
						return WebAlvetor.ABCpdf14.Internal.MSHtml.DocAddMSHtml.MaxProcesses;
					}
					case EngineType.Chrome: {
						return WebAlvetor.ABCpdf14.Internal.Chrome.ABCChromePool.Instance.MaxProcesses;
					}
					default: {
						throw XUtils.NewInvalidHtmlEngineException();
					}
				}
			}
			// The value goes to the pool of the currently selected engine only; switching engines
			// afterwards does not carry it across.
			set {
				switch (mOptions.Engine) {
					case EngineType.Gecko: {
						WebAlvetor.ABCpdf14.Internal.Gecko.GeckoRpc.MaxProcesses = value;
						break;
					}
					case EngineType.MSHtml: {
						WebAlvetor.ABCpdf14.Internal.MSHtml.DocAddMSHtml.MaxProcesses = value;
						break;
					}
					case EngineType.Chrome: {
						WebAlvetor.ABCpdf14.Internal.Chrome.ABCChromePool.Instance.MaxProcesses = value;
						break;
					}
					default: {
						throw XUtils.NewInvalidHtmlEngineException();
					}
				}
				// These two fields are recorded only after the engine accepted the value, so an
				// engine that throws leaves no pending check behind.
				mMaxProcesses = value;
				mResetEngine = mOptions.Engine;
			}
		}

		/// <summary>
		/// Whether the process pool for the HTML Engine has started.
		/// </summary>
		[Category("Settings"), Description("Whether the process pool for the HTML Engine has started.")]
		public bool PoolHasStarted {
			get {
				switch (mOptions.Engine) {
					case EngineType.Gecko: {
						return WebAlvetor.ABCpdf14.Internal.Gecko.GeckoRpc.PoolHasStarted;
					}
					case EngineType.MSHtml: {
						return WebAlvetor.ABCpdf14.Internal.MSHtml.DocAddMSHtml.PoolHasStarted;
					}
					case EngineType.Chrome: {
						return WebAlvetor.ABCpdf14.Internal.Chrome.ABCChromePool.Instance.PoolHasStarted;
					}
					default: {
						throw XUtils.NewInvalidHtmlEngineException();
					}
				}
			}
		}

		/// <summary>
		/// The number of existing processes for the HTML Engine.
		/// </summary>
		[Category("Settings"), Description("The number of existing processes for the HTML Engine.")]
		public int ProcessCount {
			// Counts processes that exist now, which can differ from MaxProcesses, for example
			// before the pool has started.
			get {
				switch (mOptions.Engine) {
					case EngineType.Gecko: {
						return WebAlvetor.ABCpdf14.Internal.Gecko.GeckoRpc.WorkerCount;
					}
					case EngineType.MSHtml: {
						return WebAlvetor.ABCpdf14.Internal.MSHtml.DocAddMSHtml.WorkerCount;
					}
					case EngineType.Chrome: {
						return WebAlvetor.ABCpdf14.Internal.Chrome.ABCChromePool.Instance.WorkerCount;
					}
					default: {
						throw XUtils.NewInvalidHtmlEngineException();
					}
				}
			}
		}

		/// <summary>
		/// The user name.
		/// </summary>
		[Category("Settings"), Description("The user name.")]
		public string UserName {
			// This and the following account, timeout and retry settings are stored in the managed
			// options rather than per engine, so they survive an engine switch.
			get { return mOptions.Managed.ProcessStartUserName; }
			set { mOptions.Managed.ProcessStartUserName = value; }
		}

		/// <summary>
		/// The domain or server containing the user.
		/// </summary>
		[Category("Settings"), Description("The domain or server containing the user.")]
		public string Domain {
			get { return mOptions.Managed.ProcessStartDomain; }
			set { mOptions.Managed.ProcessStartDomain = value; }
		}

		/// <summary>
		/// The password for the user.
		/// </summary>
		[Category("Settings"), Description("The password for the user.")]
		public SecureString Password {
			get { return mOptions.Managed.ProcessStartPassword; }
			set { mOptions.Managed.ProcessStartPassword = value; }
		}

		/// <summary>
		/// Whether to load the user profile.
		/// </summary>
		[Category("Settings"), Description("Whether to load the user profile.")]
		public bool LoadUserProfile {
			get { return mOptions.Managed.ProcessStartLoadUserProfile; }
			set { mOptions.Managed.ProcessStartLoadUserProfile = value; }
		}

		/// <summary>
		/// The maximum time for which a process can be idle before being terminated (ms).
		/// </summary>
		[Category("Settings"), Description("The maximum time for which a process can be idle before being terminated (ms).")]
		public long? IdleTimeout {
			get { return mOptions.Managed.PoolIdleTimeout; }
			set { mOptions.Managed.PoolIdleTimeout = value; }
		}

		/// <summary>
		/// The number of times a page should be retried if there is a problem with the process.
		/// </summary>
		[Category("Settings"), Description("The number of times a page should be retried if there is a problem with the process.")]
		public int RetryCount {
			get { return mOptions.Managed.PoolRetryCount; }
			set { mOptions.Managed.PoolRetryCount = value; }
		}
    
		#endregion
		#region -- methods --------------------------------------------------------------


		/// <summary>
		/// Skip the check of engine-dependent options that are set since last HTML import.
		/// </summary>
		[Category("Settings"), Description("Skip the check of engine-dependent options that are set since last HTML import.")]
		public void SkipEngineDependencyCheck() {
			// Clearing the recorded engine makes the next Commit pass without comparing anything.
			mResetEngine = null;
		}

		/// <summary>
		/// Throws only when all three hold: MaxProcesses was set, the engine has changed since
		/// then, and the new engine reports a different maximum. Example: set 4 under Chrome,
		/// switch to Gecko, which reports 2, and Commit throws.
		/// </summary>
		internal void Commit() {
			if (mResetEngine != null && mResetEngine.Value != mOptions.Engine && mMaxProcesses != MaxProcesses) {
				throw PDFException.Create(S.S_SKIP_EXCEPTION_ERROR);
			}
			// Clearing the record means one setting is checked once; a later Commit passes unless
			// MaxProcesses is set again.
			SkipEngineDependencyCheck();
		}

		/// <summary>
		/// Start the process pool for the HTML Engine.
		/// </summary>
		[Category("Operation"), Description("Start the process pool for the HTML Engine.")]
		public bool StartPool() {
			// Gecko and Chrome run Commit before starting, so a MaxProcesses value set under
			// another engine is reported before any process launches.
			switch (mOptions.Engine) {
				case EngineType.Gecko: {
					Commit();
					return WebAlvetor.ABCpdf14.Internal.Gecko.GeckoRpc.StartPool(mOptions.mManagedOptions);
				}
				case EngineType.MSHtml: {
					// The MSHtml engine has no pool that can be started here and always throws.
					throw PDFException.Create(S.S_MSHTML_START_POOL_ERROR);
				}
				case EngineType.Chrome: {
					Commit();
					return WebAlvetor.ABCpdf14.Internal.Chrome.ABCChromePool.StartPool(mOptions.mManagedOptions);
				}
				default: {
					throw XUtils.NewInvalidHtmlEngineException();
				}
			}
		}

		#endregion
	}
}
