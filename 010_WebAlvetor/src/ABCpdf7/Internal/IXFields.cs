/*
 * Declares the COM-visible read-only collection of form fields, offering a count, enumeration and
 * lookup.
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
	[Guid("AA5118FE-CE9B-49f7-A4C9-15AC8F9CCF19")]
	[Description("IXFields interface.")]
	[Category("Component")]
	public interface IXFields {
        [Category("Settings"), Description("The number of Fields in the collection.")]
        int Count { get; }
        /// <summary>
        /// DispId -4 marks the COM enumerator, which lets script clients use For Each. DispId 0 on
        /// the indexer makes it the default member, taking a name or a number.
        /// </summary>
        [Category("Settings"), Description("Internal property _NewEnum."), DispId(-4)]
        System.Collections.IEnumerator GetEnumerator();
        [Category("Settings"), Description("Returns a particular field referenced by name or number."), DispId(0)]
        IXField this[object index] { get; }
    }
}
