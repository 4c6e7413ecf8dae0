/*
 * Stores meshes as parallel lists of vertices, indices, normals, tangents, colors and texture
 * coordinates; each subclass fixes the geometry kind in its constructor. Callers fill vertices and
 * indices first, because AddUniformColor sizes its color indices from Indices and TriangleSet's
 * generators read triangles from them. TriangleSet derives normals, and optionally tangents and
 * bitangents, from each run of three indices. The generators never overwrite data that is already
 * present.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Media;
using WebAlvetor.ABCpdf11.Exporters;
using WebAlvetor.ABCpdf11.Internal;

namespace WebAlvetor.ABCpdf11.Internal
{
    /// <summary>
    /// A generic mesh composed of triangles or lines is the base class for all other mesh types. A GeometryBase contains vertices,
    /// a triangle/line index list, optional vertex normals and per-vertex color.
    /// </summary>
    internal abstract class GeometryBase
    {
        /// <summary>
        /// All lists start empty, so every Has* property is false at first. NormalAttr and
        /// TangentAttr default to PerMesh, and Name stays null until SetName is called.
        /// </summary>
        protected GeometryBase()
        {
            Vertices = new List<Vector3D>();
            Indices = new List<int>();
            Normals = new List<Vector3D>();
            NormalAttr = NormalAttributes.PerMesh;
            Tangents = new List<Vector3D>();
            Bitangents = new List<Vector3D>();
            TangentAttr = NormalAttributes.PerMesh;
            TangentIndices = new List<int>();
            BitangentIndices = new List<int>();
            Colors = new List<VertexColor>();
            ColorIndices = new List<int>();
            TextureCoords = new List<TextureCoord>();
            NormalMapCoords = new List<TextureCoord>();
        }

        /// <summary>
        /// Only Points, Lines and Triangles are mapped; any other value yields "INVALID".
        /// </summary>
        public static string GetGeometryTypeString(PathObject.GeometryType geoType)
        {
            string r = "INVALID";
            switch (geoType)
            {
                case PathObject.GeometryType.Points:
                    r = "PointSet";
                    break;
                case PathObject.GeometryType.Lines:
                    r = "LineSet";
                    break;
                case PathObject.GeometryType.Triangles:
                    r = "TriangleSet";
                    break;
            }
            return r;
        }

        public void SetName(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Both lists are appended as given, with no offset added to the indices. If the mesh
        /// already has 3 vertices and a second batch arrives with index 0, that index still refers
        /// to the first of the old vertices, not the first new one.
        /// </summary>
        public void AddVerticesAndIndices(List<Vector3D> vertices, List<int> indices)
        {
            Vertices.AddRange(vertices);
            Indices.AddRange(indices);
        }

        /// <summary>
        /// The normal is appended after any existing normals, and NormalAttr is forced back to
        /// PerMesh even if an earlier call set PerVertex.
        /// </summary>
        public void AddUniformNormal(Vector3D n)
        {
            Normals.Add(n);
            NormalAttr = NormalAttributes.PerMesh;
        }

        /// <summary>
        /// normAttr replaces NormalAttr for the whole list, including normals added before this
        /// call.
        /// </summary>
        public void AddNormals(List<Vector3D> normals, NormalAttributes normAttr)
        {
            Normals.AddRange(normals);
            NormalAttr = normAttr;
        }

        /// <summary>
        /// None of the tangent methods change TangentAttr, and none of them fill TangentIndices or
        /// BitangentIndices.
        /// </summary>
        public void AddUniformTangents(Vector3D tangent, Vector3D bitangent)
        {
            Tangents.Add(tangent);
            Bitangents.Add(bitangent);
        }

        public void AddTangents(List<Vector3D> tangents, List<Vector3D> bitangents)
        {
            Tangents.AddRange(tangents);
            Bitangents.AddRange(bitangents);
        }

        /// <summary>
        /// Adds one color index per entry in Indices, each pointing at the new color. For example,
        /// with 6 indices and 1 existing color, the new color gets index 1 and six 1s are appended.
        /// If Indices is still empty, no color indices are created, so call this after
        /// AddVerticesAndIndices.
        /// </summary>
        public void AddUniformColor(VertexColor c, bool generateIndices = true)
        {
            Colors.Add(c);
            if (generateIndices)
            {
                int idx = Colors.Count - 1;
                for (int i = 0; i < Indices.Count; ++i)
                {
                    ColorIndices.Add(idx);
                }
            }
        }

        /// <summary>
        /// As with vertices, the color indices are appended without an offset into the existing
        /// Colors list.
        /// </summary>
        public void AddVertexColors(List<VertexColor> colors, List<int> colorIndices)
        {
            Colors.AddRange(colors);
            ColorIndices.AddRange(colorIndices);
        }

        public void AddTextureCoords(List<TextureCoord> coords)
        {
            TextureCoords.AddRange(coords);
        }

        public void AddNormalMapCoords(List<TextureCoord> coords)
        {
            NormalMapCoords.AddRange(coords);
        }

        /// <summary>
        /// The base version does nothing, so calling it on PointSet or LineSet leaves the mesh
        /// unchanged.
        /// </summary>
        public virtual void GenerateNormals(NormalAttributes normAttr)
        {
        }

        public virtual void GenerateNormalsAndTangents(NormalAttributes normAttr, bool simpleTangents)
        {
        }

        /// <summary>
        /// Only the subclass constructors assign this.
        /// </summary>
        public PathObject.GeometryType GeometryType
        {
            get;
            protected set;
        }

        public string Name { get; private set; }

        public List<Vector3D> Vertices { get; private set; }
        public List<int> Indices { get; private set; }
        public List<Vector3D> Normals { get; private set; } 
        public NormalAttributes NormalAttr { get; private set; }
        public List<Vector3D> Tangents { get; private set; }
        public List<Vector3D> Bitangents { get; private set; }
        public NormalAttributes TangentAttr { get; private set; }
        public List<int> TangentIndices { get; private set; }
        public List<int> BitangentIndices { get; private set; }
        public enum NormalAttributes
        {
            PerVertex,
            PerMesh
        }

        public List<VertexColor> Colors { get; private set; }
        public List<int> ColorIndices { get; private set; }
        public List<TextureCoord> TextureCoords { get; private set; }
        public List<TextureCoord> NormalMapCoords { get; private set; }

        public bool HasNormals { get { return Normals.Count > 0; } }
        public bool HasTangents { get { return Tangents.Count > 0; } }
        public bool HasBitangents { get { return Bitangents.Count > 0; } }
        public bool HasColors { get { return Colors.Count > 0; } }
        public bool HasTextureCoords { get { return TextureCoords != null && TextureCoords.Count > 0; } }
        public bool HasNormalMapCoords { get { return NormalMapCoords != null && NormalMapCoords.Count > 0; } }
    }

    // Not much to do for individual PointSets and LineSets, but a lot to do for TriangleSets
    internal sealed class PointSet : GeometryBase
    {
        public PointSet()
        {
            GeometryType = PathObject.GeometryType.Points;
        }
    }

    internal sealed class LineSet : GeometryBase
    {
        public LineSet()
        {
            GeometryType = PathObject.GeometryType.Lines;
        }
    }

    internal sealed class TriangleSet : GeometryBase
    {
        public TriangleSet()
        {
            GeometryType = PathObject.GeometryType.Triangles;
        }

        /// <summary>
        /// The method returns silently if the mesh has no vertices, has no indices, or has an index
        /// count that is not a multiple of three. It also returns if any normal already exists, so
        /// it never overwrites or mixes with supplied normals.
        /// </summary>
        public override void GenerateNormals(NormalAttributes normAttr)
        {
            if (Vertices.Count == 0 || Indices.Count == 0 ||
                Indices.Count % 3 != 0)
                return;
            if (Normals.Count > 0)
                return;

            // If we want to generate per-mesh normals, we can do it fairly easily
            if (normAttr == NormalAttributes.PerMesh)
            {
                // In PerMesh mode, the first triangle's face normal stands for the whole mesh. An
                // index outside Vertices makes the list indexer throw.
                Vector3D normal = MakeNormal(
                    Vertices[Indices[0]], Vertices[Indices[1]], Vertices[Indices[2]]);

                AddUniformNormal(normal);
            }
            else
            {
                // With per-vertex normals, we have to do a little more analysis
                Vector3D normal;
                // The list is pre-sized with zero vectors, so a vertex that no triangle references
                // keeps (0,0,0) as its normal.
                List<Vector3D> normalsList = new List<Vector3D>(new Vector3D[Vertices.Count]);
                       
                // Generate normals on a per-triangle basis then assign them to the
                // vertices of that triangle.
                for (int index = 0; index < Indices.Count; index += 3)
                {
                    normal = MakeNormal(
                        Vertices[Indices[index]], Vertices[Indices[index + 1]], Vertices[Indices[index + 2]]);
                    // There is no averaging here. A vertex shared by several triangles ends with
                    // the normal of the last triangle listed. For example, vertex 2 in triangles
                    // (0,1,2) and then (2,3,4) gets the second triangle's normal.
                    normalsList[Indices[index]] =
                        normalsList[Indices[index + 1]] = 
                        normalsList[Indices[index + 2]] = normal;
                }

                // Add the normals to the mesh
                AddNormals(normalsList, normAttr);
            }
        }

        /// <summary>
        /// The preconditions match GenerateNormals, but the method also returns if any normal,
        /// tangent or bitangent already exists.
        /// </summary>
        public override void GenerateNormalsAndTangents(NormalAttributes normAttr, bool simpleTangents)
        {
            if (Vertices.Count == 0 || Indices.Count == 0 ||
                Indices.Count % 3 != 0)
                return;
            if (Normals.Count > 0 || Tangents.Count > 0 || Bitangents.Count > 0)
                return;

            // If we want to generate per-mesh normals, we can do it fairly easily
            if (normAttr == NormalAttributes.PerMesh)
            {
                Vector3D normal, tangent, bitangent;

                // As in GenerateNormals, only the first triangle is used for the whole mesh.
                MakeNormalAndTangents(
                    Vertices[Indices[0]], Vertices[Indices[1]], Vertices[Indices[2]],
                    out normal, out tangent, out bitangent, simpleTangents);

                AddUniformNormal(normal);
                AddUniformTangents(tangent, bitangent);
            }
            else
            {
                // With per-vertex normals, we have to do a little more analysis
                Vector3D normal, tangent, bitangent;
                // All three lists have one zero-filled slot per vertex, so they stay index-aligned
                // with Vertices.
                List<Vector3D> normalsList = new List<Vector3D>(new Vector3D[Vertices.Count]);
                List<Vector3D> tangentsList = new List<Vector3D>(new Vector3D[Vertices.Count]);
                List<Vector3D> bitangentsList = new List<Vector3D>(new Vector3D[Vertices.Count]);

                // Generate normals on a per-triangle basis then assign them to the
                // vertices of that triangle.
                for (int index = 0; index < Indices.Count; index += 3)
                {
                    MakeNormalAndTangents(
                        Vertices[Indices[index]], Vertices[Indices[index + 1]], Vertices[Indices[index + 2]],
                        out normal, out tangent, out bitangent, simpleTangents);

                    normalsList[Indices[index]] =
                        normalsList[Indices[index + 1]] =
                        normalsList[Indices[index + 2]] = normal;
                    tangentsList[Indices[index]] =
                        tangentsList[Indices[index + 1]] =
                        tangentsList[Indices[index + 2]] = tangent;
                    bitangentsList[Indices[index]] =
                        bitangentsList[Indices[index + 1]] =
                        bitangentsList[Indices[index + 2]] = bitangent;
                }

                // Add the normals to the mesh
                AddNormals(normalsList, normAttr);
                // TangentAttr is left unchanged, even when normAttr is PerVertex.
                AddTangents(tangentsList, bitangentsList);
            }
        }

        /// <summary>
        /// The normal follows the right-hand rule on the winding p0→p1→p2. For example, p0=(0,0,0),
        /// p1=(1,0,0), p2=(0,1,0) gives edges (1,0,0) and (0,1,0), whose cross product is (0,0,1).
        /// For a degenerate triangle the cross product is zero, and normalizing it does not produce
        /// a unit vector.
        /// </summary>
        private Vector3D MakeNormal(Vector3D p0, Vector3D p1, Vector3D p2)
        {
            Vector3D v0 = p1 - p0;
            Vector3D v1 = p2 - p0;

            // Cross product of 2 edges gives us our normal.
            Vector3D normal = Vector3D.Cross(v0, v1);

            // Normalize it so that it's a direction, not a position in space.
            normal.Normalize();

            return normal;
        }

        /// <summary>
        /// A simple tangent is the fixed x axis and need not be perpendicular to the normal;
        /// otherwise the tangent is the direction of edge p0→p1. The bitangent is normal × tangent,
        /// normalized. For example, normal (0,0,1) and tangent (1,0,0) give bitangent (0,1,0). If a
        /// simple tangent is parallel to the normal, that cross product is zero.
        /// </summary>
        private void MakeNormalAndTangents(
            Vector3D p0, Vector3D p1, 
            Vector3D p2, out Vector3D normal, 
            out Vector3D tangent, out Vector3D bitangent, 
            bool simpleTangents = false)
        {
            normal = MakeNormal(p0, p1, p2);
            if (simpleTangents)
            {
                tangent = new Vector3D(1, 0, 0);
            }
            else
            {
                tangent = p1 - p0;
                tangent.Normalize();
            }
            bitangent = Vector3D.Cross(normal, tangent);
            bitangent.Normalize();
        }
    }
}
