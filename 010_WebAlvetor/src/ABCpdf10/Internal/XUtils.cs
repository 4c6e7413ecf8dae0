/*
 * Connects the managed document layer to native document handles (NDoc, NMem, NSoup,
 * NIndirectObject). It saves and loads PDF data, exports pages through an exporter, renders to
 * files, streams and bitmaps, sends XPS print requests, resolves chains of object references,
 * sniffs file formats from leading bytes, and builds glyph and encoding tables for fonts. Most
 * wrappers call a native method that reports failure through an out error string, turn a non-null
 * string into a PDFException, rethrow PDFException unchanged, transcode any other exception, and
 * free native memory in a finally block. The font helpers parse numeric lists read through
 * GetInfo, and CheckGlyphs then prunes the dictionaries those helpers build.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using WebAlvetor.ABCpdf10.Exporters;
using WebAlvetor.ABCpdf10.Internal.ManagedResource;
using WebAlvetor.ABCpdf10.Internal.SVG;
using WebAlvetor.ABCpdf10.Internal.XAML;
using WebAlvetor.ABCpdf10.Internal.XAML.Rendering;

namespace WebAlvetor.ABCpdf10.Internal
{
	internal static class XUtils
	{
		public const string FieldUniquenessToken = "_page";

		public const int DocumentTypeTestLength = 100000;

		public const string MSXpsDocWriter = "Microsoft XPS Document Writer";

		/// <summary>
		/// Extra names accepted by LanguageNameToType through Utilities.TryParseEnum. Several
		/// aliases can map to one value: GB1, Chinese and ChineseSimple all give ChineseS.
		/// </summary>
		public static readonly KeyValuePair<string, LanguageType>[] LanguageAliases = new KeyValuePair<string, LanguageType>[]
		{
			new KeyValuePair<string, LanguageType>("Japan1", LanguageType.Japanese),
			new KeyValuePair<string, LanguageType>("GB1", LanguageType.ChineseS),
			new KeyValuePair<string, LanguageType>("Chinese", LanguageType.ChineseS),
			new KeyValuePair<string, LanguageType>("ChineseSimple", LanguageType.ChineseS),
			new KeyValuePair<string, LanguageType>("CNS1", LanguageType.ChineseT),
			new KeyValuePair<string, LanguageType>("ChineseTraditional", LanguageType.ChineseT),
			new KeyValuePair<string, LanguageType>("Korea1", LanguageType.Korean)
		};

		[StructLayout(LayoutKind.Auto)]
		[DebuggerDisplay("Width {Width} Contours {Contours} Points {Points}")]
		internal struct GlyphMetric
		{
			public GlyphMetric(int w, int c, int p)
			{
				Width = w;
				Contours = c;
				Points = p;
			}

			/// <summary>
			/// Used for multi-character strings, where no whitespace exception applies: only a
			/// glyph with outline points counts.
			/// </summary>
			public bool IsOK()
			{
				return Points > 0;
			}

			/// <summary>
			/// Character-aware check. A glyph with no points is accepted only for whitespace, such
			/// as a space with an empty outline.
			/// </summary>
			public bool IsOK(char c)
			{
				if (Points == 0)
				{
					return char.IsWhiteSpace(c);
				}

				// A glyph that has points but zero width is rejected unless c is one of the five
				// listed zero-width Unicode characters.
				if (Width == 0)
				{
					if (c != '\u200b' && c != '\u200c' && c != '\u200d' && c != '\u2060' && c != '\ufeff')
					{
						return false;
					}
				}

				return true;
			}

			public int Width;
			public int Contours;
			public int Points;
		}
		
		/// <summary>
		/// Bit flags passed as an int to ObjectUtils.EnumerateContent. TransferPageData is set when
		/// the exporter asks for TransferPageFonts.
		/// </summary>
		[Flags]
		private enum ECreateFlags : int
		{
			TransferPageData = 1,
		}
		
		/// <summary>
		/// Keeps obj reachable until v has been computed by the caller's argument expression. For
		/// example, return KeepAlive(this, handle.Read()) stops a finalizer on this from running
		/// during the read.
		/// </summary>
		public static T KeepAlive<T>(object obj, T v)
		{
			GC.KeepAlive(obj);
			return v;
		}

		public static void SetV9InitialInfo(NDoc doc, NTextStyle textStyle)
		{
			// common code for initialization
			doc.SetInfoBool(0, "AutorotateTIFFImages", false);
			doc.SetInfoBool(0, "AutosizeImages", true);
			textStyle.Kerning = 0;
		}

		/// <summary>
		/// Errors can arrive as an exception or as an out string. A PDFException passes through
		/// unchanged and any other exception is transcoded. The out string is checked after the
		/// try, so a reported error also becomes a PDFException.
		/// </summary>
		public static void MakeConformant(NDoc doc, ManagedResourceManager.InvokeDelegate conformer)
		{
			string outErr = null;
			
			try
			{
				doc.MakeConformant(conformer, out outErr);
			}
			catch(PDFException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw PDFException.Transcode(e);
			}
			
			if (outErr != null) throw PDFException.Create(outErr);
		}
		
		[SecuritySafeCritical]
		public static void SaveToStream(NDoc doc, ManagedResourceManager.InvokeDelegate conformer, Stream stream)
		{
			string outErr = null;
			
			if(stream.GetType() == typeof(FileStream) && stream.CanWrite && stream.CanSeek)
			{
				Microsoft.Win32.SafeHandles.SafeFileHandle safeFileHandle = FileUtils.GetSafeFileHandle((FileStream)stream);
				
				// If the handle is null or invalid, control falls through to the buffered path
				// below.
				if(safeFileHandle != null && !safeFileHandle.IsInvalid)
				{
					doc.Save(safeFileHandle, conformer, out outErr);
	
					if (outErr != null) throw PDFException.Create(outErr);

					return;
				}
			}

			NMem mem = default(NMem);
			long outLen = 0;
			
			try
			{
				doc.GetData(conformer, null, out mem, out outLen, out outErr);

				if (outErr != null) throw PDFException.Create(outErr);

				// A null buffer means nothing is written, and the stream is left unchanged.
				if (!mem.IsNull)
				{
					FileUtils.WriteDataToStream(stream, mem.P, outLen);
				}
			}
			catch(PDFException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw PDFException.Transcode(e);
			}
			finally
			{
				// Runs on success and on failure, so the native buffer is released whatever
				// happens.
				mem.Delete();
			}
		}

		/// <summary>
		/// Creates or truncates the file at path and disposes it even if the export fails. The path
		/// itself is passed as the type argument that ExporterFactory.MakeExporter uses.
		/// </summary>
		public static void SaveWithExporter(Doc theDoc, NDoc doc, NSaveOptions saveOptions, string path, out string outErr)
		{
			using(var stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
			{
				SaveWithExporter(theDoc, doc, saveOptions, stream, path, out outErr);
			}
		}

		/// <summary>
		/// Reports failure only through outErr; any exception is caught and reduced to its message.
		/// Order: create a page render, make the exporter for type, optionally collect garbage,
		/// StartDoc, copy the exporter's text options into the render, then enumerate each page's
		/// content into the exporter and finish with EndDoc. An early return skips EndDoc, but the
		/// finally block still releases the render, the exporter and the crop box.
		/// </summary>
		public static void SaveWithExporter(Doc theDoc, NDoc doc, NSaveOptions saveOptions, Stream stream, string type, out string outErr)
		{
			NRect cropBox = default(NRect);
			IExporter exporter = null;
			NRender render = default(NRender);
			
			try
			{
				render = doc.CreatePageRender(out outErr);
				
				if(outErr != null)
				{
					return;
				}
				
				if(render.IsNull)
				{
					outErr = "Failed to create page render.";
					
					return;
				}
				
				exporter = ExporterFactory.MakeExporter(type, saveOptions);
				
				// A DisableGC value of 0 means forced collections are allowed. Any other value
				// turns off both collections below.
				bool gc = doc.GetInfoInt(0, "DisableGC") == 0;

				if(gc)
				{
					// time saved during export usually lost during GC collection
					GC.Collect(); 
					GC.WaitForPendingFinalizers();
				}
				
				var renderOpts = render.Options;

				exporter.StartDoc(theDoc, stream);

				// The exporter's TextRenderingOptions is read only after StartDoc, and its bits
				// decide the render's text layout and the create flags.
				if ((exporter.TextRenderingOptions & ETextRenderFlags.RequiresTextLayout) != 0) 
				{
					renderOpts.TextLayout = true;
				}
				
				ECreateFlags createFlags = 0;
				
				if ((exporter.TextRenderingOptions & ETextRenderFlags.TransferPageFonts) != 0) 
				{
					createFlags |= ECreateFlags.TransferPageData;
				}
				
				// reference soup knot to ensure that decrypted pages aren't early-cached
				NSoup soup = doc.Soup;
				
				cropBox = NRect.New();
				
				// The page count is read once. Pages are numbered from 1 to PageCount inclusive.
				for(int pageNo = 1, pageCount = doc.PageCount; pageNo <= pageCount; pageNo++)
				{
					NIndirectObject pageIndirect = default(NIndirectObject);

					try
					{
						// With throwException false, an out-of-range page gives a null handle. The
						// page is then skipped instead of aborting the export.
						pageIndirect = GetObject(soup, doc.GetPageByNumber(pageNo), false, null);

						// render the page
						if(!pageIndirect.IsNull && (pageIndirect.Type == ObjectType.Page) && pageIndirect.get_MediaBox(cropBox))
						{
							// The page's MediaBox, read into cropBox just above, becomes the
							// render crop box for this page.
							renderOpts.SetCropBox(cropBox);
							
							if(gc)
							{
								GC.Collect();
							}
							
							// A non-null result stops the export immediately, so EndDoc is never
							// called for a partial document.
							outErr = ObjectUtils.EnumerateContent(pageIndirect, exporter, render, (int)createFlags);
							
							if(outErr != null)
							{
								return;
							}
						}
					}
					finally
					{
						// Each page object is deleted after its content is enumerated, so only one
						// native page handle is held at a time.
						if(!pageIndirect.IsNull) pageIndirect.Delete();
					}
				}
				
				exporter.EndDoc();
			}
			catch(Exception e)
			{
				// Only the message survives; the exception object and its stack are dropped.
				outErr = e.Message;
			}
			finally
			{
				if(!render.IsNull) render.Delete();
				
				if(exporter != null) exporter.Dispose();
				
				if(!cropBox.IsNull) cropBox.Delete();
			}
		}

		/// <summary>
		/// Returns the native buffer itself, so the caller takes ownership and must call Delete.
		/// remapIdList is passed through unchanged.
		/// </summary>
		public static NMem GetData(NDoc doc, ManagedResourceManager.InvokeDelegate conformer, int[] remapIdList, out long outLen)
		{
			string outErr = null;

			try
			{
				NMem data;
				doc.GetData(conformer, remapIdList, out data, out outLen, out outErr);

				if(outErr == null) return data;
			}
			catch(PDFException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw PDFException.Transcode(e);
			}

			// Reached only when the native call reported an error string instead of data.
			throw PDFException.Create(outErr);
		}
		
		/// <summary>
		/// Copies the native output into a managed array and always frees the native buffer.
		/// </summary>
		public static byte[] GetData(NDoc doc, ManagedResourceManager.InvokeDelegate conformer)
		{
			string outErr = null;
			NMem mem = default(NMem);
			long outLen = 0L;

			try
			{
				doc.GetData(conformer, null, out mem, out outLen, out outErr);

				if(outErr != null) throw PDFException.Create(outErr);

				// Checked before the cast to int below, so a length beyond the CLR array limit
				// cannot silently wrap.
				if(Utilities.ExceedsClrLimit(outLen)) throw PDFException.Create("Data is too large.");

				// A negative length becomes an empty array; for example, outLen of -1 gives
				// byte[0].
				int length = outLen <= 0L ? 0 : (int)outLen;
				byte[] data = new byte[length];
				if(!mem.IsNull) SafeUtils.Marshal_Copy(mem.P, data, 0, length);
				return data;
			}
			catch(PDFException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw PDFException.Transcode(e);
			}
			finally
			{
				mem.Delete();
			}
		}

		/// <summary>
		/// Text variant. The length passed to the native call is s.Length in UTF-16 units, so s
		/// must not be null. A non-positive native length gives an empty array.
		/// </summary>
		public static byte[] ConvertTextToData(NDoc doc, int id, int remapId, string s, bool hex, bool noBreak, bool noRandom)
		{
			string outErr = null;
			NMem mem;
			int length = 0;

			doc.ConvertTextToData(id, remapId, s, s.Length, hex, noBreak, noRandom, out mem, out length, out outErr);
			if(outErr != null) throw PDFException.Create(outErr);
			// A non-positive length yields an empty array.
			if(length <= 0) length = 0;
			
			try
			{
				byte[] data = new byte[length];
				if(!mem.IsNull) SafeUtils.Marshal_Copy(mem.P, data, 0, length);
				return data;
			}
			catch(PDFException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw PDFException.Transcode(e);
			}
			finally
			{
				mem.Delete();
			}
		}

		/// <summary>
		/// Byte-array variant. It calls ConvertATextToData with s.Length bytes and otherwise
		/// matches the string overload.
		/// </summary>
		public static byte[] ConvertTextToData(NDoc doc, int id, int remapId, byte[] s, bool hex, bool noBreak, bool noRandom)
		{
			string outErr = null;
			NMem mem;
			int length = 0;

			doc.ConvertATextToData(id, remapId, s, s.Length, hex, noBreak, noRandom, out mem, out length, out outErr);
			if(outErr != null) throw PDFException.Create(outErr);
			if(length <= 0) length = 0;
			
			try
			{
				byte[] data = new byte[length];
				if(!mem.IsNull) SafeUtils.Marshal_Copy(mem.P, data, 0, length);
				return data;
			}
			catch(PDFException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw PDFException.Transcode(e);
			}
			finally
			{
				mem.Delete();
			}
		}

		/// <summary>
		/// Loads the SVG at path, then draws it into doc. Optional settings are applied only when
		/// they are non-null, so SVGDoc's own defaults stay in force otherwise. DrawInvisible is
		/// taken from the document's SVGDrawInvisible info value.
		/// </summary>
		public static void ReadSVGDoc(Doc doc, string path, string defaultRect, bool shrinkToFit, string defaultFont, double? defaultDpi)
		{
			try
			{
				var svgDoc = new SVGDoc(path);
				svgDoc.SVGOptions.DrawInvisible = doc.GetInfoInt(0, "SVGDrawInvisible") != 0;

				if(defaultRect != null)
				{
					svgDoc.SVGOptions.DefaultDocumentRect.String = defaultRect;
				}

				svgDoc.SVGOptions.ShrinkToFit = shrinkToFit;

				if(defaultFont != null)
				{
					svgDoc.SVGOptions.DefaultFont = defaultFont;
				}

				if(defaultDpi != null)
				{
					svgDoc.SVGOptions.DefaultDpi = defaultDpi.Value;
				}

				svgDoc.ToPDF(doc);
			}
			catch(PDFException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw PDFException.Transcode(e);
			}
		}

		/// <summary>
		/// Convenience overload with skipRevisions 0.
		/// </summary>
		public static string ReadPDFDoc(NDoc doc, byte[] data, string password, bool extraCheck)
		{
			return ReadPDFDoc(doc, data, password, extraCheck, 0);
		}

		/// <summary>
		/// Convenience overload with skipRevisions 0.
		/// </summary>
		public static string ReadPDFDoc(NDoc doc, MemStream stream, bool adopt, string password, bool extraCheck)
		{
			return ReadPDFDoc(doc, stream, adopt, password, extraCheck, 0);
		}

		/// <summary>
		/// Returns the native error string instead of throwing. Flag bit 1 is extraCheck. The
		/// native call receives skipRevisions + 1, so the default 0 passes 1. Null data is passed
		/// with length 0.
		/// </summary>
		public static string ReadPDFDoc(NDoc doc, byte[] data, string password, bool extraCheck, int skipRevisions)
		{
			string outErr = null;
			int flags = extraCheck ? 1 : 0;
			
			doc.ReadData(data, data == null ? 0 : data.Length, password, flags, skipRevisions + 1, null, out outErr);
			return outErr;
		}

		/// <summary>
		/// Flag bit 2 asks the native reader to adopt the stream's buffer. Reading starts at the
		/// stream's current position.
		/// </summary>
		public static string ReadPDFDoc(NDoc doc, MemStream stream, bool adopt, string password, bool extraCheck, int skipRevisions)
		{
			string outErr = null;
			int flags = extraCheck ? 1 : 0;
			if(adopt) flags |= 2;
			IntPtr data = stream.P;

			try
			{
				// The native call takes the buffer pointer by ref and may replace it. GC.KeepAlive
				// keeps the stream reachable until the read returns.
				doc.ReadDataAdopt(ref data, stream.Position, stream.Length, password, flags, skipRevisions + 1, null, out outErr);
				GC.KeepAlive(stream);
			}
			finally
			{
				// Written back in finally, so stream.P holds whatever pointer the native call
				// left, even if it throws.
				stream.P = data;
			}

			return outErr;
		}

		/// <summary>
		/// Parses the point list into doubles. A null string passes a null array with count 0.
		/// Returns the native result as is.
		/// </summary>
		public static int AddPoly(NDoc doc, string points, bool filled)
		{
			double[] a = points == null ? null : Utilities.StringParamToDoubleArray(points);
			return doc.AddPolyDoubleArray(a, 0, a == null ? 0 : a.Length, filled);
		}

		/// <summary>
		/// Same pattern as AddPoly, with integer page numbers for the native remap.
		/// </summary>
		public static void RemapPages(NDoc doc, string pages)
		{
			int[] a = pages == null ? null : Utilities.StringParamToIntArray(pages);
			doc.RemapPagesIntArray(a, 0, a == null ? 0 : a.Length);
		}

		/// <summary>
		/// Makes sure object id has a transparency group whose colour space is DeviceRGB. An inline
		/// group is edited in place. A referenced group that is not already DeviceRGB is first
		/// copied inline, so the shared group object is left alone. If there is no transparency
		/// group, any /Group is replaced by a new minimal one.
		/// </summary>
		public static void SetTransparencyGroupToDeviceRGB(NDoc doc, int id)
		{
			string s = doc.GetInfo(id, "/Group*/S*:Name");

			if(s == "Transparency")
			{
				int groupRefID = doc.GetInfoInt(id, "/Group:Ref");

				// A reference ID of 0 means /Group is a direct dictionary on this object, so it
				// can be edited where it is.
				if(groupRefID == 0)
				{
					doc.SetInfo(id, "/Group*/CS:Name", "DeviceRGB");
				}
				else
				{
					string t = doc.GetInfo(groupRefID, "/CS*:Name");

					// If the referenced group already uses DeviceRGB, nothing changes and the
					// reference is kept.
					if(t != "DeviceRGB")
					{
						// need to duplicate
						
						t = doc.GetInfo(groupRefID, "*");
						doc.SetInfo(id, "/Group", t);
						doc.SetInfo(id, "/Group*/CS:Name", "DeviceRGB");
					}
				}
			}
			else
			{
				doc.SetInfo(id, "/Group:Del", String.Empty); // min weight = subtype + cs
				doc.SetInfo(id, "/Group*/Type:Name", "Group");
				doc.SetInfo(id, "/Group*/S:Name", "Transparency");
				doc.SetInfo(id, "/Group*/CS:Name", "DeviceRGB");
			}
		}

		/// <summary>
		/// Sets the <c>IFormatProvider</c> used by forms when returning dates and times.
		/// </summary>
		/// <param name="doc">The document.</param>
		/// <param name="provider">An <c>IFormatProvider</c> instance.</param>
		public static void SetFormDateTimeFormat(NDoc doc, IFormatProvider provider)
		{
			string s;
			string outErr = null;
			IntPtr key;

			// Clearing: the Free operation returns the key address as a string. The managed
			// provider stored under that key is deleted, then the Get operation is invoked. Each
			// native call's error string is checked before its result is used.
			if(provider == null)
			{
				s = doc.InvokeMethod(XMethod.ManageResourceKeyPtr, (int)ManageResourceOp.FormatProvider, (int)ManageResourceOp.Free, null, out outErr);
				if(outErr != null) throw PDFException.Create(outErr);
				
				// The key comes back as text and must parse as an address; otherwise the operation
				// fails with a PDFException.
				if(!Utilities.ParseAddress(s, 0, s.Length, out key)) throw PDFException.Create("Failed to parse address.");
				
				ManagedResourceManager.Instance.InvokeDelete(ResourceType.FormatProvider, key);
				
				s = doc.InvokeMethod(XMethod.ManageResourceKeyPtr, (int)ManageResourceOp.FormatProvider, (int)ManageResourceOp.Get, null, out outErr);
				if(outErr != null) throw PDFException.Create(outErr);
			}
			else
			{
				// Setting: the native side issues a key and the provider is registered under it in
				// ManagedResourceManager. The native code then refers to the provider only through
				// that key.
				s = doc.InvokeMethod(XMethod.ManageResourceKeyPtr, (int)ManageResourceOp.FormatProvider, (int)ManageResourceOp.Set, null, out outErr);
				if(outErr != null) throw PDFException.Create(outErr);
				
				if(!Utilities.ParseAddress(s, 0, s.Length, out key)) throw PDFException.Create("Failed to parse address.");
				
				ManagedResourceManager.Instance.SetResource(ResourceType.FormatProvider, key, provider);
			}
		}

		/// <summary>
		/// Simple form: flags 0, no application, empty application pointer and docNum -1. It throws
		/// instead of returning the error string.
		/// </summary>
		public static void PrintToXps(NDoc doc, int timeout, string inputFile, string outputFile, string printerName, string password, bool enableMacros)
		{
			string outErr;
			PrintToXps(doc, 0, timeout, inputFile, outputFile, printerName, "", password, "", -1, enableMacros, out outErr);
			if(outErr != null) throw PDFException.Create(outErr);
		}

		/// <summary>
		/// Send a document to the Xps printer.
		/// </summary>
		/// <param name="doc">Current managed document</param>
		/// <param name="flags">XPS print flags</param>
		/// <param name="timeout">Timeout</param>
		/// <param name="inputFile">Input file path</param>
		/// <param name="outputFile">Output file path</param>
		/// <param name="printerName">Printer name</param>
		/// <param name="application">Third party application to use for printing</param>
		/// <param name="password">Password</param>
		/// <param name="appPtr">Application pointer</param>
		/// <param name="docNum">Last COM document number</param>
		/// <param name="enableMacros">Enable macros for Office doc instance</param>
		/// <param name="outErr">Error message if an error occurred</param>
		/// <returns>The path of the final document which has been printed</returns>
		public static string PrintToXps(NDoc doc, int flags, int timeout, string inputFile, string outputFile, string printerName, string application, string password, string appPtr, int docNum, bool enableMacros, out string outErr)
		{
			// '|' separates the fields of the packed argument string, so it is rejected in paths
			// and names. The password is escaped instead.
			if(inputFile.IndexOf('|') >= 0 || outputFile.IndexOf('|') >= 0)
			{
				throw PDFException.Create("Invalid file path.");
			}
			
			if(printerName.IndexOf('|') >= 0)
			{
				throw PDFException.Create("Invalid printer name.");
			}
			
			if(application.IndexOf('|') >= 0)
			{
				throw PDFException.Create("Invalid application name.");
			}
			 
			// Field order is
			// timeout|input|output|printer|application|password|appPtr|docNum|macros. Numbers are
			// formatted with the invariant culture, and a null or empty password leaves its field
			// empty.
			StringBuilder outStr = new StringBuilder();
			outStr.Append(timeout.ToString(NumberFormatInfo.InvariantInfo));
			outStr.Append('|').Append(inputFile);
			outStr.Append('|').Append(outputFile);
			outStr.Append('|').Append(printerName);
			outStr.Append('|').Append(application);
			outStr.Append('|');
			if(!string.IsNullOrEmpty(password))
			{
				// Backslashes are doubled before pipes are escaped. For example, a|b\ becomes
				// a\|b\\; in the reverse order, the backslash added for the pipe would itself be
				// doubled.
				outStr.Append(password.Replace("\\", "\\\\").Replace("|", "\\|"));
			}
			outStr.Append('|').Append(appPtr);
			outStr.Append('|').Append(docNum.ToString(NumberFormatInfo.InvariantInfo));
			outStr.Append(enableMacros ? "|1" : "|0");

			// Returns the native result string, which the doc comment describes as the printed
			// document's path.
			return doc.InvokeMethod(XMethod.PrintToXps, 0, flags, outStr.ToString(), out outErr);
		}

		/// <summary>
		/// Static native call, so no document is needed to close the named print application.
		/// </summary>
		public static void CloseXpsPrintApp(string app)
		{
			string outErr;
			NDoc.InvokeStaticMethod(XMethod.CloseXpsApp, 0, 0, app, out outErr);
			if(outErr != null) throw PDFException.Create(outErr);
		}

		/// <summary>
		/// Negative indexes belong to the trailer and are refused here; GetTrailer handles them.
		/// The soup indexer signals out of range with a minus-one handle. That becomes a null
		/// handle, or ArgumentOutOfRangeException when throwException is set. The caller must
		/// Delete a returned handle.
		/// </summary>
		public static NIndirectObject GetObject(NSoup soup, int index, bool throwException, ManagedResourceManager.InvokeDelegate validator)
		{
			if(index < 0) // trailer id
			{
				if(throwException) throw new ArgumentOutOfRangeException("index");
				return default(NIndirectObject);
			}

			NIndirectObject ret = soup[index, validator];

			if(ret.IsMinusOne) // out of range
			{
				if(throwException) throw new ArgumentOutOfRangeException("index");
				return default(NIndirectObject);
			}

			return ret;
		}

		/// <summary>
		/// Same contract as GetObject, but the lookup goes through GetOfType. Only objects of the
		/// first typeCount entries in types, and only streams when streamOnly is set, are
		/// considered.
		/// </summary>
		public static NIndirectObject GetObjectOfType(NSoup soup, int index, bool throwException, bool streamOnly, ObjectType[] types, int typeCount)
		{
			if(index < 0) // trailer id
			{
				if(throwException) throw new ArgumentOutOfRangeException("index");
				return default(NIndirectObject);
			}

			NIndirectObject ret = soup.GetOfType(index, streamOnly, types, typeCount);

			if(ret.IsMinusOne) // out of range
			{
				if(throwException) throw new ArgumentOutOfRangeException("index");
				return default(NIndirectObject);
			}

			return ret;
		}
		
		/// <summary>
		/// Index -1 selects the trailer. The minus-one sentinel is mapped to a null handle instead
		/// of an exception.
		/// </summary>
		public static NIndirectObject GetTrailer(NSoup soup, ManagedResourceManager.InvokeDelegate validator)
		{
			NIndirectObject ret = soup[-1, validator];
			return (!ret.IsMinusOne) ? ret : default(NIndirectObject);
		}

		/// <summary>
		/// Follows a chain of Ref atoms to the first object whose atom is not a reference. It
		/// returns that object, sets atom to its atom, and returns the last reference atom followed
		/// through outRefAtom. For a non-reference atom, both outputs are null and atom is
		/// untouched. Example: atom refs 5, 5 holds a ref to 7, 7 holds a dictionary. The result is
		/// object 7, atom is 7's dictionary and outRefAtom is 5's reference atom.
		/// </summary>
		public static NIndirectObject ResolveObject(NSoup soup, ref NAtom atom, out NAtom outRefAtom)
		{
			NIndirectObject ret = default(NIndirectObject);
			
			NAtom resolvedAtom = default(NAtom);
			
			AtomType type = atom.Type;

			if(type != AtomType.Ref)
			{
				outRefAtom = resolvedAtom;
				return ret;
			}

			bool failed = false;
			// True once resolvedAtom came from an object looked up here rather than from the
			// caller. Only such atoms are deleted, and the caller's own atom is never deleted.
			bool resolvedAtomFromStack = false;

			try
			{
				for(int level = 0; true; level++)
				{
					int objectNo = atom.get_PropInt32(AtomMethod.RefID, 0);

					if(!ret.IsNull)
					{
						// Only the newest object in the chain is kept; the previous one is
						// released before the next lookup.
						ret.Delete();
						ret = default(NIndirectObject);
					}

					ret = GetObject(soup, objectNo, false, null);

					if(resolvedAtomFromStack && !resolvedAtom.IsNull)
					{
						resolvedAtom.Delete();
					}
					
					resolvedAtom = atom;
					atom = default(NAtom);

					if(level > 0)
					{
						resolvedAtomFromStack = true;
					}

					if(!ret.IsNull)
					{
						atom = ret.Atom;
					}

					if(!atom.IsNull)
					{
						type = atom.Type;
						
						if(type != AtomType.Ref)
						{
							break;
						}
					}

					// Fails on a missing object, or when the lookup at level 11 (the twelfth)
					// still yields a reference. The level limit also ends reference cycles. The
					// failed flag makes the finally block free what was acquired.
					if((atom.IsNull) || (level > 10))
					{
						failed = true;
						atom = default(NAtom);
						outRefAtom = default(NAtom);
						return default(NIndirectObject);
					}
				}
			}
			catch
			{
				failed = true;
				
				throw;
			}
			finally
			{
				// Cleanup runs only on failure. On success, ownership of ret and of the resolved
				// atom passes to the caller.
				if(failed)
				{
					if(resolvedAtomFromStack && !resolvedAtom.IsNull)
					{
						resolvedAtom.Delete();
					}
					
					if(!ret.IsNull)
					{
						ret.Delete();
					}
				}
			}
			
			outRefAtom = resolvedAtom;
			return ret;
		}

		/// <summary>
		/// Returns a pointer into the document's underlying data at offset, or zero for negative
		/// arguments, no data, or a range past the end. Example: with 100 bytes, offset 90 and
		/// length 10 is allowed, but length 11 returns zero.
		/// </summary>
		public static IntPtr GetUnderlyingStreamData(NDoc doc, long offset, int length)
		{
			if(offset < 0 || length < 0)
			{
				return IntPtr.Zero;
			}
			
			IntPtr dataPtr = IntPtr.Zero;
			ulong dataLength = 0;
			doc.GetUnderlyingStreamData(out dataPtr, out dataLength);

			if(dataPtr == IntPtr.Zero)
			{
				return IntPtr.Zero;
			}
			
			if((ulong)(offset + length) > dataLength)
			{
				return IntPtr.Zero;
			}
			
			return FlashEngine.StaticMath.Offset(dataPtr, offset);
		}

		public static Exception NewInvalidHtmlEngineException()
		{
			return PDFException.Create("Invalid HTML engine.");
		}

		/// <summary>
		/// Joins the distinct messages of all inner exceptions after the prefix, separated by "; ".
		/// The termination suffix is added only to RemoteProcessTerminatedException messages.
		/// Example: messages A, B, A give prefix + "A; B". outExc ends as the last inner exception,
		/// or the collective exception itself when there are none.
		/// </summary>
		public static string GetTaskCollectiveExceptionMessage(string messagePrefix, string processTerminationMessage, TaskGarden.CollectiveException exc, out Exception outExc)
		{
			StringBuilder message = new StringBuilder(messagePrefix);

			Dictionary<string, bool> added = new Dictionary<string, bool>();

			outExc = exc;

			foreach(Exception e in exc.Exceptions)
			{
				outExc = e;
				
				string m;

				if(processTerminationMessage != null && e is TaskGarden.RemoteProcessTerminatedException)
				{
					m = e.Message + processTerminationMessage;
				}
				else
				{
					m = e.Message;
				}

				// A dictionary insert only grows Count for a new key, so comparing counts detects
				// first occurrences without a separate lookup.
				int oldCount = added.Count;
				added[m] = true;

				if(added.Count > oldCount)
				{
					if(oldCount > 0)
					{
						message.Append("; ");
					}

					message.Append(m);
				}
			}

			return message.ToString();
		}

		/// <summary>
		/// A TargetInvocationException is unwrapped one level and its generic message is ignored.
		/// In other cases genericMessage, when given, sits between the prefix and the exception's
		/// message.
		/// </summary>
		public static string GetTaskExceptionMessage(string messagePrefix, string genericMessage, Exception exc, out Exception outExc)
		{
			if(exc is TargetInvocationException && exc.InnerException != null)
			{
				outExc = exc.InnerException;
				return messagePrefix + exc.InnerException.Message;
			}

			outExc = exc;

			if(genericMessage != null)
			{
				return messagePrefix + genericMessage + exc.Message;
			}
			
			return messagePrefix + exc.Message;
		}

        /// <summary>
        /// Serializes link IDs as space-separated invariant integers. Destination IDs are added
        /// after ';' only when destIDs is a different object from linkIDs. The comparison is by
        /// reference, not content: links {1,2} with dests {3} give "1 2;3", while passing the same
        /// enumerable twice gives "1 2". The native result is parsed as an int.
        /// </summary>
        public static int LinkDestinations(NDoc doc, IEnumerable<int> linkIDs, IEnumerable<int> destIDs, bool linkPages)
        {
            StringBuilder s = new StringBuilder();

            bool space = false;
            
            foreach(int id in linkIDs)
            {
                if(space)
                {
                    s.Append(' ');
                }
                s.Append(id.ToString(NumberFormatInfo.InvariantInfo));
                space = true;
            }
            
            if (destIDs != linkIDs)
            {
                space = false;
                s.Append(';');

                foreach(int id in destIDs)
                {
                    if(space)
                    {
                        s.Append(' ');
                    }
                    s.Append(id.ToString(NumberFormatInfo.InvariantInfo));
                    space = true;
                }
            }
            
            string outErr = null;
            
            string outString = doc.InvokeMethod(XMethod.LinkDests, 0, linkPages ? 1 : 0, s.ToString(), out outErr);
            
            if(outErr != null) throw PDFException.Create(outErr);
            
            int ret;
            Utilities.TryParseInt32(outString, out ret);
            return ret;
        }

		/// <summary>
		/// Demands write permission on the path, which may be rewritten through the ref argument,
		/// before the native render-save.
		/// </summary>
		private static void RenderSave(NDoc doc, string path, OperationCallbackDelegate prepare)
		{
			XPath.DemandSpecial(FileIOPermissionAccess.Write, ref path);
			string outErr = null;
			doc.RenderSave(path, prepare, out outErr);
			if(outErr != null) throw PDFException.Create(outErr);
		}

		public static void RenderSave(NDoc doc, string path)
		{
			// With SaveAppend set, the PrepareAlways callback is supplied; otherwise no prepare
			// callback is passed.
			RenderSave(doc, path, doc.SaveAppend ? RenderPreparer.PrepareAlwaysMethod : null);
		}
		
		/// <summary>
		/// Renders into a stream, where fakename is only the name given to the native renderer.
		/// With SaveAppend, the stream must be seekable: its whole current content is read from the
		/// start and handed to the native side. The stream is then rewound and the combined output
		/// written from position 0.
		/// </summary>
		public static void RenderSave(NDoc doc, string fakename, Stream stream)
		{
			try
			{
				string outErr = null;
				byte[] existingData = null;
				int existingDataLength = 0;

				if(!stream.CanWrite)
				{
					throw new NotSupportedException("RenderSave: Stream must be writable.");
				}
				
				if(doc.SaveAppend)
				{
					if(!stream.CanSeek)
					{
						throw new NotSupportedException("RenderSave with SaveAppend: Stream must be seekable.");
					}
					
					stream.Seek(0, SeekOrigin.Begin);
					existingData = FileUtils.ReadDataFromStream(stream);
					existingDataLength = existingData.Length;
				}
				
				IntPtr profileData = IntPtr.Zero;
				IntPtr fileData = IntPtr.Zero;
				int fileLength = 0;

				try
				{
					doc.RenderGetData(fakename, existingData, existingDataLength, out fileData, out fileLength, out profileData, out outErr);

					if(outErr != null) throw PDFException.Create(outErr);

					if(fileData != IntPtr.Zero)
					{
						if(doc.SaveAppend) stream.Seek(0, SeekOrigin.Begin);
						FileUtils.WriteDataToStream(stream, fileData, fileLength);
					}
				}
				finally
				{
					// profileData is freed even when the native call or the write throws.
					NDoc.RenderFreeData(profileData);
				}
			}
			catch(PDFException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw PDFException.Transcode(e);
			}
		}

		/// <summary>
		/// Same native call with no existing data. The output is copied into a new array, and a
		/// non-positive length gives an empty array.
		/// </summary>
		public static byte[] RenderGetData(NDoc doc, string name)
		{
			IntPtr fileData = IntPtr.Zero;
			int fileLength = 0;
			IntPtr profileData = IntPtr.Zero;
			string outErr = null;

			try
			{
				byte[] dataHole = null;
				doc.RenderGetData(name, dataHole, 0, out fileData, out fileLength, out profileData, out outErr);
				if(outErr != null) throw PDFException.Create(outErr);
				if(fileLength <= 0) fileLength = 0;
				byte[] data = new byte[fileLength];
				if(fileData != IntPtr.Zero) SafeUtils.Marshal_Copy(fileData, data, 0, fileLength);
				return data;
			}
			catch(PDFException)
			{
				throw;
			}
			catch(Exception e)
			{
				throw PDFException.Transcode(e);
			}
			finally
			{
				NDoc.RenderFreeData(profileData);
			}
		}

		/// <summary>
		/// Applies only to 1-bit indexed bitmaps. The palette is rebuilt as a descending gray ramp
		/// and assigned back, because Bitmap.Palette returns a copy. With 2 entries, maxEntries is
		/// 1 + 0 = 1, so entry 0 becomes gray 255 and entry 1 becomes gray 0.
		/// </summary>
		internal static void RenderUpdatePalette(Bitmap bitmap)
		{
			if(bitmap.PixelFormat == PixelFormat.Format1bppIndexed)
			{
				ColorPalette palette = bitmap.Palette;
				int numEntries = palette.Entries.Length;
				int maxEntries = numEntries - 1 + (numEntries - 1) / 2; // compensate for white speckles
				
				for(int i = 0; i < numEntries; i++)
				{
					int gray = (maxEntries - i) * 255 / (numEntries - 1);
					palette.Entries[i] = Color.FromArgb(gray, gray, gray);
				}
				
				bitmap.Palette = palette;
			}
		}

		/// <summary>
		/// Pixel size comes from the document rect in points, times dpi over 72. For example, 612
		/// by 792 points at 150 dpi gives 1275 by 1650. Width and height are swapped for a 90 or
		/// 270 degree page rotation (negative values too, through Math.Abs) when AutoRotate is on.
		/// </summary>
		public static Bitmap RenderGetBitmap(NDoc doc)
		{
			var renderOpts = doc.RenderOpts;
			double horizRes = renderOpts.DotsPerInchX;
			double vertRes = renderOpts.DotsPerInchY;
			NRect.D r = new NRect.D(doc.Rect);
			int width = (int)((r.Width * horizRes) / 72.0);
			int height = (int)((r.Height * vertRes) / 72.0);
			int pageRotate = doc.GetInfoInt(doc.Page, "Rotate");

			if(Math.Abs(pageRotate % 180) == 90 && renderOpts.AutoRotate)
			{
				int temp = width;
				width = height;
				height = temp;
			}
			
			string outErr = null;
			var image = default(Bitmap);
			
			string originalColorSpaceString = renderOpts.ColorSpaceString;
			int originalBitsPerChannel = renderOpts.BitsPerChannel;
			PixelFormat pixelFormat = PixelFormat.Format1bppIndexed;

			try
			{
				BitmapData bitmapData = null;

				try
				{
					// Only a 1-bit Gray render keeps the 1bpp indexed format. Anything else is
					// rendered as 8-bit RGB into a 24bpp bitmap, or 32bpp ARGB when SaveAlpha is
					// set.
					if
					(
						originalBitsPerChannel != 1 || 
						String.Compare(originalColorSpaceString, XRendering.ColorSpaceType.Gray.ToString(), StringComparison.OrdinalIgnoreCase) != 0
					)
					{
						renderOpts.ColorSpaceString = XRendering.ColorSpaceType.Rgb.ToString();
						renderOpts.BitsPerChannel = 8;
						pixelFormat = renderOpts.SaveAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
					}
					
					renderOpts.ApplyMetadata();
					image = new Bitmap(width, height, pixelFormat);

					// The native renderer writes straight into the locked pixel memory, using its
					// format, size and stride.
					bitmapData = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, pixelFormat);
					doc.RenderGetBitmap((int)bitmapData.PixelFormat, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bitmapData.Scan0, out outErr);
				}
				finally
				{
					if(bitmapData != null) image.UnlockBits(bitmapData);
					
					// The original colour space and bit depth are restored only when they were
					// overridden above.
					if(pixelFormat != PixelFormat.Format1bppIndexed)
					{
						renderOpts.ColorSpaceString = originalColorSpaceString;
						renderOpts.BitsPerChannel = originalBitsPerChannel;
					}
				}
	
				// The palette is fixed only after a successful render. It has an effect only for
				// the 1bpp case.
				if(outErr == null) RenderUpdatePalette(image);
			}
			catch(Exception e)
			{
				// On any exception the half-built bitmap is disposed before rethrowing or
				// transcoding.
				if(image != null) image.Dispose();
				if(e is PDFException) throw;
				throw PDFException.Transcode(e);
			}
			
			if(outErr != null)
			{
				image.Dispose();
				throw PDFException.Create(outErr);
			}

			// The bitmap's DPI metadata is set to the render resolution, so its physical size
			// matches the document rect.
			image.SetResolution((float)horizRes, (float)vertRes);

			return image;
		}

		/// <summary>
		/// Callback state for a native render-save that needs the original data on disk. Prepared
		/// records whether the copy was made.
		/// </summary>
		public sealed class RenderPreparer
		{
			public bool Prepared;
			private Stream _sourceStream;
			private string _tempPath;

			public RenderPreparer(Stream sourceStream, string tempPath)
			{
				_sourceStream = sourceStream;
				_tempPath = tempPath;
			}

			public OperationCallbackDelegate PrepareMethod
			{
				get { return Prepare; }
			}

			/// <summary>
			/// Acts only when parameters is non-null, data is zero and the source stream is
			/// non-empty. It copies the whole source from position 0 into the temp file (created or
			/// overwritten), then writes 1 into the int at parameters.
			/// </summary>
			public void Prepare(IntPtr data, IntPtr parameters)
			{
				if(parameters == IntPtr.Zero)
				{
					return;
				}

				if(data.ToInt32() != 0 || _sourceStream.Length <= 0L)
				{
					return;
				}

				using(FileStream fileStream = new FileStream(_tempPath, FileMode.Create, FileAccess.Write))
				{
					_sourceStream.Position = 0L;
					FileUtils.StreamToStream(_sourceStream, fileStream);
				}

				SafeUtils.Marshal_WriteInt32(parameters, 1);
				Prepared = true;
			}

			public static OperationCallbackDelegate PrepareAlwaysMethod
			{
				get { return PrepareAlways; }
			}

			/// <summary>
			/// Same signal as Prepare, but without copying anything: writes 1 into parameters
			/// whenever data is zero.
			/// </summary>
			public static void PrepareAlways(IntPtr data, IntPtr parameters)
			{
				if(parameters == IntPtr.Zero)
				{
					return;
				}

				if(data.ToInt32() != 0)
				{
					return;
				}

				SafeUtils.Marshal_WriteInt32(parameters, 1);
			}
		}
		
		/// <summary>
		/// The header must sit at byte 0. ContainsPdf is the looser search anywhere in the data.
		/// </summary>
		public static bool StartsWithPdf(byte[] data)
		{
			return Utilities.StartsWith(data, "%PDF-") || Utilities.StartsWith(data, "%FDF-");
		}
		
		/// <summary>
		/// Either the text prefix or a fixed four-byte signature at the start. The array needs at
		/// least four bytes when the text prefix is absent.
		/// </summary>
		public static bool StartsWithEps(byte[] data)
		{
			return Utilities.StartsWith(data, "%!PS") || (((data[0] == 197) && (data[1] == 208)) && ((data[2] == 211) && (data[3] == 198)));
		}

		public static bool StartsWithRtf(byte[] data)
		{
			return Utilities.StartsWith(data, "{\\rtf");
		}

		/// <summary>
		/// Needs both the two-byte start marker and "JFIF" found at exactly offset 6 within the
		/// first 20 bytes.
		/// </summary>
		public static bool StartsWithJpeg(byte[] data)
		{
			return Utilities.StartsWith(data, "\u00FF\u00D8") && (Utilities.IndexOf(data, "JFIF", 0, Math.Min(20, data.Length)) == 6);
		}

		/// <summary>
		/// Searches the whole array. The header alone is not enough: "obj" and "&lt;&lt;" must also
		/// appear somewhere.
		/// </summary>
		public static bool ContainsPdf(byte[] data)
		{
			if((Utilities.IndexOf(data, "%PDF-") >= 0 || Utilities.IndexOf(data, "%FDF-") >= 0) && Utilities.IndexOf(data, "obj") >= 0)
			{
				return Utilities.IndexOf(data, "<<") >= 0;
			}
			
			return false;
		}
		
		/// <summary>
		/// All three markers must appear anywhere in the data, in any order.
		/// </summary>
		public static bool ContainsEps(byte[] data)
		{
			return (Utilities.IndexOf(data, "%!PS") >= 0) && (Utilities.IndexOf(data, "gsave") >= 0) && (Utilities.IndexOf(data, "grestore") >= 0);
		}

		/// <summary>
		/// The search is limited to the first 20 bytes, and the match must be at offset 0.
		/// </summary>
		public static bool StartsWithPsd(byte[] data)
		{
			return Utilities.IndexOf(data, "8BPS", 0, Math.Min(20, data.Length)) == 0;
		}

		/// <summary>
		/// The fixed signature must start at offset 0 within the first 20 bytes.
		/// </summary>
		public static bool StartsWithPng(byte[] data)
		{
			return Utilities.IndexOf(data, "\u0089PNG\r\n\u001A\n", 0, Math.Min(20, data.Length)) == 0;
		}

		/// <summary>
		/// Needs more than four bytes, with the first two both 73 or both 77. The matching flag
		/// selects which of bytes 2 and 3 must be zero; the other must be 42 or 43.
		/// </summary>
		public static bool StartsWithTiff(byte[] data)
		{
			bool leAlign = (data.Length > 4) && (data[0] == 73) && (data[1] == 73);
			bool beAlign = (data.Length > 4) && (data[0] == 77) && (data[1] == 77);

			if((!leAlign && !beAlign) || data[leAlign ? 3 : 2] != 0)
			{
				return false;
			}

			byte c = data[leAlign ? 2 : 3];
			return (c == 42) || (c == 43);
		}

		/// <summary>
		/// RTF is recognised only when a font table marker also appears after the RTF prefix
		/// somewhere in the data.
		/// </summary>
		public static bool ContainsRtf(byte[] data) 
		{
			if(Utilities.IndexOf(data, "{\\rtf") >= 0)
			{
				return (Utilities.IndexOf(data, "\\fonttbl") >= 0);
			}
			
			return false;
		}

		public static bool LanguageNameToType(string name, ref LanguageType outV)
		{
			return Utilities.TryParseEnum(name, LanguageAliases, ref outV);
		}

		/// <summary>
		/// Lazily splits s on commas and yields each recognised language. Unrecognised entries are
		/// skipped and entries are not trimmed. Example: "Japan1,foo,Korea1" yields Japanese then
		/// Korean. An empty string or a trailing comma yields nothing extra.
		/// </summary>
		public static IEnumerable<LanguageType> StringToLanguages(string s)
		{
			LanguageType lang = LanguageType.Latin;
			int i = 0;

			while(i < s.Length)
			{
				int j = s.IndexOf(',', i);
				
				if(LanguageNameToType(j >= 0 ? s.Substring(i, j - i) : s.Substring(i), ref lang))
				{
					yield return lang;
				}

				if(j < 0) break;
				
				i = j + 1;
			}
		}

		/// <summary>
		/// A non-empty GlyphInfo string that starts with a non-digit means no data, and gives an
		/// empty array. Otherwise the integers are grouped into (width, contours, points) triples.
		/// Integer division drops an incomplete last triple, so "500 2 10 0 0 0" gives two glyphs.
		/// </summary>
		internal static GlyphMetric[] GetGlyphMetrics(NDoc doc, int fontID)
		{
			var glyphInfo = doc.GetInfo(fontID, "GlyphInfo");
			bool glyphInfoUnavailable = (glyphInfo.Length > 0) && !char.IsNumber(glyphInfo[0]);

			if(glyphInfoUnavailable)
			{
				return new GlyphMetric[] { };
			}

			int[] data = Utilities.StringToIntArray(glyphInfo);
			GlyphMetric[] glyphs = new GlyphMetric[data.Length / 3];

			for(int i = 0; i < glyphs.Length; ++i)
			{
				glyphs[i] = new GlyphMetric(data[i * 3], data[i * 3 + 1], data[i * 3 + 2]);
			}

			return glyphs;
		}

		/// <summary>
		/// Asks for one glyph ID per character of chars, passing the count and the characters in
		/// the query. A reply starting with a non-digit gives null.
		/// </summary>
		internal static int[] GetEmbeddedFontGlyphIDs(NDoc doc, int fontID, string chars)
		{
			string emfo = doc.GetInfo(fontID, "EmbeddedFontGlyphIDs " + chars.Length + " " + chars);
			bool embeddedFontGlyphIDsUnavailable = (emfo.Length > 0) && !char.IsNumber(emfo[0]);
			
			if(embeddedFontGlyphIDsUnavailable)
			{
				return null;
			}

			return Utilities.StringToIntArray(emfo);
		}

		/// <summary>
		/// The list holds (unicode, code) pairs. SortedList.Add throws on a repeated unicode key.
		/// </summary>
		internal static SortedList<char, char> GetCharToEncoding(NDoc doc, int fontID)
		{
			int[] glyphs = Utilities.StringToIntArray(doc.GetInfo(fontID, "UnicodeToEncoding"));
			SortedList<char, char> dict = new SortedList<char, char>(glyphs.Length / 2);

			for(int i = 0; i < glyphs.Length; i += 2)
			{
				dict.Add((char)glyphs[i], (char)glyphs[i + 1]);
			}

			return dict;
		}

		/// <summary>
		/// Position in the list is the code and the value is its character. Every position is
		/// added.
		/// </summary>
		internal static SortedList<char, char> GetEncodingToChar(NDoc doc, int fontID)
		{
			int[] glyphs = Utilities.StringToIntArray(doc.GetInfo(fontID, "EncodingToUnicode"));
			SortedList<char, char> dict = new SortedList<char, char>(glyphs.Length);

			for(int i = 0; i < glyphs.Length; i++)
			{
				dict.Add((char)i, (char)glyphs[i]);
			}

			return dict;
		}

		/// <summary>
		/// Variable-length records: code, string length, then that many character values. Example:
		/// 5, 2, 70, 71 maps code 5 to a two-character string. One StringBuilder is reused across
		/// records.
		/// </summary>
		internal static SortedList<char, string> GetEncodingToString(NDoc doc, int fontID)
		{
			int[] glyphs = Utilities.StringToIntArray(doc.GetInfo(fontID, "EncodingToString"));
			SortedList<char, string> dict = new SortedList<char, string>();
			StringBuilder sb = null;

			for(int i = 0; i < glyphs.Length; )
			{
				int glyph = glyphs[i++];
				int glyphLength = glyphs[i++];
				
				if(sb == null)
				{
					sb = new StringBuilder(glyphLength);
				}
				else
				{
					sb.Clear();
					if(sb.Capacity < glyphLength) sb.Capacity = glyphLength;
				}

				for(int j = 0; j < glyphLength; ++j)
				{
					sb.Append((char)glyphs[i++]);
				}

				dict.Add((char)glyph, sb.ToString());
			}

			return dict;
		}

		/// <summary>
		/// Position is the character. Negative widths are left out, so only characters with a width
		/// appear.
		/// </summary>
		internal static SortedList<char, int> GetFontWidths(NDoc doc, int fontID)
		{
			int[] widths = Utilities.StringToIntArray(doc.GetInfo(fontID, "AllWidths"));
			SortedList<char, int> dict = new SortedList<char, int>(widths.Length);

			for(int i = 0; i < widths.Length; ++i)
			{
				if(widths[i] >= 0)
				{
					dict.Add((char)i, widths[i]);
				}
			}

			return dict;
		}

		/// <summary>
		/// Prunes the four dictionaries in place. Entries whose glyph lacks usable outlines are
		/// removed, and widths are kept only for characters still in charToEncoding. If glyph
		/// metrics are missing, or the embedded glyph ID lookup fails, nothing is removed.
		/// </summary>
		internal static void CheckGlyphs(NDoc doc, int id, IDictionary<char, char> encodingToChar, IDictionary<char, string> encodingToString, IDictionary<char, char> charToEncoding, IDictionary<char, int> charWidths)
		{
			GlyphMetric[] glyphs = GetGlyphMetrics(doc, id);

			if(glyphs.Length > 0)
			{
				bool success = true;

				// Glyph 0 is forced to zero points, so any mapping to it fails IsOK except for
				// whitespace.
				glyphs[0].Points = 0;

				SortedDictionary<char, GlyphMetric> unicodeGlyphOK = new SortedDictionary<char, GlyphMetric>();
				Dictionary<string, GlyphMetric> stringGlyphOK = new Dictionary<string, GlyphMetric>();
				string encoding = doc.GetInfo(id, "/Encoding*:Text");

				if(encoding == "Identity-H" || encoding == "Identity-V")
				{
					// glyphs are sequential (and may be bogus for encodings beyond 2^16)
					
					for(int i = 0; i < glyphs.Length; ++i)
					{
						char c;
						// With identity encodings the code is the glyph index. A character reached
						// by several codes keeps the last glyph seen.
						if(encodingToChar.TryGetValue((char)i, out c)) unicodeGlyphOK[c] = glyphs[i];
						string t;
						if(encodingToString.TryGetValue((char)i, out t)) stringGlyphOK[t] = glyphs[i];
					}
				}
				else
				{
					// glyphs are min+encoding (and they are right)
					
					StringBuilder builder = new StringBuilder();

					foreach(var kvp in charToEncoding)
					{
						builder.Append(kvp.Key);
					}

					string s = builder.ToString();
					// One glyph ID is requested for every character in charToEncoding. The lookup
					// must return at least as many IDs as characters.
					int[] emfo = GetEmbeddedFontGlyphIDs(doc, id, s);
					
					success = (emfo != null) && (emfo.Length >= s.Length);
					
					if(success)
					{
						for(int i = 0; i < s.Length; ++i)
						{
							unicodeGlyphOK[s[i]] = glyphs[emfo[i]];
						}
	
						foreach(var kvp in encodingToString)
						{
							if(kvp.Value.Length != 0)
							{
								// A multi-character string is judged by the glyph of its first
								// character only, and only if that character is in charToEncoding.
								int k = s.IndexOf(kvp.Value[0]);

								if(k >= 0)
								{
									stringGlyphOK[kvp.Value] = glyphs[emfo[k]];
								}
							}
						}
					}
				}

				if(success)
				{
					// Keys are collected first and removed afterwards, because removing during
					// enumeration would invalidate the enumerator.
					List<char> invalidCharToEncoding = new List<char>();
					
					foreach(var kvp in charToEncoding)
					{
						GlyphMetric gm;
						if(!unicodeGlyphOK.TryGetValue(kvp.Key, out gm) || !gm.IsOK(kvp.Key))
						{
							invalidCharToEncoding.Add(kvp.Key);
						}
					}
					
					foreach(char c in invalidCharToEncoding)
					{
						charToEncoding.Remove(c);
					}
				}

				if(success)
				{
					// String mappings use the plain IsOK, so whitespace strings with no outline
					// points are removed too.
					List<int> invalidEncodingToString = new List<int>();
					
					foreach(var kvp in encodingToString)
					{
						GlyphMetric gm;
						if(!stringGlyphOK.TryGetValue(kvp.Value, out gm) || !gm.IsOK())
						{
							invalidEncodingToString.Add(kvp.Key);
						}
					}

					foreach(int i in invalidEncodingToString)
					{
						char c = (char)i;
						encodingToString.Remove(c);
					}
				}

				if(success)
				{
					List<int> invalidEncodingToChar = new List<int>();

					foreach(var kvp in encodingToChar)
					{
						GlyphMetric gm;
						if(!unicodeGlyphOK.TryGetValue(kvp.Value, out gm) || !gm.IsOK(kvp.Value))
						{
							invalidEncodingToChar.Add(kvp.Key);
						}
					}

					foreach(int i in invalidEncodingToChar)
					{
						char c = (char)i;
						encodingToChar.Remove(c);
					}
				}

				if(success)
				{
					List<char> invalidCharWidth = new List<char>();

					// Runs after charToEncoding has been pruned, so widths are also dropped for
					// the characters removed above.
					foreach(var kvp in charWidths)
					{
						if(!charToEncoding.ContainsKey(kvp.Key))
						{
							invalidCharWidth.Add(kvp.Key);
						}
					}

					foreach(char c in invalidCharWidth)
					{
						charWidths.Remove(c);
					}
				}
			}
		}
	}
}
