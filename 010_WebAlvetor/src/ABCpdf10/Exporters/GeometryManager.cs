using System;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf10.Exporters
{
    /// <summary>
    /// Allows creation and management of geometry sets (PointSet, LineSet, TriangleSet, etc.) that contain
    /// the actual geometry which is then converted to JavaScript for the web exporter.
    /// </summary>
    class GeometryManager : IDisposable
    {
        List<GeometryBase> mObjects;
        public GeometryManager()
        {
            mObjects = new List<GeometryBase>();
        }

        public void Dispose()
        {
            if (mObjects != null)
            {
                mObjects = null;
            }
        }

        /// <summary>
        /// Creates an object (GeometryBase) that contains the supplied geometry. We currently
        /// flatten the geometry at creation, so that if the supplied texture coordinates are clamped,
        /// irregular pieces of image do not show. This is done by clamping the texture coordinates to be
        /// within [0,1].
        /// </summary>
        /// <param name="inGeo">The geometry that defines the object.</param>
        /// <param name="matrix">The matrix that we use to transform the object with. Normally there is a scale based
        /// on the size of the page. Vertex information is transformed by this, and texture coordinate information
        /// is bounds checked against this.</param>
        /// <param name="pageOffset">We use the value of <see cref="ViewState.PageOffset"/> to shift the pages so that
        /// they don't overlap in the viewer - this offset is applied to the supplied vertex information.</param>
        /// <param name="objectColor">Optional, the color information for the object. Used for colored vertices.</param>
        /// <param name="objectTexture">Optional, the texture for the object.</param>
        /// <returns>A unique index that can be used to fetch the object from the manager.</returns>
        public int CreateObject(GeometryInfo inGeo, XTransform matrix, double pageOffset, 
            VertexColor objectColor = null, Texture objectTexture = null)
        {
            // Geometry type default means it was never set, so it is rejected along with missing
            // vertex or index arrays. The exception message names the method so the failing call
            // can be found.
            if (inGeo.Vertices == null || inGeo.Indices == null || inGeo.GeometryType == default(GeometryInfo.EGeometryType))
            {
                throw new GraphicsException("GeometryManager.CreateObject() with invalid geometry!");
            }

            // Elements[0] and [3] are taken as the x and y scale and [4] and [5] as the
            // translation, so any rotation or skew in the matrix is ignored here. For example,
            // bounds 100 wide with scale 2 give a device width of 200.
            double deviceSpaceWidth = inGeo.Bounds.Width * matrix.Matrix.Elements[0];
            double deviceSpaceHeight = inGeo.Bounds.Height * matrix.Matrix.Elements[3];
            // This offset is negated so that adding it to a transformed vertex moves the bounds'
            // left edge to zero. For example, left 10, scale 2 and translate 5 give -25, so a
            // vertex at x=25 maps to u=0.
            double deviceSpaceOffsetX = -(inGeo.Bounds.Left * matrix.Matrix.Elements[0] + matrix.Matrix.Elements[4]);
            // The Y offset is built from Bounds.Bottom and does not include pageOffset, so
            // pageOffset is taken back out of the vertex Y before the V coordinate is computed.
            double deviceSpaceOffsetY = -(inGeo.Bounds.Bottom * matrix.Matrix.Elements[3] + matrix.Matrix.Elements[5]);

            // Texture coordinates are only produced for triangles. A texture passed with lines or
            // points is ignored.
            bool isTexturedObject = (objectTexture != null && inGeo.GeometryType == GeometryInfo.EGeometryType.TRIANGLES);

            // We'll need to scale our UV coordinates based on the difference between the original image size
            // and the texture dimensions, which need to be powers of two.
            double uvScaleX = 1.0;
            double uvScaleY = 1.0;
            if (isTexturedObject) // Power-of-two scaling, in case we need it.
            {
                // The texture may be padded to power-of-two size, so UVs are scaled to cover only
                // the original image. For example, a 300 px image in a 512 px texture gives
                // 0.5859.
                uvScaleX = (double)objectTexture.OriginalWidth / (double)objectTexture.Width;
                uvScaleY = (double)objectTexture.OriginalHeight / (double)objectTexture.Height;
            }

            Vertex[] vertices = new Vertex[inGeo.Vertices.Length];
            ushort[] indices = new ushort[inGeo.Indices.Length];
            TextureCoord[] texCoords = isTexturedObject ? new TextureCoord[inGeo.Vertices.Length] : null;

            for (int i = 0; i < inGeo.Vertices.Length; i++)
            {
                vertices[i] = new Vertex(inGeo.Vertices[i], 0.0, matrix);
                // pageOffset is added after the matrix transform, so it is in device units and is
                // not scaled.
                vertices[i].Y += pageOffset;
                if (isTexturedObject)
                {
                    // Clamping happens before the power-of-two scale, so the final UV stays within
                    // [0, uvScale]. A zero-width or zero-height bounds gives a division by zero
                    // here.
                    double uvX = ClampUV((vertices[i].X + deviceSpaceOffsetX) / deviceSpaceWidth) * uvScaleX;
                    double uvY = ClampUV((vertices[i].Y - pageOffset + deviceSpaceOffsetY) / deviceSpaceHeight) * uvScaleY;
                    texCoords[i] = new TextureCoord(uvX, uvY);
                }
            }

            for (int j = 0; j < inGeo.Indices.Length; j++)
            {
                // This cast keeps only the low 16 bits, so an index above 65535 wraps instead of
                // failing.
                indices[j] = (ushort)inGeo.Indices[j];
            }
            
            GeometryBase geoObject;
            if(inGeo.GeometryType == GeometryInfo.EGeometryType.TRIANGLES)
            {
                geoObject = new TriangleSet();
            }
            else if (inGeo.GeometryType == GeometryInfo.EGeometryType.LINES)
            {
                geoObject = new LineSet();
            }
            else if (inGeo.GeometryType == GeometryInfo.EGeometryType.POINTS)
            {
                geoObject = new PointSet();
            }
            else
            {
                throw new GraphicsException("GeometryManager.CreateObject() with unsupported geometry type!");
            }

            geoObject.AddVerticesAndIndices(vertices, indices);

            if (isTexturedObject)
            {
                geoObject.AddTextureCoords(texCoords);
            }

            if (objectColor != null)
            {
                geoObject.AddUniformColor(objectColor);
            }

            // Indices are only ever appended and never removed, so an index stays valid for the
            // manager's lifetime. After Dispose the list is null and every call here throws.
            int objIdx = mObjects.Count; // Set our object index to be the next element in the vector
            mObjects.Add(geoObject);

            return objIdx;
        }

        /// <summary>
        /// Adds an already created geometry object to the manager.
        /// </summary>
        /// <returns>A unique index that can be used to fetch the object from the manager.</returns>
        public int AddObject(GeometryBase geoObject)
        {
            if (geoObject == null)
            {
                throw new GraphicsException("GeometryManager.AddObject() with invalid geometry object");
            }
            int objIdx = mObjects.Count; // Set our object index to be the next element in the vector
            mObjects.Add(geoObject);
            return objIdx;
        }

        public int NumObjects
        {
            get { return mObjects.Count; }
        }

        public GeometryBase GetObject(int idx)
        {
            // Out-of-range indices throw rather than returning null.
            if (idx < 0 || idx >= mObjects.Count)
            {
                throw new GraphicsException("GeometryManager.GetObject() with invalid object index");
            }
            return mObjects[idx];
        }

        /// <summary>
        /// Helper function that constrains texture coordinates 
        /// to the range [0.0,1.0].
        /// </summary>
        /// <param name="inUV">The original uv coordinate we are clamping.</param>
        /// <returns>The new clamped texture coordinate (or the supplied one if it was already in range).</returns>
        double ClampUV(double inUV)
        {
            if (inUV < 0.0)
                return 0.0;

            if (inUV > 1.0)
                return 1.0;

            return inUV;
        }
    }
}
