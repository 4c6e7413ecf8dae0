/*
 * Produces the simplest WebGL shader pair in the set: triangles carry only a position, and every
 * fragment is painted the same opaque black. The constructor registers the shader's type, its name
 * and a position-only attribute mask. The vertex override appends code that transforms each
 * position by the model, view and projection uniforms. The fragment override appends a constant
 * colour. No varying links the two stages, so either stage's text can change without touching the
 * other.
 */
using System.Linq;
using System.Text;

namespace WebAlvetor.ABCpdf10.Exporters.WebGL
{
    //==================================================================================================
    /// <summary>
    /// Shader that assumes triangle data of vertices and using a single neutral color across the draw.
    /// </summary>
    //==================================================================================================
    internal sealed class TriangleSetShader_Test : ShaderBase
    {
        //==================================================================================================
        /// <summary>
        /// Constructor for the TriangleSetShader
        /// </summary>
        //==================================================================================================
        public TriangleSetShader_Test()
        {
            mType = EShaderType.ShaderType_TriangleSet_Test;
            mShaderName = "TriangleSet_Test";

            // Only the position bit is set, which matches the single attribute declared in the
            // vertex stage.
            mMeshAttributes =
                (int)EMeshAttributes.Attribute_Position;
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
            outstr.Append("\n");

            outstr.Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append("\n");
            outstr.Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_VIEW_MATRIX).Append(";").Append("\n");
            outstr.Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(";").Append("\n");
            outstr.Append("\n");

            outstr.Append(indent.String).Append("void main(void)").Append("\n").Append(indent.OpenBlock());
            // This uses the same P × V × M order as the other triangle shaders: reading right to
            // left, the model matrix places a vertex, then the view matrix applies, then the
            // projection.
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
            // This line is still required because GLSL ES fragment shaders declare no default
            // float precision, even though this stage only writes a literal.
            outstr.Append(indent.String).Append("precision mediump float;").Append("\n");
            outstr.Append("\n");

            outstr.Append(indent.String).Append("void main(void)").Append("\n").Append(indent.OpenBlock());
            // RGBA components lie in the range 0.0 to 1.0, so (0, 0, 0, 1) is fully opaque black
            // for every pixel of every triangle drawn with this shader.
            outstr.Append(indent.String).Append("gl_FragColor = vec4(0.0, 0.0, 0.0, 1.0);").Append("\n");
            outstr.Append(indent.CloseBlock());
        }
    }
}
