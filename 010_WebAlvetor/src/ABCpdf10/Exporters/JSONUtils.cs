/*
 * Serialises mesh geometry and textures into JSON text appended to a StringBuilder. GeometryToJSON
 * writes one object with type, shader, mesh attributes, flat position and index arrays, and, when
 * present, colour and texture-coordinate arrays plus a texture reference. The private Get…AsJSON
 * helpers each emit one named array at the current indent. AllTexturesToJSON writes a separate
 * object listing every texture by name, size and PNG data, and the shared name texture_N links a
 * geometry's reference to that entry.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace WebAlvetor.ABCpdf10.Exporters
{
	//
	// JSONUtils (internal)
	//
	internal static class JSONUtils
	{
		public enum		EJSONDataField : byte
		{
			GeometryType	= 0,
			Shader			= 1,
			MeshAttributes	= 2,
			Positions		= 3,
			Indices			= 4,
			Colors			= 5,
			ColorIndices	= 6,
			TexturesCoords	= 7,
			Textures		= 8
		};
		
		/// <summary>
		/// A value outside the enum falls through to "INVALID".
		/// </summary>
		public static string GetJSONFieldName(EJSONDataField fieldType)
		{
			string retField = "INVALID";
			switch (fieldType)
			{
				case EJSONDataField.GeometryType: retField = "type";			break;
				case EJSONDataField.Shader: retField = "shader";				break;
				case EJSONDataField.MeshAttributes: retField = "meshAttr";		break;
				case EJSONDataField.Positions: retField = "positions";			break;
				case EJSONDataField.Indices: retField = "indices";				break;
				case EJSONDataField.Colors: retField = "colors";				break;
				case EJSONDataField.ColorIndices: retField = "colorIndices";	break;
				case EJSONDataField.TexturesCoords: retField = "textureCoords";	break;
				case EJSONDataField.Textures: retField = "textures";			break;
			}
			return retField;
		}

		private static void VertexToJSON(Vertex v, ref StringBuilder outstr)
		{
			// Whole numbers print without decimals and others with exactly three, both
			// culture-invariant so the decimal point is a dot: (3, 2.5, -1) becomes 3,2.500,-1.
			if (v.X % 1.0 == 0) outstr.Append(v.X.ToString(CultureInfo.InvariantCulture)); else outstr.Append(v.X.ToString("0.000", CultureInfo.InvariantCulture));
			outstr.Append(",");
			if (v.Y % 1.0 == 0) outstr.Append(v.Y.ToString(CultureInfo.InvariantCulture)); else outstr.Append(v.Y.ToString("0.000", CultureInfo.InvariantCulture));
			outstr.Append(",");
			if (v.Z % 1.0 == 0) outstr.Append(v.Z.ToString(CultureInfo.InvariantCulture)); else outstr.Append(v.Z.ToString("0.000", CultureInfo.InvariantCulture));
		}

		private static void VertexColorToJSON(VertexColor vc, ref StringBuilder outstr)
		{
			// Four comma-separated components in R,G,B,A order with no grouping, so the colours
			// array must be read four values at a time.
			outstr.Append(vc.R.ToString(CultureInfo.InvariantCulture)).Append(",").Append(vc.G.ToString(CultureInfo.InvariantCulture)).Append(",").Append(vc.B.ToString(CultureInfo.InvariantCulture)).Append(",").Append(vc.A.ToString(CultureInfo.InvariantCulture));
		}

		private static void TextureCoordToJSON(TextureCoord tc, ref StringBuilder outstr)
		{
			outstr.Append(tc.U.ToString(CultureInfo.InvariantCulture)).Append(",").Append(tc.V.ToString(CultureInfo.InvariantCulture));
		}

		private static void GetPositionsAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent)
		{
			// One flat array of three numbers per vertex. The comma check also separates one
			// vertex's Z from the next vertex's X, so two vertices give six numbers and no
			// trailing comma.
			outstr.Append(indent.String).Append("\"").Append(GetJSONFieldName(EJSONDataField.Positions)).Append("\": [");
			for (int i = 0; i < geo.NumVertices; i++)
			{
				VertexToJSON(geo.Vertices[i], ref outstr);
				if (i + 1 < geo.NumVertices) outstr.Append(",");
			}
			outstr.Append("]");
		}

		private static void GetIndicesAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent)
		{
			outstr.Append(indent.String).Append("\"").Append(GetJSONFieldName(EJSONDataField.Indices)).Append("\": [");
			for (int i = 0; i < geo.NumIndices; i++)
			{
				outstr.Append(geo.Indices[i]);
				if (i + 1 < geo.NumIndices) outstr.Append(",");
			}
			outstr.Append("]");
		}

		private static void GetColorsAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent)
		{
			outstr.Append(indent.String).Append("\"").Append(GetJSONFieldName(EJSONDataField.Colors)).Append("\": [");
			// A null Colors list still yields an empty array, so the key is always present.
			if (geo.Colors != null)
			{
				for (int i= 0; i < geo.NumColors; i++)
				{
					VertexColorToJSON(geo.Colors[i], ref outstr);
					if (i + 1 < geo.NumColors) outstr.Append(",");
				}
			}
			outstr.Append("]");
		}

		private static void GetColorIndicesAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent)
		{
			outstr.Append(indent.String).Append("\"").Append(GetJSONFieldName(EJSONDataField.ColorIndices)).Append("\": [");
			if (geo.ColorIndices != null)
			{
				for (int i = 0; i < geo.NumColorIndices; i++)
				{
					outstr.Append(geo.ColorIndices[i]);
					if (i + 1 < geo.NumColorIndices) outstr.Append(",");
				}
			}
			outstr.Append("]");
		}

		private static void GetTexCoordsAsJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent)
		{
			outstr.Append(indent.String).Append("\"").Append(GetJSONFieldName(EJSONDataField.TexturesCoords)).Append("\": [");
			if (geo.TextureCoords != null)
			{
				for (int i= 0; i < geo.NumTextureCoords; i++)
				{
					TextureCoordToJSON(geo.TextureCoords[i], ref outstr);
					if (i + 1 < geo.NumTextureCoords) outstr.Append(",");
				}
			}
			outstr.Append("]");
		}

		public static void GeometryToJSON(GeometryBase geo, ref StringBuilder outstr, ref Indent indent, string shaderName, int meshAttributes, int textureIndex, string lineDelimiter)
		{
			outstr.Append(indent.OpenBlock(1, '{'));

			outstr.Append(indent.String).Append("\"").Append(GetJSONFieldName(EJSONDataField.GeometryType)).Append("\": \"").Append(GeometryBase.GetGeometryTypeString(geo.GeometryType)).Append("\",").Append(lineDelimiter);
			outstr.Append(indent.String).Append("\"").Append(GetJSONFieldName(EJSONDataField.Shader)).Append("\": \"").Append(shaderName).Append("\",").Append(lineDelimiter);
			outstr.Append(indent.String).Append("\"").Append(GetJSONFieldName(EJSONDataField.MeshAttributes)).Append("\": ").Append(meshAttributes).Append(",").Append(lineDelimiter);

			GetPositionsAsJSON(geo, ref outstr, ref indent);
			outstr.Append(",").Append(lineDelimiter);
			GetIndicesAsJSON(geo, ref outstr, ref indent);

			// A comma goes before a field only when another follows. Without colours or textures,
			// indices ends the object. With colours only, colorIndices ends it. With textures, the
			// textures array always comes last, so the output has no trailing commas.
			if (geo.HasColors || geo.HasTextures) outstr.Append(",").Append(lineDelimiter); else outstr.Append(lineDelimiter);

			if (geo.HasColors)
			{
				GetColorsAsJSON(geo, ref outstr, ref indent);
				outstr.Append(",").Append(lineDelimiter);

				GetColorIndicesAsJSON(geo, ref outstr, ref indent);
				if (geo.HasTextures) outstr.Append(",").Append(lineDelimiter); else outstr.Append(lineDelimiter);
			}

			if (geo.HasTextures)
			{
				GetTexCoordsAsJSON(geo, ref outstr, ref indent);
				outstr.Append(",").Append(lineDelimiter);

				// The reference matches the name TextureToJSON writes when textureIndex equals the
				// texture's TextureManager index.
				outstr.Append(indent.String).Append("\"").Append(GetJSONFieldName(EJSONDataField.Textures)).Append("\": [").Append("\"texture_").Append(textureIndex).Append("\"").Append("]").Append(lineDelimiter);
			}

			outstr.Append(indent.CloseBlock(1, '}'));
		}

		public static void TextureToJSON(Texture texture, ref StringBuilder outstr, ref Indent indent, uint texIdx, string lineDelimiter)
		{
			// A null texture throws before anything is appended, leaving the builder unchanged.
			if (texture == null) throw new GraphicsException("JSONUtil.TextureAsJSON() with invalid texture");
			outstr.Append(indent.OpenBlock(1, '{'));
			outstr.Append(indent.String).Append("\"name\": \"texture_").Append(texIdx).Append("\",").Append(lineDelimiter);
			outstr.Append(indent.String).Append("\"width\": ").Append(texture.Width).Append(",").Append(lineDelimiter);
			outstr.Append(indent.String).Append("\"height\": ").Append(texture.Height).Append(",").Append(lineDelimiter);
			outstr.Append(indent.String).Append("\"data\": \"").Append(texture.GetAsBase64String(true, Texture.EImageType.PNG)).Append("\"").Append(lineDelimiter);
			outstr.Append(indent.CloseBlock(1, '}'));
		}

		public static void AllTexturesToJSON(TextureManager texMan, ref StringBuilder outstr, string lineDelimiter, ushort initialIndent)
		{
			Indent indent = new Indent(4, lineDelimiter);
			// Extra indentation applies only for values 1 to 15; 0 or 16 and above keep the base
			// indent.
			if (initialIndent > 0 && initialIndent < 16) indent.More(initialIndent);
			outstr.Append(lineDelimiter).Append(indent.OpenBlock(1, '{')).Append(indent.String).Append("\"Textures\":").Append(lineDelimiter).Append(indent.OpenBlock(1, '['));

			if (texMan.NumTextures > 0)
			{
				uint tidx = 0;
				for (int i = 0; i < texMan.NumTextures; ++i)
				{
					// tidx runs alongside i, so each name texture_N uses the TextureManager index,
					// and a comma precedes every entry except the first.
					if (tidx > 0) outstr.Append("," + lineDelimiter);
					TextureToJSON(texMan[i], ref outstr, ref indent, tidx, lineDelimiter);
					++tidx;
				}
			}

			outstr.Append(indent.CloseBlock(1, ']'));
			outstr.Append(indent.CloseBlock(1, '}'));
		}
	}

} // namespace
