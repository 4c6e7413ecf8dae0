using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Text;

using System.Windows.Media;

namespace WebAlvetor.ABCpdf10.Exporters.WebGL
{
    //==================================================================================================
    /// <summary>
    /// An Exporter for converting Pdf pages into WebGL
    /// </summary>
    //==================================================================================================
    internal sealed class WebGLExporter : IExporter, IDisposable
    {
        //
        // Constants
        //
        const string TITLE_UNNAMED = "Unnamed";

        /// <summary>
        /// The main script finds the canvas by this id, so the canvas element and the script
        /// settings must use the same string.
        /// </summary>
        const string CANVAS_NAME = "Goo-Canvas";
        /// <summary>
        /// This name is called from the body's onload attribute and is also handed to the main
        /// script as the function to define.
        /// </summary>
        const string MAIN_FUNCTION_NAME = "LaunchWebGL";

        /// <summary>
        /// This is the id of the embedded geometry script element, and also the base of the
        /// external file name, geometry.js.
        /// </summary>
        const string GEOMETRY_JSON_NAME = "geometry";
        const string TEXTURES_JSON_NAME = "textures";

        /// <summary>
        /// This is the JavaScript variable the external geometry file assigns. The main script
        /// reads it when the geometry is not embedded.
        /// </summary>
        const string GEOMETRY_VARIABLE_NAME = "geometryJson";
        const string TEXTURE_VARIABLE_NAME = "texturesJson";

        const double DEFAULT_PAGE_SEPARATOR_HEIGHT = 8.0;

        //
        // Members
        //
        private string mFolder;
        private string mFolderRelative;
        private string mTitle;

        private WebGLMainScript mMainScript;

        private XmlWriter mWriter;

        private GraphicsStack mGraphicsStack;
        private ETextRenderFlags mTextOpts;

        private DocData mDocData;
        private PageData mPageData;

        private WebGLAssetManager mAssetManager;

        private bool mEmbeddedGeometry;
        private bool mTextureAsHiddenImages;
        private bool mEmbeddedJSONTextures;

        private System.Windows.Media.Color mPageColor;
        private System.Windows.Media.Color mBGColor;

        /// <summary>
        /// An empty list means every page is rendered. A non-empty list limits rendering to the
        /// page numbers it holds.
        /// </summary>
        private List<ushort> mIndexRenderPages;
        /// <summary>
        /// This starts as true so that content arriving before the first StartPage is dropped.
        /// </summary>
        private bool mIgnoreContent;

        //
        // Interface Properties
        //
        int IExporter.RequiredRuntimeVersion { get { return 3; } }
        ETextRenderFlags IExporter.TextRenderingOptions { get { return mTextOpts; } }

        //==================================================================================================
        /// <summary>
        /// Construct a new WebGLExporter and its supporting classes
        /// </summary>
        //==================================================================================================
        public WebGLExporter()
        {
            mGraphicsStack = new GraphicsStack();
            // Text is asked for with layout and ascent/descent, although AddText declines all
            // text.
            mTextOpts = ETextRenderFlags.RequiresTextLayout | ETextRenderFlags.UseTextAscentDescent;
            mDocData = new DocData(DEFAULT_PAGE_SEPARATOR_HEIGHT);
            mPageData = new PageData();
            mIgnoreContent = true;
        }

        //==================================================================================================
        /// <summary>
        /// Dispose our resources
        /// </summary>
        //==================================================================================================
        public void Dispose()
        { Cleanup(); }

        //==================================================================================================
        /// <summary>
        /// Start the document and initialize any external resources 
        /// </summary>
        /// <param name="inDoc"></param>
        /// <param name="outputStream">The output XHTML file</param>
        //==================================================================================================
        void IExporter.StartDoc(Doc inDoc, Stream outputStream)
        {
            //Get fully qualified and the directory strings
            string fileName = ExporterUtils.GetRelativeAndAbsoluteSavePath(inDoc, outputStream, out mFolder, out mFolderRelative);
            // The folder must exist before any asset files, such as the geometry, textures and
            // glMatrix, are written into it.
            ExporterUtils.CheckCreateFolder(mFolder, true);

            //Get the document title for our output. Construct one if it doesn't have one (named with filename)
            if (!ExporterUtils.GetDocumentTitle(inDoc, out mTitle) && fileName != null)
            { mTitle = Path.GetFileNameWithoutExtension(fileName); }

            //Get the document scale
            double scaleX = 1.0, scaleY = 1.0;
            ExporterUtils.CalculateDocScale(inDoc, out scaleX, out scaleY);

            mPageData.ScaleX = scaleX;
            mPageData.ScaleY = scaleY;

            //Create the asset manager
            WebGLAssetManager.Settings assetSettings = new WebGLAssetManager.Settings();
            assetSettings.TextureID = TEXTURES_JSON_NAME;
            assetSettings.TextureVariable = TEXTURE_VARIABLE_NAME;
            assetSettings.AssetFolder = mFolder;
            assetSettings.AssetFolderRelative = mFolderRelative;

            mAssetManager = new WebGLAssetManager(assetSettings);

            //Create and start our xml
            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.Indent = true;
            mWriter = XmlWriter.Create(outputStream, xmlSettings);

            mPageColor = new Color();
            // The pages are drawn as opaque white rectangles.
            mPageColor.R = mPageColor.G = mPageColor.B = 255;
            mPageColor.A = 255;

            mBGColor = new Color();
            // The area around the pages is mid grey, which becomes #808080 in the body bgcolor.
            mBGColor.R = mBGColor.G = mBGColor.B = 128;
            mBGColor.A = 255;

            //If you have a list, it means we only care to display those pages
            mIndexRenderPages = new List<ushort>();
        }

        //==================================================================================================
        /// <summary>
        /// End the document and finish writing as per ABCPdf interface spec.
        /// </summary>
        //==================================================================================================
        void IExporter.EndDoc()
        {
            // Everything is buffered in the asset manager during the page callbacks, and the XHTML
            // is produced only here at the end.
            WriteAllContents();

            bool debugOBJFileWrite = false;
            if (debugOBJFileWrite)
            { WriteDebugOBJFile(); }

            //Cleanup our local data
            Cleanup();
        }

        //==================================================================================================
        /// <summary>
        /// Start a page and update any cached data per as defined in ABCPdf interface spec.
        /// </summary>
        /// <param name="inPage"></param>
        //==================================================================================================
        void IExporter.StartPage(PdfPage inPage)
        {
            //Increment the current page so we know where we are
            mDocData.IncrementPage();

            // With an empty page list, every page is rendered.
            bool renderPage = mIndexRenderPages.Count == 0 || mIndexRenderPages.Contains(mDocData.CurrentPage);
            if (renderPage)
            {
                // This is about 1.333. For example, a page 150 units wide at 150 dpi becomes 200
                // units at 200 dpi.
                double pdfScale = 200.0 / 150.0; //200dpi / 150dpi (ABCpdf "native" at 150dpi)
                mPageData.SetFromPage(inPage, pdfScale);

                // The page is brought into the scaled, cropped space before its content is
                // streamed, so later paths arrive in that space.
                inPage.Update(new PdfMatrix(mPageData.Transform), new PdfBox(mPageData.PdfBox), new PdfBox());

                // The flip must come after SetFromPage, because PDF y grows upward while the
                // canvas grows downward.
                mPageData.FlipVertically();

                //If our cropbox doesn't start columns at (0,0), shift back.
                if (inPage.DocPage.CropBox != null)
                {
                    // When there is a crop box, its lower-left corner is moved to the origin so
                    // content lines up with the page rectangle.
                    mPageData.Transform.Translate(-mPageData.PdfBox.Left, mPageData.PdfBox.Bottom);
                }

                //Update the total extents and current page offset and add a rectangle for the page
                mDocData.AddNewPageBox(mPageData.PdfBox);

                //Add the blank page as a shape
                XRect pageRect = new XRect();
                pageRect.Width = mPageData.PdfBox.Width;
                pageRect.Height = mPageData.PdfBox.Height;

                mAssetManager.AddPageRectangle(pageRect, mPageColor, mDocData.CurrentPageOffset);
                // Content is taken only for pages that passed the filter above.
                mIgnoreContent = false;
            }
            else
            { mIgnoreContent = true; }

            // The page object is released on both branches, because the exporter takes ownership
            // of it.
            inPage.Dispose();
        }

        //==================================================================================================
        /// <summary>
        /// End a page and update cached data per as defined in ABCPdf interface spec.
        /// </summary>
        /// <param name="inPageLayout"></param>
        //==================================================================================================
        void IExporter.EndPage(PdfPageLayout inPageLayout)
        { /*Do nothing*/}

        //==================================================================================================
        /// <summary>
        /// Add text to the renderer and returns true if the rendering is supported.
        /// </summary>
        /// <param name="inText"></param>
        /// <returns></returns>
        //==================================================================================================
        bool IExporter.AddText(PdfText inText)
        { return false; }

        //==================================================================================================
        /// <summary>
        /// Add a path to the renderer and update cached data per as defined in ABCPdf interface spec.
        /// </summary>
        /// <param name="inPath"></param>
        //==================================================================================================
        void IExporter.AddPath(PdfPath inPath)
        {
            if (!mIgnoreContent)
            {
                XTransform pageTransform = new XTransform();

                // The copy keeps later changes made by the asset manager off the shared page
                // transform.
                pageTransform.PreCombine(mPageData.Transform);

                //create our tesselation data by using the ABCPdf implementation
                PdfPath.TesselationSettings settings = new PdfPath.TesselationSettings(3, 255, 0);

                GeometryInfo geometryInfo;
                inPath.GenerateGeometry(settings, out geometryInfo);

                //Get information about this request, most importantly is texture or not
                Color objectColor = inPath.IsFill == true ?
                    mGraphicsStack.Current.Fill.Color : mGraphicsStack.Current.Stroke.Color;

                //Check brush type for Pattern since it might not be Color and lets us know we have a texture or not
                PdfPatternBitmap pattern = null;
                // A fill pattern takes priority over a stroke pattern. A non-null pattern makes
                // the geometry textured instead of flat-colored.
                if (inPath.IsFill && inPath.Fill.BrushType == PdfBrushType.Pattern)
                { pattern = inPath.Fill.Pattern; }
                else if (inPath.IsStroke && inPath.Stroke.BrushType == PdfBrushType.Pattern)
                { pattern = inPath.Stroke.Pattern; }

                mAssetManager.Add2DGeometry(geometryInfo, pageTransform, objectColor, inPath.BlendInfo, pattern, mDocData.CurrentPageOffset);
            }
            // The path is released even when the page is being skipped.
            inPath.Dispose();
        }

        //==================================================================================================
        /// <summary>
        /// Add a bitmap to the renderer and update cached data per as defined in ABCPdf interface spec.
        /// </summary>
        /// <param name="inBitmap"></param>
        //==================================================================================================
        void IExporter.AddBitmap(PdfBitmap inBitmap)
        {
            if (!mIgnoreContent)
            { mAssetManager.AddImage(inBitmap, mPageData.Transform, mGraphicsStack.Current, mDocData.CurrentPageOffset); }
            inBitmap.Dispose();
        }

        //==================================================================================================
        /// <summary>
        /// Intentionally Unimplemented.
        /// </summary>
        /// <param name="inBitmap"></param>
        //==================================================================================================
        void IExporter.AddCachedBitmap(PdfCachedBitmap inBitmap) {}

        //==================================================================================================
        /// <summary>
        /// Add a clip to the current graphics stack and dispose the region.
        /// </summary>
        /// <param name="inRegion"></param>
        //==================================================================================================
        void IExporter.AddClip(PdfRegion inRegion)
        {
            // The region is wrapped before being disposed, and the clip is recorded even on pages
            // whose content is ignored.
            mGraphicsStack.NewClip(new RenderUtils.GeometryProxy(inRegion));
            inRegion.Dispose();
        }

        //==================================================================================================
        /// <summary>
        /// Save the current graphics stack as required per the ABCpdf interface spec.
        /// </summary>
        //==================================================================================================
        void IExporter.SaveGraphicsState()
        { mGraphicsStack.Save(); }

        //==================================================================================================
        /// <summary>
        /// Restore the current graphics stack as required per the ABCpdf interface spec.
        /// </summary>
        //==================================================================================================
        void IExporter.RestoreGraphicsState()
        { mGraphicsStack.Restore(); }

        //==================================================================================================
        /// <summary>
        /// Unimplemented as we don't re-cache fonts.
        /// </summary>
        /// <param name="inFont"></param>
        /// <returns></returns>
        //==================================================================================================
        bool IExporter.SetCurrentFont(PdfFont inFont)
        { return false; }

        //==================================================================================================
        /// <summary>
        /// Dispose the pattern we don't know what to do with.
        /// </summary>
        /// <param name="pattern"></param>
        //==================================================================================================
        void IExporter.PaintShade(PdfPatternBitmap pattern)
        { pattern.Dispose(); }

        //==================================================================================================
        /// <summary>
        /// Set the current color as either fill or stroke and dispose the internal color.
        /// </summary>
        /// <param name="color"></param>
        //==================================================================================================
        void IExporter.SetCurrentColor(PdfColor color)
        {
            if (color.Purpose == PdfColorPurpose.Fill)
            { mGraphicsStack.NewFill(new RenderUtils.ColorProxy(color)); }
            else if (color.Purpose == PdfColorPurpose.Stroke)
            { mGraphicsStack.NewStroke(new RenderUtils.ColorProxy(color)); }
            // The color is released after it is wrapped, whatever its purpose.
            color.Dispose();
        }

        //==================================================================================================
        /// <summary>
        /// Push a transparency group and immediately dispose it.
        /// </summary>
        /// <param name="group"></param>
        //==================================================================================================
        void IExporter.PushTransparencyGroup(PdfTransparencyGroup group)
        { group.Dispose(); }

        //==================================================================================================
        /// <summary>
        /// Pop a transparency group and immediately dispose it.
        /// </summary>
        /// <param name="blendInfo"></param>
        //==================================================================================================
        void IExporter.PopTransparencyGroup(PdfBlendInfo blendInfo)
        { blendInfo.Dispose(); }

        //==================================================================================================
        /// <summary>
        /// Recycle the soft mask. Not used by this exporter.
        /// </summary>
        /// <param name="softMaskId"></param>
        //==================================================================================================
        void IExporter.RecycleSoftMask(int softMaskId)
        { /*Do nothing*/ }

        //==================================================================================================
        /// <summary>
        /// Write all of the WebGL content the manager has cached.
        /// </summary>
        //==================================================================================================
        private void WriteAllContents()
        {
            System.Diagnostics.Stopwatch exporterWriteStopwatch = System.Diagnostics.Stopwatch.StartNew();

            mTextureAsHiddenImages = false;
            // With no textures there is nothing to write externally, so the textures are embedded
            // in the page.
            mEmbeddedJSONTextures = mAssetManager.TextureManager.NumTextures < 1;
            // With no meshes the geometry is embedded in a JSON script element, and otherwise it
            // goes to the external geometry.js file.
            mEmbeddedGeometry = mAssetManager.NumMeshes < 1;

            mWriter.WriteStartDocument();

            // The output is XHTML 1.0 Strict, written through an XmlWriter, so every element is
            // closed explicitly.
            mWriter.WriteDocType("html", "-//W3C//DTD XHTML 1.0 Strict//EN", "http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd", null);
            mWriter.WriteStartElement("html", "http://www.w3.org/1999/xhtml");
            mWriter.WriteAttributeString("xml", "lang", null, "en");
            mWriter.WriteAttributeString("lang", "en");

            //HTML Header
            mWriter.WriteStartElement("head");
            mWriter.WriteStartElement("meta");
            mWriter.WriteAttributeString("http-equiv", "Content-Style-Type");
            mWriter.WriteAttributeString("content", "text/html");
            mWriter.WriteEndElement();

            mWriter.WriteStartElement("title");
            mWriter.WriteString(mTitle);
            mWriter.WriteFullEndElement();

            //helper item for things we know are part of webgl and the content of this body
            WriteGLMatrixScript();
            WriteGeometryData();
            if (!mTextureAsHiddenImages)
            { WriteTexturesAsJSON(); }
            mAssetManager.ShaderManager.WriteAllShaderScripts(mWriter);

            //Write out the main script that initializes webgl and renders
            WriteMainGLScript();

            mWriter.WriteFullEndElement(); //</head>

            //Write the body element and call the main script from onload
            string hexBGColor = string.Format("#{0:X2}{1:X2}{2:X2}", mBGColor.R, mBGColor.G, mBGColor.B);

            mWriter.WriteStartElement("body");
            mWriter.WriteAttributeString("onload", MAIN_FUNCTION_NAME + "();");
            mWriter.WriteAttributeString("bgcolor", hexBGColor);

            //This helps offset the canvas since its minimum size by most browsers for us is 300x150 otherwise
            mWriter.WriteStartElement("div");
            mWriter.WriteAttributeString("style", "margin:1ex;");

            WriteCanvas();

            mWriter.WriteFullEndElement(); //</div>
            if (mTextureAsHiddenImages)
            { WriteTexturesAsHiddenImages(); }
            mWriter.WriteFullEndElement(); //</body>

            mWriter.WriteFullEndElement(); //</html>

            exporterWriteStopwatch.Stop();
        }

        //==================================================================================================
        /// <summary>
        /// Write the canvas element to the xml
        /// </summary>
        //==================================================================================================
        private void WriteCanvas()
        {
            mWriter.WriteStartElement("canvas");
            mWriter.WriteAttributeString("id", CANVAS_NAME);
            mWriter.WriteAttributeString("style", "border: none;");
            // The canvas size is the total extent of all stacked pages, which is the same
            // rectangle the viewport uses.
            mWriter.WriteAttributeString("width", mDocData.TotalWidth.ToString());
            mWriter.WriteAttributeString("height", mDocData.TotalHeight.ToString());
            mWriter.WriteFullEndElement();
        }

        //==================================================================================================
        /// <summary>
        /// Write out the textures to JSON.
        /// </summary>
        //==================================================================================================
        private void WriteTexturesAsJSON()
        {
            mAssetManager.WriteTexturesAsJson(mWriter, mEmbeddedJSONTextures);

            //DEBUGGING
            bool debugTexturesToFiles = false;
            if (debugTexturesToFiles)
            { mAssetManager.WriteTexturesToFiles(Texture.EImageType.PNG); }

            return;
        }

        //==================================================================================================
        /// <summary>
        /// Write out all the textures as hidden images.
        /// </summary>
        //==================================================================================================
        private void WriteTexturesAsHiddenImages()
        {
            mAssetManager.WriteTexturesAsHiddenImages(mWriter);

            //DEBUGGING
            bool debugTexturesToFiles = false;
            if (debugTexturesToFiles)
            { mAssetManager.WriteTexturesToFiles(Texture.EImageType.PNG); }

            return;
        }

        //==================================================================================================
        /// <summary>
        /// Write the glMatrix.js to the root folder as the matrix handling utility we use, and add the script
        /// reference to the output.
        /// </summary>
        //==================================================================================================
        private void WriteGLMatrixScript()
        {
            mWriter.WriteStartElement("script");
            mWriter.WriteAttributeString("type", "text/javascript");
            // The relative folder prefix lets the page load glMatrix from the asset folder next to
            // it.
            mWriter.WriteAttributeString("src", mFolderRelative + CreateGLMatrixJS.Filename);
            mWriter.WriteFullEndElement();

            //Distribute the GL Matrix to the Output folder
            CreateGLMatrixJS.WriteGLMatrixScript(mFolder);
        }

        //==================================================================================================
        /// <summary>
        /// Write the geometry data. If it is embedded we write it to a script tag, otherwise we write it
        /// to a separate script file that the output references.
        /// </summary>
        //==================================================================================================
        private void WriteGeometryData()
        {
            StringBuilder outStringBuilder = new StringBuilder();

            if (mEmbeddedGeometry)
            {
                // Embedded JSON can use plain newlines, because it sits in a script element and
                // not in a string literal.
                mAssetManager.WriteAllMeshesAsJSON(ref outStringBuilder, "\n", 2);

                mWriter.WriteStartElement("script");
                mWriter.WriteAttributeString("type", "application/json");
                mWriter.WriteAttributeString("id", GEOMETRY_JSON_NAME);
                mWriter.WriteRaw(outStringBuilder.ToString());
                mWriter.WriteFullEndElement();
            }
            else
            {
                // The JSON is placed inside a single-quoted JavaScript string, so each line ends
                // with a backslash to continue the literal.
                mAssetManager.WriteAllMeshesAsJSON(ref outStringBuilder, " \\\n", 0);

                string geometryFullFilename = GEOMETRY_JSON_NAME + ".js";
                string outputGeometryFullPath = mFolder + "\\" + geometryFullFilename;

                using (StreamWriter jsonWriter = new StreamWriter(outputGeometryFullPath))
                {
                    // The file assigns the geometry to a global variable, which the main script
                    // reads instead of an element with the geometry id.
                    string linebreakGeometry = "var " + GEOMETRY_VARIABLE_NAME + " = '" + outStringBuilder.ToString() + "';";
                    jsonWriter.Write(linebreakGeometry);
                    jsonWriter.Close();
                }

                string geometryUrl = mFolderRelative + geometryFullFilename;
                mWriter.WriteStartElement("script");
                mWriter.WriteAttributeString("type", "text/javascript");
                mWriter.WriteAttributeString("src", geometryUrl);
                mWriter.WriteFullEndElement();
            }
        }

        //==================================================================================================
        /// <summary>
        /// Get the WebGL main script and Write out the whole main script out to the exporter stream.
        /// </summary>
        //==================================================================================================
        private void WriteMainGLScript()
        {
            XRect viewportRect = new XRect();
            viewportRect.Left = viewportRect.Top = 0;
            viewportRect.Width = mDocData.TotalWidth;
            viewportRect.Height = mDocData.TotalHeight;

            WebGLMainScript.Settings mainSettings = new WebGLMainScript.Settings();
            mainSettings.CanvasName = CANVAS_NAME;
            mainSettings.GeometryID = GEOMETRY_JSON_NAME;
            mainSettings.GeometryVariable = GEOMETRY_VARIABLE_NAME;
            mainSettings.EmbeddedGeometry = mEmbeddedGeometry;
            mainSettings.TexturesAsHiddenImages = mTextureAsHiddenImages;
            mainSettings.EmbeddedJSONTextures = mEmbeddedJSONTextures;
            mainSettings.TextureID = TEXTURES_JSON_NAME;
            mainSettings.TextureVariable = TEXTURE_VARIABLE_NAME;
            mainSettings.MainFunctionName = MAIN_FUNCTION_NAME;

            //Settings related to WebGL
            mainSettings.EnableDepthTest = false;
            mainSettings.Viewport = viewportRect;
            mainSettings.ScaleX = mPageData.ScaleX;
            mainSettings.ScaleY = mPageData.ScaleY;

            mainSettings.NearClip = mAssetManager.GetNearClip();
            mainSettings.FarClip = mAssetManager.GetFarClip(0.0);
            // The camera is placed at twice the near-clip distance.
            mainSettings.CameraPositionZ = mainSettings.NearClip * 2.0;

            // Blending is turned on only when some asset has alpha.
            mainSettings.EnableAlphaBlending = mAssetManager.HasAlpha;
            mainSettings.BackgroundColor = mBGColor;

            mMainScript = new WebGLMainScript(mWriter, mAssetManager.ShaderManager, mainSettings);
            mMainScript.WriteAllContents();
        }

        //==================================================================================================
        /// <summary>
        /// Write out the meshes as an OBJ file with a material file, for debugging.
        /// </summary>
        //==================================================================================================
        private void WriteDebugOBJFile()
        {
            string materialFilename = mTitle + ".mtl";
            // The doubled backslash yields two separators in the path.
            string materialPath = mFolder + "\\\\" + materialFilename;

            string materialRedName = "Material_Red";
            StringBuilder materialStringbuilder = new StringBuilder();
            OBJUtils.CreateSimpleColorMaterial(ref materialStringbuilder, materialRedName, new VertexColor(0.7, 0.1, 0.1, 1.0));
            System.IO.File.WriteAllText(materialPath, materialStringbuilder.ToString());

            string objPath = mFolder + "\\\\" + mTitle + ".OBJ";

            XTransform objXForm = new XTransform();

            XRect clipBox = new XRect();
            clipBox.Left = 0;
            clipBox.Bottom = 0;
            clipBox.Width = mPageData.PdfBox.Width;
            // The clip box is one page wide but spans the height of every stacked page.
            clipBox.Height = mDocData.TotalHeight;

            StringBuilder objStringbuilder = new StringBuilder();
            mAssetManager.WriteAllMeshesAsOBJ(ref objStringbuilder, materialFilename, materialRedName, clipBox, objXForm);

            System.IO.File.WriteAllText(objPath, objStringbuilder.ToString());
        }

        //==================================================================================================
        /// <summary>
        /// Dispose our resources
        /// </summary>
        //==================================================================================================
        private void Cleanup()
        {
            if (mWriter != null)
            {
                // The writer is closed first, so the XHTML is flushed before the other resources
                // are released.
                mWriter.Close();
                mWriter = null;
            }

            if (mMainScript != null)
            {
                mMainScript.Dispose();
                mMainScript = null;
            }

            if (mAssetManager != null)
            {
                mAssetManager.Dispose();
                mAssetManager = null;
            }

            if (mGraphicsStack != null)
            { mGraphicsStack = null; }

            if (mIndexRenderPages != null)
            { mIndexRenderPages = null; }

            if (mPageData != null)
            {
                mPageData.Dispose();
                mPageData = null;
            }

            if (mDocData != null)
            {
                mDocData.Dispose();
                mDocData = null;
            }
        }
    }
}
