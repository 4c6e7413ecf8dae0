using System;
using System.Globalization;

namespace WebAlvetor.ABCpdf12
{
	/// <summary>
	/// A rectangle in PDF units (points, origin bottom-left). Its String form is "left bottom right top".
	/// A rectangle that belongs to a Doc passes each change on to it (MediaBox, CropBox), and the
	/// drawing Rect reads its Top and Bottom from the top of the page while Doc.TopDown is set.
	/// </summary>
	public class XRect
	{
		/// <summary>
		/// The corner that stays in place when Width or Height is set.
		/// </summary>
		public enum Corner { LB, RB, LT, RT }

		internal double mL, mB, mR, mT;
		internal Action mChanged;
		internal Doc mTopDownDoc;

		public XRect() { }

		public XRect(string rect) { String = rect; }

		public Corner Pin { get; set; } = Corner.LB;

		public string String
		{
			get { return Fmt(Left) + " " + Fmt(Bottom) + " " + Fmt(Right) + " " + Fmt(Top); }
			set
			{
				string[] parts = (value ?? "").Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length != 4)
					throw new ArgumentException("A rectangle needs four numbers: left bottom right top.", nameof(value));
				double[] v = new double[4];
				for (int i = 0; i < 4; i++)
					v[i] = double.Parse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture);
				mL = v[0]; mR = v[2];
				mB = FromView(v[1]); mT = FromView(v[3]);
				Changed();
			}
		}

		public double Left { get { return mL; } set { mL = value; Changed(); } }
		public double Right { get { return mR; } set { mR = value; Changed(); } }
		public double Bottom { get { return ToView(mB); } set { mB = FromView(value); Changed(); } }
		public double Top { get { return ToView(mT); } set { mT = FromView(value); Changed(); } }

		public double Width
		{
			get { return mR - mL; }
			set
			{
				if (Pin == Corner.LB || Pin == Corner.LT) mR = mL + value; else mL = mR - value;
				Changed();
			}
		}

		public double Height
		{
			get { return mT - mB; }
			set
			{
				if (Pin == Corner.LB || Pin == Corner.RB) mT = mB + value; else mB = mT - value;
				Changed();
			}
		}

		/// <summary>
		/// Moves the left and right sides in by x and the top and bottom in by y.
		/// </summary>
		public void Inset(double x, double y)
		{
			mL += x; mR -= x; mB += y; mT -= y;
			Changed();
		}

		public void SetRect(XRect rect)
		{
			mL = rect.mL; mB = rect.mB; mR = rect.mR; mT = rect.mT;
			Changed();
		}

		public void SetRect(double left, double bottom, double width, double height)
		{
			mL = left; mB = bottom; mR = left + width; mT = bottom + height;
			Changed();
		}

		public override string ToString() { return String; }

		internal void Load(double l, double b, double r, double t)
		{
			mL = l; mB = b; mR = r; mT = t;
		}

		private void Changed()
		{
			mChanged?.Invoke();
		}

		// Under TopDown a y value counts down from the top of the page, so it is mirrored about it.
		private double ToView(double y)
		{
			return mTopDownDoc != null && mTopDownDoc.TopDown ? mTopDownDoc.PageTop - y : y;
		}

		private double FromView(double y)
		{
			return ToView(y);
		}

		private static string Fmt(double d)
		{
			return d.ToString("0.####", CultureInfo.InvariantCulture);
		}
	}
}
