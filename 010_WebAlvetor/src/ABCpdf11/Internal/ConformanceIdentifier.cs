/*
 * Asks the native layer for the conformance identification in a document's XMP metadata stream and
 * parses the reply into the Part, Amd, Corr and Conformance fields. FromDoc returns, rather than
 * throws, an exception on failure, and returns null on success or when there is nothing to read.
 */
using System;

namespace WebAlvetor.ABCpdf11.Internal
{
	using WebAlvetor.ABCpdf11.Atoms;
	using WebAlvetor.ABCpdf11.Objects;

	internal struct ConformanceIdentifier
	{
		public string Part;
		public string Amd;
		public string Corr;
		public string Conformance;

		public Exception FromDoc(NDoc doc)
		{
			int object_id;

			object_id = doc.GetInfoInt(doc.Root, "/Metadata:Ref");
			if (object_id == 0) {
				return null;
			}
			NSoup soup = doc.get_Soup();
			String s = null;
			NIndirectObject obj = default(NIndirectObject);
			try {
				obj = XUtils.GetObject(soup, object_id, true, null);
				if (obj.IsNull || obj.get_Atom().Type != AtomType.Stream) {
					return null;
				}
				s = obj.InvokeMethod(ObjectMethod.GetXMPIdentification, 0, 0, null);
			}
			finally {
				// Releasing here covers the early return for non-stream objects as well as an
				// exception from InvokeMethod.
				if (!obj.IsNull) {
					obj.Delete();
				}
			}
			if (s == null) {
				return PDFException.Create("Conformance identification is not supported.");
			}
			if (s == "OK") {
				return null;
			}
			if (!s.StartsWith("OK:", StringComparison.Ordinal)) {
				return PDFException.Create(s);
			}
			// The reply is "OK:", one flag character per field, a space, then each present value
			// ended by a NUL. For example, "OK:1001 2\0B\0" sets Part to "2" and Conformance to
			// "B" and leaves Amd and Corr untouched. Fewer than four flags ends with success.
			int i1 = 3, i2;
			i2 = s.IndexOf(' ', i1);
			if (i2 < 0) {
				return PDFException.Create("Unexpected error.");
			}
			if (i1 >= i2) {
				return null;
			}
			int j = i2 + 1;
			if (!ReadString(s, i1, ref j, ref Part)) {
				return PDFException.Create("Unexpected error.");
			}
			++i1;
			if (i1 >= i2) {
				return null;
			}
			if (!ReadString(s, i1, ref j, ref Amd)) {
				return PDFException.Create("Unexpected error.");
			}
			++i1;
			if (i1 >= i2) {
				return null;
			}
			if (!ReadString(s, i1, ref j, ref Corr)) {
				return PDFException.Create("Unexpected error.");
			}
			++i1;
			if (i1 >= i2) {
				return null;
			}
			if (!ReadString(s, i1, ref j, ref Conformance)) {
				return PDFException.Create("Unexpected error.");
			}
			return null;
		}

		/// <summary>
		/// Flag '1' takes the text from j up to the next NUL and moves j past it, and '0' consumes
		/// nothing. Any other flag, or a missing NUL, fails.
		/// </summary>
		private static bool ReadString(string result, int i, ref int j, ref string outV)
		{
			if (result[i] == '1') {
				int k = j >= result.Length ? -1 : result.IndexOf('\0', j);
				if (k < 0) {
					return false;
				}
				outV = result.Substring(j, k - j);
				j = k + 1;
				return true;
			}
			else if (result[i] == '0') {
				return true;
			}
			return false;
		}
	}
}
