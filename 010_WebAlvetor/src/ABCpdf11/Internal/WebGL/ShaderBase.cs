using System;
using System.Text;
#if !MODELTESTER

namespace WebAlvetor.ABCpdf11.Internal.WebGL
{
    internal abstract class ShaderBase
    {
        //
        // TYPES: The following types are used for enumerating shaders, static data that they use, and input data
        //
        public enum ShaderType
        {
            Invalid = 0,
            Pointset_Test,
            Pointset_Color,
            Lineset_Test,
            Lineset_Color,
            TriangleSet_Test,
            TriangleSet_Color,
            TriangleSet_Texture,
            TriangleSet_Color_Light,
            TriangleSet_Texture_Light
        }

        [Flags]
        public enum MeshAttributes
        {
            Position = 1,           // vec3 attribute
            Color = 2,              // vec4 attribute
            TexCoord = 4,           // vec2 attribute
            Normal = 8,             // vec3 attribute
            Tangent = 16,           // vec3 attribute
            Bitangent = 32,         // vec3 attribute
            NormalMapCoord = 64     // vec2 attribute
        }

        
        [Flags]
        public enum MeshUniforms
        {
            DiffuseTexture = 1,     // sampler2D = Diffuse texture
            NormalMap = 2           // sampler2D = NormalMap texture
        }
        


        [Flags]
        public enum ShaderCreationFlags
        {
            None = 0,
            UseNormalMaps = 1
        }


        //
        // UTIL & CONSTANTS: Various utility functions, constants for variable names inside the shader, and constants for pre-defined shader invariant variables
        //


        // Constant strings used to find shaders inside the JSON representation
        public const string VERTEX_SHADER_POSTFIX = "_VertexShader";
        public const string FRAGMENT_SHADER_POSTFIX = "_FragmentShader";

        public const string JS_ATTRIBUTE_VERTEX_POSITION = "vertPos";
        public const string JS_ATTRIBUTE_VERTEX_COLOR = "vertColor";
        public const string JS_ATTRIBUTE_VERTEX_TEXCOORD = "vertTexCoord";
        public const string JS_ATTRIBUTE_VERTEX_NORMAL = "vertNormal";
        public const string JS_ATTRIBUTE_VERTEX_TANGENT = "vertTangent";
        public const string JS_ATTRIBUTE_VERTEX_BITANGENT = "vertBitangent";
        public const string JS_ATTRIBUTE_VERTEX_NORMALMAPCOORD = "vertNormalMapCoord";

        public const string JS_UNIFORM_TEXTURE_SAMPLER_2D = "texSampler2D";     // diffuse texture
        public const string JS_UNIFORM_NORMAL_SAMPLER = "normalSampler";
        public const string JS_UNIFORM_MODEL_MATRIX = "modelMatrix";
        public const string JS_UNIFORM_VIEW_MATRIX = "viewMatrix";
        public const string JS_UNIFORM_INVERSE_VIEW_MATRIX = "inverseViewMatrix";
        public const string JS_UNIFORM_PROJECTION_MATRIX = "projectionMatrix";
        public const string JS_UNIFORM_NORMAL_MATRIX = "normalMatrix";
        public const string JS_UNIFORM_LIGHT_INSTANCE = "light";
        public const string JS_UNIFORM_LIGHT_FLAGS = "flags";
        public const string JS_UNIFORM_LIGHT_POSITION = "position";
        public const string JS_UNIFORM_LIGHT_AMBIENT = "ambient";
        public const string JS_UNIFORM_LIGHT_DIFFUSE = "diffuse";
        public const string JS_UNIFORM_LIGHT_SPECULAR = "specular";
        public const string JS_UNIFORM_MATERIAL_INSTANCE = "material";
        public const string JS_UNIFORM_MATERIAL_SPECULAR = "specular";
        public const string JS_UNIFORM_MATERIAL_OPACITY = "opacity";
        public const string JS_UNIFORM_MATERIAL_SHININESS = "shininess";
        public const string JS_UNIFORM_MATERIAL_DOUBLESIDED = "doublesided";


        public enum LightTypes
        {
            Directional = 0,
            Point,
            Spot
        }


        public static string GetAttributeName( MeshAttributes meshAttr )
        {
            string jsAttrName = "INVALID";
            switch( meshAttr )
            {
                case MeshAttributes.Position:
                    jsAttrName = JS_ATTRIBUTE_VERTEX_POSITION;
                    break;
                case MeshAttributes.Color:
                    jsAttrName = JS_ATTRIBUTE_VERTEX_COLOR;
                    break;
                case MeshAttributes.TexCoord:
                    jsAttrName = JS_ATTRIBUTE_VERTEX_TEXCOORD;
                    break;
                case MeshAttributes.Normal:
                    jsAttrName = JS_ATTRIBUTE_VERTEX_NORMAL;
                    break;
                case MeshAttributes.Tangent:
                    jsAttrName = JS_ATTRIBUTE_VERTEX_TANGENT;
                    break;
                case MeshAttributes.Bitangent:
                    jsAttrName = JS_ATTRIBUTE_VERTEX_BITANGENT;
                    break;
                case MeshAttributes.NormalMapCoord:
                    jsAttrName = JS_ATTRIBUTE_VERTEX_NORMALMAPCOORD;
                    break;
            }

            return jsAttrName;
        }


        public static string GetAttributeGLSLType( MeshAttributes meshAttr )
        {
            string meshAttrType = "INVALID";
            switch( meshAttr )
            {
                case MeshAttributes.Position:
                    meshAttrType = "vec3";
                    break;
                case MeshAttributes.Color:
                    meshAttrType = "vec4";
                    break;
                case MeshAttributes.TexCoord:
                    meshAttrType = "vec2";
                    break;
                case MeshAttributes.Normal:
                    meshAttrType = "vec3";
                    break;
                case MeshAttributes.Tangent:
                    meshAttrType = "vec3";
                    break;
                case MeshAttributes.Bitangent:
                    meshAttrType = "vec3";
                    break;
                case MeshAttributes.NormalMapCoord:
                    meshAttrType = "vec2";
                    break;
            }
            
            return meshAttrType;
        }


        public static string GetUniformGLSLType( MeshUniforms meshUni )
        {
            string meshUniType = "INVALID";
            switch( meshUni )
            {
                case MeshUniforms.DiffuseTexture:
                case MeshUniforms.NormalMap:
                    meshUniType = "sampler2D";
                    break;
            }

            return meshUniType;
        }


        // Returns the name of a Mesh uniform inside a shader
        public static string GetUniformName( MeshUniforms meshUni )
        {
            string meshUniName = "INVALID";
            switch( meshUni )
            {
                case MeshUniforms.DiffuseTexture:
                    meshUniName = JS_UNIFORM_TEXTURE_SAMPLER_2D;
                    break;
                case MeshUniforms.NormalMap:
                    meshUniName = JS_UNIFORM_NORMAL_SAMPLER;
                    break;
            }

            return meshUniName;
        }


        public static string GetTextureUnit( MeshUniforms meshUni )
        {
            string meshUniTexUnit = "INVALID";
            switch( meshUni )
            {
                case MeshUniforms.DiffuseTexture:
                    meshUniTexUnit = "TEXTURE0";
                    break;
                case MeshUniforms.NormalMap:
                    meshUniTexUnit = "TEXTURE1";
                    break;
            }

            return meshUniTexUnit;
        }


        public static string GetTextureUnitIndex( MeshUniforms meshUni )
        {
            string meshUniTexUnit = "INVALID";
            switch( meshUni )
            {

                case MeshUniforms.DiffuseTexture:
                    meshUniTexUnit = "0";
                    break;
                case MeshUniforms.NormalMap:
                    meshUniTexUnit = "1";
                    break;
            }

            return meshUniTexUnit;
        }


        /// <summary>
        /// This tells what the texture's name (as a uniform) inside the exported mesh JSON is
        /// </summary>
        public static string GetMeshTextureField( MeshUniforms meshUni )
        {
            string meshField = "INVALID";
            switch( meshUni )
            {
                case MeshUniforms.DiffuseTexture:
                    meshField = JSONUtils.GetJSONFieldName( JSONUtils.JSONDataField.DiffuseTexture );
                    break;
                case MeshUniforms.NormalMap:
                    meshField = JSONUtils.GetJSONFieldName( JSONUtils.JSONDataField.NormalMap );
                    break;
            }

            return meshField;
        }


        //
        // MEMBERS: These members will be used by the derived classes
        //
        
        public string Name
        {
            get { return Type.ToString(); }
        }


        public string VertexShaderName
        {
            get { return ( Name + VERTEX_SHADER_POSTFIX ); }
        }


        public string FragmentShaderName
        {
            get { return ( Name + FRAGMENT_SHADER_POSTFIX ); }
        }

        public MeshAttributes UsedMeshAttributes { get; private set; }
        public MeshUniforms UsedMeshUniforms { get; private set; }
        public ShaderType Type { get; private set; }
        protected ShaderCreationFlags CreationFlags { get; private set; }


        //
        // SHADER FUNCTIONS: Here are the shader-related interface functions, these are as high level as possible
        //
        public abstract void GetVertexShader( ref StringBuilder outstr, ref Indent indent );
        public abstract void GetFragmentShader( ref StringBuilder outstr, ref  Indent indent );


        //
        // INTERNAL FUNCTIONS: Here are the shader-writing functions that are usually used internally.
        // They are technical functions that made writing new shaders easier, mostly eliminating the need for
        // repetition.
        //
        protected void WriteMediumPrecision( ref StringBuilder outstr, ref Indent indent, bool forFloat, bool forInt )
        {
            if( forFloat )
            {
                outstr.Append( indent.String ).Append( "precision mediump float;" ).Append( indent.LineDelimiter );
            }
            if( forInt )
            {
                outstr.Append( indent.String ).Append( "precision mediump int;" ).Append( indent.LineDelimiter );
            }

            outstr.Append( indent.LineDelimiter );
        }

        protected ShaderBase( ShaderType type, MeshAttributes meshAttr, MeshUniforms meshUniforms, ShaderCreationFlags createFlags = ShaderCreationFlags.None )
        {
            Type = type;
            UsedMeshAttributes = meshAttr;
            UsedMeshUniforms = meshUniforms;
            CreationFlags = createFlags;
        }

        protected void WriteUsedAttributes( ref StringBuilder outstr, ref Indent indent )
        {
            foreach( MeshAttributes meshAttr in Enum.GetValues( typeof( MeshAttributes ) ) )
            {
                if( ( UsedMeshAttributes & meshAttr ) != 0 )
                {
                    string attrName = GetAttributeName( meshAttr );
                    string attrType = GetAttributeGLSLType( meshAttr );

                    
                    outstr.Append( indent.String ).Append( "attribute " ).Append( attrType ).Append( " " ).Append( attrName ).Append( ";" ).Append( indent.LineDelimiter );
                }
            }

            outstr.Append( indent.LineDelimiter );
        }

        protected void WriteUsedUniforms( ref StringBuilder outstr, ref Indent indent )
        {
            bool usedAny = false;

            foreach( MeshUniforms meshUni in Enum.GetValues( typeof( MeshUniforms ) ) )
            {
                if( ( UsedMeshUniforms & meshUni ) != 0 )
                {
                    string uniformName = GetUniformName( meshUni );
                    string uniformType = GetUniformGLSLType( meshUni );

                    outstr.Append( indent.String ).Append( "uniform " ).Append( uniformType ).Append( " " ).Append( uniformName ).Append( ";" ).Append( indent.LineDelimiter );

                    usedAny = true;
                }
            }


            if( usedAny )
            {
                outstr.Append( indent.LineDelimiter );
            }
        }

        protected void WriteGeneralUniforms( ref StringBuilder outstr, ref Indent indent, bool modelMat, bool viewMat, bool projMat, bool normalMat, bool invViewMat, bool light, bool material )
        {
            if( modelMat )
            {
                outstr.Append( indent.String ).Append( "uniform mat4 " ).Append( JS_UNIFORM_MODEL_MATRIX ).Append( ";" ).Append( indent.LineDelimiter );
            }
            if( viewMat )
            {
                outstr.Append( indent.String ).Append( "uniform mat4 " ).Append( JS_UNIFORM_VIEW_MATRIX ).Append( ";" ).Append( indent.LineDelimiter );
            }
            if( projMat )
            {
                outstr.Append( indent.String ).Append( "uniform mat4 " ).Append( JS_UNIFORM_PROJECTION_MATRIX ).Append( ";" ).Append( indent.LineDelimiter );
            }
            if( normalMat )
            {
                outstr.Append( indent.String ).Append( "uniform mat3 " ).Append( JS_UNIFORM_NORMAL_MATRIX ).Append( ";" ).Append( indent.LineDelimiter );
            }
            if( invViewMat )
            {
                outstr.Append( indent.String ).Append( "uniform mat4 " ).Append( JS_UNIFORM_INVERSE_VIEW_MATRIX ).Append( ";" ).Append( indent.LineDelimiter );
            }
            if( light )
            {
                outstr.Append( indent.String ).Append( "uniform LightSource " ).Append( JS_UNIFORM_LIGHT_INSTANCE ).Append( ";" ).Append( indent.LineDelimiter );
            }
            if( material )
            {
                outstr.Append( indent.String ).Append( "uniform Material " ).Append( JS_UNIFORM_MATERIAL_INSTANCE ).Append( ";" ).Append( indent.LineDelimiter );
            }
           
            outstr.Append( indent.LineDelimiter );
        }
    }
}
#endif
