/*
 * Parses an SVG path's d string and draws it into a PDF content stream. ToPDF builds the path in a
 * sub-content through Parse, which walks the string with a shared cursor and hands each command
 * letter to a handler; each handler pulls its numbers through ReadDouble. The handlers update the
 * current point, the subpath start and the reflected control offset, draw lines or cubic Béziers,
 * and feed every point to the bounding-box collector, turning quadratics into cubics and splitting
 * arcs into cubic segments. The sub-content is added only when the style paints something, and
 * malformed data drops the offending command and resumes at the next command letter.
 */
using System;
using System.Globalization;
using WebAlvetor.ABCpdf10.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf10.Internal.SVG.Elements
{
    internal sealed class Path: Graphics
    {
        /// <summary>
        /// Collects every end point and control point emitted during one ToPDF. The resulting box
        /// therefore encloses each segment's control points and can be larger than the drawn curve.
        /// </summary>
        private BBoxConstructor mBbc;
        /// <summary>
        /// Target of the command handlers; Parse sets it to the sub-content created in ToPDF.
        /// </summary>
        private PDFContent mContent;
        /// <summary>
        /// Cursor into mData shared by Parse and ReadDouble; each handler leaves it just past the
        /// last number it consumed.
        /// </summary>
        private int mPos;
        private string mData;
        private LengthAttribute mPathLength;
        /// <summary>
        /// Current point in absolute coordinates. Lower-case commands add their numbers to it, and
        /// upper-case commands replace it.
        /// </summary>
        private double mAbsX;
        private double mAbsY;
        /// <summary>
        /// End point minus the last control point of the latest curve. S and T add it to the
        /// current point to mirror that control point.
        /// </summary>
        private double mReflectedX;
        private double mReflectedY;
        /// <summary>
        /// Letter of the command seen before the current one, as set by Parse. It drives implicit
        /// repetition and the reflection checks in S and T.
        /// </summary>
        private char mLastCommand;
        /// <summary>
        /// Start of the current subpath; every moveto stores it and a close restores it.
        /// </summary>
        private double mInitialX;
        private double mInitialY;
        private bool mbInitialPoint = true;

        public Path(SVGElement parent): base(parent, new ReparsedStyles())
        {
            mElementType = "path";
            Read();
        }

        public override void Read()
        {
            base.Read();
            // Only d and pathLength are read. The raw d text is kept and parsed again on every
            // ToPDF call.
            if (mReader.HasAttributes) {
                SVGOptions opt = SVGDoc.SVGOptions;
                string val = "";
                while (mReader.MoveToNextAttribute()) {
                    val = mReader.Value;
                    switch (mReader.Name) {
						case "d":
							mData = val;
							break;
						case "pathLength":
							mPathLength = global::WebAlvetor.ABCpdf10.Internal.SVG.Attributes.LengthAttribute.Parse(val, opt);
							break;
                    }
                }
                mReader.MoveToElement();
            }
        }

        public sealed override void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
        {
            SVGElement.ReparsedStyles oldStyles = attributes == null ? null : ReparseStyle(attributes);
            // The path goes into a sub-content first so Parse can fill mBbc and mBBox before
            // SetStyle runs. It is appended to content only when op asks for painting.
            content.SaveState();
            mBbc = new BBoxConstructor();
            PDFContent pcon = content.CreateSubContent();
            Parse(pcon);
            mBBox = mBbc.BBox;
            PaintOperation op = SetStyle(content);
            if (op != PaintOperation.None)
                content.AddContent(pcon);
            Paint(content, op);
            if (oldStyles != null)
                UndoReparseStyle(oldStyles);
        }

        private void Parse(PDFContent content)
        {
            // Without a d attribute nothing is drawn and no points reach the box collector.
            if (mData == null)
                return;

            mContent = content;
            // lc holds the last letter seen. Copying it into mLastCommand at the top of the next
            // pass means that, while a command runs, mLastCommand still names the command before
            // it; in "M1 2 L3 4" the L handler sees 'M'.
            char lc = ' ';
            mPos = 0;
            while (mPos < mData.Length) {
                char c = mData[mPos];
                if (Char.IsLetter(lc))
                    mLastCommand = lc;
                if (Char.IsLetter(c))
                    lc = c;
                // A number where a command letter is expected repeats the previous command, except
                // that numbers after a moveto become a lineto of the same case. For example, "M10
                // 20 30 40" moves to (10,20) and draws a line to (30,40).
                if (Char.IsDigit(c) || c == '-' || c == '.' || c == '+') {
                    if (mLastCommand != ' ') {
                        switch (mLastCommand) {
                            case 'M': c = 'L'; break;
                            case 'm': c = 'l'; break;
                            default: c = mLastCommand; break;
                        }
                    }
                }
                // lastPos lets the error handler guarantee that the cursor always moves forward.
                int lastPos = mPos;
                try {
                    switch (c) {
                        case 'M':
                            MoveTo();
                            break;
                        case 'L':
                            LineTo();
                            break;
                        case 'H':
                            HorLineTo();
                            break;
                        case 'V':
                            VerLineTo();
                            break;
                        case 'c':
                            curveTo();
                            break;
                        case 'C':
                            CurveTo();
                            break;
                        case 'S':
                            SmoothCurveTo();
                            break;
                        case 'Q':
                            QuadraticCurveTo();
                            break;
                        case 'T':
                            SmoothQCurveTo();
                            break;
                        case 'a':
                            arcTo();
                            break;
                        case 'A':
                            ArcTo();
                            break;
                        case 'Z':
                        case 'z':
                            ClosePath();
                            break;
                        case 'm':
                            moveTo();
                            break;
                        case 'l':
                            lineTo();
                            break;
                        case 'h':
                            horLineTo();
                            break;
                        case 'v':
                            verLineTo();
                            break;
                        case 's':
                            smoothCurveTo();
                            break;
                        case 'q':
                            quadraticCurveTo();
                            break;
                        case 't':
                            smoothQCurveTo();
                            break;
                        // Separators between commands are skipped one character at a time.
                        // Separators between numbers inside a command are skipped by ReadDouble.
                        case '\x20':
                        case ',':
                        case '\x9':
                        case '\xD':
                        case '\xA':
                            mPos++;
                            break;
                        default:
                            throw PDFException.Create("Invalid path data.");
                    }
                } catch(Exception) {
                    // On any failure the rest of the current command is dropped and parsing
                    // resumes at the next command letter at or after mPos. If no letter is found,
                    // IndexOfAny returns -1, and any result not past lastPos is bumped to lastPos
                    // + 1 so the loop always advances. Example: in "M0 0 # H9" the '#' throws and
                    // parsing resumes at H.
                    mPos = mData.IndexOfAny("mMlLhHvVcCsSqQtTaAzZ".ToCharArray(), mPos);
                    if (mPos <= lastPos)
                        mPos = lastPos + 1;
                }
            }
        }

        private double ReadDouble()
        {
            // Skips every character that cannot start a number, letters included. A missing
            // operand is therefore taken from whatever number follows.
            while (mPos < mData.Length && !(Char.IsDigit(mData[mPos]) || mData[mPos] == '-' || mData[mPos] == '.' || mData[mPos] == '+'))
                mPos++;
            
            // Scans an optional sign, digits, an optional fraction and an optional exponent.
            // "1.5.5" therefore reads as 1.5 then .5, "10-5" as 10 then -5, and "-1.5e3" as -1500.
            int p = mPos;
            if (p < mData.Length && (mData[p] == '+' || mData[p] == '-'))
                p++;
            while (p < mData.Length && Char.IsDigit(mData[p]))
                p++;
            if (p < mData.Length && mData[p] == '.') {
                p++;
                while (p < mData.Length && Char.IsDigit(mData[p]))
                    p++;
            }
            if (p < mData.Length && (mData[p] == 'e' || mData[p] == 'E')) {
                p++;
                if (p < mData.Length && (mData[p] == '+' || mData[p] == '-'))
                    p++;
                while (p < mData.Length && Char.IsDigit(mData[p]))
                    p++;
            }
            if (mData.Length == mPos && p > mPos)
                throw PDFException.Create("Invalid path data.");
            // At the end of the data, or on a lone sign or dot, the text is empty or not a number.
            // Double.Parse then throws, and Parse's catch handles it.
            string s = mData.Substring(mPos, p - mPos);
            // InvariantInfo makes '.' the decimal separator whatever the current culture is.
            double res = Double.Parse(s, NumberFormatInfo.InvariantInfo);
            mPos = p;
            return res;
        }

        private void SaveInitialPoint()
        {
            // Every moveto records the subpath start.
            mInitialX = mAbsX;
            mInitialY = mAbsY;
            mbInitialPoint = false;
        }

        /// <summary>
        /// ClosePath calls this so the next relative command is measured from the subpath start
        /// rather than from the last drawn point.
        /// </summary>
        private void RestoreInitialPoint()
        {
            mbInitialPoint = true;
            mAbsX = mInitialX;
            mAbsY = mInitialY;
        }

        private void moveTo()
        {
            // Example: current point (10,20) and "m5 -5" give (15,15).
            mAbsX += ReadDouble();
            mAbsY += ReadDouble();
            mContent.Move(mAbsX,mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            SaveInitialPoint();
        }

        private void MoveTo()
        {
            mAbsX = ReadDouble();
            mAbsY = ReadDouble();
            mContent.Move(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            SaveInitialPoint();
        }

        private void lineTo()
        {
            mAbsX += ReadDouble();
            mAbsY += ReadDouble();
            mContent.Line(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
        }

        private void LineTo()
        {
            mAbsX = ReadDouble();
            mAbsY = ReadDouble();
            mContent.Line(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
        }

        private void horLineTo()
        {
            mAbsX += ReadDouble();
            mContent.Line(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
        }

        private void HorLineTo()
        {
            mAbsX = ReadDouble();
            mContent.Line(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
        }

        private void verLineTo()
        {
            mAbsY += ReadDouble();
            mContent.Line(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
        }

        private void VerLineTo()
        {
            mAbsY = ReadDouble();
            mContent.Line(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
        }

        private void curveTo()
        {
            // Both control points are offsets from the start point, so they must be read before
            // mAbsX and mAbsY move to the end point.
            double b1x = mAbsX + ReadDouble();
            double b1y = mAbsY + ReadDouble();
            double b2x = mAbsX + ReadDouble();
            double b2y = mAbsY + ReadDouble();
            mAbsX += ReadDouble();
            mAbsY += ReadDouble();
            // Example: C 0 0 10 20 30 20 stores (20,0), so a following S drawn from (30,20) gets
            // the first control point (50,20).
            mReflectedX = mAbsX - b2x;
            mReflectedY = mAbsY - b2y;
            mContent.Bezier(b1x, b1y, b2x, b2y, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(b1x, b1y);
            mBbc.AddPoint(b2x, b2y);
        }

        private void CurveTo()
        {
            double b1x = ReadDouble();
            double b1y = ReadDouble();
            double b2x = ReadDouble();
            double b2y = ReadDouble();
            mAbsX = ReadDouble();
            mAbsY = ReadDouble();
            mReflectedX = mAbsX - b2x;
            mReflectedY = mAbsY - b2y;
            mContent.Bezier(b1x, b1y, b2x, b2y, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(b1x, b1y);
            mBbc.AddPoint(b2x, b2y);
        }

        private void smoothCurveTo()
        {
            double b1x, b1y;
            // Only a preceding cubic command supplies a control point to mirror; otherwise the
            // first control point is the current point.
            if (mLastCommand == 'c' || mLastCommand == 'C' || mLastCommand == 's' || mLastCommand == 'S') {
                b1x = mAbsX + mReflectedX;
                b1y = mAbsY + mReflectedY;
            } else {
                b1x = mAbsX;
                b1y = mAbsY;
            }
            double b2x = mAbsX + ReadDouble();
            double b2y = mAbsY + ReadDouble();
            mAbsX += ReadDouble();
            mAbsY += ReadDouble();
            mReflectedX = mAbsX - b2x;
            mReflectedY = mAbsY - b2y;
            mContent.Bezier(b1x, b1y, b2x, b2y, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(b1x, b1y);
            mBbc.AddPoint(b2x, b2y);
        }

        private void SmoothCurveTo()
        {
            double b1x, b1y;
            if (mLastCommand == 'c' || mLastCommand == 'C' || mLastCommand == 's' || mLastCommand == 'S') {
                b1x = mAbsX + mReflectedX;
                b1y = mAbsY + mReflectedY;
            } else {
                b1x = mAbsX;
                b1y = mAbsY;
            }
            double b2x = ReadDouble();
            double b2y = ReadDouble();
            mAbsX = ReadDouble();
            mAbsY = ReadDouble();
            mReflectedX = mAbsX - b2x;
            mReflectedY = mAbsY - b2y;
            mContent.Bezier(b1x, b1y, b2x, b2y, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(b1x, b1y);
            mBbc.AddPoint(b2x, b2y);
        }

        private void quadraticCurveTo()
        {
            // The quadratic is drawn as a cubic whose control points lie two thirds of the way
            // from each end point to the quadratic control point. Example: (0,0) with control
            // (30,30) to (60,0) gives (20,20) and (40,20).
            double cp1x = mAbsX;
            double cp1y = mAbsY;
            double cp2x = mAbsX + ReadDouble();
            double cp2y = mAbsY + ReadDouble();
            mAbsX += ReadDouble();
            mAbsY += ReadDouble();
            // For quadratics the stored offset is the end point minus the quadratic control point,
            // which is the offset T mirrors.
            mReflectedX = mAbsX - cp2x;
            mReflectedY = mAbsY - cp2y;

            double b1x = cp1x - 2.0 * (cp1x - cp2x) / 3.0;
            double b1y = cp1y - 2.0 * (cp1y - cp2y) / 3.0;
            double b2x = mAbsX - 2.0 * (mAbsX - cp2x) / 3.0;
            double b2y = mAbsY - 2.0 * (mAbsY - cp2y) / 3.0;
            mContent.Bezier(b1x, b1y, b2x, b2y, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(b1x, b1y);
            mBbc.AddPoint(b2x, b2y);
        }

        private void QuadraticCurveTo()
        {
            double cp1x = mAbsX;
            double cp1y = mAbsY;
            double cp2x = ReadDouble();
            double cp2y = ReadDouble();
            mAbsX = ReadDouble();
            mAbsY = ReadDouble();
            mReflectedX = mAbsX - cp2x;
            mReflectedY = mAbsY - cp2y;

            double b1x = cp1x - 2.0 * (cp1x - cp2x) / 3.0;
            double b1y = cp1y - 2.0 * (cp1y - cp2y) / 3.0;
            double b2x = mAbsX - 2.0 * (mAbsX - cp2x) / 3.0;
            double b2y = mAbsY - 2.0 * (mAbsY - cp2y) / 3.0;
            mContent.Bezier(b1x, b1y, b2x, b2y, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(b1x, b1y);
            mBbc.AddPoint(b2x, b2y);
        }

        private void smoothQCurveTo()
        {
            double cp2x, cp2y;
            // Only a preceding quadratic command supplies a control point to mirror. Otherwise the
            // control point is the current point, and the segment comes out straight.
            if (mLastCommand == 'q' || mLastCommand == 'Q' || mLastCommand == 't' || mLastCommand == 'T') {
                cp2x = mAbsX + mReflectedX;
                cp2y = mAbsY + mReflectedY;
            } else {
                cp2x = mAbsX;
                cp2y = mAbsY;
            }
            double cp1x = mAbsX;
            double cp1y = mAbsY;
            mAbsX += ReadDouble();
            mAbsY += ReadDouble();
            mReflectedX = mAbsX - cp2x;
            mReflectedY = mAbsY - cp2y;

            double b1x = cp1x - 2.0 * (cp1x - cp2x) / 3.0;
            double b1y = cp1y - 2.0 * (cp1y - cp2y) / 3.0;
            double b2x = mAbsX - 2.0 * (mAbsX - cp2x) / 3.0;
            double b2y = mAbsY - 2.0 * (mAbsY - cp2y) / 3.0;
            mContent.Bezier(b1x, b1y, b2x, b2y, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(b1x, b1y);
            mBbc.AddPoint(b2x, b2y);
        }

        private void SmoothQCurveTo()
        {
            double cp2x, cp2y;
            if (mLastCommand == 'q' || mLastCommand == 'Q' || mLastCommand == 't' || mLastCommand == 'T') {
                cp2x = mAbsX + mReflectedX;
                cp2y = mAbsY + mReflectedY;
            } else {
                cp2x = mAbsX;
                cp2y = mAbsY;
            }
            double cp1x = mAbsX;
            double cp1y = mAbsY;
            mAbsX = ReadDouble();
            mAbsY = ReadDouble();
            mReflectedX = mAbsX - cp2x;
            mReflectedY = mAbsY - cp2y;

            double b1x = cp1x - 2.0 * (cp1x - cp2x) / 3.0;
            double b1y = cp1y - 2.0 * (cp1y - cp2y) / 3.0;
            double b2x = mAbsX - 2.0 * (mAbsX - cp2x) / 3.0;
            double b2y = mAbsY - 2.0 * (mAbsY - cp2y) / 3.0;
            mContent.Bezier(b1x, b1y, b2x, b2y, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(b1x, b1y);
            mBbc.AddPoint(b2x, b2y);
        }

        private void arcTo()
        {
            // Reads the radii, x-axis rotation in degrees, large-arc flag, sweep flag and end
            // point, with the flags read as ordinary numbers. The start point is saved before the
            // end point replaces the current point.
            double rx = ReadDouble();
            double ry = ReadDouble();
            double xh = ReadDouble();
            double alf = ReadDouble();
            double sef = ReadDouble();
            double oldx = mAbsX;
            double oldy = mAbsY;
            mAbsX += ReadDouble();
            mAbsY += ReadDouble();
            Arc(rx, ry, xh, alf, sef, mAbsX, mAbsY, oldx, oldy);
        }

        private void ArcTo()
        {
            double rx = ReadDouble();
            double ry = ReadDouble();
            double xh = ReadDouble();
            double alf = ReadDouble();
            double sef = ReadDouble();
            double oldx = mAbsX;
            double oldy = mAbsY;
            mAbsX = ReadDouble();
            mAbsY = ReadDouble();
            Arc(rx, ry, xh, alf, sef, mAbsX, mAbsY, oldx, oldy);
        }

        public void Arc(double rx, double ry, double xAxisRotation, double largeArcFlag, double sweepFlag, double x, double y, double curx, double cury)
        {
            // Negative radii are used by their magnitude.
            rx = Math.Abs(rx);
            ry = Math.Abs(ry);
            // A zero radius turns the arc into a straight line to the end point.
            if (rx == 0 || ry == 0) {
                mContent.Line(x, y);
                mBbc.AddPoint(x, y);
                return;
            }
            double sinth = Math.Sin(xAxisRotation * (Math.PI/180.0));
            double costh = Math.Cos(xAxisRotation * (Math.PI/180.0));

            // The half-vector from the end point to the start point, rotated into the ellipse's
            // own axes.
            double dx2 = (curx - x) / 2.0;
            double dy2 = (cury - y) / 2.0;
            double x1p = costh * dx2 + sinth * dy2;
            double y1p = -sinth * dx2 + costh * dy2;
            // A value above 1 means the radii are too small to join the two points, so both are
            // scaled by the same factor until they just do. Example: (0,0) to (10,0) with rx = ry
            // = 2 gives x1p = 5, a scale of 6.25 and radii of 5.
            double radii_scale = (x1p * x1p) / (rx * rx) + (y1p * y1p) / (ry * ry);
            if (radii_scale > 1.0) {
                rx *= Math.Sqrt(radii_scale);
                ry *= Math.Sqrt(radii_scale);
            }

            // This matrix rotates by the x-axis rotation and divides by the radii. It turns the
            // ellipse into a unit circle so the centre can be found with circle geometry.
            double a00 = costh / rx;
            double a01 = sinth / rx;
            double a10 = -sinth / ry;
            double a11 = costh / ry;

            double x0 = a00 * curx + a01 * cury;
            double y0 = a10 * curx + a11 * cury;
            double x1 = a00 * x + a01 * y;
            double y1 = a10 * x + a11 * y;
            // d is the squared chord length in unit-circle space. The centre lies on the chord's
            // perpendicular bisector, sfactor times the chord length from its midpoint, where
            // sfactor² = 1/d − 1/4; rounding can make that slightly negative, hence the clamp.
            double d = (x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0);
            double sfactor_sq = 1.0 / d - 0.25;
            if (sfactor_sq < 0)
                sfactor_sq = 0.0;
            double sfactor = Math.Sqrt(sfactor_sq);
            // Two centres fit the chord, and equal flags pick the one on the other side.
            if (sweepFlag == largeArcFlag)
                sfactor = -sfactor;
            double xc = 0.5 * (x0 + x1) - sfactor * (y1 - y0);
            double yc = 0.5 * (y0 + y1) + sfactor * (x1 - x0);
            double th0, th1, th_arc;

            th0 = Math.Atan2(y0 - yc, x0 - xc);
            th1 = Math.Atan2(y1 - yc, x1 - xc);

            // The span takes the sign of the sweep flag: a non-zero flag forces it positive and a
            // zero flag forces it negative, adding or removing a full turn as needed.
            th_arc = th1 - th0;
            if (th_arc < 0 && sweepFlag != 0) {
                th_arc += 2 * Math.PI;
            } else if (th_arc > 0 && sweepFlag == 0) {
                th_arc -= 2 * Math.PI;
            }

            // Each segment spans at most a little over 90°, and the 0.001 keeps an exact quarter
            // turn at one segment. Example: π gives ceil(1.9987) = 2 segments, and a full turn
            // gives 4.
            int n_segs = (int)Math.Ceiling(Math.Abs(th_arc / (Math.PI * 0.5 + 0.001)));
            for (int i = 0; i < n_segs; i++) {
                pathArcSegment(xc, yc,
                                     th0 + i * th_arc / n_segs,
                                     th0 + (i + 1) * th_arc / n_segs,
                                     rx, ry, xAxisRotation);
            }
        }

        private void pathArcSegment(double xc, double yc, double th0, double th1, double rx, double ry, double xAxisRotation)
        {
            double sinTh, cosTh, a00, a01, a10, a11;
            double x1, y1, x2, y2, x3, y3;
            double t;
            double th_half;

            // a00 to a11 undo the transform Arc applied: they scale by the radii, then rotate by
            // the x-axis rotation, taking unit-circle points back to path coordinates.
            sinTh = Math.Sin(xAxisRotation * (Math.PI/180.0));
            cosTh = Math.Cos(xAxisRotation * (Math.PI/180.0));

            a00 = cosTh * rx;
            a01 = -sinTh * ry;
            a10 = sinTh * rx;
            a11 = cosTh * ry;

            // t is the tangent handle length for a unit-circle arc and equals (4/3)·tan(span/4).
            // For a 60° span it is about 0.357.
            th_half = 0.5 * (th1 - th0);
            t = (8.0 / 3.0) * Math.Sin(th_half * 0.5) * Math.Sin(th_half * 0.5) / Math.Sin(th_half);
            // The first control point is the start point pushed t along its tangent, and the
            // second is the end point pushed t back along its tangent. The segment's start point
            // is not emitted, because the path's current point is already there.
            x1 = xc + Math.Cos(th0) - t * Math.Sin(th0);
            y1 = yc + Math.Sin(th0) + t * Math.Cos(th0);
            x3 = xc + Math.Cos(th1);
            y3 = yc + Math.Sin(th1);
            x2 = x3 + t * Math.Sin(th1);
            y2 = y3 - t * Math.Cos(th1);

            double b1x = a00 * x1 + a01 * y1;
            double b1y = a10 * x1 + a11 * y1;
            double b2x = a00 * x2 + a01 * y2;
            double b2y = a10 * x2 + a11 * y2;
            double b3x = a00 * x3 + a01 * y3;
            double b3y = a10 * x3 + a11 * y3;

            mContent.Bezier(b1x,b1y,b2x,b2y,b3x,b3y);
            mBbc.AddPoint(b1x, b1y);
            mBbc.AddPoint(b2x, b2y);
            mBbc.AddPoint(b3x, b3y);
        }

        private void ClosePath()
        {
            // The current point returns to the subpath start. The other commands consume their
            // input through ReadDouble, so this one must step mPos past the z itself.
            RestoreInitialPoint();
            mPos++;
            mContent.Close();
        }
    }
}
