namespace Const {
    /// <summary>
    /// Pixel layout: samples per pixel in bits 8..15, bits per sample in bits 0..7 (see Graphics).
    /// </summary>
    public enum PixelType : uint {
        BW1 = 0x0101,
        Gray8 = 0x0108,
        Gray16 = 0x0110,
        RGB24 = 0x0308,
        RGB48 = 0x0310,
        ARGB32 = 0x0408
    }
}
