/*
 * Exports a document as a WebGL viewer: one XHTML page plus style, script, geometry and texture
 * files in an output folder. The caller drives it through IExporter: StartDoc first, then
 * StartPage and content calls for each page, then EndDoc. StartDoc resolves folders, title and
 * scale, and builds the asset manager and XML writer. StartPage adds a page mesh and opens or
 * closes the mIgnoreContent gate. AddPath and AddImage hand geometry to the asset manager,
 * together with the graphics state built up by the clip, color and save/restore calls. Nothing is
 * written until EndDoc, which emits the whole page in one pass and then closes the writer.
 */
using System;
using System.Xml;
using System.IO;
using System.Diagnostics;
using WebAlvetor.ABCpdf11.Exporters;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf11.Internal.WebGL
{
	/// <summary>
	/// AddText and SetCurrentFont return false, and only AddPath and AddImage produce geometry;
	/// clips and colors only update the graphics stack that those two read.
	/// </summary>
	internal sealed class WebGLExporter : IExporter, IDisposable
	{
		/// <summary>
		/// A null settings argument falls back to a fresh WebGLSettings, so the defaults set in its
		/// constructor apply.
		/// </summary>
		public WebGLExporter(WebGLExporter.WebGLSettings settings = null)
		{
		    if (settings != null)
		    {
		        this.mSettings = settings;
		    }
		    else
		    {
		        this.mSettings = new WebGLExporter.WebGLSettings();
		    }
		    this.mGraphicsStack = new GraphicsStack();
		    this.mTextOpts = ExporterFlags.UseTextAscentDescent;
		    // The 8.0 passed here equals DEFAULT_PAGE_SEPARATOR_HEIGHT, declared below.
		    this.mDocData = new DocData(8.0);
		    this.mPageData = new PageData();
		    // Content stays ignored until StartPage accepts a page, so any path or image that
		    // arrives before the first StartPage is dropped.
		    this.mIgnoreContent = true;
		}

		public void Dispose()
		{
		    this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only keeps the instance alive; the XmlWriter is closed by EndDoc, not here.
		/// </summary>
		private void Dispose(bool disposing)
		{
		    GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the flags fixed in the constructor, UseTextAscentDescent.
		/// </summary>
		ExporterFlags IExporter.RenderingFlags
		{
		    get
		    {
		        return this.mTextOpts;
		    }
		}

		void IExporter.StartDoc(Doc inDoc, Stream outputStream)
		{
		    // Fills mFolder, the absolute folder that every asset file is written into, and
		    // mFolderRelative, the prefix the HTML uses to reference those files. The returned
		    // path is used here only as the fallback source for the title.
		    string relativeAndAbsoluteSavePath = ExporterUtils.GetRelativeAndAbsoluteSavePath(inDoc, outputStream, out this.mFolder, out this.mFolderRelative);
		    ExporterUtils.CheckCreateFolder(this.mFolder, true);
		    // When the document has no title, the save file name without its extension is used;
		    // for example, a path ending in "report.html" gives "report". If both sources fail,
		    // mTitle stays null.
		    if (!ExporterUtils.GetDocumentTitle(inDoc, out this.mTitle) && relativeAndAbsoluteSavePath != null)
		    {
		        this.mTitle = Path.GetFileNameWithoutExtension(relativeAndAbsoluteSavePath);
		    }
		    double num;
		    double num2;
		    // The scale is stored on mPageData and later copied into the main script settings as
		    // ScaleX and ScaleY.
		    ExporterUtils.CalculateDocScale(inDoc, out num, out num2);
		    this.mPageData.ScaleX = num;
		    this.mPageData.ScaleY = num2;

		    var assetSettings = new WebGLAssetManager.Settings();
		    assetSettings.TextureID = "textures";
		    assetSettings.TextureVariable = "texturesJson";
		    assetSettings.AssetFolder = mFolder;
		    assetSettings.AssetFolderRelative = mFolderRelative;
		    // The configured TextureFolder is used only when it is non-null and names an existing
		    // directory; otherwise textures are looked up in the parent of the output folder.
		    assetSettings.TextureFolder = mSettings.TextureFolder != null && Directory.Exists(mSettings.TextureFolder) ? mSettings.TextureFolder : Directory.GetParent(mFolder).FullName;
		    assetSettings.UseFallbackDiffuseMap = mSettings.UseFallbackTexture;
		    assetSettings.UseFallbackNormalMap = true;
		    assetSettings.EnableLighting = true;
		    assetSettings.AllowMeshConsolidation = true;
		    this.mAssetManager = new WebGLAssetManager(assetSettings);
		    // This must run before the first StartPage, because StartPage reads HasDiffuseTexture
		    // to choose between a textured and a solid-colored page mesh.
		    this.mAssetManager.CheckForDiffuseTexture();

		    var xmlWriterSettings = new XmlWriterSettings();
		    xmlWriterSettings.Indent = true;
		    // The writer wraps the caller's stream, but no markup is written until EndDoc; until
		    // then all geometry accumulates in the asset manager.
		    this.mWriter = XmlWriter.Create(outputStream, xmlWriterSettings);
		    // An empty list, which is how it is created here, means every page is rendered (see
		    // the check in StartPage).
		    this.mIndexRenderPages = new List<int>();
		}

		void IExporter.EndDoc()
		{
		    // Depends on mWriter, mAssetManager and the folders set in StartDoc, so EndDoc must
		    // follow StartDoc.
		    this.WriteAllContents();
		    if (this.mWriter != null)
		    {
		        this.mWriter.Close();
		        this.mWriter = null;
		    }
		}

		void IExporter.StartPage(PageInfo inPage)
		{
		    // The page counter advances before the filter check, so CurrentPage names the page
		    // being started, and skipped pages still count.
		    this.mDocData.IncrementPage();
		    bool flag = this.mIndexRenderPages.Count == 0 || this.mIndexRenderPages.Contains(this.mDocData.CurrentPage);
		    if (flag)
		    {
		        double num = 1.3333333333333333;
		        this.mPageData.SetFromPage(inPage, num);
		        // Rebuilds the page box as a left, bottom, width, height rectangle for Update; the
		        // second, empty rectangle is passed alongside it.
		        XRect xRect = XRect.FromLbwh(this.mPageData.PageBox.Left, this.mPageData.PageBox.Bottom, this.mPageData.PageBox.Width, this.mPageData.PageBox.Height);
		        XRect xRect2 = new XRect();
		        inPage.Update(this.mPageData.Transform, xRect, xRect2);
		        // The flip is applied after Update, so it acts on the transform that Update
		        // produced.
		        this.mPageData.FlipVertically();
		        if (inPage.Page.CropBox != null)
		        {
		            // Only pages with a crop box get this extra shift, by minus Left horizontally
		            // and plus Bottom vertically.
		            this.mPageData.Transform.Translate(-this.mPageData.PageBox.Left, this.mPageData.PageBox.Bottom);
		        }
		        // The page boxes accumulated in DocData drive TotalWidth and TotalHeight, which
		        // later size the viewport and the far clip.
		        this.mDocData.AddNewPageBox(this.mPageData.PageBox);
		        // Holds only width and height, with its origin at zero; each page's position in
		        // the stack is passed separately as CurrentPageOffset.
		        this.mCurrentPageBox = new XRect();
		        this.mCurrentPageBox.Width = this.mPageData.PageBox.Width;
		        this.mCurrentPageBox.Height = this.mPageData.PageBox.Height;
		        // A textured page needs both the setting and a diffuse texture found in StartDoc;
		        // otherwise the page gets the solid PageColor, which defaults to opaque white.
		        if (this.mSettings.UsePageTexture && this.mAssetManager.HasDiffuseTexture)
		        {
		            this.mAssetManager.AddPageMeshTexture(this.mCurrentPageBox, this.mSettings.UseNormalMaps, this.mDocData.CurrentPageOffset);
		        }
		        else
		        {
		            this.mAssetManager.AddPageMeshColor(this.mCurrentPageBox, this.mSettings.PageColor, this.mSettings.UseNormalMaps, this.mDocData.CurrentPageOffset);
		        }
		        this.mIgnoreContent = false;
		    }
		    else
		    {
		        this.mIgnoreContent = true;
		    }
		    // The page is disposed on both branches, so inPage must not be kept or used after
		    // StartPage returns.
		    inPage.Dispose();
		}

		void IExporter.EndPage(PageLayout inPageLayout)
		{
		}

		bool IExporter.AddText(TextObject inText)
		{
		    return false;
		}

		void IExporter.AddPath(PathObject inPath)
		{
		    if (!this.mIgnoreContent)
		    {
		        // Paths are tessellated into triangles with all tessellation flags set.
		        PathObject.TessellationSettings tessellationSettings = new PathObject.TessellationSettings(PathObject.GeometryType.Triangles, PathObject.TessellationFlags.All, 0);
		        PathTessellation pathTessellation;
		        inPath.GenerateTessellation(tessellationSettings, out pathTessellation);
		        // A filled path takes the current fill color and any other path takes the stroke
		        // color, so a path that both fills and strokes is colored with its fill.
		        VertexColor vertexColor = new VertexColor(inPath.IsFill ? this.mGraphicsStack.Current.Fill.Color : this.mGraphicsStack.Current.Stroke.Color);
		        PatternBitmap pattern = null;
		        // The fill pattern wins. The stroke pattern is used only when the fill is not a
		        // pattern brush, and the value stays null when neither brush is a pattern.
		        if (inPath.IsFill && inPath.Fill.TypeOfBrush == BrushInfo.BrushType.Pattern)
		        {
		            pattern = inPath.Fill.Pattern;
		        }
		        else
		        {
		            if (inPath.IsStroke && inPath.Stroke.TypeOfBrush == BrushInfo.BrushType.Pattern)
		            {
		                pattern = inPath.Stroke.Pattern;
		            }
		        }
		        // Geometry is placed against the zero-origin page box, and the page's stack
		        // position is supplied as CurrentPageOffset.
		        this.mAssetManager.Add2DGeometry(pathTessellation, this.mGraphicsStack.Current, this.mCurrentPageBox, this.mPageData.Transform, vertexColor, inPath.BlendInfo, pattern, this.mDocData.CurrentPageOffset, this.mSettings.UseNormalMaps);
		    }
		}

		void IExporter.AddImage(ImageBitmap inBitmap)
		{
		    if (!this.mIgnoreContent)
		    {
		        this.mAssetManager.AddImage(inBitmap, this.mPageData.Transform, this.mGraphicsStack.Current, this.mCurrentPageBox, this.mDocData.CurrentPageOffset, this.mSettings.UseNormalMaps);
		    }
		}

		void IExporter.AddClip(ClipRegion inRegion)
		{
		    // The clip only updates the graphics stack; its Current state is passed to
		    // Add2DGeometry and AddImage, which apply it to later content.
		    this.mGraphicsStack.NewClip(new ProxyObjects.GeometryProxy(inRegion));
		}

		void IExporter.SaveGraphicsState()
		{
		    // Save and Restore must pair up, because both AddPath and AddImage read
		    // mGraphicsStack.Current.
		    this.mGraphicsStack.Save();
		}

		void IExporter.RestoreGraphicsState()
		{
		    this.mGraphicsStack.Restore();
		}

		bool IExporter.SetCurrentFont(Font inFont)
		{
		    return false;
		}

		void IExporter.PaintShade(PatternBitmap pattern)
		{
		}

		void IExporter.SetCurrentColor(Color color)
		{
		    // Only Fill and Stroke colors update the stack; a color with any other purpose is
		    // ignored.
		    if (color.Purpose == ColorPurpose.Fill)
		    {
		        this.mGraphicsStack.NewFill(new ProxyObjects.ColorProxy(color));
		        return;
		    }
		    if (color.Purpose == ColorPurpose.Stroke)
		    {
		        this.mGraphicsStack.NewStroke(new ProxyObjects.ColorProxy(color));
		    }
		}

		void IExporter.PushTransparencyGroup(TransparencyGroup group)
		{
		}

		void IExporter.PopTransparencyGroup(BlendInfo blendInfo)
		{
		}

		/// <summary>
		/// Writes the head in this order: title, CSS, glMatrix script, view-controller script,
		/// settings script, geometry, JSON textures, then the main script last. The body's onload
		/// calls main(), the same name given to WebGLMainScript as MainFunctionName.
		/// </summary>
		private void WriteAllContents()
		{
		    Stopwatch stopwatch = Stopwatch.StartNew();
		    this.mWriter.WriteStartDocument();
		    this.mWriter.WriteDocType("html", "-//W3C//DTD XHTML 1.0 Strict//EN", "http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd", null);
		    this.mWriter.WriteStartElement("html", "http://www.w3.org/1999/xhtml");
		    this.mWriter.WriteAttributeString("xml", "lang", null, "en");
		    this.mWriter.WriteAttributeString("lang", "en");
		    this.mWriter.WriteStartElement("head");
		    this.mWriter.WriteStartElement("meta");
		    this.mWriter.WriteAttributeString("http-equiv", "Content-Style-Type");
		    this.mWriter.WriteAttributeString("content", "text/html");
		    this.mWriter.WriteEndElement();
		    this.mWriter.WriteStartElement("title");
		    this.mWriter.WriteString(this.mTitle);
		    this.mWriter.WriteFullEndElement();
		    this.WriteCSS();
		    this.WriteGLMatrixScript();
		    this.WriteViewControllerScript();
		    this.WriteSettingsScript();
		    this.WriteGeometryData();
		    // Textures go either as JSON in the head or as hidden images in the body, depending on
		    // this one flag, so exactly one of the two is written.
		    bool flag = !this.mSettings.TexturesAsHiddenImages;
		    if (flag)
		    {
		        this.WriteTexturesAsJSON();
		    }
		    this.WriteMainGLScript();
		    // Closes the head element.
		    this.mWriter.WriteFullEndElement();
		    // Builds a hex color such as "#333333" from the default background of R=G=B=51; alpha
		    // is dropped.
		    string value = string.Format("#{0:X2}{1:X2}{2:X2}", this.mSettings.BackgroundColor.R, this.mSettings.BackgroundColor.G, this.mSettings.BackgroundColor.B);
		    string value2 = "main();";
		    this.mWriter.WriteStartElement("body");
		    this.mWriter.WriteAttributeString("onload", value2);
		    this.mWriter.WriteAttributeString("bgcolor", value);
		    this.WriteCanvas();
		    bool texturesAsHiddenImages = this.mSettings.TexturesAsHiddenImages;
		    if (texturesAsHiddenImages)
		    {
		        this.WriteTexturesAsHiddenImages();
		    }
		    // Closes the body first and then the html root.
		    this.mWriter.WriteFullEndElement();
		    this.mWriter.WriteFullEndElement();
		    stopwatch.Stop();
		}

		private void WriteCanvas()
		{
		    this.mWriter.WriteStartElement("canvas");
		    // The id must match the CanvasName given to the main script settings.
		    this.mWriter.WriteAttributeString("id", "Goo-Canvas");
		    this.mWriter.WriteFullEndElement();
		}

		private void WriteTexturesAsJSON()
		{
		    this.mAssetManager.WriteTexturesAsJson(this.mWriter, this.mSettings.EmbedContent);
		}

		private void WriteTexturesAsHiddenImages()
		{
		    this.mAssetManager.WriteTexturesAsHiddenImages(this.mWriter);
		}

		private void WriteCSS()
		{
		    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		    // In embedded mode the CSS starts with a newline and is indented two more levels so
		    // that it sits nested inside the style element; the external file starts at column
		    // zero.
		    Indent indent = new Indent(4, "\n");
		    bool embedContent = this.mSettings.EmbedContent;
		    if (embedContent)
		    {
		        stringBuilder.Append(indent.LineDelimiter);
		        indent.More(2);
		    }
		    // A body rule removes the border and margin and hides overflow; a canvas rule makes
		    // the canvas a block filling the viewport (100vw by 100vh).
		    stringBuilder.Append(indent.String).Append("body").Append(indent.LineDelimiter).Append(indent.OpenBlock(1, '{')).Append(indent.String).Append("border: 0;").Append(indent.LineDelimiter).Append(indent.String).Append("margin: 0;").Append(indent.LineDelimiter).Append(indent.String).Append("overflow: hidden;").Append(indent.LineDelimiter).Append(indent.CloseBlock(1, '}')).Append(indent.String).Append("canvas").Append(indent.LineDelimiter).Append(indent.OpenBlock(1, '{')).Append(indent.String).Append("width: 100vw;").Append(indent.LineDelimiter).Append(indent.String).Append("height: 100vh;").Append(indent.LineDelimiter).Append(indent.String).Append("display: block;").Append(indent.LineDelimiter).Append(indent.CloseBlock(1, '}'));
		    bool embedContent2 = this.mSettings.EmbedContent;
		    if (embedContent2)
		    {
		        this.mWriter.WriteStartElement("style");
		        this.mWriter.WriteRaw(stringBuilder.ToString());
		        this.mWriter.WriteFullEndElement();
		    }
		    else
		    {
		        // The external stylesheet is named after the title, written into mFolder and
		        // linked through mFolderRelative.
		        string str = this.mTitle + ".css";
		        this.mWriter.WriteStartElement("link");
		        this.mWriter.WriteAttributeString("rel", "stylesheet");
		        this.mWriter.WriteAttributeString("type", "text/css");
		        this.mWriter.WriteAttributeString("href", Path.Combine(this.mFolderRelative, str));
		        this.mWriter.WriteFullEndElement();
		        using (StreamWriter streamWriter = new StreamWriter(Path.Combine(this.mFolder, str)))
		        {
		            streamWriter.Write(stringBuilder.ToString());
		            streamWriter.Close();
		        }
		    }
		}

		private void WriteGLMatrixScript()
		{
		    this.mWriter.WriteStartElement("script");
		    this.mWriter.WriteAttributeString("type", "text/javascript");
		    // This src uses Path.Combine, whereas the view-controller, settings and main geometry
		    // references below concatenate the prefix directly, so those rely on mFolderRelative
		    // already ending in a separator or being empty.
		    this.mWriter.WriteAttributeString("src", Path.Combine(this.mFolderRelative, CreateGLMatrixJS.Filename));
		    this.mWriter.WriteFullEndElement();
		    // The glMatrix file itself is written into mFolder on every export, next to the page's
		    // other assets.
		    CreateGLMatrixJS.WriteGLMatrixScript(this.mFolder);
		}

		private void WriteViewControllerScript()
		{
		    this.mWriter.WriteStartElement("script");
		    this.mWriter.WriteAttributeString("type", "text/javascript");
		    this.mWriter.WriteAttributeString("src", this.mFolderRelative + CreateViewControllerJS.Filename);
		    this.mWriter.WriteFullEndElement();
		    CreateViewControllerJS.WriteViewControllerScript(this.mFolder);
		}

		private void WriteSettingsScript()
		{
		    this.mWriter.WriteStartElement("script");
		    this.mWriter.WriteAttributeString("type", "text/javascript");
		    this.mWriter.WriteAttributeString("src", this.mFolderRelative + CreateSettingsJS.Filename);
		    this.mWriter.WriteFullEndElement();
		    
		    CreateSettingsJS.Settings settings = new CreateSettingsJS.Settings();
		    settings.BackgroundColor = new VertexColor(this.mSettings.BackgroundColor);
		    settings.EnableTransparency = this.mSettings.EnableTransparency;
		    settings.OrthoView = this.mSettings.OrthoView;
		    settings.FieldOfView = this.mSettings.FieldOfView;
		    settings.NearClip = this.mAssetManager.NearClip;
		    // The far clip is derived from the total height of all stacked pages.
		    settings.FarClip = this.mAssetManager.CalculateFarClip(this.mDocData.TotalHeight);
		    settings.ViewDistance = this.mSettings.ViewDistance;
		    settings.DynamicView = this.mSettings.DynamicView;
		    settings.MouseWheelZoom = this.mSettings.MouseWheelZoom;
		    settings.MouseWheelIncrement = this.mSettings.MouseWheelIncrement;
		    settings.MoveKey = this.mSettings.MoveKey;
		    settings.ZoomKey = this.mSettings.ZoomKey;
		    settings.ResetKey = this.mSettings.ResetKey;
		    settings.ModelRotateKey = this.mSettings.ModelRotateKey;
		    settings.ShowAxis = this.mSettings.ShowAxis;
		    settings.AxisScale = this.mSettings.AxisScale;
		    settings.ShowGrid = this.mSettings.ShowGrid;
		    settings.GridScale = this.mSettings.GridScale;
		    settings.GridColor = new VertexColor(this.mSettings.GridColor);
		    
		    CreateSettingsJS.WriteSettingsScript(this.mFolder, settings);
		}

		private void WriteGeometryData()
		{
		    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		    bool embedContent = this.mSettings.EmbedContent;
		    if (embedContent)
		    {
		        // Embedded mode puts the mesh JSON raw inside a script of type application/json
		        // with id "geometry", using "\n" line breaks and an indent of 2.
		        this.mAssetManager.WriteAllMeshesAsJSON(this.mDocData, ref stringBuilder, "\n", 2);
		        this.mWriter.WriteStartElement("script");
		        this.mWriter.WriteAttributeString("type", "application/json");
		        this.mWriter.WriteAttributeString("id", "geometry");
		        this.mWriter.WriteRaw(stringBuilder.ToString());
		        this.mWriter.WriteFullEndElement();
		    }
		    else
		    {
		        // External mode ends each line with a backslash before the newline, which
		        // continues a JavaScript string literal onto the next line. The JSON can then span
		        // many lines inside the single-quoted geometryJson string, whose name matches
		        // GeometryVariable in the main script settings.
		        this.mAssetManager.WriteAllMeshesAsJSON(this.mDocData, ref stringBuilder, " \\\n", 0);
		        string path = "content_geometry.js";
		        string contents = Path.Combine(this.mFolder, path);
		        using (StreamWriter streamWriter = new StreamWriter(contents))
		        {
		            string str = "var geometryJson = '" + stringBuilder.ToString() + "';";
		            streamWriter.Write(str);
		            streamWriter.Close();
		        }
		        string value = Path.Combine(this.mFolderRelative, path);
		        this.mWriter.WriteStartElement("script");
		        this.mWriter.WriteAttributeString("type", "text/javascript");
		        this.mWriter.WriteAttributeString("src", value);
		        this.mWriter.WriteFullEndElement();
		    }
		}

		private void WriteMainGLScript()
		{
		    XRect viewport = new XRect();
		    // The viewport starts at the origin and spans the combined width and height of all
		    // pages.
		    viewport.Left = (viewport.Top = 0.0);
		    viewport.Width = this.mDocData.TotalWidth;
		    viewport.Height = this.mDocData.TotalHeight;
		    var mainScriptSettings = new WebGLMainScript.Settings();
		    mainScriptSettings.AssetFolder = this.mFolder;
		    mainScriptSettings.AssetFolderRelative = this.mFolderRelative;
		    mainScriptSettings.CanvasName = "Goo-Canvas";
		    mainScriptSettings.GeometryID = "geometry";
		    mainScriptSettings.GeometryVariable = "geometryJson";
		    mainScriptSettings.EmbeddedGeometry = this.mSettings.EmbedContent;
		    mainScriptSettings.TexturesAsHiddenImages = this.mSettings.TexturesAsHiddenImages;
		    mainScriptSettings.EmbeddedJSONTextures = this.mSettings.EmbedContent;
		    mainScriptSettings.EmbeddedShaders = this.mSettings.EmbedContent;
		    mainScriptSettings.ShadersID = "shaders";
		    mainScriptSettings.ShadersVariable = "shadersJson";
		    mainScriptSettings.TextureID = "textures";
		    mainScriptSettings.TextureVariable = "texturesJson";
		    mainScriptSettings.MainFunctionName = "main";
		    // These fixed values (depth test, ortho projection and dynamic view all off) ignore
		    // WebGLSettings; OrthoView and DynamicView from the settings reach only the settings
		    // script.
		    mainScriptSettings.EnableDepthTest = false;
		    mainScriptSettings.Viewport = viewport;
		    mainScriptSettings.ScaleX = this.mPageData.ScaleX;
		    mainScriptSettings.ScaleY = this.mPageData.ScaleY;
		    mainScriptSettings.NearClip = this.mAssetManager.NearClip;
		    mainScriptSettings.FarClip = this.mAssetManager.CalculateFarClip(this.mDocData.TotalHeight);
		    // The camera starts on Z at twice the near clip distance.
		    mainScriptSettings.CameraPositionZ = mainScriptSettings.NearClip * 2.0;
		    mainScriptSettings.OrthoProjection = false;
		    mainScriptSettings.DynamicView = false;
		    // Shaders come from the asset manager's ShaderManager, which is shared with the
		    // geometry written earlier.
		    this.mMainScript = new WebGLMainScript(this.mWriter, this.mAssetManager.ShaderManager, mainScriptSettings);
		    this.mMainScript.WriteAllContents();
		}

		private void WriteDebugOBJFile()
		{
		    // Writes a material library and an OBJ file, both named after the title, into mFolder.
		    // The OBJ references the library by bare file name, so the two files must stay in the
		    // same folder.
		    string text = this.mTitle + ".mtl";
		    string mtllib = Path.Combine(this.mFolder, text);
		    this.mAssetManager.WriteAllMaterialsAsMTL(mtllib);
		    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		    stringBuilder.Append("# material lib\n").Append("mtllib ").Append(text).Append("\n\n");
		    stringBuilder.Append("# object name\n").Append("o TestObject\n\n");
		    this.mAssetManager.WriteAllMeshesAsOBJ(ref stringBuilder);
		    string text2 = this.mTitle + ".obj";
		    string path = Path.Combine(this.mFolder, text2);
		    File.WriteAllText(path, stringBuilder.ToString());
		}

		private WebGLExporter.WebGLSettings mSettings;

		private string mFolder;

		private string mFolderRelative;

		private string mTitle;

		private WebGLMainScript mMainScript;

		private XmlWriter mWriter;

		private GraphicsStack mGraphicsStack;

		private ExporterFlags mTextOpts;

		private DocData mDocData;

		private PageData mPageData;

		/// <summary>
		/// A zero-origin box with the current page's width and height, set in StartPage.
		/// </summary>
		private XRect mCurrentPageBox;

		private WebGLAssetManager mAssetManager;

		/// <summary>
		/// A page filter: an empty list renders every page, and otherwise only pages whose
		/// CurrentPage number it contains are rendered.
		/// </summary>
		private List<int> mIndexRenderPages;

		private const string TITLE_UNNAMED = "Unnamed";

		/// <summary>
		/// These constants repeat literal strings used in StartDoc, WriteCanvas and
		/// WriteMainGLScript; the literals and the constants must stay equal.
		/// </summary>
		private const string CANVAS_NAME = "Goo-Canvas";

		private const string MAIN_FUNCTION_NAME = "main";

		private const string GEOMETRY_JSON_NAME = "geometry";

		private const string TEXTURES_JSON_NAME = "textures";

		private const string SHADERS_JSON_NAME = "shaders";

		private const string GEOMETRY_VARIABLE_NAME = "geometryJson";

		private const string TEXTURE_VARIABLE_NAME = "texturesJson";

		private const string SHADERS_VARIABLE_NAME = "shadersJson";

		/// <summary>
		/// While true, AddPath and AddImage do nothing; StartPage sets it for each page.
		/// </summary>
		private bool mIgnoreContent;

		private const double DEFAULT_PAGE_SEPARATOR_HEIGHT = 8.0;

		public class WebGLSettings
		{
			public WebGLSettings()
			{
			    // Opaque white, used for the page mesh whenever no page texture applies.
			    this.PageColor = System.Windows.Media.Color.FromArgb(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
			    this.UsePageTexture = true;
			    this.UseNormalMaps = true;
			    this.UseFallbackTexture = false;
			    // An opaque dark grey (51, 51, 51), written both as the body bgcolor and into the
			    // settings script.
			    this.BackgroundColor = System.Windows.Media.Color.FromArgb(byte.MaxValue, 51, 51, 51);
			    this.EmbedContent = false;
			    this.TexturesAsHiddenImages = false;
			    this.EnableTransparency = true;
			    this.OrthoView = false;
			    this.FieldOfView = 45.0;
			    this.ViewDistance = 1200.0;
			    this.DynamicView = true;
			    this.MouseWheelZoom = true;
			    this.MouseWheelIncrement = 50.0;
			    this.MoveKey = "Shift";
			    this.ZoomKey = "";
			    this.ResetKey = "Home";
			    this.ModelRotateKey = "Control";
			    this.ShowAxis = false;
			    this.AxisScale = 300.0;
			    this.ShowGrid = false;
			    this.GridScale = 1000.0;
			    this.GridColor = System.Windows.Media.Color.FromArgb(byte.MaxValue, 200, 200, 200);
			    this.TextureFolder = "";
			}

			public System.Windows.Media.Color PageColor { get; set; }

			public bool UsePageTexture { get; set; }

			public bool UseFallbackTexture { get; set; }

			public bool UseNormalMaps { get; set; }

			public System.Windows.Media.Color BackgroundColor { get; set; }

			public bool EmbedContent { get; set; }

			public bool TexturesAsHiddenImages { get; set; }

			public bool EnableTransparency { get; set; }

			public bool OrthoView { get; set; }

			public double FieldOfView { get; set; }

			public double ViewDistance { get; set; }

			public bool DynamicView { get; set; }

			public bool MouseWheelZoom { get; set; }

			public double MouseWheelIncrement { get; set; }

			public string MoveKey { get; set; }

			public string ZoomKey { get; set; }

			public string ResetKey { get; set; }

			public string ModelRotateKey { get; set; }

			public bool ShowAxis { get; set; }

			public double AxisScale { get; set; }

			public bool ShowGrid { get; set; }

			public double GridScale { get; set; }

			public System.Windows.Media.Color GridColor { get; set; }

			public string TextureFolder { get; set; }
		}
	}

	/// <summary>
	/// A tree node holding indices into geometry, material and shader collections kept elsewhere;
	/// Children form the hierarchy.
	/// </summary>
	internal sealed class WebGLMesh
	{
	    public WebGLMesh(int geoIdx, int matIdx, int shaderIdx)
	    {
	        this.GeometryIndex = geoIdx;
	        this.MaterialIndex = matIdx;
	        this.ShaderIndex = shaderIdx;
	        this.Children = new List<WebGLMesh>();
	    }

	    public void AddChild(WebGLMesh childMesh)
	    {
	        // Null children are skipped, so Children never gains a null entry through this method.
	        if (childMesh != null)
	        {
	            this.Children.Add(childMesh);
	        }
	    }

	    public int GeometryIndex { get; private set; }

	    public int MaterialIndex { get; private set; }

	    public int ShaderIndex { get; private set; }

	    /// <summary>
	    /// The setter is private, but the list itself is mutable; AddChild is the path that filters
	    /// out nulls.
	    /// </summary>
	    public List<WebGLMesh> Children { get; private set; }
	}
}
