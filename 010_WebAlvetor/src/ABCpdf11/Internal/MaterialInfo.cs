/*
 * Holds a material's alpha, shininess and specular color as three settable properties, filled
 * either from separate values or by copying all three from another MaterialInfo.
 */
namespace WebAlvetor.ABCpdf11.Internal {
    internal struct MaterialInfo {
        public MaterialInfo(double alpha, double shininess, VertexColor specular) {
            Alpha = alpha;
            Shininess = shininess;
            SpecularColor = specular;
        }

        public MaterialInfo(MaterialInfo other) {
            Alpha = other.Alpha;
            Shininess = other.Shininess;
            SpecularColor = other.SpecularColor;
        }

        public double Alpha { get; set; }
        public double Shininess { get; set; }
        public VertexColor SpecularColor { get; set; }
    }
}
