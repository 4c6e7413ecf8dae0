using System;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf10.Internal;
namespace WebAlvetor.ABCpdf10.Exporters
{
	/// <summary>
	/// Summary description for PdfBox.
	/// </summary>
	/// <remarks>
	/// <para>
	/// All values in PDF Boxes are absolute indices.
	/// </para>
	/// </remarks>
	sealed internal class PdfBox : Deserializable
	{
		private double mLeft;
		private double mBottom;
		private double mRight;
		private double mTop;


		/// <summary>
		/// Constructs an empty Box. Left, Bottom, Right and Top are set to 0.
		/// </summary>
		public PdfBox()
		{
		}

		/// <summary>
		/// Constructs a copy of a Box.
		/// </summary>
		public PdfBox(PdfBox inBox)
		{
			mLeft = inBox.mLeft;
			mBottom = inBox.mBottom;
			mRight = inBox.mRight;
			mTop = inBox.mTop;
		}

		/// <summary>
		/// Constructs a copy of a XRect.
		/// </summary>
		public PdfBox(XRect inBox)
		{
			mLeft = inBox.Left;
			mBottom = inBox.Bottom;
			// The box stores its right and top edges, not its width and height. For example, left
			// 10 with width 5 gives right 15.
			mRight = mLeft + inBox.Width;
			mTop = mBottom + inBox.Height;
		}

		/// <summary>
		/// Constructs a new Box from left, bottom, width and height.
		/// </summary>
		public PdfBox(double left, double bottom, double width, double height)
		{
			mLeft = left;
			mBottom = bottom;
			mRight = left + width;
			mTop = bottom + height;
		}

		public override void Deserialize ( MessageReader reader )
		{
			// Fields are read in the order left, bottom, right, top, and Serialize writes them in
			// the same order.
			mLeft = reader.ReadDouble();
			mBottom = reader.ReadDouble();
			mRight = reader.ReadDouble();
			mTop = reader.ReadDouble();
		}
		public int Serialize ( IntPtr inPtr, int inPos )
		{
			// we have to guaranteen the size of our types to be identical
			// to what the OI code expects nonetheless
			int itemSize = Marshal.SizeOf(typeof(Int64));
			int pos = inPos;
			int num = pos;
			int num1 = num;
			pos = num + itemSize;
			SafeUtils.Marshal_WriteInt64(inPtr, num1, BitConverter.DoubleToInt64Bits(mLeft));

			num = pos;
			num1 = num;
			pos = num + itemSize;
			SafeUtils.Marshal_WriteInt64(inPtr, num1, BitConverter.DoubleToInt64Bits(mBottom));

			num = pos;
			num1 = num;
			pos = num + itemSize;
			SafeUtils.Marshal_WriteInt64(inPtr, num1, BitConverter.DoubleToInt64Bits(mRight));

			num = pos;
			num1 = num;
			pos = num + itemSize;
			SafeUtils.Marshal_WriteInt64(inPtr, num1, BitConverter.DoubleToInt64Bits(mTop));

			return pos;
		}

		/// <summary>
		/// The height of the box.
		/// </summary>
		public double Height
		{
			// A box with top below bottom yields a negative height, with no check.
			get { return mTop - mBottom; }
		}
		/// <summary>
		/// The width of the box.
		/// </summary>
		public double Width
		{
			get { return mRight - mLeft; }
		}

		// Public Properties
		public double Left
		{
			get { return mLeft; }
			set { mLeft = value; }
		}

		public double Bottom
		{
			get { return mBottom; }
			set { mBottom = value; }
		}

		public double Right
		{
			get { return mRight; }
			set { mRight = value; }
		}

		/// <summary>
		/// Top value in absolute coordinates.
		/// </summary>
		public double Top
		{
			get { return mTop; }
			set { mTop = value; }
		}

	}
}
