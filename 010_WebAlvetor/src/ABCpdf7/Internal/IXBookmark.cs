/*
 * Declares the COM-visible contract for a PDF bookmark that also acts as a list. Open, Page, Title
 * and ID describe one entry, while Count, Add, Insert, RemoveAt, the indexer and the enumerator
 * manage entries, and Refresh reloads them from the document.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf7;
using WebAlvetor.ABCpdf7.Objects;

namespace WebAlvetor.ABCpdf7.Internal {
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	[Guid("08F0D4A3-8FFD-4754-801C-514E3B390705")]
	[Description("IXBookmark interface.")]
	[Category("Component")]
	public interface IXBookmark {
        [Category("Settings"), Description("Whether the bookmark appears open or closed.")]
        bool Open { get; set; }
        /// <summary>
        /// Holds a Page ID, which is a different value from a page number or position.
        /// </summary>
        [Category("Settings"), Description("The destination Page ID associated with this bookmark.")]
        int Page { get; set; }
        [Category("Settings"), Description("The bookmark title to be displayed on screen.")]
        string Title { get; set; }
        [Category("Settings"), Description("Refresh and reload the document bookmarks.")]
        void Refresh();
        [Category("Settings"), Description("Adopt a specified bookmark.")]
        void Adopt(Bookmark value);
        [Category("Settings"), Description("The number of Bookmarks in the collection.")]
        int Count { get; }
        [Category("Settings"), Description("Add a new bookmark to the end of the list.")]
        Bookmark Add(String title);
        [Category("Settings"), Description("Inserts a Bookmark into the list at the specified position.")]
        Bookmark Insert(int index, String value);
        [Category("Settings"), Description("Removes a Bookmark at a specified position.")]
        void RemoveAt(int index);
        /// <summary>
        /// DispId -4 is the COM new-enumerator slot, which lets script clients loop over the list
        /// with For Each.
        /// </summary>
        [Category("Settings"), Description("Gets an enumerator for the Collection."), DispId(-4)]
        System.Collections.IEnumerator GetEnumerator();
        [Category("Settings"), Description("The ID of the PDF object.")]
        int ID { get; }
        /// <summary>
        /// DispId 0 makes this the default member, and the object key lets one accessor take either
        /// a name or a number.
        /// </summary>
        [Category("Settings"), Description("Returns a particular bookmark referenced by name or number."), DispId(0)]
        Bookmark this[object index] { get; }
    }
}
