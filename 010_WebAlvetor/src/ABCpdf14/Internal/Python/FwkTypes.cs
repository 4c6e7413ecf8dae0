/*
 * Looks up framework types by name with Type.GetType and caches each result, including a null one,
 * so later calls read the cache instead of searching again. Each method returns whether the lookup
 * found the type.
 */
using System;
using System.Threading;
using Runtime = WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Python {
    internal static class FwkTypes {
        static Type iRODicType;
        static Type iROLstType;
        static Type extDispInfoType;
        static bool GotIROLst = false;
        static bool GotIRODic = false;
        static bool GotExcp = false;

        public static bool GetIReadOnlyList(out Type type) {
            if(GotIROLst) {
                type = Interlocked.CompareExchange(ref iROLstType, null, null);
            } else {
                // On the first call the result is stored before the barrier and the flag is set
                // after it, so a thread that sees the flag also sees the stored type.
                type = iROLstType = Type.GetType(ad.bjx(1461157487));
                Thread.MemoryBarrier();
                GotIROLst = true;
            }
            return type != null;
        }
        public static bool GetIReadOnlyDictionary(out Type type) {
            if(GotIRODic) {
                type = Interlocked.CompareExchange(ref iRODicType, null, null);
            } else {
                type = iRODicType = Type.GetType(ad.bjx(1461157438));
                Thread.MemoryBarrier();
                GotIRODic = true;
            }
            return type != null;
        }
    }
}
