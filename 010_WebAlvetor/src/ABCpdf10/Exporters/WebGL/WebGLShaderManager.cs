/*
 * Holds at most one shader object per shader type and writes each one's vertex and fragment source
 * as script elements. It also generates the JavaScript helpers that compile, link and cache those
 * shaders at run time. GetCreateShaderForType appends a shader on first request and returns its
 * list position, which stays valid because the list only grows until Dispose; GetShader turns that
 * index back into the object. WriteAllShaderScripts writes markup through an XmlWriter, while
 * AddAllShaderHelperFunctions appends script text to a StringBuilder through a shared Indent and
 * leaves its level where it found it. The emitted compileShader looks up sources by element id and
 * script type, so the ids and types written here must match what it searches for.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;

namespace WebAlvetor.ABCpdf10.Exporters.WebGL
{
    internal sealed class WebGLShaderManager : IDisposable
    {
        #region Construction and Destruction

        /// <summary>
        /// Starts with no shaders, so indices are handed out from zero.
        /// </summary>
        public WebGLShaderManager()
        {
            mCreatedShaders = new List<ShaderBase>();
        }

        /// <summary>
        /// Calling Dispose again has no effect because of the null check. After disposal, any
        /// method that reads mCreatedShaders throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            if( mCreatedShaders != null )
            {
                mCreatedShaders.Clear();
                mCreatedShaders = null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Creates a shader of type 'type' if one does not already exist.
        /// </summary>
        /// <returns>
        ///     The index of the created shader.
        /// </returns>
        public int GetCreateShaderForType( ShaderBase.EShaderType type )
        {
            // An existing shader of the same type is reused, so each type appears at most once and
            // repeated requests return the same index.
            int shaderIdx = FindShaderForType( type );
            if( shaderIdx != -1 )
            {
                return shaderIdx;
            }

            ShaderBase shader = null;
            // Maps each listed type to its concrete shader class; any value not listed here raises
            // GraphicsException and nothing is added.
            switch( type )
            {
                case ShaderBase.EShaderType.ShaderType_Pointset_Test:
                    shader = new PointsetShader_Test();
                    break;
                case ShaderBase.EShaderType.ShaderType_Pointset_Color:
                    shader = new PointsetShader_Color();
                    break;
                case ShaderBase.EShaderType.ShaderType_Lineset_Test:
                    shader = new LinesetShader_Test();
                    break;
                case ShaderBase.EShaderType.ShaderType_Lineset_Color:
                    shader = new LinesetShader_Color();
                    break;
                case ShaderBase.EShaderType.ShaderType_TriangleSet_Test:
                    shader = new TriangleSetShader_Test();
                    break;
                case ShaderBase.EShaderType.ShaderType_TriangleSet_Color:
                    shader = new TriangleSetShader_Color();
                    break;
                case ShaderBase.EShaderType.ShaderType_TriangleSet_Texture:
                    shader = new TriangleSetShader_Texture();
                    break;
                default:
                    throw new GraphicsException( "WebGLShaderManager.GetShaderForType() - invalid shader type!" );
            }
            // The index is the count before Add; for example, the third distinct type requested
            // gets index 2.
            shaderIdx = mCreatedShaders.Count;
            mCreatedShaders.Add( shader );
            return shaderIdx;
        }

        /// <summary>
        /// Writes a vertex and a fragment script element for each shader, in creation order; with
        /// no shaders requested, nothing is written.
        /// </summary>
        public void WriteAllShaderScripts( XmlWriter writer )
        {
            foreach( ShaderBase shader in mCreatedShaders )
            {
                WriteVertexShader( writer, shader );
                WriteFragmentShaders( writer, shader );
            }
        }

        /// <summary>
        /// Emits compileShader, createShaderProgram and getShaderProgram in that order, and each
        /// calls the one emitted before it.
        /// </summary>
        public void AddAllShaderHelperFunctions( ref StringBuilder outstr, ref Indent indent )
        {
            AddShaderCompilerFunction( ref outstr, ref indent );
            AddCreateShaderProgramFunction( ref outstr, ref indent );
            AddGetShaderProgramFunction( ref outstr, ref indent );
        }

        /// <summary>
        /// Valid indices are those returned by GetCreateShaderForType, from 0 to Count-1; anything
        /// else raises GraphicsException.
        /// </summary>
        public ShaderBase GetShader( int shaderIdx )
        {
            if( shaderIdx < 0 || shaderIdx >= mCreatedShaders.Count )
            {
                throw new GraphicsException( "WebGLShaderManager.GetShader() with invalid shaderIdx" );
            }

            return mCreatedShaders[shaderIdx];
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Emits compileShader(gl, shaderID). It reads the script element's text, picks a fragment
        /// or vertex shader from the element's type, compiles it and returns the shader. It returns
        /// null when the element is missing, when its type is neither, or when compilation fails.
        /// </summary>
        private void AddShaderCompilerFunction( ref StringBuilder outstr, ref Indent indent )
        {
            // OpenBlock returns the brace at the current level and then indents, so the lines
            // after it come out one level deeper.
            outstr.Append( "\n" )
                  .Append( indent.String )
                  .Append( "function compileShader(gl, shaderID)\n" )
                  .Append( indent.OpenBlock() );

            // CreateSimpleBlock emits a braced one-line body and restores the level. At four
            // spaces it gives '    {\n        return null;\n    }\n'.
            outstr.Append( indent.String )
                  .Append( "var shaderScript = document.getElementById(shaderID);\n" )
                  .Append( indent.String )
                  .Append( "if( !shaderScript )\n" )
                  .Append( indent.CreateSimpleBlock( "return null;\n" ) );

            // These type strings must match the type attributes written by WriteVertexShader and
            // WriteFragmentShaders, or compileShader returns null.
            outstr.Append( "\n" )
                  .Append( indent.String )
                  .Append( "var shader;\n" )
                  .Append( indent.String )
                  .Append( "if( shaderScript.type == \"x-shader/x-fragment\" )\n" )
                  .Append( indent.CreateSimpleBlock( "shader = gl.createShader(gl.FRAGMENT_SHADER);\n" ) )
                  .Append( indent.String )
                  .Append( "else if( shaderScript.type == \"x-shader/x-vertex\" )\n" )
                  .Append( indent.CreateSimpleBlock( "shader = gl.createShader(gl.VERTEX_SHADER);\n" ) )
                  .Append( indent.String )
                  .Append( "else\n" )
                  .Append( indent.CreateSimpleBlock( "return null;\n" ) );

            outstr.Append( "\n" )
                  .Append( indent.String )
                  .Append( "var source = shaderScript.text;\n" )
                  .Append( indent.String )
                          .Append( "gl.shaderSource(shader, source);\n\n" );

            outstr.Append( indent.String )
                  .Append( "gl.compileShader(shader);\n\n" );

            // On a failed compile, the emitted code shows the info log in an alert and returns
            // null.
            outstr.Append( indent.String )
                  .Append( "if( !gl.getShaderParameter(shader, gl.COMPILE_STATUS) )\n" )
                          .Append( indent.OpenBlock() )
                              .Append( indent.String )
                              .Append( "alert(gl.getShaderInfoLog(shader));\n" )
                              .Append( indent.String )
                              .Append( "return null;\n" )
                          .Append( indent.CloseBlock() );

            outstr.Append( "\n" )
                  .Append( indent.String )
                  .Append( "return shader;\n" );

            // Closes the function body, bringing indent back to the level it had on entry.
            outstr.Append( indent.CloseBlock() );
        }

        /// <summary>
        /// Emits createShaderProgram(shaderName), which compiles both stages by id, attaches them
        /// to a new program and links it. It returns the program, or null if either stage fails to
        /// compile or the link fails.
        /// </summary>
        private void AddCreateShaderProgramFunction( ref StringBuilder outstr, ref Indent indent )
        {
            outstr.Append( "\n" )
                  .Append( indent.String )
                  .Append( "function createShaderProgram(shaderName)\n" )
                  .Append( indent.OpenBlock() );

            // The ids are shaderName plus '_VertexShader' or '_FragmentShader'. For a given name,
            // the ids written by WriteVertexShader and WriteFragmentShaders must follow that
            // pattern for the lookup to succeed.
            outstr.Append( indent.String )
               .Append( "var vertexShaderID = shaderName + \"_VertexShader\";\n" )
                  .Append( indent.String )
               .Append( "var fragmentShaderID = shaderName + \"_FragmentShader\";\n\n" );

            // compileShader is passed a script-level gl that none of these helpers declares.
            outstr.Append( indent.String )
                  .Append( "var vertexShader = compileShader(gl, vertexShaderID);\n" )
                  .Append( indent.String )
                  .Append( "var fragmentShader = compileShader(gl, fragmentShaderID);\n" )
                  .Append( indent.String )
                  .Append( "if( !vertexShader || !fragmentShader )\n" )
                  .Append( indent.CreateSimpleBlock( "return null;\n" ) );

            outstr.Append( indent.String )
                  .Append( "var shaderProgram = gl.createProgram();\n" );

            outstr.Append( indent.String )
                  .Append( "gl.attachShader(shaderProgram, vertexShader);\n" )
                  .Append( indent.String )
                  .Append( "gl.attachShader(shaderProgram, fragmentShader);\n" )
                  .Append( indent.String )
                  .Append( "gl.linkProgram(shaderProgram);\n\n" );

            outstr.Append( indent.String )
                  .Append( "if( !gl.getProgramParameter(shaderProgram, gl.LINK_STATUS) )\n" )
                          .Append( indent.OpenBlock() )
                          .Append( indent.String )
                              .Append( "alert(\"Failed to create shader program for \" + shaderName);\n" )
                          .Append( indent.String )
                              .Append( "return null;\n" )
                          .Append( indent.CloseBlock() );

            outstr.Append( indent.String )
                  .Append( "return shaderProgram;\n" );

            outstr.Append( indent.CloseBlock() );
        }

        /// <summary>
        /// Emits getShaderProgram(shaderName, meshAttrs). On the first request for a name it builds
        /// a program and caches it in the Shaders object; later requests return the cached program.
        /// </summary>
        private void AddGetShaderProgramFunction( ref StringBuilder outstr, ref Indent indent )
        {
            outstr.Append( "\n" )
                  .Append( indent.String )
                  .Append( "function getShaderProgram(shaderName, meshAttrs)\n" )
                  .Append( indent.OpenBlock() );

            // In JavaScript, == null is also true for undefined, so an unseen name takes this
            // branch. Later calls skip it, so attribute setup follows the meshAttrs of the first
            // call only.
            outstr.Append( indent.String )
                  .Append( "if( Shaders[shaderName] == null )\n" )
                          .Append( indent.OpenBlock() );

            outstr.Append( indent.String )
                  .Append( "var program = createShaderProgram(shaderName);\n\n" );

            outstr.Append( indent.String )
                  .Append( "Shaders[shaderName] = new Object();\n" )
                  .Append( indent.String )
                  .Append( "Shaders[shaderName].name = shaderName;\n" )
                  .Append( indent.String )
                  .Append( "Shaders[shaderName].program = program;\n\n" );

            // The program is made current before its attribute arrays are enabled.
            outstr.Append( indent.String )
                  .Append( "gl.useProgram(program);\n\n" );

                  string attrName;
                  // Emits one guarded block per EMeshAttributes value, each tested at run time as
                  // a bit flag against meshAttrs. attr.ToString() yields the C# member name, so
                  // the script's EMeshAttributes object needs members with those names.
                  foreach( ShaderBase.EMeshAttributes attr in Enum.GetValues( typeof( ShaderBase.EMeshAttributes ) ) )
                  {
                      // The location is stored on the program under the attribute name plus
                      // 'Attribute', for example programNameAttribute for an attribute called
                      // Name.
                      attrName = ShaderBase.GetAttributeName( attr );
                      outstr.Append( indent.String )
                       .Append( "if( meshAttrs & EMeshAttributes." + attr.ToString() + " )\n" )
                              .Append( indent.OpenBlock() )
                              .Append( indent.String )
                              .Append( "program." + attrName + "Attribute = gl.getAttribLocation(program, \"" + attrName + "\");\n" )
                              .Append( indent.String )
                              .Append( "gl.enableVertexAttribArray(program." + attrName + "Attribute);\n" );
                      //Shaders with any texture input need to add a Uniform sampler argument...
                      if( attr == ShaderBase.EMeshAttributes.MeshAttr_TexCoord )
                      {
                          // Only the TexCoord block also fetches the texSampler2D uniform
                          // location.
                          outstr.Append( "\n" )
                              .Append( indent.String )
                              .Append( "program.texSampler2DUniform = gl.getUniformLocation(program, \"texSampler2D\");\n" );
                      }
                      // CloseBlock(2) ends the if with a blank line, and its Less call undoes the
                      // OpenBlock above.
                      outstr.Append( indent.CloseBlock( 2 ) );
                  }

                  // The three matrix uniform locations are fetched for every program regardless of
                  // meshAttrs; WebGL returns null for a name the program lacks.
                  outstr.Append( indent.String )
                        .Append( "program.projectionMatrixUniform = gl.getUniformLocation(program, \"projectionMatrix\");\n" );

                  outstr.Append( indent.String )
                        .Append( "program.viewMatrixUniform = gl.getUniformLocation(program, \"viewMatrix\");\n" );

                  outstr.Append( indent.String )
                        .Append( "program.modelMatrixUniform = gl.getUniformLocation(program, \"modelMatrix\");\n" );

                  // Closes the block opened at the Shaders cache check.
                  outstr.Append( indent.CloseBlock() );

            outstr.Append( indent.String )
                  .Append( "return Shaders[shaderName].program;\n" );

            // Closes the function; every OpenBlock in this method is matched by a CloseBlock, so
            // indent ends at its entry level.
            outstr.Append( indent.CloseBlock() );
        }

        /// <summary>
        /// Linear scan by ShaderType; returns -1 when no shader of that type exists yet.
        /// </summary>
        private int FindShaderForType( ShaderBase.EShaderType type )
        {
            for( int curIdx = 0 ; curIdx < mCreatedShaders.Count ; ++curIdx )
            {
                if( mCreatedShaders[curIdx].ShaderType == type )
                {
                    return curIdx;
                }
            }
            return -1;
        }

        /// <summary>
        /// Writes the shader's vertex id with the type compileShader treats as a vertex shader.
        /// WriteRaw inserts the source unescaped, and WriteFullEndElement writes an explicit
        /// closing tag even for empty source.
        /// </summary>
        private void WriteVertexShader( XmlWriter writer, ShaderBase shader )
        {
            writer.WriteStartElement( "script" );
            writer.WriteAttributeString( "id", shader.VertexShaderName );
            writer.WriteAttributeString( "type", "x-shader/x-vertex" );
            StringBuilder shaderStr = new StringBuilder();
            shader.GetVertexShader( ref shaderStr );
            writer.WriteRaw(shaderStr.ToString());
            writer.WriteFullEndElement();
        }

        /// <summary>
        /// Same as WriteVertexShader, but for the fragment stage and its type string.
        /// </summary>
        private void WriteFragmentShaders( XmlWriter writer, ShaderBase shader )
        {
            writer.WriteStartElement( "script" );
            writer.WriteAttributeString( "id", shader.FragmentShaderName );
            writer.WriteAttributeString( "type", "x-shader/x-fragment" );
            StringBuilder shaderStr = new StringBuilder();
            shader.GetFragmentShader( ref shaderStr );
            writer.WriteRaw(shaderStr.ToString());
            writer.WriteFullEndElement();
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Shaders in creation order; each shader's position here is the index handed to callers.
        /// </summary>
        private List<ShaderBase> mCreatedShaders;

        #endregion
    }
}
