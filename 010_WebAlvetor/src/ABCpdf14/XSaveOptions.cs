/*
 * Holds the save settings of one Doc. Most properties read and write an NSaveOptions built from
 * the Doc's inner mDoc. Refactor, Preflight, CompressMetadata and CompressionLevel instead go
 * through the Doc's GetInfo and SetInfo calls, and Template and TemplateData live only in this
 * object. Each access to mOptions is followed by keeping mDoc alive, so the Doc stays reachable
 * until that access has returned. The nested ExportArgs is stored in mOptions when a page
 * separator delegate is set; SetExporter and WritePageSeparator are then called on it through
 * NSaveOptions.IExportArgs, and the user delegate receives that same object to reach the
 * exporter's writer or the default separator.
 */
namespace WebAlvetor.ABCpdf14
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    using WebAlvetor.ABCpdf14.Internal;

    /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions"]/*'/>
    [Guid("0130C401-7B28-4141-9E41-ECBF149EACAE")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IXSaveOptions))]
    [ProgId("ABCpdf14.XSaveOptions")]
    [Category("Component")]
    [Description("XSaveOptions Class.")]
    public class XSaveOptions : IXSaveOptions
    {
        /// <summary>
        /// The Doc these options belong to; readonly, so the link cannot change, and it is passed
        /// to every keep-alive call below.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Doc mDoc;
        /// <summary>
        /// Not readonly because Clear replaces it with its default value; built in the constructor
        /// from the Doc's inner mDoc.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal NSaveOptions mOptions;
        /// <summary>
        /// Template and TemplateData are kept only in this object and not in mOptions, which is why
        /// ResetManaged clears them separately.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mTemplate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private XSaveTemplateData mTemplateData;

        // internal
        internal XSaveOptions(Doc inDoc)
        {
            // mDoc must be assigned first because the NSaveOptions is built from mDoc.mDoc; the
            // KeepAlive after it keeps the Doc reachable until that construction has finished.
            mDoc = inDoc;
            mOptions = new NSaveOptions(mDoc.mDoc);
            GC.KeepAlive(mDoc);
        }

        /// <summary>
        /// Explicit interface member, reachable only through IXSaveOptions; it returns the shared
        /// ComFactory.Instance rather than anything tied to this Doc.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IComFactory IXSaveOptions.ComFactory
        {
            get { return ComFactory.Instance; }
        }

        /// <summary>
        /// Drops the NSaveOptions built for the Doc by replacing it with the type's default value;
        /// Template and TemplateData are left as they are.
        /// </summary>
        internal void Clear()
        {
            mOptions = default(NSaveOptions);
        }

        /// <summary>
        /// Resets through the ResetManaged method of mOptions and then forgets the template path
        /// and data; settings stored through mDoc.SetInfo, such as Refactor or CompressionLevel,
        /// are not touched here.
        /// </summary>
        internal void ResetManaged()
        {
            mOptions.ResetManaged();
            mTemplate = null;
            mTemplateData = null;
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.Remap"]/*'/>
        [Category("Settings")]
        [Description("Whether to reduce size by remapping objects.")]
        public virtual bool Remap
        {
            // Pattern shared by the mOptions-backed properties: the getter passes mDoc and the
            // read value to XUtils.KeepAlive, and the setter writes mOptions and then calls
            // GC.KeepAlive(mDoc), so the Doc is still reachable when the mOptions access returns.
            get { return XUtils.KeepAlive(mDoc, mOptions.Remap); }
            set { mOptions.Remap = value; GC.KeepAlive(mDoc); }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.Linearize"]/*'/>
        [Category("Settings")]
        [Description("Whether to linearize the output for fast web viewing.")]
        public virtual bool Linearize
        {
            get { return XUtils.KeepAlive(mDoc, mOptions.Linearize); }
            set { mOptions.Linearize = value; GC.KeepAlive(mDoc); }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.Incremental"]/*'/>
        [Category("Settings")]
        [Description("Whether to use incremental update to preserve the validity of signature fields.")]
        public virtual bool Incremental
        {
            get { return XUtils.KeepAlive(mDoc, mOptions.Incremental); }
            set { mOptions.Incremental = value; GC.KeepAlive(mDoc); }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.CompressObjects"]/*'/>
        [Category("Settings")]
        [Description("Whether to use object stream compression to reduce the size of documents.")]
        public virtual bool CompressObjects
        {
            get { return XUtils.KeepAlive(mDoc, mOptions.CompressObjects); }
            set { mOptions.CompressObjects = value; GC.KeepAlive(mDoc); }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.IDUpdate"]/*'/>
        [Category("Settings")]
        [Description("Whether to update the file version identifier.")]
        public virtual bool IDUpdate
        {
            get { return XUtils.KeepAlive(mDoc, mOptions.IDUpdate); }
            set { mOptions.IDUpdate = value; GC.KeepAlive(mDoc); }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.IDConstant"]/*'/>
        [Category("Settings")]
        [Description("Whether to assign a constant file version identifier.")]
        public virtual bool IDConstant
        {
            get { return XUtils.KeepAlive(mDoc, mOptions.IDConstant); }
            set { mOptions.IDConstant = value; GC.KeepAlive(mDoc); }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.IDHexadecimal"]/*'/>
        [Category("Settings")]
        [Description("Whether to assign non-ASCII file identifiers.")]
        public virtual bool IDHexadecimal
        {
            get { return XUtils.KeepAlive(mDoc, mOptions.IDHexadecimal); }
            set { mOptions.IDHexadecimal = value; GC.KeepAlive(mDoc); }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.FileExtension"]/*'/>
        [Category("Settings")]
        [Description("The file extension when the target is specified not with a path or a file name.")]
        public virtual string FileExtension
        {
            get { return XUtils.KeepAlive(mDoc, mOptions.FileExtension); }
            set { mOptions.FileExtension = value; GC.KeepAlive(mDoc); }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.Template"]/*'/>
        [Category("Settings")]
        [Description("The path to the template file.")]
        public virtual string Template
        {
            // Plain field access with no keep-alive, since mOptions is not involved.
            get { return mTemplate; }
            set { mTemplate = value; }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.TemplateData"]/*'/>
        [Category("Settings")]
        [Description("The template data.")]
        public virtual XSaveTemplateData TemplateData
        {
            // Holds a reference to the caller's XSaveTemplateData, so changes made to that object
            // after assignment are seen through this property.
            get { return mTemplateData; }
            set { mTemplateData = value; }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.Folder"]/*'/>
        [Category("Settings")]
        [Description("The folder in which additional files are saved (images, fonts, etc).")]
        public string Folder
        {
            get { return XUtils.KeepAlive(mDoc, mOptions.Folder); }
            set { mOptions.Folder = value; GC.KeepAlive(mDoc); }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.SaveQuality"]/*'/>
        [Category("Settings")]
        [Description("The quality for lossy image compression (0 to 100).")]
        public int SaveQuality
        {
            // The value is passed on as given; no check against the 0 to 100 range happens in this
            // class.
            get { return XUtils.KeepAlive(mDoc, mOptions.SaveQuality); }
            set { mOptions.SaveQuality = value; GC.KeepAlive(mDoc); }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.AutoTag"]/*'/>
        public virtual bool AutoTag
        {
            get { return XUtils.KeepAlive(mDoc, mOptions.AutoTag); }
            set { mOptions.AutoTag = value; GC.KeepAlive(mDoc); }
        }

        /// <summary>
        /// Internal only. Written out in three steps instead of using XUtils.KeepAlive: the option
        /// is read into a local, mDoc is kept alive, then the local is returned, so the keep-alive
        /// comes after the read.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal AutoTagOperation.DetagOption Detag
        {
            get
            {
                AutoTagOperation.DetagOption option = mOptions.Detag;
                GC.KeepAlive(mDoc);
                return option;
            }
            set
            {
                mOptions.Detag = value;
                GC.KeepAlive(mDoc);
            }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.Compact"]/*'/>
        public virtual bool Compact
        {
            get { return XUtils.KeepAlive(mDoc, mOptions.Compact); }
            set { mOptions.Compact = value; GC.KeepAlive(mDoc); }
        }

        /// <summary>
        /// Carries only designer attributes and no XML doc include; the getter uses the same read,
        /// keep-alive, return order as Detag.
        /// </summary>
        [Category("Settings")]
        [Description("How to implement paths, valid values depend on exporter format.")]
        public EmbeddedGraphicsType EmbeddedGraphics
        {
            get
            {
                EmbeddedGraphicsType type = mOptions.EmbeddedGraphics;
                GC.KeepAlive(mDoc);
                return type;
            }
            set
            {
                mOptions.EmbeddedGraphics = value;
                GC.KeepAlive(mDoc);
            }
        }

        /// <summary>
        /// Same three-step pattern as EmbeddedGraphics; no check of the enum value happens in this
        /// class before it is stored in mOptions.
        /// </summary>
        [Category("Settings")]
        [Description("The font substitution type.")]
        public FontSubstitutionType FontSubstitution
        {
            get
            {
                FontSubstitutionType type = mOptions.FontSubstitution;
                GC.KeepAlive(mDoc);
                return type;
            }
            set
            {
                mOptions.FontSubstitution = value;
                GC.KeepAlive(mDoc);
            }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.FontSubstitutionType"]/*'/>
        [Category("Settings")]
        [Description("The font substitution type.")]
        public enum FontSubstitutionType
        {
            /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.FontSubstitutionType.Automatic"]/*'/>
            [Category("Settings")]
            [Description("Use a sensible default font substitution type.")]
            Automatic,

            /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.FontSubstitutionType.Always"]/*'/>
            [Category("Settings")]
            [Description("Always substitute fonts with those installed on the machine.")]
            Always,

            /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.FontSubstitutionType.Missing"]/*'/>
            [Category("Settings")]
            [Description("Only substitute fonts which are missing or could not be converted to open type.")]
            Missing,
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.EmbeddedGraphicsType"]/*'/>
        [Category("Settings")]
        [Description("Specify the type of graphic paths.")]
        public enum EmbeddedGraphicsType
        {
            /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.EmbeddedGraphicsType.Automatic"]/*'/>
            [Category("Settings")]
            [Description("Use a sensible default type for the exporter.")]
            Automatic,

            /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.EmbeddedGraphicsType.None"]/*'/>
            [Category("Settings")]
            [Description("Do not embed graphics in the final output.")]
            None,

            /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.EmbeddedGraphicsType.Image"]/*'/>
            [Category("Settings")]
            [Description("Render graphics using images, valid for MS Word and HTML exporters.")]
            Image,

            /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.EmbeddedGraphicsType.Vml"]/*'/>
            [Category("Settings")]
            [Description("Render graphics via VML, valid for MS Word exporter.")]
            Vml,

            /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.EmbeddedGraphicsType.Html5Canvas"]/*'/>
            [Category("Settings")]
            [Description("Render graphics via HTML 5 Canvas, valid for HTML exporter.")]
            Html5Canvas,

            /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.EmbeddedGraphicsType.Html5WebGL"]/*'/>
            [Category("Settings")]
            [Description("Render graphics via HTML 5 Canvas, valid for HTML exporter.")]
            Html5WebGL,
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.Refactor"]/*'/>
        [Category("Settings")]
        [Description("Whether duplicate objects should be detected and factored out.")]
        public virtual bool Refactor
        {
            // These settings bypass mOptions and are stored on the Doc itself through GetInfoBool
            // and SetInfo with id 0 and a fixed key, so they are not part of the NSaveOptions
            // built in the constructor.
            get { return mDoc.GetInfoBool(0, ad.bjx(1460778121)); }
            set { mDoc.SetInfo(0, ad.bjx(1460778121), value); }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.Preflight"]/*'/>
        [Category("Settings")]
        [Description("Whether to preflight objects in the document.")]
        public virtual bool Preflight
        {
            get { return mDoc.GetInfoBool(0, ad.bjx(1460775802)); }
            set { mDoc.SetInfo(0, ad.bjx(1460775802), value); }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.CompressMetadata"]/*'/>
        [Category("Settings")]
        [Description("Whether to compress catalog metadata in the document.")]
        public virtual bool CompressMetadata
        {
            get { return mDoc.GetInfoBool(0, ad.bjx(1460688634)); }
            set { mDoc.SetInfo(0, ad.bjx(1460688634), value); }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.CompressionLevel"]/*'/>
        [Category("Settings")]
        [Description("The compression level to apply when performing lossless compression.")]
        public virtual int? CompressionLevel
        {
            // Int32.MinValue stands for "not set": a stored MinValue reads back as null, and any
            // other number reads back as itself.
            get { int level = mDoc.GetInfoInt(0, ad.bjx(1460693712)); return level == Int32.MinValue ? (int?)null : level; }
            // GetValueOrDefault turns null into the marker: setting 6 stores 6 and reads 6,
            // setting null stores Int32.MinValue and reads null, and setting Int32.MinValue
            // explicitly also reads back as null.
            set { mDoc.SetInfo(0, ad.bjx(1460693712), value.GetValueOrDefault(Int32.MinValue)); }
        }

        [Category("Settings")]
        [Description("The delegate called to write the page separator for export.")]
        public PageSeparatorMethod WritePageSeparator
        {
            get
            {
                // Only an ExportArgs of this nested type exposes a delegate; when mOptions has no
                // export args or holds another IExportArgs implementation, the getter returns
                // null.
                ExportArgs args = mOptions.ExportArgs as ExportArgs;
                if (args != null)
                    return args.WriteMethod;
                return null;
            }
            set
            {
                ExportArgs args = mOptions.ExportArgs as ExportArgs;
                // An ExportArgs is created and stored in mOptions only when a non-null delegate is
                // assigned; assigning null while none is present creates nothing. A non-null value
                // also replaces any other IExportArgs implementation found there.
                if (args == null && value != null)
                    mOptions.ExportArgs = args = new ExportArgs();
                // With args already present, assigning null keeps the ExportArgs object in
                // mOptions but clears its WriteMethod.
                if (args != null)
                    args.WriteMethod = value;
            }
        }

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.PageSeparatorMethod"]/*'/>
        [Category("Settings")]
        [Description("The delegate called to write the page separator for export.")]
        public delegate void PageSeparatorMethod(int pageNum, ExportArgs e);

        /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.ExportArgs"]/*'/>
        [Category("Settings")]
        [Description("The arguments passed to WritePageSeparator.")]
        public sealed class ExportArgs : NSaveOptions.IExportArgs
        {
            /// <summary>
            /// Set through the outer WritePageSeparator setter and invoked for each separator by
            /// the IExportArgs.WritePageSeparator implementation below.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal PageSeparatorMethod WriteMethod;
            /// <summary>
            /// Stored by SetExporter and read by WriteDefaultPageSeparator; it stays null until
            /// SetExporter runs.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal WebAlvetor.ABCpdf14.Exporters.IExporter Exporter;
            /// <summary>
            /// Copy of the exporter's Writer, taken when SetExporter runs; if the exporter later
            /// exposes a different writer, this field keeps the old one.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private object mWriter;

            /// <summary>
            /// Called through NSaveOptions.IExportArgs. The exporter is always stored, but only one
            /// that also implements IExporterEx supplies a writer; for any other, Writer becomes
            /// null.
            /// </summary>
            void NSaveOptions.IExportArgs.SetExporter(WebAlvetor.ABCpdf14.Exporters.IExporter exporter)
            {
                Exporter = exporter;
                WebAlvetor.ABCpdf14.Exporters.IExporterEx exporterEx = exporter as WebAlvetor.ABCpdf14.Exporters.IExporterEx;
                if (exporterEx != null)
                {
                    mWriter = exporterEx.Writer;
                }
                else
                {
                    mWriter = null;
                }
            }

            void NSaveOptions.IExportArgs.WritePageSeparator(uint pageNum)
            {
                // The uint page number is handed to the user delegate as an int together with this
                // object, so the callback can read Writer or call WriteDefaultPageSeparator.
                WriteMethod((int)pageNum, this);
            }

            /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.ExportArgs.Writer"]/*'/>
            [Category("Settings")]
            [Description("The writer. It is an XmlWriter for HTML export.")]
            public object Writer
            {
                get { return mWriter; }
            }

            /// <summary>
            /// Public so callers can build args themselves; the outer WritePageSeparator setter
            /// also creates one when it needs to.
            /// </summary>
            public ExportArgs()
            {
            }
            /// <include file='Xml/ABCpdf14.xml' path='doc/members[@name="XSaveOptions.ExportArgs.WriteDefaultPageSeparator"]/*'/>
            [Category("Settings")]
            [Description("Writes the default page separator.")]
            public void WriteDefaultPageSeparator(int pageNum)
            {
                // Negative page numbers are rejected here, before the cast to uint below.
                if (pageNum < 0)
                    throw new ArgumentOutOfRangeException(ad.bjx(1461110627), ad.bjx(1460744502));
                WebAlvetor.ABCpdf14.Exporters.IExporterEx exporter =
                    Exporter as WebAlvetor.ABCpdf14.Exporters.IExporterEx;
                // Succeeds only when the exporter implements IExporterEx and its own method
                // returns true. For example, page 2 with no exporter set, with an exporter lacking
                // IExporterEx, or with one returning false ends in NotSupportedException.
                if (exporter != null && exporter.WriteDefaultPageSeparator((uint)pageNum))
                    return;
                throw new NotSupportedException(ad.bjx(1460744474));
            }
        }
    }
}
