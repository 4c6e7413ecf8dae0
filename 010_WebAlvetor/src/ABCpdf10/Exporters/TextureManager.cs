/*
 * Owns the textures built from PDF bitmaps or pattern bitmaps, and hands out their list positions
 * as indices. Textures are only appended, so an index returned by CreateTexture stays valid. That
 * index is the N in the texture_N names used by the exporters and in the image files written here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WebAlvetor.ABCpdf10.Exporters
{
	//
	// TextureManager (internal)
	//
	internal sealed class TextureManager : IDisposable
	{
		public TextureManager()
		{
			mTextures = new List<Texture>();
		}

		public void Dispose()
		{
			if (mTextures != null)
			{
				mTextures = null;
			}
		}

		//
		// Texture Creation from bitmap
		//
		public int CreateTexture(PdfBitmap inBitmap, bool padToNextPow2)
		{
			if (inBitmap == null) throw new GraphicsException("TextureManager.CreateTexture() with invalid PdfBitmap");

			Texture texture = new Texture(inBitmap, padToNextPow2);
			int retIDX = mTextures.Count;
			mTextures.Add(texture);
			return retIDX;
		}
		public int CreateTexture(PdfPatternBitmap inBitmap, bool padToNextPow2)
		{
			if (inBitmap == null) throw new GraphicsException("TextureManager.CreateTexture() with invalid PdfPatternBitmap");

			Texture texture = new Texture(inBitmap, padToNextPow2);
			int retIDX = mTextures.Count;
			mTextures.Add(texture);
			return retIDX;
		}

		//
		// Texture access
		//
		public Texture GetTexture(int index)
		{
			// Out-of-range indices, negatives included, throw instead of returning null; the
			// indexer goes through this check too.
			if (index >= 0 && index < mTextures.Count) return mTextures[index];
			throw new GraphicsException("TextureManager.GetTexture() with invalid texture index");
		}
		public Texture this[int index] { get { return GetTexture(index); } }

		public int NumTextures { get { return mTextures.Count; } }

		public void WriteTexturesAsImageFiles(string targetFolder, Texture.EImageType imgType = Texture.EImageType.PNG)
		{
			for (int i = 0; i < mTextures.Count; ++i)
			{
				// Files are named texture_N, with .png for PNG and .jpg for any other type, joined
				// to targetFolder with a backslash.
				string path = targetFolder + "\\texture_" + i + (imgType == Texture.EImageType.PNG ? ".png" : ".jpg");
				mTextures[i].SaveAsImageFile(path, imgType);
			}
		}

		// work
		List<Texture> mTextures;
	}

} // namespace
