/*
 * Declares stdcall delegate types that native code can call: the vertex callbacks receive a data
 * pointer, and the error callbacks receive an unsigned 32-bit code.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf10.Internal.Exporters.WebGL;

[UnmanagedFunctionPointer(CallingConvention.StdCall)]
delegate void VertexCB(IntPtr data); 
/// <summary>
/// Each Data variant passes an extra userData pointer alongside its usual argument.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.StdCall)]
delegate void VertexDataCB(IntPtr data, IntPtr userData);
[UnmanagedFunctionPointer(CallingConvention.StdCall)]
delegate void ErrorCB([MarshalAs(UnmanagedType.U4)] UInt32 error);
[UnmanagedFunctionPointer(CallingConvention.StdCall)]
delegate void ErrorDataCB([MarshalAs(UnmanagedType.U4)] UInt32 error, IntPtr userData);
