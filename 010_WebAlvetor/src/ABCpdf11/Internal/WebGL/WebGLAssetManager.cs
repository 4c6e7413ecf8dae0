/*
 * Builds a WebGL scene description from PDF page content. Each page becomes a root quad mesh, and
 * the images and tessellated 2D paths drawn on it become child meshes; each mesh is a WebGLMesh
 * holding indices into the geometry, material and shader managers. AddPageMeshColor or
 * AddPageMeshTexture must run before AddImage or Add2DGeometry, because those attach children to
 * the page mesh created last and throw while there is none. Add2DGeometry can append same-coloured
 * triangle fills to the child it made last instead of creating a new one. The write methods then
 * serialise the collected materials and mesh tree as JSON or OBJ/MTL, and emit textures as script
 * elements, hidden images or image files, using the folders and names held in Settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Xml;

using WebAlvetor.ABCpdf11.Exporters;

namespace WebAlvetor.ABCpdf11.Internal.WebGL {
    /// <summary>
    /// State carried from one Add call to the next decides where new content lands:
    /// CurrentPageMesh, CurrentGeometryMesh, ActiveColor and the three name counters. Reordering
    /// calls therefore changes the output tree, not just the order of its entries.
    /// </summary>
    internal sealed class WebGLAssetManager {
        /* Constructor */
        public WebGLAssetManager(Settings settings) {
            /* private */
            mSettings = settings;
            
            /* public */
            ShaderManager = new WebGLShaderManager();
            // The four managers live as long as this object, and every index stored in a WebGLMesh
            // points into them. Materials, geometry and shaders are therefore only meaningful
            // together with the manager that issued their indices.
            GeometryManager = new GeometryManager();
            TextureManager = new TextureManager();
            MaterialManager = new MaterialManager();
            
            // Starts false and is only ever set to true: by images with embedded alpha or a clip,
            // by geometry with blend alpha below 1, and by patterns whose pixels have alpha.
            HasAlpha = false;
            
            /* private */
            mRootMeshes = new List<WebGLMesh>();
            
            // Counters start at 1, so the first names handed out are Page_1, Image_1 and
            // Geometry_1.
            ImageIndex = GeometryIndex = PageIndex = 1;
            
            // While this is null, AddImage and Add2DGeometry throw; only AddPageMesh assigns it.
            CurrentPageMesh = null;
            CurrentGeometryMesh = null;
            // A null ActiveColor makes the consolidation test in Add2DGeometry fail, so the first
            // triangle fill always gets its own mesh.
            ActiveColor = null;
            
            // Only CheckForDiffuseTexture changes this afterwards.
            HasDiffuseTexture = false;
        }
        
        /* public */
        /* Helper structure */
        public struct Settings {
            /* public */
            public string TextureID {
                // Settings is a struct, so the constructor stores its own copy and later changes
                // to the caller's value have no effect here. TextureID forms the external script
                // name content_<TextureID>.js and is the id attribute of the embedded JSON script
                // element.
                get; set;
            }
            
            /// <summary>
            /// Name of the JavaScript variable that the external texture script assigns the texture
            /// JSON string to.
            /// </summary>
            public string TextureVariable {
                get; set;
            }
            
            /// <summary>
            /// Disk folder that receives the external texture script and the texture image files.
            /// All three texture writers throw when it is empty.
            /// </summary>
            public string AssetFolder {
                get; set;
            }
            
            /// <summary>
            /// Path put into the external script's src attribute. The JSON and hidden-image writers
            /// require it to be non-empty, even when embedding.
            /// </summary>
            public string AssetFolderRelative {
                get; set;
            }
            
            /// <summary>
            /// Folder handed to LoadDiffuseMap and LoadNormalMap when page, image and geometry
            /// materials look up their maps.
            /// </summary>
            public string TextureFolder {
                get; set;
            }
            
            /// <summary>
            /// Passed with TextureFolder to LoadDiffuseMap, except in CheckForDiffuseTexture, which
            /// always passes false.
            /// </summary>
            public bool UseFallbackDiffuseMap {
                get; set;
            }
            
            /// <summary>
            /// Passed to every LoadNormalMap call made by this class.
            /// </summary>
            public bool UseFallbackNormalMap {
                get; set;
            }
            
            /// <summary>
            /// Controls whether normals (and tangents with normal maps) are generated, whether the
            /// lit shader variants are chosen, and whether the UseNormalMaps flag can be set.
            /// </summary>
            public bool EnableLighting {
                get; set;
            }
            
            /// <summary>
            /// Only one of several conditions Add2DGeometry checks before merging a triangle fill
            /// into the previous geometry mesh.
            /// </summary>
            public bool AllowMeshConsolidation {
                get; set;
            }
        }

        /* public */
        /* Primary PDF objects */
        public void AddImage(ImageBitmap inBitmap, XTransform pageTransform, GraphicsStack.Snapshot graphicsState, XRect pageBox, double pageOffset, bool useNormalMap) {
            // Images are children of the current page, so a page mesh must exist first.
            if(CurrentPageMesh == null) {
                throw(new GraphicsException("WebGLAssetManager.AddImage() - without valid page object"));
            }
            
            // The quad corners are mapped through texTx, which starts as the page transform and
            // then has the image's own transform pre-combined. The texture and the clip still use
            // pageTransform alone.
            XTransform texTx = new XTransform();
            texTx.SetTransform(pageTransform);
            
            /*
             * These vertices were in 72 DPI, so to match the up with the page geo we need to apply the
             * PDF supplied image transform first
             */
            if(inBitmap.Transform != null && !inBitmap.Transform.IsIdentity) {
                texTx.PreCombine(inBitmap.Transform);
            }
            
            // The texture's pixel size can exceed the bitmap's (Width versus OriginalWidth), so
            // UVs below are limited to the used part.
            int pixelMapIndex = TextureManager.CreateTexture(inBitmap, graphicsState, pageTransform, true);
            Texture pixelMap = TextureManager.GetTexture(pixelMapIndex);

            // A clip also marks the scene as needing alpha, alongside bitmaps with their own
            // alpha.
            if(inBitmap.HasEmbeddedAlpha || graphicsState.Clip != null) {
                HasAlpha = true;
            }
            
            // The quad spans the bitmap's width and height before texTx maps it to page space.
            double meshW = inBitmap.Width;
            double meshH = inBitmap.Height;
            
            // For example, OriginalWidth 300 in a texture of Width 512 gives uvWidthMax 0.5859, so
            // U stops where the image pixels end. A texture with no padding gives 1.
            float uvWidthMax = (float)pixelMap.OriginalWidth / (float)pixelMap.Width;
            float uvHeightMax = (float)pixelMap.OriginalHeight / (float)pixelMap.Height;
            
            List<TextureCoord> texCoords = new List<TextureCoord>();
            List<Vector3D> positions = new List<Vector3D>();
            
            /*
             * If there's a clip, we actually need to clip what we display so we don't have white halos
             * with smoother interpolation from web-relevant rendering engines
             */
            if(graphicsState.Clip != null) {
                // The clip's bounds are taken in its own geometry space; the clip's transform,
                // followed by the page transform, brings them into page space.
                System.Windows.Rect clipBounds = graphicsState.Clip.Geometry.Bounds;
                Transform clipTransform = graphicsState.Clip.Geometry.Transform;
                
                XTransform clipTx;
                if(clipTransform != null) {
                    clipTx = new XTransform(clipTransform.Value.M11, clipTransform.Value.M12, clipTransform.Value.M21, clipTransform.Value.M22,
                                                 clipTransform.Value.OffsetX, clipTransform.Value.OffsetY);
                    // With a clip transform, both transforms are combined; without one, the page
                    // transform is used as is.
                    clipTx.PreMultiply(pageTransform);
                } else {
                    clipTx = pageTransform;
                }
                
                // All four corners are mapped before boxing, so a rotated clip still yields the
                // axis-aligned box that encloses it.
                List<Vector3D> bounds = new List<Vector3D>();
                
                bounds.Add(new Vector3D(clipBounds.Left, clipBounds.Top, 0, clipTx));
                bounds.Add(new Vector3D(clipBounds.Right, clipBounds.Top, 0, clipTx));
                bounds.Add(new Vector3D(clipBounds.Right, clipBounds.Bottom, 0, clipTx));
                bounds.Add(new Vector3D(clipBounds.Left, clipBounds.Bottom, 0, clipTx));
                
                XRect clipRect = Vector3D.BoundingBoxFromPoints(bounds);
                
                // The image quad is boxed the same way, so the clip box and the image box are
                // compared in the same frame.
                List<Vector3D> pVertices = new List<Vector3D>();
                pVertices.Add(new Vector3D(0, 0, 0, texTx));
                pVertices.Add(new Vector3D(0, meshH, 0, texTx));
                pVertices.Add(new Vector3D(meshW, meshH, 0, texTx));
                pVertices.Add(new Vector3D(meshW, 0, 0, texTx));
                
                XRect pBounds = Vector3D.BoundingBoxFromPoints(pVertices);
                
                float uvLeft = 0;
                float uvRight = uvWidthMax;
                // V runs upward from 1.0, so the image occupies the band from 1 - uvHeightMax up
                // to 1. The clip adjustments below move these limits inward by the fraction of
                // the quad trimmed from each side.
                float uvBottom = 1.0f - uvHeightMax;
                float uvTop = 1.0f;
                
                // The quad is shrunk to the overlap between its bounding box and the clip box.
                // Each trimmed page-space distance is taken as a fraction of the quad's original
                // size and scaled to the used part of the texture.
                double pWidth = pBounds.Width;
                double pHeight = pBounds.Height;
                // Example: pBounds.Left 100, width 200 and clip left 150 trims 50/200 = 0.25, so
                // uvLeft grows by 0.25 × uvWidthMax and the quad's left edge moves to 150.
                if(clipRect.Left > pBounds.Left) {
                    uvLeft += (float)((clipRect.Left - pBounds.Left) / pWidth) * uvWidthMax;
                    pBounds.Left = clipRect.Left;
                }
                if(clipRect.Right < pBounds.Right) {
                    uvRight -= (float)((pBounds.Right - clipRect.Right) / pWidth) * uvWidthMax;
                    pBounds.Right = clipRect.Right;
                }
                // The rectangle's Bottom edge carries V = uvTop and its Top edge carries uvBottom
                // (see the vertex/UV pairs below), so a trim at Bottom lowers uvTop and a trim at
                // Top raises uvBottom.
                if(clipRect.Bottom > pBounds.Bottom) {
                    uvTop -= (float)((clipRect.Bottom - pBounds.Bottom) / pHeight) * uvHeightMax;
                    pBounds.Bottom = clipRect.Bottom;
                }
                if(clipRect.Top < pBounds.Top) {
                    uvBottom += (float)((pBounds.Top - clipRect.Top) / pHeight) * uvHeightMax;
                    pBounds.Top = clipRect.Top;
                }
                
                // In the clipped case the corners come straight from the trimmed box and are not
                // transformed again; they are already in page space.
                positions.Add(new Vector3D(pBounds.Left, pBounds.Bottom, 0));
                positions.Add(new Vector3D(pBounds.Left, pBounds.Top, 0));
                positions.Add(new Vector3D(pBounds.Right, pBounds.Top, 0));
                positions.Add(new Vector3D(pBounds.Right, pBounds.Bottom, 0));
                
                // Each UV pairs with the position at the same index: (Left,Bottom) with
                // (uvLeft,uvTop), and so on around the quad.
                texCoords.Add(new TextureCoord(uvLeft, uvTop));
                texCoords.Add(new TextureCoord(uvLeft, uvBottom));
                texCoords.Add(new TextureCoord(uvRight, uvBottom));
                texCoords.Add(new TextureCoord(uvRight, uvTop));
            } else {
                // Without a clip the four corners are mapped directly, so a rotated image stays
                // rotated instead of being boxed.
                positions.Add(new Vector3D(0, 0, 0, texTx));
                positions.Add(new Vector3D(0, meshH, 0, texTx));
                positions.Add(new Vector3D(meshW, meshH, 0, texTx));
                positions.Add(new Vector3D(meshW, 0, 0, texTx));
                
                // The bitmap origin corner gets V = 1 and the corner at meshH gets 1 -
                // uvHeightMax, flipping the image vertically in texture space.
                texCoords.Add(new TextureCoord(0, 1));
                texCoords.Add(new TextureCoord(0, 1.0f - uvHeightMax));
                texCoords.Add(new TextureCoord(uvWidthMax, 1.0f - uvHeightMax));
                texCoords.Add(new TextureCoord(uvWidthMax, 1));
            }
            
            // The page offset is added after all transforms, so clip comparisons above use
            // un-offset coordinates and all pages share one vertical strip.
            for(int i = 0; i < positions.Count; i++) {
                positions[i].Y += pageOffset;
            }
            
            // Two triangles, 0-1-2 and 0-2-3, cover the quad; page meshes use 0-2-1 and 0-3-2.
            List<int> indices = new List<int>() { 0, 1, 2, 0, 2, 3 };
            
            int normalTexIdx = -1;
            List<TextureCoord> normalMapCoords = null;
            
            // Both operands are plain bools, so & gives the same result as && here; normal-map UVs
            // are built only when lighting and the normal map are both on.
            if(mSettings.EnableLighting & useNormalMap) {
                normalTexIdx = TextureManager.LoadNormalMap(mSettings.TextureFolder, mSettings.UseFallbackNormalMap);
                
                // One normal-map tile spans 1024 page units in each direction. On the first page
                // (offset 0) with height 792, a vertex at x 512, y 792 gets (0.5, 0), and one at y
                // 0 gets (0.5, 0.7734).
                double w = 1024.0;
                double h = pageBox.Height;
                
                normalMapCoords = new List<TextureCoord>();
                
                for(int i = 0; i < positions.Count; i++) {
                    /* Using Z = 0 as our reference for the page, so the X/Y is just the original normalized graphics space */
                    double x = positions[i].X / w;
                    double y = (h - positions[i].Y) / w;
                    
                    normalMapCoords.Add(new TextureCoord(x, y));
                }
            }
            
            TriangleSet triangleMesh = new TriangleSet();
            // Each image mesh gets the next Image_n name, whether it is clipped or not.
            triangleMesh.SetName(GetNextImageName());
            
            triangleMesh.AddVerticesAndIndices(positions, indices);
            triangleMesh.AddTextureCoords(texCoords);
            
            if(mSettings.EnableLighting) {
                /* Images are coming with a -1 on the normal axis, unlike all other geo (i.e., not per-face) */
                triangleMesh.GenerateNormalsAndTangents(GeometryBase.NormalAttributes.PerMesh, true);
                
                // normalMapCoords is non-null here, because it is built under the same two
                // conditions.
                if(useNormalMap) {
                    triangleMesh.AddNormalMapCoords(normalMapCoords);
                }
            }
            
            int geoIdx = GeometryManager.AddObject(triangleMesh);
            
            MaterialInfo matInfo = MaterialManager.GetMaterialInfo();
            // The material takes the bitmap's alpha, overriding whatever GetMaterialInfo returned.
            matInfo.Alpha = inBitmap.Alpha;
            
            // -1 for normalTexIdx stands for "no normal map" throughout this class, as the >= 0
            // tests in AddPageMesh and MeshToJSON show.
            int matIdx = MaterialManager.AddTextureMaterial(pixelMapIndex, normalTexIdx, matInfo);
            
            ShaderBase.ShaderCreationFlags flags = ShaderBase.ShaderCreationFlags.None;
            
            if(mSettings.EnableLighting & useNormalMap) {
                flags |= ShaderBase.ShaderCreationFlags.UseNormalMaps;
            }
            
            int shaderIdx;
            
            if(mSettings.EnableLighting) {
                // Lighting picks the lit texture shader, and the flags add normal-map support when
                // it was requested.
                shaderIdx = ShaderManager.GetCreateShaderForType(ShaderBase.ShaderType.TriangleSet_Texture_Light, flags);
            } else {
                shaderIdx = ShaderManager.GetCreateShaderForType(ShaderBase.ShaderType.TriangleSet_Texture, flags);
            }
            
            WebGLMesh mesh = new WebGLMesh(geoIdx, matIdx, shaderIdx);
            // Images are children of the latest page; they never become CurrentGeometryMesh, so
            // later geometry cannot merge into them.
            CurrentPageMesh.AddChild(mesh);
        }
        
        /// <summary>
        /// Page backed by a flat colour: the colour material is created first, and AddPageMesh
        /// reads it back to pick the colour shader.
        /// </summary>
        public void AddPageMeshColor(XRect pageRect, Color pageColor, bool useNormalMap, double pageOffset) {
            int normalIdx = useNormalMap ? TextureManager.LoadNormalMap(mSettings.TextureFolder, mSettings.UseFallbackNormalMap) : -1;
            
            MaterialInfo matInfo = MaterialManager.GetMaterialInfo();
            
            // The colour is stored on the material; AddPageMesh copies it onto the mesh as a
            // uniform colour.
            int matIndex = MaterialManager.AddColorMaterial(new VertexColor(pageColor), normalIdx, matInfo, true);
            
            AddPageMesh(pageRect, matIndex, pageOffset);
        }
        
        public void AddPageMeshTexture(XRect pageRect, bool useNormalMap, double pageOffset) {
            // LoadDiffuseMap can return -1 (CheckForDiffuseTexture treats -1 as absent). The
            // material then has no diffuse texture, and AddPageMesh adds UVs only if a normal map
            // exists.
            int diffuseIdx = TextureManager.LoadDiffuseMap(mSettings.TextureFolder, mSettings.UseFallbackDiffuseMap);
            int normalIdx = useNormalMap ? TextureManager.LoadNormalMap(mSettings.TextureFolder, mSettings.UseFallbackNormalMap) : -1;
            
            MaterialInfo matInfo = MaterialManager.GetMaterialInfo();
            
            int matIndex = MaterialManager.AddTextureMaterial(diffuseIdx, normalIdx, matInfo, true);
            
            AddPageMesh(pageRect, matIndex, pageOffset);
        }
        
        /// <summary>
        /// Creates the page quad and makes it the new CurrentPageMesh and a root mesh. The shader
        /// and the attributes follow from what the given material holds.
        /// </summary>
        private void AddPageMesh(XRect pageRect, int materialIdx, double pageOffset) {
            List<Vector3D> pVertices = new List<Vector3D>() {
                new Vector3D(pageRect.Left, pageRect.Bottom + pageOffset, 0),
                new Vector3D(pageRect.Right, pageRect.Bottom + pageOffset, 0),
                new Vector3D(pageRect.Right, pageRect.Top + pageOffset, 0),
                new Vector3D(pageRect.Left, pageRect.Top + pageOffset, 0)
            };
            
            /* Calculate texture coords */
            double texW = 1024.0;
            // For this quad these maxima are simply the page's width and height, because vertex 0
            // is the bottom-left corner.
            double maxW = Math.Max(Math.Abs(pVertices[1].X - pVertices[0].X), Math.Abs(pVertices[2].X - pVertices[0].X));
            double maxH = Math.Max(Math.Abs(pVertices[2].Y - pVertices[0].Y), Math.Abs(pVertices[2].Y - pVertices[1].Y));
            
            // UVs are page size over 1024, tiling maps every 1024 units. A 612 × 792 page gives
            // texMaxW 0.5977 and texMaxH 0.7734.
            double texMaxW = maxW / texW;
            double texMaxH = maxH / texW;
            
            // The bottom-left corner gets V = texMaxH and the top-right gets (texMaxW, 0),
            // matching the vertex order above.
            List<TextureCoord> texCoords = new List<TextureCoord>() {
                new TextureCoord(0, texMaxH),
                new TextureCoord(texMaxW, texMaxH),
                new TextureCoord(texMaxW, 0),
                new TextureCoord(0, 0)
            };

            Material mat = MaterialManager.GetMaterialByIndex(materialIdx);
            
            // A material Color chooses the colour shaders below; otherwise the texture shaders are
            // used.
            bool hasUniformColor = mat.Color != null;
            bool hasDiffuseTex = mat.DiffuseTextureIndex >= 0;
            bool hasNormalTex = mat.NormalMapIndex >= 0;
            
            ShaderBase.ShaderCreationFlags flags = ShaderBase.ShaderCreationFlags.None;
            
            if(mSettings.EnableLighting & hasNormalTex) {
                flags |= ShaderBase.ShaderCreationFlags.UseNormalMaps;
            }
            
            // Winding 0-2-1 and 0-3-2, for vertices listed bottom-left, bottom-right, top-right,
            // top-left.
            List<int> pIndices = new List<int>() { 0, 2, 1, 0, 3, 2 };
            
            TriangleSet pageMesh = new TriangleSet();
            pageMesh.SetName(GetNextPageName());
            
            pageMesh.AddVerticesAndIndices(pVertices, pIndices);
            
            // UVs are needed whenever either map will be sampled; a colour page with a normal map
            // still gets them.
            if(hasDiffuseTex | hasNormalTex) {
                pageMesh.AddTextureCoords(texCoords);
            }
            
            if(hasUniformColor) {
                VertexColor wrappedColor = mat.Color;
                pageMesh.AddUniformColor(wrappedColor, false);
            }
            
            // Tangents are generated only when a normal map exists; otherwise normals alone are
            // generated.
            if(mSettings.EnableLighting) {
                if(hasNormalTex) {
                    pageMesh.GenerateNormalsAndTangents(GeometryBase.NormalAttributes.PerMesh);
                } else {
                    pageMesh.GenerateNormals(GeometryBase.NormalAttributes.PerMesh);
                }
            }
            
            int geometryIndex = GeometryManager.AddObject(pageMesh);
            
            int shaderIdx;
            
            if(mSettings.EnableLighting) {
                if(hasUniformColor) {
                    shaderIdx = ShaderManager.GetCreateShaderForType(ShaderBase.ShaderType.TriangleSet_Color_Light, flags);
                } else {
                    shaderIdx = ShaderManager.GetCreateShaderForType(ShaderBase.ShaderType.TriangleSet_Texture_Light, flags);
                }
            } else {
                if(hasUniformColor) {
                    shaderIdx = ShaderManager.GetCreateShaderForType(ShaderBase.ShaderType.TriangleSet_Color, flags);
                } else {
                    shaderIdx = ShaderManager.GetCreateShaderForType(ShaderBase.ShaderType.TriangleSet_Texture, flags);
                }
            }
            
            /* NOTE: We make a new mesh w/ a PageMesh and give it a unique name */
            CurrentPageMesh = new WebGLMesh(geometryIndex, materialIdx, shaderIdx);
            // Roots are kept in creation order and written in that order. Later images and
            // geometry attach to this mesh until the next page is added.
            mRootMeshes.Add(CurrentPageMesh);
        }
        
        /// <summary>
        /// Converts one tessellated path into a triangle, line or point set under the current page.
        /// It either creates a new child mesh or appends to CurrentGeometryMesh when consolidation
        /// applies.
        /// </summary>
        public void Add2DGeometry(PathTessellation inGeo, GraphicsStack.Snapshot snapshot, XRect pageBox, XTransform pageTransform,
                                    VertexColor color, BlendInfo blendInfo, PatternBitmap pattern,
                                    double pageOffset, bool useNormalMap) {
            if(CurrentPageMesh == null) {
                throw(new GraphicsException("WebGLAssetManager.Add2DGeometry() - without valid page object"));
            }
            
            // Missing vertex or index arrays, or type None, are ignored without error.
            if(inGeo.Vertices == null || inGeo.Indices == null || inGeo.Type == PathObject.GeometryType.None)
                return;
            
            if(blendInfo.Alpha < 1.0) {
                HasAlpha = true;
            }
            
            // Line and point geometry is never given a new uniform colour through merging, but it
            // does set CurrentGeometryMesh at the end. Consolidation only appends triangles to an
            // existing TriangleSet.
            bool consolidate = mSettings.AllowMeshConsolidation && (pattern == null) && (inGeo.Type == PathObject.GeometryType.Triangles) &&
                                CurrentGeometryMesh != null && ActiveColor != null && ActiveColor.IsSameColor(color) &&
                                GeometryManager.GetObject(CurrentGeometryMesh.GeometryIndex).GeometryType == PathObject.GeometryType.Triangles;
                                
            // Example: a merge target with 65,000 indices plus a path with 600 reaches 65,600 ≥
            // 65535, so the path gets its own mesh.
            if(consolidate) {
                int currVIndices = GeometryManager.GetObject(CurrentGeometryMesh.GeometryIndex).Indices.Count;
                
                /* Spec claims graphical issues with > 2^16 indices. */
                if(currVIndices + inGeo.Indices.Length >= 65535) {
                    consolidate = false;
                }
            }
            
            // Elements 0 and 3 are used as x and y scale and 4 and 5 as offsets, giving the
            // transformed size and the negated transformed origin of the path bounds. Example:
            // Bounds.Left 10, width 100, scale 2, offset 5 gives geoW 200 and geoX -25, so a
            // vertex mapped to x 125 gets U (125 - 25) / 200 = 0.5.
            double geoW = inGeo.Bounds.Width * pageTransform.Matrix.Elements[0];
            double geoH = inGeo.Bounds.Height * pageTransform.Matrix.Elements[3];
            double geoX = -(inGeo.Bounds.Left * pageTransform.Matrix.Elements[0] + pageTransform.Matrix.Elements[4]);
            double geoY = -((inGeo.Bounds.Bottom + pageOffset) * pageTransform.Matrix.Elements[3] + pageTransform.Matrix.Elements[5]);
            
            bool patternFill = pattern != null;
            int patternTextureIdx = -1;
            Texture patternTexture = null;
            
            // Each pattern fill creates its own texture from the pattern and the current graphics
            // state.
            if(patternFill) {
                patternTextureIdx = TextureManager.CreateTexture(pattern, snapshot, pageTransform, true);
                patternTexture = TextureManager.GetTexture(patternTextureIdx);
                
                if(pattern.Pixels.HasAlpha) {
                    HasAlpha = true;
                }
            }
            
            // Only triangle fills sample the pattern; line and point sets with a pattern get no
            // UVs.
            bool useUVs = (patternTexture != null && (inGeo.Type == PathObject.GeometryType.Triangles));
            double patternUWidth = 1.0;
            double patternVWidth = 1.0;
            
            if(useUVs) {
                // As in AddImage, this fraction keeps U and V inside the part of the texture that
                // holds pattern pixels.
                patternUWidth = (double)patternTexture.OriginalWidth / (double)patternTexture.Width;
                patternVWidth = (double)patternTexture.OriginalHeight / (double)patternTexture.Height;
            }
            
            List<Vector3D> geoVertices = new List<Vector3D>(inGeo.Vertices.Length);
            List<int> geoIndices = new List<int>(inGeo.Indices.Length);
            
            if(consolidate) {
                // New indices are shifted by the mesh's current vertex count, so they refer to the
                // vertices appended below.
                int baseIdx = GeometryManager.GetObject(CurrentGeometryMesh.GeometryIndex).Vertices.Count;
                for(int i = 0; i < inGeo.Indices.Length; i++) {
                    geoIndices.Add(inGeo.Indices[i] + baseIdx);
                }
            } else {
                geoIndices.AddRange(inGeo.Indices);
            }
            
            List<TextureCoord> geoUVs = useUVs ? new List<TextureCoord>(inGeo.Vertices.Length) : null;
            
            for(int i = 0; i < inGeo.Vertices.Length; i++) {
                // Here the page offset is added before the page transform, and geoY includes the
                // same offset, so the UV calculation stays consistent with it.
                geoVertices.Add(new Vector3D(inGeo.Vertices[i].X, inGeo.Vertices[i].Y + pageOffset, 0.0, pageTransform));
                if(useUVs) {
                    // Coordinates are clamped to 0..1 before scaling, so vertices outside the path
                    // bounds map onto the pattern edge.
                    double s = ClampUV((geoVertices[i].X + geoX) / geoW) * patternUWidth;
                    double t = ClampUV((geoVertices[i].Y + geoY) / geoH) * patternVWidth;
                    
                    geoUVs.Add(new TextureCoord(s, t));
                }
            }
            
            // Only triangle sets receive normals, and only with lighting on; line and point sets
            // never have normals here.
            bool hasNormals = false;
            GeometryBase geoBase;
            
            if(inGeo.Type == PathObject.GeometryType.Triangles) {
                hasNormals = mSettings.EnableLighting;
                
                // Reusing the existing geometry object means AddVerticesAndIndices below appends
                // to it rather than starting a new set.
                if(consolidate) {
                    geoBase = GeometryManager.GetObject(CurrentGeometryMesh.GeometryIndex);
                } else {
                    geoBase = new TriangleSet();
                }
            } else if(inGeo.Type == PathObject.GeometryType.Lines) {
                geoBase = new LineSet();
            } else if(inGeo.Type == PathObject.GeometryType.Points) {
                geoBase = new PointSet();
            } else {
                throw(new GraphicsException("GeometryManager.CreateObject() with unsupported geometry type!"));
            }
            
            int normalTexIdx = -1;
            List<TextureCoord> normalMapCoords = null;
            
            // Same 1024-unit normal-map mapping as in AddImage; it is skipped for lines and points
            // because hasNormals is false for them.
            if(mSettings.EnableLighting & useNormalMap & hasNormals) {
                normalTexIdx = TextureManager.LoadNormalMap(mSettings.TextureFolder, mSettings.UseFallbackNormalMap);
                
                double w = 1024.0;
                double h = pageBox.Height;
                
                normalMapCoords = new List<TextureCoord>();
                
                for(int i = 0; i < geoVertices.Count; i++) {
                    /* Using Z = 0 as our reference for the page, so the X/Y is just the original normalized graphics space */
                    double x = geoVertices[i].X / w;
                    double y = (h - geoVertices[i].Y) / w;
                    
                    normalMapCoords.Add(new TextureCoord(x, y));
                }
            }
            
            int matIdx;
            
            if(consolidate) {
                // A merged path reuses the target mesh's material, which is safe only because the
                // same-colour test has already passed.
                matIdx = CurrentGeometryMesh.MaterialIndex;
            } else {
                MaterialInfo matInfo = MaterialManager.GetMaterialInfo();
                matIdx = (patternTexture == null) ? MaterialManager.AddColorMaterial(color, normalTexIdx, matInfo) :
                                                            MaterialManager.AddTextureMaterial(patternTextureIdx, normalTexIdx, matInfo);
            }
            
            // For a material without a Color, ActiveColor becomes null, and the next call cannot
            // merge.
            ActiveColor = MaterialManager.GetMaterialByIndex(matIdx).Color;
            
            // Name and uniform colour are set only on new geometry; merged triangles inherit the
            // existing ones.
            if(!consolidate) {
                geoBase.SetName(GetNextGeometryName());
                if(ActiveColor != null) {
                    geoBase.AddUniformColor(ActiveColor);
                }
            }
            
            geoBase.AddVerticesAndIndices(geoVertices, geoIndices);
            
            if(hasNormals && !consolidate) {
                if(useNormalMap) {
                    geoBase.GenerateNormalsAndTangents(GeometryBase.NormalAttributes.PerMesh);
                } else {
                    geoBase.GenerateNormals(GeometryBase.NormalAttributes.PerMesh);
                }
            }

            // With consolidation, normal-map UVs for the appended vertices are added to the
            // existing set.
            if(useNormalMap && (normalMapCoords != null)) {
                geoBase.AddNormalMapCoords(normalMapCoords);
            }
            
            if(useUVs) {
                geoBase.AddTextureCoords(geoUVs);
            }
            
            int geoIdx;
            
            if(consolidate) {
                // Merged content adds no new geometry object, material, shader or mesh; the
                // existing mesh's indices are reused.
                geoIdx = CurrentGeometryMesh.GeometryIndex;
            } else {
                geoIdx = GeometryManager.AddObject(geoBase);
            }
            
            int shaderIdx;
            
            if(consolidate) {
                shaderIdx = CurrentGeometryMesh.ShaderIndex;
            } else if(inGeo.Type == PathObject.GeometryType.Triangles) {
                ShaderBase.ShaderCreationFlags flags = ShaderBase.ShaderCreationFlags.None;
                
                if(mSettings.EnableLighting & useNormalMap) {
                    flags |= ShaderBase.ShaderCreationFlags.UseNormalMaps;
                }
                
                // Pattern fills use the texture shaders and plain fills the colour shaders, each
                // in its lit form when lighting is on.
                ShaderBase.ShaderType shaderType = patternFill ?
                                                        (mSettings.EnableLighting ? ShaderBase.ShaderType.TriangleSet_Texture_Light : ShaderBase.ShaderType.TriangleSet_Texture) :
                                                        (mSettings.EnableLighting ? ShaderBase.ShaderType.TriangleSet_Color_Light : ShaderBase.ShaderType.TriangleSet_Color);
                shaderIdx = ShaderManager.GetCreateShaderForType(shaderType, flags);
            } else if(inGeo.Type == PathObject.GeometryType.Lines) {
                // Line and point sets use unlit colour shaders whatever the lighting setting.
                shaderIdx = ShaderManager.GetCreateShaderForType(ShaderBase.ShaderType.Lineset_Color);
            } else if(inGeo.Type == PathObject.GeometryType.Points) {
                shaderIdx = ShaderManager.GetCreateShaderForType(ShaderBase.ShaderType.Pointset_Color);
            } else {
                throw(new GraphicsException("WebGLAssetManager.Add2DGeometry() with unsupported geometry type!"));
            }
            
            // Every new child, including line and point sets, becomes CurrentGeometryMesh, so only
            // the most recent child can be a merge target.
            if(!consolidate) {
                WebGLMesh child = new WebGLMesh(geoIdx, matIdx, shaderIdx);
                    
                CurrentGeometryMesh = child;
                    
                CurrentPageMesh.AddChild(child);
            }
        }
        
        public void WriteTexturesAsJson(XmlWriter writer, bool embedded) {
            // Both folders must be non-empty even for the embedded form, which uses neither.
            if(mSettings.AssetFolder.Length == 0 || mSettings.AssetFolderRelative.Length == 0) {
                throw(new GraphicsException("WebGLAssetManager.WriteTexturesAsJson() with AssetFolder and/or AssetFolderRelative not set!"));
            }
            
            if(embedded) {
                WriteTexturesAsEmbeddedJson(writer);
            } else {
                WriteTexturesAsExternalJson(writer);
            }
        }
        
        /* NOTE: Should mostly be for debugging, these images won't have opacity/alpha/sRGB handling */
        public void WriteTexturesAsHiddenImages(XmlWriter writer) {
            // The folders are checked before anything is written, as in WriteTexturesAsJson.
            if(mSettings.AssetFolder.Length == 0 || mSettings.AssetFolderRelative.Length == 0) {
                throw(new GraphicsException("WebGLAssetManager.WriteTexturesAsHiddenImages() with AssetFolder and/or AssetFolderRelative not set!"));
            }
            
            HTMLUtils.WriteTexturesAsHiddenImages(TextureManager, writer);
        }
        
        /// <summary>
        /// Writes every texture held by TextureManager into AssetFolder, as PNG unless another type
        /// is given.
        /// </summary>
        public void WriteTexturesToFiles(Texture.ImageType imgType = Texture.ImageType.PNG) {
            if(mSettings.AssetFolder.Length == 0) {
                throw(new GraphicsException("WebGLAssetManager.WriteTexturesToFiles() with AssetFolder not set!"));
            }
            
            TextureManager.WriteTexturesAsImageFiles(mSettings.AssetFolder, imgType);
        }
        
        /// <summary>
        /// Writes a "Materials" array with one object per material in index order. It ends with a
        /// comma because WriteAllMeshesAsJSON writes "Geometry" next.
        /// </summary>
        public void WriteAllMaterialsAsJSON(ref StringBuilder outstr, ref Indent indent) {
            outstr.Append(indent.String).Append("\"Materials\":").Append(indent.LineDelimiter).Append(indent.OpenBlock(1, '['));
            
            // A comma follows every entry except the last, so an empty manager yields an empty
            // array.
            for(int i = 0; i < MaterialManager.NumMaterials; i++) {
                var mat = MaterialManager.GetMaterialByIndex(i);
                
                outstr.Append(indent.OpenBlock(1, '{'))
                               .Append(indent.String).Append("\"name\": \"").Append(mat.Name).Append("\",")
                                   .Append(indent.LineDelimiter)
                               .Append(indent.String).Append("\"specular\": ").Append("[");
                
                JSONUtils.VertexColorToJSON(mat.SpecularColor, ref outstr, true);
                
                outstr.Append("],")
                            .Append(indent.LineDelimiter)
                               .Append(indent.String).Append("\"opacity\": ").Append(mat.Alpha.ToString("0.00")).Append(",")
                                   .Append(indent.LineDelimiter)
                               .Append(indent.String).Append("\"shininess\": ").Append(mat.Shininess.ToString("0.0")).Append(",")
                                   .Append(indent.LineDelimiter)
                               .Append(indent.String).Append("\"doublesided\": ").Append(mat.Doublesided ? "1" : "0")
                                   .Append(indent.LineDelimiter)
                           .Append(indent.CloseBlock(0, '}'));
                
                if(i < MaterialManager.NumMaterials - 1) {
                    outstr.Append(",");
                }
                
                outstr.Append(indent.LineDelimiter);
            }
            
            outstr.Append(indent.CloseBlock(0, ']'))
                        .Append(",")
                        .Append(indent.LineDelimiter);
        }
        
        /// <summary>
        /// Writes the object { Materials, Geometry: { Scene, Special, Meshes } }, starting at
        /// initialIndent levels of four-space indentation.
        /// </summary>
        public void WriteAllMeshesAsJSON(DocData docData, ref StringBuilder outstr, string lineDelimiter, ushort initialIndent) {
            Indent indent = new Indent(4, lineDelimiter);
            indent.More(initialIndent);
            
            outstr.Append(indent.LineDelimiter).Append(indent.OpenBlock(1, '{'));/* [S]-1 */
            
            WriteAllMaterialsAsJSON(ref outstr, ref indent);
            
            outstr.Append(indent.String).Append("\"Geometry\":").Append(indent.LineDelimiter).Append(indent.OpenBlock(1, '{'));/* [G-2] */
            
            outstr.Append(indent.String).Append("\"Scene\":").Append(indent.LineDelimiter).Append(indent.OpenBlock(1, '{'));/* [Sc-3] */
            
            outstr.Append(indent.String).Append("\"BoundingBox\":").Append(indent.LineDelimiter).Append(indent.OpenBlock(1, '{'));/* [B-4] */
            
            // The scene box comes from the document totals; z is always written as 0.00.
            outstr.Append(indent.String).Append("\"x\": ").Append(docData.TotalWidth.ToString("0.00")).Append(",").Append(indent.LineDelimiter)
                  .Append(indent.String).Append("\"y\": ").Append(docData.TotalHeight.ToString("0.00")).Append(",").Append(indent.LineDelimiter)
                  .Append(indent.String).Append("\"z\": ").Append("0.00").Append(indent.LineDelimiter);
                  
            outstr.Append(indent.CloseBlock(1, '}'));/* /[B-4] */
            
            outstr.Append(indent.CloseBlock(0, '}'))/* /[Sc-3] */
                        .Append(",")
                        .Append(indent.LineDelimiter);
                  
            outstr.Append(indent.String).Append("\"Special\":").Append(indent.LineDelimiter).Append(indent.OpenBlock(1, '{'));/* [Sp-3] */
            
            outstr.Append(indent.String).Append("\"Axis\":").Append(indent.LineDelimiter);
            // The axis and grid helpers register new geometry, material and shader entries on
            // every call, and write them directly without adding them to mRootMeshes.
            WriteAxisMesh(ref outstr, ref indent);
            
            outstr.Append(",")
                        .Append(indent.LineDelimiter)
                        .Append(indent.String).Append("\"Grid\":")
                        .Append(indent.LineDelimiter);
            WriteGridMesh(ref outstr, ref indent);
            
            outstr.Append(indent.LineDelimiter);
            
            outstr.Append(indent.CloseBlock(0, '}'))/* /[Sp-3] */
                        .Append(",")
                        .Append(indent.LineDelimiter);
                        
            outstr.Append(indent.String).Append("\"Meshes\":").Append(indent.LineDelimiter).Append(indent.OpenBlock(1, '['));/* [M-3] */
            
            // Each root page mesh is written recursively with all its image and geometry children.
            for(int i = 0; i < mRootMeshes.Count; i++) {
                MeshToJSON(mRootMeshes[i], ref outstr, ref indent);
                
                if(i < mRootMeshes.Count - 1) {
                    outstr.Append(",");
                }
            
                outstr.Append(indent.LineDelimiter);
            }
            
            outstr.Append(indent.CloseBlock(1, ']'));/* /[M-3] */
            
            outstr.Append(indent.CloseBlock(1, '}')).Append(indent.CloseBlock(1, '}'));/* /[G-2] [S]-1 */
        }
        
        /// <summary>
        /// Writes only the root page meshes, as Mesh_0, Mesh_1 and so on; their children are not
        /// visited here.
        /// </summary>
        public void WriteAllMeshesAsOBJ(ref StringBuilder outstr) {
            int vertexOffset = 0;
            int uvOffset = 0;
            
            for(int i = 0; i < mRootMeshes.Count; i++) {
                WebGLMesh mesh = mRootMeshes[i];
                string meshName = "Mesh_" + i;
                GeometryBase geo = GeometryManager.GetObject(mesh.GeometryIndex);
                Material mat = MaterialManager.GetMaterialByIndex(mesh.MaterialIndex);
                
                OBJUtils.GeometryToOBJ(geo, ref outstr, meshName, mat.Name, vertexOffset, uvOffset);
                
                outstr.Append("\n\n");
                
                // OBJ indices are global across the file, so each mesh is offset by the vertex and
                // UV counts of the meshes before it. A first page with 4 vertices makes the second
                // start at offset 4.
                vertexOffset += geo.Vertices.Count;
                uvOffset += geo.TextureCoords.Count;
            }
        }
        
        /// <summary>
        /// Texture files are written as JPG first, so the filenames requested from
        /// GetTextureFilename with the same type match files on disk.
        /// </summary>
        public void WriteAllMaterialsAsMTL(string matFilePath) {
            Texture.ImageType imageType = Texture.ImageType.JPG;
            
            WriteTexturesToFiles(imageType);
            
            StringBuilder outstr = new StringBuilder();
            outstr.Append("#Material library\n\n");
            
            for(int i = 0; i < MaterialManager.NumMaterials; i++) {
                Material mat = MaterialManager.GetMaterialByIndex(i);
                
                // Materials with a diffuse texture become texture materials; all others use their
                // Color and alpha.
                if(mat.DiffuseTextureIndex >= 0) {
                    OBJUtils.CreateSimpleTextureMaterial(ref outstr, mat.Name,
                            TextureManager.GetTextureFilename(mat.DiffuseTextureIndex, imageType), mat.Alpha);
                } else {
                    OBJUtils.CreateSimpleColorMaterial(ref outstr, mat.Name, mat.Color, mat.Alpha);
                }
            }
            
            // File.WriteAllText replaces any existing file at this path.
            File.WriteAllText(matFilePath, outstr.ToString());
        }
        
        /// <summary>
        /// Fixed at 1.0, and CalculateFarClip builds on it.
        /// </summary>
        public double NearClip {
            get {
                return 1.0;
            }
        }
        
        public bool HasAlpha {
            get; set;
        }
        
        /// <summary>
        /// Rounds up to the next power of ten. Default maxZLevel 0 gives maxDim 2, log10 0.301,
        /// floor of 1.301 is 1, result 10. maxZLevel 98 gives maxDim 100, floor(3) and 1000. maxDim
        /// of exactly 0 gives 0, and a negative maxDim gives NaN.
        /// </summary>
        public double CalculateFarClip(double maxZLevel = 0.0) {
            double maxDim = NearClip * 2.0 + maxZLevel;
            
            return Math.Pow(10.0, Math.Floor(Math.Log10(maxDim) + 1));
        }
        
        /// <summary>
        /// The four manager properties are assigned only in the constructor.
        /// </summary>
        public TextureManager TextureManager {
            get; private set;
        }
        
        public GeometryManager GeometryManager {
            get; private set;
        }
        
        public WebGLShaderManager ShaderManager {
            get; private set;
        }
        
        public MaterialManager MaterialManager {
            get; private set;
        }
        
        /// <summary>
        /// Passing false for the fallback means only a diffuse map actually present in
        /// TextureFolder sets HasDiffuseTexture.
        /// </summary>
        public void CheckForDiffuseTexture() {
            int diffuseIdx = TextureManager.LoadDiffuseMap(mSettings.TextureFolder, false);
            
            HasDiffuseTexture = !(diffuseIdx == -1);
        }
        
        public bool HasDiffuseTexture {
            get; private set;
        }

        /* private */
        private Settings mSettings;
        
        /// <summary>
        /// Page meshes in creation order; the JSON and OBJ writers walk this list.
        /// </summary>
        private List<WebGLMesh> mRootMeshes;
        
        private int PageIndex {
            get; set;
        }
        
        private int ImageIndex {
            get; set;
        }
        
        private int GeometryIndex {
            get; set;
        }
        
        /// <summary>
        /// Set by AddPageMesh to the newest page; it is the parent for AddImage and Add2DGeometry
        /// children.
        /// </summary>
        private WebGLMesh CurrentPageMesh {
            get; set;
        }
        
        /// <summary>
        /// The last child Add2DGeometry created, which merge checks compare against. AddPageMesh
        /// does not reset it.
        /// </summary>
        private WebGLMesh CurrentGeometryMesh {
            get; set;
        }
        
        /// <summary>
        /// Colour of the material used by the latest Add2DGeometry call, compared with the next
        /// call's colour to decide merging.
        /// </summary>
        private VertexColor ActiveColor {
            get; set;
        }
        
        private bool UserDiffuseTextureIndex {
            get; set;
        }
        
        /* private */
        private void MeshToJSON(WebGLMesh mesh, ref StringBuilder outstr, ref Indent indent) {
            // Resolves the mesh's three indices, so every index must be valid in its manager when
            // this runs.
            GeometryBase geo = GeometryManager.GetObject(mesh.GeometryIndex);
            ShaderBase shader = ShaderManager.GetShader(mesh.ShaderIndex);
            
            string shaderName = shader.Name;
            // The shader's attribute and uniform bitmasks decide which texture blocks are written;
            // both are also emitted as integers.
            ShaderBase.MeshAttributes attrsUsed = shader.UsedMeshAttributes;
            ShaderBase.MeshUniforms unisUsed = shader.UsedMeshUniforms;
            
            Material mat = MaterialManager.GetMaterialByIndex(mesh.MaterialIndex);
            
            int diffuseTexIdx = mat.DiffuseTextureIndex;
            int normalTexIdx = mat.NormalMapIndex;
            
            // A diffuse texture is written only when the shader samples one, the material has one
            // and the geometry has UVs.
            bool useDiffuseTexture = ((unisUsed & ShaderBase.MeshUniforms.DiffuseTexture) != 0) && (diffuseTexIdx >= 0) && geo.HasTextureCoords;
            // A normal map needs shader support and a material map, plus either dedicated
            // normal-map UVs or ordinary UVs to fall back on.
            bool useNormalTexture = ((unisUsed & ShaderBase.MeshUniforms.NormalMap) != 0) && (normalTexIdx >= 0) && (geo.HasNormalMapCoords || geo.HasTextureCoords);
            
            bool hasChildren = (mesh.Children.Count > 0);
            
            outstr.Append(indent.OpenBlock(1, '{'));
            
            outstr.Append(indent.String).Append("\"").Append(JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.GeometryType)).Append("\": \"")
                    .Append(GeometryBase.GetGeometryTypeString(geo.GeometryType))
                    .Append("\",").Append(indent.LineDelimiter);
                    
            outstr.Append(indent.String).Append("\"").Append(JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.DisplayName)).Append("\": \"")
                        .Append(geo.Name)
                        .Append("\",").Append(indent.LineDelimiter);
            
            outstr.Append(indent.String).Append("\"").Append(JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Shader)).Append("\": \"")
                        .Append(shaderName)
                        .Append("\",").Append(indent.LineDelimiter);

            // Only triangle sets name their material; line and point sets get an empty string.
            outstr.Append(indent.String).Append("\"").Append(JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Material)).Append("\": \"")
                        .Append(geo.GeometryType == PathObject.GeometryType.Triangles ? mat.Name : "")
                        .Append("\",").Append(indent.LineDelimiter);
            
            outstr.Append(indent.String).Append("\"").Append(JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.MeshAttributes)).Append("\": ")
                        .Append((int)attrsUsed).Append(",")
                        .Append(indent.LineDelimiter);
            
            outstr.Append(indent.String).Append("\"").Append(JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.MeshUniforms)).Append("\": ")
                        .Append((int)unisUsed).Append(",")
                        .Append(indent.LineDelimiter);
                   
            JSONUtils.GetPositionsAsJSON(geo, ref outstr, ref indent);
            outstr.Append(",")
                        .Append(indent.LineDelimiter);
            
            JSONUtils.GetIndicesAsJSON(geo, ref outstr, ref indent);
            
            
            // From here on, each optional block is followed by a comma when one of the later
            // blocks it lists will follow, and by a bare line break otherwise.
            if(geo.HasColors || geo.HasTextureCoords || geo.HasNormals || useDiffuseTexture) {
                outstr.Append(",")
                        .Append(indent.LineDelimiter);
            } else {
                outstr.Append(indent.LineDelimiter);
            }
            
            // Normals are written together with the integer form of their NormalAttributes.
            if(geo.HasNormals) {
                JSONUtils.GetNormalsAsJSON(geo, ref outstr, ref indent);
                outstr.Append(",")
                        .Append(indent.LineDelimiter);
                outstr.Append(indent.String).Append("\"").Append(JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.NormalAttributes)).Append("\": ")
                        .Append((int)geo.NormalAttr);
                
                if(geo.HasTangents || geo.HasBitangents || geo.HasColors || useDiffuseTexture || hasChildren) {
                    outstr.Append(",")
                            .Append(indent.LineDelimiter);
                } else {
                    outstr.Append(indent.LineDelimiter);
                }
            }
            
            // Tangents and bitangents are written only when the normal map will be written too.
            if(geo.HasTangents & useNormalTexture) {
                JSONUtils.GetTangentsAsJSON(geo, ref outstr, ref indent);
                
                if(geo.HasBitangents || geo.HasColors || useDiffuseTexture) {
                    outstr.Append(",")
                            .Append(indent.LineDelimiter);
                } else {
                    outstr.Append(indent.LineDelimiter);
                }
            }
            
            if(geo.HasBitangents & useNormalTexture) {
                JSONUtils.GetBitangentsAsJSON(geo, ref outstr, ref indent);
                
                if(geo.HasColors || useDiffuseTexture || hasChildren) {
                    outstr.Append(",")
                            .Append(indent.LineDelimiter);
                } else {
                    outstr.Append(indent.LineDelimiter);
                }
            }
            
            // Colours are written as a colour array followed by colour indices.
            if(geo.HasColors) {
                JSONUtils.GetColorsAsJSON(geo, ref outstr, ref indent);
                outstr.Append(",")
                        .Append(indent.LineDelimiter);
                JSONUtils.GetColorIndicesAsJSON(geo, ref outstr, ref indent);
                
                if(useDiffuseTexture || useNormalTexture || hasChildren) {
                    outstr.Append(",")
                            .Append(indent.LineDelimiter);
                } else {
                    outstr.Append(indent.LineDelimiter);
                }
            }
            
            if(useDiffuseTexture) {
                JSONUtils.GetTexCoordsAsJSON(geo, ref outstr, ref indent);
                outstr.Append(",")
                        .Append(indent.LineDelimiter);
                // Textures are referenced by name as texture_<index>, the index into
                // TextureManager.
                outstr.Append(indent.String).Append("\"").Append(JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.DiffuseTexture)).Append("\": ")
                        .Append("\"texture_").Append(diffuseTexIdx).Append("\"");
                
                if(useNormalTexture || hasChildren) {
                    outstr.Append(",")
                            .Append(indent.LineDelimiter);
                } else {
                    outstr.Append(indent.LineDelimiter);
                }
            }
            
            // Dedicated normal-map UVs are preferred. Otherwise ordinary UVs are written, unless
            // the diffuse block already wrote them, so the UV array appears at most once.
            if(useNormalTexture) {
                if(geo.NormalMapCoords.Count > 0) {
                    JSONUtils.GetNormalMapCoordsAsJSON(geo, ref outstr, ref indent);
                    outstr.Append(",")
                            .Append(indent.LineDelimiter);
                } else if((geo.TextureCoords.Count > 0) && !useDiffuseTexture) {
                    JSONUtils.GetTexCoordsAsJSON(geo, ref outstr, ref indent);
                    outstr.Append(",")
                            .Append(indent.LineDelimiter);
                }
                
                outstr.Append(indent.String).Append("\"").Append(JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.NormalMap)).Append("\": ")
                        .Append("\"texture_").Append(normalTexIdx).Append("\"");
                
                if(hasChildren) {
                    outstr.Append(",")
                            .Append(indent.LineDelimiter);
                } else {
                    outstr.Append(indent.LineDelimiter);
                }
            }
            
            // Children are written recursively inside a "Children" array, with commas between
            // entries as for root meshes.
            if(hasChildren) {
                outstr.Append(indent.String).Append("\"").Append(JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Children)).Append("\": ")
                                .Append(indent.LineDelimiter).Append(indent.OpenBlock(1, '['));
                                
                for(int i = 0; i < mesh.Children.Count; i++) {
                    MeshToJSON(mesh.Children[i], ref outstr, ref indent);
                    
                    if(i < mesh.Children.Count - 1) {
                        outstr.Append(",");
                    }
                
                    outstr.Append(indent.LineDelimiter);
                }
                
                outstr.Append(indent.CloseBlock(1, ']'));
            }
            
            outstr.Append(indent.CloseBlock(0, '}'));
        }
        
        /// <summary>
        /// Builds a 500-unit cube from 24 vertices, four per face, so each face carries its own
        /// tangents, bitangents and UVs.
        /// </summary>
        private void WriteTestCube(ref StringBuilder outstr, ref Indent indent) {
            List<Vector3D> vertexPositions = new List<Vector3D> {
                new Vector3D(250, -250, -250), new Vector3D(-250, -250, -250), new Vector3D(-250, 250, -250), new Vector3D(250, 250, -250),
                new Vector3D(-250, -250, -250), new Vector3D(-250, -250, 250), new Vector3D(-250, 250, 250), new Vector3D(-250, 250, -250),
                new Vector3D(-250, -250, 250), new Vector3D(250, -250, 250), new Vector3D(250, 250, 250), new Vector3D(-250, 250, 250),
                new Vector3D(250, -250, 250), new Vector3D(250, -250, -250), new Vector3D(250, 250, -250), new Vector3D(250, 250, 250),
                new Vector3D(-250, 250, 250), new Vector3D(250, 250, 250), new Vector3D(250, 250, -250), new Vector3D(-250, 250, -250),
                new Vector3D(-250, -250, -250), new Vector3D(250, -250, -250), new Vector3D(250, -250, 250), new Vector3D(-250, -250, 250)
            };
            
            // Two triangles per face, over that face's four vertices.
            List<int> vertexIndices = new List<int> {
                0, 1, 2, 2, 3, 0,
                4, 5, 6, 6, 7, 4,
                8, 9, 10, 10, 11, 8,
                12, 13, 14, 14, 15, 12,
                16, 17, 18, 18, 19, 16,
                20, 21, 22, 22, 23, 20
            };
            
            List<Vector3D> faceNormals = new List<Vector3D> {
                new Vector3D(0, 0, -1), new Vector3D(0, 0, -1), new Vector3D(0, 0, -1), new Vector3D(0, 0, -1),
                new Vector3D(-1, 0, 0), new Vector3D(-1, 0, 0), new Vector3D(-1, 0, 0), new Vector3D(-1, 0, 0),
                new Vector3D(0, 0, 1), new Vector3D(0, 0, 1), new Vector3D(0, 0, 1), new Vector3D(0, 0, 1),
                new Vector3D(1, 0, 0), new Vector3D(1, 0, 0), new Vector3D(1, 0, 0), new Vector3D(1, 0, 0),
                new Vector3D(0, 1, 0), new Vector3D(0, 1, 0), new Vector3D(0, 1, 0), new Vector3D(0, 1, 0),
                new Vector3D(0, -1, 0), new Vector3D(0, -1, 0), new Vector3D(0, -1, 0), new Vector3D(0, -1, 0)
            };
            
            List<Vector3D> faceTangents = new List<Vector3D> {
                new Vector3D(-1, 0, 0), new Vector3D(-1, 0, 0), new Vector3D(-1, 0, 0), new Vector3D(-1, 0, 0),
                new Vector3D(0, 0, 1), new Vector3D(0, 0, 1), new Vector3D(0, 0, 1), new Vector3D(0, 0, 1),
                new Vector3D(1, 0, 0), new Vector3D(1, 0, 0), new Vector3D(1, 0, 0), new Vector3D(1, 0, 0),
                new Vector3D(0, 0, -1), new Vector3D(0, 0, -1), new Vector3D(0, 0, -1), new Vector3D(0, 0, -1),
                new Vector3D(1, 0, 0), new Vector3D(1, 0, 0), new Vector3D(1, 0, 0), new Vector3D(1, 0, 0),
                new Vector3D(1, 0, 0), new Vector3D(1, 0, 0), new Vector3D(1, 0, 0), new Vector3D(1, 0, 0),
            };
            
            List<Vector3D> faceBitangents = new List<Vector3D> {
                new Vector3D(0, 1, 0), new Vector3D(0, 1, 0), new Vector3D(0, 1, 0), new Vector3D(0, 1, 0),
                new Vector3D(0, 1, 0), new Vector3D(0, 1, 0), new Vector3D(0, 1, 0), new Vector3D(0, 1, 0),
                new Vector3D(0, 1, 0), new Vector3D(0, 1, 0), new Vector3D(0, 1, 0), new Vector3D(0, 1, 0),
                new Vector3D(0, 1, 0), new Vector3D(0, 1, 0), new Vector3D(0, 1, 0), new Vector3D(0, 1, 0),
                new Vector3D(0, 0, -1), new Vector3D(0, 0, -1), new Vector3D(0, 0, -1), new Vector3D(0, 0, -1),
                new Vector3D(0, 0, 1), new Vector3D(0, 0, 1), new Vector3D(0, 0, 1), new Vector3D(0, 0, 1)
            };
            
            List<TextureCoord> faceUVs = new List<TextureCoord> {
                new TextureCoord(0, 0), new TextureCoord(1, 0), new TextureCoord(1, 1), new TextureCoord(0, 1),
                new TextureCoord(0, 0), new TextureCoord(1, 0), new TextureCoord(1, 1), new TextureCoord(0, 1),
                new TextureCoord(0, 0), new TextureCoord(1, 0), new TextureCoord(1, 1), new TextureCoord(0, 1),
                new TextureCoord(0, 0), new TextureCoord(1, 0), new TextureCoord(1, 1), new TextureCoord(0, 1),
                new TextureCoord(0, 0), new TextureCoord(1, 0), new TextureCoord(1, 1), new TextureCoord(0, 1),
                new TextureCoord(0, 0), new TextureCoord(1, 0), new TextureCoord(1, 1), new TextureCoord(0, 1)
            };
            
            TriangleSet geometry = new TriangleSet();
            
            geometry.SetName("TestCube");
            geometry.AddVerticesAndIndices(vertexPositions, vertexIndices);
            // Tangents and bitangents are supplied per vertex instead of being generated.
            geometry.AddTangents(faceTangents, faceBitangents);
            geometry.AddTextureCoords(faceUVs);
            
            // The cube gets a white uniform colour.
            geometry.AddUniformColor(new VertexColor(1, 1, 1, 1), false);
            
            int idx = GeometryManager.AddObject(geometry);
            
            int diffuseTexIdx = TextureManager.LoadDiffuseMap(mSettings.TextureFolder, mSettings.UseFallbackDiffuseMap);
            int normalTexIdx = TextureManager.LoadNormalMap(mSettings.TextureFolder, mSettings.UseFallbackNormalMap);
            
            MaterialInfo matInfo = MaterialManager.GetMaterialInfo();
            
            int matIndex = MaterialManager.AddTextureMaterial(diffuseTexIdx, normalTexIdx, matInfo, true);
            
            int shaderIdx;
            
            if(mSettings.EnableLighting) {
                shaderIdx = ShaderManager.GetCreateShaderForType(ShaderBase.ShaderType.TriangleSet_Color_Light);
            } else {
                shaderIdx = ShaderManager.GetCreateShaderForType(ShaderBase.ShaderType.TriangleSet_Color);
            }
            
            ShaderBase shader = ShaderManager.GetShader(shaderIdx);
            
            WebGLMesh mesh = new WebGLMesh(idx, matIndex, shaderIdx);
            
            // The cube is written straight to the output and not kept in mRootMeshes.
            MeshToJSON(mesh, ref outstr, ref indent);
        }
        
        /// <summary>
        /// Three unit-length line segments centred on the origin, one along each of X, Y and Z.
        /// </summary>
        private void WriteAxisMesh(ref StringBuilder outstr, ref Indent indent) {
            List<Vector3D> aVertices = new List<Vector3D>() {
                new Vector3D(-0.5, 0.0, 0.0), new Vector3D(0.5, 0.0, 0.0),
                new Vector3D(0.0, -0.5, 0.0), new Vector3D(0.0, 0.5, 0.0),
                new Vector3D(0.0, 0.0, -0.5), new Vector3D(0.0, 0.0, 0.5)
            };
            
            // Indices simply pair consecutive vertices: 0-1, 2-3 and 4-5.
            List<int> aIndices = new List<int>() { 0, 1, 2, 3, 4, 5 };
            
            // Red, green and blue mark X, Y and Z, each going from 0.1 at the negative end to 1.0
            // at the positive end.
            List<VertexColor> aColors = new List<VertexColor>() {
                new VertexColor(0.1, 0.0, 0.0), new VertexColor(1.0, 0.0, 0.0),
                new VertexColor(0.0, 0.1, 0.0), new VertexColor(0.0, 1.0, 0.0),
                new VertexColor(0.0, 0.0, 0.1), new VertexColor(0.0, 0.0, 1.0)
            };
            
            List<int> aColorIndices = new List<int>() { 0, 1, 2, 3, 4, 5 };
            
            LineSet axes = new LineSet();
            
            axes.SetName("Axis");
            
            axes.AddVerticesAndIndices(aVertices, aIndices);
            
            axes.AddVertexColors(aColors, aColorIndices);
            
            int aIdx = GeometryManager.AddObject(axes);
            
            VertexColor color = new VertexColor(0, 0, 0, 1);
            
            MaterialInfo matInfo = MaterialManager.GetMaterialInfo();
            
            // A black colour material with no normal map (-1); the line shader ignores lighting.
            int matIdx = MaterialManager.AddColorMaterial(color, -1, matInfo);
            
            int shaderIdx = ShaderManager.GetCreateShaderForType(ShaderBase.ShaderType.Lineset_Color);
            
            WebGLMesh axesMesh = new WebGLMesh(aIdx, matIdx, shaderIdx);
            
            MeshToJSON(axesMesh, ref outstr, ref indent);
        }
        
        /// <summary>
        /// An 11 × 11 line grid in the y = 0 plane, covering -0.5..0.5 in steps of 0.1 and written
        /// straight to the output.
        /// </summary>
        public void WriteGridMesh(ref StringBuilder outstr, ref Indent indent) {
            List<Vector3D> gVertices = new List<Vector3D>();
            
            double minV = -0.5;
            double normInterval = 0.1;
            
            // The first pass adds 11 segments running along Z at x = -0.5, -0.4, ... 0.5.
            for(int i = 0; i <= 10; i++) {
                gVertices.Add(new Vector3D(minV, 0, -0.5));
                gVertices.Add(new Vector3D(minV, 0, 0.5));
                
                minV += normInterval;
            }
            
            // minV is reset so the second pass adds 11 segments running along X at the same z
            // values.
            minV = -0.5;
            
            for(int i = 0; i <= 10; i++) {
                gVertices.Add(new Vector3D(-0.5, 0, minV));
                gVertices.Add(new Vector3D(0.5, 0, minV));
                
                minV += normInterval;
            }
            
            List<int> gIndices = new List<int>();
            // 44 vertices indexed 0..43, so each consecutive pair forms one segment.
            gIndices.AddRange(Enumerable.Range(0, gVertices.Count));
            
            LineSet grid = new LineSet();
            
            grid.SetName("Grid");
            
            grid.AddVerticesAndIndices(gVertices, gIndices);
            
            // The light grey uniform colour (0.8) is what the grid displays; the black material
            // below is not.
            grid.AddUniformColor(new VertexColor(0.8, 0.8, 0.8, 1.0));
            
            int gIdx = GeometryManager.AddObject(grid);
            
            VertexColor color = new VertexColor(0, 0, 0, 1);
            
            MaterialInfo matInfo = MaterialManager.GetMaterialInfo();
            
            int matIdx = MaterialManager.AddColorMaterial(color, -1, matInfo);
            
            int shaderIdx = ShaderManager.GetCreateShaderForType(ShaderBase.ShaderType.Lineset_Color);
            
            WebGLMesh gridMesh = new WebGLMesh(gIdx, matIdx, shaderIdx);
            
            MeshToJSON(gridMesh, ref outstr, ref indent);
        }
        
        private void WriteTexturesAsExternalJson(XmlWriter writer) {
            if(writer == null) {
                throw(new GraphicsException("WebGLAssetManager.WriteTexturesAsExternalJson() with invalid XmlWriter"));
            }
            
            StringBuilder sb = new StringBuilder();
            
            // Lines are joined with space, backslash and newline, so inside the single-quoted
            // JavaScript string each line ends with a line continuation and the JSON stays one
            // string literal.
            JSONUtils.AllTexturesToJSON(TextureManager, ref sb, " \\\n", 0);

            string internalFilename = "content_" + mSettings.TextureID + ".js";
            
            // The script file is created in AssetFolder; an existing file with the same name is
            // overwritten.
            using(var outFile = new StreamWriter(Path.Combine(mSettings.AssetFolder, internalFilename))) {
                string inVar = "var " + mSettings.TextureVariable + " = '" + sb.ToString() + "';";
                
                outFile.Write(inVar);
                
                outFile.Close();
            }
            
            // The page refers to the script through the relative folder, not the disk path used
            // for writing.
            string externalFilename = Path.Combine(mSettings.AssetFolderRelative, internalFilename);
            
            writer.WriteStartElement("script");
            writer.WriteAttributeString("type", "text/javascript");
            writer.WriteAttributeString("src", externalFilename);
            // A full end element gives an explicit closing script tag instead of a self-closed
            // element, which HTML does not honour for script.
            writer.WriteFullEndElement();
        }
        
        private void WriteTexturesAsEmbeddedJson(XmlWriter writer) {
            if(writer == null) {
                throw(new GraphicsException("WebGLAssetManager.WriteTexturesAsEmbeddedJson() with invalid XmlWriter"));
            }
            
            StringBuilder sb = new StringBuilder();
            
            // Here the JSON is written raw, with plain newlines and an indent of 2, inside a
            // non-executed application/json script that scripts can find by the TextureID id.
            JSONUtils.AllTexturesToJSON(TextureManager, ref sb, "\n", 2);

            writer.WriteStartElement("script");
            writer.WriteAttributeString("type", "application/json");
            writer.WriteAttributeString("id", mSettings.TextureID);
            writer.WriteRaw(sb.ToString());
            writer.WriteFullEndElement();
        }
        
        /// <summary>
        /// Returns the current number, then increments it: the first call gives Page_1, the second
        /// Page_2.
        /// </summary>
        private string GetNextPageName() {
            string str = "Page_";
            
            str += PageIndex;
            
            PageIndex++;
            
            return str;
        }
        
        /// <summary>
        /// Same scheme for images, with its own counter, so image and page numbers advance
        /// independently.
        /// </summary>
        private string GetNextImageName() {
            string str = "Image_";
            
            str += ImageIndex;
            
            ImageIndex++;
            
            return str;
        }
        
        /// <summary>
        /// Same scheme for new geometry meshes; merged paths do not use a number.
        /// </summary>
        private string GetNextGeometryName() {
            string str = "Geometry_";
            
            str += GeometryIndex;
            
            GeometryIndex++;
            
            return str;
        }
        
        /// <summary>
        /// Clamps to 0..1: -0.2 becomes 0, 1.3 becomes 1, and 0.4 is returned unchanged.
        /// </summary>
        private double ClampUV(double inUV) {
            if(inUV < 0) return 0;
            if(inUV > 1) return 1;
            return inUV;
        }
    }
}
