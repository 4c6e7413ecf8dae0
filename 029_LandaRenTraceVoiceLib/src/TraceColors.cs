/*
 * A shared read-only palette of System.Drawing colors. It holds a five-step blue ramp, two greens,
 * two dark grays named black, pale blue, green and gray tints, white and four numbered grays. Each
 * is built with Color.FromArgb(r, g, b), so every alpha is 255.
 */
using System.Drawing;

namespace LandaRen.TraceVoice.Lib
{
    public static class TraceColors
    {
        /// <summary>
        /// Ordered from darkest to lightest: each step raises all three components, from 26,145,178
        /// up to 187,234,247.
        /// </summary>
        public static readonly Color MedicalBlueDarkest = Color.FromArgb(26, 145, 178);
        public static readonly Color MedicalBlueDarker = Color.FromArgb(58, 170, 202);
        public static readonly Color MedicalBlue = Color.FromArgb(92, 190, 220);
        public static readonly Color MedicalBlueLighter = Color.FromArgb(134, 213, 235);
        public static readonly Color MedicalBlueLightest = Color.FromArgb(187, 234, 247);

        public static readonly Color MedicalGreenLight = Color.FromArgb(145, 199, 61);
        public static readonly Color MedicalGreenDark = Color.FromArgb(56, 180, 73);

        public static readonly Color MedicalBlack = Color.FromArgb(76, 76, 78);
        public static readonly Color MedicalBlackLighter = Color.FromArgb(107, 107, 110);

        public static readonly Color MedicalPaleBlue = Color.FromArgb(168, 221, 233);
        public static readonly Color MedicalPaleGreen = Color.FromArgb(223, 232, 154);

        public static readonly Color MedicalPaleGray = Color.FromArgb(147, 149, 151);

        public static readonly Color White = Color.FromArgb(255, 255, 255);

        /// <summary>
        /// The numbering does not follow brightness: Gray2 (248) is the lightest and Gray4 (127)
        /// the darkest.
        /// </summary>
        public static readonly Color Gray1 = Color.FromArgb(191, 191, 191);
        public static readonly Color Gray2 = Color.FromArgb(248, 248, 248);
        public static readonly Color Gray3 = Color.FromArgb(238, 238, 238);
        public static readonly Color Gray4 = Color.FromArgb(127, 127, 127);
    }
}
