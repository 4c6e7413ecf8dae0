/*
 * Builds conformers that hold four 64-bit words of native conformity flags. PdfAConformer copies
 * its starting words from a native table row chosen by PDF/A level and reports the matching part
 * and conformance letter. The shared base toggles single flags, tests whether only option flags
 * are set, fills caller-supplied error and message lists, and hands out the native invoke delegate
 * after a license check. FinishCreate must run before InvokeDelegate is read, or the cached
 * delegate is null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace WebAlvetor.ABCpdf11.Internal.PdfA
{
	using WebAlvetor.ABCpdf11.Internal.ManagedResource;
	using WebAlvetor.ABCpdf11.Objects;

	internal sealed class PdfAConformer : PdfAssociationConformer
	{
		PdfALevel _pdfALevel;

		public PdfAConformer(Doc doc, PdfALevel pdfALevel)
			: base(doc)
		{
			_pdfALevel = pdfALevel;
			// Each level owns four consecutive words, so first is four times the level's row. For
			// Part2b the words are values[12] to values[15].
			int first;
			switch (_pdfALevel) {
				case PdfALevel.Pdf:
					first = 0;
					break;
				case PdfALevel.Part1b:
					first = 4;
					break;
				case PdfALevel.Part1a:
					first = 8;
					break;
				case PdfALevel.Part2b:
					first = 12;
					break;
				case PdfALevel.Part2u:
					first = 16;
					break;
				case PdfALevel.Part2a:
					first = 20;
					break;
				default:
					throw new ArgumentException("Invalid PdfALevel.", "pdfALevel");
			}
			long[] values = new long[6 * 4];
			// The native call fills the 24-slot table and returns a count. A row starting at or
			// past that count is treated as unsupported.
			if (first >= NValidation.GetConformityFlags(PdfAConformance.Pdf, values, values.Length)) {
				throw PDFException.Create("Conformity conformance not supported.");
			}
			_unmanagedFlags0 = values[first + 0];
			_unmanagedFlags1 = values[first + 1];
			_unmanagedFlags2 = values[first + 2];
			_unmanagedFlags3 = values[first + 3];
			FinishCreate();
		}

		public override string GetIdentificationType()
		{
			return "a";
		}

		/// <summary>
		/// Levels 1b and 1a give part "1", the three level-2 values give "2", and plain Pdf gives
		/// null. outKeep is always null.
		/// </summary>
		public override string GetIdentificationPart(out string outKeep)
		{
			switch (_pdfALevel) {
				case PdfALevel.Part1b:
				case PdfALevel.Part1a:
					outKeep = null;
					return "1";
				case PdfALevel.Part2b:
				case PdfALevel.Part2u:
				case PdfALevel.Part2a:
					outKeep = null;
					return "2";
				default:
					outKeep = null;
					return null;
			}
		}

		public override string GetIdentificationAmd(out string outKeep)
		{
			outKeep = null;
			return null;
		}

		public override string GetIdentificationCorr(out string outKeep)
		{
			outKeep = null;
			return null;
		}

		public override string GetIdentificationConformance(out string outKeep)
		{
			switch (_pdfALevel) {
				case PdfALevel.Part1b:
				case PdfALevel.Part2b:
					outKeep = null;
					return "B";
				case PdfALevel.Part2u:
					outKeep = null;
					return "U";
				case PdfALevel.Part1a:
				case PdfALevel.Part2a:
					outKeep = null;
					return "A";
				default:
					outKeep = null;
					return null;
			}
		}
	}

	internal abstract class PdfAssociationConformer: PdfConformer
	{
		/// <summary>
		/// Captures the conformer's Invoke delegate once so that InvokeDelegate can return it
		/// directly.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct Cache
		{
			public readonly ManagedResourceManager.InvokeDelegate Invoke;

			public Cache(PdfConformer conformer)
			{
				Invoke = conformer.Invoke;
			}
		};

		public PdfAssociationConformer(Doc doc)
			: base(doc)
		{
		}

		public void FinishCreate()
		{
			_cache = new Cache(this);
		}

		public override long UnmanagedFlags0
		{
			get { return _unmanagedFlags0; }
		}

		public override long UnmanagedFlags1
		{
			get { return _unmanagedFlags1; }
		}

		public override long UnmanagedFlags2
		{
			get { return _unmanagedFlags2; }
		}

		public override long UnmanagedFlags3
		{
			get { return _unmanagedFlags3; }
		}

		/// <summary>
		/// True when no flag is set, or when every set bit lies in the KeepDocModDate option mask.
		/// That mask is read lazily into static fields shared by all instances, and the barrier
		/// publishes its values before the ready flag. The fourth option word is the constant zero,
		/// so any bit in word 3 gives false.
		/// </summary>
		public bool IsNull
		{
			get {
				if (!_hasUnmanagedOptionFlags) {
					if (_unmanagedFlags0 == 0 && _unmanagedFlags1 == 0 && _unmanagedFlags2 == 0 && _unmanagedFlags3 == 0) {
						return true;
					}
					long[] values = new long[3];
					int count = NValidation.GetConformityFlag(PdfAConformityName.KeepDocModDate, values, values.Length);
					if (count > 0) {
						_unmanagedOptionFlags0 = values[0];
						if (count > 1) {
							_unmanagedOptionFlags1 = values[1];
							if (count > 2) {
								_unmanagedOptionFlags2 = values[2];
							}
						}
					}
					Thread.MemoryBarrier();
					_hasUnmanagedOptionFlags = true;
				}
				return (_unmanagedFlags0 & ~_unmanagedOptionFlags0) == 0
					&& (_unmanagedFlags1 & ~_unmanagedOptionFlags1) == 0
					&& (_unmanagedFlags2 & ~_unmanagedOptionFlags2) == 0
					&& (_unmanagedFlags3 & ~_unmanagedOptionFlags3) == 0;
			}
		}

		static bool _hasUnmanagedOptionFlags;
		static long _unmanagedOptionFlags0;
		static long _unmanagedOptionFlags1;
		static long _unmanagedOptionFlags2;
		const long _unmanagedOptionFlags3 = 0L;

		protected long _unmanagedFlags0;
		protected long _unmanagedFlags1;
		protected long _unmanagedFlags2;
		protected long _unmanagedFlags3;

		public List<string> Errors
		{
			get { return _errorList; }
			set { _errorList = value; }
		}

		public List<string> Messages
		{
			get { return _messageList; }
			set { _messageList = value; }
		}

		/// <summary>
		/// Sets or clears the bits for name in as many words as the native lookup returns, at most
		/// three. Word 3 is never changed, and a count of zero changes nothing.
		/// </summary>
		public void SetFlag(PdfAConformityName name, bool v)
		{
			long[] values = new long[3];
			int count = NValidation.GetConformityFlag(name, values, values.Length);
			if (count <= 0) {
				return;
			}
			if (v) {
				_unmanagedFlags0 |= values[0];
			}
			else {
				_unmanagedFlags0 &= ~values[0];
			}
			if (count <= 1) {
				return;
			}
			if (v) {
				_unmanagedFlags1 |= values[1];
			}
			else {
				_unmanagedFlags1 &= ~values[1];
			}
			if (count <= 2) {
				return;
			}
			if (v) {
				_unmanagedFlags2 |= values[2];
			}
			else {
				_unmanagedFlags2 &= ~values[2];
			}
		}

		Cache _cache;

		/// <summary>
		/// Each read checks the license first, so it throws without a Professional license even
		/// after construction succeeded.
		/// </summary>
		public override ManagedResourceManager.InvokeDelegate InvokeDelegate
		{
			get {
				CheckLicense();
				return _cache.Invoke;
			}
		}

		private static void CheckLicense()
		{
			if (!NSettings.LicenseIsPro()) {
				throw PDFException.Create("You need a Professional license for PDF conformity. You can purchase a Professional license from the WebAlvetor web site.");
			}
		}

		/// <summary>
		/// Neither list is created here, so Errors and Messages must be assigned before ReportError
		/// or ReportMessage is called.
		/// </summary>
		List<string> _errorList;
		List<string> _messageList;

		void AddError(string s)
		{
			_errorList.Add(s);
		}

		void AddMessage(string s)
		{
			_messageList.Add(s);
		}

		public override void ReportError(string s)
		{
			AddError(s);
		}

		public override void ReportMessage(string s)
		{
			AddMessage(s);
		}
	}
}
