/*
 * Declares the COM-visible contract for an image source. Content is loaded from a file path or
 * from data, one frame is selected, and the size and resolution properties then report on that
 * frame.
 */
using System;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf7.Internal {
	/// <summary>
	/// Dual means callers can bind late through IDispatch or early through the vtable. The vtable's
	/// slot order follows declaration order, so reordering or inserting members breaks compiled
	/// clients, and the Guid is the identity they register against.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	[Guid("B71E2BD4-0079-4408-9E57-E1F8B8007406")]
	[Description("IImage interface.")]
	[Category("Component")]
	public interface IImage {
        [Category("Settings"), Description("Load an image from a file.")]
        void SetFile(String path);
        [Category("Settings"), Description("Load an image from data.")]
        void SetData(Object data);
        [Category("Settings"), Description("Assign a soft mask to the image.")]
        void SetMask(XImage mask,Boolean invert);
        [Category("Settings"), Description("The type of image.")]
        String Type { get; }
        [Category("Settings"), Description("The number of frames in the image.")]
        int FrameCount { get; }
        /// <summary>
        /// Width, Height, HRes and VRes all follow this value, so set it before reading them.
        /// </summary>
        [Category("Settings"), Description("The currently selected frame.")]
        int Frame { get; set; }
        [Category("Settings"), Description("The width of the current frame (pixels).")]
        int Width { get; }
        [Category("Settings"), Description("The height of the current frame (pixels).")]
        int Height { get; }
        [Category("Settings"), Description("The horizontal resolution of the current frame (DPI).")]
        double HRes { get; }
        [Category("Settings"), Description("The vertical resolution of the current frame (DPI).")]
        double VRes { get; }
        [Category("Settings"), Description("The current selection rectangle.")]
        XRect Selection { get; }
        /// <summary>
        /// The unit is points, not pixels. At 72 points per inch, 300 pixels at 150 DPI span 2
        /// inches, or 144 points.
        /// </summary>
        [Category("Settings"), Description("The physical bounds of the image in points.")]
        XRect BoundingBox { get; }
        [Category("Settings"), Description("Whether the image can be added indirect.")]
        Boolean Indirect { get; }
        [Category("Operation"), Description("Clears the image freeing up resources.")]
        void Clear();
    }
}
