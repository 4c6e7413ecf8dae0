/*
 * Holds a bitmask of exporter rendering options and pushes it to native code. The boolean
 * properties only change the local mFlags copy. Nothing reaches the native side until Update
 * writes the mask into the callback's shared memory pool and runs the native Update request.
 * Callers must set the properties first and then call Update.
 */
using WebAlvetor.ABCpdf11.Internal;
using WebAlvetor.ABCpdf11.Exporters;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal sealed class ExporterRenderOptions
    {
        private enum RequestId
        {
            Update = 1
        }

        /// <summary>
        /// The int is cast to ExporterFlags unchecked, so bits the enum does not name are kept and
        /// are written back unchanged by Update.
        /// </summary>
        public ExporterRenderOptions(ManagedCallback cb, int flags)
        {
            mCallback = cb;
            mFlags = (ExporterFlags)flags;
        }

        /// <summary>
        /// The lock spans both the pool write and the native call, so another thread using the same
        /// callback cannot overwrite the pool between the two steps. Setting a property without
        /// calling Update afterwards has no effect on the native side.
        /// </summary>
        public void Update()
        {
            lock (mCallback.SyncRoot)
            {
                SafeUtils.Marshal_WriteInt32(mCallback.MemoryPoolPtr, (int)mFlags);
                mCallback.ExecuteNativeFunc((int)RequestId.Update);
            }
        }

        public bool TransferPageData
        {
            get { return (mFlags & ExporterFlags.TransferPageData) != 0; }
            // Each setter touches only its own bit. For example, if mFlags holds TransferPageData
            // plus another bit, setting false applies & ~TransferPageData, which leaves the other
            // bit intact.
            set { mFlags = value ? mFlags | ExporterFlags.TransferPageData : mFlags & ~ExporterFlags.TransferPageData; }
        }

        public bool RequiresTextLayout
        {
            get { return (mFlags & ExporterFlags.RequiresPageLayout) != 0; }
            // This property reads and writes the RequiresPageLayout bit.
            set { mFlags = value ? mFlags | ExporterFlags.RequiresPageLayout : mFlags & ~ExporterFlags.RequiresPageLayout; }
        }

        public bool AllowVerticalTextRuns
        {
            get { return (mFlags & ExporterFlags.AllowVerticalTextRuns) != 0; }
            set { mFlags = value ? mFlags | ExporterFlags.AllowVerticalTextRuns : mFlags & ~ExporterFlags.AllowVerticalTextRuns; }
        }

        public bool UseTextAscentDescent
        {
            get { return (mFlags & ExporterFlags.UseTextAscentDescent) != 0; }
            set { mFlags = value ? mFlags | ExporterFlags.UseTextAscentDescent : mFlags & ~ExporterFlags.UseTextAscentDescent; }
        }

        public bool IgnorePatternAlpha
        {
            get { return (mFlags & ExporterFlags.IgnorePatternAlpha) != 0; }
            set { mFlags = value ? mFlags | ExporterFlags.IgnorePatternAlpha : mFlags & ~ExporterFlags.IgnorePatternAlpha; }
        }

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ExporterFlags mFlags;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ManagedCallback mCallback;
    }
}
