using System;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf10.Internal;
using WebAlvetor.FlashEngine;
namespace WebAlvetor.ABCpdf10.Exporters
{
	/// <summary>
	/// Represents a six element array that indirectly holds a 3x3 transformation matrix for graphical operations. This class cannot be inherited.
	/// </summary>
	sealed internal class PdfMatrix : Deserializable, ICloneable
	{
		private XTransform mPdfMatrix;
		/// <summary>
		/// Constructs an identity (no-change) matrix.
		/// </summary>
		public PdfMatrix ()
		{
			mPdfMatrix = new XTransform();
		}		
		/// <summary>
		/// Constructs a copy of a matrix.
		/// </summary>
		public PdfMatrix (PdfMatrix inMatrix)
			: this(inMatrix.mPdfMatrix)
		{
		}		
		/// <summary>
		/// Constructs a PDF matrix by copying from an XTransform.
		/// </summary>
		public PdfMatrix(XTransform inMatrix)
		{
			mPdfMatrix = new XTransform();
			mPdfMatrix.SetTransform(inMatrix);
		}
		/// <summary>
		/// Overrides our base class
		/// </summary>
		public override void Dispose ()
		{
			if (null != mPdfMatrix)
				mPdfMatrix.Dispose();
			base.Dispose();
		}
		public override void Deserialize ( MessageReader reader )
		{
			// Exactly six doubles are read, in PDF matrix order a b c d e f.
			double[] vals = reader.ReadDoubleArray(6);
			mPdfMatrix.Elements = vals;
		}
		public int Serialize ( IntPtr inPtr, int inPos )
		{
			// we have to guarantee the size of our types to be identical
			// to what the OI code expects nonetheless
			int itemSize = Marshal.SizeOf(typeof(Int64));
			int pos = inPos;
			double[] vals = Vals;
			int num = pos;
			int num1 = num;
			pos = num + itemSize;
			SafeUtils.Marshal_WriteInt64(inPtr, num1, BitConverter.DoubleToInt64Bits(vals[0]));

			num = pos;
			num1 = num;
			pos = num + itemSize;
			SafeUtils.Marshal_WriteInt64(inPtr, num1, BitConverter.DoubleToInt64Bits(vals[1]));

			num = pos;
			num1 = num;
			pos = num + itemSize;
			SafeUtils.Marshal_WriteInt64(inPtr, num1, BitConverter.DoubleToInt64Bits(vals[2]));

			num = pos;
			num1 = num;
			pos = num + itemSize;
			SafeUtils.Marshal_WriteInt64(inPtr, num1, BitConverter.DoubleToInt64Bits(vals[3]));

			num = pos;
			num1 = num;
			pos = num + itemSize;
			SafeUtils.Marshal_WriteInt64(inPtr, num1, BitConverter.DoubleToInt64Bits(vals[4]));

			num = pos;
			num1 = num;
			pos = num + itemSize;
			SafeUtils.Marshal_WriteInt64(inPtr, num1, BitConverter.DoubleToInt64Bits(vals[5]));

			return pos;
		}
		/// <summary>
		/// Is this matrix an identity (no change) matrix?
		/// </summary>
		public bool IsIdentity
		{
			get
			{
				double[] vals = Vals;
				// This is an exact floating-point comparison, so a value like 0.9999999 does not
				// count as identity.
				return vals != null && vals[0] == 1 && vals[1] == 0 && vals[2] == 0 && vals[3] == 1 && vals[4] == 0 && vals[5] == 0;
			}
		}
		/// <summary>
		/// Is this matrix a pure translation (shift)?
		/// </summary>
		public bool IsTranslation
		{
			get
			{
				double[] vals = Vals;
				// Only the linear part is checked. Elements 4 and 5, the offset, may have any
				// value.
				return vals != null && vals[0] == 1 && vals[1] == 0 && vals[2] == 0 && vals[3] == 1;
			}
		}
		/// <summary>
		/// Is this matrix a pure (positive) scaling?
		/// </summary>
		public bool IsScale()
		{
			double[] vals = Vals;
			// A zero scale factor also passes here, and unlike the other checks there is no null
			// guard.
			return (vals[1] == 0 && vals[2] == 0 && vals[0] >= 0.0 && vals[3] >= 0.0);
		}
		/// <summary>
		/// Map a point using the current matrix.
		/// </summary>
		/// <param name="inX">Input X.</param>
		/// <param name="inY">Input Y.</param>
		/// <param name="outX">Output X.</param>
		/// <param name="outY">Output Y.</param>
		public void Map(double inX, double inY, out double outX, out double outY)
		{
			mPdfMatrix.Map(inX, inY, out outX, out outY);
		}
		#region ICloneable Members

		/// <summary>
		/// ICloneable implementation - Clones this matrix.
		/// </summary>
		public object Clone()
		{
			// The clone holds a separate XTransform, so changes to it do not reach this matrix.
			return new PdfMatrix(this);
		}

		#endregion
		/// <summary>
		/// Array of numbers of the matrix in PDF form. Useful for passing to Graphics object. Read-only.
		/// </summary>
		public double[] Vals
		{
			get { return mPdfMatrix.Elements; }
		}

		/// <summary>
		/// Transform used for faster processing internally.
		/// </summary>
		public XTransform Transform
		{
			get
			{
				// This returns the live inner transform rather than a copy, so changes made
				// through it alter this matrix.
				return mPdfMatrix;
			}
		}
		/// <summary>
		/// Makes a new transform copied from this matrix.
		/// </summary>
		public XTransform NewTransform()
		{
			XTransform xt = new XTransform();
			xt.SetTransform(mPdfMatrix);
			return xt;
		}
	}
}
