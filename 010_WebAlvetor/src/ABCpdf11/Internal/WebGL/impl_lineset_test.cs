/*
 * Produces GLSL for two line-set shaders: one draws every line in opaque black from positions
 * alone, and the other carries a per-vertex RGBA colour to the fragment stage. Both vertex shaders
 * apply projection times view times model to the position. The attribute flags each constructor
 * hands to the base name the same attributes its vertex shader declares.
 */
using System.Text;
namespace WebAlvetor.ABCpdf11.Internal.WebGL
{
    internal sealed class LinesetShader_Test : ShaderBase
    {
        public LinesetShader_Test(ShaderCreationFlags flags)
            : base(ShaderType.Lineset_Test, MeshAttributes.Position, MeshUniforms.None, flags)
        { }

        /// <summary>
        /// Declares only the position attribute and the three matrix uniforms. Nothing is passed to
        /// the fragment stage because its colour is constant.
        /// </summary>
        override public void GetVertexShader(ref StringBuilder outstr, ref Indent indent)
        {
            outstr.Append(indent.String).Append("precision mediump float;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // attributes
            outstr.Append(indent.String).Append("attribute vec3 ").Append(JS_ATTRIBUTE_VERTEX_POSITION).Append(";").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // uniforms
            outstr.Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append(indent.LineDelimiter)
                .Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_VIEW_MATRIX).Append(";").Append(indent.LineDelimiter)
                .Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(";").Append(indent.LineDelimiter)
                .Append(indent.LineDelimiter);

            // main
            outstr.Append(indent.String).Append("void main(void)").Append(indent.LineDelimiter)
                .Append(indent.OpenBlock(1, '{'));

            // Matrices multiply column vectors from the left, so the model matrix acts first, then
            // view, then projection.
            outstr.Append(indent.String).Append("mat4 MVP = ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(" * ").Append(JS_UNIFORM_VIEW_MATRIX).Append(" * ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append(indent.LineDelimiter);
            // w is set to 1.0 so the translation part of the matrices moves the point: position
            // (1,2,3) becomes (1,2,3,1) before transformation.
            outstr.Append(indent.String).Append("gl_Position = MVP * vec4(").Append(JS_ATTRIBUTE_VERTEX_POSITION).Append(", 1.0);").Append(indent.LineDelimiter);
            outstr.Append(indent.CloseBlock(1, '}'));
        }

        override public void GetFragmentShader(ref StringBuilder outstr, ref Indent indent)
        {
            // GLSL ES gives fragment shaders no default float precision, so without this line the
            // fragment stage fails to compile.
            outstr.Append(indent.String).Append("precision mediump float;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // main
            outstr.Append(indent.String).Append("void main(void)").Append(indent.LineDelimiter)
                .Append(indent.OpenBlock(1, '{'));
            // Every fragment is opaque black whatever the input, so this stage needs no attribute,
            // varying or uniform.
            outstr.Append(indent.String).Append("gl_FragColor = vec4(0.0, 0.0, 0.0, 1.0);").Append(indent.LineDelimiter);
            outstr.Append(indent.CloseBlock(1, '}'));
        }
    }

    internal sealed class LinesetShader_Color : ShaderBase
    {
        /// <summary>
        /// Requests position and colour, the two attributes this vertex shader declares.
        /// </summary>
        public LinesetShader_Color(ShaderCreationFlags flags)
            : base(ShaderType.Lineset_Color, MeshAttributes.Position | MeshAttributes.Color, MeshUniforms.None, flags)
        { }

        override public void GetVertexShader(ref StringBuilder outstr, ref Indent indent)
        {
            outstr.Append(indent.String).Append("precision mediump float;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // attributes
            outstr.Append(indent.String).Append("attribute vec3 ").Append(JS_ATTRIBUTE_VERTEX_POSITION).Append(";").Append(indent.LineDelimiter);
            // Colour is a vec4, so alpha travels with it through the varying.
            outstr.Append(indent.String).Append("attribute vec4 ").Append(JS_ATTRIBUTE_VERTEX_COLOR).Append(";").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // uniforms
            outstr.Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append(indent.LineDelimiter)
                .Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_VIEW_MATRIX).Append(";").Append(indent.LineDelimiter)
                .Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(";").Append(indent.LineDelimiter)
                .Append(indent.LineDelimiter);

            // varyings
            outstr.Append(indent.String).Append("varying vec4 fragColor;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // main
            outstr.Append(indent.String).Append("void main(void)").Append(indent.LineDelimiter)
                .Append(indent.OpenBlock(1, '{'));

            // The rasteriser interpolates fragColor along each segment, so a line with a red end
            // and a blue end blends between the two.
            outstr.Append(indent.String).Append("fragColor = ").Append(JS_ATTRIBUTE_VERTEX_COLOR).Append(";").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            outstr.Append(indent.String).Append("mat4 MVP = ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(" * ").Append(JS_UNIFORM_VIEW_MATRIX).Append(" * ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append(indent.LineDelimiter);
            outstr.Append(indent.String).Append("gl_Position = MVP * vec4(").Append(JS_ATTRIBUTE_VERTEX_POSITION).Append(", 1.0);").Append(indent.LineDelimiter);
            outstr.Append(indent.CloseBlock(1, '}'));
        }

        /// <summary>
        /// fragColor must be declared here with the same type and name as in the vertex stage, or
        /// the program fails to link.
        /// </summary>
        override public void GetFragmentShader(ref StringBuilder outstr, ref Indent indent)
        {
            outstr.Append(indent.String).Append("precision mediump float;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // varyings
            outstr.Append(indent.String).Append("varying vec4 fragColor;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // main
            outstr.Append(indent.String).Append("void main(void)").Append(indent.LineDelimiter)
                .Append(indent.OpenBlock(1, '{'));
            // Output alpha is the interpolated vertex alpha, unchanged.
            outstr.Append(indent.String).Append("gl_FragColor = fragColor;").Append(indent.LineDelimiter);
            outstr.Append(indent.CloseBlock(1, '}'));
        }
    }
}
