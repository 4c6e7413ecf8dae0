using System;
using System.Xml;
using WebAlvetor.ABCpdf9.Internal.Render;
using WebAlvetor.ABCpdf9.Internal.Objects;
using WebAlvetor.ABCpdf9.Internal;

namespace WebAlvetor.ABCpdf9.Internal.Exporters.Office
{
    internal abstract class Drawing : HashableObject, IDisposable
    { // Z ordering base value

        protected const int ZOrderingBase = 25160000;

        // Z ordering interval

        protected const int ZOrderingInterval = 1024;

        // Exporter for this drawing

        protected WordExporter mExporter = null;

        // XML document

        protected XmlDocument mDocument = null;

        // Object id

        protected uint mId = 0;

        /// <summary>
        /// Destructor
        /// </summary>

        // Destructor

        ~Drawing()
        {
            // Runs only from the finalizer, so false tells overrides not to touch other managed
            // objects, which may already be finalized.
            Dispose(false);
        }

        /// <summary>
        /// Dispose of the object
        /// </summary>

        public void Dispose()
        {
            Dispose(true);
            // Cleanup already ran through Dispose(true), so the finalizer is suppressed to keep it
            // from running a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Add a path to the drawing
        /// </summary>
        /// <param name="inPath">Path</param>
        /// <returns>Image relationship id, or null if failed</returns>
        public abstract string AddPath(PdfPath inPath);

        /// <summary>
        /// Add a bitmap to the drawing
        /// </summary>
        /// <param name="inBitmap">Bitmap to add</param>
        /// <returns>Relationship id for bitmap</returns>
        public virtual string AddBitmap(PdfBitmap inBitmap)
        {
            // Drawings that accept bitmaps must override this, because callers reaching the base
            // get NotImplementedException.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Add a rendered bitmap
        /// </summary>
        /// <param name="inBitmap">Rendered bitmap to add</param>
        /// <returns>Relationship id of the bitmap</returns>
        public virtual string AddBitmap(PdfRenderedBitmap inBitmap)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Serialize in an XML node
        /// </summary>
        /// <param name="inRun">Node to serialize into</param>
        /// <param name="inStyle">Initial style</param>
        /// <returns>true if serialized, false otherwise</returns>
        public abstract bool Serialize(XmlElement inRun, Style inStyle);

        // Helpers

        protected virtual void Dispose(bool disposing)
        {
            // The base holds nothing to release, so overrides add their own cleanup here.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Decode extra information for this drawing
        /// </summary>
        /// <param name="inObjectInfo">Information, formatted per drawing</param>
        public virtual void DecodeInfo(string inObjectInfo)
        {
        }

        /// <summary>
        /// Null means this drawing carries no embedded image.
        /// </summary>
        public virtual IEmbeddedImage Image { get { return null; } }

        public abstract double Left { get; }

        public abstract double Top { get; }

        public abstract double Width { get; }

        public abstract double Height { get; }

        /// <summary>
        /// Reads the exporter's page on each access, so mExporter must be set first or this throws
        /// NullReferenceException.
        /// </summary>
        public WordPage Page { get { return mExporter.WordPage; } }

        public WordExporter Exporter { get { return mExporter; } }

        public uint Id { get { return mId; } }

        public virtual bool UseFixedPar { get { return false; } }
    }
}
