/*
 * Declares the COM-visible contract for one PDF form field. It reports the field's name, type,
 * value, options and placement, exposes child fields through Kids, and lets the field be focused
 * for drawing or stamped into the document.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf7;
using WebAlvetor.ABCpdf7.Objects;

namespace WebAlvetor.ABCpdf7.Internal {
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	[Guid("352A8436-E114-4471-BB23-753FB6288FE9")]
	[Description("IXField interface.")]
	[Category("Component")]
	public interface IXField {
        /// <summary>
        /// DispId 0 makes Value the default member, so COM clients that read or assign the field
        /// object itself get or set its value.
        /// </summary>
        [Category("Settings"), Description("The value of the field."), DispId(0)]
        string Value { get; set; }
        [Category("Settings"), Description("The object ID.")]
        int ID { get; }
        [Category("Settings"), Description("The type of the field.")]
        string Type { get; }
        [Category("Settings"), Description("The possible values for this field.")]
        object Options { get; }
        /// <summary>
        /// In PDF forms the fully qualified name joins the partial names of a field and its
        /// ancestors with periods. For example, a field with PartialName city under a parent named
        /// address has the Name address.city.
        /// </summary>
        [Category("Settings"), Description("The fully qualified field name.")]
        string Name { get; }
        [Category("Settings"), Description("The Page on which this field is located.")]
        int Page { get; }
        [Category("Settings"), Description("The rectangle which defines the position and area of the annotation on the page.")]
        XRect Rect { get; }
        [Category("Settings"), Description("All the children of this field.")]
        Fields Kids { get; }
        [Category("Settings"), Description("Prepare document for drawing at the field location.")]
        bool Focus();
        [Category("Settings"), Description("Stamp this field into the document.")]
        void Stamp();
        [Category("Settings"), Description("The partial field name.")]
        string PartialName { get; }
        [Category("Settings"), Description("The format for this field.")]
        string Format { get; }
        [Category("Settings"), Description("Whether the field supports multiple selections.")]
        bool MultiSelect { get; }
    }
}
