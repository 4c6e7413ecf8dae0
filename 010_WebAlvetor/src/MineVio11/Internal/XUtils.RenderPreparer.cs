using System;
using System.IO;
using WebAlvetor.MineVio11.Internal;

namespace WebAlvetor.MineVio11.Internal {
	internal static partial class XUtils {
		/// <summary>
		/// Stores whether the source has been copied.
		/// Copies the source to the temp path, if asked, and sets the output flag.
		/// </summary>
		public sealed class RenderPreparer {
			public bool Prepared;
			private Stream _sourceStream;
			private string _tempPath;
			public RenderPreparer( Stream sourceStream, string tempPath ) {
				_sourceStream = sourceStream;
				_tempPath = tempPath;
			}
			public OperationCallbackDelegate PrepareMethod {
				get {
					return new OperationCallbackDelegate( Prepare );
				}
			}
			public void Prepare( IntPtr data, IntPtr parameters ) {
				if( parameters == IntPtr.Zero ) {
					return; // no op
				}
				// Only in phase 0, and only when there is source data, is the source copied to the
				// temp path, starting from its beginning.
				if( ( data.ToInt32() == 0 )
					&& ( _sourceStream.Length > 0 )
					) {
					// copy source to temp file
					using( FileStream f = new FileStream(
						_tempPath,
						FileMode.Create,
						FileAccess.Write
						)
					) {
						_sourceStream.Position = 0; // full copy
						FileUtils.StreamToStream( _sourceStream, f );
					}
					// inform native code that we changed the file
					SafeUtils.Marshal_WriteInt32( parameters, 1 );
					Prepared = true;
				}
			}
			public static OperationCallbackDelegate PrepareAlwaysMethod {
				get {
					return new OperationCallbackDelegate( PrepareAlways );
				}
			}
			/// <summary>
			/// Reports the file as changed in phase 0 without copying anything.
			/// </summary>
			public static void PrepareAlways( IntPtr data, IntPtr parameters ) {
				if( parameters == IntPtr.Zero ) {
					return; // no op
				}
				// data represents "phase"; only do the work once
				if( data.ToInt32() == 0 ) {
					// inform native code that we changed the file
					SafeUtils.Marshal_WriteInt32( parameters, 1 );
				}
			}
		}
	}
}
