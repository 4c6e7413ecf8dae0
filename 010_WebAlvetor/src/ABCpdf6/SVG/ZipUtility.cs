/*
 * Reads a gzip-compressed SVG file and inflates it. UnZip checks the gzip signature and deflate
 * method, skips the optional header fields, then hands the remaining bytes to Inflate, which calls
 * native flate decompression. A file without the signature gives null.
 */
using System;
using System.IO;
using WebAlvetor.ABCpdf6.Internal;
namespace WebAlvetor.ABCpdf6.SVG {
	class ZipUtility {
		public static byte[] UnZip(string fileName) {
			FileStream fs = null;
			try {
				fs = File.OpenRead(fileName);
				BinaryReader br = new BinaryReader(fs);
				byte id1 = br.ReadByte();
				byte id2 = br.ReadByte();
				byte cm = br.ReadByte();
				if (id1 == 0x1f && id2 == 0x8b && cm == 8) {
					byte flg = br.ReadByte();
					br.ReadBytes(4); //mtime
					br.ReadByte(); //xfl
					br.ReadByte(); //os
					// Optional fields follow the gzip flag bits in this order: 4 extra field, 8
					// zero-terminated name, 16 zero-terminated comment, 2 header CRC.
					bool fhcrc = (flg & 2) != 0;
					bool fextra = (flg & 4) != 0;
					bool fname = (flg & 8) != 0;
					bool fcomment = (flg & 16) != 0;
					if (fextra) {
						ushort xlen = br.ReadUInt16();
						br.ReadBytes(xlen);
					}
					if (fname) {
						byte b = br.ReadByte();
						while (b != 0) {
							b = br.ReadByte();
						}
					}
					if (fcomment) {
						byte b = br.ReadByte();
						while (b != 0) {
							b = br.ReadByte();
						}
					}
					if (fhcrc) {
						br.ReadUInt16();
					}
					MemoryStream ds = new MemoryStream();
					while (true) {
						byte[] buffer = br.ReadBytes(4096);
						if (buffer.Length <= 0) {
							break;
						}
						ds.Write(buffer, 0, buffer.Length);
					}
					byte[] deflated = ds.ToArray();
					// The last four bytes are excluded, so a 100-byte remainder passes bytes 0 to
					// 95.
					return Inflate(deflated, 0, deflated.Length - 4);
				}
			} catch (Exception ex) {
				throw new Exception("Error reading compressed SVG file", ex);
			} finally {
				if (fs != null) {
					fs.Close();
				}
			}
			return null; 
		}
		protected unsafe static byte[] Inflate(byte[] data, int offset, int count) {
			int ret = 0;
			IntPtr toData = IntPtr.Zero;
			try {
				int dataSize;
				// fixed pins the array for the native call, and FreeData runs on toData in every
				// case, even while it is still zero.
				fixed (byte* pData = data) {
					ret = NDoc.DecompressFlate(new IntPtr(pData), data.Length, offset, count, out toData, out dataSize);
				}
				if (ret != 0) {
					throw PDFException.Create("Flate decompression failed with error " + ret);
				}
				byte[] to = new byte[dataSize];
				if (!toData.Equals(IntPtr.Zero)) {
					System.Runtime.InteropServices.Marshal.Copy(toData, to, 0, dataSize);
				}
				return to; 
			} catch (Exception ex) {
				throw PDFException.Transcode(ex);
			} finally {
				NDoc.FreeData(toData);
			}
		}
		public ZipUtility() {
		}
	}
}
