/*
 * Owns the list of textures for an export and hands out each texture's list position as its index.
 * Textures come from page bitmaps, from pattern bitmaps, or from diffuse and normal map files in a
 * folder, with embedded fallback images when those files are missing. Indices are assigned in
 * order of addition and nothing is removed, so an index stays valid for the manager's lifetime.
 * Each texture is named texture_N after its index, both in the image files written here and in the
 * paths handed to other exporters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WebAlvetor.ABCpdf11.Exporters;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal sealed class TextureManager
    {
        #region Private Members
        /// <summary>
        /// Describes an embedded fallback image: its width, height, BPP value, image type and
        /// encoded data, all passed unchanged to the Texture constructor.
        /// </summary>
        struct TextureData
        {
            public TextureData(int _w, int _h, int _bpp, Texture.ImageType _type, string _filedata) : this()
            {
                Width = _w; Height = _h; BPP = _bpp; Type = _type; Filedata = _filedata;
            }

            public int Width { get; private set; }
            public int Height { get; private set; }
            public int BPP { get; private set; }
            public string Filedata { get; private set; }
            public Texture.ImageType Type { get; private set; }
        }

        private List<Texture> mTextures;
        /// <summary>
        /// These hold the index of the loaded diffuse map and normal map, or -1 while none is
        /// loaded. After a successful load, later calls to LoadDiffuseMap or LoadNormalMap return
        /// the same index instead of loading again.
        /// </summary>
        private int mLoadedDiffuseMapIndex, mLoadedNormalMapIndex;

        private string mDiffuseMapFilename = "diffuse_texture";
        private string mNormalMapFilename = "normal_texture";

        /// <summary>
        /// Entry 0 serves as the diffuse fallback and entry 1 as the normal map fallback.
        /// LoadFallbackTexture picks by position, so the order matters.
        /// </summary>
        private List<TextureData> mFallbackTextures = new List<TextureData>{ new TextureData(128, 128, 3, Texture.ImageType.PNG, "iVBORw0KGgoAAAANSUhEUgAAAIAAAACACAIAAABMXPacAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAGLSURBVHhe7dkxagNBEADBO/3/z6cFTWJYB4oKe7sSKZiLmoGBva9fPM8z/3667/0nzX98O/+a3yAFwAqAFQArAFYArADY/V/v678y3wZgBcAKgBUAKwBWAKwA2P44XU67x9V8G4AVACsAVgCsAFgBsAJgvQcMNd8GYAXACoAVACsAVgCsANj+OF1Ou8fVfBuAFQArAFYArABYAbACYL0HDDXfBmAFwAqAFQArAFYArADY/jhdTrvH1XwbgBUAKwBWAKwAWAGwAmC9Bww13wZgBcAKgBUAKwBWAKwA2P44XU67x9V8G4AVACsAVgCsAFgBsAJgvQcMNd8GYAXACoAVACsAVgCsANj+OF1Ou8fVfBuAFQArAFYArABYAbACYL0HDDXfBmAFwAqAFQArAFYArADY/jhdTrvH1XwbgBUAKwBWAKwAWAGwAmC9Bww13wZgBcAKgBUAKwBWAKwA2P44XU67x9V8G4AVACsAVgCsAFgBsAJgvQcMNd8GYAXACoAVACsAVgCsANR1vQEocYDouzBdvQAAAABJRU5ErkJggg=="), new TextureData(128, 128, 3, Texture.ImageType.PNG, "iVBORw0KGgoAAAANSUhEUgAAAIAAAACACAIAAABMXPacAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAEvSURBVHhe7dExAcAgEMDAp87BOF3wcEtuiYCss+/E+V6DNABrANYArAFYA7AGYA3AGoA1AGsA1gCsAVgDsAZgDcAagDUAawDWAKwBWAOwBmANwBqANQBrANYArAFYA7AGYA3AGoA1AGsA1gCsAVgDsAZgDcAagDUAawDWAKwBWAOwBmANwBqANQBrANYArAFYA7AGYA3AGoA1AGsA1gCsAVgDsAZgDcAagDUAawDWAKwBWAOwBmANwBqANQBrANYArAFYA7AGYA3AGoA1AGsA1gCsAVgDsAZgDcAagDUAawDWAKwBWAOwBmANwBqANQBrANYArAFYA7AGYA3AGoA1AGsA1gCsAVgDsAZgDcAagDUAawDWAKwBWAOwBmANwBqANQBrANYArAFYA7AGUDM/mUwDAo4c3DQAAAAASUVORK5CYII=")};
        #endregion

        #region Public Interface

        public TextureManager()
        {
            mTextures = new List<Texture>();
            mLoadedDiffuseMapIndex = mLoadedNormalMapIndex = -1;
        }

        //=======================================================================================
        public int CreateTexture(ImageBitmap inBitmap, GraphicsStack.Snapshot snapshot, XTransform pageTransform, bool padToNextPow2)
        {
            if (inBitmap == null)
            {
                throw new GraphicsException("TextureManager.CreateTexture() with invalid PdfBitmap");
            }

            // padToNextPow2 and the transforms go to Texture unchanged. The returned index is the
            // texture's position in the list.
            Texture newTexture = new Texture(inBitmap, snapshot, pageTransform, padToNextPow2);   
            return AddTexture(newTexture);
        }

        //=======================================================================================
        public int CreateTexture(PatternBitmap inBitmap, GraphicsStack.Snapshot snapshot, XTransform pageTransform, bool padToNextPow2)
        {
            if (inBitmap == null)
            {
                throw new GraphicsException("TextureManager.CreateTexture() with invalid PdfPatternBitmap");
            }

            Texture newTexture = new Texture(inBitmap, snapshot, pageTransform, padToNextPow2);   
            return AddTexture(newTexture);
        }


        //=======================================================================================
        public int LoadDiffuseMap(string textureFolder, bool useFallbackIfNotFound)
        {
            if (mLoadedDiffuseMapIndex == -1)
            {
                // If loading fails and no fallback is allowed, -1 is stored, and the next call
                // searches the folder again.
                mLoadedDiffuseMapIndex = LoadTextureFromFile(textureFolder, mDiffuseMapFilename, false, useFallbackIfNotFound);
            }
            return mLoadedDiffuseMapIndex;
        }

        //=======================================================================================
        public int LoadNormalMap(string textureFolder, bool useFallbackIfNotFound)
        {
            if (mLoadedNormalMapIndex == -1)
            {
                mLoadedNormalMapIndex = LoadTextureFromFile(textureFolder, mNormalMapFilename, true, useFallbackIfNotFound);
            }
            return mLoadedNormalMapIndex;
        }


        private int LoadTextureFromFile(string folder, string baseFilename, bool isNormalMap, bool useFallbackIfNotFound)
        {
            // Extensions are tried in this order and the first file that exists wins, so
            // diffuse_texture.jpg is taken over diffuse_texture.png in the same folder.
            List<string> allExts = new List<string>() { ".jpg", ".jpeg", ".png" };

            for (int i = 0; i < allExts.Count; i++ )
            {
                string filePath = Path.Combine(folder, baseFilename + allExts[i]);
                if (File.Exists(filePath))
                {
                    Texture fileTexture = new Texture(filePath);
                    {
                        return AddTexture(fileTexture);
                    }
                }
            }

            // failed loading texture - use fallback?
            if (useFallbackIfNotFound)
            {
                // isNormalMap matters only here: it chooses which embedded fallback is added when
                // no file was found.
                return LoadFallbackTexture(isNormalMap);
            }

            // -1 signals that nothing was added, so the stored map index stays unset.
            return -1;
        }

        private int LoadFallbackTexture(bool isNormalMap)
        {
            TextureData fallbackTexData = (isNormalMap) ? mFallbackTextures[1] : mFallbackTextures[0];
            // A new Texture is built from the embedded data on every call, so each fallback load
            // adds a new entry.
            Texture fallbackTexture = new Texture(fallbackTexData.Filedata, fallbackTexData.Width,
                fallbackTexData.Height, fallbackTexData.BPP, fallbackTexData.Type);

            return AddTexture(fallbackTexture);
        }


        //=======================================================================================
        private int AddTexture(Texture texture)
        {
            if (texture == null)        
            {
                throw new GraphicsException("TextureManager.AddTexture() - with invalid input texture");
            }

            // The new index is the count before adding, so the first texture gets 0 and every
            // index matches its list position.
            int newIndex = mTextures.Count;
            mTextures.Add(texture);

            return newIndex;
        }

        //=======================================================================================
        public Texture GetTexture(int index)
        {
            // Indices outside 0..NumTextures-1, including -1 from a failed map load, throw a
            // GraphicsException instead of returning null.
            if (index >= 0 && index < mTextures.Count)
            {
                return mTextures[index];
            }
            throw new GraphicsException("TextureManager.GetTexture() with invalid texture index");
        }
        //=======================================================================================
        public Texture this[int index]
        {
            get { return GetTexture(index); }
        }

        //=======================================================================================
        public int NumTextures
        {
            get { return mTextures.Count; }
        }

        //=======================================================================================
        public string GetTextureFilename(int textureIndex, Texture.ImageType imgType)
        {
            // Any type other than PNG gets a .jpg extension, so index 3 with PNG gives
            // texture_3.png.
            string filename = "texture_" + textureIndex + ((imgType == Texture.ImageType.PNG) ? ".png" : ".jpg");
            return filename;
        }

        //=======================================================================================
        public string GetAbsoluteTexturePath(string texFolder, int textureIndex, Texture.ImageType imgType)
        {
            // The folder and file name are joined with a backslash, so folder out with index 3 and
            // PNG gives out\texture_3.png.
            return (texFolder + "\\" + GetTextureFilename(textureIndex, imgType));
        }

        //=======================================================================================
        public void WriteTexturesAsImageFiles(string targetFolder, Texture.ImageType imgType = Texture.ImageType.PNG)
        {
            for (int i = 0; i < mTextures.Count; i++)
            {
                // This builds the same name as GetTextureFilename, so the files written here match
                // the paths GetAbsoluteTexturePath returns for the same folder and type. The two
                // must change together.
                string filepath = targetFolder + "\\texture_" + i + ((imgType == Texture.ImageType.PNG) ? ".png" : ".jpg");
                mTextures[i].SaveAsImageFile(filepath, imgType);    
            }
        }
        #endregion
    }
}
