/*
 * Tracks nested graphics state as a stack of snapshots holding fill colour, stroke colour and clip
 * geometry. Save pushes a copy of the current top, or a default black fill and stroke with no clip
 * when the stack is empty, and Restore pops it. Changes made through NewClip, NewFill and
 * NewStroke therefore last only until the matching Restore. At least one Save must come before
 * Current or any New call, as Stack.Peek throws on an empty stack.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace WebAlvetor.ABCpdf10.Exporters
{
	//
	// GraphicsStack (internal)
	//
	internal sealed class GraphicsStack
	{
		//
		// Snapshot
		//
		public sealed class Snapshot
		{
			public Snapshot()
			{
				mFill = new RenderUtils.ColorProxy(Colors.Black, new PdfTransparencyInfo());
				mStroke = new RenderUtils.ColorProxy(Colors.Black, new PdfTransparencyInfo());
				mClip = null;
			}

			public Snapshot(Snapshot inSnapshot)
			{
				mFill = new RenderUtils.ColorProxy(inSnapshot.Fill);
				mStroke = new RenderUtils.ColorProxy(inSnapshot.Stroke);
				mClip = inSnapshot.Clip != null ? new RenderUtils.GeometryProxy(inSnapshot.Clip) : null;
			}

			public RenderUtils.GeometryProxy Clip { get { return mClip; } set { mClip = value; } }

			public RenderUtils.ColorProxy Fill { get { return mFill; } set { mFill = value; } }

			public RenderUtils.ColorProxy Stroke { get { return mStroke; } set { mStroke = value; } }

			public override string ToString()
			{
				return string.Format("Fill: {0} - Stroke: {1} - Geometry: {2}", mFill.ToString(), mStroke.ToString(), (mClip != null ? mClip.ToString() : ""));
			}

			private RenderUtils.GeometryProxy	mClip;
			private RenderUtils.ColorProxy		mFill;
			private RenderUtils.ColorProxy		mStroke;
		}

		public GraphicsStack()
		{

		}

		//
		// Stack behaviour
		//
		public void Save()
		{
			mStack.Push(mStack.Count > 0 ? new Snapshot(mStack.Peek()) : new Snapshot());
		}

		public void Restore()
		{
			mStack.Pop();
		}

		//
		// Current top
		//
		public Snapshot Current { get { return mStack.Peek(); } }

		//
		// State changes
		//
		public void NewClip(RenderUtils.GeometryProxy inClip)
		{
			// A clip narrows rather than replaces: an existing clip is intersected with the new
			// geometry in place, and the new geometry becomes the clip only when none is set.
			RenderUtils.GeometryProxy clip = mStack.Peek().Clip;
			if (clip != null)
				clip.Intersect(inClip);
			else
				mStack.Peek().Clip = inClip;
		}

		public void NewFill(RenderUtils.ColorProxy inFill)
		{
			mStack.Peek().Fill = inFill;
		}

		public void NewStroke(RenderUtils.ColorProxy inStroke)
		{
			mStack.Peek().Stroke = inStroke;
		}

		// work
		private Stack<Snapshot> mStack = new Stack<Snapshot>();
	}

} // namespace
