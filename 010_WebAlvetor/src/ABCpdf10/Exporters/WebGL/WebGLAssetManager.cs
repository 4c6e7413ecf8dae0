/*
 * Collects the meshes of rendered page content and writes them out for a WebGL viewer or as OBJ
 * text. The Add methods turn bitmaps, page background rectangles and 2D vector geometry into
 * geometry objects held by a GeometryManager. Each addition also fetches a shader from a
 * WebGLShaderManager and, when needed, a texture from a TextureManager. It records the three
 * indices together as a WebGLMesh. The Write methods then walk those meshes and managers to emit
 * mesh JSON, OBJ text, or the textures as embedded JSON, an external script file, hidden images or
 * image files. HasAlpha becomes true once any added content carries transparency.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf10.Exporters.WebGL
{
    /// <summary>
    /// Owns its three managers and the mesh list until Dispose, which disposes the managers. Every
    /// Add and Write method relies on those managers, so they must be called before Dispose.
    /// </summary>
    internal sealed class WebGLAssetManager : IDisposable
    {
        /// <summary>
        /// Names used only by the texture output methods. TextureID is the script element id and
        /// the base name of the external .js file. TextureVariable is the JavaScript variable that
        /// external file declares. AssetFolder is the disk folder written to. AssetFolderRelative
        /// prefixes the script src.
        /// </summary>
        public struct Settings
        {
            public string TextureID { get; set; }
            public string TextureVariable { get; set; }
            public string AssetFolder { get; set; }
            public string AssetFolderRelative { get; set; }
        }

        /// <summary>
        /// The settings struct is copied, so later changes to the caller's copy have no effect. All
        /// managers and the mesh list start empty.
        /// </summary>
        public WebGLAssetManager(Settings settings)
        {
            mSettings = settings;
            mShaderManager = new WebGLShaderManager();
            mGeoManager = new GeometryManager();
            mTexManager = new TextureManager();
            mMeshes = new List<WebGLMesh>();
            HasAlpha = false;
        }

        #region IDisposable Members

        /// <summary>
        /// Each manager is disposed at most once and then nulled, so a second Dispose does nothing
        /// more. The mesh list is only dropped, because meshes hold plain indices.
        /// </summary>
        public void Dispose()
        {
            if (mShaderManager != null)
            {
                mShaderManager.Dispose(); 
                mShaderManager = null;
            }
            if (mGeoManager != null)
            {
                mGeoManager.Dispose();
                mGeoManager = null;
            }
            if (mTexManager != null)
            {
                mTexManager.Dispose();
                mTexManager = null;
            }
            if (mMeshes != null)
            {
                mMeshes = null;
            }
        }

        #endregion

        // Add raster asset
        public void AddImage(PdfBitmap inBitmap, XTransform pageTransform, GraphicsStack.Snapshot graphicsState, double pageOffset)
        {
            // Builds the image-to-page transform: the page transform, combined with the bitmap's
            // own transform only when that transform exists and is not the identity.
            XTransform matrix = new XTransform();
            matrix.SetTransform(pageTransform);
            if (inBitmap.Transform != null && !inBitmap.Transform.IsIdentity)
            {
                matrix.PreCombine(inBitmap.Transform.Transform);
            }

            // Set texure
            int texIndex = mTexManager.CreateTexture(inBitmap, true);
            // The texture index is kept so the mesh can refer to this texture when the output is
            // written.
            Texture tex = mTexManager.GetTexture(texIndex);

            // HasAlpha is only ever raised here, never cleared, so one transparent image marks the
            // whole set.
            if (inBitmap.HasEmbeddedAlpha) HasAlpha = true;

            double pixelWidth = inBitmap.PixelsWidth;
            double pixelHeight = inBitmap.PixelsHeight;

            // The fraction of the stored texture that the image fills. For example, OriginalWidth
            // 300 stored in a Width of 512 gives about 0.586, so the UVs stop there instead of at
            // 1.
            float ratioWidth = (float)tex.OriginalWidth / (float)tex.Width;
            float ratioHeight = (float)tex.OriginalHeight / (float)tex.Height;

            // Create geometry
            List<TextureCoord> uvs = new List<TextureCoord>();
            List<Vertex> vertices = new List<Vertex>();
            // With a clip, only the clip geometry's bounding box is honoured. The quad is reduced
            // to an axis-aligned rectangle and trimmed to that box.
            if (graphicsState.Clip != null)
            {
                // Clip quad
                Rect clip = graphicsState.Clip.Geometry.Bounds;
                System.Windows.Media.Transform clip_transform = graphicsState.Clip.Geometry.Transform;
                Matrix m = clip_transform.Value;
                // Rebuilds the clip's WPF matrix as an XTransform and brings in the page
                // transform, so the clip box and the image quad share page coordinates.
                XTransform clip_matrix = new XTransform(m.M11, clip_transform.Value.M12, clip_transform.Value.M21, clip_transform.Value.M22, clip_transform.Value.OffsetX, clip_transform.Value.OffsetY);
                clip_matrix.PreMultiply(pageTransform);

                List<Vertex> clipTransform = new List<Vertex>();
                clipTransform.Add(new Vertex(clip.Left, clip.Top, 0.0, clip_matrix));
                clipTransform.Add(new Vertex(clip.Right, clip.Top, 0.0, clip_matrix));
                clipTransform.Add(new Vertex(clip.Right, clip.Bottom, 0.0, clip_matrix));
                clipTransform.Add(new Vertex(clip.Left, clip.Bottom, 0.0, clip_matrix));
                // Axis-aligned box of the four transformed clip corners; a rotated clip is widened
                // to its bounds.
                XRect clipRect = Vertex.BoundingBoxFromPoints(clipTransform);

                // Geometry quad
                List<Vertex> quadTransform = new List<Vertex>();
                // The image corners in pixel space mapped to the page. Taking their bounding box
                // drops any rotation or skew from the clipped result.
                quadTransform.Add(new Vertex(0.0, 0.0, 0.0,             matrix));
                quadTransform.Add(new Vertex(0.0, pixelHeight, 0.0,     matrix));
                quadTransform.Add(new Vertex(pixelWidth, pixelHeight, 0.0,  matrix));
                quadTransform.Add(new Vertex(pixelWidth, 0.0, 0.0,          matrix));
                XRect quadRect = Vertex.BoundingBoxFromPoints(quadTransform);
                
                // Create new vertices + uv's
                {
                    // Each edge of the quad only ever moves inward toward the clip, never outward.
                    // The UV on that side moves by the same fraction of the quad's original size.
                    float left_uv = 0.0f, right_uv = ratioWidth, top_uv = 0.0f, bottom_uv = ratioHeight;
                    // Width and height are captured before any edge moves, so every UV shift is a
                    // fraction of the untrimmed quad. For example, quad left 0, right 200 and clip
                    // left 50 give 50/200 = 0.25 of ratioWidth added to left_uv.
                    double quadWidth = quadRect.Width;
                    double quadHeight = quadRect.Height;
                    if (clipRect.Left > quadRect.Left)
                    {
                        // Adjust UV's
                        double distance_x = clipRect.Left - quadRect.Left;
                        left_uv += (float)(distance_x / quadWidth) * ratioWidth;
                        quadRect.Left = clipRect.Left;
                    }
                    if (clipRect.Right < quadRect.Right)
                    {
                        // Adjust UV's
                        double distance_x = quadRect.Right - clipRect.Right;
                        right_uv -= (float)(distance_x / quadWidth) * ratioWidth;
                        quadRect.Right = clipRect.Right;
                    }
                    // Y grows upward here: Bottom is the smaller coordinate, so a clip raises
                    // Bottom and lowers Top. The top edge carries v 0 and the bottom edge carries
                    // ratioHeight, as in the unclipped branch.
                    if (clipRect.Bottom > quadRect.Bottom)
                    {
                        double distance_y = clipRect.Bottom - quadRect.Bottom;
                        bottom_uv -= (float)(distance_y / quadHeight) * ratioHeight;
                        quadRect.Bottom = clipRect.Bottom;
                    }
                    if (clipRect.Top < quadRect.Top)
                    {
                        double distance_y = quadRect.Top - clipRect.Top;
                        top_uv += (float)(distance_y / quadHeight) * ratioHeight;
                        quadRect.Top = clipRect.Top;
                    }
                    // These corners are already in page space, so no matrix is passed. They follow
                    // the unclipped branch's order: left-bottom, left-top, right-top,
                    // right-bottom, matched one to one with the UVs below.
                    vertices.Add(new Vertex(quadRect.Left, quadRect.Bottom, 0.0));
                    vertices.Add(new Vertex(quadRect.Left, quadRect.Top, 0.0));
                    vertices.Add(new Vertex(quadRect.Right, quadRect.Top, 0.0));
                    vertices.Add(new Vertex(quadRect.Right, quadRect.Bottom, 0.0));
                    uvs.Add(new TextureCoord(left_uv, bottom_uv));
                    uvs.Add(new TextureCoord(left_uv, top_uv));
                    uvs.Add(new TextureCoord(right_uv, top_uv));
                    uvs.Add(new TextureCoord(right_uv, bottom_uv));
                }
            }
            else
            {
                // Without a clip, each corner is transformed on its own, so rotation and skew are
                // kept. Vertex (0,0) pairs with v = ratioHeight and (0,pixelHeight) with v = 0.
                vertices.Add(new Vertex(0.0,                        0.0,                         0.0,    matrix));
                vertices.Add(new Vertex(0.0,                        pixelHeight,                    0.0,    matrix));
                vertices.Add(new Vertex(pixelWidth, pixelHeight, 0.0,    matrix));
                vertices.Add(new Vertex(pixelWidth, 0.0,                        0.0,    matrix));

                uvs.Add(new TextureCoord(0.0, (double)ratioHeight));
                uvs.Add(new TextureCoord(0.0, 0.0));
                uvs.Add(new TextureCoord((double)ratioWidth, 0.0));
                uvs.Add(new TextureCoord((double)ratioWidth, (double)ratioHeight));
            }

            // The page offset is added last, after clipping and UVs are settled, moving the quad
            // to its page's vertical position.
            for (int i = 0; i < 4; i++)
            {
                vertices[i].Y += pageOffset;
            }

            // Two triangles, 0-1-2 and 0-2-3, sharing the 0-2 diagonal, cover the four corners.
            ushort[] vertexIndices = { 0, 1, 2, 0, 2, 3 };
            List<ushort> indices = new List<ushort>();
            indices.AddRange(vertexIndices);

            // Triangulate
            TriangleSet geo = new TriangleSet();
            geo.AddVerticesAndIndices(vertices, indices);

            // Add texture to the set
            geo.AddTextureCoords(uvs);

            // Add to manager
            int geoIndex = mGeoManager.AddObject(geo);
            // Shaders are looked up or created per type, so every textured triangle mesh shares
            // one shader index.
            int shaderIndex = mShaderManager.GetCreateShaderForType(ShaderBase.EShaderType.ShaderType_TriangleSet_Texture);

            // Meshes are written later in the order they are added here.
            WebGLMesh mesh = new WebGLMesh(geoIndex, shaderIndex, texIndex);
            mMeshes.Add(mesh);

        }

        /// <summary>
        /// Adds an untextured, solid-coloured quad for a page background. It uses texture index -1,
        /// and HasAlpha is left alone even when pageColor.A is below 255.
        /// </summary>
        public void AddPageRectangle(XRect pageRect, System.Windows.Media.Color pageColor, double pageOffset)
        {
            Vertex[] vertices = new Vertex[4];
            vertices[0] = new Vertex(pageRect.Left, pageRect.Bottom, 0.0);
            vertices[1] = new Vertex(pageRect.Right, pageRect.Bottom, 0.0);
            vertices[2] = new Vertex(pageRect.Right, pageRect.Top, 0.0);
            vertices[3] = new Vertex(pageRect.Left, pageRect.Top, 0.0);

            for (int i = 0; i < 4; i++)
            {
                vertices[i].Y += pageOffset;
            }

            ushort[] indices = { 0, 1, 2, 0, 2, 3 };
            // Byte channels are scaled to 0..1; for example, a channel of 128 becomes about 0.502.
            VertexColor color = new VertexColor(pageColor.R / 255.0, pageColor.G / 255.0, pageColor.B / 255.0, pageColor.A / 255.0);

            TriangleSet geo = new TriangleSet();
            geo.AddVerticesAndIndices(vertices, indices);
            geo.AddUniformColor(color);

            // Add to manager
            int geoIndex = mGeoManager.AddObject(geo);
            int shaderIndex = mShaderManager.GetCreateShaderForType(ShaderBase.EShaderType.ShaderType_TriangleSet_Color);

            WebGLMesh mesh = new WebGLMesh(geoIndex, shaderIndex, -1);
            mMeshes.Add(mesh);
        }

        // Add vector asset
        public void Add2DGeometry(GeometryInfo inGeo, XTransform matrix, System.Windows.Media.Color color, PdfBlendInfo blendInfo, PdfPatternBitmap pattern, double pageOffset)
        {
            // Geometry without vertices or indices is skipped silently, and no mesh is added.
            if (inGeo.Vertices == null || inGeo.Indices == null) return;

            // Transparency here comes from the blend alpha, not from color.A.
            if (blendInfo.Alpha < 1.0) HasAlpha = true;
            
            bool bPattern = pattern != null;
            int texIndex = -1;
            Texture tex = null;

            // Set texure if available
            if (bPattern)
            {
                // A pattern becomes a texture. Its scan-info alpha flag can also raise HasAlpha.
                texIndex = mTexManager.CreateTexture(pattern, true);
                tex = mTexManager.GetTexture(texIndex);

                if (pattern.ScanInfo.HasAlpha)
                    HasAlpha = true;
            }

            // Create Geometry
            VertexColor color_vert = (tex != null) ? null : new VertexColor(((double)color.R / 255.0), ((double)color.G / 255.0), ((double)color.B / 255.0), blendInfo.Alpha);
            // The geometry manager builds the object from inGeo, applying matrix and pageOffset
            // itself.
            int geoIndex = mGeoManager.CreateObject(inGeo, matrix, pageOffset, color_vert, tex);

            GeometryBase geo = mGeoManager.GetObject(geoIndex);

            int shaderIndex;

            // Only triangle geometry can use the texture shader. Lines and points always get
            // colour shaders, even with a pattern, though texIndex is still recorded. An unknown
            // type throws after the geometry and any texture are already stored, and no mesh is
            // added.
            if (inGeo.GeometryType == GeometryInfo.EGeometryType.TRIANGLES)
            {
                if (bPattern)
                {
                    shaderIndex = mShaderManager.GetCreateShaderForType(ShaderBase.EShaderType.ShaderType_TriangleSet_Texture);
                }
                else
                {
                    shaderIndex = mShaderManager.GetCreateShaderForType(ShaderBase.EShaderType.ShaderType_TriangleSet_Color);
                }
            }
            else if (inGeo.GeometryType == GeometryInfo.EGeometryType.LINES)
            {
                shaderIndex = mShaderManager.GetCreateShaderForType(ShaderBase.EShaderType.ShaderType_Lineset_Color);
            }
            else if (inGeo.GeometryType == GeometryInfo.EGeometryType.POINTS)
            {
                shaderIndex = mShaderManager.GetCreateShaderForType(ShaderBase.EShaderType.ShaderType_Pointset_Color);
            }
            else
            {
                throw new GraphicsException("WebGLAssetManager.Add2DGeometry() with unsupported geometry type!");
            }

            WebGLMesh mesh = new WebGLMesh(geoIndex, shaderIndex, texIndex);
            mMeshes.Add(mesh);
        }

        /// <summary>
        /// Both folder settings must be non-empty even for embedded output, which itself uses only
        /// TextureID.
        /// </summary>
        public void WriteTexturesAsJson(XmlWriter writer, bool embedded)
        {
            // To pull external assets, we need the page and asset folder
            if (mSettings.AssetFolder.Length == 0 || mSettings.AssetFolderRelative.Length == 0)
            {
                throw new GraphicsException("WebGLAssetManager.WriteTexturesAsJson() with AssetFolder and/or AssetFolderRelative not set!");
            }
            if (embedded)
            {
               WriteTexturesAsEmbeddedJson(writer);
            }
            else
            {
                WriteTexturesAsExternalJson(writer);
            }
        }

        /// <summary>
        /// The same folder check applies before the texture manager's images are written as hidden
        /// HTML images.
        /// </summary>
        public void WriteTexturesAsHiddenImages(XmlWriter writer)
        {
            // To pull external assets, we need the page and asset folder
            if (mSettings.AssetFolder.Length == 0 || mSettings.AssetFolderRelative.Length == 0)
            {
                throw new GraphicsException("WebGLAssetManager.WriteTexturesAsHiddenImages() with AssetFolder and/or AssetFolderRelative not set!");
            }

            HTMLUtils.WriteTexturesAsHiddenImages(mTexManager, writer);
        }

        /// <summary>
        /// Every texture is written into AssetFolder, as PNG unless another type is given.
        /// </summary>
        public void WriteTexturesToFiles(Texture.EImageType imgType = Texture.EImageType.PNG)
        {
            // To pull external assets, we need the page and asset folder
            if (mSettings.AssetFolder.Length == 0 || mSettings.AssetFolderRelative.Length == 0)
            {
                throw new GraphicsException("WebGLAssetManager.WriteTexturesToFiles() with AssetFolder and/or AssetFolderRelative not set!");
            }
            mTexManager.WriteTexturesAsImageFiles(mSettings.AssetFolder, imgType);
        }

        /// <summary>
        /// Emits an object of the form { "Geometry": { "Meshes": [ ... ] } } using a four-space
        /// Indent. initialIndent is applied only when it is from 1 to 15.
        /// </summary>
        public void WriteAllMeshesAsJSON(ref StringBuilder outstr, string lineDelimiter, ushort initialIndent)
        {
            Indent ind = new Indent(4, lineDelimiter);
            if (initialIndent > 0 && initialIndent < 16)
                ind.More(initialIndent);
            
            outstr.Append(lineDelimiter).Append(ind.OpenBlock(1, '{'))
                    .Append(ind.String).Append("\"Geometry\":").Append(lineDelimiter)
                        .Append(ind.OpenBlock(1, '{'))
                            .Append(ind.String).Append("\"Meshes\":").Append(lineDelimiter)
                                .Append(ind.OpenBlock(1, '['));
                                
            // A comma and delimiter go before every mesh except the first, so the array has no
            // trailing comma.
            uint addCommaCount = 0;
            if (mMeshes.Count > 0)
            {
                foreach(WebGLMesh mesh in mMeshes)
                {
                    GeometryBase geo = mGeoManager.GetObject(mesh.GeometryIndex);
                    ShaderBase shader = mShaderManager.GetShader(mesh.ShaderIndex);
                    if (addCommaCount > 0)
                        outstr.Append("," + lineDelimiter);
                    // Each mesh contributes its geometry, its shader's name and used attributes,
                    // and its texture index (-1 when untextured).
                    JSONUtils.GeometryToJSON(geo, ref outstr, ref ind, shader.Name, shader.UsedMeshAttributes, mesh.TextureIndex, lineDelimiter);
                    addCommaCount++;
                }
            }
                            
            outstr.Append(ind.CloseBlock(1, ']'))
                        .Append(ind.CloseBlock(1, '}'))
                    .Append(ind.CloseBlock(1, '}'));
        }

        /// <summary>
        /// Writes the material references and one object header, then the page outline, then every
        /// mesh in insertion order.
        /// </summary>
        public void WriteAllMeshesAsOBJ(ref StringBuilder outstr, string materialFilename, string materialName, XRect pageRect, XTransform matrix)
        {
            // Material Lib
            outstr.Append("# material lib\n").Append("mtllib ").Append(materialFilename).Append("\n\n");

            // Material
            outstr.Append("# material\n").Append("usemtl ").Append(materialName).Append("\n\n");

            // Object header
            outstr.Append("# object name\n").Append("o TestObject\n\n");

            // The page outline is written with index offset 0. It is left out when the rect has
            // zero size or cannot be converted.
            GetPageAsOBJ(ref outstr, pageRect, matrix);

            // Meshes
            int vertIndexOffset = 5;
            for (int m = 0; m < mMeshes.Count; m++)
            {
                WebGLMesh mesh = mMeshes[m];
                string meshName = "Mesh_" + m;
                
                GeometryBase geo = mGeoManager.GetObject(mesh.GeometryIndex);
                OBJUtils.GeometryToOBJ(geo, ref outstr, meshName, vertIndexOffset);

                outstr.Append("\n\n");      // write some extra spaces between meshes

                vertIndexOffset += geo.NumVertices;
            }
        }

        public int NumMeshes
        {
            get
            {
                return mMeshes.Count;
            }
        }
        
        public double GetNearClip()
        {
            // The near clip is fixed at 1.0, and GetFarClip builds on it.
            return 1.0;
        }

        /// <summary>
        /// Rounds twice the near clip plus maxZLevel up to the next power of ten above it. For
        /// example, the default 0 gives 2, whose log10 is about 0.30; the floor of 1.30 is 1,
        /// giving 10. A maxZLevel of 98 gives 100, which yields 1000, since an exact power moves up
        /// one.
        /// </summary>
        public double GetFarClip(double maxZLevel = 0.0)
        {
            double nearClip = GetNearClip();
            double preClip = nearClip * 2.0 + maxZLevel;
            double intPow = Math.Pow(10.0, Math.Floor(Math.Log10(preClip) + 1));
            return intPow;
        }

        /// <summary>
        /// Raised by AddImage and Add2DGeometry when content has transparency, and also settable by
        /// callers.
        /// </summary>
        public bool HasAlpha { get; set; }

        #region Properties
        /// <summary>
        /// Direct access to the owned managers. They become null after Dispose.
        /// </summary>
        public TextureManager TextureManager { get { return mTexManager; } }
        public GeometryManager GeometryManager { get { return mGeoManager; } }
        public WebGLShaderManager ShaderManager { get { return mShaderManager; } }
        #endregion

        #region Private Methods
        private void WriteTexturesAsExternalJson(XmlWriter writer)
        {
            // Builds the texture JSON with " \" plus newline as the line delimiter. This lets the
            // text continue across lines inside the single-quoted JavaScript string below.
            if (writer == null) throw new GraphicsException("WebGLAssetManager.WriteTexturesAsExternalJson() with invalid XmlWriter");

            StringBuilder outstr = new StringBuilder();
            JSONUtils.AllTexturesToJSON(mTexManager, ref outstr, " \\\n", 0);

            // The script file is named from TextureID. The src is AssetFolderRelative with the
            // name appended directly, so no separator is inserted there.
            string texFilename = mSettings.TextureID + ".js";

            string outRelFilename = mSettings.AssetFolderRelative + texFilename;
            
            // The disk path joins AssetFolder and the file name with a backslash. The file
            // declares TextureVariable holding the JSON text.
            using (StreamWriter file = new StreamWriter(mSettings.AssetFolder + "\\" + texFilename))
            {
                string outTexStr = "var " + mSettings.TextureVariable + " = '" + outstr.ToString() + "';";
                file.Write(outTexStr);
                file.Close();
            }

            // A script element pointing at the written file is emitted, so the page loads the
            // textures from it.
            writer.WriteStartElement("script");
            writer.WriteAttributeString("type", "text/javascript");
            writer.WriteAttributeString("src", outRelFilename);
            writer.WriteFullEndElement();
        }

        private void WriteTexturesAsEmbeddedJson(XmlWriter writer)
        {
            if (writer == null) throw new GraphicsException("WebGLAssetManager.WriteTexturesAsEmbeddedJson() with invalid XmlWriter");

            StringBuilder outstr = new StringBuilder();
            // The JSON is indented by 2 and written raw inside a script element whose id is
            // TextureID, so it stays in the page itself.
            JSONUtils.AllTexturesToJSON(mTexManager, ref outstr, "\n", 2);

            writer.WriteStartElement("script");
            writer.WriteAttributeString("type", "application/json");
            writer.WriteAttributeString("id", mSettings.TextureID);
            writer.WriteRaw(outstr.ToString());
            writer.WriteFullEndElement();
        }

        /// <summary>
        /// Writes the page rectangle as an OBJ line set named PageRect, with a default vertex
        /// colour.
        /// </summary>
        void GetPageAsOBJ(ref StringBuilder outstr, XRect pageRect, XTransform matrix, int addIndexOffset = 0)
        {
            // Ignore invalid rects
            if (pageRect.Width == 0.0 || pageRect.Height == 0.0) return;

            LineSet set = new LineSet();
            const double pageOffset = 0.0;
            // The page outline is built without a vertical offset. A false result from SetFromRect
            // skips the outline.
            bool success = set.SetFromRect(pageRect, pageOffset, matrix);
            if (!success) return;

            set.AddUniformColor(new VertexColor());

            OBJUtils.LineSetToOBJ(set, ref outstr, "PageRect", addIndexOffset);
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Copy of the constructor settings, read by the texture output methods.
        /// </summary>
        private Settings mSettings;
        private WebGLShaderManager mShaderManager;
        private GeometryManager mGeoManager;
        private TextureManager mTexManager;
        /// <summary>
        /// Insertion-ordered meshes, each holding indices into the managers above.
        /// </summary>
        private List<WebGLMesh> mMeshes;
        #endregion
    }
}
