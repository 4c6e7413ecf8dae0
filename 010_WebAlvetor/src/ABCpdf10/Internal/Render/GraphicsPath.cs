/*
 * Records a vector path as an ordered list of constructs. Subpath openers (Start, Rectangle) carry
 * a position, and edges (Line, Curve) carry an end point. MoveTo, AddLine, AddCurve, AddRectangle
 * and Close append to the list and track the latest opener in _subpath. The readers walk the list
 * with a current point that each construct's end advances. GetBounds measures the path, optionally
 * through a matrix, IsContainedIn tests it against a rectangle, and ToRect recognises a box drawn
 * with lines. Clone and Equals take a start point standing for where a path that opens with an
 * edge begins.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf10.Internal.Render {

  internal sealed class GraphicsPath {

    public enum ConstructType {

      Start,
      Line,
      Curve,
      Rectangle,
    }

    public enum Control {

      Start,
      End,
    }

    /// <summary>
    /// Shared view of every construct; EndX and EndY give the point the next construct starts from.
    /// </summary>
    public interface IConstruct {

      double EndX { get; }
      double EndY { get; }

      ConstructType ConstructType { get; }

      IConstruct Clone();
      bool Equals(IConstruct v);
    }

    /// <summary>
    /// Opens a subpath at X, Y, and that position also serves as its end point.
    /// </summary>
    public abstract class Subpath : IConstruct {

      public double X;
      public double Y;

      public Subpath() {
      }

      public Subpath(double x, double y) {
        this.X = x;
        this.Y = y;
      }

      public double EndX {
        get { return this.X; }
      }

      public double EndY {
        get { return this.Y; }
      }

      public abstract ConstructType ConstructType { get; }

      public abstract Subpath Clone();
      public abstract bool Equals(Subpath v);

      IConstruct IConstruct.Clone() {
        return this.Clone();
      }

      bool IConstruct.Equals(IConstruct v) {
        // A non-Subpath argument becomes null, so each override returns false for it.
        return this.Equals(v as Subpath);
      }
    }

    /// <summary>
    /// A whole rectangle as one subpath; it leaves the current point at its X, Y corner.
    /// </summary>
    public sealed class Rectangle : Subpath {

      public double Width;
      public double Height;

      public Rectangle() {
      }

      public Rectangle(double x, double y, double width, double height)
          : base(x, y) {
        this.Width = width;
        this.Height = height;
      }

      public override ConstructType ConstructType {
        get { return ConstructType.Rectangle; }
      }

      public override Subpath Clone() {
        return new Rectangle(this.X, this.Y, this.Width, this.Height);
      }

      public override bool Equals(Subpath v) {
        Rectangle vr = v as Rectangle;
        return vr != null && this.X == vr.X && this.Y == vr.Y && this.Width == vr.Width && this.Height == vr.Height;
      }
    }

    public sealed class Start : Subpath {

      public Start() {
      }

      public Start(double x, double y)
          : base(x, y) {
      }

      public override ConstructType ConstructType {
        get { return ConstructType.Start; }
      }

      public override Subpath Clone() {
        return new Start(this.X, this.Y);
      }

      public override bool Equals(Subpath v) {
        Start vr = v as Start;
        return vr != null && this.X == vr.X && this.Y == vr.Y;
      }
    }

    /// <summary>
    /// An edge stores only its end. Its start is the previous construct's end, or a caller-supplied
    /// start point when the edge comes first.
    /// </summary>
    public abstract class Edge : IConstruct {

      public double EndX;
      public double EndY;

      public Edge() {
      }

      public Edge(double endX, double endY) {
        this.EndX = endX;
        this.EndY = endY;
      }

      double IConstruct.EndX {
        get { return this.EndX; }
      }

      double IConstruct.EndY {
        get { return this.EndY; }
      }

      public abstract ConstructType ConstructType { get; }

      public abstract Edge Clone();
      public abstract bool Equals(Edge v);

      IConstruct IConstruct.Clone() {
        return this.Clone();
      }

      bool IConstruct.Equals(IConstruct v) {
        return this.Equals(v as Edge);
      }
    }

    public sealed class Line : Edge {

      public Line() { }

      public Line(double endX, double endY)
        : base(endX, endY) {
      }

      public override ConstructType ConstructType {
        get { return ConstructType.Line; }
      }

      public override Edge Clone() {
        return new Line(this.EndX, this.EndY);
      }

      public override bool Equals(Edge v) {
        Line vr = v as Line;
        return vr != null && this.EndX == vr.EndX && this.EndY == vr.EndY;
      }
    }

    public sealed class Curve : Edge {

      public double ControlX0;
      public double ControlY0;
      public double ControlX1;
      public double ControlY1;

      public Curve() { }

      public Curve(double controlX0, double controlY0, double controlX1, double controlY1, double endX, double endY)
        : base(endX, endY) {
        this.ControlX0 = controlX0;
        this.ControlY0 = controlY0;
        this.ControlX1 = controlX1;
        this.ControlY1 = controlY1;
      }

      public override ConstructType ConstructType {
        get { return ConstructType.Curve; }
      }

      public override Edge Clone() {
        return new Curve(this.ControlX0, this.ControlY0, this.ControlX1, this.ControlY1, this.EndX, this.EndY);
      }

      public override bool Equals(Edge v) {
        Curve vr = v as Curve;
        return vr != null && this.EndX == vr.EndX && this.EndY == vr.EndY && this.ControlX0 == vr.ControlX0 && this.ControlY0 == vr.ControlY0 && this.ControlX1 == vr.ControlX1 && this.ControlY1 == vr.ControlY1;
      }
    }

    private List<IConstruct> _list;
    /// <summary>
    /// The last Start or Rectangle added, which Close returns to; it is null after Clear or before
    /// any opener is added.
    /// </summary>
    private Subpath _subpath;

    public GraphicsPath() {
      this._list = new List<IConstruct>();
    }

    public int Count {
      get { return this._list.Count; }
    }

    public IConstruct this[int i] {
      get { return this._list[i]; }
    }

    public IConstruct End {
      get {
        if (this._list.Count > 0)
          return this._list[this._list.Count - 1];
        return null;
      }
    }

    public void Clear() {
      this._list.Clear();
      this._subpath = null;
    }

    /// <summary>
    /// Makes a deep copy. If the path begins with an edge, a Start at startPoint is put first so
    /// the copy stands alone. The copy's _subpath refers to the clone of the current subpath, not
    /// the original.
    /// </summary>
    public GraphicsPath Clone(PointD startPoint) {
      GraphicsPath v = new GraphicsPath();
      if (this._list.Count > 0) {
        IConstruct c = this._list[0];
        if (c is Subpath) {
          // Capacity is preset to the final count, one more when a Start is prepended, so the list
          // does not regrow while copying.
          if (v._list.Capacity < this._list.Count)
            v._list.Capacity = this._list.Count;
        } else {
          if (v._list.Capacity < this._list.Count + 1)
            v._list.Capacity = this._list.Count + 1;
          v._list.Add(new Start(startPoint.X, startPoint.Y));
        }
        for (int i = 0; i < this._list.Count; i++) {
          c = this._list[i];
          if (c != this._subpath)
            v._list.Add(c.Clone());
          else
            v._list.Add(v._subpath = ((Subpath) c).Clone());
        }
      }
      return v;
    }

    /// <summary>
    /// Compares this path with v as Clone would have expanded it. If v begins with an edge, this
    /// path must begin with a Start at startPoint. The rest must then match v entry by entry in
    /// kind and exact coordinates.
    /// </summary>
    public bool Equals(GraphicsPath v, PointD startPoint) {
      int startElement = 0;
      if (v._list.Count > 0 && !(v._list[0] is Subpath)) {
        if (this._list.Count <= 0)
          return false;
        Start vr = this._list[0] as Start;
        if (vr == null || vr.X != startPoint.X || vr.Y != startPoint.Y)
          return false;
        startElement = 1;
      }
      // Example: if v holds two lines and startPoint is (0,0), this path must hold exactly three
      // entries: Start(0,0), then the same two lines.
      if (this._list.Count != v._list.Count + startElement)
        return false;
      for (int i = startElement, h = 0; i < this._list.Count; i++, h++) {
        if (!this._list[i].Equals(v._list[h]))
          return false;
      }
      return true;
    }

    /// <summary>
    /// Tests whether the path's bounds lie within rect, which is given in rectTransform's space. An
    /// empty path is never contained.
    /// </summary>
    public bool IsContainedIn(MatrixD transform, MatrixD rectTransform, ref MatrixD rectInvTransform, RectD rect) {
      if (this._list.Count <= 0)
        return false;
      // With equal matrices both sides share a space and the bounds are taken untransformed;
      // otherwise transform is combined with the inverse of rectTransform.
      if (transform.Equals(rectTransform))
        transform = null;
      else {
        // The inverse is computed once and handed back through the ref parameter, so callers
        // testing many paths against one rectangle reuse it.
        if (rectInvTransform == null) {
          rectInvTransform = rectTransform.Clone();
          rectInvTransform.Invert();
        }
        transform = new MatrixD(rectInvTransform, transform);
      }
      RectD bounds = this.GetBounds(transform, new PointD());
      // Bounds are null when the path holds only Start constructs, which cover no area and so
      // count as contained.
      if (bounds == null)
        return true;
      // Each side allows only double.Epsilon of overhang, the smallest positive double.
      if (bounds.X - rect.X < -double.Epsilon)
        return false;
      if (bounds.Y - rect.Y < -double.Epsilon)
        return false;
      if (bounds.X + bounds.Width - (rect.X + rect.Width) > double.Epsilon)
        return false;
      if (bounds.Y + bounds.Height - (rect.Y + rect.Height) > double.Epsilon)
        return false;
      return true;
    }

    /// <summary>
    /// Returns the box when the path is a single Rectangle or an axis-aligned box drawn with lines;
    /// otherwise null. Line forms accepted: three lines from startPoint; a Start plus three lines;
    /// four lines from startPoint whose last returns to it; or a Start plus four lines whose last
    /// returns to the Start.
    /// </summary>
    public RectD ToRect(PointD startPoint) {
      if (this._list.Count <= 0)
        return null;
      Rectangle vr;
      Line l;
      if (this._list.Count == 1) {
        vr = this._list[0] as Rectangle;
        if (vr != null)
          return GetPositiveRect(vr.X, vr.Y, vr.Width, vr.Height);
        return null;
      }
      int initElement = 0;
      if (this._list.Count == 4 || this._list.Count == 5) {
        Start vrs = this._list[0] as Start;
        if (vrs != null) {
          // A leading Start replaces the supplied start point for all the checks that follow.
          startPoint.X = vrs.X;
          startPoint.Y = vrs.Y;
          initElement = 1;
        } else if (this._list.Count >= 5)
          return null;
        if (this._list.Count - initElement >= 4) {
          l = this._list[initElement + 3] as Line;
          if (l == null || l.EndX != startPoint.X || l.EndY != startPoint.Y)
            return null;
        }
      } else if (this._list.Count != 3)
        return null;
      l = this._list[initElement] as Line;
      if (l == null)
        return null;
      double midX = l.EndX;
      double midY = l.EndY;
      // The first line must be vertical (same X) or horizontal (same Y). The third line must then
      // end on the start's other coordinate, and the second line must end at the opposite corner
      // (midX, midY).
      bool atX = StaticMath.DoubleIsZero(midX - startPoint.X);
      bool atY = StaticMath.DoubleIsZero(midY - startPoint.Y);
      if (!atX && !atY)
        return null;
      l = this._list[initElement + 2] as Line;
      if (l == null)
        return null;
      if (atX) {
        if (!StaticMath.DoubleIsZero(l.EndY - startPoint.Y))
          return null;
        midX = atY ? startPoint.X : l.EndX;
      }
      if (atY) {
        if (!StaticMath.DoubleIsZero(l.EndX - startPoint.X))
          return null;
        midY = atX ? startPoint.Y : l.EndY;
      }
      l = this._list[initElement + 1] as Line;
      if (l == null)
        return null;
      if (!StaticMath.DoubleIsZero(midX - l.EndX) || !StaticMath.DoubleIsZero(midY - l.EndY))
        return null;
      // Example: from (0,0), lines to (0,10), (20,10) and (20,0) set atX, take midX 20 from the
      // third line and keep midY 10, giving the box 0,0 sized 20 by 10.
      return GetPositiveRect(startPoint.X, startPoint.Y, midX - startPoint.X, midY - startPoint.Y);
    }

    /// <summary>
    /// Normalises negative sizes: x 10 with width -4 gives X 6 and width 4; Y and height are
    /// handled the same way.
    /// </summary>
    public static RectD GetPositiveRect(double x, double y, double width, double height) {
      RectD rectangle = new RectD();
      if (width < 0) {
        rectangle.X = x + width;
        rectangle.Width = -width;
      } else {
        rectangle.X = x;
        rectangle.Width = width;
      }
      if (height < 0) {
        rectangle.Y = y + height;
        rectangle.Height = -height;
      } else {
        rectangle.Y = y;
        rectangle.Height = height;
      }
      return rectangle;
    }

    /// <summary>
    /// Unions the extent of each Line, Curve and Rectangle, each measured from the current point.
    /// The current point starts at startPoint and moves to each construct's end; a Start only moves
    /// it. Returns null for an empty path or one holding only Starts. With a transform, MatrixD
    /// computes the bounds of each transformed piece.
    /// </summary>
    public RectD GetBounds(MatrixD transform, PointD startPoint) {
      if (this._list.Count <= 0)
        return null;
      RectD rc = null;
      for (int i = 0; i < this._list.Count; i++) {
        IConstruct construct = this._list[i];
        switch (construct.ConstructType) {
          case GraphicsPath.ConstructType.Line:
            if (transform == null) {
              if (rc == null)
                rc = new RectD(startPoint.X, startPoint.Y, 0, 0);
              else
                rc.Union(startPoint.X, startPoint.Y);
              rc.Union(construct.EndX, construct.EndY);
            } else {
              double mx;
              double my;
              double mw;
              double mh;
              transform.GetLineBounds(startPoint.X, startPoint.Y, construct.EndX, construct.EndY, out mx, out my, out mw, out mh);
              if (rc == null)
                rc = new RectD(mx, my, mw, mh);
              else
                rc.Union(mx, my, mw, mh);
            }
            break;
          case GraphicsPath.ConstructType.Curve:
            Curve vc = (Curve) construct;
            double scX0;
            double scX1;
            double scY0;
            double scY1;
            if (transform == null) {
              RectD.GetBezierBounds(startPoint.X, vc.ControlX0, vc.ControlX1, vc.EndX, out scX0, out scX1);
              RectD.GetBezierBounds(startPoint.Y, vc.ControlY0, vc.ControlY1, vc.EndY, out scY0, out scY1);
            } else {
              transform.GetBezierBounds(startPoint.X, startPoint.Y, vc.ControlX0, vc.ControlY0, vc.ControlX1, vc.ControlY1, vc.EndX, vc.EndY, out scX0, out scY0, out scX1, out scY1);
            }
            // GetBezierBounds gives minimum and maximum coordinates; RectD takes the differences
            // as its third and fourth arguments.
            if (rc == null)
              rc = new RectD(scX0, scY0, scX1 - scX0, scY1 - scY0);
            else
              rc.Union(scX0, scY0, scX1 - scX0, scY1 - scY0);
            break;
          case GraphicsPath.ConstructType.Rectangle:
            Rectangle vrc = (Rectangle) construct;
            if (transform == null) {
              if (rc == null)
                rc = new RectD(vrc.X, vrc.Y, vrc.Width, vrc.Height);
              else
                rc.Union(vrc.X, vrc.Y, vrc.Width, vrc.Height);
            } else {
              double brx;
              double bry;
              double brw;
              double brh;
              transform.GetRectBounds(vrc.X, vrc.Y, vrc.Width, vrc.Height, out brx, out bry, out brw, out brh);
              if (rc == null)
                rc = new RectD(brx, bry, brw, brh);
              else
                rc.Union(brx, bry, brw, brh);
            }
            break;
        }
        // Advances the current point; after a Rectangle this is its X, Y corner.
        startPoint.X = construct.EndX;
        startPoint.Y = construct.EndY;
      }
      return rc;
    }

    public void AddRectangle(double x, double y, double width, double height) {
      this._list.Add(this._subpath = new Rectangle(x, y, width, height));
    }

    /// <summary>
    /// Adds a closing line to the last subpath's position only if the path does not already end
    /// there. A path ending in the Rectangle itself gets nothing, and with no subpath nothing
    /// happens.
    /// </summary>
    public void Close() {
      if (this._subpath != null) {
        IConstruct vc = this._list[this._list.Count - 1];
        if (vc.EndX != this._subpath.X || vc.EndY != this._subpath.Y)
          this._list.Add(new Line(this._subpath.X, this._subpath.Y));
      }
    }

    public void MoveTo(double x, double y) {
      // When the path already ends in a Start, that Start is moved to the new point instead of
      // adding another, so repeated moves leave one entry.
      if (this._list.Count > 0) {
        Start vc = this._list[this._list.Count - 1] as Start;
        if (vc != null) {
          vc.X = x;
          vc.Y = y;
          return;
        }
      }
      this._list.Add(this._subpath = new Start(x, y));
    }

    public void AddLine(double x, double y) {
      // Edges given to an empty path are dropped, so a path built through these methods always
      // begins with a Start or Rectangle.
      if (this._list.Count <= 0)
        return;
      this._list.Add(new Line(x, y));
    }

    public void AddCurve(double controlX0, double controlY0, double controlX1, double controlY1, double endX, double endY) {
      if (this._list.Count <= 0)
        return;
      this._list.Add(new Curve(controlX0, controlY0, controlX1, controlY1, endX, endY));
    }

    /// <summary>
    /// Builds a cubic curve from one control point. With Control.Start, the second control sits at
    /// the end point. With Control.End, the first control is the current point, taken from the
    /// previous construct's end.
    /// </summary>
    public void AddCurve(Control control, double controlX, double controlY, double endX, double endY) {
      if (this._list.Count <= 0)
        return;
      Curve vc;
      if (control == Control.Start)
        vc = new Curve(controlX, controlY, endX, endY, endX, endY);
      else {
        IConstruct vp = this._list[this._list.Count - 1];
        vc = new Curve(vp.EndX, vp.EndY, controlX, controlY, endX, endY);
      }
      this._list.Add(vc);
    }
  }
}
