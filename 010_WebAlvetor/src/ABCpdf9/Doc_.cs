/*
 * Links a document object's stored rectangle to an XRect and defines two HTML embedding types.
 * DocToXRectSynchonizer reads a rectangle string from the document info of an indirect object. If
 * the object has none, it follows a parent reference to the next object. HtmlEmbedInfo is a
 * read-only record filled by internal setters after construction. HtmlParameter holds a value and
 * its conversion and moves both to and from an internal struct.
 */
namespace WebAlvetor.ABCpdf9 {
    using System;

    internal class DocToXRectSynchonizer {
        /// <summary>
        /// The object whose document info is read. If it is null, UpdateXRectFromDoc returns null
        /// at once.
        /// </summary>
        WebAlvetor.ABCpdf9.Objects.IndirectObject Object;
        /// <summary>
        /// Prefix of the info key that holds the rectangle string.
        /// </summary>
        string MinPath;
        /// <summary>
        /// Prefix of the info key that holds the parent object ID. If it is null, no parent walk
        /// happens.
        /// </summary>
        string MaxPath;

        public DocToXRectSynchonizer(WebAlvetor.ABCpdf9.Objects.IndirectObject io, string path, string parent) {
            Object = io;
            MinPath = path;
            MaxPath = parent;
        }
        /// <summary>
        /// Returns the given rect as passed in and writes nothing to the document.
        /// </summary>
        public XRect UpdateDocFromXRect(XRect rect) {
            Doc doc = Object == null ? null : Object.Doc;

            return rect;
        }
        /// <summary>
        /// Fills rect from the first object in the chain that has a non-empty rectangle string,
        /// making at most 99 lookups. Example: object 12 has no string and its parent key gives 7,
        /// and object 7 has a string. Then rect takes object 7's string and is returned.
        /// </summary>
        public XRect UpdateXRectFromDoc(XRect rect) {
            Doc doc = Object == null ? null : Object.Doc;

            // A null rect or a missing document gives null without touching rect.
            if (rect == null || doc == null) return null;

            int objid = Object.ID;
            string rc = String.Empty;

            for (int i = 1; i < 100; i++) {
                rc = doc.GetInfo(objid, MinPath + ad.bjx(1460750151));
                // An empty result means this object stores no rectangle, so the search moves on to
                // its parent.
                if (rc.Length > 0) {
                    rect.mRect.String = rc;
                    break;
                }
                else {
                    // An ID of 0 from the parent key, or a null MaxPath, ends the chain with no
                    // match.
                    objid = MaxPath != null ? doc.GetInfoInt(objid, MaxPath + ad.bjx(1460750138)) : 0;

                    if (objid == 0) break;
                }
            }
            // When the chain ran out, rect is zeroed before null is returned, so a caller still
            // holding it does not keep its old value.
            if (objid == 0) {
                rect.SetRect(0, 0, 0, 0);
            }

            // Keeps rect reachable until this point, after its string has been set.
            GC.KeepAlive(rect);

            return objid == 0 ? null : rect;
        }
    }

    #region Helper Classes
    /// <summary>
    /// The information for an object embedded in HTML.
    /// </summary>
    [System.ComponentModel.Category("Settings")]
    [System.ComponentModel.Description("The information for an object embedded in HTML.")]
    public sealed class HtmlEmbedInfo {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _Url;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _BaseUrl;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private HtmlEmbedType _EmbedType;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _ParameterNamesAreCaseSensitive;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private HtmlParameterDictionary _Parameters;

        /// <summary>
        /// The URLs and embed type start at their defaults until SetUrls and SetEmbedType are
        /// called.
        /// </summary>
        internal HtmlEmbedInfo(bool paramCaseSensitive, HtmlParameterDictionary paramDict) {
            this._ParameterNamesAreCaseSensitive = paramCaseSensitive;
            this._Parameters = paramDict;
        }

        /// <summary>
        /// Only internal code sets these values, because the public properties have no setters.
        /// </summary>
        internal void SetUrls(string url, string baseUrl) {
            this._Url = url;
            this._BaseUrl = baseUrl;
        }

        internal void SetEmbedType(HtmlEmbedType embedType) {
            this._EmbedType = embedType;
        }

        #region public properties
        /// <summary>
        /// The URL of the embedded object.
        /// </summary>
        [System.ComponentModel.Category("Settings")]
        [System.ComponentModel.Description("The URL of the embedded object.")]
        public string Url {
            get { return this._Url; }
        }
        /// <summary>
        /// The base URL for resolving relative URLs.
        /// </summary>
        [System.ComponentModel.Category("Settings")]
        [System.ComponentModel.Description("The base URL for resolving relative URLs.")]
        public string BaseUrl {
            get { return this._BaseUrl; }
        }
        /// <summary>
        /// The content type of the embedded object.
        /// </summary>
        [System.ComponentModel.Category("Settings")]
        [System.ComponentModel.Description("The content type of the embedded object.")]
        public HtmlEmbedType EmbedType {
            get { return this._EmbedType; }
        }
        /// <summary>
        /// Indicates whether parameter names are case-sensitive.
        /// </summary>
        [System.ComponentModel.Category("Settings")]
        [System.ComponentModel.Description("Indicates whether parameter names are case-sensitive.")]
        public bool ParameterNamesAreCaseSensitive {
            get { return _ParameterNamesAreCaseSensitive; }
        }
        /// <summary>
        /// The parameters for the embedded object.
        /// </summary>
        [System.ComponentModel.Category("Settings")]
        [System.ComponentModel.Description("The parameters for the embedded object.")]
        public HtmlParameterDictionary Parameters {
            get { return this._Parameters; }
        }
        #endregion
    }

    /// <summary>
    /// The HTML parameter with conversion.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    [System.ComponentModel.Category("Settings")]
    [System.ComponentModel.Description("The HTML parameter with conversion.")]
    public struct HtmlParameter {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _Value;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        HtmlParameterConversionType _Conversion;

        /// <summary>
        /// HtmlParameter constructor.
        /// </summary>
        [System.ComponentModel.Category("Settings")]
        [System.ComponentModel.Description("HtmlParameter constructor.")]
        public HtmlParameter(HtmlParameter v) {
            this._Value = v._Value;
            this._Conversion = v._Conversion;
        }
        internal HtmlParameter(WebAlvetor.ABCpdf14.Internal.HtmlParameterStruct v) {
            this._Value = v.Value;
            // The cast does not check that the integer is a defined member of
            // HtmlParameterConversionType.
            this._Conversion = (HtmlParameterConversionType)v.Conversion;
        }
        #region public properties
        /// <summary>
        /// The parameter value.
        /// </summary>
        [System.ComponentModel.Category("Settings")]
        [System.ComponentModel.Description("The parameter value.")]
        public string Value {
            get { return this._Value; }
            // Because this is a struct, setting Value on a copy, such as one read from a
            // collection, leaves the original unchanged.
            set { this._Value = value; }
        }
        /// <summary>
        /// The conversion for the value.
        /// </summary>
        [System.ComponentModel.Category("Settings")]
        [System.ComponentModel.Description("The conversion for the value.")]
        public HtmlParameterConversionType Conversion {
            get { return this._Conversion; }
            set { this._Conversion = value; }
        }
        #endregion

        #region conversion functions
        /// <summary>
        /// The state, index and name are not stored in HtmlParameter, so the caller supplies them.
        /// The conversion is stored as its integer value.
        /// </summary>
        internal WebAlvetor.ABCpdf14.Internal.HtmlParameterStruct ToStruct(int state, int index, string name) {
            return new WebAlvetor.ABCpdf14.Internal.HtmlParameterStruct() { State = state, Index = index, Name = name, Value = this._Value, Conversion = (int)this._Conversion };
        }
        #endregion
    }

    #endregion
}
