/*
 * Lets managed code ask native code to act on one native instance through a raw function pointer,
 * then reads a status string that the native side writes back. ExecuteNativeFunc turns the pointer
 * into a delegate on first use and calls it with a request id. It then throws
 * InvalidOperationException carrying the status text unless that text is "OK". MemoryPoolPtr and
 * Status read through the stored pointers at call time, so they show whatever native code last
 * wrote. SerializableString locks SyncRoot around writing the pool slot and executing, because
 * both steps share one slot.
 */
#region Using directives

using System;
using System.Runtime.InteropServices;

#endregion

// ReSharper disable CheckNamespace
namespace WebAlvetor.ABCpdf11.Internal
// ReSharper restore CheckNamespace
{
    sealed class ManagedCallback
    {
        #region Constructor(s)

        public ManagedCallback(IntPtr instancePtr, IntPtr nativeFuncPtr, IntPtr memoryPoolPtr, IntPtr statusPtr)
        {
            mInstancePtr = instancePtr;
            mNativeFuncPtr = nativeFuncPtr;
            mNativeFunc = null;
            mMemoryPoolPtr = memoryPoolPtr;
            mStatusPtr = statusPtr;
        }

        #endregion

        #region Public members

        public void ExecuteNativeFunc(int id)
        {
            if (mNativeFunc == null)
                mNativeFunc = (NativeFuncPtr)SafeUtils.Marshal_GetDelegateForFunctionPointer(mNativeFuncPtr, typeof(NativeFuncPtr));

            mNativeFunc(ManagedInvoke.Data, mInstancePtr, id);
            CheckStatus();
        }

        /// <summary>
        /// Follows two levels of indirection from the stored pointer; the value reached is the
        /// address that callers write into.
        /// </summary>
        public IntPtr MemoryPoolPtr 
        { 
            get {
                    IntPtr result = SafeUtils.Marshal_ReadIntPtr(mMemoryPoolPtr);
                    return SafeUtils.Marshal_ReadIntPtr(result);
                }
        }

        public object SyncRoot { get { return this; } }

        #endregion

        #region Private members

        string Status
        {
            get
            {
                IntPtr statusStrPtr = SafeUtils.Marshal_ReadIntPtr(mStatusPtr);
                return SafeUtils.Marshal_PtrToStringUni(statusStrPtr);
            }
        }

        void CheckStatus()
        {
            if (Status != "OK")
                throw new InvalidOperationException(Status);
        }

        #endregion

        #region Data members

        /// <summary>
        /// Winapi selects the platform's default unmanaged calling convention; this signature must
        /// match the native function exactly.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        delegate void NativeFuncPtr(IntPtr invoke, IntPtr instance, int id);

        IntPtr          mInstancePtr;
        IntPtr          mNativeFuncPtr;
        NativeFuncPtr   mNativeFunc;
        IntPtr          mMemoryPoolPtr;
        IntPtr          mStatusPtr;

        #endregion
    }
}
