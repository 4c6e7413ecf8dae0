/*
 * Produces GLSL for two point-set shaders: a test shader that colours every point opaque black and
 * a colour shader that forwards a per-vertex RGBA value. Both vertex shaders transform the
 * position by projection times view times model, with w set to 1. Both also write gl_PointSize,
 * because point primitives take their rasterised size from that output. Each class writes its text
 * into the caller's StringBuilder through the shared Indent.
 */
using System.Text;
namespace WebAlvetor.ABCpdf11.Internal.WebGL
{
    internal sealed class PointsetShader_Test : ShaderBase
    {
        public PointsetShader_Test(ShaderCreationFlags flags)
            : base(ShaderType.Pointset_Test, MeshAttributes.Position, MeshUniforms.None, flags)
        { }

        /// <summary>
        /// Declares only position and the three matrices; the fragment stage reads nothing from
        /// this stage.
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
            // Points rasterise as squares gl_PointSize pixels wide, so each point here covers
            // about 2x2 pixels. Leaving this unwritten leaves the point size undefined.
            outstr.Append(indent.String).Append("gl_PointSize = 2.0;").Append(indent.LineDelimiter);

            // Model acts first, then view, then projection, because the column vector is
            // multiplied on the right.
            outstr.Append(indent.String).Append("mat4 MVP = ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(" * ").Append(JS_UNIFORM_VIEW_MATRIX).Append(" * ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append(indent.LineDelimiter);
            // A w of 1.0 keeps the translations in the matrices in effect.
            outstr.Append(indent.String).Append("gl_Position = MVP * vec4(").Append(JS_ATTRIBUTE_VERTEX_POSITION).Append(", 1.0);").Append(indent.LineDelimiter);
            outstr.Append(indent.CloseBlock(1, '}'));
        }

        override public void GetFragmentShader(ref StringBuilder outstr, ref Indent indent)
        {
            // Fragment shaders have no default float precision in GLSL ES, so this declaration is
            // required for compilation.
            outstr.Append(indent.String).Append("precision mediump float;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // main
            outstr.Append(indent.String).Append("void main(void)").Append(indent.LineDelimiter)
                .Append(indent.OpenBlock(1, '{'));
            // Every pixel of every point is opaque black.
            outstr.Append(indent.String).Append("gl_FragColor = vec4(0.0, 0.0, 0.0, 1.0);").Append(indent.LineDelimiter);
            outstr.Append(indent.CloseBlock(1, '}'));
        }
    }

    internal sealed class PointsetShader_Color : ShaderBase
    {
        /// <summary>
        /// Requests position and colour, matching the two attributes declared below.
        /// </summary>
        public PointsetShader_Color(ShaderCreationFlags flags)
            : base(ShaderType.Pointset_Color, MeshAttributes.Position | MeshAttributes.Color, MeshUniforms.None, flags)
        { }

        override public void GetVertexShader(ref StringBuilder outstr, ref Indent indent)
        {
            outstr.Append(indent.String).Append("precision mediump float;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // attributes
            outstr.Append(indent.String).Append("attribute vec3 ").Append(JS_ATTRIBUTE_VERTEX_POSITION).Append(";").Append(indent.LineDelimiter)
                .Append(indent.String).Append("attribute vec4 ").Append(JS_ATTRIBUTE_VERTEX_COLOR).Append(";").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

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
            // Every point gets the same fixed 2-pixel size, since no size attribute or uniform
            // exists.
            outstr.Append(indent.String).Append("gl_PointSize = 2.0;").Append(indent.LineDelimiter);

            // A point has a single vertex, so every pixel of its square receives the same
            // fragColor with no blending across it.
            outstr.Append(indent.String).Append("fragColor = ").Append(JS_ATTRIBUTE_VERTEX_COLOR).Append(";").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            outstr.Append(indent.String).Append("mat4 MVP = ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(" * ").Append(JS_UNIFORM_VIEW_MATRIX).Append(" * ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append(indent.LineDelimiter);
            outstr.Append(indent.String).Append("gl_Position = MVP * vec4(").Append(JS_ATTRIBUTE_VERTEX_POSITION).Append(", 1.0);").Append(indent.LineDelimiter);
            outstr.Append(indent.CloseBlock(1, '}'));
        }

        override public void GetFragmentShader(ref StringBuilder outstr, ref Indent indent)
        {
            // Required in the fragment stage because GLSL ES gives it no default float precision.
            outstr.Append(indent.String).Append("precision mediump float;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // varyings
            outstr.Append(indent.String).Append("varying vec4 fragColor;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // main
            outstr.Append(indent.String).Append("void main(void)").Append(indent.LineDelimiter)
                .Append(indent.OpenBlock(1, '{'));
            // Output alpha comes straight from the vertex colour's fourth component.
            outstr.Append(indent.String).Append("gl_FragColor = fragColor;").Append(indent.LineDelimiter);
            outstr.Append(indent.CloseBlock(1, '}'));
        }
    }
}
