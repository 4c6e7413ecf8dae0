/*
 * Renders a Flash movie into PDF content for a Doc. SwfRenderCore owns a SwfMachine built from the
 * movie, which AdvanceMachine steps to a chosen frame, and a caller-supplied operation that can
 * override scale mode, alignment, timeout and region. Render then builds a matrix that maps the
 * stage into the target rect and draws the machine's sprite through a SwfPdfRenderer. The
 * resulting content is written into a new or existing stream, with resources merged into the
 * target dictionary. When a page is involved, the stream is linked into the page's Contents, and a
 * Form XObject is linked through a small "Do" stream.
 */
namespace WebAlvetor.ABCpdf11.Internal
{
    using System;
    using System.Runtime.InteropServices;
    using WebAlvetor.ABCpdf11;
    using WebAlvetor.ABCpdf11.Atoms;
    using WebAlvetor.ABCpdf11.Objects;

    /// <summary>
    /// Both type parameters are structs, so the operation and the info template are held by value;
    /// copies of this struct share the machine and movie objects but not these value fields.
    /// </summary>
    [StructLayout (LayoutKind.Auto)]
    internal struct SwfRenderCore<ProcessingInfoT, OperationT>
        where ProcessingInfoT : struct, IProcessingInfo
        where OperationT : struct, IOperation<ProcessingInfoT>
    {
        /// <summary>
        /// Supplies the optional overrides (timeout, scale mode, alignment, region, background
        /// colour) and the per-object callbacks used while rendering.
        /// </summary>
        private OperationT _operation;
        private WebAlvetor.FlashEngine.SwfMovie _movie;
        /// <summary>
        /// Created once from _movie in the constructor; frame state accumulates here across
        /// AdvanceMachine calls and is what Render draws.
        /// </summary>
        private WebAlvetor.FlashEngine.SwfMachine _machine;
        /// <summary>
        /// Passed to the operation's NewProcessingInfo for each image or mask the renderer reports,
        /// as the base of that object's info.
        /// </summary>
        private ProcessingInfoT _infoTemplate;

        /// <summary>
        /// Marks an object event whose info came out null, so the matching ProcessedObject handler
        /// skips calling the operation.
        /// </summary>
        private enum BadEvent
        {
            Value
        }

        public SwfRenderCore (OperationT operation, WebAlvetor.FlashEngine.SwfMovie movie)
        {
            this._operation = operation;
            this._movie = movie;

            this._machine = new WebAlvetor.FlashEngine.SwfMachine (this._movie);
            // Starts as a default-constructed ProcessingInfoT until a caller assigns InfoTemplate.
            this._infoTemplate = new ProcessingInfoT ();
        }

        public WebAlvetor.FlashEngine.SwfMovie Movie
        {
            get
            {
                return this._movie;
            }
        }

        public WebAlvetor.FlashEngine.SwfMachine Machine
        {
            get
            {
                return this._machine;
            }
        }

        public ProcessingInfoT InfoTemplate
        {
            get
            {
                return this._infoTemplate;
            }
            // Because SwfRenderCore is a struct, assigning through a copy of it changes only that
            // copy's template.
            set
            {
                this._infoTemplate = value;
            }
        }

        /// <summary>
        /// Taken from the display list of the machine's root sprite, so it reflects whatever frame
        /// the machine has reached.
        /// </summary>
        public System.Nullable<System.Drawing.Color> BackgroundColor
        {
            get
            {
                return this._machine.Sprite.DisplayList.BackgroundColor;
            }
        }

        /// <summary>
        /// Steps the machine forward to an absolute frame count and never rewinds. A target below 1
        /// or below the current count returns false with no work done. A target equal to the
        /// current count returns true without advancing. Any timeout is set as the operation's
        /// TimeoutValue added to the current time, just before the loop.
        /// </summary>
        public bool AdvanceMachine (long elapsedFrameCount)
        {
            if (elapsedFrameCount < 1 || elapsedFrameCount < this._machine.ElapsedFrameCount)
            {
                return false;
            }
            this._machine.Timeout = this._operation.HasTimeout
                                  ? (System.Nullable<System.DateTime>)(System.DateTime.Now + this._operation.TimeoutValue)
                                  : (System.Nullable<System.DateTime>)null;
            // Advance is called repeatedly until ElapsedFrameCount reaches the target. For
            // example, with the machine at 3 and a target of 5, the loop runs until the count
            // reads 5.
            while (this._machine.ElapsedFrameCount < elapsedFrameCount)
            {
                this._machine.Advance ();
            }
            return true;
        }

        /// <summary>
        /// Fills the scale and translation of outMatrix so the stage bounds land in rect. An
        /// infinite scale requests a fitted uniform scale, with negative infinity meaning the
        /// smaller axis ratio (show all) and positive infinity the larger (no border). A finite
        /// scale is used as is. The vertical scale is always negated, flipping the stage's y axis.
        /// The fitted axis is pinned to the rect's edge, and the other axis is placed by the align
        /// flags.
        /// </summary>
        private static void AlignMatrix (WebAlvetor.FlashEngine.SwfData.StageAlign align, double scale, DirectRect rect,
            WebAlvetor.FlashEngine.RectD bounds, WebAlvetor.FlashEngine.MatrixD outMatrix)
        {
            bool stretchHorizontal = false;
            bool stretchVertical = false;

            double scaleH;
            double scaleV;

            if (double.IsInfinity (scale))
            {
                scaleH = rect.Width / bounds.Width;
                scaleV = -rect.Height / bounds.Height;
                // Chooses which axis ratio wins. Worked example: rect 200x100 and bounds 400x400
                // give scaleH 0.5 and scaleV -0.25. For negative infinity, |0.5| > |0.25| is true,
                // but it is compared with false, so the else branch runs. scaleH becomes 0.25,
                // keeping its own positive sign, and the vertical axis is pinned.
                if (double.IsPositiveInfinity (scale) == (Math.Abs (scaleH) > Math.Abs (scaleV)))
                {
                    outMatrix.Matrix20 = rect.Left - bounds.X * scaleH;
                    // Copies the winning magnitude while keeping this axis's original sign, so the
                    // y flip survives. Same signs take scaleH directly, and differing signs take
                    // its negation.
                    scaleV = (scaleH >= 0.0) == (scaleV >= 0.0) ? scaleH : -scaleH;
                    stretchHorizontal = true;
                }
                else
                {
                    outMatrix.Matrix21 = rect.Top - bounds.Y * scaleV;
                    scaleH = (scaleH >= 0.0) == (scaleV >= 0.0) ? scaleV : -scaleV;
                    stretchVertical = true;
                }
            }
            else
            {
                scaleH = scale;
                scaleV = -scale;
            }

            outMatrix.Matrix00 = scaleH;
            outMatrix.Matrix11 = scaleV;

            // Only the axis that was not pinned by fitting is positioned here. Left maps bounds.X
            // to rect.Left, Right maps the bounds' right edge to rect.Right, and any other value
            // centres the stage.
            if (!stretchHorizontal)
            {
                switch (align & WebAlvetor.FlashEngine.SwfData.StageAlign.HorizontalMask)
                {
                case WebAlvetor.FlashEngine.SwfData.StageAlign.Left:
                    outMatrix.Matrix20 = rect.Left - bounds.X * scaleH;
                    break;
                case WebAlvetor.FlashEngine.SwfData.StageAlign.Right:
                    outMatrix.Matrix20 = rect.Right - (bounds.X + bounds.Width) * scaleH;
                    break;
                default:
                    outMatrix.Matrix20 = rect.Left + (rect.Width / 2.0) - (bounds.X + bounds.Width / 2.0) * scaleH;
                    break;
                }
            }
            // Top maps bounds.Y to rect.Top, and Bottom maps the bounds' far edge to rect.Bottom.
            // Any other value places the stage centre at rect.Bottom plus half the rect height.
            if (!stretchVertical)
            {
                switch (align & WebAlvetor.FlashEngine.SwfData.StageAlign.VerticalMask)
                {
                case WebAlvetor.FlashEngine.SwfData.StageAlign.Top:
                    outMatrix.Matrix21 = rect.Top - bounds.Y * scaleV;
                    break;
                case WebAlvetor.FlashEngine.SwfData.StageAlign.Bottom:
                    outMatrix.Matrix21 = rect.Bottom - (bounds.Y + bounds.Height) * scaleV;
                    break;
                default:
                    outMatrix.Matrix21 = rect.Bottom + (rect.Height / 2.0) - (bounds.Y + bounds.Height / 2.0) * scaleV;
                    break;
                }
            }
        }

        /// <summary>
        /// Draws the machine's current frame and returns the stream that received the content, or
        /// null when a precondition or object creation fails. A pageId of 0 adds a page, and -1
        /// uses the current page (adding and selecting one if there is none). Any other value of at
        /// least -1 names a page, and lower values skip page handling. If dictObj is null, a new
        /// stream of streamTypeCode is created (Graphic when the code is 0). Options select BBox
        /// handling and Form XObject compression.
        /// </summary>
        public WebAlvetor.ABCpdf11.Objects.IndirectObject Render (Doc doc, WebAlvetor.FlashEngine.SwfPdfRenderer renderer,
            WebAlvetor.FlashEngine.RectD backgroundRegion, WebAlvetor.FlashEngine.RectD clipRegion, int pageId,
            ObjectType streamTypeCode, WebAlvetor.ABCpdf11.Objects.StreamObject streamObj, WebAlvetor.ABCpdf11.Objects.IndirectObject dictObj,
            XRect rect, XTransform transform, SwfImportOptions options, ref SwfPreRenderData data)
        {
            if (!(dictObj is null) && !(dictObj.Atom is DictAtom))
            {
                return null;
            }
            if (rect is null)
            {
                return null;
            }

            var stageBounds = this._machine.StageBounds;
            // A zero or negative stage width or height would make the fitted scales divide by
            // zero, so such movies produce nothing.
            if (!(0.0 < stageBounds.Width && 0.0 < stageBounds.Height))
            {
                return null;
            }

            var viewRect = rect.DirectRect;
            var movieMatrix = new WebAlvetor.FlashEngine.MatrixD ();
            {
                // Operation overrides take precedence over the scale mode and alignment stored in
                // the movie.
                var scaleMode = this._operation.HasContentScaleMode
                              ? this._operation.ContentScaleModeValue
                              : this._machine.ScaleMode;
                var align = this._operation.HasContentAlign
                          ? this._operation.ContentAlignValue
                          : this._machine.StageAlign;

                switch (scaleMode)
                {
                case WebAlvetor.FlashEngine.SwfData.ScaleMode.ShowAll:
                {
                    SwfRenderCore<ProcessingInfoT, OperationT>.AlignMatrix (align, double.NegativeInfinity, viewRect, stageBounds, movieMatrix);
                }
                break;
                case WebAlvetor.FlashEngine.SwfData.ScaleMode.NoBorder:
                {
                    SwfRenderCore<ProcessingInfoT, OperationT>.AlignMatrix (align, double.PositiveInfinity, viewRect, stageBounds, movieMatrix);
                }
                break;
                // Stretches each axis on its own with no alignment. For example, a 200x100 rect
                // over a 400x400 stage gives Matrix00 0.5 and Matrix11 -0.25, with the stage's
                // origin corner mapped to the rect's Left/Top.
                case WebAlvetor.FlashEngine.SwfData.ScaleMode.ExactFit:
                {
                    var scale = viewRect.Width / stageBounds.Width;
                    var scaleV = -viewRect.Height / stageBounds.Height;
                    movieMatrix.Matrix00 = scale;
                    movieMatrix.Matrix11 = scaleV;
                    movieMatrix.Matrix20 = viewRect.Left - stageBounds.X * scale;
                    movieMatrix.Matrix21 = viewRect.Top - stageBounds.Y * scaleV;
                }
                break;
                case WebAlvetor.FlashEngine.SwfData.ScaleMode.NoScale:
                {
                    // A finite scale makes AlignMatrix use 0.05 and -0.05 directly. Any pre-render
                    // translate and scale from data are then applied on top.
                    SwfRenderCore<ProcessingInfoT, OperationT>.AlignMatrix (align, 0.05, viewRect, stageBounds, movieMatrix);
                    if (data.HasTransform)
                    {
                        movieMatrix.Translate (data.TranslateX, data.TranslateY);
                        movieMatrix.Scale (data.ScaleX, data.ScaleY);
                    }
                }
                break;
                default:
                {
                    // An unrecognised mode falls back to ExactFit when the operation supplied it,
                    // and to ShowAll when it came from the movie.
                    if (this._operation.HasContentScaleMode)
                    {
                        goto case WebAlvetor.FlashEngine.SwfData.ScaleMode.ExactFit;
                    }
                    goto case WebAlvetor.FlashEngine.SwfData.ScaleMode.ShowAll;
                }
                }
            }
            // A zero scale on either axis would give a singular matrix, which later has to be
            // inverted for the region mask.
            if (WebAlvetor.FlashEngine.StaticMath.DoubleIsZero (movieMatrix.Matrix00) || WebAlvetor.FlashEngine.StaticMath.DoubleIsZero (movieMatrix.Matrix11))
            {
                return null;
            }

            var graphics = renderer.Graphics;
            graphics.ClearContent ();
            graphics.Save ();
            // A caller transform is applied only if it is not the identity and is comfortably
            // invertible; a near-singular one is silently ignored. A failed concatenation ends the
            // call with graphics state restored.
            if (!(transform is null))
            {
                var t = transform.Elements;
                var transformMatrix = new WebAlvetor.FlashEngine.MatrixD (t[0], t[1], t[2], t[3], t[4], t[5]);
                if (!transformMatrix.IsIdentity && transformMatrix.IsVeryInvertible && !graphics.TryConcatenateMatrix (transformMatrix))
                {
                    graphics.Restore ();
                    return null;
                }
            }
            if (!graphics.TryConcatenateMatrix (movieMatrix))
            {
                graphics.Restore ();
                return null;
            }
            // Marks the concatenated caller and movie matrices as the external transform that sits
            // beneath the rendered content.
            graphics.SetExternalMatrix ();

            StreamObject newStreamObj = null;
            Page dictObj_asPage = null;
            // Resolves which page, if any, receives content. Any page id that does not resolve to
            // a Page object aborts the call.
            if (-1 <= pageId)
            {
                if (0 == pageId)
                {
                    pageId = doc.AddPage ();
                    dictObj_asPage = doc.ObjectSoup[pageId] as Page;
                }
                else
                if (-1 == pageId)
                {
                    pageId = doc.Page;
                    if (0 == pageId)
                    {
                        doc.Page = pageId = doc.AddPage ();
                    }
                    dictObj_asPage = doc.ObjectSoup[pageId] as Page;
                }
                else
                {
                    dictObj_asPage = doc.ObjectSoup[pageId] as Page;
                }
                if (null == dictObj_asPage)
                {
                    graphics.Restore ();
                    return null;
                }
                // Outside Form XObject mode, content goes straight onto the page. Any caller
                // stream is dropped, so a fresh Graphic stream is made after rendering and
                // appended to the page's Contents.
                if (ObjectType.FormXObject != streamTypeCode)
                {
                    dictObj = dictObj_asPage;
                    streamObj = null;
                }
            }

            // The created stream is added to the soup at once and becomes the dictionary whose
            // Resources collect what the renderer emits. Clearing streamObj sends the content into
            // this new stream later.
            if (dictObj is null)
            {
                var streamObjHeader = NIndirectObject.NewFromTypeCode ((int)streamTypeCode == 0 ? ObjectType.Graphic : streamTypeCode);
                newStreamObj = streamObjHeader.IsNull
                    ? null 
                    : IndirectObjectFactory.Create (streamObjHeader, null) as StreamObject;
                if (null == newStreamObj)
                {
                    graphics.Restore ();
                    return null;
                }
                streamObj = null;
                doc.ObjectSoup.Add (newStreamObj);
                dictObj = newStreamObj;
            }

            var mainDict = (DictAtom)dictObj.Atom;
            DictAtom resources = null;

            // Local copies are needed because lambdas in a struct's instance method cannot capture
            // this.
            OperationT operation = this._operation;
            ProcessingInfoT infoTemplate = this._infoTemplate;

            renderer.ClearObjectEvents ();
            renderer.DefaultBackgroundColor = this._operation.DefaultBackgroundColor;
            {
                double pointStartX;
                double pointStartY;
                double pointDeltaX;
                double pointDeltaY;
                // An operation region is given in view coordinates. It is mapped back to stage
                // space through the inverse movie matrix, after first applying any pre-render
                // scale and translate. It then serves as both the background and the clip region.
                if (this._operation.GetRegion (out pointStartX, out pointStartY, out pointDeltaX, out pointDeltaY))
                {
                    var inverse = movieMatrix.Clone ();
                    inverse.Invert ();
                    var maskRect = new WebAlvetor.FlashEngine.RectD ();
                    if (!data.HasTransform)
                    {
                        inverse.TransformPoint (pointStartX, pointStartY, out maskRect.X, out maskRect.Y);
                        inverse.TransformVector (pointDeltaX, pointDeltaY, out maskRect.Width, out maskRect.Height);
                    }
                    else
                    {
                        inverse.TransformPoint (data.ScaleX * (pointStartX + data.TranslateX),
                            data.ScaleY * (pointStartY + data.TranslateY), out maskRect.X, out maskRect.Y);
                        inverse.TransformVector (data.ScaleX * pointDeltaX, data.ScaleY * pointDeltaY,
                            out maskRect.Width, out maskRect.Height);
                    }
                    // The movie matrix flips y, so the mapped height comes out negative and is
                    // negated to give a positive extent.
                    maskRect.Height = -maskRect.Height;
                    renderer.BackgroundRegion = maskRect;
                    renderer.ClipRegion = maskRect;
                }
                else
                {
                    // Caller regions are used only when they have positive width and height;
                    // otherwise the renderer gets null for that region.
                    if (!(backgroundRegion is null) && 0.0 < backgroundRegion.Width && 0.0 < backgroundRegion.Height)
                    {
                        renderer.BackgroundRegion = backgroundRegion;
                    }
                    else
                    {
                        renderer.BackgroundRegion = null;
                    }
                    if (!(clipRegion is null) && 0.0 < clipRegion.Width && 0.0 < clipRegion.Height)
                    {
                        renderer.ClipRegion = clipRegion;
                    }
                    else
                    {
                        renderer.ClipRegion = null;
                    }
                }
            }
            var prDst = graphics.ResourceDictionary;
            // Lets the graphics resource dictionary ask whether the target's existing Resources
            // already hold a key under a category such as dictKey. The target's Resources are
            // resolved lazily into the shared resources variable, which later steps also read. A
            // missing Resources or category answers false.
            var prDstHasKey = (WebAlvetor.FlashEngine.PdfResourceDictionary.HasKeyMethod)((dictKey, key) =>
            {
				if (resources is null)
				{
					resources = dictObj.Resolve(mainDict["Resources"]) as DictAtom;
					if (resources is null)
						return false;
				}
                var dictAtom = dictObj.Resolve(resources[dictKey]) as DictAtom;
                if (dictAtom is null)
                {
                    return false;
                }
                return dictAtom.Contains (key);
            });
            // Looks up the name under which the target's existing Resources already refer to obj.
            // Entries match by object identity or by equal ID and generation, and the first match
            // wins. Null is returned when Resources, the category or any match is missing.
            var prDstFindReference = (WebAlvetor.FlashEngine.PdfResourceDictionary.FindReferenceMethod)((dictKey, obj) =>
            {
                if (resources is null)
                {
					resources = dictObj.Resolve(mainDict["Resources"]) as DictAtom;
					if (resources is null)
						return null;
				}
                var dictAtom = dictObj.Resolve(resources[dictKey]) as DictAtom;
                if (dictAtom == null)
                {
                    return null;
                }
                var soup = doc.ObjectSoup;
                foreach (var item in dictAtom)
                {
                    var r = item.Value as RefAtom;
                    if (!(r is null))
                    {
                        var objOther = r.Resolve (soup);
                        if (objOther == obj || (!(objOther is null) && objOther.ID == obj.ID && objOther.Gen == obj.Gen))
                        {
                            return item.Key;
                        }
                    }
                }
                return null;
            });
			try
			{
				prDst.HasKey = prDstHasKey;
				prDst.FindReference = prDstFindReference;
				// For images and image masks, builds info from the template with the reported
				// pixel size. Other source types keep a freshly constructed info, which is tagged
				// BadEvent when IsNull. X, Y and background colour are cleared before
				// OnProcessingObject, and its return value rides on e.Tag to the matching
				// ProcessedObject event.
				renderer.ProcessingObject += (sender, e) =>
				{
					ProcessingInfoT info = new ProcessingInfoT ();
					switch (e.SourceType)
					{
					case WebAlvetor.FlashEngine.SwfPdfRenderer.ProcessingSourceType.Image:
						{
							info = operation.NewProcessingInfo (ABCpdf11.Operations.ProcessingSourceType.Image, infoTemplate);
							info.SetWidth (e.Width);
							info.SetHeight (e.Height);
						}
						break;
					case WebAlvetor.FlashEngine.SwfPdfRenderer.ProcessingSourceType.ImageMask:
						{
							info = operation.NewProcessingInfo (ABCpdf11.Operations.ProcessingSourceType.ImageMask, infoTemplate);
							info.SetWidth (e.Width);
							info.SetHeight (e.Height);
						}
						break;
					}
					if (info.IsNull)
					{
						e.Tag = BadEvent.Value;
						return;
					}
					info.SetX (null);
					info.SetY (null);
					info.SetBackgroundColor (null);
					e.Tag = operation.OnProcessingObject (null, info);
					return;
				};
				renderer.ProcessedObject += (sender, e) =>
				{
					if (e.Tag is BadEvent)
					{
						return;
					}
					// The second argument tells the operation whether the renderer produced an
					// object for this event.
					operation.OnProcessedObject (e.Object, e.Object != null, e.Tag);
					return;
				};
				renderer.Render (this._machine.Sprite);
			}
			finally
			{
				// Handlers and callbacks are detached even when Render throws, so the shared
				// renderer and resource dictionary do not keep references to this call's target.
				renderer.ClearObjectEvents ();
				prDst.HasKey = null;
				prDst.FindReference = null;
			}
            graphics.Restore ();

            var newStreamText = graphics.ContentStream.ToString ();
            // With no content emitted, nothing is written. The return value is streamObj as it
            // stands: the caller's stream, or null where it was cleared above.
            if (string.IsNullOrEmpty (newStreamText))
            {
                return streamObj;
            }

            // Resources emitted during rendering are merged into the target. A target with no
            // Resources receives the whole dictionary as a new entry; otherwise the entries are
            // filled into the existing one.
            if (0 < prDst.Count)
            {
                if (resources is null)
                {
					resources = dictObj.Resolve(mainDict["Resources"]) as DictAtom;
				}
				if (resources is null)
				{
                    mainDict["Resources"] = prDst.ToAtom ();
                }
				else
				{
                    prDst.FillAtom (dictObj, resources);
                }
            }

			// Area actually drawn, taken from the graphics. It may be null, and in that case no
			// BBox or rect is set from it.
			var renderRect = graphics.Bounds;

			// Here the content goes into a fresh stream: the one created earlier, or a new Graphic
			// stream when the page path cleared everything.
			if (streamObj is null)
			{
				if (newStreamObj is null)
				{
					var newStreamObjHeader = NIndirectObject.NewFromTypeCode (ObjectType.Graphic);
					newStreamObj = newStreamObjHeader.IsNull
						? null
						: IndirectObjectFactory.Create (newStreamObjHeader, null) as StreamObject;
					if (null == newStreamObj)
					{
						return null;
					}
					doc.ObjectSoup.Add (newStreamObj);
				}
				streamObj = newStreamObj;
				// UseRectAsBBox sizes the object to the view rect; otherwise the drawn bounds are
				// used. Graphic layers take x, y, width and height. Form XObjects take a BBox of
				// left, bottom, right and top, e.g. a render rect of X 10, Y 20, W 30, H 40 gives
				// [10 20 40 60].
				if ((0 != (options & SwfImportOptions.UseRectAsBBox)) || null != renderRect)
				{
                    var layer = newStreamObj as WebAlvetor.ABCpdf11.Objects.GraphicLayer;
					if (!(layer is null))
					{
						if (0 != (options & SwfImportOptions.UseRectAsBBox))
						{
							layer.SetRect (viewRect.Left, viewRect.Bottom, viewRect.Width, viewRect.Height);
						}
						else
						{
							layer.SetRect (renderRect.X, renderRect.Y, renderRect.Width, renderRect.Height);
						}
					}
					else
					if (ObjectType.FormXObject == streamTypeCode)
					{
						var streamObjDict = newStreamObj.Atom as DictAtom;
						if (!(streamObjDict is null))
						{
							var bboxAtom = new ArrayAtom ();
							if (0 != (options & SwfImportOptions.UseRectAsBBox))
							{
								bboxAtom.Add (viewRect.Left);
								bboxAtom.Add (viewRect.Bottom);
								bboxAtom.Add (viewRect.Right);
								bboxAtom.Add (viewRect.Top);
							}
							else
							{
								bboxAtom.Add (renderRect.X);
								bboxAtom.Add (renderRect.Y);
								bboxAtom.Add (renderRect.X + renderRect.Width);
								bboxAtom.Add (renderRect.Y + renderRect.Height);
							}
							streamObjDict["BBox"] = bboxAtom;
						}
					}
				}
				newStreamObj.SetText (newStreamText);
			}
			else
			{
				var streamText = streamObj.GetText ();
				// New content is appended to the caller's stream. A CR LF separator is inserted
				// when the existing text does not already end in a line break, so "q" plus "Q"
				// becomes "q\r\nQ".
				if (string.IsNullOrEmpty (streamText))
				{
					streamObj.SetText (newStreamText);
				}
				else
				{
					var endChar = streamText[streamText.Length-1];
					if ('\n' == endChar || '\r' == endChar)
					{
						streamObj.SetText (streamText + newStreamText);
					}
					else
					{
						var cs = new char[streamText.Length + 2 + newStreamText.Length];
						streamText.CopyTo (0, cs, 0, streamText.Length);
						cs[streamText.Length  ] = '\r';
						cs[streamText.Length+1] = '\n';
						newStreamText.CopyTo (0, cs, streamText.Length + 2, newStreamText.Length);
                        streamObj.SetText (new string (cs));
                    }
                }
                // For an existing Form XObject, UseRectAsBBox replaces the BBox with the view
                // rect. Otherwise the old BBox is grown by the drawn bounds. For example, an old
                // [0 0 100 100] and drawn bounds at 50,50 sized 100x100 give [0 0 150 150].
                if ((0 != (options & SwfImportOptions.UseRectAsBBox)) || null != renderRect)
                {
                    if (ObjectType.FormXObject == streamObj.mIndirectObject.Type)
                    {
                        var streamObjDict = streamObj.Atom as DictAtom;
                        if (!(streamObjDict is null))
                        {
                            ArrayAtom bboxAtom;
                            if (0 != (options & SwfImportOptions.UseRectAsBBox))
                            {
                                bboxAtom = new ArrayAtom ();
                                bboxAtom.Add (viewRect.Left);
                                bboxAtom.Add (viewRect.Bottom);
                                bboxAtom.Add (viewRect.Right);
                                bboxAtom.Add (viewRect.Top);
                            }
                            else
                            {
                                bboxAtom = streamObj.Resolve (streamObjDict["BBox"]) as ArrayAtom;
                                if (!(bboxAtom is null))
                                {
                                    // Missing or unreadable entries come back as double.MaxValue,
                                    // and any such entry skips the union, leaving the drawn bounds
                                    // alone as the new BBox.
                                    var left = bboxAtom[0, double.MaxValue];
                                    var bottom = bboxAtom[1, double.MaxValue];
                                    var right = bboxAtom[2, double.MaxValue];
                                    var top = bboxAtom[3, double.MaxValue];
                                    if (left < double.MaxValue && bottom < double.MaxValue && right < double.MaxValue && top < double.MaxValue)
                                    {
                                        renderRect = new WebAlvetor.FlashEngine.RectD (renderRect);
                                        renderRect.Union (left, bottom, right-left, top-bottom);
                                    }
                                }
                                bboxAtom = new ArrayAtom ();
                                bboxAtom.Add (renderRect.X);
                                bboxAtom.Add (renderRect.Y);
                                bboxAtom.Add (renderRect.X + renderRect.Width);
                                bboxAtom.Add (renderRect.Y + renderRect.Height);
                            }
                            streamObjDict["BBox"] = bboxAtom;
                        }
                    }
                }
                GC.KeepAlive (streamObj);
            }

            // Compression applies only to Form XObject streams, and only when
            // DoNotCompressFormXObject is not set.
            if (0 == (options & SwfImportOptions.DoNotCompressFormXObject))
            {
                if (streamObj.mIndirectObject.Type == ObjectType.FormXObject)
                {
                    streamObj.Compress ();
                }
                GC.KeepAlive (streamObj);
            }

            if (!(dictObj_asPage is null))
            {
                RefAtom streamObjRef;
                // A plain content stream is referenced from the page directly. A Form XObject
                // instead gets a new Graphic stream that paints it with "Do", and that stream is
                // what goes into the page's Contents.
                if (streamObj.mIndirectObject.Type != ObjectType.FormXObject)
                {
                    streamObjRef = new RefAtom (streamObj);
                }
                else
                {
                    var streamObjHeader = NIndirectObject.NewFromTypeCode (ObjectType.Graphic);
                    newStreamObj = streamObjHeader.IsNull
                        ? null
                        : IndirectObjectFactory.Create (streamObjHeader, null) as StreamObject;
                    if (null == newStreamObj)
                    {
                        return null;
                    }
                    doc.ObjectSoup.Add (newStreamObj);
                    // The resource dictionary is emptied and retargeted at the page, so only the
                    // XObject entry is written into the page's Resources. Resetting resources
                    // makes the callbacks resolve the page's Resources rather than the earlier
                    // target's.
                    prDst.Clear ();
                    dictObj = dictObj_asPage;
                    mainDict = (DictAtom)dictObj.Atom;
					resources = null;
                    WebAlvetor.FlashEngine.PdfName prSrcName;
                    try
                    {
                        prDst.HasKey = prDstHasKey;
                        prDst.FindReference = prDstFindReference;
                        prSrcName = prDst.AddXObject (streamObj);
                    }
                    finally
                    {
                        prDst.HasKey = null;
                        prDst.FindReference = null;
                    }
                    // resources is non-null only if a callback resolved the page's existing
                    // Resources during AddXObject; that decides between a new Resources entry and
                    // a merge.
                    if (resources is null)
                    {
                        mainDict["Resources"] = prDst.ToAtom ();
                    }
                    else
                    {
                        prDst.FillAtom (dictObj, resources);
                    }
                    newStreamObj.SetText (prSrcName.ToString () + " Do");
                    var layer = newStreamObj as WebAlvetor.ABCpdf11.Objects.GraphicLayer;
                    if (!(layer is null))
                    {
                        if (0 != (options & SwfImportOptions.UseRectAsBBox))
                        {
                            layer.SetRect (viewRect.Left, viewRect.Bottom, viewRect.Width, viewRect.Height);
                        }
                        else
                        if (null != renderRect)
                        {
                            layer.SetRect (renderRect.X, renderRect.Y, renderRect.Width, renderRect.Height);
                        }
                    }
                    streamObjRef = new RefAtom (newStreamObj);
                }
                GC.KeepAlive (streamObj);

                ArrayAtom resAtom = null;
                // Contents may be absent, a direct array, or a reference to a stream or an array,
                // and the new stream reference is appended in each case.
                var contentsAtomAtomRef = mainDict["Contents"];
                var contentsObj = dictObj_asPage.ResolveObj (contentsAtomAtomRef);

                if (contentsObj is null)
                {
                    resAtom = contentsAtomAtomRef as ArrayAtom;
                    if (!(resAtom is null))
                    {
                        resAtom.Add (streamObjRef);
                    }
                    else
                    {
                        resAtom = new ArrayAtom ();
                        resAtom.Add (streamObjRef);
                        mainDict.Add ("Contents", resAtom);
                    }
                }
                else
                {
                    // A referenced array is cloned before appending, and the clone is stored
                    // directly in the page. A referenced single stream becomes a two-item array,
                    // such as [old reference, new reference].
                    resAtom = contentsObj.Atom as ArrayAtom;
                    if (!(resAtom is null))
                    {
                        resAtom = (ArrayAtom) resAtom.Clone ();
                    }
                    else
                    {
                        resAtom = new ArrayAtom ();
                        resAtom.Add (contentsAtomAtomRef);
                    }
                    resAtom.Add (streamObjRef);
                    mainDict.Add ("Contents", resAtom);
                }
            }

            // Leaves the renderer's graphics empty so the next render starts from no content.
            graphics.ClearContent ();
            return streamObj;
        }
    }
}
