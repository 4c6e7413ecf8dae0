/*
 * Moves bytes between streams, byte arrays and files. Every file is opened through
 * CreateFileStream, which either builds a FileStream directly or, for a path naming an alternate
 * data stream after a colon, wraps a Win32 CreateFile handle in a FileStream. The writers copy
 * data in chunks with StreamToStream. The class asserts unmanaged-code permission so the platform
 * call can run.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using WebAlvetor.ABCpdf6.Atoms;
using System.ComponentModel;

namespace WebAlvetor.ABCpdf6.Internal
{
	/// <summary>
	/// Helpers for File operations.
	/// </summary>
	[SecurityPermission(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
	internal class FileUtils
	{
		#region StreamToStream
		public static void StreamToStream(Stream inSrc, Stream inDst)
		{
			// Copies from the source's current position to its end in 64 KB chunks; with Length
			// 100000 and Position 20000 it reads 65536 then 14464 bytes.
			StreamToStream(inSrc, 0, inDst, 0, inSrc.Length - inSrc.Position, 65536);
		}

		public static void StreamToStream(Stream inSrc, long inSrcPos, Stream inDst, long inDstPos, long inLen, int inChunk)
		{
			byte[] theData = new byte[inChunk];
			while (inLen > 0)
			{
				if (inLen < inChunk)
				{
					// Shrinks the last chunk so no more than inLen bytes are requested; the cast
					// cannot overflow because inLen is below an int here.
					inChunk = (int) inLen;
				}
				int theRead = inSrc.Read(theData, 0, inChunk);
				// A zero read means the source ended early, so the copy stops short instead of
				// looping forever.
				if (theRead <= 0)
				{
					break;
				}
				inDst.Write(theData, 0, theRead);
				inLen -= theRead;
			}
		}
		#endregion

		#region WriteDataToFile
		public static void WriteDataToFile(string inPath, bool inOverwrite, byte[] inSource, int inStart, int inLength)
		{
			MemoryStream theSource = new MemoryStream(inSource, inStart, inLength, false, false);

			WriteDataToFile(inPath, inOverwrite, theSource);

			theSource.Close();
		}

		public static void WriteDataToFile(string inPath, bool inOverwrite, Stream inSource)
		{
			// Without overwrite, CreateNew makes the open throw if the file already exists.
			FileMode theMode = inOverwrite ? FileMode.Create : FileMode.CreateNew;

			FileStream theFile = CreateFileStream(inPath, theMode, FileAccess.Write);

			long thePos = inSource.Position;
			// Rewinds so the whole source is written wherever it was left, and the old position is
			// put back afterwards.
			inSource.Position = 0;

			StreamToStream(inSource, theFile);

			inSource.Position = thePos;
			theFile.Close();
		}
		#endregion

		#region ReadDataFromFile
		public static byte[] ReadDataFromFile(string inPath)
		{
			FileStream theFile = CreateFileStream(inPath, FileMode.Open, FileAccess.Read);

			byte[] theData = new byte[theFile.Length];

			int theSize = theFile.Read(theData, 0, theData.Length);

			theFile.Close();

			// The single Read must return the whole file; a short read throws instead of returning
			// partial data.
			if (theSize != theData.Length)
			{
				throw new IOException("Could not read all data from file.");
			}
			return theData;
		}
		#endregion
		
		#region ReadDataFromStream
		public static byte[] ReadDataFromStream(Stream inStream)
		{
			byte[] theData = new byte[inStream.Length];

			// Reads from the current position, so a stream not at its start returns fewer bytes
			// than Length and throws.
			int theSize = inStream.Read(theData, 0, theData.Length);

			if (theSize != theData.Length)
			{
				throw new IOException("Could not read all data from stream.");
			}
			return theData;
		}
		#endregion

		#region CreateFileStream - choose direct or special name.
		public static FileStream CreateFileStream(string inPath, FileMode inMode, FileAccess inAccess)
		{
			int theLastColon = inPath.LastIndexOf(':');
			// A colon past index 2 and after the last backslash marks a named stream, as in
			// C:\dir\a.txt:extra; C:\dir\a.txt has its only colon at index 1 and opens normally.
			if ((theLastColon > 2) && (theLastColon > inPath.LastIndexOf('\\')))
			{
				return MakeFileStream(inPath, inMode, inAccess);
			} 
			else
			{
				return new FileStream(inPath, inMode, inAccess, FileShare.Read);
			}
		}
		#endregion

		#region MakeFileStream - demands even more fussy on the file name
		public static FileStream MakeFileStream(string inPath, FileMode inMode, FileAccess inAccess)
		{
			const uint	FILE_SHARE_READ = 0x00000001u;

			const uint	GENERIC_WRITE = 0x40000000u;
			const uint	GENERIC_READ = 0x80000000u;

			const uint	FILE_ATTRIBUTE_NORMAL = 0x80u;

			uint		theAccess;

			if (inAccess == FileAccess.Read)
			{
				theAccess = GENERIC_READ;
			} 
			else if (inAccess == FileAccess.Write)
			{
				theAccess = GENERIC_WRITE;
			} 
			else
			{
				theAccess = GENERIC_READ|GENERIC_WRITE;
			}

			// The FileMode value is passed straight through as the creation disposition, relying
			// on CreateNew, Create, Open, OpenOrCreate and Truncate having the same numbers as
			// their Win32 counterparts; -1 is the invalid-handle result.
			int	theFile = CreateFile(inPath, theAccess, FILE_SHARE_READ, 0, (uint) inMode, FILE_ATTRIBUTE_NORMAL, 0);
			if (theFile == -1)
			{
				int		theErr = Marshal.GetLastWin32Error();

				// 2 is the Win32 file-not-found code and 123 the invalid-name code, which is
				// reported here as a volume that may not be NTFS.
				if (theErr == 2)
				{
					throw new FileNotFoundException("File stream not found.", inPath);
				} 
				else if (theErr == 123)
				{
					throw new IOException("Unable to create named stream. Check that volume is NTFS formatted.");
				}
				else
				{
					throw new Win32Exception(theErr);
				}
			}
		
			// The true argument gives the FileStream ownership of the handle, so closing the
			// stream closes the handle too.
			return new FileStream(new IntPtr(theFile), inAccess, true);
		}
		#endregion
		
		#region Win32
		[DllImport("kernel32", SetLastError=true, CharSet=CharSet.Unicode)]
		private static extern int	CreateFile (string filename, uint desiredAccess,uint shareMode, uint attributes, uint creationDisposition, uint flagsAndAttributes, uint templateFile);
		#endregion
	}
}
