/*
 * Represents a link or annotation target that can be written as a fixed header plus a decimal ID,
 * so one CommandUri can refer to another. SetUri either stores a plain URI or records the
 * referenced ID, and Unite later resolves that reference through a CommandUriCollection, copying
 * the referenced entry's URI and annotations into this one.
 */
using System;

namespace WebAlvetor.ABCpdf10.Internal.MSOfficeDetails
{
    internal sealed class CommandUri
    {
        private Annotations _annots = new Annotations();

        #region Own members

        private const string MagicHeader = @"!?ABCpdf?!";

        public enum ContentType { UriLink, FileLink, Comment, Bookmark, TextField }

        public CommandUri(int id)
        {
            _id = id;
        }

        /// <returns><c>true</c> - the URI stores the value of <see cref="ChildID"/>; <c>false</c> - the URI stores the URI.</returns>
        public static bool IsCommandUri(string uri)
        {
            // Command strings are recognised by an ordinal prefix match; null is not one.
            return uri != null && uri.StartsWith(MagicHeader, StringComparison.Ordinal);
        }

        public static int IDFromString(string str)
        {
            // Parses the digits after the header with the invariant culture, so "!?ABCpdf?!42"
            // gives 42.
            return int.Parse(str.Substring(MagicHeader.Length), System.Globalization.CultureInfo.InvariantCulture);
        }

        private string _uri;
        public string Uri { get { return _uri; } }
        public void SetUri(string val)
        {
            if (IsCommandUri(val))
            {
                _childID = IDFromString(val);
            }
            else
                _uri = val;
        }

        private int? _childID;
        /// <exception cref="InvalidOperationException">The CommandUri doesn't reference a chils instance. See <see cref="IsCommandUri"/>.</exception>
        public int ChildID { get { return _childID.Value; } }

        private int _id;
        public int ID { get { return _id; } set { _id = value; } }

        public Annotations Annotations { get { return _annots; } }

        #endregion

        #region Methods

        private static void CopyFromChild<T>(ref T dest, T src)
            where T : class
        {
            if (src != null && dest == null)
                dest = src;
        }

        public bool ContainsContent(ContentType type)
        {
            switch (type)
            {
                case ContentType.UriLink:
                    return Uri != null;
                case ContentType.FileLink:
                    return _annots.FileLink != null;
                case ContentType.Comment:
                    return _annots.Comment != null;
                case ContentType.Bookmark:
                    return _annots.Bookmark != null;
                case ContentType.TextField:
                    return _annots.TextField != null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Resolves the reference depth-first, so a chain A to B to C fills B from C before A from
        /// B. URI, file link, bookmark and text field are taken from the child only where this
        /// instance has none, but a child's comment replaces this one. Clearing _childID makes
        /// later calls return at once.
        /// </summary>
        public void Unite(CommandUriCollection curis)
        {
            if (_childID == null)
                return;

            CommandUri child = curis[_childID.Value];
            child.Unite(curis);
            CopyFromChild(ref this._uri, child._uri);
            CopyFromChild(ref this.Annotations.FileLink, child.Annotations.FileLink);
            CopyFromChild(ref this.Annotations.Bookmark, child.Annotations.Bookmark);
            CopyFromChild(ref this.Annotations.TextField, child.Annotations.TextField);
            if (child.Annotations.Comment != null)
                this.Annotations.Comment = child.Annotations.Comment;

            _childID = null;
        }

        #endregion

        /// <summary>
        /// Gives the command form of this instance's ID, which another instance's SetUri turns into
        /// a reference to this one.
        /// </summary>
        public override string ToString()
        {
            return MagicHeader + _id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
