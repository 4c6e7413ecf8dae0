/*
 * Produces GLSL for three unlit triangle-set shaders. One fills every triangle with opaque black,
 * one interpolates per-vertex RGBA across each face, and one samples a 2D texture at interpolated
 * coordinates. All three vertex shaders transform the position by projection times view times
 * model, with w set to 1. Each class writes its vertex and fragment text into the caller's
 * StringBuilder through the shared Indent. The attribute and uniform flags each constructor passes
 * to the base match what its shaders declare.
 */
using System.Text;
namespace WebAlvetor.ABCpdf11.Internal.WebGL
{
    /// <summary>
    /// Takes position only and outputs black. With no normals or colours, overlapping triangles
    /// cannot be told apart and only the mesh silhouette shows.
    /// </summary>
    internal sealed class TriangleSetShader_Test : ShaderBase
    {
        public TriangleSetShader_Test(ShaderCreationFlags flags)
            : base(ShaderType.TriangleSet_Test, MeshAttributes.Position, MeshUniforms.None, flags)
        { }

        /// <summary>
        /// Declares only the position attribute and the three matrix uniforms; no varyings pass
        /// between the stages.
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

            // Model acts first, then view, then projection, because the column vector is
            // multiplied on the right.
            outstr.Append(indent.String).Append("mat4 MVP = ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(" * ").Append(JS_UNIFORM_VIEW_MATRIX).Append(" * ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append(indent.LineDelimiter);
            // w of 1.0 lets the translation columns move the vertex; with w of 0 translations
            // would be ignored.
            outstr.Append(indent.String).Append("gl_Position = MVP * vec4(").Append(JS_ATTRIBUTE_VERTEX_POSITION).Append(", 1.0);").Append(indent.LineDelimiter);
            outstr.Append(indent.CloseBlock(1, '}'));
        }

        override public void GetFragmentShader(ref StringBuilder outstr, ref Indent indent)
        {
            // GLSL ES gives fragment shaders no default float precision, so this line is needed
            // for compilation.
            outstr.Append(indent.String).Append("precision mediump float;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // main
            outstr.Append(indent.String).Append("void main(void)").Append(indent.LineDelimiter)
                .Append(indent.OpenBlock(1, '{'));
            // Every covered pixel is opaque black, whatever the triangle.
            outstr.Append(indent.String).Append("gl_FragColor = vec4(0.0, 0.0, 0.0, 1.0);").Append(indent.LineDelimiter);
            outstr.Append(indent.CloseBlock(1, '}'));
        }
    }

    internal sealed class TriangleSetShader_Color : ShaderBase
    {
        /// <summary>
        /// Requests position and colour attributes and no extra uniforms.
        /// </summary>
        public TriangleSetShader_Color(ShaderCreationFlags flags)
            : base(ShaderType.TriangleSet_Color, MeshAttributes.Position | MeshAttributes.Color, MeshUniforms.None, flags)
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

            outstr.Append(indent.String).Append("fragColor = vertColor;").Append(indent.LineDelimiter);

            // Same model-view-projection order as the test shader.
            outstr.Append(indent.String).Append("mat4 MVP = ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(" * ").Append(JS_UNIFORM_VIEW_MATRIX).Append(" * ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append(indent.LineDelimiter);
            outstr.Append(indent.String).Append("gl_Position = MVP * vec4(").Append(JS_ATTRIBUTE_VERTEX_POSITION).Append(", 1.0);").Append(indent.LineDelimiter);
            outstr.Append(indent.CloseBlock(1, '}'));
        }

        override public void GetFragmentShader(ref StringBuilder outstr, ref Indent indent)
        {
            // Repeated in this stage because fragment shaders have no default float precision.
            outstr.Append(indent.String).Append("precision mediump float;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // varyings
            outstr.Append(indent.String).Append("varying vec4 fragColor;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // main
            outstr.Append(indent.String).Append("void main(void)").Append(indent.LineDelimiter)
                .Append(indent.OpenBlock(1, '{'));
            // Each pixel receives the barycentric blend of its triangle's three vertex colours. At
            // the centroid of a triangle with pure red, green and blue corners, the result is
            // about (0.33, 0.33, 0.33, 1).
            outstr.Append(indent.String).Append("gl_FragColor = fragColor;").Append(indent.LineDelimiter);
            outstr.Append(indent.CloseBlock(1, '}'));
        }
    }

    internal sealed class TriangleSetShader_Texture : ShaderBase
    {
        /// <summary>
        /// Uses position plus texture coordinates and requests the diffuse-texture uniform, which
        /// the fragment shader reads through a sampler.
        /// </summary>
        public TriangleSetShader_Texture(ShaderCreationFlags flags)
            : base(ShaderType.TriangleSet_Texture, MeshAttributes.Position | MeshAttributes.TexCoord, MeshUniforms.DiffuseTexture, flags)
        { }

        /// <summary>
        /// Texture coordinates are vec2 and are forwarded unchanged. The sampler is declared only
        /// in the fragment stage, the only place it is read.
        /// </summary>
        override public void GetVertexShader(ref StringBuilder outstr, ref Indent indent)
        {
            outstr.Append(indent.String).Append("precision mediump float;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // attributes
            outstr.Append(indent.String).Append("attribute vec3 ").Append(JS_ATTRIBUTE_VERTEX_POSITION).Append(";").Append(indent.LineDelimiter)
                .Append(indent.String).Append("attribute vec2 ").Append(JS_ATTRIBUTE_VERTEX_TEXCOORD).Append(";").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // uniforms
            outstr.Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append(indent.LineDelimiter)
                .Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_VIEW_MATRIX).Append(";").Append(indent.LineDelimiter)
                .Append(indent.String).Append("uniform mat4 ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(";").Append(indent.LineDelimiter)
                .Append(indent.LineDelimiter);

            // varyings
            outstr.Append(indent.String).Append("varying vec2 texCoord;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // main
            outstr.Append(indent.String).Append("void main(void)").Append(indent.LineDelimiter)
                .Append(indent.OpenBlock(1, '{'));

            // texCoord is interpolated across the triangle, so each pixel looks up its own texel
            // position.
            outstr.Append(indent.String).Append("texCoord = ").Append(JS_ATTRIBUTE_VERTEX_TEXCOORD).Append(";").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            outstr.Append(indent.String).Append("mat4 MVP = ").Append(JS_UNIFORM_PROJECTION_MATRIX).Append(" * ").Append(JS_UNIFORM_VIEW_MATRIX).Append(" * ").Append(JS_UNIFORM_MODEL_MATRIX).Append(";").Append(indent.LineDelimiter);
            outstr.Append(indent.String).Append("gl_Position = MVP * vec4(").Append(JS_ATTRIBUTE_VERTEX_POSITION).Append(", 1.0);").Append(indent.LineDelimiter);
            outstr.Append(indent.CloseBlock(1, '}'));
        }

        override public void GetFragmentShader(ref StringBuilder outstr, ref Indent indent)
        {
            outstr.Append(indent.String).Append("precision mediump float;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // A sampler uniform holds a texture unit index, so the value set for it decides which
            // bound texture is read.
            outstr.Append(indent.String).Append("uniform sampler2D ").Append(JS_UNIFORM_TEXTURE_SAMPLER_2D).Append(";").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // varyings
            outstr.Append(indent.String).Append("varying vec2 texCoord;").Append(indent.LineDelimiter).Append(indent.LineDelimiter);

            // main
            outstr.Append(indent.String).Append("void main(void)").Append(indent.LineDelimiter)
                .Append(indent.OpenBlock(1, '{'));

            // The sampled texel, alpha included, becomes the pixel colour directly, with no
            // lighting or vertex colour applied. Coordinates outside 0 to 1 follow the texture's
            // wrap setting.
            outstr.Append(indent.String).Append("gl_FragColor = texture2D(").Append(JS_UNIFORM_TEXTURE_SAMPLER_2D).Append(", texCoord);").Append(indent.LineDelimiter);

            outstr.Append(indent.CloseBlock(1, '}'));
        }
    }
}
