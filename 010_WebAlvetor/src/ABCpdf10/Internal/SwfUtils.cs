/*
 * Exports an ABCpdf document as an SWF movie and imports SWF content back into a document as a
 * content stream. Export runs in one of three modes: a single page, one page per frame when the
 * template string starts with the marker header, or pages appended as frames after the body of an
 * existing SWF template file. In every mode, SaveAsSwf passes pages through SwfExporter.PreProcess
 * and Export, then emits root sprites and pending remove tags. It then writes an uncompressed
 * header, followed by a body that is either plain or zlib-wrapped, with a hand-computed Adler-32
 * trailer. The remaining helpers convert .NET values into Flash engine data for FlashVars,
 * validate positive sizes, and choose integer upscale factors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using WebAlvetor.ABCpdf10.Operations;
using WebAlvetor.ABCpdf10.Objects;
using WebAlvetor.FlashEngine;
using WebAlvetor.FlashWrite;

#pragma warning disable 0612

namespace WebAlvetor.ABCpdf10.Internal
{
	static class SwfUtils
	{
		/// <summary>
		/// Builds a fresh header sized from the page metrics. With no usable DPI, the frame bounds
		/// are the scaled page size and both scales are 1. Otherwise each scale is
		/// 5*dpi/(18*pageM.Scale); for example, dpi 72 with Scale 1 gives 360/18 = 20, so a width
		/// of 100 becomes 2000.
		/// </summary>
		private static void GetSwfHeader(SwfExporter.PageMetrics pageM,MSaveTemplateData templateData,ref SwfHeader outHeader,out double outScaleX,out double outScaleY)
		{
			outHeader=new SwfHeader();
			double dpiX=0.0;
			double dpiY=0.0;
			if(templateData!=null)
			{
				dpiX=templateData.MeasureDpiX;
				dpiY=templateData.MeasureDpiY;
				// DPI values not above Epsilon, which covers zero, negatives and NaN, as well as
				// positive infinity, are treated as unset.
				if(!(dpiX>double.Epsilon) || double.IsPositiveInfinity(dpiX)) dpiX=0.0;
				if(!(dpiY>double.Epsilon) || double.IsPositiveInfinity(dpiY)) dpiY=0.0;
			}
			int width=pageM.GetScaledInt(pageM.MaxWidth),height=pageM.GetScaledInt(pageM.MaxHeight);
			if(!(dpiX>0.0) && !(dpiY>0.0))
			{
				outHeader.FrameBounds.Width=width;
				outHeader.FrameBounds.Height=height;
				outScaleX=1.0;
				outScaleY=1.0;
				return;
			}
			// When only one axis has a DPI, that value is used for both axes.
			if(!(dpiX>0.0)) dpiX=dpiY;
			if(!(dpiY>0.0)) dpiY=dpiX;
			outScaleX=5.0*dpiX/(18*pageM.Scale);
			// A zero pageM.Scale makes the division infinite, so the code falls back to the
			// unscaled width.
			if(double.IsInfinity(outScaleX) || double.IsNaN(outScaleX))
			{
				outScaleX=1.0;
				outHeader.FrameBounds.Width=width;
			}
			else
			{
				double scaled=Math.Round(outScaleX*width);
				// A bound that exceeds int range is clamped to int.MaxValue, and the scale is
				// recomputed so that scale times width still matches the clamped bound.
				if(scaled<=2.147483647E+09)
				{
					outHeader.FrameBounds.Width=(int)scaled;
				}
				else
				{
					outHeader.FrameBounds.Width=int.MaxValue;
					outScaleX=int.MaxValue/(double)width;
				}
			}
			outScaleY=5.0*dpiY/(18*pageM.Scale);
			if(double.IsInfinity(outScaleY) || double.IsNaN(outScaleY))
			{
				outScaleY=1.0;
				outHeader.FrameBounds.Height=height;
			}
			else
			{
				double scaled=Math.Round(outScaleY*height);
				if(scaled<=2.147483647E+09)
				{
					outHeader.FrameBounds.Height=(int)scaled;
				}
				else
				{
					outHeader.FrameBounds.Height=int.MaxValue;
					outScaleY=int.MaxValue/(double)height;
				}
			}
		}
		/// <summary>
		/// Emits one RemoveObjectTag per pending entry, walking the list from last to first and
		/// reusing a single tag object. It then clears the list so the next frame starts with no
		/// pending removals.
		/// </summary>
		private static void WriteRemoveObjectTags(SwfExporter processor,List<RemoveObjectTag.Data> removeDataList)
		{
			if(removeDataList==null || removeDataList.Count==0) return;
			var removeObjectTag=new RemoveObjectTag();
			for(int ii=removeDataList.Count;--ii>=0;)
			{
				removeObjectTag.RemoveData=removeDataList[ii];
				processor.WriteControlTag(removeObjectTag);
			}
			removeDataList.Clear();
		}
		public static void SaveAsSwf(Doc doc,Stream stream,string swfTemplate,MSaveTemplateData templateData,out string outErr)
		{
			// A current page ID of 0 means the document has no page to export.
			int docpageID=doc.Page;
			Page mainPage=docpageID==0 ? null : doc.ObjectSoup[docpageID] as Page;
			if(mainPage==null)
			{
				outErr="The Doc is empty.";
				return;
			}
			ushort frameRate=64;
			const string templateHeader="OnePagePerFrame\0ABCpdf";
			// The template string counts as the one-page-per-frame marker only when it begins with
			// the header text; any other non-null string is later opened as an SWF file path.
			bool isTemplateMultiFrame=swfTemplate!=null && swfTemplate.Length>=templateHeader.Length && string.CompareOrdinal(swfTemplate,0,templateHeader,0,templateHeader.Length)==0;
			if(isTemplateMultiFrame && swfTemplate.Length>templateHeader.Length)
			{
				// After the header, options must follow a NUL separator; any other character turns
				// the whole string back into a file path.
				if(swfTemplate[templateHeader.Length]!='\0')
				{
					isTemplateMultiFrame=false;
				}
				else
				{
					const string frameRateStr="FrameRate";
					// Walks NUL-separated entries and acts only on "FrameRate:N". For example, the
					// header followed by "\0FrameRate:30" sets frameRate to 30, while a value that
					// does not parse as ushort keeps the previous rate.
					for(int start=templateHeader.Length+1; ;)
					{
						if(swfTemplate.Length>start+frameRateStr.Length && string.CompareOrdinal(swfTemplate,start,frameRateStr,0,frameRateStr.Length)==0
							&& swfTemplate[start+frameRateStr.Length]==':')
						{
							int num=start+frameRateStr.Length+1;
							int num2=swfTemplate.IndexOf('\0',num);
							string s=num2<0 ? swfTemplate.Substring(num) : swfTemplate.Substring(num,num2-num);
							ushort fr;
							if(ushort.TryParse(s,NumberStyles.AllowLeadingSign,NumberFormatInfo.InvariantInfo,out fr))
							{
								frameRate=fr;
							}
							// When no further NUL exists, num2 is -1, and the check below converts
							// it to the string length, which ends the loop.
							start=num2;
						}
						else
						{
							start=swfTemplate.IndexOf('\0',start);
						}
						if(start<0)
						{
							start=swfTemplate.Length;
						}
						else
						{
							++start;
						}
						if(start>=swfTemplate.Length) break;
					}
				}
			}
			SwfExporter processor=null;
			Stream templateStream=null;
			FileStream templateFileStream=null;
			try
			{
				SwfHeaderReader templateHeaderReader=null;
				if(swfTemplate!=null && !isTemplateMultiFrame)
				{
					// A template file is read only for its header, frame count and highest
					// character ID here; its body is copied in later.
					templateFileStream=new FileStream(swfTemplate,FileMode.Open,FileAccess.Read);
					templateHeaderReader=new SwfHeaderReader();
					outErr=templateHeaderReader.Read(templateFileStream);
					if(outErr!=null) return;
				}
				processor=new SwfExporter(mainPage);
				if(templateData!=null)
				{
					processor.ImageDisplaySmoothing=templateData.ImageDisplaySmoothing;
					processor.JpegQuality=templateData.JpegQuality;
					processor.ReencodeJpeg=templateData.ReencodeJpeg;
				}
				double scaleX=1.0,scaleY=1.0;
				var removeDataList=(List<RemoveObjectTag.Data>)null;
				SwfHeader header=new SwfHeader();
				SwfExporter.SpriteInfo spriteInfo=new SwfExporter.SpriteInfo();
				SwfExporter.PageMetrics pageM=new SwfExporter.PageMetrics();
				if(templateHeaderReader!=null)
				{
					header=templateHeaderReader.Header;
					// Exported character IDs start above the template's highest ID so that the new
					// characters do not reuse the template's IDs.
					processor.CharacterId=(ushort)(templateHeaderReader.MaxCharacterId+3);
				}
				if(templateHeaderReader!=null || isTemplateMultiFrame)
				{
					// All pages are preprocessed before any is exported, so a bad page fails the
					// call before any frame is produced.
					SwfExporter.PageStream[] pageStreams=new SwfExporter.PageStream[doc.PageCount];
					try
					{
						for(int ii=1; ii<=pageStreams.Length; ++ii)
						{
							mainPage=doc.GetPageByNumber(ii);
							if(mainPage==null)
							{
								outErr=string.Format("Page {0} is invalid.",ii);
								return;
							}
							outErr=processor.PreProcess(mainPage,out pageStreams[ii-1].Stream);
							if(outErr!=null) return;
							pageStreams[ii-1].Page=mainPage;
							// In marker mode, size accumulates across pages, and each page keeps a
							// snapshot of the metrics that is restored before that page is
							// exported.
							if(templateHeaderReader==null)
							{
								pageM.IncludeSize(mainPage);
								pageStreams[ii-1].CopyMetrics(pageM);
							}
						}
						if(templateHeaderReader==null)
						{
							removeDataList=new List<RemoveObjectTag.Data>();
							pageM.UpdateScale();
						}
						for(int ii=1; ii<=pageStreams.Length; ++ii)
						{
							// Starting with the second page, the previous page's sprite is emitted
							// to the root as its own frame, and spriteInfo is reset for the next
							// page.
							if(ii>1)
							{
								processor.ExportRootSprite(spriteInfo,false,removeDataList);
								spriteInfo.Clear();
							}
							if(templateHeaderReader==null)
							{
								pageStreams[ii-1].CopyMetricsTo(pageM);
							}
							else
							{
								// With a template file, metrics come from the current page alone.
								// The frame number continues after the template's frames, so page
								// 1 becomes template FrameCount+1.
								pageM.ClearMaxSize();
								pageM.IncludeSize(pageStreams[ii-1].Page);
								pageM.UpdateScale();
							}
							outErr=processor.Export(pageStreams[ii-1],pageM,spriteInfo,templateHeaderReader!=null ? header.FrameCount+ii : 0);
							if(outErr!=null) return;
							if(templateHeaderReader==null)
							{
								// A raw frame rate of 0 marks the header as not yet computed, so
								// GetSwfHeader runs once, on the first page. The real rate is
								// assigned further down.
								if(header.FrameRate.RawUInt16==0)
								{
									header.FrameRate.RawUInt16=1;
									GetSwfHeader(pageM,templateData,ref header,out scaleX,out scaleY);
								}
								spriteInfo=processor.Export(spriteInfo,scaleX,scaleY,true);
								WriteRemoveObjectTags(processor,removeDataList);
							}
						}
						// Keeps the document reachable until every page has been exported.
						GC.KeepAlive(doc);
					}
					finally
					{
						// Runs even on an early error return, releasing raw data for every stream
						// that preprocessing produced.
						for(int ii=pageStreams.Length; --ii>=0;)
						{
							if(pageStreams[ii].Stream!=null) pageStreams[ii].Stream.ClearStreamRawData();
						}
					}
				}
				else
				{
					Render.ContentStream pageStream;
					outErr=processor.PreProcess(mainPage,out pageStream);
					if(outErr==null)
					{
						// The single-page path sizes the output from the page together with
						// doc.Rect.
						pageM.IncludeSize(mainPage,doc.Rect);
						pageM.UpdateScale();
						outErr=processor.Export(mainPage,pageStream,pageM,spriteInfo,0);
					}
					if(outErr==null)
					{
						GetSwfHeader(pageM,templateData,ref header,out scaleX,out scaleY);
						spriteInfo=processor.Export(spriteInfo,scaleX,scaleY,true);
					}
					GC.KeepAlive(doc);
					// Raw stream data is released before any error is returned.
					if(pageStream!=null) pageStream.ClearStreamRawData();
					if(outErr!=null) return;
				}
				if(templateHeaderReader==null)
				{
					// Header fields are chosen here only when there is no template file; with a
					// template, its header is kept. Compression is used only when
					// processor.CompressedByteCount plus 64 is below processor.Position.
					if(processor.FrameCount<=0) spriteInfo.Sprite.FrameDoAction.Insert(0,processor.StopAction);
					header.FrameRate.RawUInt16=frameRate;
					header.Compressed=processor.CompressedByteCount+64<processor.Position;
				}
				// The final root sprite, its pending removals and the end tag are written after
				// all frames.
				processor.ExportRootSprite(spriteInfo,false,removeDataList);
				WriteRemoveObjectTags(processor,removeDataList);
				processor.WriteControlTag(EndTag.Instance);
				long bodyLength=0;
				bool needsEndingShowFrame=false;
				if(templateHeaderReader!=null)
				{
					templateStream=templateHeaderReader.GetBodyStream(templateFileStream);
					if(templateStream==null) throw PDFException.Create("Error was encountered while reading SWF template.");
					bodyLength=templateHeaderReader.BodyLength;
					needsEndingShowFrame=templateHeaderReader.NeedsEndingShowFrame;
				}
				// The length written into the header includes the template body, plus two bytes
				// when a closing ShowFrame tag will be appended after it.
				outErr=processor.WriteUncompressedHeaderTo(stream,ref header,needsEndingShowFrame ? bodyLength+2 : bodyLength);
				if(outErr!=null) return;
				int ilen=(int)bodyLength;
				byte[] buff;
				uint adler=Adler32.InitialValue;
				Stream contentStream=null;
				if(!header.Compressed)
				{
					// An uncompressed body with no template gets an empty buffer. The compressed
					// path always needs at least 4 bytes, because the same buffer later holds the
					// checksum trailer.
					buff=new byte[Math.Min(8192,ilen)];
					contentStream=stream;
				}
				else
				{
					buff=new byte[ilen<=4 ? 4 : Math.Min(8192,ilen)];
					// Writes a two-byte stream header directly; the deflate stream produces only
					// the compressed data, and the checksum is appended manually at the end.
					buff[0]=0x58;
					buff[1]=0x85;
					stream.Write(buff,0,2);
					contentStream=ZlibCompressStream.NewSwfDeflateStream(stream,true);
				}
				try
				{
					var writer=new SwfWriter(contentStream);
					// The compressed overloads also fold the bytes they write into the running
					// Adler-32 checksum.
					if(!header.Compressed)
						processor.WriteCompressableHeaderTo(writer,ref header);
					else
						processor.WriteCompressableHeaderTo(writer,ref header,ref adler);
					if(templateHeaderReader!=null)
					{
						if(ilen>0)
						{
							// The writer is flushed before bytes are copied straight into
							// contentStream, so that buffered header bytes stay ahead of the
							// template body.
							writer.Flush();
							int rCount=Math.Min(8192,ilen),offset=0;
							while(offset<ilen)
							{
								// Copies in chunks of at most 8192 bytes; for example, a
								// 20000-byte body is copied as 8192, 8192 and 3616. A short read
								// is reported as an error.
								if(rCount>ilen-offset) rCount=ilen-offset;
								if(templateStream.Read(buff,0,rCount)!=rCount)
									throw PDFException.Create("Error was encountered while reading swfTemplate.");
								contentStream.Write(buff,0,rCount);
								if(header.Compressed) adler=Adler32.Add(adler,buff,0,rCount);
								offset+=rCount;
							}
						}
						// Template streams are disposed as soon as their body has been copied. The
						// finally block below checks for null before disposing them again.
						if(!object.ReferenceEquals(templateStream,templateFileStream)) templateStream.Dispose();
						templateFileStream.Dispose();
						if(needsEndingShowFrame)
						{
							if(!header.Compressed) ShowFrameTag.Instance.WriteTo(writer);
							else
							{
								// Flushing first leaves only the ShowFrame bytes in the writer's
								// buffer, so AddBufferedAdler adds exactly those bytes to the
								// checksum.
								writer.Flush();
								ShowFrameTag.Instance.WriteTo(writer);
								adler=writer.AddBufferedAdler(adler);
							}
						}
					}
					if(!header.Compressed)
						processor.WriteContentTo(writer);
					else
						processor.WriteContentTo(writer,ref adler);
					writer.Flush();
				}
				finally
				{
					// Disposing the deflate stream completes the compressed data before the
					// trailer is written; the caller's stream itself is never disposed here.
					if(!ReferenceEquals(contentStream,stream)) contentStream.Dispose();
				}
				if(header.Compressed)
				{
					// The Adler-32 checksum is written most-significant byte first, after the
					// compressed data.
					buff[0]=(byte)(adler>>24);
					buff[1]=(byte)(adler>>16);
					buff[2]=(byte)(adler>>8);
					buff[3]=(byte)(adler);
					stream.Write(buff,0,4);
				}
			}
			finally
			{
				if(processor!=null) processor.Dispose();
				if(templateStream!=null && !object.ReferenceEquals(templateStream,templateFileStream)) templateStream.Dispose();
				if(templateFileStream!=null) templateFileStream.Dispose();
			}
		}
		/// <summary>
		/// Imports an SWF file (stringList[0]) or memory block (ptrList[0] with length
		/// int32List[1]) into the document. It returns the invariant-formatted ID of the first
		/// successfully processed multi-frame object, or null. int32List carries the frame unit,
		/// the length, a 64-bit count split low/high in [2] and [3], a flag word, a timeout, a
		/// background colour, a scale mode and an object type.
		/// </summary>
		public static string GetContentStream(Doc doc,int pageId,StreamObject streamObj,IndirectObject dictObj,XRect rect,XTransform transform,int[] int32List,double[] doubleList,string[] stringList,IntPtr[] ptrList,out string outErr)
		{
			if(doc==null || int32List==null || int32List.Length<9 || doubleList==null || doubleList.Length<1 || stringList==null || stringList.Length<1 || ptrList==null || ptrList.Length<1
				|| ptrList[0]==IntPtr.Zero && string.IsNullOrEmpty(stringList[0]))
			{
				outErr="Invalid parameters for SwfVector stream content.";
				return null;
			}
			long elapsedFrameCount;
			int frameUnit=int32List[0];
			switch(frameUnit)
			{
				// Units 0 and 1 select a frame number directly, at least 1. Unit 2 is an elapsed
				// time in milliseconds, converted later using the movie's frame rate. Unit 3 reads
				// its time from doubleList[0].
				case 0: elapsedFrameCount=Math.Max(1,(uint)int32List[2] | ((long)int32List[3])<<32); break;
				case 1: elapsedFrameCount=Math.Max(1,(long)doubleList[0]); break;
				case 2: elapsedFrameCount=(uint)int32List[2] | ((long)int32List[3])<<32; break;
				case 3: elapsedFrameCount=0; break;
				default:
					outErr="Invalid parameters for SwfVector stream content.";
					return null;
			}
			SwfMovie swf;
			if(ptrList[0]==IntPtr.Zero)
			{
				swf=SwfMovie.FromFile(stringList[0],out outErr);
			}
			else
			{
				using(Stream stream=SafeUtils.NewReadPtrStream(ptrList[0],(uint)int32List[1]))
				{
					swf=SwfMovie.FromStream(stream,stringList[0],out outErr);
				}
			}
			if(outErr!=null) return null;
			IndirectObject contentStream=null;
			using(var swfImportOperation=new SwfImportOperation())
			{
				swfImportOperation.ProcessingObject+=delegate(object sender,ProcessingObjectEventArgs e)
				{
					if(e.Info.SourceType==ProcessingSourceType.MultiFrameImage)
					{
						if(e.Info.FrameNumber!=null)
						{
							switch(frameUnit)
							{
								// Converts milliseconds to a 1-based frame; for example, at 24
								// frames per second, 2500 ms gives 24*2500/1000 = 60, which
								// becomes frame 61.
								case 2: e.Info.FrameNumber=(long)(e.Info.FrameRate.Value*elapsedFrameCount/1000)+1L; break;
								case 3: e.Info.FrameNumber=(long)(e.Info.FrameRate.Value*doubleList[0]/1000)+1L; break;
								default: e.Info.FrameNumber=elapsedFrameCount; break;
							}
							// Tags the object so that the ProcessedObject handler can recognise it
							// as the chosen frame.
							e.Tag=e.Info.SourceType;
						}
					}
				};
				swfImportOperation.ProcessedObject+=delegate(object sender,ProcessedObjectEventArgs e)
				{
					if(e.Successful && e.Tag is ProcessingSourceType && (ProcessingSourceType)e.Tag==ProcessingSourceType.MultiFrameImage)
					{
						// Only the first successful multi-frame object is kept.
						if(contentStream==null) contentStream=e.Object;
					}
				};
				if((int32List[4] & 0x1)!=0)
				{
					// The timeout is given in milliseconds; multiplying by 10000 converts it to
					// ticks.
					swfImportOperation.Timeout=TimeSpan.FromTicks(int32List[5]*10000L);
				}
				if((int32List[4] & 0x2)!=0)
				{
					swfImportOperation._defaultBackgroundColor=System.Drawing.Color.FromArgb(int32List[6]);
				}
				if((int32List[4] & 0x4)!=0)
				{
					swfImportOperation._regionRect=rect;
				}
				// Values other than -1 and the four named modes leave the operation's scale mode
				// unchanged.
				switch(int32List[7])
				{
					case -1: swfImportOperation.ContentScaleMode=null; break;
					case (int)ContentScaleMode.ShowAll: swfImportOperation.ContentScaleMode=ContentScaleMode.ShowAll; break;
					case (int)ContentScaleMode.NoBorder: swfImportOperation.ContentScaleMode=ContentScaleMode.NoBorder; break;
					case (int)ContentScaleMode.ExactFit: swfImportOperation.ContentScaleMode=ContentScaleMode.ExactFit; break;
					case (int)ContentScaleMode.NoScale: swfImportOperation.ContentScaleMode=ContentScaleMode.NoScale; break;
				}
				swfImportOperation.Doc=doc;
				var options=SwfImportOptions.DoNotCompressFormXObject;
				if((int32List[4] & 0x8)!=0)
				{
					options|=SwfImportOptions.UseRectAsBBox;
				}
				if(rect!=null)
				{
					var parameters=new SwfParameters();
					// The stage size is the rectangle size multiplied by 20.
					parameters.StageWidth=rect.Width*20;
					parameters.StageHeight=rect.Height*20;
					swfImportOperation.Parameters=parameters;
				}
				swfImportOperation.Import(swf,pageId,(ObjectType)int32List[8],streamObj,dictObj,rect,transform,options);
			}
			if(contentStream!=null) return contentStream.ID.ToString(NumberFormatInfo.InvariantInfo);
			return null;
		}

		/// <summary>
		/// Rounds the value and accepts it only when it falls between 1 and int.MaxValue. The
		/// output is the unrounded value unless rounding lands on a bound: 0.6 gives 1, 2.4 gives
		/// 2.4, while 0.4, NaN and null return false.
		/// </summary>
		public static bool TryGetWithinPositiveInt32(double? v,out double outV)
		{
			if(v==null)
			{
				outV=0;
				return false;
			}
			double rounded=Math.Round(v.Value);
			if(!(rounded>=1 && rounded<=int.MaxValue))
			{
				outV=0;
				return false;
			}
			outV=rounded<=1 ? 1 : rounded>=int.MaxValue ? int.MaxValue : v.Value;
			return true;
		}
		/// <summary>
		/// Converts every value before anything runs, so a conversion exception leaves no variable
		/// set. Inside one context.Run, each variable is then set in turn. An error replaces the
		/// kept one only while the kept one is null or silent, so the first non-silent error is the
		/// one returned.
		/// </summary>
		public static void ApplyFlashVars(SwfMachine machine,IEnumerable<KeyValuePair<string,object>> flashVars)
		{
			var varList=new KeyValueList<string,SwfData>();
			var context=machine.Context;
			var objList=new KeyValueList<object,SwfData.Object>();
			// Reference comparison maps each collection instance to exactly one converted object,
			// so shared or self-referencing collections convert without endless recursion.
			// Distinct collections with equal contents stay separate.
			objList.KeyComparer=new ReferenceEquality();
			foreach(var pair in flashVars)
			{
				if(pair.Key==null) throw new ArgumentNullException("key");
				varList.Add(pair.Key,GetData(pair.Value,context,objList));
			}
			context.Run(new FlashEngine.Execution.SwfEnvironment(machine.Sprite),context.ScopeChain.NewSpriteScopeChain(machine.Sprite.ActionObject),null,0,0,delegate
			{
				SwfData error=null;
				foreach(var soPair in varList)
				{
					SwfData r=SwfSetVariableAction.Execute(context,soPair.Key,soPair.Value);
					if(r!=null && context.ErrorIsNullOrSilent(error)) error=r;
				}
				return error;
			});
		}
		private sealed class ReferenceEquality : IEqualityComparer<object>
		{
			public bool Equals(object v0,object v1)
			{
				return ReferenceEquals(v0,v1);
			}
			public int GetHashCode(object v)
			{
				return v.GetHashCode();
			}
		}
		/// <summary>
		/// Maps primitive .NET values onto Flash data types. Nested name/value collections become
		/// objects, other enumerables become arrays, and any unsupported type throws
		/// ArgumentException.
		/// </summary>
		private static SwfData GetData(object value,FlashEngine.Execution.SwfContext context,KeyValueList<object,SwfData.Object> objList)
		{
			if(value==null) throw new ArgumentNullException("value","value was null while applying FlashVars.");
			switch(Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.Boolean: return SwfData.Boolean.From((bool)value);
				case TypeCode.Char: return new SwfData.String(value.ToString());
				case TypeCode.SByte: return new SwfData.Int32((int)(sbyte)value);
				case TypeCode.Byte: return new SwfData.Int32((int)(byte)value);
				case TypeCode.Int16: return new SwfData.Int32((int)(short)value);
				case TypeCode.UInt16: return new SwfData.Int32((int)(ushort)value);
				case TypeCode.Int32: return new SwfData.Int32((int)value);
				case TypeCode.UInt32:
				{
					uint ov=(uint)value;
					// Integers outside int range become Double rather than wrapping.
					if(ov<=int.MaxValue) return new SwfData.Int32((int)ov);
					return new SwfData.Double((double)ov);
				}
				case TypeCode.Int64:
				{
					long ov=(long)value;
					if(ov>=int.MinValue && ov<=int.MaxValue) return new SwfData.Int32((int)ov);
					return new SwfData.Double((double)ov);
				}
				case TypeCode.UInt64:
				{
					ulong ov=(ulong)value;
					if(ov<=int.MaxValue) return new SwfData.Int32((int)ov);
					return new SwfData.Double((double)ov);
				}
				case TypeCode.Single: return new SwfData.Single((float)value);
				case TypeCode.Double: return new SwfData.Double((double)value);
				case TypeCode.Decimal:
				{
					decimal ov=(decimal)value;
					// Only whole decimals within int range become Int32; for example, 2.5m becomes
					// a Double.
					if(ov>=int.MinValue && ov<=int.MaxValue && ov==decimal.Truncate(ov)) return new SwfData.Int32(decimal.ToInt32(ov));
					return new SwfData.Double((double)ov);
				}
				case TypeCode.String: return new SwfData.String(value.ToString());
				case TypeCode.Object:
				{
					// Of the action values, only Undefined and Null are accepted; any other action
					// value falls through to the exception.
					var actionValue=value as SwfActionValue;
					if(actionValue!=null)
					{
						switch(actionValue.TypeCode)
						{
							case SwfActionDataTypeCode.Undefined: return SwfData.Undefined.Instance;
							case SwfActionDataTypeCode.Null: return SwfData.Null.Instance;
						}
						break;
					}
					var nvPairs=value as IEnumerable<KeyValuePair<string,object>>;
					if(nvPairs!=null)
					{
						int num=objList.IndexOfKey(nvPairs);
						if(num>=0) return objList[num].Value;
						// The object is registered before its members are converted, so a nested
						// reference back to the same collection resolves to it.
						SwfData.Object obj=new SwfData.Object(context.GlobalObject);
						objList.Add(nvPairs,obj);
						foreach(var pair in nvPairs)
						{
							if(pair.Key==null) throw new ArgumentNullException("key");
							obj.Put(context,pair.Key,GetData(pair.Value,context,objList));
						}
						return obj;
					}
					else
					{
						var lis=value as IEnumerable<object>;
						if(lis!=null)
						{
							int num=objList.IndexOfKey(lis);
							if(num>=0) return objList[num].Value;
							SwfData.Array lisObject=new SwfData.Array(context.GlobalObject);
							objList.Add(lis,lisObject);
							var nfi=NumberFormatInfo.InvariantInfo;
							num=0;
							foreach(object listItem in lis)
							{
								// Elements are stored under invariant decimal index names "0", "1"
								// and so on, and Length is set to the element count at the end.
								lisObject.SetProperty(num.ToString(nfi),GetData(listItem,context,objList));
								++num;
							}
							lisObject.Length=(uint)num;
							return lisObject;
						}
					}
					break;
				}
			}
			throw new ArgumentException("The type of value is not supported while applying FlashVars.");
		}

		/// <summary>
		/// For a side shorter than 576, picks the integer factor ceil(576/side) that brings it to
		/// at least 576; for example, a width of 100 gives 6. Returns false when neither factor
		/// exceeds 1.
		/// </summary>
		public static bool GetScale(double width,double height,out double outScaleX,out double outScaleY)
		{
			outScaleX=width<576 && width>double.Epsilon ? Math.Min(2.147483647E+09,Math.Ceiling(576/width-double.Epsilon)) : 1;
			outScaleY=height<576 && width>double.Epsilon ? Math.Min(2.147483647E+09,Math.Ceiling(576/height-double.Epsilon)) : 1;
			if(outScaleX<=1.0000005 && outScaleY<=1.0000005) return false;
			// additionally, try as to keep image in proportion
			if(outScaleX<=20*outScaleY && outScaleY<=20*outScaleX)
			{
				// Applies when the two factors are within 20 times of each other: both become the
				// larger factor. For example, width 100 and height 300 give 6 and 2, and both
				// become 6.
				if(outScaleX<=outScaleY) outScaleX=outScaleY;
				else outScaleY=outScaleX;
			}
			return true;
		}
	}
}
