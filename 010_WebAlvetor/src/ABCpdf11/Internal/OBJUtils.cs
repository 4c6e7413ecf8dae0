/*
 * Emits Wavefront OBJ text for point, line and triangle geometry, and MTL material blocks, into a
 * StringBuilder that the caller supplies. GeometryToOBJ dispatches on the geometry type. Each
 * writer lists the vertices as v lines, then texture coordinates for triangles, then a g group
 * line and a usemtl line followed by p, l or f elements. OBJ indices are 1-based and count across
 * the whole file, so the offset parameters let a geometry's local indices continue after entries
 * written earlier, and each writer adds 1 to them. Empty geometry writes nothing and returns
 * false.
 */
using System;
using System.Windows.Media.Media3D;
using System.Text;
using System.Globalization;
using WebAlvetor.ABCpdf11.Exporters;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal sealed class OBJUtils
    {
        #region Public Methods
        //=======================================================================================
        public static void VertexToOBJ(Vector3D v, ref StringBuilder outstr)
        {
            // Positions are always written with three decimals, so precision beyond 0.001 is lost.
            // OBJ needs a dot as decimal separator, so the invariant culture is used.
            outstr.Append("v ").Append(v.X.ToString("0.000", CultureInfo.InvariantCulture)).Append(" ").Append(v.Y.ToString("0.000", CultureInfo.InvariantCulture)).Append(" ").Append(v.Z.ToString("0.000", CultureInfo.InvariantCulture));
        }

        //=======================================================================================
        public static void TextureCoordToOBJ(TextureCoord t, ref StringBuilder outstr)
        {
            // Texture coordinates get six decimals, more than positions do, so (0.25, 1) is
            // written as vt 0.250000 1.000000.
            outstr.Append("vt ").Append(t.U.ToString("0.000000", CultureInfo.InvariantCulture)).Append(" ").Append(t.V.ToString("0.000000", CultureInfo.InvariantCulture));
        }

        //=======================================================================================
        public static bool PointSetToOBJ(PointSet points, ref StringBuilder outstr, string groupName, string materialName, int addIndexOffset)
        {
            // A geometry with no vertices or no indices is skipped before anything is written.
            // Returning false tells the caller that no entries were added.
            if (points.Vertices.Count == 0 || points.Indices.Count == 0)
                return false;

            // The vertex count line is a comment, because OBJ readers ignore lines that start with
            // #.
            outstr.Append("# vertices ").Append(points.Vertices.Count).Append("\n");

            for (int i = 0; i < points.Vertices.Count; i++)
            {
                VertexToOBJ(points.Vertices[i], ref outstr);
                outstr.Append("\n");
            }

            // OBJ counts vertices from 1, so local index 0 with addIndexOffset 8 (eight vertices
            // already in the file) is written as p 9.
            int offset = 1 + addIndexOffset;

            outstr.Append("\n# points\n");
            outstr.Append("g ").Append(groupName).Append("\n");
            outstr.Append("usemtl ").Append(materialName).Append("\n");

            for (int i = 0; i < points.Indices.Count; i++)
            {
                outstr.Append("p ");
                outstr.Append(points.Indices[i] + offset).Append("\n");
            }

            return true;
        }

        //=======================================================================================
        public static bool LineSetToOBJ(LineSet lines, ref StringBuilder outstr, string groupName, string materialName, int addIndexOffset)
        {
            if (lines.Vertices.Count == 0 || lines.Indices.Count == 0)
                return false;

            outstr.Append("# vertices ").Append(lines.Vertices.Count).Append("\n");

            for (int i = 0; i < lines.Vertices.Count; i++)
            {
                VertexToOBJ(lines.Vertices[i], ref outstr);
                outstr.Append("\n");
            }

            int offset = 1 + addIndexOffset;

            outstr.Append("\n# lines\n");
            outstr.Append("g ").Append(groupName).Append("\n");
            outstr.Append("usemtl ").Append(materialName).Append("\n");

            // Indices are read in pairs, and each pair forms one l element. Indices 0,1,1,2 with
            // no offset give l 1 2 and l 2 3.
            for (int i = 0; i < lines.Indices.Count; i += 2)
            {
                outstr.Append("l ");
                outstr.Append(lines.Indices[i  ] + offset).Append(" ");
                outstr.Append(lines.Indices[i+1] + offset).Append("\n");
            }
            return true;
        }

        //=======================================================================================
        public static bool TriangleSetToOBJ(TriangleSet triangles, ref StringBuilder outstr, string groupName, string materialName, int addIndexOffset, int addTexIdxOffset)
        {
            if (triangles.Vertices.Count == 0 || triangles.Indices.Count == 0)
                return false;

            outstr.Append("# vertices ").Append(triangles.Vertices.Count).Append("\n");

            for (int i = 0; i < triangles.Vertices.Count; i++)
            {
                VertexToOBJ(triangles.Vertices[i], ref outstr);
                outstr.Append("\n");
            }

            // Texture coordinates are written only when the set has some. Otherwise the faces
            // reference vertices alone.
            bool useTextureCoords = false;
            if (triangles.TextureCoords.Count > 0)
            {
                useTextureCoords = true;

                outstr.Append("\n# texture coordinates ").Append(triangles.TextureCoords.Count).Append("\n");
                for (int i = 0; i < triangles.TextureCoords.Count; i++)
                {
                    TextureCoordToOBJ(triangles.TextureCoords[i], ref outstr);
                    outstr.Append("\n");
                }
            }

            int addOffset = 1 + addIndexOffset;
            // The texture offset is kept apart from the vertex offset because OBJ numbers vt
            // entries independently of v entries.
            int texAddOffset = 1 + addTexIdxOffset;

            outstr.Append("\n# faces\n");
            outstr.Append("g ").Append(groupName).Append("\n");
            outstr.Append("usemtl ").Append(materialName).Append("\n");

            // vertCount cycles 0,1,2 to group every three indices into one face: f is written
            // before the first index and a line break after the third.
            int vertCount = 0;

            for (int i = 0; i < triangles.Indices.Count; i++)
            {
                if (vertCount == 0) outstr.Append("f ");

                // With texture coordinates, each corner is written as v/vt, where the vt number is
                // the vertex's own index plus the texture offset, so the i-th texture coordinate
                // pairs with the i-th vertex. Indices 0,1,2 with no offsets give f 1/1 2/2 3/3,
                // each followed by a space.
                if (useTextureCoords)
                    outstr.Append(triangles.Indices[i] + addOffset).Append("/").Append(triangles.Indices[i] + texAddOffset).Append(" ");
                else
                    outstr.Append(triangles.Indices[i] + addOffset).Append(" ");

                if (vertCount == 2) outstr.Append("\n");

                vertCount++;
                if (vertCount > 2) vertCount = 0;
            }
            return true;
        }

        //=======================================================================================
        public static bool GeometryToOBJ(GeometryBase geo, ref StringBuilder outstr, string groupName, string materialName, int addIndexOffset, int addTexIdxOffset)
        {
            // The cast follows the reported geometry type. Any type other than points, lines or
            // triangles throws a GraphicsException instead of returning false.
            switch (geo.GeometryType)
            {
                case PathObject.GeometryType.Points:    return PointSetToOBJ((PointSet)geo, ref outstr, groupName, materialName, addIndexOffset); 
                case PathObject.GeometryType.Lines:     return LineSetToOBJ((LineSet)geo, ref outstr, groupName, materialName, addIndexOffset); 
                case PathObject.GeometryType.Triangles: return TriangleSetToOBJ((TriangleSet)geo, ref outstr, groupName, materialName, addIndexOffset, addTexIdxOffset);
                default:
                    throw new GraphicsException("OBJUtils.GeometryToOBJ() with invalid geometry!");
            }
        }

        //=======================================================================================
        public static void CreateSimpleColorMaterial(ref StringBuilder outstr, string materialName, VertexColor materialDiffuseColor, double alpha)
        {
            // Writes one MTL material: black ambient and specular, the given diffuse colour with
            // three decimals, opacity d taken from alpha, and illumination model 2. The trailing
            // blank line separates it from the next newmtl.
            outstr.Append("newmtl ").Append(materialName).Append("\n");
            // Ns sets the specular exponent, which has no visible effect here because Ks is zero.
            outstr.Append("Ns 33.0").Append("\n");
            outstr.Append("Ka 0.0 0.0 0.0").Append("\n");
            outstr.Append("Kd ").Append(materialDiffuseColor.R.ToString("0.000", CultureInfo.InvariantCulture)).Append(" ").Append(materialDiffuseColor.G.ToString("0.000", CultureInfo.InvariantCulture)).Append(" ").Append(materialDiffuseColor.B.ToString("0.000", CultureInfo.InvariantCulture)).Append("\n");
            outstr.Append("Ks 0.0 0.0 0.0").Append("\n");
            // alpha becomes d, the MTL dissolve value, where 1 is opaque and 0 is fully
            // transparent.
            outstr.Append("d ").Append(alpha.ToString("0.000", CultureInfo.InvariantCulture)).Append("\n");
            outstr.Append("illum 2").Append("\n\n");
        }

        //=======================================================================================
        public static void CreateSimpleTextureMaterial(ref StringBuilder outstr, string materialName, string texturePath, double alpha)
        {
            outstr.Append("newmtl ").Append(materialName).Append("\n");
            outstr.Append("Ns 33.0").Append("\n");
            outstr.Append("Ka 0.0 0.0 0.0").Append("\n");
            // Diffuse colour is white because the map_Kd texture supplies the colour.
            outstr.Append("Kd 1.0 1.0 1.0").Append("\n");
            outstr.Append("Ks 0.0 0.0 0.0").Append("\n");
            // texturePath is written as given. Readers resolve map_Kd paths relative to the MTL
            // file, so a bare name like texture_0.png expects the image to sit beside it.
            outstr.Append("map_Kd ").Append(texturePath).Append("\n");
            outstr.Append("d ").Append(alpha.ToString("0.000", CultureInfo.InvariantCulture)).Append("\n");
            outstr.Append("illum 2").Append("\n\n");
        }
        #endregion
    }
}
