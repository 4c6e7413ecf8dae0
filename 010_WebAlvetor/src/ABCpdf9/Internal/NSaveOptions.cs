/*
 * Presents a document's save settings as one struct. Most flags and the save quality are read and
 * written as named info values on the NDoc, keyed on object 0. File extension, folder, embedded
 * graphics and font substitution are kept only in a managed holder, which copies of the struct
 * share.
 */
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf9.Internal
{
    [StructLayout(LayoutKind.Auto)]
    internal struct NSaveOptions : INPtr
    {
        /// <summary>
        /// The document is the whole identity of this struct: IsNull, equality and hashing all
        /// depend only on it.
        /// </summary>
        private NDoc _doc;
        private ManagedOptions _options;

        internal NSaveOptions(NDoc doc) {
            _doc = doc;
            // With a null document no holder is created, so the four managed-only properties would
            // then throw NullReferenceException.
            _options = _doc.IsNull ? null : new ManagedOptions();
        }

        public bool IsNull { get { return _doc.IsNull; } }
        public override bool Equals(object obj) { return obj is NSaveOptions && this == (NSaveOptions)obj; }
        public override int GetHashCode() { return _doc.GetHashCode(); }
        public static bool operator ==(NSaveOptions v0, NSaveOptions v1) { return v0._doc == v1._doc; }
        public static bool operator !=(NSaveOptions v0, NSaveOptions v1) { return v0._doc != v1._doc; }

        /// <summary>
        /// The property name differs from the info key: Remap is stored under "OptimizeSize".
        /// </summary>
        public bool Remap { get { return _doc.GetInfoBool(0, "OptimizeSize"); } set { _doc.SetInfoBool(0, "OptimizeSize", value); } }
        public bool Linearize { get { return _doc.GetInfoBool(0, "Linearize"); } set { _doc.SetInfoBool(0, "Linearize", value); } }
        public bool Incremental { get { return _doc.GetInfoBool(0, "IncrementalUpdate"); } set { _doc.SetInfoBool(0, "IncrementalUpdate", value); } }
        public bool IDUpdate { get { return _doc.GetInfoBool(0, "UpdateID"); } set { _doc.SetInfoBool(0, "UpdateID", value); } }
        public bool IDConstant { get { return _doc.GetInfoBool(0, "ConstantID"); } set { _doc.SetInfoBool(0, "ConstantID", value); } }
        public bool IDHexadecimal { get { return _doc.GetInfoBool(0, "HexID"); } set { _doc.SetInfoBool(0, "HexID", value); } }
        /// <summary>
        /// This value is not passed to the document. It lives only in the managed holder, starts as
        /// null, and is lost when every copy of the struct goes away.
        /// </summary>
        public string FileExtension { get { return _options.FileExtension; } set { _options.FileExtension = value; } }
        public string Folder { get { return _options.Folder; } set { _options.Folder = value; } }
        public XSaveOptions.EmbeddedGraphicsType EmbeddedGraphics { get { return _options.EmbeddedGraphics; } set { _options.EmbeddedGraphics = value; } }
        public XSaveOptions.FontSubstitutionType FontSubstitution { get { return _options.FontSubstitution; } set { _options.FontSubstitution = value; } }
        public int SaveQuality { get { return _doc.GetInfoInt(0, "SaveOptionsSaveQuality"); } set { _doc.SetInfoInt(0, "SaveOptionsSaveQuality", value); } }

        /// <summary>
        /// Plain field bag. The enums start at their default (zero) values until they are assigned.
        /// </summary>
        private sealed class ManagedOptions {
            public string FileExtension;
            public string Folder;
            public XSaveOptions.EmbeddedGraphicsType EmbeddedGraphics;
            public XSaveOptions.FontSubstitutionType FontSubstitution;
        }
    }
}
