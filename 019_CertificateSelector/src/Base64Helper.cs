using System;
using System.Text;

namespace CertificateSelector {
	/// <summary>
	/// Byte and text conversions of the selector: store names, file paths and pasted key text travel
	/// as UTF-8 bytes.
	/// </summary>
	internal static class Base64Helper {
		public static byte[] GetBytes(string text) { return text == null ? new byte[0] : Encoding.UTF8.GetBytes(text); }

		public static string GetString(byte[] data) { return data == null ? "" : Encoding.UTF8.GetString(data); }

		public static bool OrdinalEquals(string first, string second) { return string.Equals(first, second, StringComparison.Ordinal); }

		/// <summary>
		/// A copy of the array, so the caller's later changes do not reach the stored bytes.
		/// </summary>
		public static byte[] Copy(byte[] data) { return data == null ? null : (byte[])data.Clone(); }
	}
}
