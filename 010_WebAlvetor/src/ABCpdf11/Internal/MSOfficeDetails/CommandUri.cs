using System;
using System.Globalization;

namespace WebAlvetor.ABCpdf11.Internal.MSOfficeDetails
{
    /// <summary>
    /// A link marker in a converted document. Its Uri is either a real address or "!?ABCpdf?!"
    /// followed by the ID of a child marker, whose content is merged in by Unite.
    /// </summary>
    internal sealed class CommandUri
    {
        public enum ContentType
        {
            UriLink, FileLink, Comment, Bookmark, TextField
        }

        string _uri;
        int? _childID;
        Annotations _annots = new Annotations();
        int _id;

        /// <summary>
        /// Word Glue uses these when passing STRs as Uris
        /// </summary>
        const string MagicHeader = "!?ABCpdf?!";
        /// <summary>
        /// The Uri that Command points to
        /// You should call Unite() first to
        /// connect two CommandUri-s
        /// </summary>
        public string Uri { get { return _uri; } }
        public Annotations Annotations { get { return _annots; } }

        public void SetUri(string val)
        {
            // A marker string refers to a child; it is stored as an ID and does not replace the
            // Uri.
            if (IsCommandUri(val))
                _childID = IDFromString(val);
            else
                _uri = val;
        }

        /// <summary>
        /// ID of the child CommandUri, if any (optional)
        /// </summary>
        public int ChildID { get { return _childID.Value; } }

        /// <summary>
        /// Explicit ID of this CommandUri (required)
        /// </summary>
        public int ID { get { return _id; } set { _id = value; } }

        public CommandUri(int id)
        {
            this._id = id;
        }

        public static bool IsCommandUri(string uri)
        {
            return uri != null && uri.StartsWith(MagicHeader, StringComparison.Ordinal);
        }

        public static int IDFromString(string str)
        {
            // Throws FormatException when the text after the header is not an integer.
            return Int32.Parse(str.Substring(MagicHeader.Length), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Fills dest only when it is empty, so the parent's own values take priority over the
        /// child's.
        /// </summary>
        static void CopyFromChild<T>(ref T dest, T src) where T : class
        {
            if (src != null && dest == null)
                dest = src;
        }

        /// <summary>
        /// Does this Uri or its child, if any, contain
        /// the given type of content?
        /// </summary>
        public bool ContainsContent(CommandUri.ContentType type)
        {
            switch (type)
            {
                case ContentType.UriLink:
                    return Uri != null;

                case ContentType.FileLink:
                    return Annotations.FileLink != null;

                case ContentType.Comment:
                    return Annotations.Comment != null;

                case ContentType.Bookmark:
                    return Annotations.Bookmark != null;

                case ContentType.TextField:
                    return Annotations.TextField != null;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Connect this CommandUri to its child, if any
        /// </summary>
        public void Unite(CommandUriCollection curis)
        {
            if (_childID == null)
                return;

            CommandUri ch = curis[_childID.Value];

            // The recursion has no guard against cycles, so a marker that refers back to itself,
            // directly or through other markers, overflows the stack.
            ch.Unite(curis); // Unite all descendants first

            CopyFromChild(ref _uri, ch._uri);
            CopyFromChild(ref Annotations.FileLink, ch.Annotations.FileLink);
            CopyFromChild(ref Annotations.Bookmark, ch.Annotations.Bookmark);
            CopyFromChild(ref Annotations.TextField, ch.Annotations.TextField);
            // The child's comment wins, because it is more likely to be up-to-date
            if (ch.Annotations.Comment != null)
                Annotations.Comment = ch.Annotations.Comment;

            // Clearing the link makes a repeated Unite call do nothing.
            _childID = null;
        }

        public override string ToString()
        {
            return MagicHeader + _id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
