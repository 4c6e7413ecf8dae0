/*
 * Wraps an unnamed Windows kernel semaphore as a WaitHandle: the constructor creates it and stores
 * its handle, inherited waits take one count, and AddOne gives one back.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security.Permissions;
using System.Security;

namespace WebAlvetor.ABCpdf7.Internal
{
    sealed class Semaphore : WaitHandle
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr CreateSemaphore(IntPtr lpSemaphoreAttributes, int lInitialCount, int lMaximumCount, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool ReleaseSemaphore(IntPtr hSemaphore, int lReleaseCount, out int lpPreviousCount);

        /// <summary>
        /// Starts with one free count out of a maximum of one, so only one holder at a time.
        /// </summary>
        public Semaphore() : this(1, 1) { }

        [SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public Semaphore(int initialCount, int maximumCount)
        {
            if (initialCount < 0 || initialCount > maximumCount) throw new ArgumentOutOfRangeException("initialCount");
            if (maximumCount < 1) throw new ArgumentOutOfRangeException("maximumCount");
            IntPtr sh = CreateSemaphore(IntPtr.Zero, initialCount, maximumCount, null);
            // Win32Exception with no arguments reads the error code recorded because SetLastError
            // is true.
            if (sh == InvalidHandle || sh == IntPtr.Zero) throw new Win32Exception();
            Handle = sh;
        }

        [SecurityPermissionAttribute(SecurityAction.Assert, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public void AddOne()
        {
            int temp_prev_count;
            // Releasing past the maximum fails, so with the default (1,1) calling AddOne before
            // any wait throws.
            if (!ReleaseSemaphore(Handle, 1, out temp_prev_count)) throw new Win32Exception();
        }
    }
}
