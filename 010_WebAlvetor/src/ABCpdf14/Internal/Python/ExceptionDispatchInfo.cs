/*
 * Captures an exception for a later rethrow, using reflection to find a runtime dispatch-info type
 * and its members. When that type or one of its members is missing, it falls back to keeping the
 * exception itself and an instance method on Exception. LoadMethods fills the static reflection
 * fields and then sets a flag, so later calls skip the lookups. Each instance holds either the
 * runtime object or the raw exception, and SourceException and Throw branch on which one it is.
 */
using System;
using System.Threading;
using System.Reflection;
using Runtime = WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Python {
    // This class represents a captured exception as an in memory object
    // that can later be thrown, preserving the original stack trace.
    internal sealed class ExceptionDispatchInfo {
        static Type exDispatchInfoType;
        static PropertyInfo sourceExceptionProperty;
        static MethodInfo extractStackTraceMethod;
        static MethodInfo throwMethod;
        static MethodInfo prepForRemoting;
        static bool methodsLoaded = false;

        static void LoadMethods() {
            if(methodsLoaded) {
                return;
            }

            Type[] argTypes = new Type[] { };

            // Each lookup depends on the one before, so extractStackTraceMethod is set only when
            // the type, the property and prepForRemoting were all found.
            exDispatchInfoType = Type.GetType(ad.bjx(1461157885));
            if(exDispatchInfoType != null) {
                sourceExceptionProperty = exDispatchInfoType.GetProperty(ad.bjx(1461157824),
                    (BindingFlags.Instance | BindingFlags.Public), null, typeof(Exception),
                    argTypes, null);
                if(sourceExceptionProperty != null) {
                    prepForRemoting = exDispatchInfoType.GetMethod(ad.bjx(1461157802), (BindingFlags.Instance | BindingFlags.Public),
                        null, argTypes, null);
                }

                if(prepForRemoting != null) {
                    extractStackTraceMethod = exDispatchInfoType.GetMethod(ad.bjx(1461157790), (BindingFlags.Static | BindingFlags.Public),
                                    null, new Type[] { typeof(Exception) }, null);
                }
            }

            // The Exception method is looked up only for the fallback path.
            if(extractStackTraceMethod == null) {
                throwMethod = typeof(Exception).GetMethod(ad.bjx(1461157776), (BindingFlags.Instance | BindingFlags.NonPublic),
                    null, argTypes, null);
            }

            // The barrier comes before the flag, so a thread that sees methodsLoaded as true also
            // sees the fields written above.
            Thread.MemoryBarrier();
            methodsLoaded = true;
        }

        object exDispatchInfoInstance;

        ExceptionDispatchInfo(object edi) {
            exDispatchInfoInstance = edi;
        }

        #region Public methods
        public static ExceptionDispatchInfo Capture(Exception source) {
            LoadMethods();
            // CompareExchange with null as both the new value and the comparand reads the field
            // atomically without changing it.
            MethodInfo extractStackFromEDIMI = Interlocked.CompareExchange(ref extractStackTraceMethod, null, null);
            // A null source is rejected only on the fallback path; otherwise it is handed to the
            // runtime method.
            if(extractStackFromEDIMI == null && source == null) {
                throw new ArgumentNullException(ad.bjx(1461157498));
            } else {
                // The stored object is the runtime method's result or, on the fallback path, the
                // source exception.
                object tempEDI = (extractStackFromEDIMI == null) ? source : extractStackFromEDIMI.Invoke(null, new Object[] { source });
                if(tempEDI != null) {
                    return new ExceptionDispatchInfo(tempEDI);
                }
            }

            return null;
        }

        public Exception SourceException {
            get {
                Exception ex = exDispatchInfoInstance as Exception;
                PropertyInfo srcExProp = Interlocked.CompareExchange(ref sourceExceptionProperty, null, null);
                // A raw exception is returned directly; a runtime object is read through the
                // property found by LoadMethods.
                return (ex != null) ? ex : ((Exception)srcExProp.GetValue(exDispatchInfoInstance, null));
            }
        }

        public void Throw() {
            Exception ex = exDispatchInfoInstance as Exception;
            // On the fallback path, the Exception method is invoked first when it was found, and
            // then the exception is thrown.
            if(ex != null) {
                MethodInfo throwMI = Interlocked.CompareExchange(ref throwMethod, null, null);
                if(throwMI != null) {
                    throwMI.Invoke(ex, null);
                }
                throw ex;
            } else {
                MethodInfo prepMI = Interlocked.CompareExchange(ref prepForRemoting, null, null);
                prepMI.Invoke(exDispatchInfoInstance, null);
            }
        }
        #endregion Public methods
    }
}
