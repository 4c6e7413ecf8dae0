/*
 * Reads four native pointers from a message and uses them to call a native function with an
 * integer ID. It then reads a status string through a pointer and throws InvalidOperationException
 * carrying that text when it is not "OK".
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf7.Internal.Render
{
	internal class DeserializableCallback : Deserializable
	{
		IntPtr _instancePtr;
		IntPtr _nativeFcnPtr;
		IntPtr _memoryPoolPtr;
		IntPtr _statusPtr;

		public override void Deserialize(MessageReader reader)
		{
			_instancePtr = reader.ReadIntPtr();
			_nativeFcnPtr = reader.ReadIntPtr();
			_memoryPoolPtr = reader.ReadIntPtr();
			_statusPtr = reader.ReadIntPtr();
		}

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void NativeFcnPtr(IntPtr __instance, int id);

		protected IntPtr memoryPoolPtr
		{
			get
			{
				// Two dereferences: _memoryPoolPtr points to a pointer to an array, and the first
				// pointer stored in that array is returned.
				IntPtr arrayPtr = Marshal.ReadIntPtr(_memoryPoolPtr);
				return Marshal.ReadIntPtr(arrayPtr);
			}
		}

		protected String status
		{
			get
			{
				IntPtr strPtr = Marshal.ReadIntPtr(_statusPtr);
				return Marshal.PtrToStringAuto(strPtr);
			}
		}

		protected void ExecuteNativeFcn(int id)
		{
			// Deserialize must run first, because all four pointers start as zero. The delegate
			// uses cdecl, as declared on NativeFcnPtr.
			NativeFcnPtr fcn = (NativeFcnPtr)Marshal.GetDelegateForFunctionPointer(_nativeFcnPtr, typeof(NativeFcnPtr));
			fcn(_instancePtr, id);
			CheckStatus();
		}

		protected void CheckStatus()
		{
			if (status != "OK")
			{
				throw new InvalidOperationException(status);
			}
		}

		protected Object thislock = new Object();
	}
}
