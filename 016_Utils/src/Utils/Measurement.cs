/*
 * A decimal length tagged with a unit and a DPI converts between millimetres, centimetres, inches
 * and pixels, and DPI matters only when pixels are involved. Every instance method goes through
 * the static Convert, reading or writing Value in ValueUnit; the defaults are inches at 96 DPI.
 */
using System;
using System.Text;

namespace Utils {
    public class Measurement {
        /// <summary>
        /// Convert has no case for pt or Unknown, so any conversion from or to them returns the
        /// value unchanged.
        /// </summary>
        public enum Unit {
            MM = 0, CM, Inch, Pixel
            , Unknown = -1
            ,
            /// <summary> typographic point, 1/72 inch </summary>
            pt = 4
        }
        public Measurement.Unit ValueUnit { get; set; } = Measurement.Unit.Inch;

        /// <summary> Dots Per Inch </summary>
        public decimal DPI { get; set; } = 96;

        public decimal Value { get; set; }

        public decimal ToMM() { return Measurement.Convert(this.DPI, this.ValueUnit, this.Value, Measurement.Unit.MM); }
        public decimal ToCM() { return Measurement.Convert(this.DPI, this.ValueUnit, this.Value, Measurement.Unit.CM); }
        public decimal ToInch() { return Measurement.Convert(this.DPI, this.ValueUnit, this.Value, Measurement.Unit.Inch); }
        public decimal ToPixel() { return Measurement.Convert(this.DPI, this.ValueUnit, this.Value, Measurement.Unit.Pixel); }
        /// <summary>
        /// Converts the argument, not Value, to pixels and rounds by adding 0.5 before truncating:
        /// 0.3 inch at 96 DPI is 28.8 + 0.5 = 29.3, giving 29.
        /// </summary>
        public int ToPixelInt(decimal val) { return (int)(Measurement.Convert(this.DPI, this.ValueUnit, val, Measurement.Unit.Pixel) + 0.5M); }

        /// <summary>
        /// Each From method converts the given length into the current ValueUnit and stores it,
        /// leaving ValueUnit unchanged.
        /// </summary>
        public void FromMM(decimal valueMM) { Value = Measurement.Convert(DPI, Unit.MM, valueMM, ValueUnit); }
        public void FromCM(decimal valueCM) { Value = Measurement.Convert(DPI, Unit.CM, valueCM, ValueUnit); }
        public void FromInch(decimal valueInch) { Value = Measurement.Convert(DPI, Unit.Inch, valueInch, ValueUnit); }
        public void FromPixel(decimal valuePixel) { Value = Measurement.Convert(DPI, Unit.Pixel, valuePixel, ValueUnit); }

        public void ConvertTo(Measurement.Unit unit) {
            // Value must be converted while ValueUnit still names the old unit; swapping these two
            // lines would convert from the new unit.
            Value = Measurement.Convert(this.DPI, this.ValueUnit, this.Value, unit);
            ValueUnit = unit;
        }

        /// <summary>
        /// Pixel targets multiply by dpi and pixel sources divide by it, so a zero dpi makes a
        /// pixel source throw DivideByZeroException; e.g. 210 mm is 210 / 25.4 = 8.2677 inch, and
        /// at 96 DPI about 793.7 pixels.
        /// </summary>
        public static decimal Convert(decimal dpi, Measurement.Unit from, decimal value, Measurement.Unit to) {
            switch (from) {
                case Measurement.Unit.MM:
                    switch (to) {
                        case Measurement.Unit.CM: return value / 10;
                        case Measurement.Unit.Inch: return value / 25.4M;
                        case Measurement.Unit.Pixel: return value / 25.4M * dpi;
                    }
                    break;
                case Measurement.Unit.CM:
                    switch (to) {
                        case Measurement.Unit.MM: return value * 10;
                        case Measurement.Unit.Inch: return value / 2.54M;
                        case Measurement.Unit.Pixel: return value / 2.54M * dpi;
                    }
                    break;
                case Measurement.Unit.Inch:
                    switch (to) {
                        case Measurement.Unit.MM: return value * 25.4M;
                        case Measurement.Unit.CM: return value * 2.54M;
                        case Measurement.Unit.Pixel: return value * dpi;
                    }
                    break;
                case Measurement.Unit.Pixel:
                    switch (to) {
                        case Measurement.Unit.MM: return value / dpi * 25.4M;
                        case Measurement.Unit.CM: return value / dpi * 2.54M;
                        case Measurement.Unit.Inch: return value / dpi;
                    }
                    break;
            }
            // Same-unit pairs land here and return the input.
            return value;
        }
    }
}
