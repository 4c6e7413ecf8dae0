/*
 * Manages the lifetime of COM objects: ReleaseCOMServer fully releases a COM reference, forces a
 * garbage collection and nulls the caller's variable, and ValidateObject accepts only a non-null
 * COM object. FileProcessingFunc describes a per-document processing callback that takes the
 * document and a CDataExchange by reference and returns an ERetcode.
 */
using System;
using System.Diagnostics.Contracts;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using Utils;
using static FCTaskProc.ITaskProc;
using Microsoft.VisualBasic;
using Microsoft.Win32;


namespace FCTaskProc
{
    internal class CCOMHelper
    {
        public delegate ERetcode FileProcessingFunc(ref object myDoc, ref CDataExchange dataExchange);

        public CCOMHelper()
        {
        }

        /// <summary>
        /// Acts only when appServer is non-null and is a COM object; a managed object is left as it
        /// is and the variable is not cleared.
        /// </summary>
        public static void ReleaseCOMServer(ref object appServer)
        {
            if (Information.IsNothing(RuntimeHelpers.GetObjectValue(appServer)) == false)
            {
                if (Marshal.IsComObject(RuntimeHelpers.GetObjectValue(appServer)) == true)
                {
                    Marshal.FinalReleaseComObject(RuntimeHelpers.GetObjectValue(appServer));
                    // Collecting and then waiting for finalizers lets released wrappers be
                    // finalized before the method returns.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    // Because appServer is passed by ref, this clears the caller's variable, so a
                    // second call does nothing.
                    appServer = null;
                }
            }
        }

        public static bool ValidateObject(object x)
        {
            if (Information.IsNothing(RuntimeHelpers.GetObjectValue(x)))
            {
                return false;
            }
            else
            {
                return Marshal.IsComObject(RuntimeHelpers.GetObjectValue(x));
            }
        }
    }
}
