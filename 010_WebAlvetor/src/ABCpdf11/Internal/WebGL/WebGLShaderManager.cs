using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml;
#if !MODELTESTER

namespace WebAlvetor.ABCpdf11.Internal.WebGL
{
    internal sealed class WebGLShaderManager
    {
        List<ShaderBase> mCreatedShaders;



        public WebGLShaderManager()
        {
            mCreatedShaders = new List<ShaderBase>();
        }



        /// <summary>
        /// Getter function for our shaders(which are represented by ShaderBase - derived instances).
        /// It will either output a new instance according to the passed flags and type, or if an instance with the same
        /// type already exists, it will return it.
        /// </summary>
        public int GetCreateShaderForType( ShaderBase.ShaderType type, ShaderBase.ShaderCreationFlags flags = ShaderBase.ShaderCreationFlags.None )
        {
            int existingShaderIdx = FindShaderForType( type );
            if( existingShaderIdx != -1 )
            {
                return existingShaderIdx;
            }
            
            // this instance (shader) do not exist yet, create it.
            ShaderBase newShader = null;
            switch( type )
            {
                case ShaderBase.ShaderType.Pointset_Test:
                    newShader = new PointsetShader_Test( flags );
                    break;
                case ShaderBase.ShaderType.Pointset_Color:
                    newShader = new PointsetShader_Color( flags );
                    break;
                case ShaderBase.ShaderType.Lineset_Test:
                    newShader = new LinesetShader_Test( flags );
                    break;
                case ShaderBase.ShaderType.Lineset_Color:
                    newShader = new LinesetShader_Color( flags );
                    break;
                case ShaderBase.ShaderType.TriangleSet_Test:
                    newShader = new TriangleSetShader_Test( flags );
                    break;
                case ShaderBase.ShaderType.TriangleSet_Color:
                    newShader = new TriangleSetShader_Color( flags );
                    break;
                case ShaderBase.ShaderType.TriangleSet_Texture:
                    newShader = new TriangleSetShader_Texture( flags );
                    break;

                case ShaderBase.ShaderType.TriangleSet_Color_Light:
                    newShader = new TriangleSetShader_Color_Light( flags );
                    break;

                case ShaderBase.ShaderType.TriangleSet_Texture_Light:
                    newShader = new TriangleSetShader_Texture_Light( flags );
                    break;

                default:
                    throw new GraphicsException( "WebGLShaderManager.GetShaderForType() - invalid shader type!" );
            }

            int index = mCreatedShaders.Count;
            mCreatedShaders.Add( newShader );

            return index;
        }


        public void WriteEmbeddedShaders( XmlWriter writer )
        {
            foreach( ShaderBase shader in mCreatedShaders )
            {
                WriteVertexShaderEmbedded(writer, shader);
                WriteFragmentShadersEmbedded(writer, shader);
            }
        }

        public void GetShadersAsJSON(ref StringBuilder outstr)
        {
            Indent shadersJsonIndent = new Indent(4, " \\\n");

            outstr.Append(shadersJsonIndent.LineDelimiter).Append(shadersJsonIndent.OpenBlock(1, '{')); // {
            outstr.Append(shadersJsonIndent.String).Append("\"Shaders\":").Append(shadersJsonIndent.LineDelimiter).Append(shadersJsonIndent.OpenBlock(1, '{')); // "Shaders": {

            Indent shadersContentIndent = new Indent(4, "\\\\n");
            for( int i = 0; i < mCreatedShaders.Count; i++ )
            {
                ShaderBase shader = mCreatedShaders[i];
                outstr.Append( shadersJsonIndent.String ).Append( "\"" ).Append( shader.Name ).Append( "\":" ).Append( shadersJsonIndent.LineDelimiter );
                outstr.Append( shadersJsonIndent.OpenBlock( 1, '{' ) ); // "<SHADER_NAME>: {
                
                // Write the shader code
                outstr.Append( shadersJsonIndent.String ).Append( "\"VertexShader\": \"" );
                shader.GetVertexShader( ref outstr, ref shadersContentIndent );
                outstr.Append( "\"," ).Append( shadersJsonIndent.LineDelimiter );

                outstr.Append( shadersJsonIndent.String ).Append( "\"FragmentShader\": \"" );
                shader.GetFragmentShader( ref outstr, ref shadersContentIndent );
                outstr.Append( "\"" ).Append( shadersJsonIndent.LineDelimiter );


                // If it's not the last one, we need to put a comma at the end!
                if( i < mCreatedShaders.Count - 1 ) 
                {
                    outstr.Append( shadersJsonIndent.CloseBlock( 0, '}' ) ).Append( "," ).Append( shadersJsonIndent.LineDelimiter ); // "TriangleSetShaderTexture": { }
                }
                else
                {
                    outstr.Append( shadersJsonIndent.CloseBlock( 1, '}' ) );
                }
            }
            outstr.Append( shadersJsonIndent.CloseBlock( 1, '}' ) ).Append( shadersJsonIndent.CloseBlock( 1, '}' ) );
        }

        public void WriteExternalShaders( XmlWriter writer, string shadersID, string shadersVariableID, string assetFolder, string assetFolderRelative )
        {
            // StringBuilder for all shaders
            StringBuilder shadersContent = new StringBuilder();

            GetShadersAsJSON( ref shadersContent );

            // Attach the content to a global variable inside a separate script file, named after the passed ID
            string shadersContentFilename = ( "content_" + shadersID + ".js" );
            string shadersContentFilePath = System.IO.Path.Combine( assetFolder, shadersContentFilename );
            string shadersContentFilePathRelative;

            using( System.IO.StreamWriter contentFileWriter = new System.IO.StreamWriter( shadersContentFilePath ) )
            {
                string fileContents = ( "var " + shadersVariableID + " = '" + shadersContent.ToString() + "';" );
                
                contentFileWriter.Write( fileContents );
                contentFileWriter.Close();
            }
            shadersContentFilePathRelative = System.IO.Path.Combine( assetFolderRelative, shadersContentFilename );

            // create the shaders <script> element
            writer.WriteStartElement( "script" );
            writer.WriteAttributeString( "type", "text/javascript" );
            writer.WriteAttributeString( "src", shadersContentFilePathRelative );
            writer.WriteFullEndElement();
        }

        public void AddAllShaderHelperFunctions( ref StringBuilder outstr, ref Indent indent, bool embedded )
        {
            AddGetShaderScriptFunction( ref outstr, ref indent, embedded );
            AddShaderCompilerFunction( ref outstr, ref indent );
            AddCreateShaderProgramFunction( ref outstr, ref indent );
            AddGetShaderProgramFunction( ref outstr, ref indent );
        }

        public ShaderBase GetShader( int shaderIdx )
        {
            if( shaderIdx < 0 || shaderIdx >= mCreatedShaders.Count )
            {
                throw new GraphicsException( "WebGLShaderManager.GetShader() with invalid shaderIdx" );
            }

            return mCreatedShaders[shaderIdx];
        }


        void AddGetShaderScriptFunctionEmbedded( ref StringBuilder outstr, ref Indent indent )
        {
            outstr.Append( indent.String ).Append( "function getShaderScript(shaderName, shaderType)\n" ).Append( indent.OpenBlock(1, '{') );

            outstr.Append( indent.String ).Append( "var shaderID;\n" );

            outstr.Append( indent.String ).Append( "if( shaderType == gl.FRAGMENT_SHADER )\n" ).Append( indent.More(1) );
            outstr.Append( "shaderID = shaderName + \"_FragmentShader\";\n" );
            outstr.Append( indent.Less(1, false) ).Append( "else if( shaderType == gl.VERTEX_SHADER )\n" ).Append( indent.More(1) );
            outstr.Append( "shaderID = shaderName + \"_VertexShader\";\n\n" );

            outstr.Append( indent.Less(1, true) ).Append( indent.String ).Append( "var shaderScript = document.getElementById(shaderID);\n" );
            outstr.Append( indent.String ).Append( "return shaderScript.text;\n" );

            outstr.Append( indent.CloseBlock( 2, '}' ) );
        }

        void AddGetShaderScriptFunctionExternal( ref StringBuilder outstr, ref Indent indent )
        {
            outstr.Append( indent.String ).Append( "function getShaderScript(shaderName, shaderType)\n" ).Append( indent.OpenBlock(1,'{') );

            outstr.Append( indent.String ).Append( "if( Shaders.jRoot === undefined )\n" ).Append( indent.More(1) );
            outstr.Append( "Shaders.jRoot = JSON.parse(shadersJson);\n\n" );

            outstr.Append( indent.Less(1, true) ).Append( indent.String ).Append( "var jShaders = Shaders.jRoot.Shaders;\n" );
            outstr.Append( indent.String ).Append( "var shaderObj = jShaders[shaderName];\n\n" );

            outstr.Append( indent.String ).Append( "var shaderScript;\n" );
            outstr.Append( indent.String ).Append( "if( shaderType == gl.FRAGMENT_SHADER )\n" ).Append( indent.More(1) );
            outstr.Append( "shaderScript = shaderObj.FragmentShader;\n" );
            outstr.Append( indent.Less(1, false) ).Append( "else if( shaderType == gl.VERTEX_SHADER )\n" ).Append( indent.More(1) );
            outstr.Append( "shaderScript = shaderObj.VertexShader;\n\n" );

            outstr.Append( indent.Less(1, true) ).Append( indent.String ).Append( "return shaderScript;\n" );
            outstr.Append( indent.CloseBlock(2, '}') );
        }

        void AddGetShaderScriptFunction( ref StringBuilder outstr, ref Indent indent, bool embedded )
        {
            if( embedded )
            {
                AddGetShaderScriptFunctionEmbedded( ref outstr, ref indent );
            }
            else
            {
                AddGetShaderScriptFunctionExternal( ref outstr, ref indent );
            }
        }

        void AddShaderCompilerFunction( ref StringBuilder outstr, ref Indent indent )
        {
            outstr.Append( indent.String ).Append( "function compileShader(shaderName, shaderType)\n" ).Append( indent.OpenBlock(1,'{') );

            outstr.Append( indent.String ).Append( "var source = getShaderScript(shaderName, shaderType);\n" );
            outstr.Append( indent.String ).Append( "var shader = gl.createShader(shaderType);\n" );
            outstr.Append( indent.String ).Append( "gl.shaderSource(shader, source);\n\n" );

            outstr.Append( indent.String ).Append( "gl.compileShader(shader);\n\n" );

            outstr.Append( indent.String ).Append( "if( !gl.getShaderParameter(shader, gl.COMPILE_STATUS) )\n" ).Append( indent.OpenBlock(1,'{') );
            outstr.Append( indent.String ).Append( "var shaderInfo = shaderName + \"(\" + (shaderType == gl.VERTEX_SHADER ? \"VS\" : \"FS\") + \")\";\n" );
            outstr.Append( indent.String ).Append( "var msg = \"Error compiling shader '\" + shaderInfo + \"': '\" + gl.getShaderInfoLog(shader) + \"'\";\n" );
            outstr.Append( indent.String ).Append( "alert(msg);\n" );
            outstr.Append( indent.String ).Append( "return null;\n" );
            outstr.Append( indent.CloseBlock(2, '}') );
            
            outstr.Append( indent.String ).Append( "return shader;\n" );

            outstr.Append( indent.CloseBlock( 2, '}' ) );
        }

        void AddCreateShaderProgramFunction( ref StringBuilder outstr, ref Indent indent )
        {
            outstr.Append( indent.String ).Append( "function createShaderProgram(shaderName)\n" ).Append( indent.OpenBlock(1,'{') );

            outstr.Append( indent.String ).Append( "var vertexShader = compileShader(shaderName, gl.VERTEX_SHADER);\n" );
            outstr.Append( indent.String ).Append( "var fragmentShader = compileShader(shaderName, gl.FRAGMENT_SHADER);\n" );

            outstr.Append( indent.String ).Append( "if( !vertexShader || !fragmentShader )\n" ).Append( indent.CreateSimpleBlock( "return null;\n", 1, '{', '}' ) );

            outstr.Append( indent.String ).Append( "var shaderProgram = gl.createProgram();\n" );
            outstr.Append( indent.String ).Append( "gl.attachShader(shaderProgram, vertexShader);\n" );
            outstr.Append( indent.String ).Append( "gl.attachShader(shaderProgram, fragmentShader);\n" );
            outstr.Append( indent.String ).Append( "gl.linkProgram(shaderProgram);\n\n" );
            outstr.Append( indent.String ).Append( "if( !gl.getProgramParameter(shaderProgram, gl.LINK_STATUS) )\n" ).Append( indent.OpenBlock(1,'{') );
            outstr.Append( indent.String ).Append( "var msg = \"Error linking program '\" + shaderName + \"': '\" + gl.getProgramInfoLog(shaderProgram) + \"'\";\n" );
            outstr.Append( indent.String ).Append( "alert(msg);\n" );
            outstr.Append( indent.String ).Append( "return null;\n" );
            outstr.Append( indent.CloseBlock(1,'}') );
            outstr.Append( indent.String ).Append( "return shaderProgram;\n" );

            outstr.Append( indent.CloseBlock( 2, '}' ) );
        }

        void AddGetShaderProgramFunction( ref StringBuilder outstr, ref Indent indent )
        {
            outstr.Append( indent.String ).Append( "function getShaderProgram(shaderName, meshAttrs, meshUnis)\n" ).Append( indent.OpenBlock(1,'{') );

            outstr.Append( indent.String ).Append( "if( Shaders[shaderName] == null )\n" ).Append( indent.OpenBlock(1,'{') );
            outstr.Append( indent.String ).Append( "var program = createShaderProgram(shaderName);\n\n" );

            outstr.Append( indent.String ).Append( "Shaders[shaderName] = new Object();\n" );
            outstr.Append( indent.String ).Append( "Shaders[shaderName].name = shaderName;\n" );
            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader = new Object();\n" );
            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader.program = program;\n\n" );

            outstr.Append( indent.String ).Append( "gl.useProgram(program);\n\n" );


            foreach( ShaderBase.MeshAttributes attr in Enum.GetValues( typeof( ShaderBase.MeshAttributes ) ) )
            {
                string attrName = ShaderBase.GetAttributeName( attr );

                outstr.Append( indent.String ).Append( "if( meshAttrs & " ).Append( EnumAnalyzer<ShaderBase.MeshAttributes>.WriteTypeAndValueString(attr) ).Append( " )\n" ).Append( indent.OpenBlock(1,'{') );
                outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( attrName ).Append( "Attribute = gl.getAttribLocation(program, \"" ).Append( attrName ).Append( "\");\n" );
                outstr.Append( indent.String ).Append( "gl.enableVertexAttribArray(Shaders[shaderName].shader." ).Append( attrName ).Append( "Attribute);\n" );
                outstr.Append( indent.CloseBlock(2,'}') );
            }

            foreach( ShaderBase.MeshUniforms uni in Enum.GetValues( typeof( ShaderBase.MeshUniforms ) ) )
            {
                string uniName = ShaderBase.GetUniformName( uni );

                outstr.Append( indent.String ).Append( "if( meshUnis & " ).Append( EnumAnalyzer<ShaderBase.MeshUniforms>.WriteTypeAndValueString( uni ) ).Append( " )\n" ).Append( indent.OpenBlock(1,'{') );
                outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( uniName ).Append( "Uniform = gl.getUniformLocation(program, \"" ).Append( uniName ).Append( "\");\n" );
                outstr.Append( indent.CloseBlock(2,'}') );
            }

            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( ShaderBase.JS_UNIFORM_PROJECTION_MATRIX ).Append( "Uniform = gl.getUniformLocation(program, \"" ).Append( ShaderBase.JS_UNIFORM_PROJECTION_MATRIX ).Append( "\");\n" );
            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( ShaderBase.JS_UNIFORM_VIEW_MATRIX ).Append( "Uniform = gl.getUniformLocation(program, \"" ).Append( ShaderBase.JS_UNIFORM_VIEW_MATRIX ).Append( "\");\n" );
            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( ShaderBase.JS_UNIFORM_INVERSE_VIEW_MATRIX ).Append( "Uniform = gl.getUniformLocation(program, \"" ).Append( ShaderBase.JS_UNIFORM_INVERSE_VIEW_MATRIX ).Append( "\");\n" );
            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( ShaderBase.JS_UNIFORM_MODEL_MATRIX ).Append( "Uniform = gl.getUniformLocation(program, \"" ).Append( ShaderBase.JS_UNIFORM_MODEL_MATRIX ).Append("\");\n" );
            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( ShaderBase.JS_UNIFORM_NORMAL_MATRIX ).Append( "Uniform = gl.getUniformLocation(program, \"" ).Append( ShaderBase.JS_UNIFORM_NORMAL_MATRIX ).Append( "\");\n\n" );

            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( ShaderBase.JS_UNIFORM_LIGHT_INSTANCE ).Append( ShaderBase.JS_UNIFORM_LIGHT_FLAGS ).Append( "Uniform = gl.getUniformLocation(program, \"" ).Append( ShaderBase.JS_UNIFORM_LIGHT_INSTANCE ).Append(".").Append(ShaderBase.JS_UNIFORM_LIGHT_FLAGS).Append("\");\n" );
            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( ShaderBase.JS_UNIFORM_LIGHT_INSTANCE ).Append( ShaderBase.JS_UNIFORM_LIGHT_POSITION ).Append( "Uniform = gl.getUniformLocation(program, \"" ).Append( ShaderBase.JS_UNIFORM_LIGHT_INSTANCE ).Append(".").Append(ShaderBase.JS_UNIFORM_LIGHT_POSITION).Append("\");\n" );
            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( ShaderBase.JS_UNIFORM_LIGHT_INSTANCE ).Append( ShaderBase.JS_UNIFORM_LIGHT_AMBIENT ).Append( "Uniform = gl.getUniformLocation(program, \"" ).Append( ShaderBase.JS_UNIFORM_LIGHT_INSTANCE ).Append(".").Append(ShaderBase.JS_UNIFORM_LIGHT_AMBIENT).Append("\");\n" );
            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( ShaderBase.JS_UNIFORM_LIGHT_INSTANCE ).Append( ShaderBase.JS_UNIFORM_LIGHT_DIFFUSE ).Append( "Uniform = gl.getUniformLocation(program, \"" ).Append( ShaderBase.JS_UNIFORM_LIGHT_INSTANCE ).Append(".").Append(ShaderBase.JS_UNIFORM_LIGHT_DIFFUSE).Append("\");\n" );
            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( ShaderBase.JS_UNIFORM_LIGHT_INSTANCE ).Append( ShaderBase.JS_UNIFORM_LIGHT_SPECULAR ).Append( "Uniform = gl.getUniformLocation(program, \"" ).Append( ShaderBase.JS_UNIFORM_LIGHT_INSTANCE ).Append(".").Append(ShaderBase.JS_UNIFORM_LIGHT_SPECULAR).Append("\");\n\n" );

            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( ShaderBase.JS_UNIFORM_MATERIAL_INSTANCE ).Append( ShaderBase.JS_UNIFORM_MATERIAL_SPECULAR ).Append( "Uniform = gl.getUniformLocation(program, \"" ).Append( ShaderBase.JS_UNIFORM_MATERIAL_INSTANCE ).Append(".").Append(ShaderBase.JS_UNIFORM_MATERIAL_SPECULAR).Append("\");\n" );
            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( ShaderBase.JS_UNIFORM_MATERIAL_INSTANCE ).Append( ShaderBase.JS_UNIFORM_MATERIAL_OPACITY ).Append( "Uniform = gl.getUniformLocation(program, \"" ).Append( ShaderBase.JS_UNIFORM_MATERIAL_INSTANCE ).Append(".").Append(ShaderBase.JS_UNIFORM_MATERIAL_OPACITY).Append( "\");\n" );
            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( ShaderBase.JS_UNIFORM_MATERIAL_INSTANCE ).Append( ShaderBase.JS_UNIFORM_MATERIAL_SHININESS).Append(  "Uniform = gl.getUniformLocation(program, \"" ).Append( ShaderBase.JS_UNIFORM_MATERIAL_INSTANCE ).Append(".").Append(ShaderBase.JS_UNIFORM_MATERIAL_SHININESS).Append("\");\n" );
            outstr.Append( indent.String ).Append( "Shaders[shaderName].shader." ).Append( ShaderBase.JS_UNIFORM_MATERIAL_INSTANCE ).Append( ShaderBase.JS_UNIFORM_MATERIAL_DOUBLESIDED ).Append( "Uniform = gl.getUniformLocation(program, \"" ).Append( ShaderBase.JS_UNIFORM_MATERIAL_INSTANCE ).Append(".").Append(ShaderBase.JS_UNIFORM_MATERIAL_DOUBLESIDED).Append("\");\n" );

            outstr.Append( indent.CloseBlock(1,'}') );

            outstr.Append( indent.String ).Append( "return Shaders[shaderName].shader;\n" );

            outstr.Append( indent.CloseBlock( 2, '}' ) );
        }


        int FindShaderForType( ShaderBase.ShaderType type )
        {
            for( int i = 0; i < mCreatedShaders.Count; i++ )
            {
                if( mCreatedShaders[i].Type == type )
                {
                    return i;
                }
            }

            // not found
            return -1;
        }


        void WriteVertexShaderEmbedded( XmlWriter writer, ShaderBase shader )
        {
            writer.WriteStartElement( "script" );
            writer.WriteAttributeString( "id", shader.VertexShaderName );
            writer.WriteAttributeString( "type", "x-shader/x-vertex" );

            StringBuilder outstr = new StringBuilder(); outstr.Append( "\n" );
            Indent indent = new Indent( 4, "\n" ); indent.More( 2 );
            shader.GetVertexShader( ref outstr, ref indent );

            writer.WriteRaw( outstr.ToString() );
            writer.WriteFullEndElement();
        }

        void WriteFragmentShadersEmbedded( XmlWriter writer, ShaderBase shader )
        {
            writer.WriteStartElement( "script" );
            writer.WriteAttributeString( "id", shader.FragmentShaderName );
            writer.WriteAttributeString( "type", "x-shader/x-fragment" );

            StringBuilder outstr = new StringBuilder(); outstr.Append( "\n" );
            Indent indent = new Indent( 4, "\n" ); indent.More( 2 );
            shader.GetFragmentShader( ref outstr, ref indent );

            writer.WriteRaw( outstr.ToString() );
            writer.WriteFullEndElement();
        }
    }
}
#endif
