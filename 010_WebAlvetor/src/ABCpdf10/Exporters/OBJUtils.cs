/*
 * Writes geometry as Wavefront OBJ text. Each set emits its vertices as v lines, then a named
 * group of p, l or f elements whose indices are shifted to OBJ's 1-based numbering plus a
 * caller-supplied offset. GeometryToOBJ dispatches on geometry type, and CreateSimpleColorMaterial
 * writes a one-colour MTL material.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace WebAlvetor.ABCpdf10.Exporters
{
	//
	// OBJUtils (internal)
	//
	internal sealed class OBJUtils
	{
		public static void	VertexToOBJ(Vertex v, ref StringBuilder outstr)
		{
			// Coordinates use three decimals with a dot, whatever the current culture.
			outstr.Append("v ").Append(v.X.ToString("0.000", CultureInfo.InvariantCulture)).Append(" ").Append(v.Y.ToString("0.000", CultureInfo.InvariantCulture)).Append(" ").Append(v.Z.ToString("0.000", CultureInfo.InvariantCulture));
		}

		public static bool PointSetToOBJ(PointSet points, ref StringBuilder outstr, string groupName, int addIndexOffset)
		{
			// An empty vertex or index list writes nothing and returns false.
			if (points.Vertices.Count == 0 || points.Indices.Count == 0) return false;

			outstr.Append("# vertices ").Append(points.Vertices.Count).Append("\n");
			int i;
			for (i = 0; i < points.Vertices.Count; ++i)
			{
				VertexToOBJ(points.Vertices[i], ref outstr);
				outstr.Append("\n");
			}

			// OBJ counts vertices from 1 across the file, so index 0 becomes 1 + addIndexOffset;
			// passing 8 after eight earlier vertices maps index 0 to 9.
			int startIndexOffset = 1 + addIndexOffset;
			outstr.Append("\n# points\n").Append("g ").Append(groupName).Append("\n");
			for (i = 0; i < points.Indices.Count; ++i)
				outstr.Append("p ").Append(points.Indices[i] + startIndexOffset).Append("\n");

			return true;
		}

		public static bool LineSetToOBJ(LineSet lines, ref StringBuilder outstr, string groupName, int addIndexOffset)
		{
			if (lines.Vertices.Count == 0 || lines.Indices.Count == 0) return false;

			outstr.Append("# vertices ").Append(lines.Vertices.Count).Append("\n");
			int i;
			for (i = 0; i < lines.Vertices.Count; ++i)
			{
				VertexToOBJ(lines.Vertices[i], ref outstr);
				outstr.Append("\n");
			}

			int startIndexOffset = 1 + addIndexOffset;
			outstr.Append("\n# lines\n").Append("g ").Append(groupName).Append("\n");
			// Indices are read in pairs, one l element per segment: [0,1,1,2] at offset 0 gives l
			// 1 2 and l 2 3.
			for (i = 0; i < lines.Indices.Count; i += 2)
				outstr.Append("l ").Append(lines.Indices[i] + startIndexOffset).Append(" ").Append(lines.Indices[i + 1] + startIndexOffset).Append("\n");

			return true;
		}

		public static bool TriangleSetToOBJ(TriangleSet triangles, ref StringBuilder outstr, string groupName, int addIndexOffset)
		{
			if (triangles.Vertices.Count == 0 || triangles.Indices.Count == 0) return false;

			outstr.Append("# vertices ").Append(triangles.Vertices.Count).Append("\n");
			int i;
			for (i = 0; i < triangles.Vertices.Count; ++i)
			{
				VertexToOBJ(triangles.Vertices[i], ref outstr);
				outstr.Append("\n");
			}

			int startIndexOffset = 1 + addIndexOffset;
			outstr.Append("\n# faces\n").Append("g ").Append(groupName).Append("\n");

			// ti cycles 0,1,2 to open an f line at each triangle's first index and end it after
			// the third. [0,1,2,2,1,3] at offset 0 gives f 1 2 3 and f 3 2 4, each with a trailing
			// space.
			int ti = 0;
			for (i = 0; i < triangles.Indices.Count; ++i)
			{
				if (ti == 0) outstr.Append("f ");
				outstr.Append(triangles.Indices[i] + startIndexOffset).Append(" ");
				if (ti == 2) outstr.Append("\n");
				++ti;
				if (ti > 2) ti = 0;
			}

			return true;
		}

		public static bool GeometryToOBJ(GeometryBase geo, ref StringBuilder outstr, string groupName, int addIndexOffset)
		{
			switch (geo.GeometryType)
			{
				case GeometryInfo.EGeometryType.POINTS: return PointSetToOBJ((PointSet)geo, ref outstr, groupName, addIndexOffset);
				case GeometryInfo.EGeometryType.LINES: return LineSetToOBJ((LineSet)geo, ref outstr, groupName, addIndexOffset);
				case GeometryInfo.EGeometryType.TRIANGLES: return TriangleSetToOBJ((TriangleSet)geo, ref outstr, groupName, addIndexOffset);
			}
			// Any other geometry type throws rather than returning false.
			throw new GraphicsException("OBJUtils.GeometryToOBJ() with invalid geometry!");
		}

		public static void CreateSimpleColorMaterial(ref StringBuilder outstr, string materialName, VertexColor materialDiffuseColor)
		{
			// Only the RGB diffuse colour varies and alpha is ignored. The other MTL settings are
			// fixed, including d 1 for full opacity and illum 2 for highlighted shading.
			outstr.Append("#Material library\n")
				  .Append("\n")
				  .Append("newmtl ").Append(materialName).Append("\n")
				  .Append("Ns 33.0\n")
				  .Append("Ka 0.0 0.0 0.0\n")
				  .Append("Kd ").Append(materialDiffuseColor.R.ToString("0.000", CultureInfo.InvariantCulture)).Append(" ")
				  .Append(materialDiffuseColor.G.ToString("0.000", CultureInfo.InvariantCulture)).Append(" ")
				  .Append(materialDiffuseColor.B.ToString("0.000", CultureInfo.InvariantCulture)).Append("\n")
				  .Append("Ks 0.1 0.1 0.1\n")
				  .Append("d 1\n")
				  .Append("illum 2\n");
		}
	}

} // namespace
