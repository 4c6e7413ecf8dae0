/*
 * Plain data holders for annotation content (comment, file link, bookmark, text field, check box,
 * drop-down list), for a rectangle with the page it sits on, and for the options used to start the
 * application. Only Rect has logic: it turns its top-left based box into a PDF rectangle string.
 */
using System.Collections.Generic;
using System.Globalization;
namespace WebAlvetor.ABCpdf11.Internal.MSOfficeDetails
{
    internal sealed class Comment
    {
        public string Author;
        public System.DateTime Date;
        public string Text;
    }

    internal sealed class TextField
    {
        public string Name;
        public string Value;
        public float FontSize;
    }

    internal sealed class CheckBox
    {
        public string Name;
        public bool IsChecked;
    }

    internal sealed class DropDownList
    {
        public string Name;
        public float FontSize;
        public List<KeyValuePair<string, string>> Entries = new List<KeyValuePair<string, string>>();
    }

    internal class Annotations
    {
        public string FileLink;
        public string Bookmark;
        public Comment Comment;
        public TextField TextField;
        public CheckBox CheckBox;
        public DropDownList DropDownList;
    }

    internal sealed class Rect
    {
        public float Left;
        public float Top;
        public float Width;
        public float Height;

        public Rect (float left, float top, float width, float height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Top is measured down from the page top, so it is flipped into a distance from the
        /// bottom. The output is left, that value, right, and that value minus Height, formatted
        /// with the invariant culture. For example, page height 792, Left 50, Top 100, Width 200
        /// and Height 20 give "50 692 250 672".
        /// </summary>
        public string ToPdfRectString (double pageHeight)
        {
            double bottom = pageHeight - Top;
            return string.Format(NumberFormatInfo.InvariantInfo, "{0} {1} {2} {3}", Left, bottom, Left + Width, bottom - Height);
        }
    }

    internal sealed class AnnotationsWithPosition : Annotations
    {
        public Rect Rect;
        public int PageNumber;
    }

    internal sealed class ApplicationBootOptions
    {
        public readonly ISettings Settings;
        public int Timeout;
        public bool PreferDCOMLaunch;

        public ApplicationBootOptions (ISettings settings)
        {
            Settings = settings;
            Timeout = 5000;
        }
    }
}
