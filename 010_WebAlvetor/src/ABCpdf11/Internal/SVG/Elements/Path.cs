/*
 * Turns the d attribute of an SVG path into PDF drawing operators and a bounding box. Parse walks
 * the string with the shared cursor mPos and picks a handler for each command letter, or repeats
 * the previous command for bare numbers, and each handler pulls its numbers through ReadDouble.
 * The handlers share the current point (mAbsX, mAbsY), the subpath start, the reflected control
 * offset and the previous command, and each one both draws into mContent and feeds mBbc. ToPDF
 * draws into a sub-content first, so the box is known even when SetStyle chooses to paint nothing,
 * and only then adds the drawing to the real content.
 */
using System;
using System.Globalization;
using WebAlvetor.ABCpdf11.Internal.SVG.Attributes;

namespace WebAlvetor.ABCpdf11.Internal.SVG.Elements
{
    internal sealed class Path : Graphics  
    {
        public Path(SVGElement parent)
            : base(parent, new ReparsedStyles())
        {
            mElementType = "path";
            Read();
        }

        /// <summary>
        /// Reads the path attributes
        /// </summary>
        public override void Read()
        {
            base.Read();

            if (mReader.HasAttributes)
            {
                SVGOptions options = this.SVGDoc.SVGOptions;

                string value = "";

                while (mReader.MoveToNextAttribute())
                {
                    value = mReader.Value;
                    switch (mReader.Name)
                    {
                        case "d":
                            {
                                mData = value;
                            }
                            break;
                        case "pathLength":
                            {
                                mPathLength = LengthAttribute.Parse(value, options);
                            }
                            break;
                        default:
                            break;
                    }
                }
                mReader.MoveToElement();
            }
        } // Read


#region Render Method

        /// <summary>
        /// Collects every point a handler emits, curve control points included; ToPDF creates a
        /// fresh one for each render.
        /// </summary>
        private BBoxConstructor mBbc;
        /// <summary>
        /// Target the handlers draw into; Parse sets it to the sub-content that ToPDF creates.
        /// </summary>
        private PDFContent mContent;
        /// <summary>
        /// Read cursor into mData, shared by Parse and ReadDouble; each handler advances it past
        /// the numbers it consumes.
        /// </summary>
        private int mPos;
        private string mData;
        private LengthAttribute mPathLength;
        private double mAbsX = 0;     // absolute x coord
        private double mAbsY = 0;     // absolute y coord
        /// <summary>
        /// Offset from the current point to the mirror of the last control point, stored as end
        /// minus control so a following smooth command only has to add it to the new current point.
        /// </summary>
        private double mReflectedX=0;
        private double mReflectedY=0;
        /// <summary>
        /// The command active before the character being dispatched; the smooth handlers check it
        /// to decide whether the stored reflection applies.
        /// </summary>
        private char mLastCommand;
        /// <summary>
        /// Start of the current subpath, which ClosePath restores as the current point.
        /// </summary>
        private double mInitialX=0;
        private double mInitialY=0;
        /// <summary>
        /// True when the next SaveInitialPoint call should record the current point as a subpath
        /// start.
        /// </summary>
        private bool mbInitialPoint = true;


        public sealed override void ToPDF(PDFContent content, SVGParams p, AttributesCollection attributes)
        {
            SVGElement.ReparsedStyles oldStyles = attributes == null ? null : ReparseStyle(attributes);
            content.SaveState();

            // A new constructor per render keeps points from earlier renders out of this box.
            mBbc = new BBoxConstructor();

            // Drawing goes to a detached sub-content so that parsing, and with it the bounding
            // box, happens before the paint decision.
            PDFContent pathContent = content.CreateSubContent();
            Parse(pathContent);
            mBBox = mBbc.BBox;

            PaintOperation op = SetStyle(content);

            // if draw is none, however other attributes might still want to modify the bbox
            if (op != PaintOperation.None)
                content.AddContent(pathContent);

            Paint(content, op);

            if (oldStyles != null)
            {
                UndoReparseStyle(oldStyles);
            }
        } // ToPDF


        private void Parse(PDFContent content)
        {
            // A path without a d attribute draws nothing and leaves mBbc empty.
            if (mData == null)
                return;

            mContent = content;

            char lastChar = ' ';
            mPos = 0;

            while (mPos < mData.Length)
            {
                char ch = mData[mPos];

                // lastChar trails by one iteration, so while a command letter is being dispatched
                // mLastCommand still holds the command before it, which is what the smooth
                // handlers compare against; from the next character on it holds the new letter.
                if (char.IsLetter(lastChar))
                    mLastCommand = lastChar;

                if (char.IsLetter(ch))
                    lastChar = ch;

                // A character that can start a number with no letter in front repeats the current
                // command; after a move the repeats become lines of the same case, so 'M 0 0 10
                // 10' moves to (0,0) and then draws a line to (10,10).
                if (char.IsDigit(ch) || (ch == '-') || (ch == '.')  || (ch == '+') )
                {
                    if (mLastCommand != ' ')
                    {
                        switch (mLastCommand)
                        {
                            case 'm':
                                ch = 'l';
                                break;
                            case 'M':
                                ch = 'L';
                                break;
                            default:
                                ch = mLastCommand;
                                break;
                        }
                    }
                }

                // Kept so the recovery below can tell whether the cursor really moved forward.
                int lastPos = mPos;

                try
                {
                    switch (ch)
                {
                    case 'm': moveTo(); break;
                    case 'M': MoveTo(); break;
                    case 'l': lineTo(); break;
                    case 'L': LineTo(); break;
                    case 'h': horLineTo(); break;
                    case 'H': HorLineTo(); break;
                    case 'v': verLineTo(); break;
                    case 'V': VerLineTo(); break;
                    case 'c': curveTo(); break;
                    case 'C': CurveTo(); break;
                    case 's': smoothCurveTo(); break;
                    case 'S': SmoothCurveTo(); break;
                    case 'q': quadraticCurveTo(); break;
                    case 'Q': QuadraticCurveTo(); break;
                    case 't': smoothQCurveTo(); break;
                    case 'T': SmoothQCurveTo(); break;
                    case 'a': arcTo(); break;
                    case 'A': ArcTo(); break;
                    case 'Z': ClosePath(); break;
                    case 'z': ClosePath(); break;
                    case ' ':
                    case ',':
                    case '\t':
                    case '\n':
                    // Separators are consumed one at a time here; numbers are consumed by the
                    // handlers themselves.
                    case '\r': mPos++; break;
                        default:
                            // Any other character, an unknown letter included, ends this step and
                            // passes control to the recovery below.
                            throw PDFException.Create("Invalid path data."); 

                }

                }
                catch(Exception ex)
                {
                    // After a bad or incomplete command the cursor jumps to the next command
                    // letter at or after it; when there is none (-1) or the cursor would not
                    // advance, it steps one character past where this step began, so the loop
                    // always makes progress.
                    mPos = mData.IndexOfAny("mMlLhHvVcCsSqQtTaAzZ".ToCharArray(), mPos);
                    if(mPos <= lastPos)
                        mPos = lastPos + 1;
                }
            }

        } // Parse

        /// <summary>
        /// Reads double from data
        /// </summary>
        /// <returns></returns>
        private double ReadDouble()
        {
            // Skips every character that cannot start a number, letters included, before the scan
            // begins.
            while (mPos < mData.Length)
            {
                if (char.IsDigit(mData[mPos]) || (mData[mPos] == '-' || mData[mPos] == '.' || mData[mPos] == '+'))
                    break;
                else
                    mPos++;
            }
            // Scans an optional sign, digits, an optional fraction and an optional exponent;
            // '-1.5e2,3' yields -150 and leaves mPos on the comma, and '1.2.3' yields 1.2 so the
            // next read starts at '.3'.
            int i = mPos;

            //simple parsing 
            // +111.22e+11121e-245234
            if (i < mData.Length && (mData[i] == '+' || mData[i] == '-'))
                i++;
            while (i < mData.Length)
            {
                if (!char.IsDigit(mData[i]))
                    break;
                i++;
            }

            if (i < mData.Length && mData[i] == '.')
            {
                i++;
                while (i < mData.Length)
                {
                    if (!char.IsDigit(mData[i]))
                        break;
                    i++;
                }
            }

            if (i < mData.Length && (mData[i] == 'e' || mData[i] == 'E'))
            {
                i++;
                if (i < mData.Length && (mData[i] == '+' || mData[i] == '-'))
                    i++;
                while (i < mData.Length)
                {
                    if (!char.IsDigit(mData[i]))
                        break;
                    i++;
                }
            }

            if (mData.Length == mPos && i > mPos)
                throw PDFException.Create("Invalid path data.");

            // When the cursor sits at the end the substring is empty and double.Parse throws,
            // which Parse handles as a bad command; the invariant format makes '.' the decimal
            // separator whatever the current culture.
            string dVal = mData.Substring(mPos, i - mPos);
            double result = double.Parse(dVal, NumberFormatInfo.InvariantInfo);
            mPos = i;
            return result;
        } // ReadDouble

        /// <summary>
        /// Records the subpath start point when a move has marked that a new subpath begins.
        /// </summary>
        private void SaveInitialPoint()
        {
            if (mbInitialPoint)
            {
                mInitialX = mAbsX;
                mInitialY = mAbsY;
                mbInitialPoint = false;
            }
        }

        /// <summary>
        /// Puts the current point back at the subpath start and marks that the next move begins a
        /// new subpath.
        /// </summary>
        private void RestoreInitialPoint()
        {
            mbInitialPoint = true;
            mAbsX = mInitialX;
            mAbsY = mInitialY;
        }

        /// <summary>
        /// Relative move: the offsets add to the current point, so from (10,10) 'm 5 5' lands on
        /// (15,15), which becomes the new subpath start.
        /// </summary>
        private void moveTo()
        {
            mAbsX += ReadDouble();
            mAbsY += ReadDouble();
            mContent.Move(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            // Setting the flag first makes SaveInitialPoint record this point even while a subpath
            // is still open.
            mbInitialPoint = true;
            SaveInitialPoint();
        } // moveTo

        private void MoveTo()
        {
            mAbsX = ReadDouble();
            mAbsY = ReadDouble();
            mContent.Move(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mbInitialPoint = true;
            SaveInitialPoint();
        } // MoveTo


        /// <summary>
        /// Relative line; like the other lowercase handlers it adds its numbers to the current
        /// point, while its uppercase twin assigns them.
        /// </summary>
        private void lineTo()
        {
            mAbsX += ReadDouble();
            mAbsY += ReadDouble();
            mContent.Line(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
        } // lineTo
        private void LineTo()
        {
            mAbsX = ReadDouble();
            mAbsY = ReadDouble();
            mContent.Line(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
        } // LineTo

        /// <summary>
        /// Horizontal line: only x changes and y keeps its current value.
        /// </summary>
        private void horLineTo()
        {
            mAbsX += ReadDouble();
            mContent.Line(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
        } // horLineTo
        private void HorLineTo()
        {
            mAbsX = ReadDouble();
            mContent.Line(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
        } // HorLineTo

        /// <summary>
        /// Vertical line: only y changes and x keeps its current value.
        /// </summary>
        private void verLineTo()
        {
            mAbsY += ReadDouble();
            mContent.Line(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
        } // verLineTo

        private void VerLineTo()
        {
            mAbsY = ReadDouble();
            mContent.Line(mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
        } // VerLineTo

        /// <summary>
        /// In a relative cubic all three points are offsets from the start point, because mAbsX/Y
        /// are updated only after both control points have been read.
        /// </summary>
        private void curveTo()
        {
            double x1 = mAbsX + ReadDouble();
            double y1 = mAbsY + ReadDouble();
            double x2 = mAbsX + ReadDouble();
            double y2 = mAbsY + ReadDouble();
            mAbsX += ReadDouble();
            mAbsY += ReadDouble();
            // Stores end minus second control; with end (30,30) and control (10,20) this is
            // (20,10), so a following S starts its first control at (50,40).
            mReflectedX = mAbsX - x2;
            mReflectedY = mAbsY - y2;

            mContent.Bezier(x1, y1, x2, y2, mAbsX, mAbsY);
            // Adding the control points as well as the end keeps the box around the whole curve,
            // since a Bezier never leaves the hull of its four points.
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(x1, y1);
            mBbc.AddPoint(x2, y2);
        } // curveTo

        private void CurveTo()
        {
            double x1 = ReadDouble();
            double y1 = ReadDouble();
            double x2 = ReadDouble();
            double y2 = ReadDouble();
            mAbsX = ReadDouble();
            mAbsY = ReadDouble();
            mReflectedX = mAbsX - x2;
            mReflectedY = mAbsY - y2;

            mContent.Bezier(x1, y1, x2, y2, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(x1, y1);
            mBbc.AddPoint(x2, y2);
        } // CurveTo

        private void smoothCurveTo()
        {
            double x1, y1;
            // The reflection applies only when the command before was a cubic; after anything else
            // the first control point coincides with the current point.
            if (mLastCommand == 'c' || mLastCommand == 'C' || mLastCommand == 's' || mLastCommand == 'S')
            {
                x1 = mAbsX + mReflectedX;
                y1 = mAbsY + mReflectedY;
            }
            else
            {
                x1 = mAbsX; 
                y1 = mAbsY;
            }
            
            // Unlike the first control, the second one is read from the data as an offset from the
            // current point.
            double x2 = mAbsX + ReadDouble();
            double y2 = mAbsY + ReadDouble();
            mAbsX += ReadDouble();
            mAbsY += ReadDouble();
            mReflectedX = mAbsX - x2;
            mReflectedY = mAbsY - y2;

            mContent.Bezier(x1, y1, x2, y2, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(x1, y1);
            mBbc.AddPoint(x2, y2);
        } // smoothCurveTo

        private void SmoothCurveTo()
        {
            double x1, y1;
            if (mLastCommand == 'c' || mLastCommand == 'C' || mLastCommand == 's' || mLastCommand == 'S')
            {
                x1 = mAbsX + mReflectedX;
                y1 = mAbsY + mReflectedY;
            }
            else
            {
                x1 = mAbsX; 
                y1 = mAbsY;
            }
            double x2 = ReadDouble();
            double y2 = ReadDouble();
            mAbsX = ReadDouble();
            mAbsY = ReadDouble();
            mReflectedX = mAbsX - x2;
            mReflectedY = mAbsY - y2;

            mContent.Bezier(x1, y1, x2, y2, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(x1, y1);
            mBbc.AddPoint(x2, y2);
        } // SmoothCurveTo

        private void quadraticCurveTo()
        {
            // fake what PDF does
            // C0 = P0;
            // C1 = PO + 2/3 * (P1 - P0);
            // C2 = P2 + 2/3 * (P1 - P2);
            // C3 = P2;

            double x0 = mAbsX;
            double y0 = mAbsY;
            double x1 = mAbsX + ReadDouble();
            double y1 = mAbsY + ReadDouble();
            mAbsX += ReadDouble();
            mAbsY += ReadDouble();
            // The stored offset is the end minus the quadratic control, for t/T to mirror; in the
            // example below it is (60,0) minus (30,60), that is (30,-60).
            mReflectedX = mAbsX - x1;
            mReflectedY = mAbsY - y1;

            // From (0,0) with control (30,60) and end (60,0) the two cubic controls come out as
            // (20,40) and (40,40).
            double cx1 = x0 - 2 * (x0 - x1) / 3;
            double cy1 = y0 - 2 * (y0 - y1) / 3;
            double cx2 = mAbsX - 2 * (mAbsX - x1) / 3;
            double cy2 = mAbsY - 2 * (mAbsY - y1) / 3;
            mContent.Bezier(cx1, cy1, cx2, cy2, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(cx1, cy1);
            mBbc.AddPoint(cx2, cy2);
        } // quadraticCurveTo

        private void QuadraticCurveTo()
        {
            double x0 = mAbsX;
            double y0 = mAbsY;
            double x1 = ReadDouble();
            double y1 = ReadDouble();
            mAbsX = ReadDouble();
            mAbsY = ReadDouble();
            mReflectedX = mAbsX - x1;
            mReflectedY = mAbsY - y1;

            double cx1 = x0 - 2 * (x0 - x1) / 3;
            double cy1 = y0 - 2 * (y0 - y1) / 3;
            double cx2 = mAbsX - 2 * (mAbsX - x1) / 3;
            double cy2 = mAbsY - 2 * (mAbsY - y1) / 3;
            mContent.Bezier(cx1, cy1, cx2, cy2, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(cx1, cy1);
            mBbc.AddPoint(cx2, cy2);
        } // QuadraticCurveTo

        /// <summary>
        /// Here x0/y0 hold the implied control point and x1/y1 the start point, the reverse of the
        /// naming in the q handlers; the control mirrors the previous one only after a quadratic
        /// command, otherwise it is the current point.
        /// </summary>
        private void smoothQCurveTo()
        {
            double x0, y0;
            if (mLastCommand == 'q' || mLastCommand == 'Q' || mLastCommand == 't' || mLastCommand == 'T')
            {
                x0 = mAbsX + mReflectedX;
                y0 = mAbsY + mReflectedY;
            }
            else
            {
                x0 = mAbsX; y0 = mAbsY;
            }

            double x1 = mAbsX;
            double y1 = mAbsY;
            mAbsX += ReadDouble();
            mAbsY += ReadDouble();
            // A chain of T commands keeps mirroring from this new offset.
            mReflectedX = mAbsX - x0;
            mReflectedY = mAbsY - y0;

            double cx1 = x1 - 2 * (x1 - x0) / 3;
            double cy1 = y1 - 2 * (y1 - y0) / 3;
            double cx2 = mAbsX - 2 * (mAbsX - x0) / 3;
            double cy2 = mAbsY - 2 * (mAbsY - y0) / 3;

            mContent.Bezier(cx1, cy1, cx2, cy2, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(cx1, cy1);
            mBbc.AddPoint(cx2, cy2);
        } // smoothQCurveTo

        private void SmoothQCurveTo()
        {
            double x0, y0;
            if (mLastCommand == 'q' || mLastCommand == 'Q' || mLastCommand == 't' || mLastCommand == 'T')
            {
                x0 = mAbsX + mReflectedX;
                y0 = mAbsY + mReflectedY;
            }
            else
            {
                x0 = mAbsX; 
                y0 = mAbsY;
            }

            double x1 = mAbsX;
            double y1 = mAbsY;
            mAbsX = ReadDouble();
            mAbsY = ReadDouble();
            mReflectedX = mAbsX - x0;
            mReflectedY = mAbsY - y0;

            double cx1 = x1 - 2 * (x1 - x0) / 3;
            double cy1 = y1 - 2 * (y1 - y0) / 3;
            double cx2 = mAbsX - 2 * (mAbsX - x0) / 3;
            double cy2 = mAbsY - 2 * (mAbsY - y0) / 3;

            mContent.Bezier(cx1, cy1, cx2, cy2, mAbsX, mAbsY);
            mBbc.AddPoint(mAbsX, mAbsY);
            mBbc.AddPoint(cx1, cy1);
            mBbc.AddPoint(cx2, cy2);
        } // SmoothQCurveTo

        /// <summary>
        /// Relative arc: only the end point is an offset; radii, rotation and both flags are read
        /// as given, and Arc compares the flags as numbers.
        /// </summary>
        private void arcTo()
        {
            double rx = ReadDouble();
            double ry = ReadDouble();
            double xAxisRotation = ReadDouble();      // read in degrees
            double largeArcFlag = ReadDouble();
            double sweepFlag = ReadDouble();
            double curx = mAbsX;
            double cury = mAbsY;
            mAbsX += ReadDouble();
            mAbsY += ReadDouble();

            // mAbsX/Y already hold the end point here, and the old current point goes in
            // separately as the arc start.
            Arc(rx, ry, xAxisRotation, largeArcFlag, sweepFlag, mAbsX, mAbsY, curx, cury);
        } // arcTo

        private void ArcTo()
        {
            double rx = ReadDouble();
            double ry = ReadDouble();
            double xAxisRotation = ReadDouble();      // read in degrees
            double largeArcFlag = ReadDouble();
            double sweepFlag = ReadDouble();
            double curx = mAbsX;
            double cury = mAbsY;
            mAbsX = ReadDouble();
            mAbsY = ReadDouble();

            Arc(rx, ry, xAxisRotation, largeArcFlag, sweepFlag, mAbsX, mAbsY, curx, cury);
        } // ArcTo

        public void Arc(double rx, double ry,     // radius
            double xAxisRotation,                 // degree
            double largeArcFlag, double sweepFlag,
            double x, double y,                   // final
            double curx, double cury)             // start
        {
            // Negative radii act as positive ones, and a zero radius turns the arc into a straight
            // line to the end point.
            rx = Math.Abs(rx);
            ry = Math.Abs(ry);
            if (rx == 0 || ry == 0)
            {
                mContent.Line(x, y);
                mBbc.AddPoint(x, y);
                return;
            }
            double sinPhi = Math.Sin(xAxisRotation * (Math.PI / 180));
            double cosPhi = Math.Cos(xAxisRotation * (Math.PI / 180));
            double c, s, r, f, g, h, i, j, k, l, cx, cy, m, n, p, q;
            int sgn, segments;

            // Half the chord, rotated into the ellipse's own axes, gives (x1p, y1p) for the radius
            // check.
            double hdx = (curx - x) / 2;
            double hdy = (cury - y) / 2;
            double x1p = cosPhi * hdx + sinPhi * hdy;
            double y1p = -sinPhi * hdx + cosPhi * hdy;

            double rxS = rx * rx;
            double ryS = ry * ry;
            double x1pS = x1p * x1p;
            double y1pS = y1p * y1p;

            // lambda above 1 means the ellipse is too small to span both points, so both radii
            // scale by its square root; from (0,0) to (4,0) with radii 1, lambda is 4 and the
            // radii become 2.
            double lambda = (x1pS / rxS) + (y1pS / ryS);

            if (lambda > 1.0)
            {
                rx *= Math.Sqrt(lambda);
                ry *= Math.Sqrt(lambda);
            }

            // c, s, r and f form the inverse of the rotate-and-scale matrix that pathArcSegment
            // rebuilds, mapping points into a space where the ellipse is a unit circle; g,h is the
            // start and i,j the end in that space.
            c = (cosPhi / rx);
            s = (sinPhi / rx);
            r = (-sinPhi / ry);
            f = (cosPhi / ry);

            g = (c * curx + s * cury);
            h = (r * curx + f * cury);
            i = (c * x + s * y);
            j = (r * x + f * y);

            // m is the squared chord length in unit space; scaling the perpendicular (-(j-h),
            // i-g), whose length is the chord, by sqrt(1/m - 1/4) moves sqrt(1 - m/4) off the
            // chord midpoint, putting the centre at distance 1 from both ends.
            m = (i - g) * (i - g) + (j - h) * (j - h);
            s = 1 / m - 0.25;          /* 1/x - 1/4 = (4 - x) / 4x */
            // A negative value, when the points are a diameter or more apart, is clamped so the
            // centre falls on the chord midpoint.
            if (s < 0f)
                s = 0f;

            r = Math.Sqrt(s);
            // Of the two possible centres the flags pick the side: equal flags flip the offset.
            if (sweepFlag == largeArcFlag)
                r = -r;
            k = 0.5 * (g + i) - r * (j - h);
            l = 0.5 * (h + j) + r * (i - g);
            cx = +k;
            cy = +l;

            // p and q are the start and end angles on the unit circle and n the sweep between
            // them, shifted by a full turn so it is positive when sweepFlag is set and negative
            // when it is zero.
            p = Math.Atan2((h - l), (g - k));
            q = Math.Atan2((j - l), (i - k));
            n = q - p;
            if (n < 0.0 && sweepFlag != 0)
                n += 2.0 * Math.PI;
            else if (n > 0.0 && sweepFlag == 0)
                n -= 2.0 * Math.PI;

            // Each segment spans at most 1.5717963267948964 radians; a half turn (n about 3.1416)
            // gives a ratio of about 1.999 and so 2 segments.
            segments = (int)Math.Ceiling(Math.Abs(n / 1.5717963267948964));
            for (sgn = 0; sgn < segments; sgn++)
            {
                // Segments run in order from p, each starting where the previous one ended, so
                // none needs a move.
                pathArcSegment(cx, cy, p + sgn * n / segments, p + (sgn + 1) * n / segments, rx, ry, xAxisRotation);
            }
        } // Arc

        /// <summary>
        /// Draws one arc piece as a cubic: points are built on the unit circle around (xc, yc) and
        /// then mapped to user space by a00..a11, which rotate by xAxisRotation and scale by rx and
        /// ry.
        /// </summary>
        private void pathArcSegment(double xc, double yc,
            double th0, double th1,
            double rx, double ry, double xAxisRotation)
        {
            double sinTh, cosTh;
            double a00, a01, a10, a11;
            double x1, y1, x2, y2, x3, y3;
            double t;
            double thHalf;
            sinTh = Math.Sin(xAxisRotation * (Math.PI / 180));
            cosTh = Math.Cos(xAxisRotation * (Math.PI / 180));

            a00 = cosTh * rx;
            a01 = -sinTh * ry;
            a10 = sinTh * rx;
            a11 = cosTh * ry;

            thHalf = 0.5 * (th1 - th0);
            // t is the handle length for an arc of th1 - th0, equal to 4/3 times the tangent of a
            // quarter of that angle; a quarter turn gives about 0.5523.
            t = (8.0 / 3.0) * Math.Sin(thHalf * 0.5) * Math.Sin(thHalf * 0.5) / Math.Sin(thHalf);
            // The first handle runs along the tangent at th0 and the second back along the tangent
            // at th1, each t long.
            x1 = xc + Math.Cos(th0) - t * Math.Sin(th0);
            y1 = yc + Math.Sin(th0) + t * Math.Cos(th0);
            x3 = xc + Math.Cos(th1);
            y3 = yc + Math.Sin(th1);
            x2 = x3 + t * Math.Sin(th1);
            y2 = y3 - t * Math.Cos(th1);

            double px1 = a00 * x1 + a01 * y1;
            double py1 = a10 * x1 + a11 * y1;
            double px2 = a00 * x2 + a01 * y2;
            double py2 = a10 * x2 + a11 * y2;
            double px3 = a00 * x3 + a01 * y3;
            double py3 = a10 * x3 + a11 * y3;

            // Only the two controls and the end are emitted; the start is the point the content
            // already stands on.
            mContent.Bezier(px1, py1, px2, py2, px3, py3);

            mBbc.AddPoint(px1, py1);
            mBbc.AddPoint(px2, py2);
            mBbc.AddPoint(px3, py3);
        } // pathArcSegment

        /// <summary>
        /// Closes the subpath and puts the current point back at its start, so a relative command
        /// after z measures from there; mPos++ consumes the z itself.
        /// </summary>
        private void ClosePath()
        {
            RestoreInitialPoint();
            mPos++;
            mContent.Close();
        } // ClosePath
#endregion

    }
}
