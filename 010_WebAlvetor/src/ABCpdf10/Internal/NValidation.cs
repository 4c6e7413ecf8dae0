/*
 * Exposes three native queries that fill caller-supplied long arrays with flag values. Each
 * forwards ManagedInvoke.Data, the array and a count to the 32-bit or 64-bit library as
 * Product.Uses32Bit selects, and returns the native int result unchanged.
 */
using System;
using System.Runtime;
using System.Security;
using System.Runtime.InteropServices;

using WebAlvetor.ABCpdf10.Internal.PdfA;

namespace WebAlvetor.ABCpdf10.Internal
{
	[SecuritySafeCritical()]
	internal static class NValidation
	{
		/// <summary>
		/// long[] is blittable and pinned for the call, so values the native side writes show up in
		/// outFlags without an Out attribute. count is passed as given and not checked against
		/// outFlags.Length here, so callers have to keep it within the array.
		/// </summary>
		public static int GetValidationFlags(long[] outFlags, int count)
		{
			return Product.Uses32Bit
				? N.GetValidationFlags_32(ManagedInvoke.Data, outFlags, count) // int ABCpdf10-32.dll!NValidation_GetValidationFlags(NInvoke* invoke, long* outFlags, int count);
				: N.GetValidationFlags_64(ManagedInvoke.Data, outFlags, count); // int ABCpdf10-64.dll!NValidation_GetValidationFlags(NInvoke* invoke, long* outFlags, int count);
		}
		/// <summary>
		/// varCount is forwarded unchanged, alongside the buffer and count.
		/// </summary>
		public static int GetConformityFlags(int varCount, long[] outFlags, int count)
		{
			return Product.Uses32Bit
				? N.GetConformityFlags_32(ManagedInvoke.Data, varCount, outFlags, count) // int ABCpdf10-32.dll!NValidation_GetConformityFlags(NInvoke* invoke, int varCount, long* outFlags, int count);
				: N.GetConformityFlags_64(ManagedInvoke.Data, varCount, outFlags, count); // int ABCpdf10-64.dll!NValidation_GetConformityFlags(NInvoke* invoke, int varCount, long* outFlags, int count);
		}
		/// <summary>
		/// The enum is cast to int, so the native side receives the numeric value of the
		/// PdfAConformityName member.
		/// </summary>
		public static int GetConformityFlag(PdfAConformityName name, long[] outFlags, int count)
		{
			return Product.Uses32Bit
				? N.GetConformityFlag_32(ManagedInvoke.Data, (int)name, outFlags, count) // int ABCpdf10-32.dll!NValidation_GetConformityFlag(NInvoke* invoke, int name, long* outFlags, int count);
				: N.GetConformityFlag_64(ManagedInvoke.Data, (int)name, outFlags, count); // int ABCpdf10-64.dll!NValidation_GetConformityFlag(NInvoke* invoke, int name, long* outFlags, int count);
		}
		
		/// <summary>
		/// Follows the same pattern as the other wrappers: one declaration per library bitness
		/// under a shared entry name, Cdecl, with the security stack walk suppressed.
		/// </summary>
		[SuppressUnmanagedCodeSecurity()]
		static class N
		{
			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NValidation_GetValidationFlags")]
			public extern static int GetValidationFlags_32(IntPtr invoke, long[] outFlags, int count);
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NValidation_GetValidationFlags")]
			public extern static int GetValidationFlags_64(IntPtr invoke, long[] outFlags, int count);

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NValidation_GetConformityFlags")]
			public extern static int GetConformityFlags_32(IntPtr invoke, int varCount, long[] outFlags, int count);
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NValidation_GetConformityFlags")]
			public extern static int GetConformityFlags_64(IntPtr invoke, int varCount, long[] outFlags, int count);

			[DllImport(Product.Dll32, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NValidation_GetConformityFlag")]
			public extern static int GetConformityFlag_32(IntPtr invoke, int name, long[] outFlags, int count);
			
			[DllImport(Product.Dll64, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = true, SetLastError = true, EntryPoint = "NValidation_GetConformityFlag")]
			public extern static int GetConformityFlag_64(IntPtr invoke, int name, long[] outFlags, int count);
		}
	}
}
