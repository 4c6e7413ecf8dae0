/*
 * Holds one path drawing operation read from a message, plus a native callback that makes its
 * geometry on demand. Deserialize reads the native instance and function pointers, the blend info
 * and an operation byte, then the fill brush and the stroke info and brush only for the flags that
 * are set, so the reading order must match the writer. GenerateGeometry turns the function pointer
 * into a delegate once, calls it with the tessellation settings, and reads the returned buffer
 * into a GeometryInfo.
 */
using System;

namespace WebAlvetor.ABCpdf10.Internal.Render
{
	internal sealed class PdfTraversablePath : Deserializable
	{
		public struct TesselationSettings
		{
			/// <summary>
			/// Passed by value to native code, so the field order and sizes (byte, byte, uint) form
			/// the layout the callee reads.
			/// </summary>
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

		[System.Flags]
		public enum TessSettingFlags : byte
		{
			None = 0x00,
			Tesselate = 0x01,
			ResolveStrokes = 0x02,
			ResolveBeziers = 0x04,
			/// <summary>
			/// All sets every bit, including bits with no named flag.
			/// </summary>
			All = 0xFF
		}

		[System.Flags]
		enum OperationFlags : byte
		{ 
			None = 0x00,
			Fill = 0x01,
			Stroke = 0x02
		};

		[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
		private delegate void GenerateGeometryFuncPtr([System.Runtime.InteropServices.In]IntPtr instance, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]TesselationSettings settings, out IntPtr data, out int length);

		IntPtr _instancePtr;
		IntPtr _generateGeometryFuncPtr;
		GenerateGeometryFuncPtr _generateGeometryFunc;

		OperationFlags _operation;
		PdfBrush _fill;
		PdfBrush _stroke;
		PdfStrokeInfo _strokeInfo;
		PdfBlendInfo _blendInfo = new PdfBlendInfo();

		public override void Dispose()
		{
			if (_strokeInfo != null)
			{
				// _strokeInfo exists only when the Stroke flag was read, hence the null check.
				_strokeInfo.Dispose();
			}

			base.Dispose();
		}

		public override void Deserialize(MessageReader reader)
		{
			_instancePtr = reader.ReadIntPtr();
			_generateGeometryFuncPtr = reader.ReadIntPtr();
			// Clears the cached delegate, so a newly read function pointer is marshalled again on
			// the next GenerateGeometry call.
			_generateGeometryFunc = null;
			_blendInfo.Deserialize(reader);

			_operation = (OperationFlags)reader.ReadByte();
			if ((_operation & OperationFlags.Fill) == OperationFlags.Fill)
			{
				_fill = new PdfBrush();
				_fill.Deserialize(reader);
			}

			if ((_operation & OperationFlags.Stroke) == OperationFlags.Stroke)
			{
				_strokeInfo = new PdfStrokeInfo();
				_strokeInfo.Deserialize(reader);

				_stroke = new PdfBrush();
				_stroke.Deserialize(reader);
			}
		}

		public void GenerateGeometry(TesselationSettings settings, out GeometryInfo geometry)
		{
			if (_generateGeometryFunc == null)
			{
				// Created once and reused for later calls with the same pointer.
				_generateGeometryFunc = (GenerateGeometryFuncPtr)SafeUtils.Marshal_GetDelegateForFunctionPointer(_generateGeometryFuncPtr, typeof(GenerateGeometryFuncPtr));
			}

			IntPtr dataBuf = IntPtr.Zero;
			int dataLength = 0;
			// The native call fills dataBuf and dataLength, and the reader is limited to exactly
			// that many bytes.
			_generateGeometryFunc(_instancePtr, settings, out dataBuf, out dataLength);

			geometry = new GeometryInfo();
			MessageReader reader = new MessageReader(dataBuf, dataLength);
			geometry.Deserialize(reader);
		}

		public PdfBrush Fill
		{
			// Null unless the Fill flag was set; Stroke and StrokeInfo likewise need the Stroke
			// flag.
			get { return _fill; }
		}

		public PdfBrush Stroke
		{
			get { return _stroke; }
		}

		public PdfStrokeInfo StrokeInfo
		{
			get { return _strokeInfo; }
		}

		public PdfBlendInfo BlendInfo
		{
			get { return _blendInfo; }
		}

		public bool IsFill
		{
			get { return (_operation & OperationFlags.Fill) == OperationFlags.Fill; }
		}

		public bool IsStroke
		{
			get { return (_operation & OperationFlags.Stroke) == OperationFlags.Stroke; }
		}

		/// <summary>
		/// Fill alpha
		/// </summary>
		public double Alpha
		{
			get
			{
				// Falls back to fully opaque when there is no blend info.
				if (BlendInfo == null)
				{
					return 1.0;
				}
				return BlendInfo.Alpha;
			}
		}

		/// <summary>
		/// Soft mask id used for fills - this will be -1 for non-soft-masked primitives
		/// </summary>
		public int SoftMaskId
		{
			get
			{
				if (BlendInfo == null)
				{
					return -1;
				}
				return BlendInfo.SoftMaskId;
			}
		}

		public PdfTraversablePath()
		{
		}

	}
}
