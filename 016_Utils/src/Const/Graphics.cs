/*
 * Extension methods read a PixelType value as a packed number whose low byte is bits per sample
 * and whose next byte is samples per pixel; ARGB packs four bytes into one uint.
 */
namespace Const {
    public static class Graphics {
        public const int DefaultJpegQuality = 85;

        public static uint SamplesPerPixel(this PixelType pt) { return ((uint)pt >> 8 & 0xFF); }
        public static uint BitsPerSample(this PixelType pt) { return ((uint)pt & 0xFF); }
        public static uint BitsPerPixel(this PixelType pt) { return BitsPerSample(pt) * SamplesPerPixel(pt); }
        /// <summary>
        /// The shift truncates, so 12 bits per pixel give 1 byte.
        /// </summary>
        public static uint BytesPerPixel(this PixelType pt) { return BitsPerPixel(pt) >> 3; }

        public static uint ARGB(byte a, byte r, byte g, byte b) { return (uint)a << 24 | (uint)r << 16 | (uint)g << 8 | b; }
    }
}
