/*
 * Decodes a path to be painted: blend info, an operation byte saying whether to fill, stroke or
 * both, the brushes and stroke settings those need, and managed info. It also keeps a native
 * instance and a native function pointer read from the message. GenerateGeometry calls that
 * function with tessellation settings and decodes the buffer it returns into a GeometryInfo.
 */
using System;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf10.Internal;

namespace WebAlvetor.ABCpdf10.Exporters
{
    internal sealed class PdfPath : Deserializable
    {
        [Flags]
        private enum OperationFlags : byte
        {
            None = 0,
            Fill = 1,
            Stroke = 2
        }

        [Flags]
        public enum TessSettingFlags : byte
        {
            None = 0,
            Tesselate = 1,
            ResolveStrokes = 2,
            ResolveBeziers = 4,
            UseVertexFlags = 8,
            All = 255
        }

        /// <summary>
        /// Signature of the native geometry generator: it receives the instance and the settings by
        /// value and returns a buffer pointer and its byte length through the out parameters.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        private delegate void GenerateGeometryFuncPtr([In] IntPtr instance, [In][MarshalAs(UnmanagedType.Struct)] TesselationSettings settings, out IntPtr data, out int length);

        /// <summary>
        /// The flags field takes TessSettingFlags bits cast to byte, and bezierSegments defaults to
        /// 0 when omitted.
        /// </summary>
        public struct TesselationSettings
        {
            public byte type;
            public byte flags;
            public uint bezierSegments;

            public TesselationSettings(byte inType, byte inFlags, uint inBezSegs = 0)
            {
                type = inType;
                flags = inFlags;
                bezierSegments = inBezSegs;
            }
        }

        public override void Dispose()
        {
            if (_strokeInfo != null) _strokeInfo.Dispose();
            base.Dispose();
        }

        public override void Deserialize(MessageReader reader)
        {
            _instancePtr = reader.ReadIntPtr();
            _generateGeometryFuncPtr = reader.ReadIntPtr();
            // Any delegate cached from an earlier message is dropped, so the next GenerateGeometry
            // call binds to the newly read function pointer.
            _generateGeometryFunc = null;

            _blendInfo.Deserialize(reader);
            _operation = (OperationFlags)reader.ReadByte();
            // The two bits are tested separately, so operation 3 reads a fill brush and then
            // stroke info and a stroke brush; a brush whose bit is clear stays null.
            if (((byte)_operation & (byte)OperationFlags.Fill) == (byte)OperationFlags.Fill)
            {
                _fill = new PdfBrush();
                Fill.Deserialize(reader);
            }
            if (((byte)_operation & (byte)OperationFlags.Stroke) == (byte)OperationFlags.Stroke)
            {
                _strokeInfo = new PdfStrokeInfo();
                _strokeInfo.Deserialize(reader);
                _stroke = new PdfBrush();
                _stroke.Deserialize(reader);
            }
            _managedInfo.Deserialize(reader);
        }

        public void GenerateGeometry(TesselationSettings settings, out GeometryInfo geometry)
        {
            // The function pointer becomes a delegate on first use only and is reused on later
            // calls.
            if (_generateGeometryFunc == null) _generateGeometryFunc = (GenerateGeometryFuncPtr)SafeUtils.Marshal_GetDelegateForFunctionPointer(_generateGeometryFuncPtr, typeof(GenerateGeometryFuncPtr));

            IntPtr geomPtr;
            int geomLength;
            _generateGeometryFunc(_instancePtr, settings, out geomPtr, out geomLength);

            // A new GeometryInfo is made on every call and handed to the caller, who is then
            // responsible for disposing it.
            geometry = new GeometryInfo();
            MessageReader reader = new MessageReader(geomPtr, geomLength);
            geometry.Deserialize(reader);
        }

        public PdfBrush Fill
        {
            get
            {
                return _fill;
            }
        }
        public PdfBrush Stroke
        {
            get
            {
                return _stroke;
            }
        }
        public PdfStrokeInfo StrokeInfo
        {
            get
            {
                return _strokeInfo;
            }
        }
        public PdfBlendInfo BlendInfo
        {
            get
            {
                return _blendInfo;
            }
        }

        public bool IsFill { get { return ((byte)_operation & (byte)OperationFlags.Fill) == (byte)OperationFlags.Fill; } }
        public bool IsStroke { get { return ((byte)_operation & (byte)OperationFlags.Stroke) == (byte)OperationFlags.Stroke; } }
        /// <summary>
        /// Without blend info this returns 1, fully opaque, and SoftMaskId likewise returns -1.
        /// </summary>
        public double Alpha { get { return BlendInfo == null ? 1 : BlendInfo.Alpha; } }
        public int SoftMaskId { get { return BlendInfo == null ? -1: BlendInfo.SoftMaskId; } }
        public PdfManagedInfo ManagedInfo
        {
            get { return _managedInfo; }
        }

        private IntPtr _instancePtr = IntPtr.Zero;
        private IntPtr _generateGeometryFuncPtr = IntPtr.Zero;

        private GenerateGeometryFuncPtr _generateGeometryFunc = null;
        private OperationFlags _operation = OperationFlags.None;
        private PdfBlendInfo _blendInfo = new PdfBlendInfo();
        private PdfBrush _fill;
        private PdfBrush _stroke;
        private PdfStrokeInfo _strokeInfo;
        private PdfManagedInfo _managedInfo = new PdfManagedInfo();
    }
}
