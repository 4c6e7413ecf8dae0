/*
 * Describes surface materials for 3D output and keeps a list of them with duplicates removed. Each
 * Material is either a flat colour or a diffuse texture index, plus alpha, shininess, a normal map
 * index and a specular colour. Each also gets a Name that encodes those values. MaterialManager
 * uses that Name as the identity key: adding a material whose Name already exists returns the
 * stored index instead of adding a second entry.
 */
using System;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal class Material
    {
        public Material(VertexColor matColor, int normalMapIdx, MaterialInfo matInfo, bool doublesided)
        {
            Color           = matColor;
            // -1 makes GenerateMaterialName take the colour branch.
            DiffuseTextureIndex = -1; //no texture
            NormalMapIndex  = normalMapIdx;
            // Every property must be set before GenerateMaterialName runs, because it reads them
            // all to build the name.
            Alpha           = ClampAlpha(matInfo.Alpha);
            Shininess       = matInfo.Shininess;
            Doublesided     = doublesided;
            SpecularColor   = new VertexColor(matInfo.SpecularColor);
            Name            = GenerateMaterialName();
        }

        /// <summary>
        /// Color stays null so the name takes the texture branch. A negative texture index leaves
        /// neither branch valid, and construction throws GraphicsException.
        /// </summary>
        public Material(int diffuseTextIndex, int normalMapIdx, MaterialInfo matInfo, bool doublesided)
        {
            Color               = null;
            DiffuseTextureIndex = diffuseTextIndex;
            NormalMapIndex      = normalMapIdx;
            Alpha               = ClampAlpha(matInfo.Alpha);
            Shininess           = matInfo.Shininess;
            Doublesided         = doublesided;
            SpecularColor       = new VertexColor(matInfo.SpecularColor);
            Name                = GenerateMaterialName();
        }

        /// <summary>
        /// Any alpha outside (0, 1] becomes fully opaque. For example, 0, -0.2 and 1.5 all give
        /// 1.0, while 0.4 is kept.
        /// </summary>
        double ClampAlpha(double inAlpha)
        {
            if (inAlpha <= 0.0 || inAlpha > 1.0) { return 1.0; }
            return inAlpha;
        }

        /// <summary>
        /// Colour channels are multiplied by 255 and truncated to a byte, so values less than one
        /// step apart produce the same name. Example: colour (1, 0.5, 0), alpha 0.5, no normal map,
        /// shininess 1000 and specular 0.8 grey give MCFF7F00, A7F, Nx, S1000.0 and SpCCCCCC joined
        /// in that order.
        /// </summary>
        string GenerateMaterialName()
        {
            string tempName = "M";
            if (Color != null) //color material
            {
                byte red        = (byte)(Color.R * 255);
                byte green      = (byte)(Color.G * 255);
                byte blue       = (byte)(Color.B * 255);
                tempName += ("C" + red.ToString("X2") + green.ToString("X2") + blue.ToString("X2"));
            }
            else if (DiffuseTextureIndex >= 0) //texture material
                tempName += ("T" + DiffuseTextureIndex.ToString());
            else
                throw new GraphicsException("Material invalid, needs either color or diffuse texture set!");

            byte alpha      = (byte)(Alpha * 255);
            tempName += ("A" + alpha.ToString("X2"));
            tempName += ("N" + (NormalMapIndex >= 0 ? NormalMapIndex.ToString() : "x")); //if any normal texture use it else 'x' as flag for material without normal texture
            tempName += ("S" + Shininess.ToString("0.0"));
            byte specRed    = (byte)(SpecularColor.R * 255);
            byte specGreen  = (byte)(SpecularColor.G * 255);
            byte specBlue   = (byte)(SpecularColor.B * 255);
            tempName += ("Sp" + specRed.ToString("X2") + specGreen.ToString("X2") + specBlue.ToString("X2"));
            return tempName;
        }

        


        public string Name { get; private set; }
        public VertexColor Color { get; private set; }
        public int DiffuseTextureIndex { get; private set; }
        public int NormalMapIndex { get; private set; }
        public double Alpha { get; private set; }
        public double Shininess { get; private set; }
        /// <summary>
        /// Doublesided is not encoded in Name. Two requests that differ only in this flag get the
        /// same name and therefore share one stored entry.
        /// </summary>
        public bool Doublesided { get; private set; }
        public VertexColor SpecularColor { get; private set; }
    }



    internal sealed class MaterialManager
    {
        private System.Collections.Generic.List<Material> mMaterials = null;
        private MaterialInfo                               mTestMaterial = default(MaterialInfo);


        public MaterialManager() 
        {
            mMaterials = new System.Collections.Generic.List<Material>();
            mTestMaterial = new MaterialInfo(1.0, 1000.0, new VertexColor(0.8, 0.8, 0.8, 1.0)); 
        }


        /// <summary>
        /// Returns a new MaterialInfo built from the fixed template, so callers get a separate
        /// object rather than the template instance.
        /// </summary>
        public MaterialInfo GetMaterialInfo() {  return new MaterialInfo(mTestMaterial); }
        
        /// <summary>
        /// The candidate is built first only to compute its name. On a name match it is discarded
        /// and the existing index is returned; otherwise its index is the count before the add.
        /// Lookup is a linear scan over all materials.
        /// </summary>
        public int AddColorMaterial(VertexColor color, int normalMapIdx, MaterialInfo matInfo, bool doublesided)
        {
            Material nMaterial = new Material(color, normalMapIdx, matInfo, doublesided);
            int storedIdx = GetMaterialIndex(nMaterial.Name);
            if (storedIdx != -1)
                return storedIdx;
            int newIdx = mMaterials.Count;
            mMaterials.Add(nMaterial);
            return newIdx;
        }

        public int AddTextureMaterial(int textureIndex, int normalMapIdx, MaterialInfo matInfo, bool doublesided)
        {
            Material nMaterial = new Material(textureIndex, normalMapIdx, matInfo, doublesided);
            int storedIdx = GetMaterialIndex(nMaterial.Name);
            if (storedIdx != -1)
                return storedIdx;
            int newIdx = mMaterials.Count;
            mMaterials.Add(nMaterial);
            return newIdx;
        }

        /// <summary>
        /// Out-of-range indexes, including -1 from a failed lookup, return null instead of
        /// throwing.
        /// </summary>
        public Material GetMaterialByIndex(int index)
        {
            if (index < 0 || index >= mMaterials.Count) { return null; }
            return mMaterials[index];
        }

        public int GetMaterialIndex(string name)
        {
            for (int i = 0; i < mMaterials.Count; ++i)
            {
                if (mMaterials[i].Name == name)
                    return i;
            }
            return -1;
        }

        public bool HasMaterial(string name)
        {
            foreach (var material in mMaterials)
            {
                if (material.Name == name) { return true; }
            }
            return false;
        }

        public int NumMaterials { get { return mMaterials.Count; } }
    }
}
