/*
 * Generates the JavaScript that runs a WebGL viewer and writes it through an XmlWriter, after the
 * shader elements, as one script element. WriteAllContents checks the Settings and has the shader
 * manager write its shaders. It then calls the Add methods in a fixed order; each one appends a
 * single JavaScript function to a shared StringBuilder and lays out its text with the shared
 * Indent. The generated main function runs loadSettings, initView, initWebGL, initData and
 * initViewController, then starts the checkRefresh frame loop, which redraws through renderScene.
 * Several Settings flags choose between emitted variants at generation time, such as embedded or
 * variable-held JSON and hidden-image or base64 textures. Every method that depends on one of
 * those flags has to branch on the same flag.
 */
using System;
using System.Xml;
using WebAlvetor.ABCpdf11.Exporters;

namespace WebAlvetor.ABCpdf11.Internal.WebGL
{
    /// <summary>
    /// Holds the writer, shader manager, settings and indent for one generation pass. Every Add
    /// method appends to the same builder with the same mIndent, so each function's text is laid
    /// out from whatever indent state the previous call left behind.
    /// </summary>
    sealed class WebGLMainScript
    {
        /// <summary>
        /// Options the caller sets before generation. The constructor fills only the flag and
        /// numeric defaults; the strings and Viewport are not set there, and Verify must pass
        /// before anything is written.
        /// </summary>
        public class Settings
        {
            /// <summary>
            /// These defaults pass Verify's numeric checks: both scales are 1.0 and the near clip
            /// of 1.0 lies below the far clip of 10.0. Every id string and the Viewport still have
            /// to be set by the caller.
            /// </summary>
            public Settings()
            {
                this.EnableDepthTest = false;
                this.ScaleX = 1.0;
                this.ScaleY = 1.0;
                this.NearClip = 1.0;
                this.FarClip = 10.0;
                this.CameraPositionZ = 3.0;
            }

            /// <summary>
            /// Fails when CanvasName, MainFunctionName or GeometryID is empty, a scale is zero or
            /// negative, the viewport has no width or height, NearClip is not positive, or FarClip
            /// is not strictly beyond NearClip. For example, NearClip 1 with FarClip 1 fails and
            /// FarClip 1.01 passes. The Length reads need those three strings to be assigned.
            /// ShadersID, TextureID and the variable names are not checked here.
            /// </summary>
            public bool Verify()
            {
                bool pass = true;
                if (this.CanvasName.Length == 0 ||
                    this.MainFunctionName.Length == 0 ||
                    this.GeometryID.Length == 0 ||
                    (this.ScaleX <= 0.0) ||
                    (this.ScaleY <= 0.0) ||
                    (this.Viewport.Height <= 0) ||
                    (this.Viewport.Width <= 0) ||
                    (this.NearClip <= 0.0) ||
                    (this.FarClip <= this.NearClip))
                {
                    pass = false;
                }

                return pass;
            }

            /// <summary>
            /// Read only on the external-shader path, where both folder forms go to
            /// WriteExternalShaders together with ShadersID and ShadersVariable.
            /// </summary>
            public String AssetFolder { get; set; }
            public String AssetFolderRelative { get; set; }

            /// <summary>
            /// Baked into the script at generation time. It chooses whether initWebGL emits
            /// gl.enable or gl.disable for DEPTH_TEST, and whether renderScene clears the depth
            /// buffer along with the color buffer. At run time, Settings.enableDepthSorting can
            /// skip the enable/disable line but not the clear choice.
            /// </summary>
            public bool EnableDepthTest { get; set; }

            /// <summary>
            /// CanvasName is written between double quotes into document.getElementById, so it has
            /// to be a plain element id. MainFunctionName becomes the name of the generated entry
            /// function that the page calls.
            /// </summary>
            public String CanvasName { get; set; }
            public String MainFunctionName { get; set; }

            /// <summary>
            /// With EmbeddedGeometry, initData parses the innerHTML of the element with this id.
            /// Otherwise GeometryVariable is pasted unquoted into JSON.parse, so it must name a
            /// script value that holds JSON text. Verify requires GeometryID in both cases.
            /// </summary>
            public String GeometryID { get; set; }
            public String GeometryVariable { get; set; }

            /// <summary>
            /// Passed to WriteExternalShaders only when EmbeddedShaders is false; the embedded path
            /// does not use them.
            /// </summary>
            public String ShadersID { get; set; }
            public String ShadersVariable { get; set; }

            /// <summary>
            /// EmbeddedGeometry, EmbeddedJSONTextures and EmbeddedShaders each choose data embedded
            /// in a page element over the other source. TexturesAsHiddenImages replaces the base64
            /// TextureManager with loaders that read page image elements by id, and stops
            /// initTextures from being emitted or called.
            /// </summary>
            public bool EmbeddedGeometry { get; set; }
            public bool TexturesAsHiddenImages { get; set; }
            public bool EmbeddedJSONTextures { get; set; }
            public bool EmbeddedShaders { get; set; }

            /// <summary>
            /// Same scheme as the geometry pair, used by initTextures. EmbeddedJSONTextures selects
            /// the element id; otherwise the variable name is pasted into JSON.parse. Hidden-image
            /// mode reads neither.
            /// </summary>
            public String TextureID { get; set; }
            public String TextureVariable { get; set; }
            /// <summary>
            /// Only its Width and Height are read, by Verify, which needs both to be above zero.
            /// </summary>
            public XRect Viewport { get; set; }

            /// <summary>
            /// Verify rejects a scale of zero or below.
            /// </summary>
            public double ScaleX { get; set; }
            public double ScaleY { get; set; }

            /// <summary>
            /// Verify requires NearClip above zero and FarClip strictly greater. The generated
            /// script takes its own clip planes from the page-side Settings object.
            /// </summary>
            public double NearClip { get; set; }
            public double FarClip { get; set; }

            public double CameraPositionZ { get; set; }

            public bool OrthoProjection { get; set; }
            public bool DynamicView { get; set; }
        }

        /// <summary>
        /// Stores the collaborators and creates the Indent with 4 and a newline as its arguments.
        /// The writer must already be positioned where the shader elements and the script element
        /// belong, because both are written straight into it.
        /// </summary>
        public WebGLMainScript(XmlWriter writer, WebGLShaderManager shaderMan, Settings settings)
        {
            this.mWriter = writer;
            this.mShaderManager = shaderMan;
            this.mSettings = settings;
            this.mIndent = new Indent(4, "\n");
        }

        /// <summary>
        /// Returns false before writing anything if Verify fails, and true once the shaders and the
        /// script are written. Shaders go to the XmlWriter first, so they come before the script
        /// element in the output. The Add calls below fix only where each function sits in the
        /// text. JavaScript hoists function declarations, so the run-time call order is set by the
        /// generated main function.
        /// </summary>
        public bool WriteAllContents()
        {
            if (!this.mSettings.Verify())
                return false;

            // Embedded shaders need only the writer. The external path also passes the id, the
            // variable name and both asset folder forms.
            if (this.mSettings.EmbeddedShaders)
                this.mShaderManager.WriteEmbeddedShaders(this.mWriter);
            else
                this.mShaderManager.WriteExternalShaders(this.mWriter, this.mSettings.ShadersID, this.mSettings.ShadersVariable,
                                                                       this.mSettings.AssetFolder, this.mSettings.AssetFolderRelative);

            System.Text.StringBuilder scriptString = new System.Text.StringBuilder();
            // The return value is dropped; the call is made for its effect on mIndent, from which
            // every later script line is laid out.
            this.mIndent.More(2);
            // Starts the script text on a fresh line after the script start tag.
            scriptString.Append("\n");

            this.AddGlobals(ref scriptString);
            this.AddLoadSettingsFunction(ref scriptString);

            this.AddInitWebGLFunction(ref scriptString);

            // The indent is passed by ref, so whatever the shader manager does to it carries over
            // to the functions emitted afterwards. The EmbeddedShaders flag tells it which form of
            // shaders its helper functions work with.
            this.mShaderManager.AddAllShaderHelperFunctions(ref scriptString, ref this.mIndent, this.mSettings.EmbeddedShaders);

            // Uses the same TexturesAsHiddenImages choice as initMeshFromJson and initData, which
            // call whichever loader functions this step emits.
            this.AddTextureFunctions(ref scriptString);

            this.AddInitMaterialsFunction(ref scriptString);

            this.AddGenerateVisibleNormalsFunction(ref scriptString);

            this.AddInitMeshFromJsonFunction(ref scriptString);

            this.AddInitLightingFunction(ref scriptString);
            this.AddInitDataFunction(ref scriptString);

            this.AddInitViewControllerFunction(ref scriptString);

            this.AddInitViewFunction(ref scriptString);

            this.AddSetupMatricesFunction(ref scriptString);

            this.AddResizeCanvasFunction(ref scriptString);
            this.AddOnResizeFunction(ref scriptString);
            this.AddRenderMeshFunction(ref scriptString);
            this.AddRenderFunction(ref scriptString);

            this.AddCheckRefreshFunction(ref scriptString);

            // Main is emitted last and only calls functions that appear earlier in the same text.
            this.AddMainFunction(ref scriptString);

            // Runs only after every function has been appended, so the whole script goes out as a
            // single element.
            this.WriteToFile(ref scriptString);
            return true;
        }

        /// <summary>
        /// The call order is a chain of dependencies. initWebGL and initData read the Settings
        /// object that loadSettings creates. initData's buffers need the gl context from initWebGL.
        /// initViewController reads View.cameraPos from initView and Geometry.BoundingBox from
        /// initData. checkRefresh then starts the frame loop, and because initView left
        /// View.needsRefresh true, its first pass renders the scene.
        /// </summary>
        private void AddMainFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function ").Append(this.mSettings.MainFunctionName).Append("()\n")
                .Append(this.mIndent.OpenBlock(1, '{'));

            outstr.Append(this.mIndent.String).Append("loadSettings();\n\n");

            outstr.Append(this.mIndent.String).Append("initView();\n\n");

            outstr.Append(this.mIndent.String).Append("initWebGL();\n\n");

            outstr.Append(this.mIndent.String).Append("initData();\n\n");

            outstr.Append(this.mIndent.String).Append("initViewController();\n\n");

            outstr.Append(this.mIndent.String).Append("checkRefresh();\n");

            outstr.Append(this.mIndent.CloseBlock(1, '}'));
        }

        /// <summary>
        /// Declares the script-level variables that the init functions fill and renderScene reads,
        /// so every emitted function shares one canvas, context, View and set of managers. Four C#
        /// enums are then written into the script through EnumAnalyzer. The emitted conditions in
        /// later functions compare mesh fields against values from these same enums, obtained
        /// through WriteTypeAndValueString.
        /// </summary>
        private void AddGlobals(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("var gl;\n")
                .Append(this.mIndent.String).Append("var canvas;\n")
                .Append(this.mIndent.String).Append("var Settings;\n")
                .Append(this.mIndent.String).Append("var View;\n")
                .Append(this.mIndent.String).Append("var Geometry;\n")
                .Append(this.mIndent.String).Append("var Shaders;\n")
                .Append(this.mIndent.String).Append("var TextureManager;\n")
                .Append(this.mIndent.String).Append("var MaterialManager;\n")
                .Append(this.mIndent.String).Append("var ViewCtrl;\n")
                .Append(this.mIndent.String).Append("var Lighting;\n")
                .Append("\n");

            EnumAnalyzer<ShaderBase.MeshAttributes>.WriteAsJavascipt(ref outstr, ref this.mIndent);
            EnumAnalyzer<ShaderBase.MeshUniforms>.WriteAsJavascipt(ref outstr, ref this.mIndent);
            EnumAnalyzer<GeometryBase.NormalAttributes>.WriteAsJavascipt(ref outstr, ref this.mIndent);

            EnumAnalyzer<ShaderBase.LightTypes>.WriteAsJavascipt(ref outstr, ref this.mIndent);
        }

        /// <summary>
        /// Creates Settings with new WebGLSettings(), then lets URL query parameters override any
        /// of its properties by name. Each override is converted according to the current value's
        /// type. A boolean becomes true only for the exact text "true", so ?showGrid=yes gives
        /// false. Numbers go through Number, so non-numeric text gives NaN. Strings are kept as
        /// they are. Arrays report typeof "object" and reach the last branch, where the text is
        /// split on commas and accepted only with exactly three numbers:
        /// ?backgroundColor=0.2,0.2,0.2 is taken, and 1,0 is ignored.
        /// </summary>
        private void AddLoadSettingsFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function loadSettings()\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("Settings = new WebGLSettings();\n\n")

                .Append(this.mIndent.String).Append("// allow overriding settings from url query parameters\n")
                .Append(this.mIndent.String).Append("var searchParams = new URLSearchParams(window.location.search);\n\n")

                .Append(this.mIndent.String).Append("for (var property in Settings)\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("var queryValue = searchParams.get(property);\n")
                .Append(this.mIndent.String).Append("if( queryValue != null )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("var propertyType = typeof Settings[property];\n\n")

                .Append(this.mIndent.String).Append("if( propertyType == \"boolean\" )\n")
                .Append(this.mIndent.More(1)).Append("Settings[property] = (queryValue === \"true\");\n")
                .Append(this.mIndent.Less(1, false)).Append("else if( propertyType == \"number\" )\n")
                .Append(this.mIndent.More(1)).Append("Settings[property] = Number(queryValue);\n")
                .Append(this.mIndent.Less(1, false)).Append("else if( propertyType == \"string\" )\n")
                .Append(this.mIndent.More(1)).Append("Settings[property] = queryValue;\n")
                .Append(this.mIndent.Less(1, false)).Append("else\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("var arr = queryValue.split(',').map(Number);\n")
                .Append(this.mIndent.String).Append("if( arr.length == 3 )\n")
                .Append(this.mIndent.More(1)).Append("Settings[property] = arr;\n")
                .Append(this.mIndent.Less(1, true))
                .Append(this.mIndent.CloseBlock(1, '}'))

                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Finds the canvas, sizes its backing store, then tries the standard context name before
        /// the older prefixed one and stops at the first that gives a context. A throw from
        /// getContext is logged and the next name is tried. The context is requested without an
        /// alpha channel. If no context results, the function alerts and returns before any GL
        /// state is set, leaving gl unset.
        /// </summary>
        private void AddInitWebGLFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function initWebGL()\n")
                .Append(this.mIndent.OpenBlock(1, '{'));

            outstr.Append(this.mIndent.String).Append("canvas = document.getElementById(\"").Append(this.mSettings.CanvasName).Append("\");\n")
                .Append(this.mIndent.String).Append("resizeCanvas();\n\n");

            outstr.Append(this.mIndent.String).Append("var contextNames = [\"webgl\", \"experimental-webgl\"];\n")
                .Append(this.mIndent.String).Append("for( var i = 0; i < contextNames.length; ++i )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("try\n")
                .Append(this.mIndent.CreateSimpleBlock("gl = canvas.getContext(contextNames[i], { alpha: false });\n", 1, '{', '}'))
                .Append(this.mIndent.String).Append("catch(e)\n")
                .Append(this.mIndent.CreateSimpleBlock("console.log(\"Exception: Failed to create WebGL context from \" + contextNames[i]);\n", 1, '{', '}'))
                .Append(this.mIndent.String).Append("if( gl )\n")
                .Append(this.mIndent.More(1)).Append("break;\n")
                .Append(this.mIndent.Less(1, true))
                .Append(this.mIndent.CloseBlock(2, '}'));

            outstr.Append(this.mIndent.String).Append("if( !gl )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("alert(\"Could not get WebGL context\");\n")
                .Append(this.mIndent.String).Append("return;\n")
                .Append(this.mIndent.CloseBlock(2, '}'));

            // The depth-test line is baked in from EnableDepthTest but runs only when
            // Settings.enableDepthSorting is false. depthFunc LESS is set either way and only
            // matters once the test is enabled.
            outstr.Append(this.mIndent.String).Append("if( !Settings.enableDepthSorting )\n")
                .Append(this.mIndent.More(1)).Append(this.mSettings.EnableDepthTest ? "gl.enable(gl.DEPTH_TEST)" : "gl.disable(gl.DEPTH_TEST)").Append(";\n")
                .Append(this.mIndent.Less(1, true))
                .Append(this.mIndent.String).Append("gl.depthFunc(gl.LESS);\n\n");

            // Color uses ordinary source-alpha blending. The separate alpha factors make the
            // destination alpha equal to source alpha plus destination alpha times (1 − source
            // alpha); for example, 0.5 over 1.0 gives 0.5 + 0.5 = 1.0.
            outstr.Append(this.mIndent.String).Append("if( Settings.enableTransparency )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("gl.enable(gl.BLEND);\n")
                .Append(this.mIndent.String).Append("gl.blendFuncSeparate(gl.SRC_ALPHA, gl.ONE_MINUS_SRC_ALPHA, gl.ONE, gl.ONE_MINUS_SRC_ALPHA);\n")
                .Append(this.mIndent.CloseBlock(2, '}'));

            // With Settings.backfaceCulling on, back-facing triangles are dropped, using WebGL's
            // default counter-clockwise front winding.
            outstr.Append(this.mIndent.String).Append("if( Settings.backfaceCulling )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("gl.enable(gl.CULL_FACE);\n")
                .Append(this.mIndent.String).Append("gl.cullFace(gl.BACK);\n")
                .Append(this.mIndent.CloseBlock(2, '}'));

            // Only the first three backgroundColor entries are read, and alpha is fixed at 1.0.
            outstr.Append(this.mIndent.String).Append("gl.clearColor(Settings.backgroundColor[0], Settings.backgroundColor[1], Settings.backgroundColor[2], 1.0);\n");

            outstr.Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Builds a texture synchronously from the page image element whose id is texName, using
        /// whatever that element holds at that moment, and returns it to be stored on the mesh
        /// directly. It uploads on the diffuse texture unit and flips rows so the image's top row
        /// lands at texture coordinate 1. It sets LINEAR filters; a non-mipmap minification filter
        /// lets the texture be sampled with only level 0 present.
        /// </summary>
        private void AddLoadTextureFromHiddenImageFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function loadTextureFromHiddenImage(texName)\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("var outTex = gl.createTexture();\n\n")
                .Append(this.mIndent.String).Append("outTex.image = document.getElementById(texName);\n\n")
                .Append(this.mIndent.String).Append("gl.activeTexture(gl.").Append(ShaderBase.GetTextureUnit(ShaderBase.MeshUniforms.DiffuseTexture)).Append(");\n")
                .Append(this.mIndent.String).Append("gl.bindTexture(gl.TEXTURE_2D, outTex);\n")
                .Append(this.mIndent.String).Append("gl.pixelStorei(gl.UNPACK_FLIP_Y_WEBGL, true);\n")
                .Append(this.mIndent.String).Append("gl.texImage2D(gl.TEXTURE_2D, 0, gl.RGBA, gl.RGBA, gl.UNSIGNED_BYTE, outTex.image);\n")
                .Append(this.mIndent.String).Append("gl.texParameteri(gl.TEXTURE_2D, gl.TEXTURE_MAG_FILTER, gl.LINEAR);\n")
                .Append(this.mIndent.String).Append("gl.texParameteri(gl.TEXTURE_2D, gl.TEXTURE_MIN_FILTER, gl.LINEAR);\n")
                .Append(this.mIndent.String).Append("gl.bindTexture(gl.TEXTURE_2D, null);\n\n")
                .Append(this.mIndent.String).Append("return outTex;\n")
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Same steps as the diffuse loader, but on the normal-map texture unit with NEAREST
        /// filtering, so stored normals are sampled per texel instead of being blended between
        /// neighbours.
        /// </summary>
        private void AddLoadNormalMapFromHiddenImageFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function loadNormalMapFromHiddenImage(texName)\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("var outTex = gl.createTexture();\n\n")
                .Append(this.mIndent.String).Append("outTex.image = document.getElementById(texName);\n\n")
                .Append(this.mIndent.String).Append("gl.activeTexture(gl.").Append(ShaderBase.GetTextureUnit(ShaderBase.MeshUniforms.NormalMap)).Append(");\n")
                .Append(this.mIndent.String).Append("gl.bindTexture(gl.TEXTURE_2D, outTex);\n")
                .Append(this.mIndent.String).Append("gl.pixelStorei(gl.UNPACK_FLIP_Y_WEBGL, true);\n")
                .Append(this.mIndent.String).Append("gl.texImage2D(gl.TEXTURE_2D, 0, gl.RGBA, gl.RGBA, gl.UNSIGNED_BYTE, outTex.image);\n")
                .Append(this.mIndent.String).Append("gl.texParameteri(gl.TEXTURE_2D, gl.TEXTURE_MAG_FILTER, gl.NEAREST);\n")
                .Append(this.mIndent.String).Append("gl.texParameteri(gl.TEXTURE_2D, gl.TEXTURE_MIN_FILTER, gl.NEAREST);\n")
                .Append(this.mIndent.String).Append("gl.bindTexture(gl.TEXTURE_2D, null);\n\n")
                .Append(this.mIndent.String).Append("return outTex;\n")
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Walks every key in TextureManager.textures, including the placeholder that initTextures
        /// marks as loaded, and returns false at the first entry still waiting. With no JSON
        /// textures only the placeholder exists, so the result is true.
        /// </summary>
        private void AddAllTexturesLoadedFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function allTexturesLoaded()\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("for( var curr in TextureManager.textures )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("if( TextureManager.textures[curr].loaded == false )\n")
                .Append(this.mIndent.More(1)).Append("return false;\n")
                .Append(this.mIndent.Less(1, true))
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("return true;\n")
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Runs from an image's onload. It uploads textureObj.image into a new texture on the
        /// diffuse unit and marks the entry loaded, so later loadTextureForMesh calls reuse it. It
        /// then points the requesting mesh's diffuse field at the texture in place of the
        /// placeholder. The scene is redrawn only once no entry is pending, so with three textures
        /// only the last onload renders.
        /// </summary>
        private void AddTextureLoadedHandler(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function onTextureLoaded(textureObj, meshObj)\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("textureObj.texture = gl.createTexture();\n\n")
                .Append(this.mIndent.String).Append("gl.activeTexture(gl.").Append(ShaderBase.GetTextureUnit(ShaderBase.MeshUniforms.DiffuseTexture)).Append(");\n")
                .Append(this.mIndent.String).Append("gl.bindTexture(gl.TEXTURE_2D, textureObj.texture);\n")
                .Append(this.mIndent.String).Append("gl.pixelStorei(gl.UNPACK_FLIP_Y_WEBGL, true);\n")
                .Append(this.mIndent.String).Append("gl.texImage2D(gl.TEXTURE_2D, 0, gl.RGBA, gl.RGBA, gl.UNSIGNED_BYTE, textureObj.image);\n")
                .Append(this.mIndent.String).Append("gl.texParameteri(gl.TEXTURE_2D, gl.TEXTURE_MAG_FILTER, gl.LINEAR);\n")
                .Append(this.mIndent.String).Append("gl.texParameteri(gl.TEXTURE_2D, gl.TEXTURE_MIN_FILTER, gl.LINEAR);\n")
                .Append(this.mIndent.String).Append("//gl.generateMipmap(gl.TEXTURE_2D);\n")
                .Append(this.mIndent.String).Append("gl.bindTexture(gl.TEXTURE_2D, null);\n\n")
                .Append(this.mIndent.String).Append("textureObj.loaded = true;\n\n")
                .Append(this.mIndent.String).Append("meshObj.").Append(JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.DiffuseTexture)).Append(" = textureObj.texture;\n\n")
                .Append(this.mIndent.String).Append("if( allTexturesLoaded() )\n")
                .Append(this.mIndent.More(1)).Append("renderScene();\n")
                .Append(this.mIndent.Less(1, true))
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Counterpart of onTextureLoaded for normal maps. It uses the normal-map unit and NEAREST
        /// filtering and replaces meshObj.normalMap, the field that loadNormalMapForMesh seeded
        /// with the placeholder.
        /// </summary>
        private void AddNormalMapLoadedHandler(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function onNormalMapLoaded(textureObj, meshObj)\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("textureObj.texture = gl.createTexture();\n\n")
                .Append(this.mIndent.String).Append("gl.activeTexture(gl.").Append(ShaderBase.GetTextureUnit(ShaderBase.MeshUniforms.NormalMap)).Append(");\n")
                .Append(this.mIndent.String).Append("gl.bindTexture(gl.TEXTURE_2D, textureObj.texture);\n")
                .Append(this.mIndent.String).Append("gl.pixelStorei(gl.UNPACK_FLIP_Y_WEBGL, true);\n")
                .Append(this.mIndent.String).Append("gl.texImage2D(gl.TEXTURE_2D, 0, gl.RGBA, gl.RGBA, gl.UNSIGNED_BYTE, textureObj.image);\n")
                .Append(this.mIndent.String).Append("gl.texParameteri(gl.TEXTURE_2D, gl.TEXTURE_MAG_FILTER, gl.NEAREST);\n")
                .Append(this.mIndent.String).Append("gl.texParameteri(gl.TEXTURE_2D, gl.TEXTURE_MIN_FILTER, gl.NEAREST);\n")
                .Append(this.mIndent.String).Append("gl.bindTexture(gl.TEXTURE_2D, null);\n\n")
                .Append(this.mIndent.String).Append("textureObj.loaded = true;\n\n")
                .Append(this.mIndent.String).Append("meshObj.normalMap = textureObj.texture;\n\n")
                .Append(this.mIndent.String).Append("if( allTexturesLoaded() )\n")
                .Append(this.mIndent.More(1)).Append("renderScene();\n")
                .Append(this.mIndent.Less(1, true))
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        // Where another mesh has started loading the image, its onload is chained, so this mesh gets the
        // texture too once the image arrives.
        private System.Text.StringBuilder AppendWaitForLoadingImage(System.Text.StringBuilder outstr, string meshField)
        {
            // prevOnload runs first because it is the original handler that creates
            // targetTex.texture; reading the field before it would give null. The emitted return
            // leaves the loading function early, so the image is neither replaced nor requested a
            // second time. For example, with meshes A and B sharing one texture, A's handler
            // builds the texture and sets it on A, then B's wrapper assigns the same texture to B.
            return outstr.Append(this.mIndent.String).Append("if( targetTex.image )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("var prevOnload = targetTex.image.onload;\n")
                .Append(this.mIndent.String).Append("targetTex.image.onload = function ()\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("prevOnload();\n")
                .Append(this.mIndent.String).Append("meshObj.").Append(meshField).Append(" = targetTex.texture;\n")
                .Append(this.mIndent.String).Append("if( allTexturesLoaded() )\n")
                .Append(this.mIndent.More(1)).Append("renderScene();\n")
                .Append(this.mIndent.Less(1, true))
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("return;\n")
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Gives the mesh the placeholder texture at once, so it can be drawn before any image
        /// arrives, then looks up texName in TextureManager. An unknown name keeps the placeholder
        /// permanently. A loaded entry is assigned straight away. An entry whose image is already
        /// loading is chained through AppendWaitForLoadingImage. Only the first request sets the
        /// base64 text as the src of a new Image. initTextures must have run first, because this
        /// function reads TextureManager.placeholderName.
        /// </summary>
        private void AddLoadTextureForMeshFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function loadTextureForMesh(meshObj, texName)\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("meshObj.").Append(JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.DiffuseTexture)).Append(" = TextureManager.textures[TextureManager.placeholderName].texture;\n\n")
                .Append(this.mIndent.String).Append("var targetTex = TextureManager.textures[texName];\n")
                .Append(this.mIndent.String).Append("if( targetTex == undefined || targetTex == null )\n")
                .Append(this.mIndent.More(1)).Append("return;\n\n")
                .Append(this.mIndent.Less(1, false)).Append("if( targetTex.loaded == true )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("meshObj.").Append(JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.DiffuseTexture)).Append(" = targetTex.texture;\n")
                .Append(this.mIndent.String).Append("return;\n")
                .Append(this.mIndent.CloseBlock(2, '}'));
            // Reached only when the entry exists, is not loaded and has no image yet. onload is
            // attached before src is set, so the handler is in place when the image finishes.
            AppendWaitForLoadingImage(outstr, JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.DiffuseTexture))
                .Append(this.mIndent.String).Append("targetTex.image = new Image();\n")
                .Append(this.mIndent.String).Append("targetTex.image.onload = function ()\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("onTextureLoaded(targetTex, meshObj);\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("targetTex.image.src = targetTex.texBase64;\n")
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Mirrors loadTextureForMesh for normal maps: it seeds and then fills meshObj.normalMap
        /// and finishes through onNormalMapLoaded. It draws on the same TextureManager entries as
        /// the diffuse loader, so a name is loaded at most once whichever loader asks first.
        /// </summary>
        private void AddLoadNormalMapForMeshFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function loadNormalMapForMesh(meshObj, texName)\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("meshObj.normalMap = TextureManager.textures[TextureManager.placeholderName].texture;\n\n")
                .Append(this.mIndent.String).Append("var targetTex = TextureManager.textures[texName];\n")
                .Append(this.mIndent.String).Append("if( targetTex == undefined || targetTex == null )\n")
                .Append(this.mIndent.More(1)).Append("return;\n\n")
                .Append(this.mIndent.Less(1, false)).Append("if( targetTex.loaded == true )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("meshObj.normalMap = targetTex.texture;\n")
                .Append(this.mIndent.String).Append("return;\n")
                .Append(this.mIndent.CloseBlock(2, '}'));
            // AppendWaitForLoadingImage is given the literal normalMap field, so the chained
            // handler writes the same field the placeholder went into.
            AppendWaitForLoadingImage(outstr, "normalMap")
                .Append(this.mIndent.String).Append("targetTex.image = new Image();\n")
                .Append(this.mIndent.String).Append("targetTex.image.onload = function ()\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("onNormalMapLoaded(targetTex, meshObj);\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("targetTex.image.src = targetTex.texBase64;\n")
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Builds TextureManager from the Textures array of the parsed JSON. A 1x1 RGBA placeholder
        /// is uploaded straight from a byte array and marked loaded, so meshes always have a
        /// texture to bind and allTexturesLoaded never waits on it. Each JSON texture becomes an
        /// entry keyed by its name, holding its size and base64 data, with no GPU texture and
        /// loaded false until a mesh requests it. A repeated name replaces the earlier entry.
        /// </summary>
        private void AddInitTexturesFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function initTextures()\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("TextureManager = new Object();\n")
                .Append(this.mIndent.String).Append("TextureManager.textures = new Array();\n\n");

            // EmbeddedJSONTextures reads the JSON from the element named by TextureID. Otherwise
            // TextureVariable is pasted unquoted as the argument to JSON.parse, so it must name a
            // value holding JSON text.
            if (this.mSettings.EmbeddedJSONTextures)
                outstr.Append(this.mIndent.String).Append("var jRoot = JSON.parse(document.getElementById(\"").Append(this.mSettings.TextureID).Append("\").innerHTML);\n");
            else
                outstr.Append(this.mIndent.String).Append("var jRoot = JSON.parse(" + (this.mSettings.TextureVariable) + ");\n");

            outstr.Append(this.mIndent.String).Append("var rawData = jRoot.Textures;\n\n")
                .Append(this.mIndent.String).Append("var placeholderName = \"_placeholder_\";\n")
                .Append(this.mIndent.String).Append("TextureManager.placeholderName = placeholderName;\n\n")
                .Append(this.mIndent.String).Append("TextureManager.textures[placeholderName] = new Object();\n")
                .Append(this.mIndent.String).Append("TextureManager.textures[placeholderName].texture = gl.createTexture();\n")
                .Append(this.mIndent.String).Append("gl.activeTexture(gl.").Append(ShaderBase.GetTextureUnit(ShaderBase.MeshUniforms.DiffuseTexture)).Append(");\n")
                .Append(this.mIndent.String).Append("gl.bindTexture(gl.TEXTURE_2D, TextureManager.textures[placeholderName].texture);\n")
                .Append(this.mIndent.String).Append("gl.texImage2D(gl.TEXTURE_2D, 0, gl.RGBA, 1, 1, 0, gl.RGBA, gl.UNSIGNED_BYTE, new Uint8Array([255, 255, 0, 255]));\n")
                .Append(this.mIndent.String).Append("gl.bindTexture(gl.TEXTURE_2D, null);\n")
                .Append(this.mIndent.String).Append("TextureManager.textures[placeholderName].width = 1;\n")
                .Append(this.mIndent.String).Append("TextureManager.textures[placeholderName].height = 1;\n")
                .Append(this.mIndent.String).Append("TextureManager.textures[placeholderName].name = placeholderName;\n")
                .Append(this.mIndent.String).Append("TextureManager.textures[placeholderName].loaded = true;\n\n")
                .Append(this.mIndent.String).Append("for( var i = 0; i < rawData.length; ++i )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("var jTexture = rawData[i];\n")
                .Append(this.mIndent.String).Append("var texName = jTexture.name;\n")
                .Append(this.mIndent.String).Append("TextureManager.textures[texName] = new Object();\n")
                .Append(this.mIndent.String).Append("TextureManager.textures[texName].name = texName;\n")
                .Append(this.mIndent.String).Append("TextureManager.textures[texName].width = jTexture.width;\n")
                .Append(this.mIndent.String).Append("TextureManager.textures[texName].height = jTexture.height;\n")
                .Append(this.mIndent.String).Append("TextureManager.textures[texName].texBase64 = jTexture.data;\n")
                .Append(this.mIndent.String).Append("TextureManager.textures[texName].texture = null;\n")
                .Append(this.mIndent.String).Append("TextureManager.textures[texName].loaded = false;\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Emits one of two loader sets. Hidden-image mode gets only the two synchronous loaders.
        /// Otherwise the asynchronous set is emitted: the completion check, both onload handlers,
        /// the per-mesh loaders and initTextures. initMeshFromJson and initData branch on the same
        /// flag, so each calls only functions emitted here.
        /// </summary>
        private void AddTextureFunctions(ref System.Text.StringBuilder outstr)
        {
            if (this.mSettings.TexturesAsHiddenImages)
            {
                this.AddLoadTextureFromHiddenImageFunction(ref outstr);
                this.AddLoadNormalMapFromHiddenImageFunction(ref outstr);
            }
            else
            {
                this.AddAllTexturesLoadedFunction(ref outstr);
                this.AddTextureLoadedHandler(ref outstr);
                this.AddNormalMapLoadedHandler(ref outstr);
                this.AddLoadTextureForMeshFunction(ref outstr);
                this.AddLoadNormalMapForMeshFunction(ref outstr);

                this.AddInitTexturesFunction(ref outstr);
            }
        }

        /// <summary>
        /// Indexes materials by name, copying specular into a vec3 and keeping opacity, shininess
        /// and doublesided as given. renderMesh looks up a mesh's material by this name and uses
        /// the result at once, so a mesh's material value must equal an existing name. A repeated
        /// name keeps the last material.
        /// </summary>
        private void AddInitMaterialsFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function initMaterials(jMaterials)\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("MaterialManager = new Object();\n")
                .Append(this.mIndent.String).Append("MaterialManager.materials = new Array();\n\n")
                .Append(this.mIndent.String).Append("for( var i = 0; i < jMaterials.length; ++i )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("var jMat = jMaterials[i];\n")
                .Append(this.mIndent.String).Append("var matName = jMat.name;\n")
                .Append(this.mIndent.String).Append("MaterialManager.materials[matName] = new Object();\n")
                .Append(this.mIndent.String).Append("MaterialManager.materials[matName].name = matName;\n")
                .Append(this.mIndent.String).Append("MaterialManager.materials[matName].specular = vec3.fromValues(jMat.specular[0], jMat.specular[1], jMat.specular[2]);\n")
                .Append(this.mIndent.String).Append("MaterialManager.materials[matName].opacity = jMat.opacity;\n")
                .Append(this.mIndent.String).Append("MaterialManager.materials[matName].shininess = jMat.shininess;\n")
                .Append(this.mIndent.String).Append("MaterialManager.materials[matName].doublesided = jMat.doublesided;\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Turns a mesh's normals into a separate line mesh: for each index it emits one segment
        /// from the vertex position along its normal, scaled by Settings.normalScale. For example,
        /// position (1,2,3) with normal (0,0,1) and scale 100 gives a segment ending at (1,2,103),
        /// stored as six floats with index pair 0,1; the next segment gets 2,3. A mesh without
        /// normals gives null.
        /// </summary>
        private void AddGenerateVisibleNormalsFunction(ref System.Text.StringBuilder outstr)
        {
            // The keys come from JSONUtils, so this function and initMeshFromJson read and write
            // the same JSON field names.
            String typeName = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.GeometryType);
            String meshAttrField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.MeshAttributes);
            String shaderName = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Shader);
            String indexField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Indices);
            String positionField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Positions);
            String normalField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Normals);
            String normalAttrField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.NormalAttributes);
            String normalIndexField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.NormalIndices);
            String colorsField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Colors);
            String colorIndexField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.ColorIndices);

            // normalScale falls back to 100 when it is missing or zero. A per-mesh normal is read
            // from the first three entries for every segment. The line mesh carries one RGBA color
            // and an empty color-index list, which sends initMeshFromJson down its single-color
            // branch. It has no normals of its own, so building it cannot call this function
            // again.
            outstr.Append(this.mIndent.String).Append("function generateVisibleNormalsForMesh(jMesh)\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("if( jMesh.").Append(normalField).Append(" )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("if( !Settings.normalColor || Settings.normalColor.length != 3 )\n")
                .Append(this.mIndent.More(1)).Append("Settings.normalColor = [1, 1, 1, 1];\n")
                .Append(this.mIndent.Less(1, false)).Append("if( !Settings.normalScale || Settings.normalScale == 0 )\n")
                .Append(this.mIndent.More(1)).Append("Settings.normalScale = 100;\n\n")
                .Append(this.mIndent.Less(1, true))
                .Append(this.mIndent.String).Append("var normalMesh = new Object();\n")
                .Append(this.mIndent.String).Append("normalMesh.").Append(typeName).Append(" = \"LineSet\";\n")
                .Append(this.mIndent.String).Append("normalMesh.").Append(shaderName).Append(" = \"Lineset_Color\";\n")
                .Append(this.mIndent.String).Append("normalMesh.").Append(meshAttrField).Append(" = 3;\n")
                .Append(this.mIndent.String).Append("normalMesh.").Append(colorsField).Append(" = [Settings.normalColor[0], Settings.normalColor[1], Settings.normalColor[2], 1];\n")
                .Append(this.mIndent.String).Append("normalMesh.").Append(colorIndexField).Append(" = [];\n")
                .Append(this.mIndent.String).Append("normalMesh.").Append(positionField).Append(" = [];\n")
                .Append(this.mIndent.String).Append("normalMesh.").Append(indexField).Append(" = [];\n\n")

                .Append(this.mIndent.String).Append("var currIdx = 0;\n")
                .Append(this.mIndent.String).Append("for( var j = 0; j < jMesh.").Append(indexField).Append(".length; ++j )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("var idx = jMesh.indices[j];\n")
                .Append(this.mIndent.String).Append("var vertStart = vec3.fromValues( jMesh.").Append(positionField).Append("[idx * 3],\n")
                .Append(this.mIndent.More(8)).Append(" jMesh.").Append(positionField).Append("[idx * 3 + 1],\n")
                .Append(this.mIndent.String).Append(" jMesh.").Append(positionField).Append("[idx * 3 + 2] );\n")
                .Append(this.mIndent.Less(8, true))

                .Append(this.mIndent.String).Append("var norm;\n")
                .Append(this.mIndent.String).Append("if( jMesh.").Append(normalAttrField).Append(" == ").Append(EnumAnalyzer<GeometryBase.NormalAttributes>.WriteTypeAndValueString(GeometryBase.NormalAttributes.PerMesh)).Append(" )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("norm = vec3.fromValues( jMesh.").Append(normalField).Append("[0], jMesh.").Append(normalField).Append("[1], jMesh.").Append(normalField).Append("[2] );\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("else\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("norm = vec3.fromValues( jMesh.").Append(normalField).Append("[idx * 3 + 0], jMesh.").Append(normalField).Append("[idx * 3 + 1], jMesh.").Append(normalField).Append("[idx * 3 + 2] );\n")
                .Append(this.mIndent.CloseBlock(1, '}'))

                .Append(this.mIndent.String).Append("var vertEnd = vec3.create();\n")
                .Append(this.mIndent.String).Append("vec3.scaleAndAdd(vertEnd, vertStart, norm, Settings.normalScale);\n\n")
                .Append(this.mIndent.String).Append("normalMesh.").Append(positionField).Append(".push(vertStart[0], vertStart[1], vertStart[2], vertEnd[0], vertEnd[1], vertEnd[2]);\n")
                .Append(this.mIndent.String).Append("normalMesh.").Append(indexField).Append(".push(currIdx++, currIdx++);\n")
                .Append(this.mIndent.CloseBlock(2, '}'))

                .Append(this.mIndent.String).Append("return initMeshFromJson(normalMesh);\n")
                .Append(this.mIndent.CloseBlock(2, '}'))

                .Append(this.mIndent.String).Append("return null;\n")
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Converts one JSON mesh into a geoMesh that holds its shader program, one GPU buffer per
        /// vertex stream present, its textures, an index buffer and its recursively built children.
        /// Each stream is stored as geoMesh.&lt;attribute name&gt;Buffer with ItemSize and NumItems
        /// fields, named through ShaderBase.GetAttributeName. renderMesh reads back the same names,
        /// so the two must stay in step. Optional streams are built only when their JSON array
        /// exists and is non-empty.
        /// </summary>
        private void AddInitMeshFromJsonFunction(ref System.Text.StringBuilder outstr)
        {
            String typeName = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.GeometryType);
            String nameField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.DisplayName);
            String meshAttrField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.MeshAttributes);
            String meshUniformsField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.MeshUniforms);
            String shaderName = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Shader);
            String diffuseTextureField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.DiffuseTexture);
            String meshMatField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Material);

            outstr.Append(this.mIndent.String).Append("function initMeshFromJson(jMesh)\n")
                .Append(this.mIndent.OpenBlock(1, '{'));

            outstr.Append(this.mIndent.String).Append("var geoMesh = new Object();\n");
            outstr.Append(this.mIndent.String).Append("geoMesh.meshType = jMesh.").Append(typeName).Append(";\n");
            outstr.Append(this.mIndent.String).Append("geoMesh.name = jMesh.").Append(nameField).Append(";\n");
            outstr.Append(this.mIndent.String).Append("geoMesh.meshAttributes = jMesh.").Append(meshAttrField).Append(";\n");
            outstr.Append(this.mIndent.String).Append("geoMesh.meshUniforms = jMesh.").Append(meshUniformsField).Append(";\n");
            // The program is chosen from the mesh's shader name plus its attribute and uniform
            // masks. The masks are also kept on geoMesh because renderMesh tests them bit by bit.
            outstr.Append(this.mIndent.String).Append("geoMesh.shaderProgram = getShaderProgram(jMesh.").Append(shaderName).Append(", jMesh.").Append(meshAttrField).Append(", jMesh.").Append(meshUniformsField).Append(");\n");
            outstr.Append(this.mIndent.String).Append("geoMesh.material = jMesh.").Append(meshMatField).Append(";\n\n");

            String indexField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Indices);
            String vSourceField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Positions);
            String vFieldBase = "geoMesh." + ShaderBase.GetAttributeName(ShaderBase.MeshAttributes.Position) + "Buffer";
            String vItemSize = vFieldBase + "ItemSize";
            String vNumItems = vFieldBase + "NumItems";

            // Positions are uploaded unchanged, three floats per vertex. NumItems is the float
            // count divided by three, so 12 floats give 4 vertices, and that count sizes the loops
            // of the optional streams below.
            outstr.Append(this.mIndent.String).Append(vFieldBase).Append(" = gl.createBuffer();\n");
            outstr.Append(this.mIndent.String).Append("gl.bindBuffer(gl.ARRAY_BUFFER, ").Append(vFieldBase).Append(");\n");
            outstr.Append(this.mIndent.String).Append("gl.bufferData(gl.ARRAY_BUFFER, new Float32Array(jMesh.").Append(vSourceField).Append("), gl.STATIC_DRAW);\n");
            outstr.Append(this.mIndent.String).Append(vItemSize).Append(" = 3;\n");
            outstr.Append(this.mIndent.String).Append(vNumItems).Append(" = jMesh.").Append(vSourceField).Append(".length / ").Append(vItemSize).Append(";\n\n");

            String nFieldBase = "geoMesh." + ShaderBase.GetAttributeName(ShaderBase.MeshAttributes.Normal) + "Buffer";
            String nFieldSize = nFieldBase + "ItemSize";
            String nFieldNumItems = nFieldBase + "NumItems";

            String nrmSourceField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Normals);
            String nrmAttrField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.NormalAttributes);
            String nrmIndexField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.NormalIndices);

            // The normal array is sized from the position array, so it holds one normal per
            // vertex. A per-mesh normal is copied into every slot; for example, (0,1,0) over 4
            // vertices fills 12 floats with that triple. Otherwise normals are read in order,
            // three per vertex. With Settings.showNormals on, the visible-normal line mesh is
            // built and flagged for drawing.
            outstr.Append(this.mIndent.String).Append("if( jMesh.").Append(nrmSourceField).Append(" != undefined && jMesh.").Append(nrmSourceField).Append(".length > 0 )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append(nFieldBase).Append(" = gl.createBuffer();\n")
                .Append(this.mIndent.String).Append("gl.bindBuffer(gl.ARRAY_BUFFER, ").Append(nFieldBase).Append(");\n")
                .Append(this.mIndent.String).Append("var normalArraySize = jMesh.").Append(vSourceField).Append(".length;\n")
                .Append(this.mIndent.String).Append("var normalArray = new Float32Array(normalArraySize);\n")
                .Append(this.mIndent.String).Append("var currIdx = 0;\n")
                .Append(this.mIndent.String).Append("for( var j = 0; j < ").Append(vNumItems).Append("; ++j )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("if( jMesh.").Append(nrmAttrField).Append(" == ").Append(EnumAnalyzer<GeometryBase.NormalAttributes>.WriteTypeAndValueString(GeometryBase.NormalAttributes.PerMesh)).Append(" )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("normalArray[j * 3 + 0] = jMesh.").Append(nrmSourceField).Append("[0];\n")
                .Append(this.mIndent.String).Append("normalArray[j * 3 + 1] = jMesh.").Append(nrmSourceField).Append("[1];\n")
                .Append(this.mIndent.String).Append("normalArray[j * 3 + 2] = jMesh.").Append(nrmSourceField).Append("[2];\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("else\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("normalArray[j * 3 + 0] = jMesh.").Append(nrmSourceField).Append("[currIdx++];\n")
                .Append(this.mIndent.String).Append("normalArray[j * 3 + 1] = jMesh.").Append(nrmSourceField).Append("[currIdx++];\n")
                .Append(this.mIndent.String).Append("normalArray[j * 3 + 2] = jMesh.").Append(nrmSourceField).Append("[currIdx++];\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("gl.bufferData(gl.ARRAY_BUFFER, normalArray, gl.STATIC_DRAW);\n")
                .Append(this.mIndent.String).Append(nFieldSize).Append(" = 3;\n")
                .Append(this.mIndent.String).Append(nFieldNumItems).Append(" = normalArraySize / ").Append(nFieldSize).Append(";\n\n")

                .Append(this.mIndent.String).Append("if( Settings.showNormals )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("geoMesh.normalMesh = generateVisibleNormalsForMesh(jMesh);\n")
                .Append(this.mIndent.String).Append("geoMesh.showNormalMesh = true;\n")
                .Append(this.mIndent.CloseBlock(1, '}'))

                .Append(this.mIndent.CloseBlock(2, '}'));

            String tFieldBase = "geoMesh." + ShaderBase.GetAttributeName(ShaderBase.MeshAttributes.Tangent) + "Buffer";
            String tFieldSize = tFieldBase + "ItemSize";
            String tFieldNumItems = tFieldBase + "NumItems";

            String tanSourceField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Tangents);

            // Filled the same way as normals, with one triple per vertex sized from the positions.
            // The choice between one shared triple and per-vertex triples is taken from the mesh's
            // normal attribute, so tangents follow the normals' layout.
            outstr.Append(this.mIndent.String).Append("if( jMesh.").Append(tanSourceField).Append(" != undefined && jMesh.").Append(tanSourceField).Append(".length > 0 )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append(tFieldBase).Append(" = gl.createBuffer();\n")
                .Append(this.mIndent.String).Append("gl.bindBuffer(gl.ARRAY_BUFFER, ").Append(tFieldBase).Append(");\n")
                .Append(this.mIndent.String).Append("var tangentArraySize = jMesh.").Append(vSourceField).Append(".length;\n")
                .Append(this.mIndent.String).Append("var tangentArray = new Float32Array(tangentArraySize);\n")
                .Append(this.mIndent.String).Append("var currIdx = 0;\n")
                .Append(this.mIndent.String).Append("for( var j = 0; j < ").Append(vNumItems).Append("; ++j )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("if( jMesh.").Append(nrmAttrField).Append(" == ").Append(EnumAnalyzer<GeometryBase.NormalAttributes>.WriteTypeAndValueString(GeometryBase.NormalAttributes.PerMesh)).Append(" )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("tangentArray[j * 3 + 0] = jMesh.").Append(tanSourceField).Append("[0];\n")
                .Append(this.mIndent.String).Append("tangentArray[j * 3 + 1] = jMesh.").Append(tanSourceField).Append("[1];\n")
                .Append(this.mIndent.String).Append("tangentArray[j * 3 + 2] = jMesh.").Append(tanSourceField).Append("[2];\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("else\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("tangentArray[j * 3 + 0] = jMesh.").Append(tanSourceField).Append("[currIdx++];\n")
                .Append(this.mIndent.String).Append("tangentArray[j * 3 + 1] = jMesh.").Append(tanSourceField).Append("[currIdx++];\n")
                .Append(this.mIndent.String).Append("tangentArray[j * 3 + 2] = jMesh.").Append(tanSourceField).Append("[currIdx++];\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("gl.bufferData(gl.ARRAY_BUFFER, tangentArray, gl.STATIC_DRAW);\n")
                .Append(this.mIndent.String).Append(tFieldSize).Append(" = 3;\n")
                .Append(this.mIndent.String).Append(tFieldNumItems).Append(" = tangentArraySize / ").Append(tFieldSize).Append(";\n")
                .Append(this.mIndent.CloseBlock(2, '}'));

            String btFieldBase = "geoMesh." + ShaderBase.GetAttributeName(ShaderBase.MeshAttributes.Bitangent) + "Buffer";
            String btFieldSize = btFieldBase + "ItemSize";
            String btFieldNumItems = btFieldBase + "NumItems";

            String btSourceField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Bitangents);

            // Same layout rule as the tangents, again keyed on the normal attribute.
            outstr.Append(this.mIndent.String).Append("if( jMesh.").Append(btSourceField).Append(" != undefined && jMesh.").Append(btSourceField).Append(".length > 0 )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append(btFieldBase).Append(" = gl.createBuffer();\n")
                .Append(this.mIndent.String).Append("gl.bindBuffer(gl.ARRAY_BUFFER, ").Append(btFieldBase).Append(");\n")
                .Append(this.mIndent.String).Append("var bitangentArraySize = jMesh.").Append(vSourceField).Append(".length;\n")
                .Append(this.mIndent.String).Append("var bitangentArray = new Float32Array(bitangentArraySize);\n")
                .Append(this.mIndent.String).Append("var currIdx = 0;\n")
                .Append(this.mIndent.String).Append("for( var j = 0; j < ").Append(vNumItems).Append("; ++j )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("if( jMesh.").Append(nrmAttrField).Append(" == ").Append(EnumAnalyzer<GeometryBase.NormalAttributes>.WriteTypeAndValueString(GeometryBase.NormalAttributes.PerMesh)).Append(" )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("bitangentArray[j * 3 + 0] = jMesh.").Append(btSourceField).Append("[0];\n")
                .Append(this.mIndent.String).Append("bitangentArray[j * 3 + 1] = jMesh.").Append(btSourceField).Append("[1];\n")
                .Append(this.mIndent.String).Append("bitangentArray[j * 3 + 2] = jMesh.").Append(btSourceField).Append("[2];\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("else\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("bitangentArray[j * 3 + 0] = jMesh.").Append(btSourceField).Append("[currIdx++];\n")
                .Append(this.mIndent.String).Append("bitangentArray[j * 3 + 1] = jMesh.").Append(btSourceField).Append("[currIdx++];\n")
                .Append(this.mIndent.String).Append("bitangentArray[j * 3 + 2] = jMesh.").Append(btSourceField).Append("[currIdx++];\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("gl.bufferData(gl.ARRAY_BUFFER, bitangentArray, gl.STATIC_DRAW);\n")
                .Append(this.mIndent.String).Append(btFieldSize).Append(" = 3;\n")
                .Append(this.mIndent.String).Append(btFieldNumItems).Append(" = bitangentArraySize / ").Append(btFieldSize).Append(";\n")
                .Append(this.mIndent.CloseBlock(2, '}'));

            String cFieldBase = "geoMesh." + ShaderBase.GetAttributeName(ShaderBase.MeshAttributes.Color) + "Buffer";
            String cFieldSize = cFieldBase + "ItemSize";
            String cFieldNumItems = cFieldBase + "NumItems";

            String colorSourceField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Colors);
            String CIndexField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.ColorIndices);

            // Colors use four floats per vertex. With no color indices and exactly one RGBA color,
            // that color is repeated for every vertex. Otherwise color index j picks color number
            // colorIndices[j], so indices [1, 0] give vertex 0 the second color and vertex 1 the
            // first. The color-index array has to exist whenever colors do, because its length is
            // read before either branch.
            outstr.Append(this.mIndent.String).Append("if( jMesh.").Append(colorSourceField).Append(" != undefined && jMesh.").Append(colorSourceField).Append(".length > 0 )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append(cFieldBase).Append(" = gl.createBuffer();\n")
                .Append(this.mIndent.String).Append("gl.bindBuffer(gl.ARRAY_BUFFER, ").Append(cFieldBase).Append(");\n")
                .Append(this.mIndent.String).Append("var colorArraySize = ").Append(vNumItems).Append(" * 4;\n")
                .Append(this.mIndent.String).Append("var colorArray = new Float32Array(colorArraySize);\n")
                .Append(this.mIndent.String).Append("if( jMesh.").Append(CIndexField).Append(".length == 0 && jMesh.").Append(colorSourceField).Append(".length == 4 )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("for( var j = 0; j < ").Append(vNumItems).Append("; ++j )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("colorArray[j * 4 + 0] = jMesh.").Append(colorSourceField).Append("[0];\n")
                .Append(this.mIndent.String).Append("colorArray[j * 4 + 1] = jMesh.").Append(colorSourceField).Append("[1];\n")
                .Append(this.mIndent.String).Append("colorArray[j * 4 + 2] = jMesh.").Append(colorSourceField).Append("[2];\n")
                .Append(this.mIndent.String).Append("colorArray[j * 4 + 3] = jMesh.").Append(colorSourceField).Append("[3];\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("else\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("for( var j = 0; j < jMesh.").Append(CIndexField).Append(".length; ++j )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("var currIdx = jMesh.").Append(CIndexField).Append("[j];\n")
                .Append(this.mIndent.String).Append("colorArray[j * 4 + 0] = jMesh.").Append(colorSourceField).Append("[currIdx * 4 + 0];\n")
                .Append(this.mIndent.String).Append("colorArray[j * 4 + 1] = jMesh.").Append(colorSourceField).Append("[currIdx * 4 + 1];\n")
                .Append(this.mIndent.String).Append("colorArray[j * 4 + 2] = jMesh.").Append(colorSourceField).Append("[currIdx * 4 + 2];\n")
                .Append(this.mIndent.String).Append("colorArray[j * 4 + 3] = jMesh.").Append(colorSourceField).Append("[currIdx * 4 + 3];\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("gl.bufferData(gl.ARRAY_BUFFER, colorArray, gl.STATIC_DRAW);\n")
                .Append(this.mIndent.String).Append(cFieldSize).Append(" = 4;\n")
                .Append(this.mIndent.String).Append(cFieldNumItems).Append(" = colorArraySize / ").Append(cFieldSize).Append(";\n")
                .Append(this.mIndent.CloseBlock(2, '}'));

            String tcFieldBase = "geoMesh." + ShaderBase.GetAttributeName(ShaderBase.MeshAttributes.TexCoord) + "Buffer";
            String tcFieldSize = tcFieldBase + "ItemSize";
            String tcFieldNumItems = tcFieldBase + "NumItems";

            String tcSourceField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.TextureCoords);

            // Texture coordinates are two floats per vertex and are uploaded unchanged.
            outstr.Append(this.mIndent.String).Append("if( jMesh.").Append(tcSourceField).Append(" != undefined && jMesh.").Append(tcSourceField).Append(".length > 0 )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append(tcFieldBase).Append(" = gl.createBuffer();\n")
                .Append(this.mIndent.String).Append("gl.bindBuffer(gl.ARRAY_BUFFER, ").Append(tcFieldBase).Append(");\n")
                .Append(this.mIndent.String).Append("gl.bufferData(gl.ARRAY_BUFFER, new Float32Array(jMesh.").Append(tcSourceField).Append("), gl.STATIC_DRAW);\n")
                .Append(this.mIndent.String).Append(tcFieldSize).Append(" = 2;\n")
                .Append(this.mIndent.String).Append(tcFieldNumItems).Append(" = jMesh.").Append(tcSourceField).Append(".length / ").Append(tcFieldSize).Append(";\n")
                .Append(this.mIndent.CloseBlock(2, '}'));

            String ntcFieldBase = "geoMesh." + ShaderBase.GetAttributeName(ShaderBase.MeshAttributes.NormalMapCoord) + "Buffer";
            String ntcFieldSize = ntcFieldBase + "ItemSize";
            String ntcFieldNumItems = ntcFieldBase + "NumItems";

            String ntcSourceField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.NormalMapCoords);

            // A mesh with its own normal-map coordinates uses them. Failing that, if its uniform
            // mask asks for a normal map and it has texture coordinates, those are uploaded again
            // into a separate buffer under the normal-map name, so renderMesh finds a buffer for
            // that attribute either way.
            outstr.Append(this.mIndent.String).Append("if( jMesh.").Append(ntcSourceField).Append(" != undefined && jMesh.").Append(ntcSourceField).Append(".length > 0 )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append(ntcFieldBase).Append(" = gl.createBuffer();\n")
                .Append(this.mIndent.String).Append("gl.bindBuffer(gl.ARRAY_BUFFER, ").Append(ntcFieldBase).Append(");\n")
                .Append(this.mIndent.String).Append("gl.bufferData(gl.ARRAY_BUFFER, new Float32Array(jMesh.").Append(ntcSourceField).Append("), gl.STATIC_DRAW);\n")
                .Append(this.mIndent.String).Append(ntcFieldSize).Append(" = 2;\n")
                .Append(this.mIndent.String).Append(ntcFieldNumItems).Append(" = jMesh.").Append(ntcSourceField).Append(".length / ").Append(ntcFieldSize).Append(";\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("else if( (geoMesh.meshUniforms & ").Append(EnumAnalyzer<ShaderBase.MeshUniforms>.WriteTypeAndValueString(ShaderBase.MeshUniforms.NormalMap)).Append(")")
                    .Append(" && jMesh.").Append(tcSourceField).Append(" != undefined && jMesh.").Append(tcSourceField).Append(".length > 0 )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append(ntcFieldBase).Append(" = gl.createBuffer();\n")
                .Append(this.mIndent.String).Append("gl.bindBuffer(gl.ARRAY_BUFFER, ").Append(ntcFieldBase).Append(");\n")
                .Append(this.mIndent.String).Append("gl.bufferData(gl.ARRAY_BUFFER, new Float32Array(jMesh.").Append(tcSourceField).Append("), gl.STATIC_DRAW);\n")
                .Append(this.mIndent.String).Append(ntcFieldSize).Append(" = 2;\n")
                .Append(this.mIndent.String).Append(ntcFieldNumItems).Append(" = jMesh.").Append(tcSourceField).Append(".length / ").Append(ntcFieldSize).Append(";\n")
                .Append(this.mIndent.CloseBlock(2, '}'));

            String nmapField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.NormalMap);

            // Textures are requested only for the bits set in the mesh's uniform mask.
            // Hidden-image mode assigns the returned texture directly. Otherwise
            // loadTextureForMesh fills the field with the placeholder and replaces it when the
            // image loads.
            outstr.Append(this.mIndent.String).Append("if( geoMesh.meshUniforms & ").Append(EnumAnalyzer<ShaderBase.MeshUniforms>.WriteTypeAndValueString(ShaderBase.MeshUniforms.DiffuseTexture)).Append(" )\n")
                .Append(this.mIndent.OpenBlock(1, '{'));

            if (this.mSettings.TexturesAsHiddenImages)
                outstr.Append(this.mIndent.String).Append("geoMesh.").Append(diffuseTextureField).Append(" = loadTextureFromHiddenImage(jMesh.").Append(diffuseTextureField).Append(");\n");
            else
                outstr.Append(this.mIndent.String).Append("loadTextureForMesh(geoMesh, jMesh.").Append(diffuseTextureField).Append(");\n");

            outstr.Append(this.mIndent.CloseBlock(2, '}'));

            outstr.Append(this.mIndent.String).Append("if( geoMesh.meshUniforms & ").Append(EnumAnalyzer<ShaderBase.MeshUniforms>.WriteTypeAndValueString(ShaderBase.MeshUniforms.NormalMap)).Append(" )\n")
                .Append(this.mIndent.OpenBlock(1, '{'));

            if (this.mSettings.TexturesAsHiddenImages)
                outstr.Append(this.mIndent.String).Append("geoMesh.").Append(nmapField).Append(" = loadNormalMapFromHiddenImage(jMesh.").Append(nmapField).Append(");\n");
            else
                outstr.Append(this.mIndent.String).Append("loadNormalMapForMesh(geoMesh, jMesh.").Append(nmapField).Append(");\n");

            outstr.Append(this.mIndent.CloseBlock(2, '}'));

            // Indices are stored as 16-bit values to match the UNSIGNED_SHORT type that renderMesh
            // draws with, so each index must lie between 0 and 65535; Uint16Array wraps larger
            // values. NumItems is the raw index count passed to drawElements.
            outstr.Append(this.mIndent.String).Append("geoMesh.indexBuffer = gl.createBuffer();\n");
            outstr.Append(this.mIndent.String).Append("gl.bindBuffer(gl.ELEMENT_ARRAY_BUFFER, geoMesh.indexBuffer);\n");
            outstr.Append(this.mIndent.String).Append("gl.bufferData(gl.ELEMENT_ARRAY_BUFFER, new Uint16Array(jMesh.").Append(indexField).Append("), gl.STATIC_DRAW);\n");
            outstr.Append(this.mIndent.String).Append("geoMesh.indexBufferItemSize = 1;\n");
            outstr.Append(this.mIndent.String).Append("geoMesh.indexBufferNumItems = jMesh.").Append(indexField).Append(".length;\n\n");

            String childrenField = JSONUtils.GetJSONFieldName(JSONUtils.JSONDataField.Children);

            // children is always set, even to an empty list, because renderMesh reads its length
            // unconditionally. Each child is built by a recursive call and gets its own buffers
            // and textures.
            outstr.Append(this.mIndent.String).Append("geoMesh.children = [];\n");
            outstr.Append(this.mIndent.String).Append("if( jMesh.").Append(childrenField).Append(" != undefined && jMesh.").Append(childrenField).Append(".length > 0 )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("for( var childIdx = 0; childIdx < jMesh.").Append(childrenField).Append(".length; ++childIdx )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("var childMesh = initMeshFromJson(jMesh.").Append(childrenField).Append("[childIdx]);\n")
                .Append(this.mIndent.String).Append("geoMesh.children.push(childMesh);\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.CloseBlock(2, '}'));

            outstr.Append(this.mIndent.String).Append("return geoMesh;\n");

            outstr.Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Sets up one directional light whose position is Settings.lightPosition normalized to
        /// unit length, so (0,0,2) becomes (0,0,1). The enable flags are stored as 1 or 0 because
        /// renderMesh sends them with uniform3i, which takes integers. renderMesh reads only
        /// lights[0].
        /// </summary>
        private void AddInitLightingFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function initLighting()\n")
                .Append(this.mIndent.OpenBlock(1, '{'))

                .Append(this.mIndent.String).Append("var lightPos = vec3.fromValues(Settings.lightPosition[0], Settings.lightPosition[1], Settings.lightPosition[2]);\n")
                .Append(this.mIndent.String).Append("vec3.normalize(lightPos, lightPos);\n\n")

                .Append(this.mIndent.String).Append("Lighting = new Object();\n")
                .Append(this.mIndent.String).Append("Lighting.lights = new Array();\n\n")

                .Append(this.mIndent.String).Append("var dirLight = new Object();\n")
                .Append(this.mIndent.String).Append("dirLight.type = LightTypes.Directional;\n")
                .Append(this.mIndent.String).Append("dirLight.position = lightPos;\n")
                .Append(this.mIndent.String).Append("dirLight.ambient = vec3.fromValues(Settings.lightAmbient[0], Settings.lightAmbient[1], Settings.lightAmbient[2]);\n")
                .Append(this.mIndent.String).Append("dirLight.diffuse = vec3.fromValues(Settings.lightDiffuse[0], Settings.lightDiffuse[1], Settings.lightDiffuse[2]);\n")
                .Append(this.mIndent.String).Append("dirLight.specular = vec3.fromValues(Settings.lightSpecular[0], Settings.lightSpecular[1], Settings.lightSpecular[2]);\n")
                .Append(this.mIndent.String).Append("dirLight.enabled = Settings.enableLight ? 1 : 0;\n")
                .Append(this.mIndent.String).Append("dirLight.ambientEnabled = Settings.enableAmbient ? 1 : 0;\n")
                .Append(this.mIndent.String).Append("dirLight.specularEnabled = Settings.enableSpecular ? 1 : 0;\n")
                .Append(this.mIndent.String).Append("Lighting.lights.push(dirLight);\n")

                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Parses the geometry JSON and builds the scene in dependency order. Lighting comes first.
        /// TextureManager follows, in base64 mode only, before any mesh requests a texture. Then
        /// come materials, then the scene meshes, the axis and the grid. Scene meshes that come
        /// back falsy are left out of Geometry.meshes.
        /// </summary>
        private void AddInitDataFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function initData()\n")
                .Append(this.mIndent.OpenBlock(1, '{'));

            // Same two sources as the textures: the innerHTML of the GeometryID element, or the
            // GeometryVariable text pasted into JSON.parse.
            if (this.mSettings.EmbeddedGeometry)
                outstr.Append(this.mIndent.String).Append("var jRoot = JSON.parse(document.getElementById(\"").Append(this.mSettings.GeometryID).Append("\").innerHTML);\n\n");
            else
                outstr.Append(this.mIndent.String).Append("var jRoot = JSON.parse(" + (this.mSettings.GeometryVariable) + ");\n\n");

            outstr.Append(this.mIndent.String).Append("initLighting();\n");

            if (!this.mSettings.TexturesAsHiddenImages)
                outstr.Append(this.mIndent.String).Append("initTextures();\n");

            // A three-value Settings.gridColor overwrites the first three entries of the grid's
            // color array before the grid mesh is built, so the override ends up in the grid's
            // color buffer.
            outstr.Append(this.mIndent.String).Append("initMaterials(jRoot.Materials);\n\n")

                .Append(this.mIndent.String).Append("var jGeometry = jRoot.Geometry;\n\n")

                .Append(this.mIndent.String).Append("if( Settings.gridColor != null && Settings.gridColor.length == 3 )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("jGeometry.Special.Grid.colors[0] = Settings.gridColor[0];\n")
                .Append(this.mIndent.String).Append("jGeometry.Special.Grid.colors[1] = Settings.gridColor[1];\n")
                .Append(this.mIndent.String).Append("jGeometry.Special.Grid.colors[2] = Settings.gridColor[2];\n")
                .Append(this.mIndent.CloseBlock(2, '}'));

            outstr.Append(this.mIndent.String).Append("Shaders = new Array();\n")
                .Append(this.mIndent.String).Append("Geometry = new Object();\n")
                .Append(this.mIndent.String).Append("Geometry.meshes = new Array();\n")
                .Append(this.mIndent.String).Append("Geometry.shaders = new Array();\n\n");

            // The bounding box is copied from the Scene entry because initViewController centers
            // the model from it.
            outstr.Append(this.mIndent.String).Append("Geometry.BoundingBox = new Object();\n")
                .Append(this.mIndent.String).Append("Geometry.BoundingBox.x = jRoot.Geometry.Scene.BoundingBox.x;\n")
                .Append(this.mIndent.String).Append("Geometry.BoundingBox.y = jRoot.Geometry.Scene.BoundingBox.y;\n")
                .Append(this.mIndent.String).Append("Geometry.BoundingBox.z = jRoot.Geometry.Scene.BoundingBox.z;\n\n");

            outstr.Append(this.mIndent.String).Append("for( var i = 0; i < jGeometry.Meshes.length; ++i )\n")
                .Append(this.mIndent.OpenBlock(1, '{'));

            outstr.Append(this.mIndent.String).Append("var newMesh = initMeshFromJson(jGeometry.Meshes[i]);\n")
                .Append(this.mIndent.String).Append("if( newMesh )\n")
                .Append(this.mIndent.More(1)).Append("Geometry.meshes.push(newMesh);\n")
                .Append(this.mIndent.Less(1, true));

            outstr.Append(this.mIndent.CloseBlock(2, '}'));

            // Axis and grid are kept out of Geometry.meshes because renderScene draws them
            // separately, each under its own scale.
            outstr.Append(this.mIndent.String).Append("Geometry.axis = initMeshFromJson(jGeometry.Special.Axis);\n")
                .Append(this.mIndent.String).Append("Geometry.grid = initMeshFromJson(jGeometry.Special.Grid);\n");

            outstr.Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Derives the controller's inputs from View and Geometry. The view direction is the unit
        /// vector from the target to the camera; with initView's camera at (0,0,-d) and target at
        /// the origin, that is (0,0,-1) for any positive d. The model is offset by minus half the
        /// bounding box, so a 10 by 4 by 2 box gives (-5,-2,-1). renderScene is passed as the
        /// callback, so the controller can trigger redraws.
        /// </summary>
        private void AddInitViewControllerFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function initViewController()\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("var cameraDir = vec3.create();\n")
                .Append(this.mIndent.String).Append("vec3.subtract(cameraDir, View.cameraPos, View.targetPos);\n")
                .Append(this.mIndent.String).Append("vec3.normalize(cameraDir, cameraDir);\n")

                .Append(this.mIndent.String).Append("var upDir = vec3.fromValues(0, -1, 0);\n")
                .Append(this.mIndent.String).Append("var modelPos = vec3.fromValues(-(Geometry.BoundingBox.x / 2), -(Geometry.BoundingBox.y / 2), -(Geometry.BoundingBox.z / 2));\n\n")

                .Append(this.mIndent.String).Append("viewCtrlSettings = new ViewControllerSettings();\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.canvas = canvas;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.callback = renderScene;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.nearClip = View.nearClip;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.farClip = View.farClip;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.initialModelPos = modelPos;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.dir = cameraDir;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.up = upDir;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.viewDistance = Settings.defaultViewDistance;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.moveKey = Settings.moveKey;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.zoomKey = Settings.zoomKey;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.resetKey = Settings.resetKey;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.modelRotateKey = Settings.modelRotateKey;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.allowQWEASDRotation = Settings.allowQWEASDRotation;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.allowMouseWheelZoom = Settings.allowMouseWheelZoom;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.mouseWheelIncrement = Settings.mouseWheelIncrement;\n")
                .Append(this.mIndent.String).Append("viewCtrlSettings.allowModifications = Settings.allowDynamicView;\n\n")

                .Append(this.mIndent.String).Append("ViewCtrl = new ViewController(viewCtrlSettings);\n")
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Creates View with identity matrices and takes the clip planes and field of view from
        /// Settings. The camera sits defaultViewDistance back along negative z and looks at the
        /// origin. needsRefresh starts true, so the first checkRefresh pass renders even when the
        /// canvas size has not changed.
        /// </summary>
        private void AddInitViewFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function initView()\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("View = new Object();\n")
                .Append(this.mIndent.String).Append("View.nearClip = Settings.nearClip;\n")
                .Append(this.mIndent.String).Append("View.farClip = Settings.farClip;\n")
                .Append(this.mIndent.String).Append("View.fieldOfView = Settings.defaultPerspectiveFOV;\n")
                .Append(this.mIndent.String).Append("View.modelMatrix = mat4.create();\n")
                .Append(this.mIndent.String).Append("View.viewMatrix = mat4.create();\n")
                .Append(this.mIndent.String).Append("View.inverseViewMatrix = mat4.create();\n")
                .Append(this.mIndent.String).Append("View.normalMatrix = mat3.create();\n")
                .Append(this.mIndent.String).Append("View.projectionMatrix = mat4.create();\n")
                .Append(this.mIndent.String).Append("View.cameraPos = vec3.fromValues(0.0, 0.0, -Settings.defaultViewDistance);\n")
                .Append(this.mIndent.String).Append("View.targetPos = vec3.fromValues(0.0, 0.0, 0.0);\n")
                .Append(this.mIndent.String).Append("View.needsRefresh = true;\n")
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Matches the canvas backing store to its displayed size in device pixels, flooring the
        /// product: 300 by 150 CSS pixels at a ratio of 1.5 give 450 by 225. It returns true only
        /// when it changed the size, which lets checkRefresh redraw on resize and skip otherwise.
        /// Assigning width or height also clears the canvas, so a true result has to be followed by
        /// a render.
        /// </summary>
        private void AddResizeCanvasFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function resizeCanvas()\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("var pixelRatio = window.devicePixelRatio;\n\n")

                .Append(this.mIndent.String).Append("var width = Math.floor(canvas.clientWidth  * pixelRatio);\n")
                .Append(this.mIndent.String).Append("var height = Math.floor(canvas.clientHeight * pixelRatio);\n\n")

                .Append(this.mIndent.String).Append("if( canvas.width != width || canvas.height != height )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("canvas.width = width;\n")
                .Append(this.mIndent.String).Append("canvas.height = height;\n")
                .Append(this.mIndent.String).Append("return true;\n")
                .Append(this.mIndent.CloseBlock(1, '}'))

                .Append(this.mIndent.String).Append("return false;\n")
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Reads the controller's current view matrix, which is stored column-major as
        /// uniformMatrix4fv with transpose false expects. Element 14 is the z translation, so -5
        /// gives a distance of 5. Elements 2, 6 and 10 form the third row, and 1, 5 and 9 form the
        /// second. Passing these back through setView before rendering rebuilds the controller's
        /// view from its own current state.
        /// </summary>
        private void AddOnResizeFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function onResize()\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("var viewMat = ViewCtrl.getViewMatrix();\n")
                .Append(this.mIndent.String).Append("var dist = -viewMat[14];\n")
                .Append(this.mIndent.String).Append("var dir = vec3.fromValues(viewMat[2], viewMat[6], viewMat[10]);\n")
                .Append(this.mIndent.String).Append("var up = vec3.fromValues(viewMat[1], viewMat[5], viewMat[9]);\n")
                .Append(this.mIndent.String).Append("ViewCtrl.setView(dir, up, dist);\n\n")
                .Append(this.mIndent.String).Append("renderScene();\n")
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Orthographic mode maps CSS pixels centered on the origin, so an 800 by 600 canvas spans
        /// −400 to 400 by −300 to 300. Perspective mode uses the displayed aspect ratio, 800/600 ≈
        /// 1.33, with View.fieldOfView. The view and model matrices come from the controller every
        /// frame. The normal matrix is built from the model matrix alone, as the inverse transpose
        /// of its upper 3x3 part.
        /// </summary>
        private void AddSetupMatricesFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function setupMatrices()\n")
                .Append(this.mIndent.OpenBlock(1, '{'));

            outstr.Append(this.mIndent.String).Append("if( Settings.orthoView )\n")
                .Append(this.mIndent.More(1)).Append("mat4.ortho(View.projectionMatrix, -canvas.clientWidth / 2, canvas.clientWidth / 2, -canvas.clientHeight / 2, canvas.clientHeight / 2, View.nearClip, View.farClip);\n")
                .Append(this.mIndent.Less(1, false)).Append("else\n")
                .Append(this.mIndent.More(1)).Append("mat4.perspective(View.projectionMatrix, View.fieldOfView, canvas.clientWidth  / canvas.clientHeight, View.nearClip, View.farClip);\n\n")
                .Append(this.mIndent.Less(1, true));

            outstr.Append(this.mIndent.String).Append("View.viewMatrix = ViewCtrl.getViewMatrix();\n")
                .Append(this.mIndent.String).Append("mat4.invert(View.inverseViewMatrix, View.viewMatrix);\n")
                .Append(this.mIndent.String).Append("View.modelMatrix = ViewCtrl.getModelMatrix();\n\n");

            outstr.Append(this.mIndent.String).Append("mat3.normalFromMat4(View.normalMatrix, View.modelMatrix);\n");

            outstr.Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Draws one mesh with its own program, then its visible normals, then its children, all
        /// using the same View matrices. Uniform and attribute locations are read from the program
        /// object as &lt;name&gt;Uniform and &lt;name&gt;Attribute. These names are written here as
        /// text, so they must match the properties that program object carries.
        /// </summary>
        private void AddRenderMeshFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function renderMesh(currMesh)\n")
                .Append(this.mIndent.OpenBlock(1, '{'));

            outstr.Append(this.mIndent.String).Append("gl.useProgram(currMesh.shaderProgram.program);\n\n");

            outstr.Append(this.mIndent.String).Append("gl.uniformMatrix4fv(currMesh.shaderProgram.").Append("projectionMatrix").Append("Uniform, false, View.projectionMatrix);\n")
                .Append(this.mIndent.String).Append("gl.uniformMatrix4fv(currMesh.shaderProgram.").Append("viewMatrix").Append("Uniform, false, View.viewMatrix);\n")
                .Append(this.mIndent.String).Append("gl.uniformMatrix4fv(currMesh.shaderProgram.").Append("inverseViewMatrix").Append("Uniform, false, View.inverseViewMatrix);\n")
                .Append(this.mIndent.String).Append("gl.uniformMatrix4fv(currMesh.shaderProgram.").Append("modelMatrix").Append("Uniform, false, View.modelMatrix);\n")
                .Append(this.mIndent.String).Append("gl.uniformMatrix3fv(currMesh.shaderProgram.").Append("normalMatrix").Append("Uniform, false, View.normalMatrix);\n\n");

            // Only lights[0] is sent, and its three enable flags go as one integer vector.
            outstr.Append(this.mIndent.String).Append("gl.uniform3i(currMesh.shaderProgram.").Append("light").Append("flags").Append("Uniform, Lighting.lights[0].enabled, Lighting.lights[0].ambientEnabled, Lighting.lights[0].specularEnabled);\n")
                .Append(this.mIndent.String).Append("gl.uniform3fv(currMesh.shaderProgram.").Append("light").Append("position").Append("Uniform, Lighting.lights[0].position);\n")
                .Append(this.mIndent.String).Append("gl.uniform3fv(currMesh.shaderProgram.").Append("light").Append("ambient").Append("Uniform, Lighting.lights[0].ambient);\n")
                .Append(this.mIndent.String).Append("gl.uniform3fv(currMesh.shaderProgram.").Append("light").Append("diffuse").Append("Uniform, Lighting.lights[0].diffuse);\n")
                .Append(this.mIndent.String).Append("gl.uniform3fv(currMesh.shaderProgram.").Append("light").Append("specular").Append("Uniform, Lighting.lights[0].specular);\n\n");

            // Material uniforms are set only when the mesh names a material, and that name must
            // exist in MaterialManager because the lookup result is used immediately.
            outstr.Append(this.mIndent.String).Append("if( currMesh.material )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("gl.uniform3fv(currMesh.shaderProgram.").Append("material").Append("specular").Append("Uniform, MaterialManager.materials[currMesh.material].specular);\n")
                .Append(this.mIndent.String).Append("gl.uniform1f(currMesh.shaderProgram.").Append("material").Append("opacity").Append("Uniform, MaterialManager.materials[currMesh.material].opacity);\n")
                .Append(this.mIndent.String).Append("gl.uniform1f(currMesh.shaderProgram.").Append("material").Append("shininess").Append("Uniform, MaterialManager.materials[currMesh.material].shininess);\n")
                .Append(this.mIndent.String).Append("gl.uniform1i(currMesh.shaderProgram.").Append("material").Append("doublesided").Append("Uniform, MaterialManager.materials[currMesh.material].doublesided);\n")
                .Append(this.mIndent.CloseBlock(2, '}'));

            // This loop runs in C# over every MeshAttributes value, so the script gets one bitmask
            // test per attribute and binds the matching buffer only when the mesh's mask has that
            // bit. Adding an enum value therefore adds a branch here and needs a matching buffer
            // from initMeshFromJson.
            foreach (ShaderBase.MeshAttributes attr in Enum.GetValues(typeof(ShaderBase.MeshAttributes)))
            {
                String attrName = ShaderBase.GetAttributeName(attr);

                outstr.Append(this.mIndent.String).Append("if( currMesh.meshAttributes & ").Append(EnumAnalyzer<ShaderBase.MeshAttributes>.WriteTypeAndValueString(attr)).Append(" )\n")
                    .Append(this.mIndent.OpenBlock(1, '{'))
                    .Append(this.mIndent.String).Append("gl.bindBuffer(gl.ARRAY_BUFFER, currMesh.").Append(attrName).Append("Buffer);\n")
                    .Append(this.mIndent.String).Append("gl.vertexAttribPointer(currMesh.shaderProgram.").Append(attrName)
                    .Append("Attribute, currMesh.").Append(attrName).Append("BufferItemSize, gl.FLOAT, ")
                    .Append("false, 0, 0);\n")
                    .Append(this.mIndent.CloseBlock(2, '}'));
            }

            // Likewise, one test per MeshUniforms value. Each set bit binds the mesh's texture
            // field on that value's texture unit and points the sampler uniform at that unit's
            // index, the same units the loaders upload on.
            foreach (ShaderBase.MeshUniforms unif in Enum.GetValues(typeof(ShaderBase.MeshUniforms)))
            {
                String uniName = ShaderBase.GetUniformName(unif) + "Uniform";

                outstr.Append(this.mIndent.String).Append("if( currMesh.meshUniforms & ").Append(EnumAnalyzer<ShaderBase.MeshUniforms>.WriteTypeAndValueString(unif)).Append(" )\n")
                    .Append(this.mIndent.OpenBlock(1, '{'))
                    .Append(this.mIndent.String).Append("gl.activeTexture(gl.").Append(ShaderBase.GetTextureUnit(unif)).Append(");\n")
                    .Append(this.mIndent.String).Append("gl.bindTexture(gl.TEXTURE_2D, currMesh.").Append(ShaderBase.GetMeshTextureField(unif)).Append(");\n")
                    .Append(this.mIndent.String).Append("gl.uniform1i(currMesh.shaderProgram.").Append(uniName).Append(", ").Append(ShaderBase.GetTextureUnitIndex(unif).ToString()).Append(");\n")
                    .Append(this.mIndent.CloseBlock(2, '}'));
            }

            // The draw mode comes from the mesh type string. Lines draw as LINES. Triangles draw
            // as TRIANGLES or, with Settings.wireframe, as a single LINE_STRIP over the same
            // indices. Any other type draws as POINTS.
            outstr.Append(this.mIndent.String).Append("gl.bindBuffer(gl.ELEMENT_ARRAY_BUFFER, currMesh.indexBuffer);\n")
                .Append(this.mIndent.String).Append("if( currMesh.meshType == \"").Append(GeometryBase.GetGeometryTypeString(PathObject.GeometryType.Lines)).Append("\" )\n")
                .Append(this.mIndent.More(1)).Append("gl.drawElements(gl.LINES, currMesh.indexBufferNumItems, gl.UNSIGNED_SHORT, 0);\n")
                .Append(this.mIndent.Less(1, false)).Append("else if( currMesh.meshType == \"").Append(GeometryBase.GetGeometryTypeString(PathObject.GeometryType.Triangles)).Append("\" )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("if( Settings.wireframe )\n")
                .Append(this.mIndent.More(1)).Append("gl.drawElements(gl.LINE_STRIP, currMesh.indexBufferNumItems, gl.UNSIGNED_SHORT, 0);\n")
                .Append(this.mIndent.Less(1, false)).Append("else\n")
                .Append(this.mIndent.More(1)).Append("gl.drawElements(gl.TRIANGLES, currMesh.indexBufferNumItems, gl.UNSIGNED_SHORT, 0);\n")
                .Append(this.mIndent.Less(1, true))
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("else\n")
                .Append(this.mIndent.More(1)).Append("gl.drawElements(gl.POINTS, currMesh.indexBufferNumItems, gl.UNSIGNED_SHORT, 0);\n\n")
                .Append(this.mIndent.Less(1, true));

            // The visible-normal mesh is drawn right after its owner, and only when
            // initMeshFromJson built it and set showNormalMesh.
            outstr.Append(this.mIndent.String).Append("if( currMesh.normalMesh && currMesh.showNormalMesh )\n")
                .Append(this.mIndent.More(1)).Append("renderMesh(currMesh.normalMesh);\n\n")
                .Append(this.mIndent.Less(1, true));

            // Children are drawn after their parent, depth-first through recursion.
            outstr.Append(this.mIndent.String).Append("if( currMesh.children.length > 0 )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("for( var childIdx = 0; childIdx < currMesh.children.length; ++childIdx )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("renderMesh(currMesh.children[childIdx]);\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.CloseBlock(1, '}'));

            outstr.Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Sets the viewport to the full drawing buffer and clears it; the depth bit is included
        /// only if EnableDepthTest was true at generation time. Matrices are refreshed once per
        /// frame, before the scene meshes are drawn.
        /// </summary>
        private void AddRenderFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function renderScene()\n")
                .Append(this.mIndent.OpenBlock(1, '{'));

            outstr.Append(this.mIndent.String).Append("gl.viewport(0, 0, gl.drawingBufferWidth, gl.drawingBufferHeight);\n")
                .Append(this.mIndent.String).Append("gl.clear(gl.COLOR_BUFFER_BIT").Append(this.mSettings.EnableDepthTest ? " | gl.DEPTH_BUFFER_BIT" : "").Append(");\n\n");

            outstr.Append(this.mIndent.String).Append("setupMatrices();\n\n");

            outstr.Append(this.mIndent.String).Append("for( var i = 0; i < Geometry.meshes.length; ++i )\n")
                .Append(this.mIndent.OpenBlock(1, '{'));

            outstr.Append(this.mIndent.String).Append("renderMesh(Geometry.meshes[i]);\n");

            outstr.Append(this.mIndent.CloseBlock(2, '}'));

            // Grid and axis replace View.modelMatrix with a plain scale, so they ignore the
            // controller's model transform; a gridScale of 2 doubles the grid in every direction.
            // This happens after the scene meshes are drawn, and setupMatrices rebuilds the model
            // matrix on the next frame.
            outstr.Append(this.mIndent.String).Append("if( Settings.showGrid )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("View.modelMatrix = mat4.create();\n")
                .Append(this.mIndent.String).Append("var scaleVec = vec3.fromValues(Settings.gridScale, Settings.gridScale, Settings.gridScale);\n")
                .Append(this.mIndent.String).Append("mat4.scale(View.modelMatrix, View.modelMatrix, scaleVec);\n")
                .Append(this.mIndent.String).Append("renderMesh(Geometry.grid);\n")
                .Append(this.mIndent.CloseBlock(2, '}'))

                .Append(this.mIndent.String).Append("if( Settings.showAxis )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("View.modelMatrix = mat4.create();\n")
                .Append(this.mIndent.String).Append("var scaleVec = vec3.fromValues(Settings.axisScale, Settings.axisScale, Settings.axisScale);\n")
                .Append(this.mIndent.String).Append("mat4.scale(View.modelMatrix, View.modelMatrix, scaleVec);\n")
                .Append(this.mIndent.String).Append("renderMesh(Geometry.axis);\n")
                .Append(this.mIndent.CloseBlock(1, '}'));

            outstr.Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Runs on every animation frame and always schedules the next one. It redraws, through
        /// onResize, only when resizeCanvas changed the canvas or needsRefresh is set, and it
        /// clears the flag before redrawing.
        /// </summary>
        private void AddCheckRefreshFunction(ref System.Text.StringBuilder outstr)
        {
            outstr.Append(this.mIndent.String).Append("function checkRefresh()\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("if( resizeCanvas() || View.needsRefresh )\n")
                .Append(this.mIndent.OpenBlock(1, '{'))
                .Append(this.mIndent.String).Append("View.needsRefresh = false;\n")
                .Append(this.mIndent.String).Append("onResize();\n")
                .Append(this.mIndent.CloseBlock(1, '}'))
                .Append(this.mIndent.String).Append("requestAnimationFrame(checkRefresh);\n")
                .Append(this.mIndent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// WriteRaw keeps the script text unescaped, so characters such as &lt; and &amp; reach the
        /// page as code. WriteFullEndElement forces a separate closing tag, because HTML does not
        /// treat a self-closed script element as closed.
        /// </summary>
        private void WriteToFile(ref System.Text.StringBuilder scriptString)
        {
            this.mWriter.WriteStartElement("script");
            this.mWriter.WriteAttributeString("type", "text/javascript");
            this.mWriter.WriteRaw(scriptString.ToString());
            this.mWriter.WriteFullEndElement();
        }

        /// <summary>
        /// The writer receives the shader elements first and then the script element.
        /// </summary>
        private XmlWriter mWriter;
        private WebGLShaderManager mShaderManager;
        /// <summary>
        /// Passed by ref to the shader manager and EnumAnalyzer, so any change they make to it
        /// carries into the functions emitted after them.
        /// </summary>
        private Indent mIndent;

        /// <summary>
        /// Read both to choose between generated variants and, for ids and variable names, as text
        /// inserted straight into the script.
        /// </summary>
        private Settings mSettings;
    }
}
