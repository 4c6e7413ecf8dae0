using System;
using System.ComponentModel;
using System.Drawing;
using WebAlvetor.ABCpdf9.Internal;
using WebAlvetor.ABCpdf9.Objects;

namespace WebAlvetor.ABCpdf9.Operations
{
    /// <summary>
    /// Operation to capture a display list of a page in a document and produce multiple renderings.
    /// </summary>
    [Category("Component")]
    [Description("Operation to capture a display list of a page in a document and produce multiple renderings.")]
    public sealed class RenderDLOperation : Operation
    {
        /// <summary>
        /// RenderDLOperation constructor.
        /// Your document must be of type PDF and contain at least one page to render.
        /// Make sure your document has one document loaded with a single page
        /// before using this filter.
        /// </summary>
        [Category("Settings")]
        [Description("RenderDLOperation constructor.")]
        public RenderDLOperation(Doc doc)
            : base()
        {
            // The page is fixed here from the document's current page; later changes to doc.Page
            // do not change which page this operation renders.
            mPage = doc.mObjects[doc.Page] as Page;
            mRect = new XRect();
            doc.Rendering.ApplyMetadata();
            mRenderOptions = new NRenderOpts();
            mRenderOptions = mPage.mIndirectObject.RenderInit();
            // The display list is captured once, with the options as initialised above. Properties
            // set afterwards only affect rendering in GetBitmap.
            CapturePage();
            // Keeps the page reachable until the native calls above have returned, so it cannot be
            // finalized while they still use it.
            GC.KeepAlive(mPage);
        }

        ///<summary>
        /// RenderOperation destructor.
        /// Make sure DisposeOperation is called when you
        /// have finished with this filter to disconnect the
        /// filter from the document.
        ///</summary>
        [Category("Settings")]
        [Description("RenderOperation destructor.")]
        ~RenderDLOperation() 
        { 
            Dispose(false);
        }

// start exposed interface

        ///<summary>
        /// Dispose of the Operation.
        /// This instructs the operation to remove itself from
        /// the loaded document. Make sure you always call DisposeOperation
        /// when you're done with a document.
        ///</summary>
        [Category("Settings")]
        [Description("Dispose of the Operation.")]
        protected override void Dispose(bool disposing)
        {
            mRenderOptions.Delete();
            // A fresh instance replaces the deleted one, so a second Dispose call deletes that
            // fresh instance rather than the one already deleted.
            mRenderOptions = new NRenderOpts();
            if (mDL != IntPtr.Zero)
            {
                OperationSentry sentry = new OperationSentry();
                sentry.RenderDisposeDL(mPage.mIndirectObject, mDL);
                mDL = IntPtr.Zero;
            }
            // mPage is still needed above to release the display list, so it is cleared only after
            // that. It is cleared only on explicit disposal, not from the finalizer.
            if (disposing) mPage = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Capture the current page display list into an internal display list
        /// </summary>
        public void CapturePage()
        {
            ObjectSoup objectSoup = mPage.mObjects;
            if (objectSoup == null)
                throw PDFException.Create(@"Page does not exist within an ObjectSoup.");
            OperationSentry sentry = new OperationSentry();
            if (mDL != IntPtr.Zero)
            {
                sentry.RenderDisposeDL(mPage.mIndirectObject, mDL);
                mDL = IntPtr.Zero;
            }
            mDL = sentry.RenderCaptureDL(mPage.mIndirectObject, mRenderOptions);
            GC.KeepAlive(mPage);
        }

        /// <summary>
        /// Renders from the list captured earlier, so page edits made after capture appear only
        /// after CapturePage is called again.
        /// </summary>
        [Category("Operation")]
        [Description("Renders the current display list to the bitmap.")]
        public Bitmap GetBitmap()
        {
            ObjectSoup objectSoup = mPage.mObjects;
            if (objectSoup == null)
                throw PDFException.Create(@"Page does not exist within an ObjectSoup.");
            // The crop box is read from mRect on every call, so the rectangle as it is when
            // GetBitmap runs is the one used.
            mRenderOptions.SetCropBox(mRect.mRect);
            OperationSentry sentry = new OperationSentry();
            Bitmap bmp = sentry.RenderBitmapFromDL(mPage.mIndirectObject, mRenderOptions, mDL);
            GC.KeepAlive(mPage);
            return bmp;
        }

        /// <summary>
        /// The minimum line width (in pixels).
        /// </summary>
        [Category("Settings")]
        [Description("The minimum line width (in pixels).")]
        public double MinStrokedLineWidth
        {
            get { return mRenderOptions.MinStrokedLineWidth; }
            set { mRenderOptions.MinStrokedLineWidth = value; }
        }

        /// <summary>
        /// Pixels per inch.
        /// </summary>
        [Category("Settings")]
        [Description("Pixels per inch.")]
        public double DotsPerInch
        {
            get { return mRenderOptions.DotsPerInch; }
            set { mRenderOptions.DotsPerInch = value; }
        }

        /// <summary>
        /// Pixels per inch along X axis.
        /// </summary>
        [Category("Settings")]
        [Description("Pixels per inch along X axis.")]
        public double DotsPerInchX
        {
            get { return mRenderOptions.DotsPerInchX; }
            set { mRenderOptions.DotsPerInchX = value; }
        }

        /// <summary>
        /// Pixels per inch along Y axis.
        /// </summary>
        [Category("Settings")]
        [Description("Pixels per inch along Y axis.")]
        public double DotsPerInchY
        {
            get { return mRenderOptions.DotsPerInchY; }
            set { mRenderOptions.DotsPerInchY = value; }
        }

        /// <summary>
        /// The current rendering rectangle.
        /// </summary>
        [Category("Settings")]
        [Description("The current rendering rectangle.")]
        public XRect Rect
        {
			get { return mRect; }
        }

// start private interface

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private NRenderOpts mRenderOptions;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Page mPage;

        /// <summary>
        /// IntPtr.Zero means no list is held, and Dispose then skips releasing it.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private IntPtr mDL;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private XRect mRect;
    }
}
