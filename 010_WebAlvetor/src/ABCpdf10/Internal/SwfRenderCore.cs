/*
 * Renders the current frame of a Flash movie into PDF content and attaches it to a page, a form
 * XObject or a new graphic stream of a document. The caller builds the core around an operation
 * and a movie, moves the machine to the wanted frame with AdvanceMachine, then calls Render.
 * Render builds a stage matrix from the scale mode and alignment (AlignMatrix does the fitted
 * cases) and pushes it onto the renderer's graphics state. It hooks resource-lookup delegates and
 * per-image events around the renderer run, then writes the produced content, resources and
 * bounding box into the target objects. Render returns null on most failures and leaves the
 * graphics state restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebAlvetor.FlashEngine;
using WebAlvetor.ABCpdf10.Atoms;
using WebAlvetor.ABCpdf10.Objects;

namespace WebAlvetor.ABCpdf10.Internal
{
	/// <summary>
	/// Holds one movie, the machine that plays it, the operation supplying options and callbacks,
	/// and the template used to build per-image processing info.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	internal struct SwfRenderCore<ProcessingInfoT, OperationT>
		where ProcessingInfoT : struct, IProcessingInfo
		where OperationT : struct, IOperation<ProcessingInfoT>
	{
		/// <summary>
		/// Supplies timeouts, scale and alignment overrides, an optional region and the image
		/// callbacks used during Render.
		/// </summary>
		private OperationT _operation;
		private SwfMovie _movie;
		/// <summary>
		/// Created from _movie in the constructor; its current frame is what Render draws.
		/// </summary>
		private SwfMachine _machine;
		/// <summary>
		/// Passed to NewProcessingInfo for each image or image mask met while rendering; starts as
		/// the default value.
		/// </summary>
		private ProcessingInfoT _infoTemplate;


		public SwfRenderCore(OperationT operation, SwfMovie movie)
		{
			_operation = operation;
			_movie = movie;
			_machine = new SwfMachine(_movie);
			_infoTemplate = new ProcessingInfoT();
		}

		public SwfMovie Movie
		{
			get { return _movie; }
		}

		public SwfMachine Machine
		{
			get { return _machine; }
		}

		public ProcessingInfoT InfoTemplate
		{
			get { return _infoTemplate; }
			set { _infoTemplate = value; }
		}

		public System.Drawing.Color? BackgroundColor
		{
			get { return _machine.Sprite.DisplayList.BackgroundColor; }
		}

		/// <summary>
		/// Plays the machine forward to the given absolute frame count. Counts below 1, or below
		/// the frames already played, return false because the machine is only advanced here. An
		/// equal count returns true without advancing.
		/// </summary>
		public bool AdvanceMachine(long elapsedFrameCount)
		{
			if (elapsedFrameCount < 1L || elapsedFrameCount < _machine.ElapsedFrameCount)
			{
				return false;
			}

			// The timeout is measured from this call, so each call gets the full time span; with
			// no timeout the machine's limit is cleared.
			_machine.Timeout = _operation.HasTimeout ? (DateTime?)(DateTime.Now + _operation.TimeoutValue) : null;

			// Advance is called once per pass, so reaching frame 10 from frame 3 takes seven
			// passes.
			while (_machine.ElapsedFrameCount < elapsedFrameCount)
			{
				_machine.Advance();
			}
			return true;
		}

		/// <summary>
		/// Fills outMatrix with scale (Matrix00, Matrix11) and translation (Matrix20, Matrix21)
		/// mapping stage bounds into rect. The y scale is negated to flip the axis. A finite scale
		/// is used as given. Negative infinity fits the whole stage inside rect and positive
		/// infinity fills rect.
		/// </summary>
		private static void AlignMatrix(SwfData.StageAlign align, double scale, DirectRect rect, RectD bounds, MatrixD outMatrix)
		{
			bool hasHeightRatio = false;
			bool hasWidthRatio = false;

			double widthRatio = scale;
			double heightRatio = -scale;

			// Example: rect 200x100, bounds 400x400 gives widthRatio 0.5 and heightRatio -0.25.
			// For negative infinity the test is false == true, so the else branch sets widthRatio
			// to 0.25. Both axes then scale by 0.25 and the stage fits.
			if (Double.IsInfinity(scale))
			{
				widthRatio = rect.Width/bounds.Width;
				heightRatio = -rect.Height/bounds.Height;
				// Positive infinity picks the larger magnitude and negative infinity the smaller.
				// The chosen axis is pinned to rect's edge and the other axis is centred or
				// aligned below.
				if (Double.IsPositiveInfinity(scale) == (Math.Abs(widthRatio) > Math.Abs(heightRatio)))
				{
					outMatrix.Matrix20 = rect.Left - bounds.X*widthRatio;
					// Copies the magnitude of the chosen ratio but keeps this axis's own sign, so
					// the y flip survives.
					heightRatio = (widthRatio < 0) == (heightRatio < 0) ? widthRatio : -widthRatio;
					hasHeightRatio = true;
				}
				else
				{
					outMatrix.Matrix21 = rect.Top - bounds.Y*heightRatio;
					widthRatio = (widthRatio < 0) == (heightRatio < 0) ? heightRatio : -heightRatio;
					hasWidthRatio = true;
				}
			}

			outMatrix.Matrix00 = widthRatio;
			outMatrix.Matrix11 = heightRatio;

			// Only the axis whose ratio was not copied takes its offset from the alignment flags.
			// The axis already pinned above keeps its translation.
			if (!hasHeightRatio)
			{
				switch (align & SwfData.StageAlign.HorizontalMask)
				{
					case SwfData.StageAlign.Left:
						outMatrix.Matrix20 = rect.Left - bounds.X*widthRatio;
						break;
					case SwfData.StageAlign.Right:
						outMatrix.Matrix20 = rect.Right - (bounds.X + bounds.Width)*widthRatio;
						break;
					default:
						outMatrix.Matrix20 = rect.Left + rect.Width/2 - (bounds.X + bounds.Width/2)*widthRatio;
						break;
				}
			}

			if (!hasWidthRatio)
			{
				switch (align & SwfData.StageAlign.VerticalMask)
				{
					case SwfData.StageAlign.Top:
						outMatrix.Matrix21 = rect.Top - bounds.Y*heightRatio;
						break;
					case SwfData.StageAlign.Bottom:
						outMatrix.Matrix21 = rect.Bottom - (bounds.Y + bounds.Height)*heightRatio;
						break;
					default:
						outMatrix.Matrix21 = rect.Bottom + rect.Height/2 - (bounds.Y + bounds.Height/2)*heightRatio;
						break;
				}
			}
		}

		/// <summary>
		/// Draws the machine's sprite and returns the stream that received the content, or null on
		/// failure. pageId 0 adds a page, -1 uses the current page (adding one if none), a larger
		/// id names an existing page, and anything below -1 targets no page. For a page target that
		/// is not a form XObject, the drawing goes straight into the page dictionary.
		/// </summary>
		public IndirectObject Render(Doc doc, SwfPdfRenderer renderer, RectD backgroundRegion, RectD clipRegion, int pageId, ObjectType streamTypeCode, 
			StreamObject streamObj, IndirectObject dictObj, XRect rect, XTransform transform, SwfImportOptions options, ref SwfPreRenderData data)
		{
			if (dictObj != null && !(dictObj.Atom is DictAtom))
			{
				return null;
			}

			if (rect == null)
			{
				return null;
			}

			// get the SWF bounds
			RectD stageBounds = _machine.StageBounds;

			// give up now if the swf is empty
			if (!(stageBounds.Width > 0 && stageBounds.Height > 0))
			{
				return null;
			}

			DirectRect directRect = rect.DirectRect;
			MatrixD stageMatrix = new MatrixD();

			// Operation settings override the scale mode and alignment stored in the movie.
			SwfData.ScaleMode scaleMode = _operation.HasContentScaleMode ? _operation.ContentScaleModeValue : _machine.ScaleMode;
			SwfData.StageAlign stageAlign = _operation.HasContentAlign ? _operation.ContentAlignValue : _machine.StageAlign;

			switch (scaleMode)
			{
				case SwfData.ScaleMode.ShowAll:
					AlignMatrix(stageAlign, double.NegativeInfinity, directRect, stageBounds, stageMatrix);
					break;
				case SwfData.ScaleMode.NoBorder:
					AlignMatrix(stageAlign, double.PositiveInfinity, directRect, stageBounds, stageMatrix);
					break;
				case SwfData.ScaleMode.ExactFit:
					double widthRatio = directRect.Width / stageBounds.Width;
					double heightRatio = -directRect.Height / stageBounds.Height;

					stageMatrix.Matrix00 = widthRatio;
					stageMatrix.Matrix11 = heightRatio;
					stageMatrix.Matrix20 = directRect.Left - stageBounds.X * widthRatio;
					stageMatrix.Matrix21 = directRect.Top - stageBounds.Y * heightRatio;
					break;
				case SwfData.ScaleMode.NoScale:
					// NoScale passes a finite scale, so AlignMatrix uses it directly for x and
					// negated for y, then applies only the alignment offsets.
					AlignMatrix(stageAlign, 0.05, directRect, stageBounds, stageMatrix);

					// The pre-render data can shift and rescale the stage matrix after alignment.
					if (data.HasTransform)
					{
						stageMatrix.Translate(data.TranslateX, data.TranslateY);
						stageMatrix.Scale(data.ScaleX, data.ScaleY);
					}
					break;
				default:
					// Unknown modes fall back to ExactFit when the operation chose the mode, and
					// to ShowAll when the movie did.
					if (_operation.HasContentScaleMode)
					{
						goto case SwfData.ScaleMode.ExactFit;
					}
					else
					{
						goto case SwfData.ScaleMode.ShowAll;
					}
			}


			// A zero scale would collapse the drawing and make the matrix non-invertible, which
			// the region step below needs.
			if (StaticMath.DoubleIsZero(stageMatrix.Matrix00) || StaticMath.DoubleIsZero(stageMatrix.Matrix11))
			{
				return null;
			}

			//
			// prepare the content stream
			//

			PdfGraphics gs = renderer.Graphics;
			gs.ClearContent();
			// Every early return from here on calls Restore first, so this Save stays balanced.
			gs.Save();

			if (transform != null)
			{
				double[] elements = transform.Elements;
				MatrixD extMatrix = new MatrixD(elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);
				// The caller's transform is applied before the stage matrix, so the stage
				// placement happens inside it. An identity or non-invertible transform is skipped
				// rather than treated as a failure.
				if (!extMatrix.IsIdentity && extMatrix.IsInvertible && !gs.TryConcatenateMatrix(extMatrix))
				{
					gs.Restore();
					return null;
				}
			}
			if (!gs.TryConcatenateMatrix(stageMatrix))
			{
				gs.Restore();
				return null;
			}

			gs.SetExternalMatrix();

			StreamObject newObj = null;

			Page page = null;
			if (pageId >= -1)
			{
				if (pageId == 0)
				{
					pageId = doc.AddPage();
					page = doc.ObjectSoup[pageId] as Page;
				}
				else if (pageId == -1)
				{
					pageId = doc.Page;
					if (pageId == 0)
					{
						doc.Page = pageId = doc.AddPage();
					}
					page = doc.ObjectSoup[pageId] as Page;
				}
				else
				{
					page = doc.ObjectSoup[pageId] as Page;
				}
				if (page == null)
				{
					gs.Restore();
					return null;
				}
				// Only a form XObject keeps the passed stream. Any other page target draws into
				// the page dictionary, with no stream to append to.
				if (streamTypeCode != ObjectType.FormXObject)
				{
					dictObj = page;
					streamObj = null;
				}
			}
			if (dictObj == null)
			{
				// A default type code means a plain graphic stream; the new object is registered
				// in the document before use.
				var stm = NIndirectObject.NewFromTypeCode(streamTypeCode == default(ObjectType) ? ObjectType.Graphic : streamTypeCode);
				newObj = stm.IsNull ? null : IndirectObjectFactory.Create(stm, null) as StreamObject;
				if (newObj == null)
				{
					gs.Restore();
					return null;
				}

				streamObj = null;

				doc.ObjectSoup.Add(newObj);

				dictObj = newObj;
			}

			DictAtom mainDict = (DictAtom)dictObj.Atom;
			DictAtom resources = null;

			// Lambdas inside a struct cannot reach instance members of this, so the event handlers
			// capture local copies of the operation and template.
			OperationT operation = _operation;
			ProcessingInfoT infoTemplate = _infoTemplate;

			renderer.ClearObjectEvents();
			renderer.DefaultBackgroundColor = _operation.DefaultBackgroundColor;

			double regionX;
			double regionY;
			double regionWidth;
			double regionHeight;
			// The operation's region is in output coordinates. It is mapped back through the
			// inverse stage matrix into stage units, and its height is negated because the stage
			// matrix flips y. Example: stage scale 0.5/-0.5 gives an inverse of 2/-2, so a height
			// of 100 becomes -200 and then 200.
			if (_operation.GetRegion(out regionX, out regionY, out regionWidth, out regionHeight))
			{
				var invertedStageMatrix = stageMatrix.Clone();
				invertedStageMatrix.Invert();
				var rendererRect = new RectD();

				if (!data.HasTransform)
				{
					invertedStageMatrix.TransformPoint(regionX, regionY, out rendererRect.X, out rendererRect.Y);
					invertedStageMatrix.TransformVector(regionWidth, regionHeight, out rendererRect.Width, out rendererRect.Height);
				}
				else
				{
					invertedStageMatrix.TransformPoint(data.ScaleX * (regionX + data.TranslateX), data.ScaleY * (regionY + data.TranslateY), 
						out rendererRect.X, out rendererRect.Y);
					invertedStageMatrix.TransformVector(data.ScaleX * regionWidth, data.ScaleY * regionHeight, 
						out rendererRect.Width, out rendererRect.Height);
				}
				rendererRect.Height = -rendererRect.Height;

				renderer.BackgroundRegion = rendererRect;
				renderer.ClipRegion = rendererRect;
			}
			else
			{
				// A missing region, or one with zero or negative size, switches off background or
				// clipping.
				if (backgroundRegion == null || backgroundRegion.Width <= 0 || backgroundRegion.Height <= 0)
				{
					renderer.BackgroundRegion = null;
				}
				else
				{
					renderer.BackgroundRegion = backgroundRegion;
				}

				if (clipRegion == null || clipRegion.Width <= 0 || clipRegion.Height <= 0)
				{
					renderer.ClipRegion = null;
				}
				else
				{
					renderer.ClipRegion = clipRegion;
				}
			}

			PdfResourceDictionary resourceDict = gs.ResourceDictionary;

			// Tells the resource dictionary whether a name already exists under a category of the
			// target's Resources. Resources is resolved on first use and cached in the captured
			// variable. Because dictObj, mainDict and resources are captured variables,
			// reassigning them later changes what this lambda reads.
			PdfResourceDictionary.HasKeyMethod hasKey = (dictKey, key) =>
			{
				if (resources == null)
				{
					resources = dictObj.Resolve(mainDict["Resources"]) as DictAtom;
					if (resources == null)
					{
						return false;
					}
				}
				var dictObject = dictObj.Resolve(resources[dictKey]) as DictAtom;
				if (dictObject == null)
				{
					return false;
				}
				return dictObject.Contains(key);
			};

			// Finds an existing resource name whose reference resolves to the same object, by
			// identity or matching ID and generation, so the object can be reused instead of added
			// twice.
			PdfResourceDictionary.FindReferenceMethod findReference = (dictKey, obj) =>
			{
				if (resources == null)
				{
					resources = dictObj.Resolve(mainDict["Resources"]) as DictAtom;
					if (resources == null)
					{
						return null;
					}
				}
				var dictObject = dictObj.Resolve(resources[dictKey]) as DictAtom;
				if (dictObject == null)
				{
					return null;
				}
				var os = doc.ObjectSoup;
				foreach (var kv in dictObject)
				{
					var refAtom = kv.Value as RefAtom;
					if (refAtom != null)
					{
						var io = refAtom.Resolve(os);
						if (io == obj ||
							(io != null && io.ID == obj.ID && io.Gen == obj.Gen))
						{
							return kv.Key;
						}
					}
				}
				return null;
			};

			try
			{
				resourceDict.HasKey = hasKey;
				resourceDict.FindReference = findReference;

				// Only images and image masks build processing info from the template. Position
				// and background are cleared, and the operation's result is kept as the event tag.
				renderer.ProcessingObject += (sender, e) =>
				{
					ProcessingInfoT info = new ProcessingInfoT();
					switch (e.SourceType)
					{
						case SwfPdfRenderer.ProcessingSourceType.Image:
							info = operation.NewProcessingInfo(
								Operations.ProcessingSourceType.Image,
								infoTemplate
							);
							info.SetWidth(e.Width);
							info.SetHeight(e.Height);
							break;
						case SwfPdfRenderer.ProcessingSourceType.ImageMask:
							info = operation.NewProcessingInfo(
								Operations.ProcessingSourceType.ImageMask,
								infoTemplate
							);
							info.SetWidth(e.Width);
							info.SetHeight(e.Height);
							break;
					}

					// A null info marks the event with BadEvent, so the matching ProcessedObject
					// handler skips the operation callback.
					if (info.IsNull)
					{
						e.Tag = BadEvent.Value;
					}
					else
					{
						info.SetX(null);
						info.SetY(null);
						info.SetBackgroundColor(null);
						e.Tag = operation.OnProcessingObject(null, info);
					}
				};
				renderer.ProcessedObject += (sender, e) =>
				{
					if (e.Tag is BadEvent) return;

					operation.OnProcessedObject(e.Object, e.Object != null, e.Tag);
				};

				renderer.Render(_machine.Sprite);
			}
			finally
			{
				// Detaching handlers and delegates in finally keeps later renders from calling
				// closures that point at this document, even when rendering throws.
				renderer.ClearObjectEvents();

				resourceDict.HasKey = null;
				resourceDict.FindReference = null;
			}

			gs.Restore();

			string content = gs.ContentStream.ToString();

			// Nothing was drawn, so the target stays untouched; for a page target this returns
			// null.
			if (String.IsNullOrEmpty(content))
			{
				return streamObj;
			}


			if (resourceDict.Count > 0)
			{
				// A Resources entry with no existing dictionary receives the whole new dictionary.
				// Otherwise the new entries are merged into the existing one.
				if (resources == null)
				{
					resources = dictObj.Resolve(mainDict["Resources"]) as DictAtom;
				}
				if (resources == null)
				{
					mainDict["Resources"] = resourceDict.ToAtom();
				}
				else
				{
					resourceDict.FillAtom(dictObj, resources);
				}
			}

			var bounds = gs.Bounds;

			if (streamObj == null)
			{
				// Reached for a page target that is not a form XObject: the content goes into a
				// new graphic stream rather than into the page dictionary.
				if (newObj == null)
				{
					var stm = NIndirectObject.NewFromTypeCode(ObjectType.Graphic);
					newObj = stm.IsNull ? null : IndirectObjectFactory.Create(stm, null) as StreamObject;
					if (newObj == null)
					{
						return null;
					}
					doc.ObjectSoup.Add(newObj);
				}

				streamObj = newObj;

				// UseRectAsBBox takes the caller's rect; otherwise the drawn bounds are used. PDF
				// BBox order is left, bottom, right, top.
				if ((options & SwfImportOptions.UseRectAsBBox) != 0 || bounds != null)
				{
					var layer = newObj as GraphicLayer;
					if (layer != null)
					{
						if ((options & SwfImportOptions.UseRectAsBBox) != 0)
						{
							layer.SetRect(directRect.Left, directRect.Bottom, directRect.Width, directRect.Height);
						}
						else
						{
							layer.SetRect(bounds.X, bounds.Y, bounds.Width, bounds.Height);
						}
					}
					else if (streamTypeCode == ObjectType.FormXObject)
					{
						var formDict = newObj.Atom as DictAtom;
						if (formDict != null)
						{
							var bboxArray = new ArrayAtom();
							if ((options & SwfImportOptions.UseRectAsBBox) != 0)
							{
								bboxArray.Add(directRect.Left);
								bboxArray.Add(directRect.Bottom);
								bboxArray.Add(directRect.Right);
								bboxArray.Add(directRect.Top);
							}
							else
							{
								bboxArray.Add(bounds.X);
								bboxArray.Add(bounds.Y);
								bboxArray.Add(bounds.X + bounds.Width);
								bboxArray.Add(bounds.Y + bounds.Height);
							}
							formDict["BBox"] = bboxArray;
						}
					}
				}

				newObj.SetText(content);
			}
			else
			{
				string sourceContent = streamObj.GetText();
				if (String.IsNullOrEmpty(sourceContent))
				{
					streamObj.SetText(content);
				}
				else
				{
					// If the old content does not end in a line break, CR LF is inserted so its
					// last operator cannot merge with the first new one.
					char last = sourceContent[sourceContent.Length - 1];
					if (last == '\n' || last == '\r')
					{
						streamObj.SetText(sourceContent + content);
					}
					else
					{
						char[] buffer = new char[sourceContent.Length + 2 + content.Length];
						sourceContent.CopyTo(0, buffer, 0, sourceContent.Length);
						buffer[sourceContent.Length] = '\r';
						buffer[sourceContent.Length + 1] = '\n';
						content.CopyTo(0, buffer, sourceContent.Length + 2, content.Length);
						streamObj.SetText(new String(buffer));
					}
				}

				if ((options & SwfImportOptions.UseRectAsBBox) != 0 || bounds != null)
				{
					if (streamObj.mIndirectObject.Type == ObjectType.FormXObject)
					{
						var formDict = streamObj.Atom as DictAtom;
						if (formDict != null)
						{
							ArrayAtom bboxArray;
							if ((options & SwfImportOptions.UseRectAsBBox) != 0)
							{
								bboxArray = new ArrayAtom();
								bboxArray.Add(directRect.Left);
								bboxArray.Add(directRect.Bottom);
								bboxArray.Add(directRect.Right);
								bboxArray.Add(directRect.Top);
							}
							else
							{
								// Unless the rect is forced, the existing BBox is unioned with the
								// new bounds so earlier content stays inside it; missing entries
								// read as double.MaxValue and skip the union.
								bboxArray = streamObj.Resolve(formDict["BBox"]) as ArrayAtom;
								if (bboxArray != null)
								{
									double bboxX = bboxArray[0, double.MaxValue];
									double bboxY = bboxArray[1, double.MaxValue];
									double bboxRight = bboxArray[2, double.MaxValue];
									double bboxTop = bboxArray[3, double.MaxValue];
									if (bboxX < double.MaxValue && bboxY < double.MaxValue &&
										bboxRight < double.MaxValue && bboxY < double.MaxValue)
									{
										bounds = new RectD(bounds);
										bounds.Union(bboxX, bboxY, bboxRight - bboxX, bboxTop - bboxY);
									}
								}

								bboxArray = new ArrayAtom();
								bboxArray.Add(bounds.X);
								bboxArray.Add(bounds.Y);
								bboxArray.Add(bounds.X + bounds.Width);
								bboxArray.Add(bounds.Y + bounds.Height);
							}
							formDict["BBox"] = bboxArray;
						}
					}
				}

				GC.KeepAlive(streamObj);
			}

			// Compress form XObjects
			if ((options & SwfImportOptions.DoNotCompressFormXObject) == 0)
			{
				if (streamObj.mIndirectObject.Type == ObjectType.FormXObject)
				{
					streamObj.Compress();
				}
				GC.KeepAlive(streamObj);
			}

			if (page != null)
			{
				RefAtom reference;

				// A plain stream is referenced from the page directly. A form XObject is wrapped
				// in a new graphic stream that paints it with Do.
				if (streamObj.mIndirectObject.Type != ObjectType.FormXObject)
				{
					reference = new RefAtom(streamObj);
				}
				else
				{
					var stm = NIndirectObject.NewFromTypeCode(ObjectType.Graphic);
					newObj = stm.IsNull ? null : IndirectObjectFactory.Create(stm, null) as StreamObject;
					if (newObj == null)
					{
						return null;
					}
					doc.ObjectSoup.Add(newObj);

					// Clearing leaves only the XObject entry to add, and resetting resources makes
					// the lambdas resolve the page's own Resources.
					resourceDict.Clear();

					dictObj = page;

					mainDict = ((DictAtom)dictObj.Atom);
					resources = null;

					string xobjectKey;
					try
					{
						resourceDict.HasKey = hasKey;
						resourceDict.FindReference = findReference;
						xobjectKey = resourceDict.AddXObject(streamObj).ToString();
					}
					finally
					{
						resourceDict.HasKey = null;
						resourceDict.FindReference = null;
					}

					if (resources == null)
					{
						mainDict["Resources"] = resourceDict.ToAtom();
					}
					else
					{
						resourceDict.FillAtom(dictObj, resources);
					}

					newObj.SetText(xobjectKey + " Do");

					var layer = newObj as GraphicLayer;

					if (layer != null)
					{
						if ((options & SwfImportOptions.UseRectAsBBox) != 0)
						{
							layer.SetRect(directRect.Left, directRect.Bottom, directRect.Width, directRect.Height);
						}
						else if (bounds != null)
						{
							layer.SetRect(bounds.X, bounds.Y, bounds.Width, bounds.Height);
						}
					}

					reference = new RefAtom(newObj);
				}

				GC.KeepAlive(streamObj);

				ArrayAtom contentArray = null;
				Atom contents = mainDict["Contents"];
				// Direct Contents: the reference is added to the existing array, or a new array is
				// created. Indirect Contents: a cloned copy of an array object, or a new array
				// holding the old single stream, gets the reference and is added under Contents.
				IndirectObject contentsObj = page.ResolveObj(contents);
				if (contentsObj == null)
				{
					contentArray = contents as ArrayAtom;
					if (contentArray != null)
					{
						contentArray.Add(reference);
					}
					else
					{
						contentArray = new ArrayAtom();
						contentArray.Add(reference);
						mainDict.Add("Contents", contentArray);
					}
				}
				else
				{
					contentArray = contentsObj.Atom as ArrayAtom;
					if (contentArray != null)
					{
						contentArray = (ArrayAtom)contentArray.Clone();
					}
					else
					{
						contentArray = new ArrayAtom();
						contentArray.Add(contents);
					}
					contentArray.Add(reference);
					mainDict.Add("Contents", contentArray);
				}

			}

			// Clears the renderer's shared graphics so its content does not carry into the next
			// render.
			gs.ClearContent();

			return streamObj;
		}


		#region Internal: BadEvent

		/// <summary>
		/// A private marker type, so the tag test cannot match any value the operation returns.
		/// </summary>
		private enum BadEvent
		{
			Value = 0
		}

		#endregion
	}
}
