/*
 * Sends a string to native code through a ManagedCallback and remembers the last value sent. Set
 * converts the string to a BSTR, writes it into the callback's memory pool slot and runs the
 * SetInfo request. It holds the callback's lock throughout, so no other writer can replace the
 * slot between the write and the call.
 */
#region Using directives

using System;
using System.Diagnostics;

#endregion

// ReSharper disable CheckNamespace
namespace WebAlvetor.ABCpdf11.Internal
// ReSharper restore CheckNamespace
{
    sealed class SerializableString
    {
        enum RequestId { SetInfo = 1 }

        internal SerializableString(ManagedCallback callbackObj, string str)
        {
            mCallbackObj = callbackObj;
            Info = str;
        }

        public void Set()
        {
            Set(Info);
        }

        public void Set(string hash)
        {
            var hashBstr = IntPtr.Zero;
            try
            {
                hashBstr = SafeUtils.Marshal_StringToBSTR(hash);
                lock (mCallbackObj.SyncRoot)
                {
                    SafeUtils.Marshal_WriteIntPtr(mCallbackObj.MemoryPoolPtr, hashBstr);
                    mCallbackObj.ExecuteNativeFunc((int)RequestId.SetInfo);
                }
            }
            finally 
            {
                // Freed in finally, so the BSTR is released even when the native call reports
                // failure.
                SafeUtils.Marshal_FreeBSTR(hashBstr);
            }
            // Info changes only after the native call has succeeded, because a failed status
            // throws before this line.
            if (hash != Info)
                Info = hash;
        }

        public string Info { get; private set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ManagedCallback mCallbackObj;
    }

}
