/*
 * Emits reusable GLSL pieces for lit triangle shaders: a light-source struct, a material struct, a
 * 3x3 transpose helper and a Blinn lighting function. Each helper appends text to the caller's
 * StringBuilder and uses the shared Indent for layout, so a subclass calls them in the order the
 * text must appear in its shader. The lighting function reaches the struct fields through the
 * uniform-name constants. It also uses variables such as faceNormal, lightDirCamSpace,
 * fragPosCamSpace and accumulatedLight that it never declares, so the caller must emit their
 * declarations ahead of it.
 */
using System.Text;
namespace WebAlvetor.ABCpdf11.Internal.WebGL
{
    /// <summary>
    /// Adds only text-emitting helpers and overrides no shader-producing method itself, so concrete
    /// subclasses write both stages and decide where each helper's output lands.
    /// </summary>
    internal abstract class TriangleSetShader_WithLight : ShaderBase
    {
        protected TriangleSetShader_WithLight(ShaderType type, MeshAttributes meshAttr, MeshUniforms meshUniforms, ShaderCreationFlags flags)
            : base(type, meshAttr, meshUniforms, flags)
        { }

        /// <summary>
        /// The ivec3 flags field is read by AddLightOutput: component 1 switches the ambient term
        /// on and component 2 the specular term, each only when it equals exactly 1.
        /// </summary>
        protected void WriteLightSourceStruct(ref StringBuilder outstr, ref Indent indent)
        {
            outstr.Append(indent.String).Append("struct LightSource").Append(indent.LineDelimiter)
                .Append(indent.OpenBlock(1, '{'))
                .Append(indent.String).Append("ivec3 flags;").Append(indent.LineDelimiter)
                .Append(indent.String).Append("vec3 position;").Append(indent.LineDelimiter)
                .Append(indent.String).Append("vec3 ambient;").Append(indent.LineDelimiter)
                .Append(indent.String).Append("vec3 diffuse;").Append(indent.LineDelimiter)
                .Append(indent.String).Append("vec3 specular;").Append(indent.LineDelimiter)
                .Append(indent.CloseBlock(0, '}')).Append(";").Append(indent.LineDelimiter).Append(indent.LineDelimiter);
        }

        /// <summary>
        /// AddLightOutput reads only shininess from this struct. A value of zero or below turns
        /// specular off, and any positive value becomes the pow exponent.
        /// </summary>
        protected void WriteMaterialStruct(ref StringBuilder outstr, ref Indent indent)
        {
            outstr.Append(indent.String).Append("struct Material").Append(indent.LineDelimiter)
                .Append(indent.OpenBlock(1, '{'))
                .Append(indent.String).Append("vec3 specular;").Append(indent.LineDelimiter)
                .Append(indent.String).Append("float opacity;").Append(indent.LineDelimiter)
                .Append(indent.String).Append("float shininess;").Append(indent.LineDelimiter)
                .Append(indent.String).Append("int doublesided;").Append(indent.LineDelimiter)
                .Append(indent.CloseBlock(0, '}')).Append(";").Append(indent.LineDelimiter).Append(indent.LineDelimiter);
        }

        /// <summary>
        /// GLSL ES 1.00 has no built-in transpose, so one is emitted here. mat3 constructors take
        /// columns, so each vec3 gathers one row of the input. For example, columns (1,2,3),
        /// (4,5,6), (7,8,9) come back as columns (1,4,7), (2,5,8), (3,6,9).
        /// </summary>
        protected void WriteTransposeFunction(ref StringBuilder outstr, ref Indent indent)
        {
            outstr.Append(indent.String).Append("mat3 transpose(in mat3 inMatrix)").Append(indent.LineDelimiter)
                .Append(indent.OpenBlock(1, '{'))
                .Append(indent.String).Append("return mat3( " + "vec3(inMatrix[0][0], inMatrix[1][0], inMatrix[2][0]),").Append(indent.LineDelimiter)
                .Append(indent.More(3)).Append(" vec3(inMatrix[0][1], inMatrix[1][1], inMatrix[2][1]),").Append(indent.LineDelimiter)
                .Append(indent.String).Append(" vec3(inMatrix[0][2], inMatrix[1][2], inMatrix[2][2])" + " );").Append(indent.LineDelimiter)
                .Append(indent.Less(3, true))
                .Append(indent.CloseBlock(2, '}'));
        }

        /// <summary>
        /// Emits AddLightOutput, which sums ambient, diffuse and Blinn specular for the single
        /// light instance into accumulatedLight and returns nothing. faceNormal and
        /// lightDirCamSpace should be unit length for the dot products to be cosines.
        /// </summary>
        protected void WriteBlinnLightingFunction(ref StringBuilder outstr, ref Indent indent)
        {
            // Diffuse is the light's diffuse colour times max(0, dot(normal, light direction)),
            // with attenuation fixed at 1.0. For unit vectors 60 degrees apart lightDot is 0.5,
            // and for a light behind the face it is 0. Specular uses the normalized half vector of
            // light and viewer directions. It is clamped, then forced to 0 when lightDot is 0 so
            // unlit faces get no highlight, then raised to shininess: 0.9 with shininess 2 gives
            // 0.81. Ambient is tinted inside its branch; diffuse and specular are tinted by the
            // current colours only in the final sum.
            outstr.Append(indent.String).Append("void AddLightOutput()").Append(indent.LineDelimiter)
                .Append(indent.OpenBlock(1, '{'))

                .Append(indent.String).Append("// ambient light").Append(indent.LineDelimiter)
                .Append(indent.String).Append("vec3 ambientTerm = vec3(0.0);").Append(indent.LineDelimiter)
                .Append(indent.String).Append("if( ").Append(JS_UNIFORM_LIGHT_INSTANCE).Append(".").Append(JS_UNIFORM_LIGHT_FLAGS).Append("[1] == 1 )").Append(indent.LineDelimiter)
                .Append(indent.More(1)).Append("ambientTerm += vec3(currAmbientColor) * ")
                .Append(JS_UNIFORM_LIGHT_INSTANCE).Append(".").Append(JS_UNIFORM_LIGHT_AMBIENT).Append(";")
                .Append(indent.Less(1, true)).Append(indent.LineDelimiter).Append(indent.LineDelimiter)

                .Append(indent.String).Append("// diffuse reflection").Append(indent.LineDelimiter)
                .Append(indent.String).Append("float attenuation = 1.0;").Append(indent.LineDelimiter)
                .Append(indent.String).Append("float lightDot = max( 0.0, dot(faceNormal, lightDirCamSpace) );").Append(indent.LineDelimiter)
                .Append(indent.String).Append("vec3 diffuseTerm = ").Append(JS_UNIFORM_LIGHT_INSTANCE).Append(".").Append(JS_UNIFORM_LIGHT_DIFFUSE).Append(" * lightDot * attenuation;").Append(indent.LineDelimiter).Append(indent.LineDelimiter)

                .Append(indent.String).Append("// specular reflection - blinn").Append(indent.LineDelimiter)
                .Append(indent.String).Append("vec3 specularTerm = vec3(0.0);").Append(indent.LineDelimiter)
                .Append(indent.String).Append("if( ").Append(JS_UNIFORM_MATERIAL_INSTANCE).Append(".").Append(JS_UNIFORM_MATERIAL_SHININESS).Append(" > 0.0 && ").Append(JS_UNIFORM_LIGHT_INSTANCE).Append(".").Append(JS_UNIFORM_LIGHT_FLAGS).Append("[2] == 1 )").Append(indent.LineDelimiter).Append(indent.OpenBlock(1, '{'))
                .Append(indent.String).Append("vec3 surfToViewerCamSpace = normalize(-fragPosCamSpace);").Append(indent.LineDelimiter)
                .Append(indent.String).Append("vec3 halfAngle = normalize(lightDirCamSpace + surfToViewerCamSpace);").Append(indent.LineDelimiter)
                .Append(indent.String).Append("float blinnSpecularFactor = dot(faceNormal, halfAngle);").Append(indent.LineDelimiter)
                .Append(indent.String).Append("blinnSpecularFactor = clamp(blinnSpecularFactor, 0.0, 1.0);").Append(indent.LineDelimiter)
                .Append(indent.String).Append("blinnSpecularFactor = lightDot != 0.0 ? blinnSpecularFactor : 0.0;").Append(indent.LineDelimiter)
                .Append(indent.String).Append("blinnSpecularFactor = pow(blinnSpecularFactor, ").Append(JS_UNIFORM_MATERIAL_INSTANCE).Append(".").Append(JS_UNIFORM_MATERIAL_SHININESS).Append(");").Append(indent.LineDelimiter)
                .Append(indent.String).Append("specularTerm += vec3(")
                .Append(JS_UNIFORM_LIGHT_INSTANCE).Append(".").Append("specular")
                .Append(" * blinnSpecularFactor);").Append(indent.LineDelimiter)
                .Append(indent.CloseBlock(2, '}'))

                .Append(indent.String).Append("accumulatedLight = ambientTerm + (diffuseTerm * vec3(currDiffuseColor)) + (specularTerm * vec3(currSpecularColor));").Append(indent.LineDelimiter)

                .Append(indent.CloseBlock(2, '}'));
        }
    }
}
