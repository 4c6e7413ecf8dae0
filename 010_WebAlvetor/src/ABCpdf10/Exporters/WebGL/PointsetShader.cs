/*
 * Builds the GLSL source for two point-set shaders as text appended to a caller's StringBuilder.
 * Each constructor records the shader type, a name and a bitmask of the mesh attributes it reads,
 * which ShaderBase exposes through Name, VertexShaderName and UsedMeshAttributes. The test shader
 * reads positions only and paints every point opaque black. The color shader also reads a
 * per-vertex color and hands it to the fragment stage through the fragColor varying. Attribute and
 * uniform names come from the ShaderBase constants, so the generated code and the script that
 * binds buffers agree on them.
 */
using System;

namespace WebAlvetor.ABCpdf10.Exporters.WebGL
{
    /// <summary>
    /// A simple black pointset shader - used as a "Test" shader that simply provides us with the ability to I/D stuff as-we-go, 
    /// but the shader is essentially thrown away.
    /// </summary>
    sealed class PointsetShader_Test : ShaderBase
    {
        public PointsetShader_Test()
        {
            mType = EShaderType.ShaderType_Pointset_Test;
            mShaderName = "Pointset_Test";
            // Position only gives a bitmask of 1; a mesh that carries more attributes can still
            // use this shader, since the unread ones are ignored.
            mMeshAttributes = (int)EMeshAttributes.MeshAttr_Position;
        }

        public override void GetVertexShader(ref System.Text.StringBuilder outstr)
        {
            Indent ind = new Indent(4, "\n");
            ind.More(2);

            outstr.Append("\n");
            outstr.Append(ind.String).Append("attribute vec3 ").Append(ShaderBase.JS_ATTRIBUTE_VERTEX_POSITION).Append(";\n\n");

            outstr.Append(ind.String).Append("uniform mat4 ").Append(ShaderBase.JS_UNIFORM_MODEL_MATRIX).Append(";\n");
            outstr.Append(ind.String).Append("uniform mat4 ").Append(ShaderBase.JS_UNIFORM_VIEW_MATRIX).Append(";\n");
            outstr.Append(ind.String).Append("uniform mat4 ").Append(ShaderBase.JS_UNIFORM_PROJECTION_MATRIX).Append(";\n\n");

            outstr.Append(ind.String).Append("void main(void)\n").Append(ind.OpenBlock(1, '{'));
            {
                // Points need gl_PointSize written in the vertex shader to be drawn at a known
                // size; 2.0 gives 2x2 pixel points.
                outstr.Append(ind.String).Append("gl_PointSize = 2.0;\n");
                // The product is projection * view * model, so with GLSL's column vectors the
                // model matrix acts on the position first.
                outstr.Append(ind.String).Append("mat4 MVP = ").Append(ShaderBase.JS_UNIFORM_PROJECTION_MATRIX).Append(" * ").
                    Append(ShaderBase.JS_UNIFORM_VIEW_MATRIX).Append(" * ").Append(ShaderBase.JS_UNIFORM_MODEL_MATRIX).Append(";\n");
                // The vec3 position gets w = 1.0 so that the translation parts of the matrices
                // take effect.
                outstr.Append(ind.String).Append("gl_Position = MVP * vec4(").Append(ShaderBase.JS_ATTRIBUTE_VERTEX_POSITION).Append(", 1.0);\n");
            }
            outstr.Append(ind.CloseBlock(1, '}'));
        }

        public override void GetFragmentShader(ref System.Text.StringBuilder outstr)
        {
            Indent ind = new Indent(4, "\n");
            ind.More(2);

            outstr.Append("\n");
            // GLSL ES fragment shaders have no default float precision, so one must be declared
            // before any float is used.
            outstr.Append(ind.String).Append("precision mediump float;\n\n");

            outstr.Append(ind.String).Append("void main(void)\n").Append(ind.OpenBlock(1, '{'));
            {
                outstr.Append(ind.String).Append("gl_FragColor = vec4(0.0, 0.0, 0.0, 1.0);\n");
            }
            outstr.Append(ind.CloseBlock(1, '}'));
        }
    }

    /// <summary>
    /// A pointset-with-basic-color shader. Reads color data in per-vertex, applies it to the points - drawn as 2x2 pixel points.
    /// </summary>
    sealed class PointsetShader_Color : ShaderBase
    {
        public PointsetShader_Color()
        {
            mType = EShaderType.ShaderType_Pointset_Color;
            mShaderName = "Pointset_Color";
            // The bitmask is 1 | 2 = 3, meaning position plus color.
            mMeshAttributes = ((int)EMeshAttributes.MeshAttr_Position | (int)EMeshAttributes.MeshAttr_Color);
        }

        public override void GetVertexShader(ref System.Text.StringBuilder outstr)
        {
            Indent ind = new Indent(4, "\n");
            ind.More(2);

            outstr.Append("\n");
            outstr.Append(ind.String).Append("attribute vec3 ").Append(ShaderBase.JS_ATTRIBUTE_VERTEX_POSITION).Append(";\n");
            // It is a vec4 so that alpha travels along with R, G and B, matching the four channels
            // of VertexColor.
            outstr.Append(ind.String).Append("attribute vec4 ").Append(ShaderBase.JS_ATTRIBUTE_VERTEX_COLOR).Append(";\n\n");

            outstr.Append(ind.String).Append("uniform mat4 ").Append(ShaderBase.JS_UNIFORM_MODEL_MATRIX).Append(";\n");
            outstr.Append(ind.String).Append("uniform mat4 ").Append(ShaderBase.JS_UNIFORM_VIEW_MATRIX).Append(";\n");
            outstr.Append(ind.String).Append("uniform mat4 ").Append(ShaderBase.JS_UNIFORM_PROJECTION_MATRIX).Append(";\n\n");

            // The varying's name and type must match the declaration written by GetFragmentShader,
            // or the program will not link.
            outstr.Append(ind.String).Append("varying vec4 fragColor;\n\n");

            outstr.Append(ind.String).Append("void main(void)\n").Append(ind.OpenBlock(1, '{'));
            {
                outstr.Append(ind.String).Append("gl_PointSize = 2.0;\n");
                outstr.Append(ind.String).Append("fragColor = ").Append(ShaderBase.JS_ATTRIBUTE_VERTEX_COLOR).Append(";\n\n");
                outstr.Append(ind.String).Append("mat4 MVP = ").Append(ShaderBase.JS_UNIFORM_PROJECTION_MATRIX).Append(" * ").
                    Append(ShaderBase.JS_UNIFORM_VIEW_MATRIX).Append(" * ").Append(ShaderBase.JS_UNIFORM_MODEL_MATRIX).Append(";\n");
                outstr.Append(ind.String).Append("gl_Position = MVP * vec4(").Append(ShaderBase.JS_ATTRIBUTE_VERTEX_POSITION).Append(", 1.0);\n");
            }
            outstr.Append(ind.CloseBlock(1, '}'));
        }

        public override void GetFragmentShader(ref System.Text.StringBuilder outstr)
        {
            Indent ind = new Indent(4, "\n");
            ind.More(2);

            outstr.Append("\n");
            outstr.Append(ind.String).Append("precision mediump float;\n\n");
            outstr.Append(ind.String).Append("varying vec4 fragColor;\n\n");

            outstr.Append(ind.String).Append("void main(void)\n").Append(ind.OpenBlock(1, '{'));
            {
                // The vertex color is written unchanged; a point has one vertex, so each of its
                // fragments gets that vertex's color.
                outstr.Append(ind.String).Append("gl_FragColor = fragColor;\n");
            }
            outstr.Append(ind.CloseBlock(1, '}'));
        }
    }
}
