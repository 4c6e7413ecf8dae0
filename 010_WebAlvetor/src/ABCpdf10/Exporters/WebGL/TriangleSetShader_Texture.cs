/*
 * Emits the GLSL source for drawing textured triangles in WebGL. The constructor records the
 * shader's type, its name and a mask of the position and UV attributes that its meshes must
 * supply. The vertex stage transforms each position by the model, view and projection uniforms and
 * copies the UV into the texCoord varying. The fragment stage samples the texture bound to the
 * sampler uniform at the interpolated coordinate. The sampler is declared only in the fragment
 * stage, because only that stage reads it.
 */
using System.Linq;
using System.Text;

namespace WebAlvetor.ABCpdf10.Exporters.WebGL
{
    //==================================================================================================
    /// <summary>
    /// Shader that assumes triangle data of vertices and UV coordinates using color pixels from an
    /// exported and serialized texture.
    /// </summary>
    //==================================================================================================
    internal sealed class TriangleSetShader_Texture : ShaderBase
    {
        //==================================================================================================
        /// <summary>
        /// Constructor for the TriangleSetShader
        /// </summary>
        //==================================================================================================
        public TriangleSetShader_Texture()
        {
            mType = EShaderType.ShaderType_TriangleSet_Texture;
            mShaderName = "TriangleSet_Texture";

            // The UV bit takes the place of the colour bit used by the per-vertex-colour shader,
            // because this shader takes its colour entirely from the texture.
            mMeshAttributes =
                (int)EMeshAttributes.Attribute_Position |
                (int)EMeshAttributes.Attribute_Texture_UV;
        }

        //==================================================================================================
        /// <summary>
        /// Generate the vertex shader source
        /// </summary>
        /// <param name="outstr">The output string builder</param>
        //==================================================================================================
        public override void GetVertexShader(ref StringBuilder outstr)
        {
            Indent indent = new Indent(4, "\n");
            indent.More(2);

            outstr.Append("\n");
            outstr.Append(indent.String).Append("attribute vec3 ").Append(JS_ATTRIBUTE_VERTEX_POSITION).Append(";").Append("\n");
            // A vec2 holds the (u, v) pair; for example, (0, 0) and (1, 1) address opposite
            // corners of the texture image.
            outstr.Append(indent.String).Append("attribute vec2 ").Append(JS_ATTRIBUTE_VERTEX_TEXCOORD).Append(";").Append("\n");
            outstr.Append("\n");

            outstr.Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append("\n");
            outstr.Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_VIEW_MATRIX).Append(";").Append("\n");
            outstr.Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(";").Append("\n");
            outstr.Append("\n");

            outstr.Append(indent.String).Append("varying vec2 texCoord;").Append("\n");
            outstr.Append("\n");

            outstr.Append(indent.String).Append("void main(void)").Append("\n").Append(indent.OpenBlock());
            // Copying the UV into a varying lets the rasterizer interpolate it across the
            // triangle, so each fragment samples its own texel rather than sharing one value per
            // vertex.
            outstr.Append(indent.String).Append("texCoord = ").Append(JS_ATTRIBUTE_VERTEX_TEXCOORD).Append(";").Append("\n");
            outstr.Append("\n");

            // The projection × view × model order means the model transform acts on the vertex
            // first, as in the other triangle shaders.
            outstr.Append(indent.String).Append("mat4 MVP = ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(" * ").Append(JS_UNIFORM_VIEW_MATRIX).Append(" * ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append("\n");
            outstr.Append(indent.String).Append("gl_Position = MVP * vec4(").Append(JS_ATTRIBUTE_VERTEX_POSITION).Append(", 1.0);").Append("\n");
            outstr.Append(indent.CloseBlock());
        }

        //==================================================================================================
        /// <summary>
        /// Generate the fragment shader source
        /// </summary>
        /// <param name="outstr">The output string builder</param>
        //==================================================================================================
        public override void GetFragmentShader(ref StringBuilder outstr)
        {
            Indent indent = new Indent(4, "\n");
            indent.More(2);

            outstr.Append("\n");
            outstr.Append(indent.String).Append("precision mediump float;").Append("\n");
            outstr.Append("\n");

            // A sampler uniform holds a texture unit index, which stays 0 unless the script sets
            // it, so the texture must be bound to that unit before drawing.
            outstr.Append(indent.String).Append("uniform sampler2D ").Append(JS_UNIFORM_TEXTURE_SAMPLER_2D).Append(";").Append("\n");
            outstr.Append("\n");

            outstr.Append(indent.String).Append("varying vec2 texCoord;").Append("\n");
            outstr.Append("\n");

            outstr.Append(indent.String).Append("void main(void)").Append("\n").Append(indent.OpenBlock());
            // texture2D returns the texel's RGBA, including alpha, at the interpolated coordinate;
            // for instance, a texCoord of (0.5, 0.5) reads the centre of the image.
            outstr.Append(indent.String).Append("gl_FragColor = texture2D(").Append(JS_UNIFORM_TEXTURE_SAMPLER_2D).Append(", texCoord);").Append("\n");
            outstr.Append(indent.CloseBlock());
        }
    }
}
