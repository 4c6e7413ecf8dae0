/*
 * Tracks graphics state during rendering as a stack of snapshots: fill colour, stroke colour, clip
 * geometry and font. Save pushes a copy of the current top, or black fill and stroke with no clip
 * or font when the stack is empty. The New* methods change only the top entry, and Restore pops it
 * to return to the enclosing state. At least one Save must come before Current or any New* call,
 * because each of them peeks at the top and Stack.Peek throws on an empty stack.
 */
using System;
using WebAlvetor.ABCpdf11.Exporters;

using System.Collections.Generic;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal sealed class GraphicsStack
    {
        #region Public Members

        public sealed class Snapshot
        {
            public Snapshot()
            {
                mFill = new ProxyObjects.ColorProxy(System.Windows.Media.Colors.Black, new Color.TransparencyInfo());
                mStroke = new ProxyObjects.ColorProxy(System.Windows.Media.Colors.Black, new Color.TransparencyInfo());
                mClip = null;
                mFont = null;
            }

            /// <summary>
            /// Builds new proxy objects from the parent's fill, stroke and clip. Later changes at
            /// this level, including the in-place Intersect in NewClip, then act on this snapshot's
            /// own objects. The font is shared by reference.
            /// </summary>
            public Snapshot(Snapshot inSnapshot)
            {
                mFill = new ProxyObjects.ColorProxy(inSnapshot.Fill);
                mStroke = new ProxyObjects.ColorProxy(inSnapshot.Stroke);
                mClip = (inSnapshot.Clip == null) ? null : new ProxyObjects.GeometryProxy(inSnapshot.Clip);
                mFont = inSnapshot.Font;
            }

            public ProxyObjects.GeometryProxy Clip { get { return mClip; } set { mClip = value; } }
            public ProxyObjects.ColorProxy Fill { get { return mFill; } set { mFill = value; } }
            public ProxyObjects.ColorProxy Stroke { get { return mStroke; } set { mStroke = value; } }
            public Font Font { get { return mFont; } set { mFont = value; } }

            /// <summary>
            /// A null clip or font prints as empty text rather than failing.
            /// </summary>
            public override String ToString()
            {
                return String.Format("Fill: {0} - Stroke: {1} - Geometry: {2} - Font: {3}",
                    mFill.ToString(),
                    mStroke.ToString(),
                    (mClip == null) ? "" : mClip.ToString(),
                    (mFont == null) ? "" : mFont.Name);
            }

            private ProxyObjects.GeometryProxy mClip;
            private ProxyObjects.ColorProxy mFill;
            private ProxyObjects.ColorProxy mStroke;
            private Font mFont;
        }


        public void Save()
        {
            mStack.Push((mStack.Count > 0) ? new Snapshot(mStack.Peek()) : new Snapshot());
        }

        /// <summary>
        /// Popping an empty stack throws, so each Restore must match an earlier Save.
        /// </summary>
        public void Restore()
        {
            mStack.Pop();
        }

        /// <summary>
        /// The first clip at a level stores the given proxy itself, so that caller's object becomes
        /// the one later changed. Each further clip is intersected into the stored one in place, so
        /// the clip only narrows until the next Restore.
        /// </summary>
        public void NewClip(ProxyObjects.GeometryProxy inClip)
        {
            ProxyObjects.GeometryProxy storedClip = mStack.Peek().Clip;
            if (storedClip != null)
                storedClip.Intersect(inClip);
            else
                mStack.Peek().Clip = inClip;
        }

        public void NewFill(ProxyObjects.ColorProxy inFill)
        {
            mStack.Peek().Fill = inFill;
        }

        public void NewStroke(ProxyObjects.ColorProxy inStroke)
        {
            mStack.Peek().Stroke = inStroke;
        }

        public void NewFont(Font inFont)
        {
            mStack.Peek().Font = inFont;
        }

        public Snapshot Current { get { return mStack.Peek(); } }

        #endregion
        #region Private Members

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Stack<Snapshot> mStack = new Stack<Snapshot>();

        #endregion
    }
}
