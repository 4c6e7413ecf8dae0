using System;
using System.Globalization;
using Utils;

namespace TaskProcessor.Communicator {
    /// <summary>
    /// Task options as hosts hand them to the task launcher, read from ini sections. Entry names
    /// are those of the fields (first letter upper case), after an optional prefix. Colours are
    /// "#RRGGBB", "#AARRGGBB" or a number 0xAARRGGBB; units are Measurement.Unit names.
    /// </summary>
    public enum Tp_EFitMode {
        eKeepProportions,
        eDontKeepProportions
    }

    public enum ScaleType {
        eNearestNeighbor,
        eBilinear,
        eBicubic,
        eBicubicPremultiplied
    }

    public class Tp_Scale {
        public string pageRange = "all";
        public double width;
        public double height;
        public Measurement.Unit units = Measurement.Unit.MM;
        public Tp_EFitMode fitMode = Tp_EFitMode.eKeepProportions;
        public ScaleType scaleType = ScaleType.eBicubic;
    }

    public class Tp_Font {
        public string family = "Arial";
        public decimal size = 12;
        public Measurement.Unit sizeUnit = Measurement.Unit.pt;
        public uint color = 0xFF000000;
        public bool italic;
        public bool IsBold;
        public bool underline;
    }

    public class Tp_TextWatermark {
        public bool enabled;
        public string template = "";
        public Tp_Font font = new Tp_Font();
        public uint backgroundColor;
        public int rotationAngle;
        /// <summary> 0 left, 1 centre, 2 right </summary>
        public int horPos;
        /// <summary> 0 top, 1 centre, 2 bottom </summary>
        public int verPos;
        public decimal horOffset;
        public decimal verOffset;
        public bool ignoreHardMarginsOnPage;
        public string pageRange = "all";
        public Measurement.Unit units = Measurement.Unit.MM;
        public string url = "";

        public static Tp_TextWatermark FromIni(IniFile ini, string section, string prefix) {
            var wm = new Tp_TextWatermark();
            wm.enabled = ini.GetBool(section, prefix + "Enabled", false);
            wm.template = ini.GetString(section, prefix + "Template", wm.template);
            wm.font.family = ini.GetString(section, prefix + "FontFamily", wm.font.family);
            wm.font.size = ini.GetFloat(section, prefix + "FontSize", wm.font.size);
            wm.font.sizeUnit = ini.GetEnum(section, prefix + "FontSizeUnit", wm.font.sizeUnit);
            wm.font.color = Tp_Color.FromIni(ini, section, prefix + "FontColor", wm.font.color);
            wm.font.italic = ini.GetBool(section, prefix + "Italic", false);
            wm.font.IsBold = ini.GetBool(section, prefix + "Bold", false);
            wm.font.underline = ini.GetBool(section, prefix + "Underline", false);
            wm.backgroundColor = Tp_Color.FromIni(ini, section, prefix + "BackgroundColor", wm.backgroundColor);
            wm.rotationAngle = ini.GetInt(section, prefix + "RotationAngle", 0);
            wm.horPos = ini.GetInt(section, prefix + "HorPos", 0);
            wm.verPos = ini.GetInt(section, prefix + "VerPos", 0);
            wm.horOffset = ini.GetFloat(section, prefix + "HorOffset", 0);
            wm.verOffset = ini.GetFloat(section, prefix + "VerOffset", 0);
            wm.ignoreHardMarginsOnPage = ini.GetBool(section, prefix + "IgnoreHardMarginsOnPage", false);
            wm.pageRange = ini.GetString(section, prefix + "PageRange", wm.pageRange);
            wm.units = ini.GetEnum(section, prefix + "Units", wm.units);
            wm.url = ini.GetString(section, prefix + "Url", wm.url);
            return wm;
        }
    }

    public class Tp_ImageWatermark {
        public string pageRange = "all";
        public string imagePath = "";
        public int horPos;
        public int verPos;
        public decimal horOffset;
        public decimal verOffset;
        public Measurement.Unit units = Measurement.Unit.MM;
        public int rotationAngle;
        public decimal imageSizePercent = 100;
        public string url = "";
    }

    public class Tp_PagesCollage {
        public bool enabled;
        public int horPagesOnTheSheet = 1;
        public int verPagesOnTheSheet = 1;
        public decimal horSpace;
        public decimal verSpace;
        public bool drawFrameRect;
        public uint frameRectColor = 0xFF000000;
        /// <summary> read from the same section, entry names prefixed "TextWatermark" </summary>
        public Tp_TextWatermark printTextWatermark = new Tp_TextWatermark();

        public static Tp_PagesCollage FromIni(IniFile ini, string section, string prefix) {
            var pc = new Tp_PagesCollage();
            pc.enabled = ini.GetBool(section, prefix + "Enabled", false);
            pc.horPagesOnTheSheet = ini.GetInt(section, prefix + "HorPagesOnTheSheet", 1);
            pc.verPagesOnTheSheet = ini.GetInt(section, prefix + "VerPagesOnTheSheet", 1);
            pc.horSpace = ini.GetFloat(section, prefix + "HorSpace", 0);
            pc.verSpace = ini.GetFloat(section, prefix + "VerSpace", 0);
            pc.drawFrameRect = ini.GetBool(section, prefix + "DrawFrameRect", false);
            pc.frameRectColor = Tp_Color.FromIni(ini, section, prefix + "FrameRectColor", pc.frameRectColor);
            pc.printTextWatermark = Tp_TextWatermark.FromIni(ini, section, prefix + "TextWatermark");
            return pc;
        }
    }

    static class Tp_Color {
        /// <summary>
        /// "#RRGGBB" is taken as opaque; text that does not read gives defaultValue.
        /// </summary>
        public static uint FromIni(IniFile ini, string section, string name, uint defaultValue) {
            string s = ini.GetString(section, name, null);
            uint value;
            if (s.IsNullOrEmpty())
                return defaultValue;
            if (s.StartsWith("#")) {
                if (!uint.TryParse(s.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                    return defaultValue;
                return s.Length == 7 ? 0xFF000000 | value : value;
            }
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return uint.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
            return uint.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}
