/*
 * Serializes geometry buffers and textures into JSON text fragments appended to a StringBuilder
 * that the caller supplies. Keys come from GetJSONFieldName. The small helpers format a single
 * vector, colour or texture coordinate, and the array writers wrap those values as a named flat
 * array at the current indent.String of the supplied Indent. No array writer appends a trailing
 * comma or line break, so the caller places the separators between fields. AllTexturesToJSON
 * builds a separate block that lists every texture of a TextureManager, each named after its
 * index.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

using WebAlvetor.ABCpdf11.Exporters;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal static class JSONUtils
    {
        /// <summary>
        /// JSON keys for file output
        /// </summary>
        public enum JSONDataField : byte { GeometryType=0, DisplayName, Shader, Material, MeshAttributes, MeshUniforms, Positions, Indices, Colors, ColorIndices, TextureCoords, DiffuseTexture, NormalMapCoords, NormalMap, Normals, NormalAttributes, NormalIndices, Tangents, Bitangents, Children };

        #region Public Interface

        #region Mini Utilities
        //=======================================================================================
        public static string GetJSONFieldName(JSONDataField fieldType)
        {
            // Every member of JSONDataField has a case below, so "INVALID" comes back only for a
            // value cast from a number outside the enum, such as (JSONDataField)200.
            string retStr = "INVALID";

            switch (fieldType)
            {
                case (JSONDataField.GeometryType):      retStr = "type"; break;
                case (JSONDataField.DisplayName):       retStr = "name"; break;
                case (JSONDataField.Shader):            retStr = "shader"; break;
                case (JSONDataField.Material):          retStr = "material"; break;
                // Several keys are shortened, for example MeshAttributes becomes meshAttr and
                // NormalAttributes becomes normalAttr, so the enum name cannot be used as the key
                // directly.
                case (JSONDataField.MeshAttributes):    retStr = "meshAttr"; break;
                case (JSONDataField.MeshUniforms):      retStr = "meshUni"; break;

                case (JSONDataField.Positions):         retStr = "positions"; break;
                case (JSONDataField.Indices):           retStr = "indices"; break;
                case (JSONDataField.Colors):            retStr = "colors"; break;
                case (JSONDataField.ColorIndices):      retStr = "colorIndices"; break;
                case (JSONDataField.TextureCoords):     retStr = "textureCoords"; break;
                case (JSONDataField.DiffuseTexture):    retStr = "diffuseTexture"; break;
                case (JSONDataField.NormalMapCoords):   retStr = "normalMapCoords"; break;
                case (JSONDataField.NormalMap):         retStr = "normalMap"; break;
                case (JSONDataField.Normals):           retStr = "normals"; break;
                case (JSONDataField.NormalAttributes):  retStr = "normalAttr"; break;
                case (JSONDataField.NormalIndices):     retStr = "normalIndices"; break;
                case (JSONDataField.Tangents):          retStr = "tangents"; break;
                case (JSONDataField.Bitangents):        retStr = "bitangents"; break;
                case (JSONDataField.Children):          retStr = "children"; break;
            }
            return retStr;
        }

        //=======================================================================================
        public static void VectorToJSON(Vector3D v, ref StringBuilder outstr)
        {
            // Whole numbers are written with no decimals and others are rounded to three places,
            // e.g. 2.0 gives "2" and 0.12345 gives "0.123". The format uses the invariant
            // culture, so the decimal separator is always a point.
            if (v.X % 1 == 0)
                outstr.Append(v.X.ToString(CultureInfo.InvariantCulture));
            else
                outstr.Append(v.X.ToString("0.000", CultureInfo.InvariantCulture));
            // Components are separated by commas with no spaces or brackets, so (1, 0.5, -2) is
            // written as 1,0.500,-2.
            outstr.Append(",");

            if (v.Y % 1 == 0)
                outstr.Append(v.Y.ToString(CultureInfo.InvariantCulture));
            else
                outstr.Append(v.Y.ToString("0.000", CultureInfo.InvariantCulture));
            outstr.Append(",");

            if (v.Z % 1 == 0)
                outstr.Append(v.Z.ToString(CultureInfo.InvariantCulture));
            else
                outstr.Append(v.Z.ToString("0.000", CultureInfo.InvariantCulture));
        }

        //=======================================================================================
        public static void VertexColorToJSON(VertexColor vc, ref StringBuilder outstr, bool skipAlpha = false)
        {
            // Channels are written in R,G,B order followed by A unless skipAlpha is set. They use
            // invariant formatting with no rounding, so each colour adds four numbers (or three)
            // to the flat array.
            outstr.Append(vc.R.ToString(CultureInfo.InvariantCulture)).Append(",").Append(vc.G.ToString(CultureInfo.InvariantCulture)).Append(",").Append(vc.B.ToString(CultureInfo.InvariantCulture));
            if (!skipAlpha) outstr.Append(",").Append(vc.A.ToString(CultureInfo.InvariantCulture));
        }

        //=======================================================================================
        public static void TextureCoordToJSON(TextureCoord tc, ref StringBuilder outstr)
        {
            // Writes U then V, comma separated in invariant formatting, so each coordinate adds
            // two numbers.
            outstr.Append(tc.U.ToString(CultureInfo.InvariantCulture)).Append(",").Append(tc.V.ToString(CultureInfo.InvariantCulture));
        }
        #endregion

        #region Main Functions
        //=======================================================================================
        public static void GetVectorArrayAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent, List<Vector3D> vectors, JSONDataField field)
        {
            // Writes the quoted key and the opening bracket at the current indent. The array is
            // flat, so a reader takes every three numbers as one vector: (1,2,3) and (0.5,0,0)
            // give [1,2,3,0.500,0,0].
            outstr.Append(indent.String).Append("\"").Append(GetJSONFieldName(field)).Append("\": [");

            for (int i = 0; i < vectors.Count; i++)
            {
                VectorToJSON(vectors[i], ref outstr);
                // A comma is written only between elements, so an empty list gives [] and a single
                // element has no trailing comma.
                if (i + 1 < vectors.Count)
                    outstr.Append(",");
            }
            // Only the closing bracket is written. No comma or line delimiter follows, so the
            // caller adds the separator before the next field.
            outstr.Append("]");
        }

        //=======================================================================================
        public static void GetPositionsAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent)
        {
            GetVectorArrayAsJSON(geo, ref outstr, ref indent, geo.Vertices, JSONDataField.Positions);
        }

        //=======================================================================================
        public static void GetIndicesAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent)
        {
            outstr.Append(indent.String).Append("\"").Append(GetJSONFieldName(JSONDataField.Indices)).Append("\": [");

            for (int i = 0; i < geo.Indices.Count; i++)
            {
                // Each index is written as a separate number with no grouping, so the list
                // 0,1,2,2,1,3 is emitted as [0,1,2,2,1,3].
                outstr.Append(geo.Indices[i]);
                if (i + 1 < geo.Indices.Count)
                    outstr.Append(",");
            }
            outstr.Append("]");
        }

        //=======================================================================================
        public static void GetNormalsAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent)
        {
            GetVectorArrayAsJSON(geo, ref outstr, ref indent, geo.Normals, JSONDataField.Normals);
        }

        //=======================================================================================
        public static void GetTangentsAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent)
        {
            GetVectorArrayAsJSON(geo, ref outstr, ref indent, geo.Tangents, JSONDataField.Tangents);
        }

        //=======================================================================================
        public static void GetBitangentsAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent)
        {
            GetVectorArrayAsJSON(geo, ref outstr, ref indent, geo.Bitangents, JSONDataField.Bitangents);
        }

        //=======================================================================================
        public static void GetColorsAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent)
        {
            outstr.Append(indent.String).Append("\"").Append(GetJSONFieldName(JSONDataField.Colors)).Append("\": [");

            // Colors may be null. The key is then still written with an empty array, so the colors
            // field is always present.
            if (geo.Colors != null)
            {
                for (int i = 0; i < geo.Colors.Count; i++)
                {
                    // Alpha is kept here, so each colour adds four numbers to the array.
                    VertexColorToJSON(geo.Colors[i], ref outstr);
                    if (i + 1 < geo.Colors.Count)
                        outstr.Append(",");
                }
            }
            outstr.Append("]");
        }

        //=======================================================================================
        public static void GetColorIndicesAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent)
        {
            outstr.Append(indent.String).Append("\"").Append(GetJSONFieldName(JSONDataField.ColorIndices)).Append("\": [");

            // A null ColorIndices list also produces an empty array instead of leaving out the
            // key.
            if (geo.ColorIndices != null)
            {
                for (int i = 0; i < geo.ColorIndices.Count; i++)
                {
                    outstr.Append(geo.ColorIndices[i]);
                    if (i + 1 < geo.ColorIndices.Count)
                        outstr.Append(",");
                }
            }
            outstr.Append("]");
        }

        //=======================================================================================
        public static void GetTextureCoordArrayAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent, List<TextureCoord> texCoords, JSONDataField field)
        {
            outstr.Append(indent.String).Append("\"").Append(GetJSONFieldName(field)).Append("\": [");

            // Shared by the texture-coordinate and normal-map-coordinate writers. A null list
            // gives an empty array under the given key, and each coordinate adds two numbers.
            if (texCoords != null)
            {
                for (int i = 0; i < texCoords.Count; i++)
                {
                    TextureCoordToJSON(texCoords[i], ref outstr);
                    if (i + 1 < texCoords.Count)
                        outstr.Append(",");
                }
            }
            outstr.Append("]");
        }

        //=======================================================================================
        public static void GetTexCoordsAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent)
        {
            GetTextureCoordArrayAsJSON(geo, ref outstr, ref indent, geo.TextureCoords, JSONDataField.TextureCoords);
        }

        //=======================================================================================
        public static void GetNormalMapCoordsAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent)
        {
            // Normal-map coordinates are a separate list from TextureCoords and get their own
            // normalMapCoords key.
            GetTextureCoordArrayAsJSON(geo, ref outstr, ref indent, geo.NormalMapCoords, JSONDataField.NormalMapCoords);
        }

        #endregion

        #region Textures
        //=======================================================================================
        public static void TextureToJSON(Texture texture, ref StringBuilder outstr, ref Indent indent, int texIdx, string lineDelimiter)
        {
            // Both checks run before any text is appended, so an invalid call leaves outstr
            // unchanged.
            if (texIdx < 0)
                throw new GraphicsException("JSONUtil.TextureAsJSON() with invalid texture index");
            if (texture == null)
                throw new GraphicsException("JSONUtil.TextureAsJSON() with invalid texture");

            // Opens the object through indent.OpenBlock and closes it with indent.CloseBlock,
            // writing the four fields between them at indent.String. The data field comes last and
            // is the only one with no trailing comma.
            outstr.Append(indent.OpenBlock(1, '{'));
                // The name is texture_ followed by texIdx, which matches the id written by
                // HTMLUtils and the file names TextureManager uses for the same index.
                outstr.Append(indent.String).Append("\"name\": \"texture_").Append(texIdx).Append("\",").Append(lineDelimiter);
                outstr.Append(indent.String).Append("\"width\": ").Append(texture.Width).Append(",").Append(lineDelimiter);
                outstr.Append(indent.String).Append("\"height\": ").Append(texture.Height).Append(",").Append(lineDelimiter);  
                // The texture content is embedded inline as the string returned by
                // GetAsBase64String(true), so the output grows with the size of each texture.
                outstr.Append(indent.String).Append("\"data\": \"").Append(texture.GetAsBase64String(true)).Append("\"").Append(lineDelimiter);
            outstr.Append(indent.CloseBlock(0, '}'));
        }

        //=======================================================================================
        public static void AllTexturesToJSON(TextureManager texMan, ref StringBuilder outstr, string lineDelimiter, int initialIndent)
        {
            // A new Indent is built from 4 and the line delimiter. initialIndent is applied only
            // when it is between 1 and 15, so 0, negative values or 16 and above leave the
            // starting indent unchanged.
            Indent indent = new Indent(4, lineDelimiter);
            if (initialIndent > 0 && initialIndent < 16)
                indent.More(initialIndent);

            // Output starts with a line delimiter, then an object that holds a single Textures key
            // whose value is an array.
            outstr.Append(lineDelimiter);
            outstr.Append(indent.OpenBlock(1, '{')).Append(indent.String).Append("\"Textures\":").Append(lineDelimiter);
            outstr.Append(indent.OpenBlock(1, '['));
            {
                if (texMan.NumTextures > 0)
                {
                    // num counts the textures written and always equals i, so texture N is named
                    // texture_N. Every entry after the first is preceded by a comma and a line
                    // delimiter.
                    int num = 0;

                    for (int i = 0; i < texMan.NumTextures; i++)
                    {
                        if (num > 0)
                            outstr.Append("," + lineDelimiter);

                        TextureToJSON(texMan[i], ref outstr, ref indent, num, lineDelimiter);
                        num++;
                    }
                }
            }
            // With no textures, the array is only the opening and closing brackets around this
            // delimiter.
            outstr.Append(lineDelimiter);
            // The array is closed before the object, the reverse of the order they were opened,
            // which keeps the brackets balanced.
            outstr.Append(indent.CloseBlock(1, ']'));
            outstr.Append(indent.CloseBlock(1, '}'));
        }

        #endregion

        #endregion

    }
}
