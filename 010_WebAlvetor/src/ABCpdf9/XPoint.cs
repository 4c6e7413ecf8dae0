/*
 * Wraps a native point handle with X and Y coordinates, a string form, value equality, hashing and
 * ordering. A point owns its native handle when built by a public constructor or by Clone, and
 * borrows it when the internal constructor receives an owner. Only owned handles are deleted on
 * dispose. An optional container rectangle lets the Point property convert between bottom-up X/Y
 * values and a top-down System.Drawing point by subtracting from the container's height. Each
 * native call is followed by GC.KeepAlive so the finalizer cannot free the handle mid-call.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf14;
using WebAlvetor.ABCpdf14.Internal;

namespace WebAlvetor.ABCpdf9
{
    /// <summary>
    /// XPoint class.
    /// </summary>
    [Category("Component")]
    [Description("XPoint class.")]
    [DebuggerDisplay("\\{ X = {X} Y = {Y} \\}")]
    public class XPoint : IDisposable, IEquatable<XPoint>, IComparable<XPoint>
    {
		////////////////////////////////////////////////////////////////////////////////////////////

        #region Fields and Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal  NPoint mPoint;
        /// <summary>
        /// Non-null when the native point belongs to another object; Dispose then only drops the
        /// handle without deleting it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object mOwner;
        /// <summary>
        /// Rectangle whose Height the Point property uses to flip Y; null means no flip.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private XRect mContainer;

        #endregion

		////////////////////////////////////////////////////////////////////////////////////////////

        #region Methods

        internal XPoint(NPoint point, XRect inContainer, object inOwner)
        {
            // The handle is stored, not cloned, so changes made through this XPoint act on the
            // owner's point.
            mPoint = point;
            mOwner = inOwner;
            mContainer = inContainer;
        }

        /// <summary>
        /// XPoint constructor.
        /// </summary>
        [Category("Settings")]
        [Description("XPoint constructor.")]
        public XPoint()
        {
            // A null handle means native allocation failed.
            mPoint = NPoint.New();
            if (mPoint.IsNull) throw PDFException.Create("Out of Memory");
            mOwner = null;
            mContainer = null;
        }

        /// <summary>
        /// XPoint constructor.
        /// </summary>
        [Category("Settings")]
        [Description("XPoint constructor.")]
        public XPoint(string value)
        {
            mPoint = NPoint.New();
            if (mPoint.IsNull) throw PDFException.Create("Out of Memory");
            mOwner = null;
            mContainer = null;
            // The string is handed to the native point, which parses it into coordinates.
            mPoint.String = value;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// XPoint constructor.
        /// </summary>
        [Category("Settings")]
        [Description("XPoint constructor.")]
        public XPoint(double x, double y)
        {
            mPoint = NPoint.New();
            if (mPoint.IsNull) throw PDFException.Create("Out of Memory");
            mOwner = null;
            mContainer = null;
            mPoint.X = x;
            mPoint.Y = y;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates a deep copy of the current XPoint.
        /// </summary>
        [Category("Settings")]
        [Description("Creates a deep copy of the current XPoint.")]
        public XPoint Clone()
        {
            // The cloned handle has no owner or container. The new XPoint therefore deletes it on
            // dispose, and its Point property does no Y flip.
            return new XPoint(XUtils.KeepAlive(this, mPoint.Clone()), null, null);
        }

        /// <summary>
        /// XPoint destructor.
        /// </summary>
        [Category("Settings")]
        [Description("XPoint destructor.")]
        ~XPoint()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose of the XPoint.
        /// </summary>
        [Category("Settings")]
        [Description("Dispose of the XPoint.")]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Dispose of the XPoint.
        /// </summary>
        [Category("Settings")]
        [Description("Dispose of the XPoint.")]
        protected virtual void Dispose(bool disposing)
        {
            // Resetting to an empty handle makes repeated Dispose calls skip the delete.
            if (!mPoint.IsNull)
            {
                if (mOwner == null)
                    mPoint.Delete(); 
                mPoint = new NPoint();
            }
            mOwner = null;
            GC.KeepAlive(this);
        }

        internal void SetContext(UnitType units, bool topDown, XRect container, bool updateCoordinates)
        {
            // The unit is passed as its enum name and the container as its native rectangle
            // pointer. mContainer itself is not changed here.
            mPoint.SetContext(units.ToString(), topDown, container.mRect.P, updateCoordinates);
            // The container must stay reachable while the native call uses its rectangle pointer.
            GC.KeepAlive(container);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A string representation of the point.
        /// </summary>
        [Category("Settings")]
        [Description("A string representation of the point.")]
        public override string ToString()
        {
            return String;
        }

        /// <summary>
        /// A string representation of the point.
        /// </summary>
        [Category("Settings")]
        [Description("A string representation of the point.")]
        public virtual string String
        {
            get { return XUtils.KeepAlive(this, mPoint.String); }
            set
            {
                mPoint.String = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The horizontal offset of the point from the bottom left.
        /// </summary>
        [Category("Settings")]
        [Description("The horizontal offset of the point from the bottom left.")]
        public virtual double X
        {
            get { return XUtils.KeepAlive(this, mPoint.X); }
            set
            {
                mPoint.X = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The vertical offset of the point from the bottom left.
        /// </summary>
        [Category("Settings")]
        [Description("The vertical offset of the point from the bottom left.")]
        public virtual double Y
        {
            get { return XUtils.KeepAlive(this, mPoint.Y); }
            set
            {
                mPoint.Y = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The point as a System.Drawing Point.
        /// </summary>
        [Category("Settings")]
        [Description("The point as a System.Drawing Point.")]
        public virtual Point Point
        {
            get
            {
                // With a container of Height 792, Y 100 gives 692. Convert.ToInt32 rounds to the
                // nearest integer with ties to even, so 2.5 becomes 2.
                double y = mContainer != null ? mContainer.Height - Y : Y; 
                return new Point(Convert.ToInt32(X), Convert.ToInt32(y));
            }
            set
            {
                X = value.X;
                // This is the inverse of the getter, so a round trip leaves integer coordinates
                // unchanged.
                Y = mContainer != null ? mContainer.Height - value.Y : value.Y;
            }
        }

        /// <summary>
        /// Set the point.
        /// </summary>
        [Category("Settings")]
        [Description("Set the point.")]
        public virtual void SetPoint(XPoint point)
        {
            NPoint.CopyPoint(mPoint, point.mPoint);
            GC.KeepAlive(this);
            GC.KeepAlive(point);
        }

        /// <summary>
        /// Test whether the two points are the same.
        /// </summary>
        [Category("Settings")]
        [Description("Test whether the two points are the same.")]
        public bool Equals(XPoint other)
        {
            // Null never equals a point. Otherwise the comparison is made by value on the native
            // side, not by reference.
            bool ret = other != null && mPoint.ValueEquals(other.mPoint);
            GC.KeepAlive(this);
            GC.KeepAlive(other);
            return ret;
        }

        /// <summary>
        /// Test whether the two points are the same.
        /// </summary>
        [Category("Settings")]
        [Description("Test whether the two points are the same.")]
        public override bool Equals(object obj)
        {
            return Equals(obj as XPoint);
        }

        /// <summary>
        /// A hash code for the XPoint.
        /// </summary>
        [Category("Settings")]
        [Description("A hash code for the XPoint.")]
        public override int GetHashCode()
        {
            return XUtils.KeepAlive(this, mPoint.GetValueHash());
        }
        /// <summary>
        /// Any point sorts after null, returning 1; otherwise the native Compare decides the order.
        /// </summary>
        public int CompareTo(XPoint other)
        {
            int result = other == null ? 1 : mPoint.Compare(other.mPoint);
            GC.KeepAlive(this);
            GC.KeepAlive(other);
            return result;
        }
        #endregion
    }
}
