/*
 * Reads a gzip-compressed file, as used for .svgz, steps past its header and passes the compressed
 * body to the native flate decoder. UnZip returns null when the file does not open with the gzip
 * signature and deflate method. Any other failure is wrapped in a PDFException that names the
 * compressed SVG file.
 */
using System;
using System.IO;

namespace WebAlvetor.ABCpdf11.Internal.SVG
{
	internal static class ZipUtility
	{
		public static byte[] UnZip(string fileName)
		{
			FileStream fileStream = null;
			try
			{
				fileStream = File.OpenRead(fileName);
				BinaryReader reader = new BinaryReader(fileStream);

				byte id0 = reader.ReadByte();
				byte id1 = reader.ReadByte();
				byte method = reader.ReadByte();
				if (id0 == 0x1f && id1 == 0x8b && method == 0x08)
				{
					// The rest of the fixed header is flags, a 4-byte time, extra flags and an OS
					// byte, read only to move past them.
					byte flags = reader.ReadByte();
					byte[] mtime = reader.ReadBytes(4);
					byte extraFlags = reader.ReadByte();
					byte opSys = reader.ReadByte();

					bool flagMultiPart = ((flags & 0x02) != 0);
					bool flagExtraField = ((flags & 0x04) != 0);
					bool flagName = ((flags & 0x08) != 0);
					bool flagComment = ((flags & 0x10) != 0);

					//skip extra field
					if (flagExtraField)
					{
						// The extra field starts with its own two-byte length.
						ushort size = reader.ReadUInt16();
						byte[] tmp = reader.ReadBytes(size);
					}

					//skip file name
					if (flagName)
					{
						// The name and the comment end with a zero byte, so reading continues up
						// to and including that 0.
						byte cur = reader.ReadByte();
						while (cur != 0)
							cur = reader.ReadByte();
					}

					//skip comment
					if (flagComment)
					{
						byte cur = reader.ReadByte();
						while (cur != 0)
							cur = reader.ReadByte();
					}

					//skip crc
					if (flagMultiPart)
					{
						ushort hcrc = reader.ReadUInt16();
					}
					MemoryStream memStream = new MemoryStream();
					// The remaining bytes are read in 4096-byte blocks until ReadBytes returns
					// none.
					while (true)
					{
						byte[] arr = reader.ReadBytes(4096);
						if (arr.Length == 0)
						{
							break;
						}
						memStream.Write(arr, 0, arr.Length);
					}

					byte[] data = memStream.ToArray();

					//4 bytes for crc32
					byte[] zipBytes = Inflate(data, 0, data.Length - 4);

					return zipBytes;
				}
			}
			catch (Exception ex)
			{
				throw PDFException.Create("Error reading compressed SVG file: " + ex.Message, ex);
			}
			finally
			{
				if (fileStream != null)
					fileStream.Close();
			}

			// Reached only when the signature check fails.
			return null;
		}

		/// <summary>
		/// Decompresses count bytes from offset into a new managed array of outlen bytes. A nonzero
		/// error code becomes a PDFException, other exceptions are transcoded, and the native
		/// output is released on every path.
		/// </summary>
		private static byte[] Inflate(byte[] data, int offset, int count)
		{
			int err = 0;
			Internal.NMem out1 = new Internal.NMem();

			try
			{
				int outlen;
				err = Internal.NDoc.DecompressFlate(data, data.Length, offset, count, out out1, out outlen);

				if (err != 0)
				{
					throw PDFException.Create("Flate decompression failed with error " + err);
				}

				byte[] p1 = new byte[outlen];

				// If no native buffer came back, the array is returned without copying.
				if (!out1.IsNull)
				{
					SafeUtils.Marshal_Copy(out1.P, p1, 0, outlen);
				}
				return p1;
			}
			catch (PDFException)
			{
				throw;
			}
			catch (Exception e1)
			{
				throw PDFException.Transcode(e1);
			}
			finally
			{
				out1.Delete();
			}
		}
	}
}
