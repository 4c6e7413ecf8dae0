/*
 * Decodes a length-bounded native message buffer into managed rendering objects by reading fields
 * one after another from a single forward-moving cursor. The primitive readers check that each
 * value fits in the remaining length, read it at the cursor and advance past it. The composite
 * readers call them in a fixed order, so fields must be read in exactly the order the buffer was
 * written. Arrays and strings come either inline, copied from the buffer itself, or indirectly,
 * where the buffer holds only a pointer and the elements live elsewhere. Static overloads read
 * length-prefixed blocks straight from a raw pointer without using any reader's cursor.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using WebAlvetor.ABCpdf11.Exporters;
using WebAlvetor.ABCpdf11.Objects;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf11.Internal {
    internal sealed class MessageReader {

        /// <summary>
        /// The data pointer must be non-null and the length positive. With a zero length every
        /// later bounds check would fail anyway (ReadByte at position 0 compares 0 &gt; -1), so the
        /// case is rejected up front.
        /// </summary>
        public MessageReader(IntPtr data, int length) {
            if (data == IntPtr.Zero || length <= 0)
                throw new RenderDeserializeException("Message is empty.");
            _data = data;
            _length = length;
        }

        // Serialized data in code

        public ManagedCallback ReadCallbackData() {
            // Reads four pointer-sized values in this order: instance, callbackFunctionA,
            // callbackFunctionW, context. That is 32 bytes in a 64-bit process and 16 in a 32-bit
            // one. Several readers below start with this block, so it must come first in their
            // layout.
            var callbackInstance = ReadIntPtr();
            var callbackFunctionA = ReadIntPtr();
            var callbackFunctionW = ReadIntPtr();
            var context = ReadIntPtr();
            return new ManagedCallback(callbackInstance, callbackFunctionA, callbackFunctionW, context);
        }

        public ExporterRenderOptions ReadExporterRenderOptions() {
            var callback = ReadCallbackData();
            var options = ReadInt32();
            return new ExporterRenderOptions(callback, options);
        }

        public XTransform ReadTransform() {
            // The six values go through the indirect array path, so the buffer holds a type code
            // and a pointer rather than the numbers themselves; a single-precision type code makes
            // them widen to double.
            var matrix = ReadDoubleArray(6);
            return new XTransform(matrix);
        }

        public XRect ReadXRect() {
            // The buffer stores corners in the order left, bottom, right, top, but the rect is
            // built from origin and size. For example 10, 20, 110, 70 gives a rect at (10, 20)
            // that is 100 wide and 50 high.
            var left = ReadDouble();
            var bottom = ReadDouble();
            var right = ReadDouble();
            var top = ReadDouble();
            return XRect.FromLbwh(left, bottom, right - left, top - bottom);
        }

        public Exporters.PageInfo ReadPage() {
            var callback = ReadCallbackData();
            var ctm = ReadTransform();
            // The page is built from the pointer read here, with null as its second argument.
            var pageRef = new Page(new NIndirectObject(ReadIntPtr()), null);
            return new Exporters.PageInfo(callback, ctm, pageRef);
        }

        public Exporters.Font ReadFont() {
            var callback = ReadCallbackData();
            // After the callback block come the id pointer and three string pointers, then two
            // flag bytes, the type byte and a last flag byte.
            var id = ReadIntPtr();
            var baseFontName = ReadStringAnsi();
            var name = ReadStringAnsi();
            var encoding = ReadStringAnsi();
            var isUnicode = ReadBoolean();
            var isSubset = ReadBoolean();
            var type = (Exporters.Font.TFontType)ReadByte();
            var isItalic = ReadBoolean();
            Stream stream = null;
            // The stream is optional: a zero length leaves it null and no pointer follows. A
            // positive length is followed by a pointer to that many bytes, and a negative one
            // throws in ReadIndirectStream.
            var length = ReadInt32();
            if (length > 0)
                stream = ReadIndirectStream(length);

            return new Exporters.Font(callback, id, baseFontName, name, encoding, isUnicode, isSubset, type, isItalic, stream);
        }

        public TextObject ReadText() {
            var text = ReadSerializableString();
            var ctm = ReadTransform();
            var ToUnicodeLookup = ReadString();

            // Each of the five optional arrays is preceded by its count. When the count is zero or
            // negative the array stays null and nothing more is read for it, so the writer must
            // then omit the type code and pointer that a non-empty array would carry.
            double[] glyphWidths = null;
            var count = ReadInt32();
            if (count > 0)
                glyphWidths = ReadDoubleArray(count);

            double[] glyphOrigins = null;
            count = ReadInt32();
            if (count > 0)
                glyphOrigins = ReadDoubleArray(count);

            double[] lineStartDirection = null;
            count = ReadInt32();
            if (count > 0)
                lineStartDirection = ReadDoubleArray(count);

            // Integer arrays carry only a pointer and no type code, unlike the double arrays
            // above.
            int[] unicodeEncoding = null;
            count = ReadInt32();
            if (count > 0)
                unicodeEncoding = ReadInt32Array(count);

            int[] glyphIds = null;
            count = ReadInt32();
            if (count > 0)
                glyphIds = ReadInt32Array(count);

            // The scalars follow the arrays directly, with no separators. Their order and widths
            // must match the writer exactly, since one misplaced field shifts every field after
            // it.
            var averageAdvanceX = ReadDouble();
            var charCodeDepth = ReadInt32();
            var ascender = ReadDouble();
            var descent = ReadDouble();
            var xHeight = ReadDouble();
            var capHeight = ReadDouble();
            var setGlyphCount = ReadInt32();
            var underlineThickness = ReadDouble();
            var strikeThickness = ReadDouble();
            var xerographic = ReadBoolean();
            return new TextObject(text, ctm, ToUnicodeLookup, glyphWidths, glyphOrigins, lineStartDirection,
                unicodeEncoding, glyphIds, averageAdvanceX, charCodeDepth,
                ascender, descent, xHeight, capHeight, setGlyphCount,
                underlineThickness, strikeThickness, xerographic);
        }

        public PageLayout ReadPageLayout() {
            // A false flag means nothing else of the layout was written, so an empty PageLayout is
            // returned without consuming edges or lists.
            var hasLayout = ReadBoolean();
            if (hasLayout == false)
                return new PageLayout();

            // The order here is left, top, right, bottom, unlike the left, bottom, right, top of
            // ReadXRect.
            var left = ReadDouble();
            var top = ReadDouble();
            var right = ReadDouble();
            var bottom = ReadDouble();
            LayoutParagraph[] paragraphs = null;
            // Paragraphs, then annotation rects, are each count-prefixed and read inline one after
            // another; a count of zero or below leaves the array null.
            var count = ReadInt32();
            if (count > 0) {
                paragraphs = new LayoutParagraph[count];
                for (var i = 0; i < count; i++)
                    paragraphs[i] = ReadParagraph();
            }
            XRect[] annotationRects = null;
            count = ReadInt32();
            if (count > 0) {
                annotationRects = new XRect[count];
                for (var i = 0; i < count; i++)
                    annotationRects[i] = ReadXRect();
            }
            return new PageLayout(left, top, right, bottom, paragraphs, annotationRects);
        }

        public LayoutParagraph ReadParagraph() {
            // The fields take 1, 1, 2, 1 and 4 bytes, followed by the lines themselves.
            var alignment = (LayoutParagraph.AlignmentType)ReadByte();
            var direction = (LayoutParagraph.DirectionType)ReadByte();
            var align = ReadInt16();
            var empty = ReadBoolean();
            LayoutLine[] lines = null;
            var count = ReadInt32();
            if (count > 0) {
                lines = new LayoutLine[count];
                for (var i = 0; i < count; i++)
                    lines[i] = ReadLine();
            }
            return new LayoutParagraph(alignment, direction, align, empty, lines);
        }

        public LayoutLine ReadLine() {
            // A line holds its text items first and its graphical items second, each
            // count-prefixed; an array stays null when its count is not positive.
            TextLayoutInfo[] textInfos = null;
            GraphicalLayoutInfo[] graphInfos = null;
            var count = ReadInt32();
            if (count > 0) {
                textInfos = new TextLayoutInfo[count];
                for (var i = 0; i < count; i++)
                    textInfos[i] = ReadTextLayoutInfo();
            }
            count = ReadInt32();
            if (count > 0) {
                graphInfos = new GraphicalLayoutInfo[count];
                for (var i = 0; i < count; i++)
                    graphInfos[i] = ReadGraphicalLayoutInfo();
            }
            return new LayoutLine(textInfos, graphInfos);
        }

        public TextLayoutInfo ReadTextLayoutInfo() {
            var text = ReadSerializableString();
            var writeMode = (TextLayoutInfo.WriteModeType)ReadByte();
            // Unlike ReadText, this count is always followed by inline doubles, and a negative
            // count throws in ReadDirectDoubleArray instead of being treated as empty.
            var count = ReadInt32();
            var matrix = ReadDirectDoubleArray(count);
            return new TextLayoutInfo(text, writeMode, matrix);
        }

        public GraphicalLayoutInfo ReadGraphicalLayoutInfo() {
            var pageMetrics = ReadSerializableString();
            var ctm = ReadTransform();
            var rect = ReadXRect();

            return new GraphicalLayoutInfo(pageMetrics, ctm, rect);
        }

        public SerializableString ReadSerializableString() {
            var callback = ReadCallbackData();
            var utf8 = ReadString();
            return new SerializableString(callback, utf8);
        }

        public ColorSpace ReadColorSpace() {
            var callback = ReadCallbackData();
            return new ColorSpace(callback);
        }

        public Exporters.Color ReadColor() {
            // A color is a callback block, then a color space that is itself another callback
            // block, then a purpose byte: 65 bytes in a 64-bit process.
            var callback = ReadCallbackData();
            var colorSpace = ReadColorSpace();
            var colorPurpose = (ColorPurpose)ReadByte();
            return new Exporters.Color(callback, colorSpace, colorPurpose);
        }

        public BlendInfo ReadBlendInfo() {
            // Three alphas, a mode byte and a 32-bit soft mask id, so the record takes 8 + 8 + 8 +
            // 1 + 4 = 29 bytes.
            var strokeAlpha = ReadDouble();
            var fillAlpha = ReadDouble();
            var shapeAlpha = ReadDouble();
            var mode = (BlendMode)ReadByte();
            var softMaskID = ReadInt32();
            return new BlendInfo(strokeAlpha, fillAlpha, shapeAlpha, mode, softMaskID);
        }

        public TransparencyGroup ReadTransparencyGroup() {
            // The matte color is always read last, so every group record must carry a full color
            // record.
            var inherit = ReadInt32();
            var isolated = ReadBoolean();
            var knockout = ReadBoolean();
            var clip = ReadBoolean();
            var alpha = ReadBoolean();
            var matteColor = ReadColor();
            return new TransparencyGroup(inherit, isolated, knockout, clip, alpha, matteColor);
        }

        public BrushInfo ReadBrush() {
            PatternBitmap pattern = null;
            // The type is a flag set. A pattern bitmap follows only when the Pattern bit is
            // present; otherwise the brush ends after this byte and the pattern stays null.
            var type = (BrushInfo.BrushType)ReadByte();
            if ((type & BrushInfo.BrushType.Pattern) == BrushInfo.BrushType.Pattern)
                pattern = ReadPatternBitmap();
            return new BrushInfo(type, pattern);
        }

        public BitmapPixels ReadScanInfo() {
            // Only the width, the orientation flag, the stride and a pointer to the pixel bytes
            // are read; the pixels themselves are not copied here.
            var width = ReadInt32();
            var bottomUpScan = ReadBoolean();
            var stride = ReadInt32();
            var bytes = ReadIntPtr();
            return new BitmapPixels(width, bottomUpScan, stride, bytes);
        }

        public ImageBitmap ReadImageData() {
            var transform = ReadTransform();
            var width = ReadInt32();
            var height = ReadInt32();
            var colorFormat = ReadStringAnsi();
            var flate = ReadBoolean();
            var isMask = ReadBoolean();

            BlendInfo blend = null;
            BrushInfo brush = null;
            // The has flag picks one of two layouts. With it, a blend record and a brush follow
            // and the alpha comes from the blend; without it, a single double gives the alpha, so
            // the initial 1 is overwritten on both paths. The same flag later picks the
            // ImageBitmap constructor, so only the first path passes blend and brush on.
            double alpha = 1;
            var has = ReadBoolean();
            if (has) {
                blend = ReadBlendInfo();
                brush = ReadBrush();
                alpha = blend.Alpha;
            } else
                alpha = ReadDouble();

            // These fields are common to both layouts and follow whichever variant was written.
            var colorSpace = ReadColorSpace();
            var renderingIntent = ReadInt32();
            var mask = ReadSerializableString();
            var callback = ReadCallbackData();
            if (has)
                return new ImageBitmap(transform, width, height, colorFormat, flate, isMask, blend, brush, alpha, colorSpace, renderingIntent, mask, callback);
            else
                return new ImageBitmap(transform, width, height, colorFormat, flate, isMask, alpha, colorSpace, renderingIntent, mask, callback);
        }

        public PatternBitmap ReadPatternBitmap() {
            // The steps are 32-bit integers while the bounds are doubles read as xMin, yMin, xMax,
            // yMax; the pixel description comes last.
            var width = ReadInt32();
            var height = ReadInt32();
            var xStep = ReadInt32();
            var yStep = ReadInt32();
            var xMin = ReadDouble();
            var yMin = ReadDouble();
            var xMax = ReadDouble();
            var yMax = ReadDouble();
            var colorFormat = ReadStringAnsi();
            var scaninfo = ReadScanInfo();
            return new PatternBitmap(width, height, xStep, yStep, xMin, yMin, xMax, yMax, colorFormat, scaninfo);
        }

        public PaletteRGBA ReadPalette() {
            var width = ReadInt32();
            var height = ReadInt32();
            // The byte count is width times height: a 16 by 4 palette reads 64 bytes. The bytes
            // are read through a pointer taken from the buffer.
            var bytes = ReadByteArray(width * height);

            return new PaletteRGBA(width, height, bytes);
        }

        public int ReadSoftMaskID() {
            return ReadInt32();
        }

        public ClipRegion ReadRegion() {
            // Layout: even-odd flag, 16-bit point count, that many type bytes inline, then that
            // many PointF values inline at 8 bytes each, then the bounds. For 3 points the two
            // arrays take 3 + 24 bytes.
            var evenOdd = ReadBoolean();
            var count = ReadInt16();
            var ptypes = ReadDirectByteArray(count);
            var points = ReadDirectStructureArray<PointF>(count);
            var bounds = new XRect();
            // The bounds arrive as left, top, width, height and are turned into edges. For example
            // 5, 8, 20, 10 gives right 25 and bottom 18.
            bounds.Left = ReadDouble();
            bounds.Top = ReadDouble();
            bounds.Right = bounds.Left + ReadDouble();
            bounds.Bottom = bounds.Top + ReadDouble();
            // Each raw byte is cast one to one onto the point type enum.
            var types = Array.ConvertAll(ptypes, element => (ClipRegion.PointType)element);
            return new ClipRegion(evenOdd, types, points, bounds);
        }

        public StrokeInfo ReadStrokeInfo() {
            var ctm = ReadTransform();
            var thickness = ReadDouble();
            var miter = ReadDouble();
            var cap = (PathObject.LineCapType)ReadByte();
            var join = (PathObject.LineJoinType)ReadByte();

            // The dash count is 16-bit and the dash values are stored inline right after it. A
            // zero count gives an empty array, not null.
            var count = ReadInt16();
            var dash = ReadDirectDoubleArray(count);

            var dashPhase = ReadDouble();
            var dashOnWidth = ReadDouble();
            var dashOffWidth = ReadDouble();

            return new StrokeInfo(ctm, thickness, miter, cap, join, dash, dashPhase, dashOnWidth, dashOffWidth);
        }

        public PathTessellation ReadGeometryInfo() {
            var type = (PathObject.GeometryType)ReadByte();

            // Points, indices and vertex colors are optional inline arrays behind 32-bit counts. A
            // count that is not positive leaves the array null and consumes nothing beyond the
            // count.
            PointF[] points = null;
            var count = ReadInt32();
            if (count > 0)
                points = ReadDirectStructureArray<PointF>(count);

            int[] indices = null;
            count = ReadInt32();
            if (count > 0)
                indices = ReadDirectInt32Array(count);

            var bounds = new XRect();
            // As in ReadRegion, the bounds are stored as origin plus size and are converted to
            // edges here.
            bounds.Left = ReadDouble();
            bounds.Top = ReadDouble();
            bounds.Right = bounds.Left + ReadDouble();
            bounds.Bottom = bounds.Top + ReadDouble();

            var isGouraud = ReadBoolean();
            byte[] vertexColors = null;
            count = ReadInt32();
            if (count > 0)
                vertexColors = ReadDirectByteArray(count);

            return new PathTessellation(type, points, indices, bounds, isGouraud, vertexColors);
        }

        public PathObject ReadPath() {
            var id = ReadIntPtr();
            var colorSpaceID = ReadIntPtr();
            var blend = ReadBlendInfo();
            var drawOp = (PathObject.OperationFlags)ReadByte();
            // The draw flags decide which optional parts follow. With both bits set the order is
            // fill brush, stroke info, stroke brush; the page metrics string is always read last.
            BrushInfo fill = null;
            if ((drawOp & PathObject.OperationFlags.Fill) == PathObject.OperationFlags.Fill)
                fill = ReadBrush();
            StrokeInfo pen = null;
            BrushInfo stroke = null;
            if ((drawOp & PathObject.OperationFlags.Stroke) == PathObject.OperationFlags.Stroke) {
                pen = ReadStrokeInfo();
                stroke = ReadBrush();
            }
            SerializableString pageMetrics = ReadSerializableString();
            return new PathObject(id, colorSpaceID, blend, drawOp, fill, pen, stroke, pageMetrics);
        }

        internal static double[] ReadDoubleArray(IntPtr p) {
            // Reads a self-describing block at p: the count at offset 0, the type code at offset
            // 4, and the elements from offset 8 on. Nothing is taken from any reader's cursor.
            var int32Size = Int32Size;
            var typeCode = (TypeCode)SafeUtils.Marshal_ReadInt32(p, int32Size);
            return ReadDoubleArray(typeCode, OffsetIntPtr(p, int32Size * 2), SafeUtils.Marshal_ReadInt32(p));
        }

        public static MessageReader ReadMessageReader(IntPtr p) {
            // The block starts with a 32-bit length and the message body follows it. A zero length
            // returns null, because the constructor rejects empty messages; a negative length
            // throws.
            var length = SafeUtils.Marshal_ReadInt32(p);
            if (length > 0)
                return new MessageReader(OffsetIntPtr(p, Int32Size), length);
            else if (length < 0)
                throw new RenderDeserializeException("Stream length is negative.");
            return null;
        }

        public static Stream ReadIndirectStream(IntPtr p) {
            // The block at p holds a 32-bit length followed by a pointer to the stream bytes, not
            // the bytes themselves.
            return ReadIndirectStream(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
        }

        // Serialized data reader

        public bool ReadBoolean() {
            // Any non-zero byte counts as true.
            return (ReadByte() != 0);
        }

        public byte ReadByte() {
            // In a 10-byte message positions 0 to 9 are readable and position 10 throws.
            if (_position > _length - 1)
                throw new RenderDeserializeException("End of message is reached.");

            var v = SafeUtils.Marshal_ReadByte(_data, _position);
            _position++;
            return v;
        }

        public IntPtr ReadIntPtr() {
            // Comparing against _length - size avoids computing _position + size. With length 20
            // and an 8-byte pointer, position 12 is the last that passes.
            var size = IntPtrSize;
            if (_position > _length - size)
                throw new RenderDeserializeException("End of message is reached.");

            var v = SafeUtils.Marshal_ReadIntPtr(_data, _position);
            _position += size;
            return v;
        }

        public string ReadString() {
            // Only the pointer is in the message, and the text is decoded from the memory it
            // points to. The cursor always advances by one pointer size, whatever the string's
            // length.
            var size = IntPtrSize;
            if (_position > _length - size)
                throw new RenderDeserializeException("End of message is reached.");

            var s = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(_data, _position));
            _position += size;
            return s;
        }

        public string ReadStringAnsi() {
            // Same layout and cursor movement as ReadString; only the decoding of the pointed-to
            // text differs.
            var size = IntPtrSize;
            if (_position > _length - size)
                throw new RenderDeserializeException("End of message is reached.");

            var s = SafeUtils.Marshal_PtrToStringAnsi(SafeUtils.Marshal_ReadIntPtr(_data, _position));
            _position += size;
            return s;
        }

        public string ReadStringUTF8() {
            // The cursor is advanced before decoding, and the text is decoded by
            // Utilities.PtrToStringA with UTF-8.
            var size = IntPtrSize;
            if (_position > _length - size)
                throw new RenderDeserializeException("End of message is reached.");

            var p = SafeUtils.Marshal_ReadIntPtr(_data, _position);
            _position += size;
            return Utilities.PtrToStringA(p, Encoding.UTF8);
        }

        public double ReadDouble() {
            // The eight bytes are read as an Int64 and reinterpreted bit for bit, not converted
            // numerically.
            var size = DoubleSize;
            if (_position > _length - size)
                throw new RenderDeserializeException("End of message is reached.");

            var l = SafeUtils.Marshal_ReadInt64(_data, _position);
            var v = BitConverter.Int64BitsToDouble(l);

            _position += size;
            return v;
        }

        public short ReadInt16() {
            // Two bytes; ReadRegion uses this for its point count and ReadStrokeInfo for its dash
            // count.
            var size = Int16Size;
            if (_position > _length - size)
                throw new RenderDeserializeException("End of message is reached.");

            var v = SafeUtils.Marshal_ReadInt16(_data, _position);
            _position += size;
            return v;
        }

        public int ReadInt32() {
            var size = Int32Size;
            if (_position > _length - size)
                throw new RenderDeserializeException("End of message is reached.");

            var v = SafeUtils.Marshal_ReadInt32(_data, _position);
            _position += size;
            return v;
        }

        public double[] ReadDoubleArray(int count) {
            // Indirect layout: a 32-bit type code, then a pointer to the elements. The caller
            // supplies the count, which is not in this part of the message. The cursor advances by
            // 4 plus one pointer size.
            var typeCode = (TypeCode)ReadInt32();
            return ReadDoubleArray(typeCode, ReadIntPtr(), count);
        }

        public static double[] ReadDoubleArray(TypeCode typeCode, IntPtr p, int count) {
            if (count < 0)
                throw new RenderDeserializeException("Array size is negative.");

            double[] output;
            switch (typeCode) {
                // Single-precision input is widened through a scratch buffer of at most 64 floats.
                // For count 150 the blocks are 64, 64 and 22, and the source pointer moves 256
                // bytes after each full block.
                case TypeCode.Single:
                    // A null pointer yields null even when count is positive.
                    if (p == IntPtr.Zero) return null;
                    output = new double[count];
                    // With count 0 the loop is skipped and an empty array is returned.
                    if (count > 0) {
                        var scratch = new Single[Math.Min(64, count)];
                        var size = SingleSize;
                        var j = 0;
                        while (true) {
                            var block = Math.Min(scratch.Length, count - j);
                            SafeUtils.Marshal_Copy(p, scratch, 0, block);
                            for (var i = 0; i < block; i++) {
                                output[j] = scratch[i];
                                j++;
                            }
                            // The pointer is advanced only after the break check, while elements
                            // remain.
                            if (j >= count)
                                break;
                            p = OffsetIntPtr(p, size * block);
                        }
                    }
                    return output;
                case TypeCode.Double:
                    // Doubles need no conversion and are copied in one call.
                    if (p == IntPtr.Zero) return null;
                    output = new double[count];
                    SafeUtils.Marshal_Copy(p, output, 0, count);
                    return output;
                default:
                    // Any type code other than Single or Double cannot be decoded and throws.
                    throw new RenderDeserializeException("Invalid type to serialized to array of floating-point numbers.");
            }
        }

        public int[] ReadInt32Array() {
            // Here the pointer taken from the message leads to a block whose first 32 bits are the
            // count, with the elements right after. In the overloads below the count is passed in
            // and the pointer points at the elements.
            var p = ReadIntPtr();
            return ReadInt32Array(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
        }

        public int[] ReadInt32Array(int count) {
            return ReadInt32Array(ReadIntPtr(), count);
        }

        public static int[] ReadInt32Array(IntPtr p) {
            return ReadInt32Array(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
        }

        /// <summary>
        /// A negative count throws before the null check. A null pointer with a count of zero or
        /// more returns null.
        /// </summary>
        public static int[] ReadInt32Array(IntPtr p, int count) {
            if (count < 0)
                throw new RenderDeserializeException("Array size is negative.");
            if (p == IntPtr.Zero)
                return null;

            var v = new int[count];
            SafeUtils.Marshal_Copy(p, v, 0, count);
            return v;
        }


        public byte[] ReadByteArray() {
            var p = ReadIntPtr();
            return ReadByteArray(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
        }

        public byte[] ReadByteArray(int count) {
            return ReadByteArray(ReadIntPtr(), count);
        }

        public static byte[] ReadByteArray(IntPtr p) {
            return ReadByteArray(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
        }

        /// <summary>
        /// Same checks as the integer version: a negative count throws first, then a null pointer
        /// gives null; otherwise count bytes are copied.
        /// </summary>
        public static byte[] ReadByteArray(IntPtr p, int count) {
            if (count < 0)
                throw new RenderDeserializeException("Array size is negative.");
            if (p == IntPtr.Zero)
                return null;

            var v = new byte[count];
            SafeUtils.Marshal_Copy(p, v, 0, count);
            return v;
        }

        public string[] ReadStringArray() {
            var p = ReadIntPtr();
            return ReadStringArray(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
        }

        public string[] ReadStringArray(int count) {
            return ReadStringArray(ReadIntPtr(), count);
        }

        public static string[] ReadStringArray(IntPtr p) {
            return ReadStringArray(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
        }

        /// <summary>
        /// The pointer leads to a table of pointer-sized entries, each pointing to its own string.
        /// In a 64-bit process entry i is at byte offset 8 × i.
        /// </summary>
        public static string[] ReadStringArray(IntPtr p, int count) {
            if (count < 0)
                throw new RenderDeserializeException("Array size is negative.");
            if (p == IntPtr.Zero)
                return null;

            var size = IntPtrSize;
            var o = new string[count];
            var offset = 0;
            for (var i = 0; i < count; i++) {
                o[i] = SafeUtils.Marshal_PtrToStringUni(SafeUtils.Marshal_ReadIntPtr(p, offset));
                offset += size;
            }
            return o;
        }

        public string[] ReadStringAnsiArray() {
            var p = ReadIntPtr();
            return ReadStringAnsiArray(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
        }

        public string[] ReadStringAnsiArray(int count) {
            return ReadStringAnsiArray(ReadIntPtr(), count);
        }

        public static string[] ReadStringAnsiArray(IntPtr p) {
            return ReadStringAnsiArray(OffsetIntPtr(p, Int32Size), SafeUtils.Marshal_ReadInt32(p));
        }

        /// <summary>
        /// Same table walk as ReadStringArray, with each entry decoded by the ANSI routine.
        /// </summary>
        public static string[] ReadStringAnsiArray(IntPtr p, int count) {
            if (count < 0)
                throw new RenderDeserializeException("Array size is negative.");
            if (p == IntPtr.Zero)
                return null;

            var size = IntPtrSize;
            var o = new string[count];
            var offset = 0;
            for (var i = 0; i < count; i++) {
                o[i] = SafeUtils.Marshal_PtrToStringAnsi(SafeUtils.Marshal_ReadIntPtr(p, offset));
                offset += size;
            }
            return o;
        }

        /// <summary>
        /// Inline layout: the doubles sit in the message at the cursor. The size &gt; _length test
        /// rejects a count too large for the whole message before the remaining-space test. A
        /// 100-byte message at position 60 accepts 5 doubles (40 bytes) and rejects 6.
        /// </summary>
        public double[] ReadDirectDoubleArray(int count) {
            if (count < 0)
                throw new RenderDeserializeException("Array size is negative.");

            var size = DoubleSize * count;
            if (size > _length || _position > _length - size)
                throw new RenderDeserializeException("End of message is reached.");

            var v = new double[count];
            SafeUtils.Marshal_Copy(OffsetIntPtr(_data, _position), v, 0, count);
            _position += size;
            return v;
        }

        public int[] ReadDirectInt32Array(int count) {
            if (count < 0)
                throw new RenderDeserializeException("Array size is negative.");

            // Same bounds rule with 4-byte elements: at position 90 in a 100-byte message, 2
            // integers fit and 3 do not.
            var size = Int32Size * count;
            if (size > _length || _position > _length - size)
                throw new RenderDeserializeException("End of message is reached.");

            var v = new int[count];
            SafeUtils.Marshal_Copy(OffsetIntPtr(_data, _position), v, 0, count);
            _position += size;
            return v;
        }

        public byte[] ReadDirectByteArray(int count) {
            if (count < 0)
                throw new RenderDeserializeException("Array size is negative.");

            // For bytes the count is itself the size, so it is compared directly with the length
            // and the remaining space.
            if (count > _length || _position > _length - count)
                throw new RenderDeserializeException("End of message is reached.");

            var v = new byte[count];
            SafeUtils.Marshal_Copy(OffsetIntPtr(_data, _position), v, 0, count);
            _position += count;
            return v;
        }

        public T[] ReadDirectStructureArray<T>(int count) where T : struct {
            if (count < 0)
                throw new RenderDeserializeException("Array size is negative.");

            // The element size comes from T's marshalled layout, 8 bytes for PointF. Each element
            // is converted at its own offset and the cursor moves once after the loop, so a count
            // of 0 leaves it unchanged.
            var size = Marshal.SizeOf(typeof(T));
            if (size * count > _length || _position > _length - size * count)
                throw new RenderDeserializeException("End of message is reached.");

            var o = new T[count];

            if (count > 0) {
                var offset = _position;
                for (var i = 0; i < count; i++) {
                    o[i] = (T)SafeUtils.Marshal_PtrToStructure(OffsetIntPtr(_data, offset), typeof(T));
                    offset += size;
                }
                _position = offset;
            }
            return o;
        }

        private Stream ReadIndirectStream() {
            return ReadIndirectStream(ReadInt32());
        }

        private Stream ReadIndirectStream(int count) {
            // A pointer to the bytes is read only when count is positive; a zero count consumes no
            // pointer and returns null.
            if (count > 0)
                return ReadStream(ReadIntPtr(), count);
            else if (count < 0)
                throw new RenderDeserializeException("Stream length is negative.");
            return null;
        }

        private static Stream ReadIndirectStream(IntPtr p, int count) {
            // Here p is the address of a slot holding the stream pointer, so that slot is read
            // before the stream is created.
            if (count > 0)
                return CreateStream(SafeUtils.Marshal_ReadIntPtr(p), count);
            else if (count < 0)
                throw new RenderDeserializeException("Stream length is negative.");
            return null;
        }

        private static Stream ReadStream(IntPtr p, int count) {
            // Unlike the indirect form, p is already the address of the bytes.
            if (count > 0)
                return CreateStream(p, count);
            else if (count < 0)
                throw new RenderDeserializeException("Stream length is negative.");
            return null;
        }

        private static Stream CreateStream(IntPtr p, int count) {
            return SafeUtils.NewReadPtrStream(p, count);
        }

        private static IntPtr OffsetIntPtr(IntPtr p, Int32 offset) {
            return StaticMath.Offset(p, offset);
        }

        private static int IntPtrSize { 
            // Sizes come from Marshal.SizeOf on each access. IntPtrSize is 4 in a 32-bit process
            // and 8 in a 64-bit one, so every pointer field and string reference in the layout
            // follows the process bitness.
            get { return Marshal.SizeOf(typeof(IntPtr)); }
        }

        private static int Int16Size {
            get { return Marshal.SizeOf(typeof(Int16)); }
        }

        private static int Int32Size {
            get { return Marshal.SizeOf(typeof(Int32)); }
        }

        private static int SingleSize {
            get { return Marshal.SizeOf(typeof(Single)); }
        }

        private static int DoubleSize {
            get { return Marshal.SizeOf(typeof(Double)); }
        }

        /// <summary>
        /// Start of the message body; every inline read is at this address plus _position.
        /// </summary>
        private IntPtr _data;
        /// <summary>
        /// Byte length of the body; it is fixed at construction and bounds every check.
        /// </summary>
        private int _length;
        /// <summary>
        /// Read cursor, starting at 0 and only moving forward. A failed bounds check throws before
        /// it moves.
        /// </summary>
        private int _position;
    }
}
