#if CF
#elif SILVERLIGHT
#else
#pragma warning disable CA1031, CA1041, CA1303, CA1305, CA1308, CA1401, CA1801, CA1819, CA1823, CA1825, CA2105
#pragma warning disable CS0169, CS0423, CS0612, CS1573, CS3021
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using WebAlvetor.ABCpdf11.Operations;

namespace WebAlvetor.ABCpdf11.Internal
{
internal static class SwfUtils
{
	private static void GetSwfHeader(FlashWrite.SwfExporter.PageMetrics pageM, MSaveTemplateData templateData,
	  ref FlashEngine.SwfHeader outHeader, out double outScaleX, out double outScaleY)
	{
		outHeader = new FlashEngine.SwfHeader();

		double dpiX = 0.0, dpiY = 0.0;
		if (templateData != null)
		{
			dpiX = templateData.MeasureDpiX;
			dpiY = templateData.MeasureDpiY;
			if (!(dpiX > double.Epsilon) || double.IsPositiveInfinity(dpiX))
				dpiX = 0.0;
			if (!(dpiY > double.Epsilon) || double.IsPositiveInfinity(dpiY))
				dpiY = 0.0;
		}

		int intWidth = pageM.GetScaledInt(pageM.MaxWidth),
			intHeight = pageM.GetScaledInt(pageM.MaxHeight);

		if (!(dpiX > 0.0) && !(dpiY > 0.0))
		{
			outHeader.FrameBounds.Width = intWidth;
			outHeader.FrameBounds.Height = intHeight;

			outScaleX = outScaleY = 1.0;
			return;
		}
		if (!(dpiX > 0.0))
			dpiX = dpiY;
		if (!(dpiY > 0.0))
			dpiY = dpiX;

		outScaleX = (5.0 * dpiX) / (18.0 * pageM.Scale);
		double scaledV;
		if (double.IsInfinity(outScaleX) || double.IsNaN(outScaleX))
		{
			outScaleX = 1.0;
			outHeader.FrameBounds.Width = intWidth;
		}
		else if ((scaledV = Math.Round(outScaleX * intWidth)) <= int.MaxValue)
			outHeader.FrameBounds.Width = (int)scaledV;
		else
		{
			outHeader.FrameBounds.Width = int.MaxValue;
			outScaleX = int.MaxValue / (double)intWidth;
		}

		outScaleY = (5.0 * dpiY) / (18.0 * pageM.Scale);
		if (double.IsInfinity(outScaleY) || double.IsNaN(outScaleY))
		{
			outScaleY = 1.0;
			outHeader.FrameBounds.Height = intHeight;
		}
		else if ((scaledV = Math.Round(outScaleY * intHeight)) <= int.MaxValue)
			outHeader.FrameBounds.Height = (int)scaledV;
		else
		{
			outHeader.FrameBounds.Height = int.MaxValue;
			outScaleY = int.MaxValue / (double)intHeight;
		}
	}

	private static void WriteRemoveObjectTags(FlashWrite.SwfExporter processor,
	  List<FlashWrite.RemoveObjectTag.Data> removeDataList)
	{
		if (removeDataList == null || removeDataList.Count <= 0)
			return;

		var removeTag = new FlashWrite.RemoveObjectTag();
		for (var n = removeDataList.Count; (--n) >= 0; )
		{
			removeTag.RemoveData = removeDataList[n];
			processor.WriteControlTag(removeTag);
		}
		removeDataList.Clear();
	}

	public static void SaveAsSwf(Doc doc, Stream stream, string swfTemplate, MSaveTemplateData templateData,
	  out string outErr)
	{
		int pageId = doc.Page;
		var page = (pageId == 0) ? null : doc.ObjectSoup[pageId] as Objects.Page;
		if (page == null)
		{
			outErr = "The Doc is empty.";
			return;
		}

		ushort frameRate = 64;
		var mergeToOnePage = false;
		if (swfTemplate != null && swfTemplate.Length >= "OnePagePerFrame\0ABCpdf".Length &&
		  string.CompareOrdinal(swfTemplate, 0, "OnePagePerFrame\0ABCpdf", 0, "OnePagePerFrame\0ABCpdf".Length) == 0)
		{
			mergeToOnePage = true;

			if (swfTemplate.Length > "OnePagePerFrame\0ABCpdf".Length)
			{
				if (swfTemplate["OnePagePerFrame\0ABCpdf".Length] != 0)
					mergeToOnePage = false;
				else
				{
					for (var testI = ("OnePagePerFrame\0ABCpdf".Length + 1); ; )
					{
						if (swfTemplate.Length > testI + "FrameRate".Length &&
						  string.CompareOrdinal(swfTemplate, testI, "FrameRate", 0, "FrameRate".Length) == 0 &&
						  swfTemplate["FrameRate".Length + testI] == ':')
						{
							var substringI = testI + "FrameRate".Length + 1;
							testI = swfTemplate.IndexOf('\0', substringI);

							ushort frameRate2;
							if (ushort.TryParse(
							  (testI < 0) ? swfTemplate.Substring(substringI) : swfTemplate.Substring(substringI, testI - substringI),
							  NumberStyles.AllowLeadingSign, NumberFormatInfo.InvariantInfo, out frameRate2))
								frameRate = frameRate2;
						}
						else
							testI = swfTemplate.IndexOf('\0', testI);
						if (testI < 0)
							testI = swfTemplate.Length;
						else
							++testI;

						if (testI >= swfTemplate.Length)
							break;
					}
				}
			}
		}

		FlashWrite.SwfExporter processor = null;
		Stream templateBodyStream = null, templateStream = null;
		try
		{
			FlashWrite.SwfHeaderReader templateReader = null;
			if (swfTemplate != null && !mergeToOnePage)
			{
				templateStream = new FileStream(swfTemplate, FileMode.Open, FileAccess.Read);
				templateReader = new FlashWrite.SwfHeaderReader();
				if ((outErr = templateReader.Read(templateStream)) != null)
					return;
			}

			processor = new FlashWrite.SwfExporter(page);
			if (templateData != null)
			{
				processor.ImageDisplaySmoothing = templateData.ImageDisplaySmoothing;
				processor.JpegQuality = templateData.JpegQuality;
				processor.ReencodeJpeg = templateData.ReencodeJpeg;
			}

			var scaleX = 1.0;
			var scaleY = 1.0;


			List<FlashWrite.RemoveObjectTag.Data> elementRemoveDataList = null;

			var header = new FlashEngine.SwfHeader();
			var spriteInfo = new FlashWrite.SwfExporter.SpriteInfo();
			var pageMetrics = new FlashWrite.SwfExporter.PageMetrics();

			if (templateReader != null)
			{
				header = templateReader.Header;
				processor.CharacterId = (ushort)(templateReader.MaxCharacterId + 3);
			}

			if (templateReader != null || mergeToOnePage)
			{
				// one page per frame

				var pageStreamArray = new FlashWrite.SwfExporter.PageStream[doc.PageCount];
				try
				{
					for (var multiI = 1; multiI <= pageStreamArray.Length; ++multiI)
					{
						page = doc.GetPageByNumber(multiI);
						if (page == null)
						{
							outErr = string.Format("Page {0} is invalid.", multiI);
							return;
						}

						if ((outErr = processor.PreProcess(page, out pageStreamArray[multiI - 1].Stream)) != null)
							return;
						pageStreamArray[multiI - 1].Page = page;

						if (templateReader == null)
						{
							pageMetrics.IncludeSize(page);
							pageStreamArray[multiI - 1].CopyMetrics(pageMetrics);
						}
					}

					if (templateReader == null)
					{
						elementRemoveDataList = new List<FlashWrite.RemoveObjectTag.Data>();
						pageMetrics.UpdateScale();
					}

					for (var multiI = 1; multiI <= pageStreamArray.Length; ++multiI)
					{
						if (multiI > 1)
						{
							processor.ExportRootSprite(spriteInfo, false, elementRemoveDataList);
							spriteInfo.Clear();
						}

						if (templateReader == null)
							pageStreamArray[multiI - 1].CopyMetricsTo(pageMetrics);
						else
						{
							pageMetrics.ClearMaxSize();
							pageMetrics.IncludeSize(pageStreamArray[multiI - 1].Page);
							pageMetrics.UpdateScale();
						}

						if ((outErr = processor.Export(pageStreamArray[multiI - 1], pageMetrics, spriteInfo,
						  (templateReader != null) ? (header.FrameCount + multiI) : 0)) != null)
							return;
						if (templateReader == null)
						{
							if (header.FrameRate.RawUInt16 == 0)
							{
								header.FrameRate.RawUInt16 = 1;
								GetSwfHeader(pageMetrics, templateData, ref header, out scaleX, out scaleY);
							}

							spriteInfo = processor.Export(spriteInfo, scaleX, scaleY, true);
							WriteRemoveObjectTags(processor, elementRemoveDataList);
						}
					}

					GC.KeepAlive(doc);
				}
				finally
				{
					// dispose
					for (var stream5dispose = pageStreamArray.Length; --stream5dispose >= 0; )
						if (pageStreamArray[stream5dispose].Stream != null)
							pageStreamArray[stream5dispose].Stream.ClearStreamRawData();
				}
			}
			else
			{
				// single page

				Render.ContentStream pageRenderStream;
				if ((outErr = processor.PreProcess(page, out pageRenderStream)) == null)
				{
					pageMetrics.IncludeSize(page, doc.Rect);
					pageMetrics.UpdateScale();
					outErr = processor.Export(page, pageRenderStream, pageMetrics, spriteInfo, 0);
				}
				if (outErr == null)
				{
					GetSwfHeader(pageMetrics, templateData, ref header, out scaleX, out scaleY);
					spriteInfo = processor.Export(spriteInfo, scaleX, scaleY, true);
				}

				GC.KeepAlive(doc);

				if (pageRenderStream != null)
					pageRenderStream.ClearStreamRawData();

				if (outErr != null)
					return;
			}


			if (templateReader == null)
			{
				if (processor.FrameCount <= 0)
					spriteInfo.Sprite.FrameDoAction.Insert(0, processor.StopAction);
				header.FrameRate.RawUInt16 = frameRate;
				header.Compressed = (processor.CompressedByteCount + 64 < processor.Position);
			}

			processor.ExportRootSprite(spriteInfo, false, elementRemoveDataList);
			WriteRemoveObjectTags(processor, elementRemoveDataList);

			processor.WriteControlTag(FlashWrite.EndTag.Instance);


			var bodyLength = 0L;
			var needsEndingShowFrame = false;
			if (templateReader != null)
			{
				templateBodyStream = templateReader.GetBodyStream(templateStream);
				if (templateBodyStream == null)
					throw PDFException.Create("Error was encountered while reading SWF template.");
				bodyLength = templateReader.BodyLength;
				needsEndingShowFrame = templateReader.NeedsEndingShowFrame;
			}

			if ((outErr = processor.WriteUncompressedHeaderTo(stream, ref header,
			  needsEndingShowFrame ? (bodyLength + 2) : bodyLength)) != null)
				return;

			var templateBodyLength = (int)bodyLength;
			var checkSum = 1U;
			byte[] buffer;
			Stream adlerStream = null;
			if (!header.Compressed)
			{
				buffer = new byte[Math.Min(8192, templateBodyLength)];
				adlerStream = stream;
			}
			else
			{
				buffer = new byte[(templateBodyLength <= 4) ? 4 : Math.Min(8192, templateBodyLength)];
				buffer[0] = (byte)'X';
				buffer[1] = (byte)0x85;
				stream.Write(buffer, 0, 2);

				adlerStream = FlashEngine.ZlibCompressStream.NewSwfDeflateStream(stream, true);
			}
			try
			{
				var writer = new FlashWrite.SwfWriter(adlerStream);

				if (!header.Compressed)
					processor.WriteCompressableHeaderTo(writer, ref header);
				else
					processor.WriteCompressableHeaderTo(writer, ref header, ref checkSum);

				if (templateReader != null)
				{
					if (templateBodyLength > 0)
					{
						writer.Flush();

						var toRead = Math.Min(8192, templateBodyLength);
						for (var n = 0; n < templateBodyLength; )
						{
							if (toRead > (templateBodyLength - n))
								toRead = templateBodyLength - n;

							if (templateBodyStream.Read(buffer, 0, toRead) != toRead)
								throw PDFException.Create("Error was encountered while reading swfTemplate.");
							adlerStream.Write(buffer, 0, toRead);

							if (header.Compressed)
								checkSum = FlashEngine.Adler32.Add(checkSum, buffer, 0, toRead);

							n += toRead;
						}
					}

					if (templateBodyStream != templateStream)
						templateBodyStream.Dispose();
					templateStream.Dispose();

					if (needsEndingShowFrame)
					{
						if (!header.Compressed)
							FlashWrite.ShowFrameTag.Instance.WriteTo(writer);
						else
						{
							writer.Flush();
							FlashWrite.ShowFrameTag.Instance.WriteTo(writer);
							checkSum = writer.AddBufferedAdler(checkSum);
						}
					}
				}

				if (!header.Compressed)
					processor.WriteContentTo(writer);
				else
					processor.WriteContentTo(writer, ref checkSum);


				writer.Flush();
			}
			finally
			{
				if (adlerStream != stream)
					adlerStream.Dispose();
			}

			if (header.Compressed)
			{
				buffer[0] = (byte)(checkSum >> 24);
				buffer[1] = (byte)(checkSum >> 16);
				buffer[2] = (byte)(checkSum >> 8);
				buffer[3] = (byte)(checkSum);
				stream.Write(buffer, 0, 4);
			}
		}
		finally
		{
			// dispose
			if (processor != null)
				processor.Dispose();

			if (templateBodyStream != null && templateBodyStream != templateStream)
				templateBodyStream.Dispose();

			if (templateStream != null)
				templateStream.Dispose();
		}
	}

	public static string GetContentStream(Doc doc, int pageId, Objects.StreamObject streamObj,
	  Objects.IndirectObject dictObj, XRect rect, XTransform transform, int[] int32List,
	  double[] doubleList, string[] stringList, IntPtr[] ptrList, out string outErr)
	{
		if (doc == null ||
		  int32List == null || int32List.Length < 9 || doubleList == null || doubleList.Length < 1 ||
		  stringList == null || stringList.Length < 1 || ptrList == null || ptrList.Length < 1 ||
		  (ptrList[0] == IntPtr.Zero && string.IsNullOrEmpty(stringList[0])))
		{
			outErr = "Invalid parameters for SwfVector stream content.";
			return null;
		}

		long elapsedFrameCount;
		switch (int32List[0])
		{
			case 0:
				elapsedFrameCount = Math.Max(1L, (uint)int32List[2] | ((long)int32List[3] << 32)); break;
			case 1:
				elapsedFrameCount = Math.Max(1L, (long)doubleList[0]); break;
			case 2:
				elapsedFrameCount = (uint)int32List[2] | ((long)int32List[3] << 32); break;
			case 3:
				elapsedFrameCount = 0L; break;
			default:
				outErr = "Invalid parameters for SwfVector stream content.";
				return null;
		}

		FlashEngine.SwfMovie srcMovie;
		if (ptrList[0] == IntPtr.Zero)
			srcMovie = FlashEngine.SwfMovie.FromFile(stringList[0], out outErr);
		else using (var pageStream = SafeUtils.NewReadPtrStream(ptrList[0], (uint)int32List[1]))
				srcMovie = FlashEngine.SwfMovie.FromStream(pageStream, stringList[0], out outErr);
		if (outErr != null)
			return null;

		Objects.IndirectObject contentStream = null;
		using (var op = new Operations.SwfImportOperation())
		{
			op.ProcessingObject += (sender, e) =>
			{
				if (e.Info.SourceType == ProcessingSourceType.MultiFrameImage)
				{
					if (e.Info.FrameNumber.HasValue)
					{
						switch (int32List[0])
						{
							case 2:
								e.Info.FrameNumber = 1L + (long)(e.Info.FrameRate.Value * elapsedFrameCount / 1000.0);
								break;

							case 3:
								e.Info.FrameNumber = 1L + (long)(e.Info.FrameRate.Value * doubleList[0] / 1000.0);
								break;

							default:
								e.Info.FrameNumber = elapsedFrameCount;
								break;
						}

						e.Tag = ProcessingSourceType.MultiFrameImage;
					}
				}
			};
			op.ProcessedObject += (sender, e) =>
			{
				if (e.Successful && e.Tag is ProcessingSourceType &&
				  (ProcessingSourceType)e.Tag == ProcessingSourceType.MultiFrameImage && contentStream == null)
					contentStream = e.Object;
			};

			if ((int32List[4] & 1) != 0) // UseTimeout
				op.Timeout = TimeSpan.FromTicks(int32List[5] * 10000L);
			if ((int32List[4] & 2) != 0) // UseDefaultBackgroundColor
				op._defaultBackgroundColor = Color.FromArgb(int32List[6]);
			if ((int32List[4] & 4) != 0) // UseRegionRect
				op._regionRect = rect;

			switch (int32List[7])
			{
				case -1: op.ContentScaleMode = null; break;
				case 0: op.ContentScaleMode = ContentScaleMode.ShowAll; break;
				case 1: op.ContentScaleMode = ContentScaleMode.NoBorder; break;
				case 2: op.ContentScaleMode = ContentScaleMode.ExactFit; break;
				case 3: op.ContentScaleMode = ContentScaleMode.NoScale; break;
			}

			op.Doc = doc;

			var options = SwfImportOptions.DoNotCompressFormXObject;
			if ((int32List[4] & 8) != 0) // UseRectAsBBox
				options |= SwfImportOptions.UseRectAsBBox;

			if (rect != null)
				op.Parameters = new SwfParameters()
				{
					StageWidth = (rect.Width * 20.0),
					StageHeight = (rect.Height * 20.0)
				};

			op.Import(srcMovie, pageId, ((ObjectType)int32List[8]), streamObj, dictObj, rect, transform, options);
		}

		if (contentStream != null)
			return contentStream.ID.ToString(NumberFormatInfo.InvariantInfo);
		return null;
	}

	public static bool TryGetWithinPositiveInt32(double? v, out double outV)
	{
		if (!v.HasValue)
		{
			outV = 0.0;
			return false;
		}

		var v1 = Math.Round(v.Value);
		if (!(v1 >= 1.0) || !(v1 <= int.MaxValue))
		{
			outV = 0.0;
			return false;
		}
		outV = (v1 <= 1.0) ? 1.0 : ((v1 >= int.MaxValue) ? int.MaxValue : v.Value);
		return true;
	}

	private sealed class ReferenceEquality : IEqualityComparer<object>
	{
		public bool Equals(object v0, object v1) { return v0 == v1; }
		public int GetHashCode(object v) { return v.GetHashCode(); }
	}

	public static void ApplyFlashVars(FlashEngine.SwfMachine machine,
	  IEnumerable<KeyValuePair<string, object>> flashVars)
	{
		var varList = new FlashEngine.KeyValueList<string, FlashEngine.SwfData>();
		var context = machine.Context;

		var objList = new FlashEngine.KeyValueList<object, FlashEngine.SwfData.Object>();
		objList.KeyComparer = new ReferenceEquality();

		foreach (var pair in flashVars)
		{
			if (pair.Key == null)
				throw new ArgumentNullException("key");
			varList.Add(pair.Key, GetData(pair.Value, context, objList));
		}

		var exception = context.Run(
		  new FlashEngine.Execution.SwfEnvironment(machine.Sprite),
		  context.ScopeChain.NewSpriteScopeChain(machine.Sprite.ActionObject), null, 0, 0,
		  () =>
		  {
			  FlashEngine.SwfData exception2 = null;
			  foreach (var pair in varList)
			  {
				  var exception3 = FlashEngine.SwfSetVariableAction.Execute(context, pair.Key, pair.Value);
				  if (exception3 != null && context.ErrorIsNullOrSilent(exception2))
					  exception2 = exception3;
			  }
			  return exception2;
		  });
	}

	private static FlashEngine.SwfData GetData(object value, FlashEngine.Execution.SwfContext context,
	  FlashEngine.KeyValueList<object, FlashEngine.SwfData.Object> objList)
	{
		if (value == null)
			throw new ArgumentNullException("value", "value was null while applying FlashVars.");

		switch (Type.GetTypeCode(value.GetType()))
		{
			case TypeCode.Boolean:
				return FlashEngine.SwfData.Boolean.From((bool)value);
			case TypeCode.Char:
				return new FlashEngine.SwfData.String(value.ToString());
			case TypeCode.SByte:
				return new FlashEngine.SwfData.Int32((sbyte)value);
			case TypeCode.Byte:
				return new FlashEngine.SwfData.Int32((byte)value);
			case TypeCode.Int16:
				return new FlashEngine.SwfData.Int32((short)value);
			case TypeCode.UInt16:
				return new FlashEngine.SwfData.Int32((ushort)value);
			case TypeCode.Int32:
				return new FlashEngine.SwfData.Int32((int)value);
			case TypeCode.UInt32:
				var uint32 = (uint)value;
				if (uint32 <= int.MaxValue) return new FlashEngine.SwfData.Int32((int)uint32);
				else return new FlashEngine.SwfData.Double(uint32);
			case TypeCode.Int64:
				var int64 = (long)value;
				if (int64 >= int.MinValue && int64 <= int.MaxValue) return new FlashEngine.SwfData.Int32((int)int64);
				else return new FlashEngine.SwfData.Double(int64);
			case TypeCode.UInt64:
				var uint64 = (ulong)value;
				if (uint64 <= int.MaxValue) return new FlashEngine.SwfData.Int32((int)uint64);
				else return new FlashEngine.SwfData.Double(uint64);
			case TypeCode.Single:
				return new FlashEngine.SwfData.Single((float)value);
			case TypeCode.Double:
				return new FlashEngine.SwfData.Double((double)value);
			case TypeCode.Decimal:
				var decimal0 = (decimal)value;
				if (decimal0 >= int.MinValue && decimal0 <= int.MaxValue &&
				  decimal0 == decimal.Truncate(decimal0))
					return new FlashEngine.SwfData.Int32(decimal.ToInt32(decimal0));
				else
					return new FlashEngine.SwfData.Double((double)decimal0);
			case TypeCode.String:
				return new FlashEngine.SwfData.String(value.ToString());

			case TypeCode.Object:
				{
					var actionValue = value as Operations.SwfActionValue;
					if (actionValue != null)
					{
						switch (actionValue.TypeCode)
						{
							case Operations.SwfActionDataTypeCode.Undefined:
								return FlashEngine.SwfData.Undefined.Instance;
							case Operations.SwfActionDataTypeCode.Null:
								return FlashEngine.SwfData.Null.Instance;
						}
						break;
					}

					int keyI;

					var enumerablePropertyList = value as IEnumerable<KeyValuePair<string, object>>;
					if (enumerablePropertyList != null)
					{
						keyI = objList.IndexOfKey(enumerablePropertyList);
						if (keyI >= 0)
							return objList[keyI].Value;

						var objData = new FlashEngine.SwfData.Object(context.GlobalObject);
						objList.Add(enumerablePropertyList, objData);

						foreach (var property in enumerablePropertyList)
						{
							if (property.Key == null)
								throw new ArgumentNullException("key");

							objData.Put(context, property.Key, GetData(property.Value, context, objList));
						}
						return objData;
					}

					var enumerableElementList = value as IEnumerable<object>;
					if (enumerableElementList != null)
					{
						keyI = objList.IndexOfKey(enumerableElementList);
						if (keyI >= 0)
							return objList[keyI].Value;

						var arrayData = new FlashEngine.SwfData.Array(context.GlobalObject);
						objList.Add(enumerableElementList, arrayData);

						var invariantInfo = NumberFormatInfo.InvariantInfo;
						keyI = 0;
						foreach (var element in enumerableElementList)
						{
							arrayData.SetProperty(keyI.ToString(invariantInfo), GetData(element, context, objList));
							++keyI;
						}

						arrayData.Length = (uint)keyI;
						return arrayData;
					}
				}
				break;
		}

		throw new ArgumentException("The type of value is not supported while applying FlashVars.");
	}

	public static bool GetScale(double width, double height, out double outScaleX, out double outScaleY)
	{
		outScaleX = (width < 576.0 && width > double.Epsilon) ? Math.Min(int.MaxValue, Math.Ceiling(576.0 / width - double.Epsilon)) : 1.0;
		outScaleY = (height < 576.0 && width > double.Epsilon) ? Math.Min(int.MaxValue, Math.Ceiling(576.0 / height - double.Epsilon)) : 1.0;

		if (!(outScaleX > 1.0000005 || outScaleY > 1.0000005))
			return false;

		// enforce maximum ratio
		if (outScaleX <= 20.0 * outScaleY && outScaleY <= 20.0 * outScaleX)
		{
			if (outScaleX <= outScaleY)
				outScaleX = outScaleY;
			else
				outScaleY = outScaleX;
		}

		return true;
	}
}
}
#pragma warning restore CA1031, CA1041, CA1303, CA1305, CA1308, CA1401, CA1801, CA1819, CA1823, CA1825, CA2105
#pragma warning restore CS0169, CS0423, CS0612, CS1573, CS3021
#endif
