/*
 * Base for objects that read native pointers from a message and then call back into native code.
 * Deserialize must run first. A subclass writes request data through memoryPoolPtr and calls
 * ExecuteNativeFcn with a request id. The native side then reports a string through the status
 * slot, and any value other than "OK" is thrown as an InvalidOperationException.
 */
using System;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf10.Internal;

namespace WebAlvetor.ABCpdf10.Exporters
{
	abstract internal class DeserializableCallback : Deserializable
	{
		[UnmanagedFunctionPointer(CallingConvention.Winapi)]
		private delegate void NativeFcnPtr(IntPtr invoke, IntPtr instance, int id);

		private IntPtr _instancePtr;
		private IntPtr _nativeFcnPtr;
		private NativeFcnPtr _nativeFcn;
		private IntPtr _memoryPoolPtr;
		private IntPtr _statusPtr;

		public override void Deserialize(MessageReader reader)
		{
			_instancePtr = reader.ReadIntPtr();
			_nativeFcnPtr = reader.ReadIntPtr();
			// Cleared so the next ExecuteNativeFcn builds a delegate for the pointer just read,
			// not one cached for an earlier pointer.
			_nativeFcn = null;
			_memoryPoolPtr = reader.ReadIntPtr();
			_statusPtr = reader.ReadIntPtr();
		}

		protected IntPtr memoryPoolPtr
		{
			get
			{
				// Two dereferences: _memoryPoolPtr points at a slot that holds a pointer, and the
				// pointer stored at that target is the pool address returned.
				IntPtr ptr = SafeUtils.Marshal_ReadIntPtr(_memoryPoolPtr);
				return SafeUtils.Marshal_ReadIntPtr(ptr);
			}
		}

		protected string status
		{
			get
			{
				var ptr = SafeUtils.Marshal_ReadIntPtr(_statusPtr);
				return SafeUtils.Marshal_PtrToStringUni(ptr);
			}
		}

		protected void ExecuteNativeFcn(int id)
		{
			if (_nativeFcn == null)
				_nativeFcn = (NativeFcnPtr)SafeUtils.Marshal_GetDelegateForFunctionPointer(_nativeFcnPtr, typeof(NativeFcnPtr));
			_nativeFcn(ManagedInvoke.Data, _instancePtr, id);
			CheckStatus();
		}

		protected void CheckStatus()
		{
			if (status != "OK")
				throw new InvalidOperationException(status);
		}

		/// <summary>
		/// Subclasses lock this around writing the pool and calling ExecuteNativeFcn, so the
		/// request data and its call stay paired.
		/// </summary>
		protected object SyncRoot
		{
			get
			{
				return this;
			}
		}
	}
}
