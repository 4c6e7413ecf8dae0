/*
 * Generates GLSL vertex and fragment source for a lit mesh whose base colour comes from a
 * per-vertex colour attribute, appending text to a caller-supplied StringBuilder and taking
 * indentation from Indent. The UseNormalMaps creation flag drives three matched choices: the mesh
 * attributes and uniforms passed to the base constructor, the varyings declared in both shaders,
 * and whether the fragment normal is read from a normal map through a tangent-space matrix or
 * interpolated from the vertex normal. The vertex shader moves positions, normals and the light
 * direction into camera space. The fragment shader then either applies the inherited Blinn
 * lighting or falls back to the unlit vertex colour.
 */
using System;
using System.Text;

namespace WebAlvetor.ABCpdf11.Internal.WebGL
{
	/// <summary>
	/// Per-vertex colour shader with lighting information.
	/// </summary>
	internal sealed class TriangleSetShader_Color_Light : TriangleSetShader_WithLight
	{
		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="WebAlvetor.ABCpdf11.Internal.WebGL.TriangleSetShader_Color_Light">TriangleSetShader_Color_Light</see>
		/// class.
		/// </summary>
		/// <param name="flags">
		/// Additional options to modify the behaviour of the shader.
		/// </param>
		public TriangleSetShader_Color_Light( ShaderCreationFlags flags )
			: base( ShaderType.TriangleSet_Color_Light, GetMeshAttributesBasedOnFlags( flags ), GetMeshUniformsBasedOnFlags( flags ), flags )
		{
		}



		/// <summary>
		/// Writes the whole vertex shader into outstr. With UseNormalMaps it forwards the
		/// normal-map coordinate and a camera-space tangent/bitangent/normal matrix; otherwise it
		/// forwards one camera-space normal. The varying declarations here must stay identical to
		/// those in GetFragmentShader, because GLSL links the two stages by varying name and type.
		/// </summary>
		public override void GetVertexShader( ref StringBuilder outstr, ref Indent indent )
		{
			WriteMediumPrecision( ref outstr, ref indent, true, true );
			// Struct types are emitted before the attribute and uniform declarations so that any
			// uniform of those types refers to a type already declared, as GLSL requires.
			WriteLightSourceStruct( ref outstr, ref indent );
			// Same test as in the static helpers that feed the constructor, so the attributes read
			// below are exactly the ones the mesh was asked to supply.
			bool hasNormalMap = ( (this.CreationFlags & ShaderCreationFlags.UseNormalMaps) != 0 );
			WriteUsedAttributes( ref outstr, ref indent );
			WriteGeneralUniforms( ref outstr, ref indent, true, true, true, true, false, true, false );

            outstr.Append( indent.String )
				.Append( "varying vec4 fragColor;" ).Append( indent.LineDelimiter )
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
				// Without a normal map only the interpolated normal is passed on; the fragment
				// shader renormalizes it because interpolation between unit vectors shortens it.
				outstr.Append( indent.String )
					.Append( "varying vec3 normalCamSpace;" ).Append( indent.LineDelimiter )
					.Append( indent.LineDelimiter );
			}

			outstr.Append( indent.String )
				.Append( "void main(void)" ).Append( indent.LineDelimiter )
				.Append( indent.OpenBlock( 1, '{' ) )
				.Append( indent.String )
				.Append( "fragColor = " ).Append( JS_ATTRIBUTE_VERTEX_COLOR ).Append( ";" ).Append( indent.LineDelimiter );

			if( hasNormalMap == true )
			{
				outstr.Append( indent.String )
					.Append( "normalMapCoord = " ).Append( JS_ATTRIBUTE_VERTEX_NORMALMAPCOORD ).Append( ";" ).Append( indent.LineDelimiter );
			}

			// The position is taken to camera space once and reused for gl_Position below. The
			// light direction uses only the 3x3 part of the view matrix, which drops translation,
			// so the light's position field is treated as a direction rather than a point.
			outstr.Append( indent.LineDelimiter )
				.Append( indent.String )
				.Append( "fragPosCamSpace = vec3(" ).Append( JS_UNIFORM_VIEW_MATRIX ).Append( " * " ).Append( JS_UNIFORM_MODEL_MATRIX ).Append( " * vec4(" ).Append( JS_ATTRIBUTE_VERTEX_POSITION ).Append( ", 1.0));" ).Append( indent.LineDelimiter ).Append( indent.LineDelimiter )
				.Append( indent.String )
				.Append( "lightDirCamSpace = normalize(mat3(" ).Append( JS_UNIFORM_VIEW_MATRIX ).Append( ") * " ).Append( JS_UNIFORM_LIGHT_INSTANCE ).Append( "." ).Append( JS_UNIFORM_LIGHT_POSITION ).Append( ");" ).Append( indent.LineDelimiter ).Append( indent.LineDelimiter );

			if( hasNormalMap == true )
			{
				// Here normalCamSpace is a local, not a varying, because only the combined tbn
				// matrix is passed on. Its columns are tangent, bitangent and normal, so tbn * v
				// maps a tangent-space vector into camera space; each vector goes through the
				// normal matrix and then the view rotation.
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
				outstr.Append( indent.String )
					.Append( "normalCamSpace = normalize(mat3(" ).Append( JS_UNIFORM_VIEW_MATRIX ).Append( ") * " ).Append( JS_UNIFORM_NORMAL_MATRIX ).Append( " * " ).Append( JS_ATTRIBUTE_VERTEX_NORMAL ).Append( ");" ).Append( indent.LineDelimiter )
					.Append( indent.LineDelimiter );
			}

			// Projection is applied to the camera-space position computed earlier, giving the full
			// projection * view * model transform.
			outstr.Append( indent.String )
				.Append( "gl_Position = " ).Append( JS_UNIFORM_PROJECTION_MATRIX ).Append( " * vec4(fragPosCamSpace, 1.0);" ).Append( indent.LineDelimiter )
				.Append( indent.CloseBlock( 1, '}' ) );
		}



		/// <summary>
		/// Writes the fragment shader. Globals and the lighting function come before main, because
		/// main calls AddLightOutput and fills the globals it works with. Back faces are dropped
		/// unless the material is double-sided, and lighting runs only when the first light flag
		/// equals 1.
		/// </summary>
		public override void GetFragmentShader( ref StringBuilder outstr, ref Indent indent )
		{
			WriteMediumPrecision( ref outstr, ref indent, true, true );
			WriteLightSourceStruct( ref outstr, ref indent );
			WriteMaterialStruct( ref outstr, ref indent );
			bool hasNormalMap = ( (this.CreationFlags & ShaderCreationFlags.UseNormalMaps) != 0 );
			WriteUsedUniforms( ref outstr, ref indent );
			WriteGeneralUniforms( ref outstr, ref indent, false, false, false, false, false, true, true );

			outstr.Append( indent.String )
				.Append( "varying vec4 fragColor;" ).Append( indent.LineDelimiter )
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

			// Per-fragment working values shared between main and the lighting code written next;
			// main sets the colours, opacity and faceNormal before AddLightOutput runs, and reads
			// accumulatedLight afterwards.
			outstr.Append( indent.String )
				.Append( "vec3 faceNormal;" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "vec4 currAmbientColor = vec4(0.0);" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "vec4 currDiffuseColor = vec4(0.0);" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "vec4 currSpecularColor = vec4(0.0);" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "vec3 accumulatedLight = vec3(0.0);" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "float currOpacity = 1.0;" ).Append( indent.LineDelimiter )
				.Append( indent.LineDelimiter );

			// Must sit after the globals it may read and before main, since GLSL requires a
			// function to be declared before it is called.
			WriteBlinnLightingFunction( ref outstr, ref indent );

			// Ambient and diffuse both take the vertex colour, and opacity is the vertex alpha
			// times the material opacity, e.g. 0.5 * 0.8 = 0.4. In the else branch the vertex
			// colour is written unchanged, so material opacity does not affect unlit output.
			outstr.Append( indent.String )
				.Append( "void main(void)" ).Append( indent.LineDelimiter )
				.Append( indent.OpenBlock( 1, '{' ) )
				.Append( indent.String ).Append( "if( !gl_FrontFacing && " ).Append( JS_UNIFORM_MATERIAL_INSTANCE ).Append( "." ).Append( JS_UNIFORM_MATERIAL_DOUBLESIDED ).Append( " == 0 )" ).Append( indent.LineDelimiter )
				.Append( indent.More( 1 ) )
				.Append( "discard;" ).Append( indent.Less( 1, true ) )
				.Append( indent.LineDelimiter )
				.Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "currAmbientColor = fragColor;" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "currDiffuseColor = fragColor;" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "currSpecularColor = vec4(" ).Append( JS_UNIFORM_MATERIAL_INSTANCE ).Append( "." ).Append( "specular" ).Append( ", 1.0);" ).Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "currOpacity = fragColor.a * " ).Append( JS_UNIFORM_MATERIAL_INSTANCE ).Append( "." ).Append( JS_UNIFORM_MATERIAL_OPACITY ).Append( ";" ).Append( indent.LineDelimiter )
				.Append( indent.LineDelimiter )
				.Append( indent.String ).Append( "if( " ).Append( JS_UNIFORM_LIGHT_INSTANCE ).Append( "." ).Append( JS_UNIFORM_LIGHT_FLAGS ).Append( "[0] == 1 )" ).Append( indent.LineDelimiter )
				.Append( indent.OpenBlock( 1, '{' ) );

			if( hasNormalMap == true )
			{
				// Normal-map texels store each component in 0..1; * 2.0 - 1.0 maps them to -1..1,
				// so a texel of (0.5, 0.5, 1.0) becomes (0, 0, 1), which tbn turns into the
				// surface normal itself.
				outstr.Append( indent.String ).Append( "vec3 currNormal = texture2D(" ).Append( JS_UNIFORM_NORMAL_SAMPLER ).Append( ", normalMapCoord).rgb * 2.0 - 1.0;" ).Append( indent.LineDelimiter )
					.Append( indent.String ).Append( "currNormal = normalize(tbn * currNormal);" ).Append( indent.LineDelimiter )
					.Append( indent.LineDelimiter );
			}
			else
			{
				outstr.Append( indent.String ).Append( "vec3 currNormal = normalize(normalCamSpace);" ).Append( indent.LineDelimiter )
					.Append( indent.LineDelimiter );
			}

			// A back face only reaches this point for a double-sided material; its normal is
			// flipped so lighting is computed for the side facing the viewer.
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
		/// Static because the result is a base-constructor argument needed before the instance
		/// exists. With normal maps the tangent, bitangent and normal-map coordinate are added,
		/// matching every attribute the vertex shader reads in that mode.
		/// </summary>
		private static MeshAttributes GetMeshAttributesBasedOnFlags( ShaderCreationFlags flags )
		{
			if( ( flags & ShaderCreationFlags.UseNormalMaps ) != 0 )
				return (
					MeshAttributes.Position |
					MeshAttributes.Color |
					MeshAttributes.Normal | MeshAttributes.Tangent | MeshAttributes.Bitangent | MeshAttributes.NormalMapCoord
				);
			else
				return ( MeshAttributes.Position | MeshAttributes.Color | MeshAttributes.Normal );
		}



		/// <summary>
		/// Only the normal-map sampler is needed in addition; without normal maps the set is empty,
		/// because the base colour comes from a vertex attribute.
		/// </summary>
		private static MeshUniforms GetMeshUniformsBasedOnFlags( ShaderCreationFlags flags )
		{
			if( ( flags & ShaderCreationFlags.UseNormalMaps ) != 0 )
				return ( MeshUniforms.NormalMap );
			else
				return ( (MeshUniforms)0 );
		}
	}
}
