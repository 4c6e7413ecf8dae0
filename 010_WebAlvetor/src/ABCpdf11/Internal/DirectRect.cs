using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf11.Internal
{
    [StructLayout(LayoutKind.Auto)]
    internal struct DirectRect
    {
		#region public ctors
		/// <summary>
        /// Creates a new instance of the DirectRect structure. 
        /// </summary>
        /// <param name="rect">The object that is returning the structure.</param>
        /// <param name="n">The native rect.</param>
        public DirectRect(object rect, NRect n)
        {
            // The owner object is held and kept alive after each native access, so the native rect
            // is not collected while this struct is still using it.
            this._rect = rect;
			this._nd = new NRect.D(n);
        }
		#endregion

		#region public methods
		/// <summary>
        /// Returns the value of the rect in its four coordinate String.
        /// </summary>
        public override String ToString()
        {
			return String;
        }
		#endregion

		#region public properties

		/// <summary>
		/// Gets or sets the rectangle as a String of four numbers.
		/// </summary>
		public string String { get { return XUtils.KeepAlive(_rect, _nd.String); } set { _nd.String = value; GC.KeepAlive(_rect); } }

        /// <summary>
		/// Gets or sets the top edge of the rect.
		/// </summary>
        public double Top { get { return XUtils.KeepAlive(_rect, _nd.Top); } set { _nd.Top = value; GC.KeepAlive(_rect); } }

        /// <summary>
		/// Gets or sets the left edge of the rect.
		/// </summary>
		public double Left { get { return XUtils.KeepAlive(_rect, _nd.Left); } set { _nd.Left = value; GC.KeepAlive(_rect); } }

        /// <summary>
		/// Gets or sets the bottom edge of the rect.
		/// </summary>
		public double Bottom { get { return XUtils.KeepAlive(_rect, _nd.Bottom); } set { _nd.Bottom = value; GC.KeepAlive(_rect); } }

		/// <summary>
		/// Gets or sets the right edge of the rect.
		/// </summary>
		public double Right { get { return XUtils.KeepAlive(_rect, _nd.Right); } set { _nd.Right = value; GC.KeepAlive(_rect); } }

        /// <summary>
		/// Gets or sets the width of the rect.
		/// </summary>
		public double Width { get { return XUtils.KeepAlive(_rect, _nd.Width); } set { _nd.Width = value; GC.KeepAlive(_rect); } }

        /// <summary>
		/// Gets or sets the height of the rect.
		/// </summary>
		public double Height { get { return XUtils.KeepAlive(_rect, _nd.Height); } set { _nd.Height = value; GC.KeepAlive(_rect); } }
  
        /// <summary>
		/// Moves the rect by a given x amount and a given y amount.
		/// </summary>
        /// <param name="x">The x value.</param>
        /// <param name="y">The y value.</param>
        public void Move(Double x, Double y)
        {
            _nd.Move(x, y);
            GC.KeepAlive(_rect);
        }

		/// <summary>
		/// Magnifies the rect to a magnification factor x, y.
		/// </summary>
		/// <param name="x">The x magnification factor.</param>
		/// <param name="y">The y magnification factor.</param>
		public void Magnify(Double x, Double y)
        {
            _nd.Magnify(x, y);
            GC.KeepAlive(_rect);
        }

		/// <summary>
		/// Positions the rect.
		/// </summary>
		/// <param name="x">The x value.</param>
		/// <param name="y">The y value.</param>
		public void Position(double x, double y)
        {
            _nd.Position(x, y);
            GC.KeepAlive(_rect);
        }

		/// <summary>
		/// Insets the rect along the x and y axis respectively.
		/// </summary>
		/// <param name="x">The x inset.</param>
		/// <param name="y">The y inset.</param>
		public void Inset(Double x, Double y)
        {
            _nd.Inset(x, y);
            GC.KeepAlive(_rect);
        }

		/// <summary>
		/// Resizes the rect.
		/// </summary>
		/// <param name="w">The width of the rect.</param>
		/// <param name="h">The height of the rect.</param>
		public void Resize(Double w, Double h)
        {
            _nd.Resize(w, h);
            GC.KeepAlive(_rect);
        }

		/// <summary>
		/// Explicitly defines the rect.
		/// </summary>
		/// <param name="x">The x value.</param>
		/// <param name="y">The y value.</param>
		/// <param name="w">The width.</param>
		/// <param name="h">The height.</param>
		public void SetRect(Double x, Double y, Double w, Double h)
        {
            _nd.ResizeAndPosition(x, y, w, h);
            GC.KeepAlive(_rect);
        }

		/// <summary>
		/// Copies the other rect's sides into this one. Each owner is kept alive until after its
		/// own native access.
		/// </summary>
		public void SetRect(DirectRect rect)
		{
			double x1 = 0.0, y1 = 0.0, x2 = 0.0, y2 = 0.0;	
			rect._nd.GetSides(ref x1, ref y1, ref x2, ref y2);
			GC.KeepAlive(rect._rect);
			_nd.SetSides(x1, y1, x2, y2);
			GC.KeepAlive(_rect);
		}

		/// <summary>
		/// Gets the sides of the rect.
		/// </summary>
		/// <param name="x1">The lower left corner x.</param>
		/// <param name="y1">The lower left corner y.</param>
		/// <param name="x2">The upper right corner x.</param>
		/// <param name="y2">The upper right corner y.</param>
		public void GetSides(ref double x1, ref double y1, ref double x2, ref double y2)
		{
			_nd.GetSides(ref x1, ref y1, ref x2, ref y2);
			GC.KeepAlive(_rect);
		}

		/// <summary>
		/// Sets the sides of the rect.
		/// </summary>
		/// <param name="x1">The lower left corner x.</param>
		/// <param name="y1">The lower left corner y.</param>
		/// <param name="x2">The upper right corner x.</param>
		/// <param name="y2">The upper right corner y.</param>
		public void SetSides(double x1, double y1, double x2, double y2)
		{
			_nd.SetSides(x1, y1, x2, y2);
			GC.KeepAlive(_rect);
		}

		/// <summary>
		/// Intersects the rect with another rect.
		/// </summary>
		/// <param name="rect">The rect with which to test for intersection.</param>
		public void Intersect(DirectRect rect)
		{
			NRect.D.Intersect(_nd, rect._nd);
			GC.KeepAlive(_rect);
			// Keeps the other rect's owner alive, because its native data is used by Intersect.
			GC.KeepAlive(rect);
		}

		/// <summary>
		/// Adjusts this rect to fit inside another rect according to a scale mode and an alignment.
		/// </summary>
		/// <param name="rect">The rect to fit in.</param>
		/// <param name="align">The alignment within the rect.</param>
		/// <param name="scaleMode">The scale mode.</param>
		public void FitIn(DirectRect rect, ContentAlign align, ContentScaleMode scaleMode)
		{
			bool changed;
			double scaleX;
			double scaleY;
			double left;
			double right;
			double top;
			double bottom;
			double rectWidth;
			double rectHeight;
			double width;
			double height;
			double newWidth;
			double newHeight;
			ContentAlign alignFlags;
			// Fits this rect to the target in one of four ways. ShowAll and NoBorder keep the
			// aspect ratio, ExactFit copies the target's edges, and NoScale only moves the rect.
			switch (scaleMode)
			{
				case ContentScaleMode.ShowAll:
					{
						rectWidth = rect.Width;
						rectHeight = rect.Height;
						width = this.Width;
						height = this.Height;
						// Edges of zero or less on both sides count as degenerate, so no scale can
						// be taken from them. For a collapsed axis ShowAll keeps the smaller of
						// the two sizes.
						if (width <= Double.Epsilon && rectWidth <= Double.Epsilon && height <= Double.Epsilon && rectHeight <= Double.Epsilon)
						{
							newWidth = Math.Min(width, rectWidth);
							newHeight = Math.Min(height, rectHeight);
						}
						else if (width <= Double.Epsilon && rectWidth <= Double.Epsilon)
						{
							newWidth = Math.Min(width, rectWidth);
							newHeight = rectHeight;
						}
						else if (height <= Double.Epsilon && rectHeight <= Double.Epsilon)
						{
							newHeight = Math.Min(height, rectHeight);
							newWidth = rectWidth;
						}
						else
						{
							// A zero width or height makes the scale infinite, and 0/0 or NaN
							// input makes it NaN. The checks below handle both before the scales
							// are compared.
							scaleX = rectWidth / width;
							scaleY = rectHeight / height;
							if (Double.IsNaN(scaleX) || Double.IsNaN(scaleY))
							{
								// For NaN, each axis keeps whichever size is a number and does not
								// scale.
								newWidth = Double.IsNaN(rectWidth) ? width : rectWidth;
								newHeight = Double.IsNaN(rectHeight) ? height : rectHeight;
							}
							else if (Double.IsInfinity(scaleX) && Double.IsInfinity(scaleY))
							{
								newWidth = rectWidth;
								newHeight = rectHeight;
							}
							else if (scaleX <= scaleY)
							{
								newWidth = rectWidth;
								newHeight = height * scaleX;
							}
							else
							{
								newHeight = rectHeight;
								newWidth = width * scaleY;
							}
						}
						break;
					}
				case ContentScaleMode.NoBorder:
					{
						rectWidth = rect.Width;
						rectHeight = rect.Height;
						width = this.Width;
						height = this.Height;
						// NoBorder mirrors ShowAll. It keeps the larger size for a collapsed axis
						// and fills the target completely.
						if (width <= Double.Epsilon && rectWidth <= Double.Epsilon && height <= Double.Epsilon && rectHeight <= Double.Epsilon)
						{
							newWidth = Math.Max(width, rectWidth);
							newHeight = Math.Max(height, rectHeight);
						}
						else if (width <= Double.Epsilon && rectWidth <= Double.Epsilon)
						{
							newWidth = Math.Max(width, rectWidth);
							newHeight = rectHeight;
						}
						else if (height <= Double.Epsilon && rectHeight <= Double.Epsilon)
						{
							newHeight = Math.Max(height, rectHeight);
							newWidth = rectWidth;
						}
						else
						{
							scaleX = rectWidth / width;
							scaleY = rectHeight / height;
							if (Double.IsNaN(scaleX) || Double.IsNaN(scaleY))
							{
								newWidth = Double.IsNaN(rectWidth) ? width : rectWidth;
								newHeight = Double.IsNaN(rectHeight) ? height : rectHeight;
							}
							else if (Double.IsInfinity(scaleX) && Double.IsInfinity(scaleY))
							{
								newWidth = rectWidth;
								newHeight = rectHeight;
							}
							else if (scaleX >= scaleY)
							{
								newWidth = rectWidth;
								newHeight = height * scaleX;
							}
							else
							{
								newHeight = rectHeight;
								newWidth = width * scaleY;
							}
						}
						break;
					}
				case ContentScaleMode.ExactFit:
					{
						SetRect(rect);
						return;
					}
				// NoScale keeps the current width and height and only moves the rect. The zero
				// values given to the unused edge are replaced in the second pass below.
				case ContentScaleMode.NoScale:
					{
						alignFlags = align & (ContentAlign.Left | ContentAlign.Right);
						switch (alignFlags)
						{
							case ContentAlign.Left:
								{
									right = 0.0;
									left = rect.Left;
									// An edge aligned to the target that already matches it leaves
									// the rect unchanged. Centring always counts as a change.
									changed = left != Left;
									break;
								}
							case ContentAlign.Right:
								{
									left = 0.0;
									right = rect.Right;
									changed = right != Right;
									break;
								}
							default:
								{
									newWidth = this.Width;
									left = (rect.Left + rect.Right - newWidth) * 0.5;
									right = left + newWidth;
									changed = true;
									break;
								}
						}
						alignFlags = align & (ContentAlign.Top | ContentAlign.Bottom);
						switch (alignFlags)
						{
							case ContentAlign.Top:
								{
									bottom = 0.0;
									top = rect.Top;
									if (!changed)
									{
										changed = top != Top;
									}
									break;
								}
							case ContentAlign.Bottom:
								{
									top = 0.0;
									bottom = rect.Bottom;
									if (!changed)
									{
										changed = bottom != Bottom;
									}
									break;
								}
							default:
								{
									newHeight = this.Height;
									bottom = (rect.Bottom + rect.Top - newHeight) * 0.5;
									top = bottom + newHeight;
									changed = true;
									break;
								}
						}
						// The second pass rebuilds the edge that has not been set yet from the
						// current size, so left/right and top/bottom always describe a rect of the
						// original size.
						if (changed)
						{
							alignFlags = align & (ContentAlign.Left | ContentAlign.Right);
							switch (alignFlags)
							{
								case ContentAlign.Left:
									{
										right = left + Width;
										break;
									}
								case ContentAlign.Right:
									{
										left = right - Width;
										break;
									}
							}
							alignFlags = align & (ContentAlign.Top | ContentAlign.Bottom);
							switch (alignFlags)
							{
								case ContentAlign.Top:
									{
										bottom = top - Height;
										break;
									}
								case ContentAlign.Bottom:
									{
										top = bottom + Height;
										break;
									}
							}
							SetSides(left, bottom, right, top);
						}
						return;
					}
				default:
					throw PDFException.Create("Invalid ContentScaleMode.");
			}
			// Horizontal alignment for ShowAll and NoBorder. Left, or a flag mask that is neither
			// Left nor Right, places the rect from rect.Left. Centring 100 inside 200 adds 50.
			left = rect.Left;
			alignFlags = align & (ContentAlign.Left | ContentAlign.Right);
			if (alignFlags != ContentAlign.Left)
			{
				if (alignFlags == ContentAlign.Right)
				{
					if (newWidth != rectWidth)
					{
						left += rectWidth - newWidth;
					}
				}
				else if (newWidth != rectWidth)
				{
					left += (rectWidth - newWidth) * 0.5;
				}
			}
			bottom = rect.Bottom;
			alignFlags = align & (ContentAlign.Top | ContentAlign.Bottom);
			switch (alignFlags)
			{
				case ContentAlign.Top:
					{
						if (newHeight != rectHeight)
						{
							bottom += rectHeight - newHeight;
						}
						break;
					}
				case ContentAlign.Bottom:
					{
						break;
					}
				default:
					{
						if (newHeight != rectHeight)
						{
							bottom += (rectHeight - newHeight) * 0.5;
						}
						break;
					}
			}
			// Only writes back when something differs, so a rect that already fits is left alone.
			if (newWidth != width || newHeight != height || left != Left || bottom != Bottom)
			{
				SetRect(left, bottom, newWidth, newHeight);
			}
		}
		#endregion

		#region ivars
        private object _rect;
        private NRect.D _nd;
		#endregion
    }
}
