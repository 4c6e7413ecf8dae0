/*
 * Manages temporary files. Each TempFile gets a GUID-based name in a shared directory the first
 * time its Path is needed, opens a read-write stream on demand, and deletes its file on Dispose or
 * finalization unless Detach hands the file off. The directory is cached under a lock on the type
 * and comes from SetTempPath, then NSettings.TempDir, then a fixed subfolder of the system temp
 * path that is created and purged of entries older than a day. FromStream and FromData write the
 * content and close the stream, but the returned object still owns the file. XPath expands short
 * path names through the Win32 GetLongPathName call.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.IO;
using WebAlvetor.ABCpdf7.Internal;


namespace WebAlvetor.ABCpdf7.Internal {
	internal sealed class TempFile : IDisposable {


		private static string sTempPath;


		public static void SetTempPath(string inPath, bool inTest) {
			// inPath must not be null; an empty path leaves the setting unchanged, and a missing
			// trailing backslash is added.
			if (inPath.Length > 0) {
				if ('\\' != inPath[inPath.Length - 1]) inPath += "\\";
				lock (typeof(TempFile)) {
					// The test runs only when requested and the path actually changed, so setting
					// the same path again does no I/O.
					if (inTest) inTest = sTempPath != inPath;
					sTempPath = inPath;
				}
				if (inTest) {
					// Opening the stream creates a file there, so an unusable directory throws
					// from here; Dispose then deletes the test file.
					using (TempFile tempFile = new TempFile()) tempFile.GetFileStream();
				}
			}
		}


		private bool mDisposed = false;
		private string mPath;
		private string mExt = ".txt";
		FileStream mStream;


		public TempFile() {
			mPath = null;
			mStream = null;
		}
		

		public TempFile(string ext) {
			mPath = null;
			mStream = null;
			// Adds a leading dot when it is missing, so "pdf" and ".pdf" both give ".pdf".
			mExt = ext.StartsWith(".", StringComparison.OrdinalIgnoreCase) ? ext : "." + ext;
		}
		
		
		~TempFile() {
			Dispose(false);
		}
		

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}


		/// <summary>
		/// mDisposed is set first so a second call does nothing, and every failure is swallowed.
		/// Both callers close the stream and delete the file whatever disposing says.
		/// </summary>
		private void Dispose(bool disposing) {
			if (!mDisposed) {
				mDisposed = true;
				try {
					CloseStream();
					DeleteFile();
				} catch {}
			}
		}
		

		/// <summary>
		/// Closes the stream and clears mPath so that Dispose won't delete the file; the caller
		/// then owns it. Reading Path afterwards generates a new name.
		/// </summary>
		public string Detach() {
			string path = Path;
			CloseStream();
			mPath = null;
			return path;
		}


        public string Path { get {
            // The name is produced here, but the file itself isn't created until GetFileStream
            // opens it.
            if (mPath == null) mPath = TempFile.GetTempFileName(mExt);
            return mPath;
        } }


        public FileStream GetFileStream() {
            // OpenOrCreate keeps any existing content instead of truncating it; the stream is
            // cached until CloseStream.
            if (mStream == null) mStream = new FileStream(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            return mStream;
        }


        /// <summary>
        /// Probes by opening the stream, which creates the file and leaves the stream open on
        /// success.
        /// </summary>
        public bool Writable { get {
            FileStream stream = null;
            try {
                stream = GetFileStream();
            } catch {}
            return stream != null;
        } }

        
        public void CloseStream() {
            if (mStream != null) {
                try {
					mStream.Close();
                } catch (Exception x) {
                    try {
						Log.UniqueError("Unable to close temporary file \"", mPath + "\". " + x.Message);
                    } catch {}
				}
                // Cleared even when Close failed, so the next GetFileStream opens a fresh stream.
                mStream = null;
            }
        }


        private void DeleteFile() {
            DeleteFile(mPath);
            mPath = null;
        }
            

		public static void DeleteFile(string inPath) {
			if (inPath != null) {
				try {
					File.Delete(inPath);
				} catch (Exception x) {
					try {
						// Logs only when the file is still present, so a file that is already gone
						// isn't reported.
						if (File.Exists(inPath)) Log.UniqueError("Unable to delete temporary file \"", inPath + "\". " + x.Message);
					} catch {}
				}
			}
		}


		private static string GetTempFileName(string ext) {
			return GetTempPath() + Guid.NewGuid() + ext;
		}


		private static string GetTempPath() {

			lock (typeof(TempFile)) {
				// An explicit SetTempPath value wins, then NSettings.TempDir; the fallback below,
				// cleanup included, runs only when neither is set, and because its result is
				// stored, later calls skip it.
				if (string.IsNullOrEmpty(sTempPath)) sTempPath = NSettings.TempDir;
				if (string.IsNullOrEmpty(sTempPath)) {
					string longPath = XPath.GetLongPath(System.IO.Path.GetTempPath());
					sTempPath = System.IO.Path.Combine(longPath, "ABCpdfTemp\\");
					try {
						if (Directory.Exists(sTempPath) == false) Directory.CreateDirectory(sTempPath);
						try {
							// Files and subfolders created more than a day ago are deleted; each
							// failure is ignored so that one locked entry doesn't stop the rest.
							TimeSpan maxAge = TimeSpan.FromDays(1);
							string[] tempFiles = Directory.GetFiles(sTempPath);
							foreach (string file in tempFiles) {
								try {
									if (DateTime.Now.Subtract(File.GetCreationTime(file)) > maxAge) File.Delete(file);
								} catch {}
							}
							string[] tempDirs = Directory.GetDirectories(sTempPath);
							foreach (string dir in tempDirs) {
								try {
									if (DateTime.Now.Subtract(Directory.GetCreationTime(dir)) > maxAge) Directory.Delete(dir, true);
								} catch {}
							}
						} catch {}
					} catch (Exception x) {
						Log.UniqueError("Unable to create temporary directory \"", sTempPath + "\". " + x.Message);
						// If the subfolder can't be created, files go straight into the system
						// temp directory.
						sTempPath = longPath;
					}
				}
			}
			return sTempPath;
		}


        public static TempFile FromStream(string fileExtension, Stream stream) {
            TempFile tempFile = new TempFile(fileExtension);
            // With a null stream nothing is opened, so no file exists until something opens one.
            if (stream != null) TempFile.CopyStream(stream, tempFile.GetFileStream());
            tempFile.CloseStream();
            return tempFile;
        }


        public static TempFile FromData(string fileExtension, byte[] data) {
            TempFile tempFile = new TempFile(fileExtension);
            // Likewise, null data leaves the file uncreated.
            if (data != null) tempFile.GetFileStream().Write(data, 0, data.Length);
            tempFile.CloseStream();
            return tempFile;
        }


        private static void CopyStream(Stream stream, Stream destStream) {
            int bufferSize = 8192;
            // A seekable source is copied from its start and the buffer is capped at its length,
            // so a 100-byte stream uses a 100-byte buffer. A zero-length one gets a zero-size
            // buffer, whose first Read returns 0 and ends the loop. A non-seekable source is read
            // from its current position.
            if (stream.CanSeek) {
                stream.Seek(0, SeekOrigin.Begin);
                if (bufferSize > stream.Length) bufferSize = (int)stream.Length;
            }
            byte[] buffer = new byte[bufferSize];
            while (true) {
                int bytesRead = stream.Read(buffer, 0, bufferSize);
                if (bytesRead <= 0) break;
                destStream.Write(buffer, 0, bytesRead);
            }
        }


    }


	internal static class XPath {


		[DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern uint GetLongPathName(string inShortName, StringBuilder inLongBuff, uint inLongSize);


        /// <summary>
        /// Asserts unmanaged-code permission so that callers running under code access security
        /// don't each need it for the P/Invoke.
        /// </summary>
        [SecurityPermission(SecurityAction.Assert, UnmanagedCode = true)]
        public static string GetLongPath(string inShortPath) {
			// At least 512 characters, or the input length plus one for the terminator.
			StringBuilder buf = new StringBuilder(Math.Max(512, inShortPath.Length + 1));
			uint bufSize = (uint)buf.Capacity;
			uint result = GetLongPathName(inShortPath, buf, bufSize);
			// Zero means the call failed, and the input is returned unchanged.
			if (result <= 0) return inShortPath;
			// A result larger than the buffer is the size needed, so the buffer grows and the call
			// is repeated once; any further failure also returns the input.
			if (result > bufSize) {
				bufSize = (uint)buf.EnsureCapacity((int)result);
				result = GetLongPathName(inShortPath, buf, bufSize);
				if (result <= 0 || result > bufSize) return inShortPath;
			}
			return buf.ToString();
		}


	}


}
