/*
 * Generates GLSL vertex and fragment source for a lit textured mesh, where the base colour is
 * sampled from a diffuse texture at an interpolated texture coordinate. Source is appended to a
 * caller-supplied StringBuilder with indentation from Indent. The UseNormalMaps creation flag
 * selects, consistently, the mesh attributes and uniforms given to the base constructor, the
 * varyings shared by both stages, and whether fragment normals come from a normal map through a
 * tangent-space matrix or from the interpolated vertex normal. Lighting uses the inherited Blinn
 * function and is skipped, leaving the raw texel, when the first light flag is not 1.
 */
using System;
using System.Text;

namespace WebAlvetor.ABCpdf11.Internal.WebGL
{
	/// <summary>
	/// Texture shader with lighting information.
	/// </summary>
	internal sealed class TriangleSetShader_Texture_Light : TriangleSetShader_WithLight
	{
		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="WebAlvetor.ABCpdf11.Internal.WebGL.TriangleSetShader_Texture_Light">TriangleSetShader_Texture_Light</see>
		/// class.
		/// </summary>
		/// <param name="flags">
		/// Additional options to modify the behaviour of the shader.
		/// </param>
		public TriangleSetShader_Texture_Light( ShaderCreationFlags flags )
			: base( ShaderType.TriangleSet_Texture_Light, GetMeshAttributesBasedOnFlags( flags ), GetMeshUniformsBasedOnFlags( flags ), flags )
		{
		}



		/// <summary>
		/// Writes the vertex shader. The texture coordinate is forwarded unchanged, and positions,
		/// normals and light direction are moved into camera space. Varying declarations must stay
		/// identical to those in GetFragmentShader, since the two stages are linked by varying name
		/// and type.
		/// </summary>
		public override void GetVertexShader( ref StringBuilder outstr, ref Indent indent )
		{
			WriteMediumPrecision( ref outstr, ref indent, true, true );
			WriteLightSourceStruct( ref outstr, ref indent );
			// Uses the same flag test as the static helpers, so the shader reads exactly the
			// attributes the constructor requested from the mesh.
			bool hasNormalMap = ( (this.CreationFlags & ShaderCreationFlags.UseNormalMaps) != 0 );
			WriteUsedAttributes( ref outstr, ref indent );
			WriteGeneralUniforms( ref outstr, ref indent, true, true, true, true, false, true, false );

			// texCoord takes the place of a colour varying; sampling is deferred to the fragment
			// shader so the texture is read at the interpolated coordinate per pixel.
			outstr.Append( indent.String )
				.Append( "varying vec2 texCoord;" ).Append( indent.LineDelimiter )
				.Append( indent.String )
				.Append( "varying vec3 fragPosCamSpace;" ).Append( indent.LineDelimiter )
				.Append( indent.String )
				.Append( "varying vec3 lightDirCamSpace;" ).Append( indent.LineDelimiter );

			if( hasNormalMap == true )
			{
				outstr.Append( indent.String )
					.Append( "varying vec2 normalMapCoord;" ).Append( indent.LineDelimiter )
					.Append( indent.String ).Append( "varying mat3 tbn;" ).Append( indent.LineDelimiter )
					.Append( indent.LineDelimiter );
			}
			else
			{
				outstr.Append( indent.String )
					.Append( "varying vec3 normalCamSpace;" ).Append( indent.LineDelimiter )
					.Append( indent.LineDelimiter );
			}

			outstr.Append( indent.String )
				.Append( "void main(void)" ).Append( indent.LineDelimiter )
				.Append( indent.OpenBlock( 1, '{' ) )
				.Append( indent.String )
				.Append( "texCoord = " ).Append( JS_ATTRIBUTE_VERTEX_TEXCOORD ).Append( ";" ).Append( indent.LineDelimiter );

			if( hasNormalMap == true )
			{
				outstr.Append( indent.String )
					.Append( "normalMapCoord = " ).Append( JS_ATTRIBUTE_VERTEX_NORMALMAPCOORD ).Append( ";" ).Append( indent.LineDelimiter );
			}

			// The camera-space position is kept for gl_Position. Only the 3x3 part of the view
			// matrix is applied to the light's position field, so translation is ignored and the
			// value acts as a direction.
			outstr.Append( indent.LineDelimiter )
				.Append( indent.String )
				.Append( "fragPosCamSpace = vec3(" ).Append( JS_UNIFORM_VIEW_MATRIX ).Append( " * " ).Append( JS_UNIFORM_MODEL_MATRIX ).Append( " * vec4(" ).Append( JS_ATTRIBUTE_VERTEX_POSITION ).Append( ", 1.0));" ).Append( indent.LineDelimiter ).Append( indent.LineDelimiter )
				.Append( indent.String )
				.Append( "lightDirCamSpace = normalize(mat3(" ).Append( JS_UNIFORM_VIEW_MATRIX ).Append( ") * " ).Append( JS_UNIFORM_LIGHT_INSTANCE ).Append( "." ).Append( JS_UNIFORM_LIGHT_POSITION ).Append( ");" ).Append( indent.LineDelimiter ).Append( indent.LineDelimiter );

			if( hasNormalMap == true )
			{
				// In this mode normalCamSpace is a local; the tbn matrix built from tangent,
				// bitangent and normal columns is what reaches the fragment shader, where tbn * v
				// converts tangent-space normals to camera space.
				outstr.Append( indent.String )
					.Append( "vec3 normalCamSpace = normalize(mat3(" ).Append( JS_UNIFORM_VIEW_MATRIX ).Append( ") * " ).Append( JS_UNIFORM_NORMAL_MATRIX ).Append( " * " ).Append( JS_ATTRIBUTE_VERTEX_NORMAL ).Append( ");" ).Append( indent.LineDelimiter )
					.Append( indent.String )
					.Append( "vec3 tangentCamSpace = normalize(mat3(" ).Append( JS_UNIFORM_VIEW_MATRIX ).Append( ") * " ).Append( JS_UNIFORM_NORMAL_MATRIX ).Append( " * " ).Append( JS_ATTRIBUTE_VERTEX_TANGENT ).Append( ");" ).Append( indent.LineDelimiter )
					.Append( indent.String )
					.Append( "vec3 bitangentCamSpace = normalize(mat3(" ).Append( JS_UNIFORM_VIEW_MATRIX ).Append( ") * " ).Append( JS_UNIFORM_NORMAL_MATRIX ).Append( " * " ).Append( JS_ATTRIBUTE_VERTEX_BITANGENT ).Append( ");" ).Append( indent.LineDelimiter )
					.Append( indent.LineDelimiter )
					.Append( indent.String )
					.Append( "tbn = mat3( tangentCamSpace, bitangentCamSpace, normalCamSpace );" ).Append( indent.LineDelimiter )
					.Append( indent.LineDelimiter );
			}
			else
			{
				// Without normal maps this assigns the declared varying, which the fragment shader
				// normalizes again after interpolation.
				outstr.Append( indent.String )
					.Append( "normalCamSpace = normalize(mat3(" ).Append( JS_UNIFORM_VIEW_MATRIX ).Append( ") * " ).Append( JS_UNIFORM_NORMAL_MATRIX ).Append( " * " ).Append( JS_ATTRIBUTE_VERTEX_NORMAL ).Append( ");" ).Append( indent.LineDelimiter )
					.Append( indent.LineDelimiter );
			}

			// Completes projection * view * model using the position computed above.
			outstr.Append( indent.String )
				.Append( "gl_Position = " ).Append( JS_UNIFORM_PROJECTION_MATRIX ).Append( " * vec4(fragPosCamSpace, 1.0);" ).Append( indent.LineDelimiter )
				.Append( indent.CloseBlock( 1, '}' ) );
		}



		/// <summary>
		/// Writes the fragment shader: globals and the lighting function precede main, which
		/// discards back faces of single-sided materials, samples the diffuse texture, and either
		/// lights the texel or outputs it unchanged.
		/// </summary>
		public override void GetFragmentShader( ref StringBuilder outstr, ref Indent indent )
		{
			WriteMediumPrecision( ref outstr, ref indent, true, true );
			WriteLightSourceStruct( ref outstr, ref indent );
			WriteMaterialStruct( ref outstr, ref indent );
			bool hasNormalMap = ( (this.CreationFlags & ShaderCreationFlags.UseNormalMaps) != 0 );
			WriteUsedUniforms( ref outstr, ref indent );
			WriteGeneralUniforms( ref outstr, ref indent, false, false, false, false, false, true, true );

			// Must match the vertex shader's varyings exactly in name and type.
			outstr.Append( indent.String )
				.Append( "varying vec2 texCoord;" ).Append( indent.LineDelimiter )
				.Append( indent.String )
				.Append( "varying vec3 fragPosCamSpace;" ).Append( indent.LineDelimiter )
				.Append( indent.String )
				.Append( "varying vec3 lightDirCamSpace;" ).Append( indent.LineDelimiter );

			if( hasNormalMap == true )
			{
				outstr.Append( indent.String )
					.Append( "varying vec2 normalMapCoord;" ).Append( indent.LineDelimiter )
					.Append( indent.String ).Append( "varying mat3 tbn;" ).Append( indent.LineDelimiter )
					.Append( indent.LineDelimiter );
			}
			else
			{
				outstr.Append( indent.String )
					.Append( "varying vec3 normalCamSpace;" ).Append( indent.LineDelimiter )
					.Append( indent.LineDelimiter );
			}

			// Globals shared by main and the lighting code; main fills the colours, opacity and
			// faceNormal before AddLightOutput, then reads accumulatedLight.
			outstr.Append( indent.String )
				.Append( "vec3 faceNormal;" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "vec4 currAmbientColor = vec4(0.0);" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "vec4 currDiffuseColor = vec4(0.0);" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "vec4 currSpecularColor = vec4(0.0);" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "vec3 accumulatedLight = vec3(0.0);" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "float currOpacity = 1.0;" ).Append( indent.LineDelimiter )
				.Append( indent.LineDelimiter );

			// Placed before main because main calls AddLightOutput, and GLSL needs a function
			// declared before use.
			WriteBlinnLightingFunction( ref outstr, ref indent );

			// texSampler2D is written literally, not through a constant, so it must match a
			// sampler uniform of that name declared earlier in the generated source. Opacity is
			// texel alpha times material opacity, e.g. 0.5 * 0.8 = 0.4; the unlit else branch
			// outputs the texel without that factor.
			outstr.Append( indent.String )
				.Append( "void main(void)" ).Append( indent.LineDelimiter )
				.Append( indent.OpenBlock( 1, '{' ) )
				.Append( indent.String ).Append( "if( !gl_FrontFacing && " ).Append( JS_UNIFORM_MATERIAL_INSTANCE ).Append( "." ).Append( JS_UNIFORM_MATERIAL_DOUBLESIDED ).Append( " == 0 )" ).Append( indent.LineDelimiter )
				.Append( indent.More( 1 ) )
				.Append( "discard;" ).Append( indent.Less( 1, true ) )
				.Append( indent.LineDelimiter )
				.Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "currDiffuseColor = texture2D(texSampler2D, texCoord);" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "currAmbientColor = currDiffuseColor;" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "currSpecularColor = vec4(" ).Append( JS_UNIFORM_MATERIAL_INSTANCE ).Append( "." ).Append( "specular" ).Append( ", 1.0);" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "currOpacity = currDiffuseColor.a * " ).Append( JS_UNIFORM_MATERIAL_INSTANCE ).Append( "." ).Append( JS_UNIFORM_MATERIAL_OPACITY ).Append( ";" ).Append( indent.LineDelimiter )
				.Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "if( " ).Append( JS_UNIFORM_LIGHT_INSTANCE ).Append( "." ).Append( JS_UNIFORM_LIGHT_FLAGS ).Append( "[0] == 1 )" ).Append( indent.LineDelimiter )
				.Append( indent.OpenBlock( 1, '{' ) );

			if( hasNormalMap == true )
			{
				// Decodes a texel from 0..1 to -1..1 per component, e.g. (0.5, 0.5, 1.0) becomes
				// (0, 0, 1), the unperturbed normal once transformed by tbn.
				outstr.Append( indent.String ).Append( "vec3 currNormal = texture2D(" ).Append( JS_UNIFORM_NORMAL_SAMPLER ).Append( ", normalMapCoord).rgb * 2.0 - 1.0;" ).Append( indent.LineDelimiter )
					.Append( indent.String ).Append( "currNormal = normalize(tbn * currNormal);" ).Append( indent.LineDelimiter )
					.Append( indent.LineDelimiter );
			}
			else
			{
				outstr.Append( indent.String ).Append( "vec3 currNormal = normalize(normalCamSpace);" ).Append( indent.LineDelimiter )
					.Append( indent.LineDelimiter );
			}

			// Back faces that survive the discard belong to double-sided materials; flipping the
			// normal lights them from the viewer's side.
			outstr.Append( indent.String ).Append( "if( gl_FrontFacing )" ).Append( indent.LineDelimiter )
				.Append( indent.More( 1 ) )
				.Append( "faceNormal = currNormal;" ).Append( indent.LineDelimiter )
				.Append( indent.Less( 1, false ) )
				.Append( "else" ).Append( indent.LineDelimiter )
				.Append( indent.More( 1 ) )
				.Append( "faceNormal = -currNormal;" ).Append( indent.LineDelimiter )
				.Append( indent.LineDelimiter )
				.Append( indent.Less( 1, true ) ).Append( indent.String ).Append( "AddLightOutput();" ).Append( indent.LineDelimiter )
				.Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "gl_FragColor = vec4(accumulatedLight, currOpacity);" ).Append( indent.LineDelimiter )
				.Append( indent.CloseBlock( 1, '}' ) )
				.Append( indent.String ).Append( "else" ).Append( indent.LineDelimiter )
				.Append( indent.OpenBlock( 1, '{' ) )
				.Append( indent.String ).Append( "gl_FragColor = currDiffuseColor;" ).Append( indent.LineDelimiter )
				.Append( indent.CloseBlock( 1, '}' ) )
				.Append( indent.CloseBlock( 1, '}' ) );
		}



		/// <summary>
		/// Static because it supplies a base-constructor argument. TexCoord replaces the colour
		/// attribute; normal-map mode adds tangent, bitangent and normal-map coordinate, matching
		/// what the vertex shader reads.
		/// </summary>
		private static MeshAttributes GetMeshAttributesBasedOnFlags( ShaderCreationFlags flags )
		{
			if( ( flags & ShaderCreationFlags.UseNormalMaps ) != 0 )
				return (
					MeshAttributes.Position |
					MeshAttributes.TexCoord |
					MeshAttributes.Normal | MeshAttributes.Tangent | MeshAttributes.Bitangent | MeshAttributes.NormalMapCoord
				);
			else
				return ( MeshAttributes.Position | MeshAttributes.TexCoord | MeshAttributes.Normal );
		}



		/// <summary>
		/// The diffuse texture is needed in both modes; the normal-map sampler is added only when
		/// UseNormalMaps is set.
		/// </summary>
		private static MeshUniforms GetMeshUniformsBasedOnFlags( ShaderCreationFlags flags )
		{
			if( ( flags & ShaderCreationFlags.UseNormalMaps ) != 0 )
				return ( MeshUniforms.DiffuseTexture | MeshUniforms.NormalMap );
			else
				return ( MeshUniforms.DiffuseTexture );
		}
	}
}
