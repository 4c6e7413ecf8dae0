/*
 * Base for conformers that hold four 64-bit groups of conformity flags, set per named feature
 * through NValidation, and that collect reported errors and messages. A subclass constructor must
 * call FinishCreate before InvokeDelegate is read, because the delegate lives in a cache built
 * there. Errors and Messages must be assigned before any report, since reports add to those lists.
 * IsNull reports whether any flags are set beyond those belonging to KeepDocModDate.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf14.Internal.ManagedResource;

namespace WebAlvetor.ABCpdf14.Internal.PdfA
{
	abstract internal class PdfAssociationConformer : PdfConformer
	{
		/// <summary>
		/// The KeepDocModDate masks are static, so all instances share them; they are filled once,
		/// by the first IsNull call that finds a flag set.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static bool nullInitialized;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static long allowedFlags0;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static long allowedFlags1;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static long allowedFlags2;

		protected long _unmanagedFlags0;
		protected long _unmanagedFlags1;
		protected long _unmanagedFlags2;
		protected long _unmanagedFlags3;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Cache unmanagedCache;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<string> unmanagedErrors;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<string> unmanagedMessages;

		public PdfAssociationConformer(Doc doc)
			: base(doc)
		{}

		public void FinishCreate()
		{
			unmanagedCache = new Cache(this);
		}

		public override long UnmanagedFlags0 { get { return _unmanagedFlags0; } }
		public override long UnmanagedFlags1 { get { return _unmanagedFlags1; } }
		public override long UnmanagedFlags2 { get { return _unmanagedFlags2; } }
		public override long UnmanagedFlags3 { get { return _unmanagedFlags3; } }

		/// <summary>
		/// True when no flag is set, or when groups 0 to 2 lie within the KeepDocModDate masks and
		/// group 3 is zero. E.g. with only KeepDocModDate set, every bit falls inside the mask and
		/// the result is true.
		/// </summary>
		public bool IsNull
		{
			get
			{
				if (!nullInitialized)
				{
					if (_unmanagedFlags0 == 0 &&
						_unmanagedFlags1 == 0 &&
						_unmanagedFlags2 == 0 &&
						_unmanagedFlags3 == 0)
					{
						// Returns before the masks are loaded, so they stay unloaded until some
						// instance has a flag set.
						return true;
					}
					long[] incl = new long[3];
					int realCount = NValidation.GetConformityFlag(PdfAConformityName.KeepDocModDate, incl, incl.Length);
					if (realCount > 0)
					{
						allowedFlags0 = incl[0];
					}
					if (realCount > 1)
					{
						allowedFlags1 = incl[1];
					}
					if (realCount > 2)
					{
						allowedFlags2 = incl[2];
					}
					nullInitialized = true;
				}
				return
					((_unmanagedFlags0 & ~allowedFlags0) == 0) &&
					((_unmanagedFlags1 & ~allowedFlags1) == 0) &&
					((_unmanagedFlags2 & ~allowedFlags2) == 0) &&
					((_unmanagedFlags3 & -1) == 0);
			}
		}

		public List<string> Errors
		{
			get { return unmanagedErrors; }
			set { unmanagedErrors = value; }
		}

		public List<string> Messages
		{
			get { return unmanagedMessages; }
			set { unmanagedMessages = value; }
		}

		/// <summary>
		/// Sets or clears the feature's bits group by group, stopping at the count NValidation
		/// reports. A count of zero or less changes nothing, and group 3 is never touched here.
		/// </summary>
		public void SetFlag(PdfAConformityName name, bool v)
		{
			long[] incl = new long[3];
			int realCount = NValidation.GetConformityFlag(name, incl, incl.Length);
			if (realCount <= 0)
			{
				return;
			}
			if (v)
			{
				_unmanagedFlags0 |= incl[0];
			}
			else
			{
				_unmanagedFlags0 &= ~(incl[0]);
			}
			if (realCount <= 1)
			{
				return;
			}
			if (v)
			{
				_unmanagedFlags1 |= incl[1];
			}
			else
			{
				_unmanagedFlags1 &= ~(incl[1]);
			}
			if (realCount <= 2)
			{
				return;
			}
			if (v)
			{
				_unmanagedFlags2 |= incl[2];
			}
			else
			{
				_unmanagedFlags2 &= ~(incl[2]);
			}
		}

		#region Validation Callback
		/// <summary>
		/// The license is checked on every read, before handing out the delegate built by
		/// FinishCreate.
		/// </summary>
		public override ManagedResourceManager.InvokeDelegate InvokeDelegate
		{
			get
			{
				DevValidationLicense();
				return unmanagedCache.Invoke;
			}
		}
		private void RegisterError(string s)
		{
			this.unmanagedErrors.Add(s);
		}

		private void RegisterMessage(string s)
		{
			this.unmanagedMessages.Add(s);
		}
		#endregion

		#region PREVIOUS
		public override void ReportError(string s)
		{
			this.RegisterError(s);
		}

		public override void ReportMessage(string s)
		{
			RegisterMessage(s);
		}
		#endregion

		#region Licensing
		static void DevValidationLicense()
		{
			if (!NSettings.LicenseIsPro())
			{
				throw PDFException.Create(Internal.Settings._(829952));
			}
		}
		#endregion

		#region Rule Structs and Interfaces
		/// <summary>
		/// Binds the conformer's Invoke once, so every read returns the same delegate instance.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct Cache
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public readonly ManagedResourceManager.InvokeDelegate Invoke;
			public Cache(PdfConformer conformer)
			{
				Invoke = new ManagedResourceManager.InvokeDelegate(conformer.Invoke);
			}
		}
		#endregion
	}
}
