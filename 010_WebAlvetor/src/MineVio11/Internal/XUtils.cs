/*
 * Wraps native document calls (NDoc, NSoup, NRender and related handles) in managed helpers for
 * saving, exporting page by page, reading PDF and SVG input, rendering to files, streams and
 * bitmaps, XPS printing, indirect-object lookup, format sniffing and font glyph checks. Most
 * methods follow one pattern: call the native method with an out error string, throw
 * PDFException.Create when that string is non-null, rethrow PDFException unchanged, and pass other
 * exceptions through PDFException.Transcode. Native memory handed back, such as NMem buffers,
 * render state pointers and page objects, is released in finally blocks so that a thrown error
 * does not leak it. When the document is in append mode, the RenderSave overloads pass the
 * RenderPreparer callbacks to native code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

using WebAlvetor.MineVio11;
using WebAlvetor.MineVio11.Exporters;
using WebAlvetor.MineVio11.Internal;
using WebAlvetor.MineVio11.Internal.ManagedResource;
using WebAlvetor.MineVio11.Internal.SVG;
using WebAlvetor.TaskGarden;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.MineVio11.Internal {
	internal static partial class XUtils {
		// ============================================================
		#region Keep alive

		// There's no clean way to say "don't garbage collect this";
		// this keeps obj alive until the value is returned.
		public static T KeepAlive<T>( object obj, T v ) {
			// GC.KeepAlive keeps obj reachable up to this point, so anything obj owns cannot be
			// finalized while the caller is still using v, which was computed from it.
			GC.KeepAlive( obj );
			return v;
		}

		#endregion

		// ============================================================
		#region Doc-less text

		// ============================================================
		#region SetV9InitialInfo

		public static void SetV9InitialInfo( NDoc doc, NTextStyle textStyle ) {
			// disable auto rotation
			doc.SetInfoBool( 0, "AutorotateTIFFImages", false );
			// automatic sizing
			doc.SetInfoBool( 0, "AutosizeImages", true );
			// V9 Compat : kerning
			textStyle.Kerning = StyleKerning.Legacy;
		}

		#endregion

		/// <summary>
		/// Errors come back two ways: as exceptions from the call and as a non-null outErr. Both
		/// end as PDFException, and outErr is checked only after the call has returned normally.
		/// </summary>
		public static void MakeConformant( NDoc doc, ManagedResourceManager.InvokeDelegate conformer ) {
			string outErr = null;
			try {
				doc.MakeConformant( conformer, out outErr );
			} catch( PDFException ) {
				throw;
			} catch( Exception exc ) {
				throw PDFException.Transcode( exc );
			}
			if( outErr != null ) {
				throw PDFException.Create( outErr );
			}
		}

		/// <summary>
		/// The fast path hands the file's OS handle straight to native code. The fallback builds
		/// the whole output in native memory and then copies it into the stream.
		/// </summary>
		[SecuritySafeCritical]
		public static void SaveToStream( NDoc doc, ManagedResourceManager.InvokeDelegate conformer, Stream stream ) {
			string outErr = null;

			// optimize
			if( stream.GetType() == typeof( FileStream )
				&& stream.CanWrite
				&& stream.CanSeek
				) {
				// The exact-type test excludes FileStream subclasses. Native code writes directly
				// only to a writable, seekable file stream with a valid handle; any other stream
				// falls through to the memory copy below.
				SafeFileHandle handle = FileUtils.GetSafeFileHandle( (FileStream)stream );
				if( handle != null
					&& !( handle.IsInvalid ) ) {
					doc.Save( handle, conformer, out outErr );
					if( outErr != null ) {
						throw PDFException.Create( outErr );
					}
					// Returning here skips the fallback, so the document is written only once.
					return;
				}
			}

			// fallback approach
			NMem outMem = new NMem();
			long outLen = 0;
			try {
				doc.GetData( conformer, null, out outMem, out outLen, out outErr );
				if( outErr != null ) {
					throw PDFException.Create( outErr );
				}
				// A null buffer writes nothing and leaves the stream unchanged.
				if( !( outMem.IsNull ) ) {
					FileUtils.WriteDataToStream( stream, outMem.P, outLen );
				}
			} catch( PDFException ) {
				throw;
			} catch( Exception exc ) {
				throw PDFException.Transcode( exc );
			} finally {
				// Delete runs even when GetData or the write throws, so the native buffer is freed
				// on every path.
				outMem.Delete();
			}
		}

		/// <summary>
		/// The path is also passed as the type argument, so ExporterFactory picks the exporter from
		/// it. FileMode.Create truncates an existing file, and errors arrive through outErr rather
		/// than as exceptions.
		/// </summary>
		public static void SaveWithExporter( Doc theDoc, NDoc doc, NSaveOptions saveOptions, string path, out string outErr ) {
			using( FileStream outStream = new FileStream(
				path,
				FileMode.Create,
				FileAccess.ReadWrite
				)
			) {
				SaveWithExporter( theDoc, doc, saveOptions, outStream, path, out outErr, null ); // dispose of exporter here
			}
		}

		/// <summary>
		/// A caller-supplied exporter replaces the factory's choice, and the inner overload
		/// disposes it when the save ends.
		/// </summary>
		public static void SaveWithExporter( Doc theDoc, NDoc doc, NSaveOptions saveOptions, WebAlvetor.MineVio11.Exporters.IExporter exporter, string path, out string outErr ) {
			// use defined file stream
			using( FileStream outStream = new FileStream(
				path,
				FileMode.Create,
				FileAccess.ReadWrite
				)
			) {
				SaveWithExporter( theDoc, doc, saveOptions, outStream, path, out outErr, exporter );
			}
		}

		/// <summary>
		/// Bit flags sent to ObjectUtils.EnumerateContent as a plain int. They are set from the
		/// exporter's RenderingFlags.
		/// </summary>
		[Flags]
		private enum CreateFlags : int {
			TransferPageData = 1,
		}

		/// <summary>
		/// Errors never escape this method: native setup and content failures are left in outErr
		/// and the method returns, and any exception is caught and its message stored. The
		/// exporter, whether passed in or made by the factory, is disposed in the finally block, so
		/// callers must not reuse it. EndDoc is called only when every page enumerated without
		/// error.
		/// </summary>
		public static void SaveWithExporter( Doc theDoc, NDoc doc, NSaveOptions saveOptions, Stream stream, string type, out string outErr, IExporter userExporter = null ) {
			// exporters take Doc
			ReincarnatedDoc reDoc = null;
			// setup
			NRect outRect = new NRect();
			NRender pageRender = new NRender();
			// setup - exporter
			IExporter exporter = userExporter;
			try {
				// exporters take Doc
				if( theDoc == null ) {
					// Copies the native doc into a managed wrapper and attaches the caller's save
					// options, so the exporter sees them through theDoc.SaveOptions; the wrapper
					// is disposed at the end.
					reDoc = new ReincarnatedDoc();
					reDoc.Reincarnate( doc );
					reDoc.SaveOptions.mOptions = saveOptions;
					theDoc = reDoc;
				}

				// get a Render, parse content
				pageRender = doc.CreatePageRender( out outErr );
				if( outErr != null ) {
					// Early returns still run the finally block, which deletes pageRender and
					// disposes the exporter.
					return; // setup
				}
				if( pageRender.IsNull ) {
					outErr = "Failed to create page render.";
					return; // setup
				}

				// get an exporter
				if( exporter == null ) {
					// Reached only when no exporter was supplied; the factory chooses one from
					// type and saveOptions.
					exporter = ExporterFactory.MakeExporter( type, saveOptions );
				}

				// need to force frequent GC to free blank blueprint pages?
				bool do32BitGC = doc.GetInfoInt( 0, "DisableGC" ) == 0;
				// Collection runs unless the document's DisableGC info is non-zero. Draining
				// pending finalizers here happens once, before the exporter starts.
				if( do32BitGC ) {
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}

				// render setup
				NRenderOpts ro = pageRender.Options;
				// notify exporter to start
				exporter.StartDoc( theDoc, stream );
				// Text layout is switched on once, before the page loop, so it applies to every
				// page when the exporter asks for page layout.
				if( ( exporter.RenderingFlags & ExporterFlags.RequiresPageLayout ) != 0 ) {
					ro.TextLayout = true;
				}
				// export - transfer page?
				CreateFlags flags = 0;
				if( ( exporter.RenderingFlags & ExporterFlags.TransferPageData ) != 0 ) {
					flags |= CreateFlags.TransferPageData;
				}
				NSoup soup = doc.Soup; // don't need to dispose

				// One NRect is reused for every page's media box and deleted once in the finally
				// block.
				outRect = NRect.New();
				// Pages are numbered from 1 to PageCount inclusive, and GetPageByNumber maps each
				// number to a soup index.
				for( int i = 1, n = doc.PageCount; i <= n; i++ ) {
					NIndirectObject iObject = new NIndirectObject();
					try {
						// GetObject is called with throwException false, so a bad index gives a
						// null object and the page is skipped rather than failing the export.
						// Objects that are not pages, or that have no media box, are skipped too.
						iObject = GetObject( soup, doc.GetPageByNumber( i ), false, null );
						if( ( !( iObject.IsNull ) )
							&& iObject.Type == ObjectType.Page
							&& iObject.get_MediaBox( outRect )
							) {
							// The page's own media box becomes the render crop box, so each page
							// is enumerated with its own bounds.
							ro.SetCropBox( outRect );
							if( do32BitGC ) {
								// Collect here; migrates thread; otherwise crash
								GC.Collect();
							}
							outErr = ObjectUtils.EnumerateContent( iObject, exporter, pageRender, (int)flags );
							if( outErr != null ) {
								// Stops at the first page error: EndDoc is skipped and the message
								// stays in outErr.
								return; // export
							}
						}
					} finally {
						// Each page object is deleted in its own iteration, including when the
						// loop returns or throws.
						if( !( iObject.IsNull ) ) {
							iObject.Delete();
						}
					}
				}

				// notify exporter to end
				exporter.EndDoc();
			} catch( Exception exc ) {
				// Every exception is reduced to its message; the exception type and stack are not
				// kept.
				outErr = exc.Message;
			} finally {
				if( !( pageRender.IsNull ) ) {
					pageRender.Delete();
				}
				if( exporter != null ) {
					exporter.Dispose();
				}
				if( !( outRect.IsNull ) ) {
					outRect.Delete();
				}

				if( reDoc != null ) {
					reDoc.Dispose();
				}
			}
		}

		/// <summary>
		/// The returned NMem is not freed here; the caller owns it and must delete it. Errors throw
		/// instead of returning a null buffer.
		/// </summary>
		public static NMem GetData( NDoc doc, ManagedResourceManager.InvokeDelegate conformer, int[] remapIdList, out long outLen ) {
			string outErr = null;
			try {
				NMem result;
				doc.GetData( conformer, remapIdList, out result, out outLen, out outErr );
				if( outErr == null ) {
					return result;
				}
			} catch( PDFException ) {
				throw;
			} catch( Exception exc ) {
				throw PDFException.Transcode( exc );
			}
			// Reached only when outErr was set.
			throw PDFException.Create( outErr );
		}
		public static byte[] GetData( NDoc doc, ManagedResourceManager.InvokeDelegate conformer ) {
			string outErr = null;
			NMem outMem = new NMem();
			long outLen = 0;
			try {
				doc.GetData( conformer, null, out outMem, out outLen, out outErr );
				if( outErr != null ) {
					throw PDFException.Create( outErr );
				}
				// The length is checked against the CLR array limit before the int cast, so a huge
				// length throws instead of wrapping. A negative length, for example -1, gives len
				// 0 and an empty array.
				if( Utilities.ExceedsClrLimit( outLen ) ) {
					throw PDFException.Create( "Data is too large." );
				}
				int len = (int)( ( outLen > 0 ) ? outLen : 0 );
				byte[] result = new byte[len];
				if( !( outMem.IsNull ) ) {
					SafeUtils.Marshal_Copy( outMem.P, result, 0, len );
				}
				return result;
			} catch( PDFException ) {
				throw;
			} catch( Exception exc ) {
				throw PDFException.Transcode( exc );
			} finally {
				outMem.Delete();
			}
		}

		/// <summary>
		/// Passes s through the native text conversion for object id with remapId, and hex, noBreak
		/// and noRandom go through unchanged. s must be non-null because s.Length is read. The
		/// native buffer is copied into a new array and then deleted in the finally block.
		/// </summary>
		public static byte[] ConvertTextToData( NDoc doc, int id, int remapId, string s, bool hex, bool noBreak, bool noRandom ) {
			string outErr = null;
			NMem outData;
			int outLen = 0;
			// via string
			doc.ConvertTextToData( id, remapId, s, s.Length, hex, noBreak, noRandom, out outData, out outLen, out outErr );
			if( outErr != null ) {
				throw PDFException.Create( outErr );
			}
			// A non-positive length yields an empty array.
			if( outLen <= 0 ) {
				outLen = 0;
			}

			try {
				byte[] result = new byte[outLen];
				if( !( outData.IsNull ) ) {
					SafeUtils.Marshal_Copy( outData.P, result, 0, outLen );
				}
				return result;
			} catch( PDFException ) {
				throw;
			} catch( Exception exc ) {
				throw PDFException.Transcode( exc );
			} finally {
				outData.Delete();
			}
		}

		/// <summary>
		/// Works like the string overload but sends raw bytes through ConvertATextToData.
		/// </summary>
		public static byte[] ConvertTextToData( NDoc doc, int id, int remapId, byte[] s, bool hex, bool noBreak, bool noRandom ) {
			string outErr = null;
			NMem outData;
			int outLen = 0;
			// via byte array
			doc.ConvertATextToData( id, remapId, s, s.Length, hex, noBreak, noRandom, out outData, out outLen, out outErr );
			if( outErr != null ) {
				throw PDFException.Create( outErr );
			}
			if( outLen <= 0 ) {
				outLen = 0;
			}

			try {
				byte[] result = new byte[outLen];
				if( !( outData.IsNull ) ) {
					SafeUtils.Marshal_Copy( outData.P, result, 0, outLen );
				}
				return result;
			} catch( PDFException ) {
				throw;
			} catch( Exception exc ) {
				throw PDFException.Transcode( exc );
			} finally {
				outData.Delete();
			}
		}

		#endregion

		// ============================================================
		#region AddImage

		public static void ReadSVGDoc( WebAlvetor.MineVio11.Doc doc, string path, string defaultRect, bool shrinkToFit, string defaultFont, double? defaultDpi ) {
			// SVG options are overridden only for non-null arguments, so a null keeps the SVGDoc
			// default. DrawInvisible always follows the document's SVGDrawInvisible info, and any
			// non-zero value turns it on.
			try {
				// create the SVG doc
				SVGDoc svgDoc = new SVGDoc( path );

				// invisible objects
				svgDoc.SVGOptions.DrawInvisible = doc.GetInfoInt( 0, "SVGDrawInvisible" ) != 0;

				// set up the options
				if( defaultRect != null ) {
					svgDoc.SVGOptions.DefaultDocumentRect.String = defaultRect;
				}
				svgDoc.SVGOptions.ShrinkToFit = shrinkToFit;
				if( defaultFont != null ) {
					svgDoc.SVGOptions.DefaultFont = defaultFont;
				}
				if( defaultDpi != null ) {
					svgDoc.SVGOptions.DefaultDpi = defaultDpi.Value;
				}

				// convert to PDF
				svgDoc.ToPDF( doc );
			} catch( PDFException ) {
				throw;
			} catch( Exception exc ) {
				throw PDFException.Transcode( exc );
			}
		}

		/// <summary>
		/// The overloads without skipRevisions read with zero revisions skipped.
		/// </summary>
		public static string ReadPDFDoc( NDoc doc, byte[] data, string password, bool extraCheck ) {
			return ReadPDFDoc( doc, data, password, extraCheck, 0 );
		}
		public static string ReadPDFDoc( NDoc doc, MemStream stream, bool adopt, string password, bool extraCheck ) {
			return ReadPDFDoc( doc, stream, adopt, password, extraCheck, 0 );
		}
		/// <summary>
		/// Native code receives skipRevisions + 1, so the default 0 is sent as 1. Errors are
		/// returned as a string, not thrown, and a null array is passed with length 0.
		/// </summary>
		public static string ReadPDFDoc( NDoc doc, byte[] data, string password, bool extraCheck, int skipRevisions ) {
			string outErr = null;
			int flags = extraCheck ? 1 : 0; // extra checks
			doc.ReadData(
				data,
				( data != null ) ? data.Length : 0,
				password,
				flags,
				skipRevisions + 1,
				null, // conformer
				out outErr
			);
			return outErr;
		}
		/// <summary>
		/// Flag bit 1 asks for extra checks, and bit 2 hands ownership of the stream's buffer to
		/// native code. Reading starts at stream.Position and covers stream.Length.
		/// </summary>
		public static string ReadPDFDoc( NDoc doc, MemStream stream, bool adopt, string password, bool extraCheck, int skipRevisions ) {
			string outErr = null;
			// data
			int flags = extraCheck ? 1 : 0; // extra checks
			if( adopt ) {
				flags |= 2; // take ownership
			}
			IntPtr p = stream.P;
			try {
				doc.ReadDataAdopt(
					ref p,
					stream.Position, stream.Length,
					password,
					flags,
					skipRevisions + 1,
					null, // conformer
					out outErr
				);
				// Keeps stream reachable until the native call, which works on its raw pointer,
				// has finished.
				GC.KeepAlive( stream );
			} finally {
				// The pointer is passed by ref. Whatever value native code leaves in it is stored
				// back into the stream, even if the call throws, so the stream's pointer matches
				// native ownership after an adopt.
				stream.P = p;
			}
			return outErr;
		}

		#endregion

		// ============================================================
		#region HTML Conversion

		public static int AddPoly( NDoc doc, string points, bool filled ) {
			// A null points string sends a null array with length 0; the native call's int result
			// is returned unchanged.
			double[] poly = points == null
				? null
				: Utilities.StringParamToDoubleArray( points );
			return doc.AddPolyDoubleArray(
				poly,
				0,
				( poly != null ) ? poly.Length : 0,
				filled
			);
		}

		#endregion

		// ============================================================
		#region Batch Viewer

		public static void RemapPages( NDoc doc, string pages ) {
			// A null pages string sends a null array with length 0, and the list replaces the
			// existing page order.
			int[] ids = pages == null
				? null
				: Utilities.StringParamToIntArray( pages );
			doc.RemapPagesIntArray(
				ids,
				0,
				( ids != null ) ? ids.Length : 0,
				false // don't append
			);
		}

		#endregion

		// ============================================================
		#region Transparency Groups

		/// <summary>
		/// Set the transparency ID's group to DeviceRGB with minimal changes.
		/// </summary>
		/// <param name="id">The page or form field.</param>
		public static void SetTransparencyGroupToDeviceRGB( NDoc doc, int id ) {
			// is there a transparency group?
			string g = doc.GetInfo( id, "/Group*/S*:Name" );
			// Only a group whose subtype is Transparency is kept and adjusted; any other group is
			// rebuilt below.
			if( g == "Transparency" ) {
				// is it direct or indirect?
				int gRef = doc.GetInfoInt( id, "/Group:Ref" );
				// A zero Ref means the group dictionary sits inline in the object, so it can be
				// edited in place. Otherwise the group is an indirect object that other objects
				// may share. When its colour space differs, the whole dictionary (the "*" query)
				// is copied into this object as a direct /Group, and only that copy is changed.
				if( gRef == 0 ) {
					// direct - set the colour space
					doc.SetInfo( id, "/Group*/CS:Name", "DeviceRGB" );
				} else {
					// is it DeviceRGB?
					string schRef = doc.GetInfo( gRef, "/CS*:Name" );
					if( schRef != "DeviceRGB" ) {
						// copy and modify
						schRef = doc.GetInfo( gRef, "*" );
						doc.SetInfo( id, "/Group", schRef );
						doc.SetInfo( id, "/Group*/CS:Name", "DeviceRGB" );
					}
				}
			} else {
				// set directly
				doc.SetInfo( id, "/Group:Del", "" );
				doc.SetInfo( id, "/Group*/Type:Name", "Group" );
				doc.SetInfo( id, "/Group*/S:Name", "Transparency" );
				doc.SetInfo( id, "/Group*/CS:Name", "DeviceRGB" );
			}
		}

		#endregion

		// ============================================================
		#region Form Date/Time

		public static void SetFormDateTimeFormat( NDoc doc, IFormatProvider provider ) {
			string outErr = null;
			string keyStr;
			IntPtr key;
			// The document holds one resource key for the format provider, handled through
			// ManageResourceKeyPtr: Create returns a key string, Get reads it and Remove drops it.
			// The key text is parsed as an address and used to store or release the provider in
			// ManagedResourceManager. With a null provider, the key is read and the provider
			// released before the key is removed.
			if( provider == null ) {
				// unregister and release
				keyStr = doc.InvokeMethod(
					XMethod.ManageResourceKeyPtr,
					0,
					(int)ManageOperation.Get,
					null,
					out outErr
				);
				if( outErr != null ) {
					throw PDFException.Create( outErr );
				}
				// An unparsable key string throws before anything is released or stored.
				if( !Utilities.ParseAddress( keyStr, 0, keyStr.Length, out key ) ) {
					throw PDFException.Create( "Failed to parse address." );
				}
				ManagedResourceManager.Instance.InvokeDelete( ResourceType.FormatProvider, key ); // release the old one through resource manager
				keyStr = doc.InvokeMethod(
					XMethod.ManageResourceKeyPtr,
					0,
					(int)ManageOperation.Remove,
					null,
					out outErr
				);
				if( outErr != null ) {
					throw PDFException.Create( outErr );
				}
			} else {
				// register
				keyStr = doc.InvokeMethod(
					XMethod.ManageResourceKeyPtr,
					0,
					(int)ManageOperation.Create,
					null,
					out outErr
				);
				if( outErr != null ) {
					throw PDFException.Create( outErr );
				}
				if( !Utilities.ParseAddress( keyStr, 0, keyStr.Length, out key ) ) {
					throw PDFException.Create( "Failed to parse address." );
				}
				ManagedResourceManager.Instance.SetResource( ResourceType.FormatProvider, key, provider ); // add the new one through resource manager
			}
		}

		#endregion

		// ============================================================
		#region XPS Conversion

		public static void PrintToXps( NDoc doc, int timeout, string inputFile, string outputFile, string printerName, string password, bool enableMacros ) {
			// The short form uses no flags, the default application name, an empty app pointer and
			// doc number -1. The native result string is discarded, and errors throw.
			string outErr = null;
			PrintToXps(
				doc,
				0, // flags
				timeout,
				inputFile,
				outputFile,
				printerName,
				"", // application name - use default
				password,
				"", // no registered app ptr
				-1, // no registered doc number
				enableMacros,
				out outErr
			);
			if( outErr != null ) {
				throw PDFException.Create( outErr );
			}
		}

		public const string FieldUniquenessToken = "_page";

		public const int DocumentTypeTestLength = 100000;

		public const string MSXpsDocWriter = "Microsoft XPS Document Writer";
		/// <summary>
		/// Builds one pipe-separated argument:
		/// timeout|input|output|printer|application|password|appPtr|docNum|macros. Because '|' is
		/// the separator, it is rejected in the paths and in the printer and application names,
		/// while the password is escaped instead. inputFile, outputFile, printerName and
		/// application must be non-null, since IndexOf is called on each.
		/// </summary>
		public static string PrintToXps( NDoc doc, int flags, int timeout, string inputFile, string outputFile, string printerName, string application, string password, string appPtr, int docNum, bool enableMacros, out string outErr ) {
			if( inputFile.IndexOf( '|' ) >= 0
				|| outputFile.IndexOf( '|' ) >= 0
				) {
				throw PDFException.Create( "Invalid file path." );
			}
			if( printerName.IndexOf( '|' ) >= 0 ) {
				throw PDFException.Create( "Invalid printer name." );
			}
			if( application.IndexOf( '|' ) >= 0 ) {
				throw PDFException.Create( "Invalid application name." );
			}

			// build info
			StringBuilder info = new StringBuilder();
			// Numbers use invariant formatting so the argument text does not change with the
			// thread culture.
			info.Append( timeout.ToString( NumberFormatInfo.InvariantInfo ) );
			info.Append( "|" ).Append( inputFile );
			info.Append( "|" ).Append( outputFile );
			info.Append( "|" ).Append( printerName );
			info.Append( "|" ).Append( application );
			// V9 Compat - AppPwd: don't raise exception on null password
			info.Append( "|" );
			if( !( String.IsNullOrEmpty( password ) ) ) {
				// Backslashes are doubled before pipes are escaped, so the backslash added for a
				// pipe is not doubled itself; for example a|b\c becomes a\|b\\c. A null or empty
				// password leaves the field empty.
				info.Append(
					password
					.Replace( "\\", "\\\\" )
					.Replace( "|", "\\|" )
				);
			}
			info.Append( "|" ).Append( appPtr );
			info.Append( "|" ).Append( docNum.ToString( NumberFormatInfo.InvariantInfo ) );
			info.Append( enableMacros ? "|1" : "|0" );

			// priming info complete
			return doc.InvokeMethod(
				XMethod.PrintToXps,
				0, // no id
				flags,
				info.ToString(),
				out outErr
			);
		}

		/// <summary>
		/// The app string goes to the static native method as it is, and a native error throws.
		/// </summary>
		public static void CloseXpsPrintApp( string app ) {
			string outErr = null;
			NDoc.InvokeStaticMethod(
				XMethod.CloseXpsApp,
				0, // no ID
				0, // no flags
				app,
				out outErr
			);
			if( outErr != null ) {
				throw PDFException.Create( outErr );
			}
		}

		#endregion

		// ============================================================
		#region Soup

		public static NIndirectObject GetObject( NSoup soup, int index, bool throwException, ManagedResourceManager.InvokeDelegate validator ) {
			// Negative indices are rejected before the soup lookup. With throwException false,
			// both this case and a soup miss (IsMinusOne) return a default NIndirectObject, which
			// callers such as SaveWithExporter test with IsNull.
			if( index < 0 ) {
				if( throwException ) {
					throw new ArgumentOutOfRangeException( "index" );
				}
				return new NIndirectObject();
			}
			NIndirectObject obj = soup[index, validator];
			if( obj.IsMinusOne ) {
				if( throwException ) {
					throw new ArgumentOutOfRangeException( "index" );
				}
				return new NIndirectObject();
			}
			return obj;
		}
		/// <summary>
		/// Same guards as GetObject, with streamOnly, types and typeCount passed through to the
		/// soup's typed lookup.
		/// </summary>
		public static NIndirectObject GetObjectOfType( NSoup soup, int index, bool throwException, bool streamOnly, ObjectType[] types, int typeCount ) {
			if( index < 0 ) {
				if( throwException ) {
					throw new ArgumentOutOfRangeException( "index" );
				}
				return new NIndirectObject();
			}
			NIndirectObject obj = soup.GetOfType( index, streamOnly, types, typeCount );
			if( obj.IsMinusOne ) {
				if( throwException ) {
					throw new ArgumentOutOfRangeException( "index" );
				}
				return new NIndirectObject();
			}
			return obj;
		}
		public static NIndirectObject GetTrailer( NSoup soup, ManagedResourceManager.InvokeDelegate validator ) {
			// The trailer is fetched with index -1, an index GetObject itself refuses.
			NIndirectObject obj = soup[-1, validator];
			return ( !( obj.IsMinusOne ) )
				? obj
				: new NIndirectObject()
			;
		}

		// NAtom isn't supposed to know about soups, so reference resolution lives here
		public static NIndirectObject ResolveObject( NSoup soup, ref NAtom atom, out NAtom outRefAtom ) {
			// reference atom
			NAtom referenceAtom = new NAtom();
			// Follows a chain of Ref atoms until it reaches a non-reference atom. It returns the
			// object holding that atom, puts the resolved atom in atom, and returns the last
			// reference atom followed through outRefAtom.
			NIndirectObject result = new NIndirectObject();
			// follow indirection
			AtomType type = atom.Type;
			// For a non-Ref atom, nothing is resolved: atom is left unchanged and both the result
			// and outRefAtom are default.
			if( type == AtomType.Ref ) {
				bool throwTheOne = false;
				bool unlock = false;
				try {
					// The loop allows at most 12 steps, i from 0 to 11, before giving up, which
					// stops reference cycles. Each step deletes the previous result and then
					// resolves the current ref id.
					for( int i = 0; ; i++ ) {
						int iDref = atom.get_PropInt32( AtomMethod.RefID, 0 );
						// shouldn't really happen
						if( !( result.IsNull ) ) {
							result.Delete();
							result = new NIndirectObject();
						}
						// resolve
						result = XUtils.GetObject( soup, iDref, false, null );
						// release the old atom - it's a copy
						if( unlock
							&& !( referenceAtom.IsNull )
							) {
							// The caller's atom is stored at step 0 and never deleted here. unlock
							// only becomes true from step 1, so only atoms taken from resolved
							// objects are deleted.
							referenceAtom.Delete();
						}
						// store; delete later
						referenceAtom = atom;
						atom = new NAtom();
						// for next release
						if( i > 0 ) {
							unlock = true;
						}
						// something there?
						if( !( result.IsNull ) ) {
							// If the lookup found nothing, atom stays default, which sends the
							// loop into the failure branch below.
							atom = result.Atom;
						}
						// something acceptable there?
						if( ( !( atom.IsNull ) )
							&& ( atom.Type != AtomType.Ref )
							) {
							break;
						}
						// On failure, atom and outRefAtom are cleared and a default object is
						// returned. throwTheOne makes the finally block delete the held atom and
						// the result.
						if( ( atom.IsNull )
							|| ( i > 10 )
							) {
							// nothing there, or too deep
							throwTheOne = true;
							atom = new NAtom();
							outRefAtom = new NAtom();
							return new NIndirectObject();
						}
					}
				} catch {
					// An exception triggers the same cleanup and then propagates.
					throwTheOne = true;
					throw;
				} finally {
					if( throwTheOne ) {
						// release the old atom, otherwise it leaks with the raw ptr
						// is it the loop atom?
						if( unlock
							&& !( referenceAtom.IsNull )
							) {
							referenceAtom.Delete();
						}
						// release the dict
						if( !( result.IsNull ) ) {
							result.Delete();
						}
					}
				}
			}
			// On success or non-Ref input, ownership of result and outRefAtom passes to the
			// caller.
			outRefAtom = referenceAtom;
			return result;
		}

		#endregion

		// ============================================================
		#region SetupBasic

		public static IntPtr GetUnderlyingStreamData( NDoc doc, long offset, int length ) {
			// Returns a raw pointer into the document's underlying data at offset, with no copy
			// made. IntPtr.Zero is returned for negative arguments, for missing data, or for a
			// range past the end.
			if( ( offset < 0 )
				|| ( length < 0 )
				) {
				return IntPtr.Zero;
			}
			IntPtr data = IntPtr.Zero;
			ulong dataLen = 0;
			doc.GetUnderlyingStreamData( out data, out dataLen );
			if( data == IntPtr.Zero ) {
				return IntPtr.Zero;
			}
			// bounds check
			if( ( (ulong)( offset + length ) ) > dataLen ) {
				return IntPtr.Zero;
			}
			return StaticMath.Offset( data, offset );
		}

		#endregion

		// ============================================================
		#region Html-to-XPS Exceptions

		public static Exception NewInvalidHtmlEngineException() {
			return PDFException.Create( "Invalid HTML engine." );
		}

		#endregion

		// ============================================================
		#region TaskGardenUtils

		public static string GetTaskCollectiveExceptionMessage( string messagePrefix, string processTerminationMessage, CollectiveException exc, out Exception outExc ) {
			// Joins the distinct inner messages with "; " after messagePrefix, keeping the order
			// in which they were first seen; inner messages A, B, A give prefix + "A; B". A
			// RemoteProcessTerminatedException gets processTerminationMessage appended before
			// duplicates are checked. outExc ends as the last inner exception, or as exc itself if
			// there are none.
			StringBuilder messageBuilder = new StringBuilder( messagePrefix );
			// remove duplicate exceptions
			Dictionary<string, bool> existingMessages = new Dictionary<string, bool>();
			outExc = exc;
			foreach( Exception excInner in exc.Exceptions ) {
				// build message
				outExc = excInner;
				string message;
				if( processTerminationMessage != null
					&& excInner is RemoteProcessTerminatedException
					) {
					message = excInner.Message + processTerminationMessage;
				} else {
					message = excInner.Message;
				}
				// add
				int count = existingMessages.Count;
				existingMessages[message] = true;
				if( existingMessages.Count > count ) {
					// it's a new message
					if( count > 0 ) {
						messageBuilder.Append( "; " );
					}
					messageBuilder.Append( message );
				}
			}
			return messageBuilder.ToString();
		}

		/// <summary>
		/// A TargetInvocationException with an inner exception is unwrapped: the inner message is
		/// used, outExc points at the inner exception, and genericMessage is ignored. Otherwise
		/// genericMessage, when given, sits between the prefix and exc.Message.
		/// </summary>
		public static string GetTaskExceptionMessage( string messagePrefix, string genericMessage, Exception exc, out Exception outExc ) {
			// raised directly
			outExc = exc;
			// reflection TargetInvocationException intercepted?
			if( ( exc is System.Reflection.TargetInvocationException )
				&& ( exc.InnerException != null )
				) {
				outExc = exc.InnerException;
				return ( messagePrefix + exc.InnerException.Message );
			}
			if( genericMessage != null ) {
				return ( messagePrefix + genericMessage + exc.Message );
			}
			return ( messagePrefix + exc.Message );
		}

		#endregion

		// ============================================================
		#region LinkDestinations

		public static int LinkDestinations( NDoc doc, IEnumerable<int> linkIDs, IEnumerable<int> destIDs, bool linkPages ) {
			// Builds space-separated link ids, then ';' and the destination ids, so links 3,5 and
			// dests 7,9 give "3 5;7 9". When destIDs is the same object as linkIDs (a reference
			// comparison), only "3 5" is sent. linkPages sets flag 1, and the native reply is
			// parsed as the int result.
			StringBuilder sbParam = new StringBuilder();
			bool separator = false;
			// ids
			foreach( int linkID in linkIDs ) {
				if( separator ) {
					sbParam.Append( ' ' );
				}
				sbParam.Append( linkID.ToString( NumberFormatInfo.InvariantInfo ) );
				separator = true;
			}
			// only needs destIDs if they're not the same
			if( destIDs != linkIDs ) {
				separator = false;
				sbParam.Append( ';' );
				foreach( int destID in destIDs ) {
					if( separator ) {
						sbParam.Append( ' ' );
					}
					sbParam.Append( destID.ToString( NumberFormatInfo.InvariantInfo ) );
					separator = true;
				}
			}
			// call native method
			string err = null;
			string resultStr = doc.InvokeMethod(
				XMethod.LinkDests,
				0,
				( linkPages ? 1 : 0 ),
				sbParam.ToString(),
				out err
			);
			if( err != null ) {
				throw PDFException.Create( err );
			}
			// return
			int result;
			Utilities.TryParseInt32( resultStr, out result );
			return result;
		}

		#endregion

		// ============================================================
		#region RenderSave

		private static void RenderSave( NDoc doc, string path, OperationCallbackDelegate prepare ) {
			// DemandWrite takes path by ref, so the save uses the path as it stands after that
			// call.
			XPath.DemandWrite( ref path );
			string resultStr = null;
			doc.RenderSave( path, prepare, out resultStr );
			if( resultStr != null ) {
				throw PDFException.Create( resultStr );
			}
		}
		/// <summary>
		/// In append mode, PrepareAlways is the callback: at phase 0, with non-null parameters, it
		/// writes 1 into the native parameters to report that the file changed. Outside append mode
		/// no callback is passed.
		/// </summary>
		public static void RenderSave( NDoc doc, string path ) {
			RenderSave( doc, path, ( !doc.SaveAppend )
				? null
				: XUtils.RenderPreparer.PrepareAlwaysMethod
			);
		}

		public static void RenderSave( NDoc doc, string name, System.IO.Stream stream ) {
			try {
				string outErr = null;
				int outDataLen = 0;
				IntPtr outData = IntPtr.Zero;
				NMem outState = new NMem();

				// must be writable
				if( !( stream.CanWrite ) ) {
					throw new NotSupportedException(
						"RenderSave: Stream must be writable."
					);
				}

				// initial data
				byte[] initialData = null;
				int initialDataLen = 0;
				// Append mode reads the stream's current contents from position 0 and passes them
				// as initial data, which needs a seekable stream. Otherwise the render starts with
				// no initial data.
				if( doc.SaveAppend ) {
					// must be seekable
					if( !( stream.CanSeek ) ) {
						throw new NotSupportedException(
							"RenderSave with SaveAppend: Stream must be seekable."
						);
					}
					// load initial data
					stream.Seek( 0, SeekOrigin.Begin );
					initialData = FileUtils.ReadDataFromStream( stream );
					initialDataLen = initialData.Length;
				}

				// save
				IntPtr outDataState = IntPtr.Zero;
				IntPtr noData = IntPtr.Zero;
				int noDataLen = 0;
				try {
					doc.RenderGetData(
						name,
						initialData,
						initialDataLen,
						out noData,
						out noDataLen,
						out outDataState, // we'll free this
						out outErr
					);
					if( outErr != null ) {
						throw PDFException.Create( outErr );
					}
					// output
					if( noData != IntPtr.Zero ) {
						if( doc.SaveAppend ) {
							stream.Seek( 0, SeekOrigin.Begin );
						}
						FileUtils.WriteDataToStream( stream, noData, noDataLen );
					}
				} finally {
					// The state pointer is freed in every case, and only after noData has been
					// written out.
					NDoc.RenderFreeData( outDataState );
				}
			} catch( PDFException ) {
				throw;
			} catch( Exception exc ) {
				throw PDFException.Transcode( exc );
			}
		}

		/// <summary>
		/// Returns the rendered output as a new array, with no initial data. A non-positive length
		/// gives an empty array, and the state pointer is freed after the copy.
		/// </summary>
		public static byte[] RenderGetData( NDoc doc, string name ) {
			string outErr = null;
			// initial save
			IntPtr outData = IntPtr.Zero;
			int outDataLen = 0;
			// dispose later
			IntPtr outDataState = IntPtr.Zero;

			try {
				// save
				byte[] dummyArray = null;
				doc.RenderGetData(
					name,
					dummyArray,
					0,
					out outData,
					out outDataLen,
					out outDataState, // we'll free this
					out outErr
				);
				if( outErr != null ) {
					throw PDFException.Create( outErr );
				}
				if( outDataLen <= 0 ) {
					outDataLen = 0;
				}

				// get final output
				byte[] result = new byte[outDataLen];
				if( outData != IntPtr.Zero ) {
					SafeUtils.Marshal_Copy( outData, result, 0, outDataLen );
				}
				return result;
			} catch( PDFException ) {
				throw;
			} catch( Exception exc ) {
				throw PDFException.Transcode( exc );
			} finally {
				NDoc.RenderFreeData( outDataState );
			}
		}

		#endregion

		// ============================================================
		#region Render fast path

		internal static void RenderUpdatePalette( System.Drawing.Bitmap bitmap ) {
			// 1BPP => greyscale palette
			if( bitmap.PixelFormat == PixelFormat.Format1bppIndexed ) {
				// Only 1bpp bitmaps are changed. For the two entries of a 1bpp palette, numEntries
				// - 1 is 1 and max is 1, so entry 0 gets 1*255/1 = 255 (white) and entry 1 gets 0
				// (black).
				ColorPalette palette = bitmap.Palette;
				int numEntries = palette.Entries.Length;
				int max = ( numEntries - 1 ) + ( ( numEntries - 1 ) / 2 );
				for( int i = 0; i < numEntries; i++ ) {
					int colV = ( max - ( i ) ) * 255 / ( numEntries - 1 );
					palette.Entries[i] = System.Drawing.Color.FromArgb(
						colV,
						colV,
						colV
					);
				}
				// Bitmap.Palette returns a copy, so the edited palette must be assigned back
				// before it takes effect.
				bitmap.Palette = palette;
			}
		}

		/// <summary>
		/// Renders the current page into a new GDI+ bitmap that the caller owns and must dispose.
		/// Sizes convert points to pixels with rounding: 612 by 792 points at 150 dpi give 1275 by
		/// 1650.
		/// </summary>
		public static System.Drawing.Bitmap RenderGetBitmap( NDoc doc ) {
			// get the output bitmap size
			NRenderOpts renderOpts = doc.RenderOpts;
			double dpiX = renderOpts.DotsPerInchX;
			double dpiY = renderOpts.DotsPerInchY;
			NRect.D rect = new NRect.D( doc.Rect );
			int w = (int)( ( rect.Width * dpiX / 72.0 ) + 0.5 );
			int h = (int)( ( rect.Height * dpiY / 72.0 ) + 0.5 );
			// account for rotation
			int doRotate = doc.GetInfoInt( doc.Page, "Rotate" );
			// A Rotate of 90 or 270, or their negatives, swaps width and height, but only when
			// AutoRotate is on; for example 270 % 180 = 90.
			if( ( Math.Abs( doRotate % 180 ) == 90 ) && renderOpts.AutoRotate ) {
				int temp = w;
				w = h;
				h = temp;
			}
			// return
			string result = null;
			Bitmap bitmap = null;
			// drawing stuff
			string csName = renderOpts.ColorSpaceString;
			int bpc = renderOpts.BitsPerChannel;
			// The bitmap stays 1bpp only when the render is 1-bit Gray.
			PixelFormat pixelFormat = PixelFormat.Format1bppIndexed;
			try {
				BitmapData data = null;
				try {
					// 1-bit gray renders directly; everything else renders as 8-bit RGB
					if( ( bpc != 1 )
						|| ( ( String.Compare(
							csName,
							XRendering.ColorSpaceType.Gray.ToString(),
							StringComparison.OrdinalIgnoreCase
						) != 0
						) )
					) {
						// Any other setting is switched to 8-bit RGB for this render only, and
						// SaveAlpha picks 32bpp ARGB over 24bpp RGB.
						renderOpts.ColorSpaceString = XRendering.ColorSpaceType.Rgb.ToString();
						renderOpts.BitsPerChannel = 8;
						pixelFormat = renderOpts.SaveAlpha
							? PixelFormat.Format32bppArgb
							: PixelFormat.Format24bppRgb
						;
					}
					// ensure Antialias & SaveAlpha are set before creating bitmap
					renderOpts.ApplyMetadata();
					// create a new literal bitmap
					bitmap = new Bitmap(
						w, h,
						pixelFormat
					);
					// wrap the Bitmap's in-memory bits in a BitmapData
					data = bitmap.LockBits(
						new System.Drawing.Rectangle( 0, 0, w, h ),
						System.Drawing.Imaging.ImageLockMode.WriteOnly,
						pixelFormat
					);
					// render straight into bitmap bits
					doc.RenderGetBitmap(
						(int)( data.PixelFormat ),
						data.Width,
						data.Height,
						data.Stride,
						data.Scan0,
						out result
					);
				} finally {
					if( data != null ) {
						// Unlocking runs even when rendering throws, so the bitmap can still be
						// disposed.
						bitmap.UnlockBits( data );
					}
					// Settings are restored only when they were changed, which is exactly when
					// pixelFormat left 1bpp.
					if( pixelFormat != PixelFormat.Format1bppIndexed ) {
						// restore the original settings
						renderOpts.ColorSpaceString = csName;
						renderOpts.BitsPerChannel = bpc;
					}
				}
				// rendered OK - set the palette
				if( result == null ) {
					// The palette is adjusted only after a successful render.
					RenderUpdatePalette( bitmap );
				}
			} catch( Exception exc ) {
				// On any exception the partly made bitmap is disposed before the error is
				// rethrown.
				if( bitmap != null ) {
					bitmap.Dispose();
				}
				if( exc is PDFException ) {
					throw;
				} else {
					throw PDFException.Transcode( exc );
				}
			}
			// A native error string, with no exception thrown, also disposes the bitmap and
			// throws.
			if( result != null ) {
				bitmap.Dispose();
				throw PDFException.Create( result );
			}
			// return
			bitmap.SetResolution( (float)dpiX, (float)dpiY );
			return bitmap;
		}

		#endregion

		// ============================================================
		#region Type Sniffing

		public static bool StartsWithPdf( byte[] data ) {
			// The StartsWith checks require the marker at offset 0. The Contains checks accept it
			// anywhere in the array and also require other tokens.
			return Utilities.StartsWith( data, "%PDF-" ) || Utilities.StartsWith( data, "%FDF-" );
		}
		public static bool StartsWithEps( byte[] data ) {
			// EPS is either text starting with "%!PS" or a fixed four-byte binary header, which is
			// checked byte by byte after a length check.
			return Utilities.StartsWith( data, "%!PS" ) || ( ( data.Length >= 4 ) && ( data[0] == 0xC5 ) && ( data[1] == 0xD0 ) && ( data[2] == 0xD3 ) && ( data[3] == 0xC6 ) );
		}
		public static bool StartsWithRtf( byte[] data ) {
			return Utilities.StartsWith( data, "{\\rtf" );
		}
		public static bool StartsWithJpeg( byte[] data ) {
			// JPEG needs the two-byte start marker plus "JFIF" found first at offset 6 within the
			// first 20 bytes.
			return Utilities.StartsWith( data, "\xFF\xD8" ) && ( Utilities.IndexOf( data, "JFIF", 0, Math.Min( 20, data.Length ) ) == 6 );
		}

		public static bool ContainsPdf( byte[] data ) {
			// Searches the whole array, so the cost grows with the data length. The PDF or FDF
			// marker must appear together with "obj" and "<<".
			return ( ( Utilities.IndexOf( data, "%PDF-" ) >= 0 ) || ( Utilities.IndexOf( data, "%FDF-" ) >= 0 ) ) && ( Utilities.IndexOf( data, "obj" ) >= 0 ) && ( Utilities.IndexOf( data, "<<" ) >= 0 );
		}
		public static bool ContainsEps( byte[] data ) {
			return ( Utilities.IndexOf( data, "%!PS" ) >= 0 ) && ( Utilities.IndexOf( data, "gsave" ) >= 0 ) && ( Utilities.IndexOf( data, "grestore" ) >= 0 );
		}
		public static bool StartsWithPsd( byte[] data ) {
			// Only the first 20 bytes are searched, and a match counts only at index 0.
			return Utilities.IndexOf( data, "8BPS", 0, Math.Min( 20, data.Length ) ) == 0;
		}
		public static bool StartsWithPng( byte[] data ) {
			return Utilities.IndexOf( data, "\x89PNG\r\n\x1A\n", 0, Math.Min( 20, data.Length ) ) == 0;
		}
		public static bool StartsWithTiff( byte[] data ) {
			// Each byte-order test needs more than four bytes, so shorter input returns false
			// before any indexing.
			bool be = ( ( data.Length > 4 ) && ( data[0] == 'I' ) && ( data[1] == 'I' ) ); // 'MM','II'
			bool le = ( ( data.Length > 4 ) && ( data[0] == 'M' ) && ( data[1] == 'M' ) ); // 'MM','II'
			if( be == false && le == false ) {
				return false;
			}
			// The magic number is 16 bits in the file's byte order: for "II", data[2] holds it and
			// data[3] must be zero, and for "MM" the two bytes swap roles.
			if( data[be ? 3 : 2] != 0 ) {
				return false;
			}
			byte marker = data[be ? 2 : 3];
			return ( ( marker == 42 ) || ( marker == 43 ) ); // TIFF 6.0 or BigTIFF
		}

		public static bool ContainsRtf( byte[] data ) {
			return ( Utilities.IndexOf( data, "{\\rtf" ) >= 0 ) && ( Utilities.IndexOf( data, "\\fonttbl" ) >= 0 );
		}

		#endregion

		// ============================================================
		#region String utilities

		public static readonly KeyValuePair<string, LanguageType>[] LanguageAliases = new KeyValuePair<string, LanguageType>[] {
			new KeyValuePair<string,LanguageType>( "Japan1", LanguageType.Japanese ),
			new KeyValuePair<string,LanguageType>( "GB1", LanguageType.ChineseS ),
			new KeyValuePair<string,LanguageType>( "Chinese", LanguageType.ChineseS ),
			new KeyValuePair<string,LanguageType>( "ChineseSimple", LanguageType.ChineseS ),
			new KeyValuePair<string,LanguageType>( "CNS1", LanguageType.ChineseT ),
			new KeyValuePair<string,LanguageType>( "ChineseTraditional", LanguageType.ChineseT ),
			new KeyValuePair<string,LanguageType>( "Korea1", LanguageType.Korean ),
		};

		/// <summary>
		/// Parses name as a LanguageType, with LanguageAliases supplying extra names; for example
		/// "GB1" gives ChineseS.
		/// </summary>
		public static bool LanguageNameToType( string name, ref LanguageType outV ) {
			return Utilities.TryParseEnum( name, LanguageAliases, ref outV );
		}

		public static IEnumerable<LanguageType> StringToLanguages( string s ) {
			// Lazily splits s on commas and yields only the pieces that parse, so
			// "Japan1,xyz,Korea1" yields Japanese then Korean if xyz does not parse. An empty
			// string yields nothing, and a trailing comma ends the loop because i reaches
			// s.Length.
			LanguageType lang = LanguageType.Latin;
			// split into strings
			for( int i = 0; i < s.Length; ) {
				int j = s.IndexOf( ',', i );
				if( XUtils.LanguageNameToType(
					( j >= 0 ) ? s.Substring( i, j - i ) : s.Substring( i ), // j == -1 => end of string
					ref lang
				) ) {
					yield return lang;
				}
				// next
				if( j < 0 ) {
					break;
				}
				i = j + 1;
			}
			yield break;
		}

		#endregion

		// ============================================================
		#region Font/Glyph utilities for Gryphon.FontAnalysis

		[StructLayout( LayoutKind.Auto )]
		[DebuggerDisplay( "Width {Width} Contours {Contours} Points {Points}" )]
		internal struct GlyphMetric {
			/// <summary>
			/// Holds the width, contour count and point count of one glyph, taken from a GlyphInfo
			/// triple.
			/// </summary>
			public GlyphMetric( int w, int c, int p ) {
				Width = w;
				Contours = c;
				Points = p;
			}
			public int Width;
			public int Contours;
			public int Points;
			public bool IsOK() {
				// Used for encoded strings, where a glyph counts only if it has points.
				return ( Points > 0 );
			}
			public bool IsOK( char c ) {
				// Used for single chars: a glyph with no points is acceptable only for white
				// space. A glyph with points must have non-zero width, unless c is one of the
				// listed zero-width characters.
				if( Points == 0 ) {
					// no glyph, must be white space
					return Char.IsWhiteSpace( c );
				}
				// a glyph, not white space
				// is it a zero-width glyph?
				return ( Width != 0
						|| ( c == '\u200B' ) // U+200B	ZWSP — zero-width space
						|| ( c == '\u200C' ) // U+200C	ZWNJ — zero-width non-joiner
						|| ( c == '\u200D' ) // U+200D	ZWJ — zero-width joiner
						|| ( c == '\u2060' ) // U+2060	WJ — word joiner (zero width non-breaking space)
						|| ( c == '\uFEFF' ) // U+FEFF	ZWNBSP — zero-width non-breaking space
				);
			}
		}

		/// <summary>
		/// GlyphInfo is a flat list of triples (width, contours, points), and a leading non-digit
		/// means there is no numeric info, giving an empty array. Example: "500 1 8 0 0 0" gives
		/// two metrics, and trailing numbers short of a full triple are dropped by the integer
		/// division.
		/// </summary>
		internal static GlyphMetric[] GetGlyphMetrics( NDoc doc, int fontID ) {
			// get encoding info
			string fi = doc.GetInfo( fontID, "GlyphInfo" );
			bool byHand = ( ( fi.Length > 0 ) && !( Char.IsNumber( fi[0] ) ) );
			if( byHand ) {
				// no numeric glyph info
				return new GlyphMetric[] { };
			}
			// create metrics
			int[] data = Utilities.StringToIntArray( fi );
			GlyphMetric[] gm = new GlyphMetric[data.Length / 3];
			for( int i = 0; i < gm.Length; i++ ) {
				gm[i] = new GlyphMetric(
					data[( i * 3 )],
					data[( i * 3 ) + 1],
					data[( i * 3 ) + 2]
				);
			}
			return gm;
		}

		internal static int[] GetEmbeddedFontGlyphIDs( NDoc doc, int fontID, string chars ) {
			// The query carries the char count and the chars themselves. null is returned when the
			// reply is not numeric, and CheckGlyphs then skips its pruning.
			string fi = doc.GetInfo( fontID, "EmbeddedFontGlyphIDs " + chars.Length + " " + chars );
			bool byHand = ( ( fi.Length > 0 ) && !( Char.IsNumber( fi[0] ) ) );
			if( byHand ) {
				return null;
			}
			return Utilities.StringToIntArray( fi );
		}

		internal static SortedList<char, char> GetCharToEncoding( NDoc doc, int fontID ) {
			// The reply is (unicode, code) pairs. SortedList.Add throws on a duplicate key, so
			// each unicode must appear only once.
			int[] data = Utilities.StringToIntArray( doc.GetInfo( fontID, "UnicodeToEncoding" ) );
			SortedList<char, char> result = new SortedList<char, char>( data.Length / 2 );
			for( int i = 0; i < data.Length; i += 2 ) {
				result.Add( (char)( data[i] ), (char)( data[i + 1] ) );
			}
			return result;
		}

		internal static SortedList<char, char> GetEncodingToChar( NDoc doc, int fontID ) {
			// The position in the reply is the code, and the value is its unicode char.
			int[] data = Utilities.StringToIntArray( doc.GetInfo( fontID, "EncodingToUnicode" ) );
			SortedList<char, char> result = new SortedList<char, char>( data.Length );
			for( int i = 0; i < data.Length; i++ ) {
				result.Add( (char)i, (char)( data[i] ) );
			}
			return result;
		}

		// NB: may contain sequences
		internal static SortedList<char, string> GetEncodingToString( NDoc doc, int fontID ) {
			// The reply is a series of records: code, length, then that many chars; for example 65
			// 2 102 105 maps 'A' to "fi". One StringBuilder is cleared and reused for each record.
			int[] data = Utilities.StringToIntArray( doc.GetInfo( fontID, "EncodingToString" ) );
			SortedList<char, string> result = new SortedList<char, string>();
			StringBuilder sb = null;
			int i = 0;
			while( i < data.Length ) {
				char k = (char)( data[i++] );
				int l = data[i++];
				if( sb == null ) {
					sb = new StringBuilder( l );
				} else {
					sb.Clear();
					if( sb.Capacity < l ) {
						sb.Capacity = l;
					}
				}
				for( int j = 0; j < l; j++ ) {
					sb.Append( (char)( data[i++] ) );
				}
				result.Add( k, sb.ToString() );
			}
			return result;
		}

		internal static SortedList<char, int> GetFontWidths( NDoc doc, int fontID ) {
			int[] data = Utilities.StringToIntArray( doc.GetInfo( fontID, "AllWidths" ) );
			SortedList<char, int> result = new SortedList<char, int>( data.Length );
			for( int i = 0; i < data.Length; i++ ) {
				// The index is the char, and negative widths are left out.
				if( data[i] >= 0 ) {
					result.Add( (char)i, data[i] );
				}
			}
			return result;
		}

		/// <summary>
		/// Prunes the four maps in place so they keep only entries whose glyphs will actually
		/// render, judged by the font's glyph metrics. Nothing changes when the font has no numeric
		/// glyph info. Nothing changes either for a non-Identity encoding whose glyph IDs cannot be
		/// obtained for every probed char.
		/// </summary>
		internal static void CheckGlyphs( NDoc doc, int id, IDictionary<char, char> encodingToChar, IDictionary<char, string> encodingToString, IDictionary<char, char> charToEncoding, IDictionary<char, int> charWidths ) {
			XUtils.GlyphMetric[] gm = XUtils.GetGlyphMetrics( doc, id );
			if( gm.Length != 0 ) {
				// Stays true for Identity encodings; for any other encoding it becomes the outcome
				// of the glyph-ID lookup.
				bool canCheckEmbedded = true;
				// empty glyph
				gm[0].Points = 0; // don't draw the empty glyph (no matter how much info it provides)

				// find the first instance of each unique glyph
				SortedDictionary<char, XUtils.GlyphMetric> glyphs = new SortedDictionary<char, XUtils.GlyphMetric>();
				Dictionary<string, XUtils.GlyphMetric> strings = new Dictionary<string, XUtils.GlyphMetric>();
				string encoding = doc.GetInfo( id, "/Encoding*:Text" );
				// With Identity-H or Identity-V, the code is the glyph index, so gm[i] pairs
				// directly with the char and the string for code i. For a char reached by several
				// codes, an earlier glyph is replaced only when it has no points.
				if( ( encoding == "Identity-H" ) || ( encoding == "Identity-V" ) ) {
					for( int i = 0; i < gm.Length; i++ ) {
						char c;
						if( encodingToChar.TryGetValue( (char)i, out c ) ) {
							XUtils.GlyphMetric test;
							if( glyphs.TryGetValue( c, out test ) ) {
								if( test.Points == 0 ) {
									glyphs[c] = gm[i];
								}
							} else {
								glyphs[c] = gm[i];
							}
						}
						string s;
						if( encodingToString.TryGetValue( (char)i, out s ) ) {
							strings[s] = gm[i];
						}
					}
				} else {
					// embedded font glyph IDs
					StringBuilder sb = new StringBuilder();
					// The chars of charToEncoding form the probe, and the embedded font supplies a
					// glyph ID for each one.
					foreach( KeyValuePair<char, char> kvp in charToEncoding ) {
						// just test subset chars
						sb.Append( kvp.Key );
					}
					string probe = sb.ToString();
					int[] ids = XUtils.GetEmbeddedFontGlyphIDs(
						doc,
						id,
						probe
					);
					// Needs at least one ID per probed char; otherwise all pruning below is
					// skipped.
					canCheckEmbedded = ( ids != null ) && ( ids.Length >= probe.Length );
					if( canCheckEmbedded ) {
						for( int i = 0; i < probe.Length; i++ ) {
							glyphs[probe[i]] = gm[ids[i]];
						}
						// strings - expensive
						foreach( KeyValuePair<char, string> kvp in encodingToString ) {
							// A string takes the glyph of its first char as found in the probe.
							// Strings whose first char was not probed get no entry and are removed
							// later.
							if( kvp.Value.Length > 0 ) {
								int k = probe.IndexOf( kvp.Value[0] );
								if( k >= 0 ) {
									strings[kvp.Value] = gm[ids[k]];
								}
							}
						}
					}
				}

				// check against embedded glyphs
				if( canCheckEmbedded ) {
					// find chars with known rendered widths
					List<char> removeChars = new List<char>();
					foreach( KeyValuePair<char, char> kvp in charToEncoding ) {
						XUtils.GlyphMetric glyph;
						if (!(glyphs.TryGetValue(kvp.Key, out glyph)
							&& glyph.IsOK(kvp.Key))) {
							removeChars.Add(kvp.Key);
						}
					}
					foreach( char removeChar in removeChars ) {
						charToEncoding.Remove( removeChar );
					}
				}

				if( canCheckEmbedded ) {
					// strings - find strings with known rendered widths (e.g. ligatures)
					List<int> removeInts = new List<int>();
					// A string survives only if its matched glyph has points.
					foreach( KeyValuePair<char, string> kvp in encodingToString ) {
						XUtils.GlyphMetric glyph;
						if (!(strings.TryGetValue(kvp.Value, out glyph)
							&& glyph.IsOK())) {
							removeInts.Add((int)(kvp.Key));
						}
					}
					foreach( int removeInt in removeInts ) {
						char removeChar = (char)( removeInt );
						encodingToString.Remove( removeChar );
					}
				}

				if( canCheckEmbedded ) {
					// encodingToChar - keep only encodings with good glyphs
					List<int> removeInts = new List<int>();
					// A code survives only when the glyph of its mapped char passes IsOK for that
					// char.
					foreach( KeyValuePair<char, char> kvp in encodingToChar ) {
						XUtils.GlyphMetric glyph;
						if (!(glyphs.TryGetValue(kvp.Value, out glyph)
							&& glyph.IsOK(kvp.Value ))) {
							removeInts.Add((int)(kvp.Key));
						}
					}
					foreach( int removeInt in removeInts ) {
						char removeChar = (char)( removeInt );
						encodingToChar.Remove( removeChar );
					}
				}

				if( canCheckEmbedded ) {
					// charWidths - keep only chars that are still encoded
					List<char> removeChars = new List<char>();
					foreach( KeyValuePair<char, int> kvp in charWidths ) {
						if( !( charToEncoding.ContainsKey( kvp.Key ) ) ) {
							removeChars.Add( kvp.Key );
						}
					}
					foreach( char removeChar in removeChars ) {
						charWidths.Remove( removeChar );
					}
				}
			}
		}

		#endregion
	}
}
