/*
 * Keeps embedded images keyed by a hash string so that an image already built can be reused
 * instead of created again. The cache owns the images and disposes all of them when it is cleared.
 */
using System.Windows.Media.Imaging;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf11.Internal
{
    internal sealed class ImageCache
    {
        public delegate IEmbeddedImage CreateMethod(BitmapSource inBitmap, string inHash, Style inStyle, XTransform inMatrix, bool isTransparent);

        public IEmbeddedImage Get(string inHash)
        {
            IEmbeddedImage image;
            // TryGetValue leaves image null when the hash is unknown, so a miss returns null
            // instead of throwing.
            mImageCache.TryGetValue(inHash, out image);
            return image;
        }

        public void Add(string inHash, IEmbeddedImage inImage)
        {
            // Dictionary.Add throws an ArgumentException if the same hash is added twice.
            mImageCache.Add(inHash, inImage);
        }

        public void Clear()
        {
            foreach (IEmbeddedImage image in mImageCache.Values)
                image.Dispose();
            mImageCache.Clear();
        }

        private Dictionary<string, IEmbeddedImage> mImageCache = new Dictionary<string, IEmbeddedImage>();
    }
}
