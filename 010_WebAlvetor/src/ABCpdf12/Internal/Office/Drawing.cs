/*
 * Base for drawings that subclasses fill with paths and serialize into an XML element, sharing an
 * exporter and XML document through protected fields. Page and Exporter read through mExporter, so
 * a subclass must set it first. Explicit disposal and the finalizer both route through the virtual
 * Dispose(bool).
 */
using System;
using System.Xml;
using ProxyObjects;
using WebAlvetor.ABCpdf12.Exporters;

namespace WebAlvetor.ABCpdf12.Internal.Office
{
    internal abstract class Drawing<ProxyFactoryT, PathT> : HashableObject, IDisposable
        where ProxyFactoryT : IProxyFactory<ProxyFactoryT, PathT>, new()
    {
        protected const int ZOrderingBase = 25160000;
        protected const int ZOrderingInterval = 0x400;

        protected WordExporter<ProxyFactoryT, PathT> mExporter;
        protected XmlDocument mDocument;

        protected Drawing() { }
        ~Drawing() { Dispose(false); }

        #region IDispose
        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer must not call Dispose(false) again.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// True when called from Dispose, false from the finalizer; overrides do their cleanup
        /// here.
        /// </summary>
        protected virtual void Dispose(bool a)
        {
            GC.KeepAlive(this);
        }
        #endregion

        #region Exported
        public abstract string AddPath(PathObject p, in RenderImage.EncodeParam a);
        /// <summary>
        /// Subclasses that do not override this throw when given a bitmap.
        /// </summary>
        public virtual string AddBitmap(ImageBitmap a) { throw new NotImplementedException(); }
        public virtual void DecodeInfo(string a) { }
        public abstract bool Serialize(XmlElement e);
        #endregion

        #region Helpers
        public virtual IEmbeddedImage Image => null;
        public WordPage Page => mExporter.WordPage;
        public WordExporter<ProxyFactoryT, PathT> Exporter => mExporter;
        public virtual bool UseFixedPar => false;
        #endregion

        #region Properties
        public abstract uint Id { get; }
        public abstract double Left { get; }
        public abstract double Top { get; }
        public abstract double Width { get; }
        public abstract double Height { get; }
        #endregion
    }
}
