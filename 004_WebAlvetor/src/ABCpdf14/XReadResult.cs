/*
 * Carries the outcome of reading an image: the decoded XImage, the read module and file extension
 * actually used, and horizontal and vertical resolution. Dispose always releases the held image.
 * DisposeImage releases it only when delayLoad is false.
 */
using System;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf14
{
    internal sealed class XReadResult : IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private XImage image;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ReadModuleType actualReadModule;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string actualFileExtension;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double hRes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double vRes;

        /// <summary>
        /// Each resolution is 96 unless a value is passed in.
        /// </summary>
        public XReadResult(double hRes = 96, double vRes = 96)
        {
            HRes = hRes;
            VRes = vRes;
        }

        public XImage Image { get => image; set => image = value; }
        public ReadModuleType ActualReadModule { get => actualReadModule; set => actualReadModule = value; }
        public string ActualFileExtension { get => actualFileExtension; set => actualFileExtension = value; }
        public double HRes { get => hRes; set => hRes = value; }
        public double VRes { get => vRes; set => vRes = value; }

        public void Dispose()
        {
            // release the value reference
            if (Image != null)
            {
                // release the value
                Image.Dispose();
                // Clearing the reference makes a second Dispose call do nothing, so the image is
                // not disposed twice.
                Image = null;
            }
        }

        /// <summary>
        /// When delayLoad is true the image stays held by this result, so a later Dispose still
        /// releases it.
        /// </summary>
        internal void DisposeImage(bool delayLoad)
        {
            if (Image != null && !delayLoad)
            {
                // release the value
                Image.Dispose();
                Image = null;
            }
        }
    }
}
