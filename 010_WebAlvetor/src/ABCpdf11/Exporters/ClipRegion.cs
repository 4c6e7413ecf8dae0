/*
 * Holds a clip path as parallel arrays of point types and points, together with its fill rule and
 * bounds.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace WebAlvetor.ABCpdf11.Exporters
{
	internal sealed class ClipRegion
	{
		/// <summary>
		/// Closed can be combined with a segment type; for example, Bezier | Closed is 131.
		/// </summary>
		[Flags()]
		public enum PointType : byte
		{
			Start = 0,
			Line = 1,
			Bezier = 3,
			Closed = 128
		}


		internal ClipRegion(bool evenOdd, PointType[] types, PointF[] points, XRect bounds)
		{
			this.EvenOdd = evenOdd;
			this.PointTypes = types;
			this.Points = points;
			this.Bounds = bounds;
		}

		[DefaultValue(true)]
		public bool EvenOdd { get; private set; }

		public PointType[] PointTypes { get; private set; }

		public PointF[] Points { get; private set; }

		public XRect Bounds { get; private set; }
	}
}
