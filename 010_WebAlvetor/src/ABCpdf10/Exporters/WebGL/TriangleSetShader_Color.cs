/*
 * Builds GLSL source for a WebGL program that draws triangles coloured per vertex. The constructor
 * tags the shader with its type, its name and the vertex attributes it uses. The two overrides
 * append the vertex-stage and fragment-stage text to a StringBuilder supplied by the caller. The
 * vertex stage passes a colour to the fragment stage through the varying fragColor, and the
 * fragment stage writes it out unchanged, so colours are interpolated across each triangle. Both
 * overrides only append, so the caller decides where each stage lands in its builder.
 */
using System.Linq;
using System.Text;

namespace WebAlvetor.ABCpdf10.Exporters.WebGL
{
    //==================================================================================================
    /// <summary>
    /// Shader that assumes triangle data of vertices and using a color per vertex.
    /// </summary>
    //==================================================================================================
    internal sealed class TriangleSetShader_Color : ShaderBase
    {
        //==================================================================================================
        /// <summary>
        /// Constructor for the TriangleSetShader
        /// </summary>
        //==================================================================================================
        public TriangleSetShader_Color()
        {
            mType = EShaderType.ShaderType_TriangleSet_Color;
            mShaderName = "TriangleSet_Color";

            // The attribute flags are OR-ed into one bit mask, which here lists the position and
            // colour streams that the vertex stage declares below.
            mMeshAttributes =
                (int)EMeshAttributes.Attribute_Position |
                (int)EMeshAttributes.Attribute_Color;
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
            outstr.Append(indent.String).Append("attribute vec4 ").Append(JS_ATTRIBUTE_VERTEX_COLOR).Append(";").Append("\n");
            outstr.Append("\n");

            outstr.Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append("\n");
            outstr.Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_VIEW_MATRIX).Append(";").Append("\n");
            outstr.Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(";").Append("\n");
            outstr.Append("\n");

            outstr.Append(indent.String).Append("varying vec4 fragColor;").Append("\n");
            outstr.Append("\n");

            outstr.Append(indent.String).Append("void main(void)").Append("\n").Append(indent.OpenBlock());
            outstr.Append(indent.String).Append("fragColor = vertColor;").Append("\n");
            // The matrices are multiplied as projection × view × model. Under GLSL's column-vector
            // convention, this applies the model transform to the vertex first and the projection
            // last.
            outstr.Append(indent.String).Append("mat4 MVP = ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(" * ").Append(JS_UNIFORM_VIEW_MATRIX).Append(" * ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append("\n");
            // The vec3 position is widened with w = 1.0 so that translations in the matrices take
            // effect; for example, a position (2, 3, 0) becomes (2, 3, 0, 1) before the multiply.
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
            // GLSL ES fragment shaders have no default float precision, so this declaration must
            // come before any float type is used, such as the vec4 varying below.
            outstr.Append(indent.String).Append("precision mediump float;").Append("\n");
            outstr.Append("\n");

            // This varying must match the vertex stage's declaration in both name and type, or the
            // program fails to link.
            outstr.Append(indent.String).Append("varying vec4 fragColor;").Append("\n");
            outstr.Append("\n");

            outstr.Append(indent.String).Append("void main(void)").Append("\n").Append(indent.OpenBlock());
            outstr.Append(indent.String).Append("gl_FragColor = fragColor;").Append("\n");
            outstr.Append(indent.CloseBlock());
        }
    }
}
