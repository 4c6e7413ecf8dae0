using System;
using System.Globalization;
using PdfSharp.Drawing;

namespace WebAlvetor.ABCpdf12
{
	/// <summary>
	/// The drawing color. Its String is "gray" or "red green blue", each from 0 to 255.
	/// </summary>
	public class XColor
	{
		private int mRed, mGreen, mBlue;

		public string String
		{
			get { return mRed == mGreen && mGreen == mBlue ? mRed.ToString(CultureInfo.InvariantCulture) : mRed + " " + mGreen + " " + mBlue; }
			set
			{
				string[] parts = (value ?? "").Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length != 1 && parts.Length != 3)
					throw new ArgumentException("A color is one gray or three red green blue values.", nameof(value));
				int[] v = new int[parts.Length];
				for (int i = 0; i < parts.Length; i++)
					v[i] = Math.Max(0, Math.Min(255, (int)Math.Round(double.Parse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture))));
				mRed = v[0];
				mGreen = v.Length == 3 ? v[1] : v[0];
				mBlue = v.Length == 3 ? v[2] : v[0];
			}
		}

		internal XSolidBrush Brush { get { return new XSolidBrush(PdfSharp.Drawing.XColor.FromArgb(mRed, mGreen, mBlue)); } }

		public override string ToString() { return String; }
	}
}
