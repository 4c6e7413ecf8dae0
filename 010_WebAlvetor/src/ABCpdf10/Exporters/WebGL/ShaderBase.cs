using System;
using System.Text;

namespace WebAlvetor.ABCpdf10.Exporters.WebGL
{
    abstract class ShaderBase
    {
        /// <summary>
        /// Mesh structure is defined by using placeholders for buffer data (via EMeshAttribute) - we select the shader based on a combination of
        /// those vertex attributes. This allows us to define a set of shader options for each mesh type, based on what kind of data it
        /// is receiving.
        /// </summary>
        public enum EMeshAttributes
        {
            /// <summary>
            /// The values are single bits so that attribute sets can be combined with OR into
            /// mMeshAttributes and matched against a mesh.
            /// </summary>
            MeshAttr_Position = 1 << 0,
            MeshAttr_Color = 1 << 1,
            MeshAttr_TexCoord = 1 << 2,
        }

        /// <summary>
        /// A convenience enum so that we can easily locate the shader we want by name.
        /// </summary>
        public enum EShaderType
        {
            ShaderType_Invalid = 0,
            ShaderType_Pointset_Test,     // Create a test shader that's always black for each vertex - for debugging. Applied to Pointsets.
            ShaderType_Pointset_Color,    // Create a basic colored shader - for Pointsets.
            ShaderType_Lineset_Test,      // Same as Pointset, but for lines.
            ShaderType_Lineset_Color,
            ShaderType_TriangleSet_Test,      // Same as Pointset, but for triangles.
            ShaderType_TriangleSet_Color,
            ShaderType_TriangleSet_Texture,
        }

        public const string VERTEX_SHADER_POSTFIX = "_VertexShader";
        public const string FRAGMENT_SHADER_POSTFIX = "_FragmentShader";

        public const string JS_ATTRIBUTE_VERTEX_POSITION = "vertPos";   // vertex attribute for position
        public const string JS_ATTRIBUTE_VERTEX_COLOR = "vertColor";    // vertex attribute for color
        public const string JS_ATTRIBUTE_VERTEX_TEXCOORD = "vertTexCoord";  // vertex attribute for tex coords

        public const string JS_UNIFORM_MODEL_MATRIX = "modelMatrix";
        public const string JS_UNIFORM_VIEW_MATRIX = "viewMatrix";
        public const string JS_UNIFORM_PROJECTION_MATRIX = "projectionMatrix";

        public const string JS_UNIFORM_TEXTURE_SAMPLER_2D = "texSampler2D";

        protected string mShaderName = "";
        protected EShaderType mType;
        protected int mMeshAttributes;

        protected ShaderBase()
        { }

        /// <summary>
        /// Creates a global enumeration for mesh attributes. This allows the mesh attributes to be accessed from javascript without
        /// any sort of hardcoded fear on our end that we might need to adjust attribute access if we reconfigure the attribute accesses.
        /// </summary>
        public static void GetGlobalMeshAttributeEnum(ref StringBuilder outstr, ref Indent indent)
        {
            // This emits a JavaScript object literal whose keys are the enum names and whose
            // values are the bit values. Renaming an enum member therefore changes the generated
            // script.
            outstr.Append(indent.String).Append("var EMeshAttributes = \n").Append(indent.OpenBlock(1, '{'));

            // The true enum - nice and easy.
            foreach (EMeshAttributes attr in Enum.GetValues(typeof(EMeshAttributes)))
            {
                outstr.Append(indent.String).Append(attr).Append(" : ").Append((int)attr).Append(",\n");
            }

            outstr.Append(indent.CloseBlock(1, '}'));
        }

        /// <summary>
        /// Returns the javascript-passed-through name of the mesh attribute - allows consolidation of mesh attributes into a single access
        /// point in case we want to change them later.
        /// </summary>
        public static string GetAttributeName(EMeshAttributes meshAttr)
        {
            // Values that are not exactly one known attribute, including combined flags, return
            // "INVALID".
            string attrString = "INVALID";
            switch (meshAttr)
            {
                case EMeshAttributes.MeshAttr_Position:
                    attrString = ShaderBase.JS_ATTRIBUTE_VERTEX_POSITION;
                    break;

                case EMeshAttributes.MeshAttr_Color:
                    attrString = ShaderBase.JS_ATTRIBUTE_VERTEX_COLOR;
                    break;

                case EMeshAttributes.MeshAttr_TexCoord:
                    attrString = ShaderBase.JS_ATTRIBUTE_VERTEX_TEXCOORD;
                    break;
            }
            return attrString;
        }

        /// <summary>
        /// Returns the plane name of the shader as provided by the derived shader implementation.
        /// </summary>
        public string Name
        {
            get { return mShaderName; }
        }

        /// <summary>
        /// Returns the name of the shader's vertex shader component - used to generate a generic shader.
        /// </summary>
        public string VertexShaderName
        {
            // The JavaScript side looks up the vertex and fragment shader pieces by these derived
            // names, so Name must be unique for each shader.
            get { return (Name + ShaderBase.VERTEX_SHADER_POSTFIX); }
        }

        /// <summary>
        /// Returns the name of the shader's fragment shader component - used to generate a generic shader.
        /// </summary>
        public string FragmentShaderName
        {
            get { return (Name + ShaderBase.FRAGMENT_SHADER_POSTFIX); }
        }

        /// <summary>
        /// Returns the mesh attributes that are used with this shader. The actual mesh configuration might have more attributes defined,
        /// but the shader doesn't rely on them and can ignore them.
        /// </summary>
        public int UsedMeshAttributes
        {
            get { return mMeshAttributes; }
        }

        /// <summary>
        /// Returns the internal type enum for the shader.
        /// </summary>
        public EShaderType ShaderType
        {
            get { return mType; }
        }

        /// <summary>
        /// Returns the vertex shader source (a combination of javascript/html and GLES shading language) that defines the vertex
        /// shader component of the shader.
        /// </summary>
        public abstract void GetVertexShader(ref StringBuilder outstr);

        /// <summary>
        /// Returns the fragment shader source (a combination of javascript/html and GLES shading language) that defines the fragment
        /// shader component of the shader.
        /// </summary>
        public abstract void GetFragmentShader(ref StringBuilder outstr);
    }

    /// <summary>
    /// A simple black lines shader - used as a "Test" shader that simply provides us with the ability to I/D stuff as-we-go, 
    /// but the shader is essentially thrown away.
    /// </summary>
    sealed class LinesetShader_Test : ShaderBase
    {
        public LinesetShader_Test()
        {
            mType = EShaderType.ShaderType_Lineset_Test;
            mShaderName = "Lineset_Test";
            mMeshAttributes = (int)EMeshAttributes.MeshAttr_Position;
        }

        public override void GetVertexShader(ref StringBuilder outstr)
        {
            // The base indent is two levels of four spaces so that the shader text lines up inside
            // the surrounding page markup.
            Indent ind = new Indent(4, "\n");
            ind.More(2);

            outstr.Append("\n");
            outstr.Append(ind.String).Append("attribute vec3 ").Append(ShaderBase.JS_ATTRIBUTE_VERTEX_POSITION).Append(";\n\n");

            outstr.Append(ind.String).Append("uniform mat4 ").Append(ShaderBase.JS_UNIFORM_MODEL_MATRIX).Append(";\n");
            outstr.Append(ind.String).Append("uniform mat4 ").Append(ShaderBase.JS_UNIFORM_VIEW_MATRIX).Append(";\n");
            outstr.Append(ind.String).Append("uniform mat4 ").Append(ShaderBase.JS_UNIFORM_PROJECTION_MATRIX).Append(";\n\n");

            outstr.Append(ind.String).Append("void main(void)\n").Append(ind.OpenBlock(1, '{'));
            {
                // The product is applied right to left, model first, then view, then projection.
                // Reversing this order changes the transform.
                outstr.Append(ind.String).Append("mat4 MVP = ").Append(ShaderBase.JS_UNIFORM_PROJECTION_MATRIX).Append(" * ").
                    Append(ShaderBase.JS_UNIFORM_VIEW_MATRIX).Append(" * ").Append(ShaderBase.JS_UNIFORM_MODEL_MATRIX).Append(";\n");
                outstr.Append(ind.String).Append("gl_Position = MVP * vec4(").Append(ShaderBase.JS_ATTRIBUTE_VERTEX_POSITION).Append(", 1.0);\n");
            }
            outstr.Append(ind.CloseBlock(1, '}'));
        }

        public override void GetFragmentShader(ref StringBuilder outstr)
        {
            Indent ind = new Indent(4, "\n");
            ind.More(2);

            outstr.Append("\n");
            // WebGL fragment shaders have no default float precision, so this line must come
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
    /// A lines-with-basic-color shader. Reads color data in per-vertex, applies it to the lines.
    /// </summary>
    sealed class LinesetShader_Color : ShaderBase
    {
        public LinesetShader_Color()
        {
            mType = EShaderType.ShaderType_Lineset_Color;
            mShaderName = "Lineset_Color";
            mMeshAttributes = ((int)EMeshAttributes.MeshAttr_Position | (int)EMeshAttributes.MeshAttr_Color);
        }

        public override void GetVertexShader(ref StringBuilder outstr)
        {
            Indent ind = new Indent(4, "\n");
            ind.More(2);

            outstr.Append("\n");
            outstr.Append(ind.String).Append("attribute vec3 ").Append(ShaderBase.JS_ATTRIBUTE_VERTEX_POSITION).Append(";\n");
            // The colour attribute is a vec4, so colours must be supplied with alpha, as
            // VertexColor always is.
            outstr.Append(ind.String).Append("attribute vec4 ").Append(ShaderBase.JS_ATTRIBUTE_VERTEX_COLOR).Append(";\n\n");

            outstr.Append(ind.String).Append("uniform mat4 ").Append(ShaderBase.JS_UNIFORM_MODEL_MATRIX).Append(";\n");
            outstr.Append(ind.String).Append("uniform mat4 ").Append(ShaderBase.JS_UNIFORM_VIEW_MATRIX).Append(";\n");
            outstr.Append(ind.String).Append("uniform mat4 ").Append(ShaderBase.JS_UNIFORM_PROJECTION_MATRIX).Append(";\n\n");

            // The varying name must match exactly in the fragment shader, or the program fails to
            // link.
            outstr.Append(ind.String).Append("varying vec4 fragColor;\n\n");

            outstr.Append(ind.String).Append("void main(void)\n").Append(ind.OpenBlock(1, '{'));
            {
                outstr.Append(ind.String).Append("fragColor = ").Append(ShaderBase.JS_ATTRIBUTE_VERTEX_COLOR).Append(";\n\n");
                outstr.Append(ind.String).Append("mat4 MVP = ").Append(ShaderBase.JS_UNIFORM_PROJECTION_MATRIX).Append(" * ").
                    Append(ShaderBase.JS_UNIFORM_VIEW_MATRIX).Append(" * ").Append(ShaderBase.JS_UNIFORM_MODEL_MATRIX).Append(";\n");
                outstr.Append(ind.String).Append("gl_Position = MVP * vec4(").Append(ShaderBase.JS_ATTRIBUTE_VERTEX_POSITION).Append(", 1.0);\n");
            }
            outstr.Append(ind.CloseBlock(1, '}'));
        }

        public override void GetFragmentShader(ref StringBuilder outstr)
        {
            Indent ind = new Indent(4, "\n");
            ind.More(2);

            outstr.Append("\n");
            outstr.Append(ind.String).Append("precision mediump float;\n\n");
            outstr.Append(ind.String).Append("varying vec4 fragColor;\n\n");

            outstr.Append(ind.String).Append("void main(void)\n").Append(ind.OpenBlock(1, '{'));
            {
                outstr.Append(ind.String).Append("gl_FragColor = fragColor;\n");
            }
            outstr.Append(ind.CloseBlock(1, '}'));
        }
    }
}
