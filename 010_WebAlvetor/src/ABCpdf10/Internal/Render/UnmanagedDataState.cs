/*
 * Bundles a pointer to unmanaged data with its length and a current position, so they travel as
 * one value.
 */
using System;
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf10.Internal.Render {

  [StructLayout(LayoutKind.Auto)]
  internal struct UnmanagedDataState {

    public IntPtr Data;
    public uint Length;
    public uint Position;

    public UnmanagedDataState(IntPtr data, uint length, uint position) {
      this.Data = data;
      this.Length = length;
      this.Position = position;
    }
  }
}
