/*
 * Standard paper sizes live in one static table of PD records (format, display name, portrait
 * width and height in inches), searched by format, by name or by measured size. ParseString and
 * MakeString turn a paper into text and back: either a table name, or the Custom prefix followed
 * by WxH, and PD.FromIni reads such text through an IniFile. Size matching first converts to
 * inches, takes a tolerance from the longer side with GetToleranceInch, and accepts either
 * orientation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils {
    public class Paper {
        /// <summary>
        /// Order matters because every lookup returns the first matching row. Letter and ANSI-A
        /// share ANSI_A, Tabloid and ANSI-B share ANSI_B, and Note has Letter's size, so format and
        /// size lookups for these resolve to the Letter or Tabloid row; lookup by name still finds
        /// each row.
        /// </summary>
        static readonly PD[] pd = {
            new PD(Format.A0, "A0", new Decimal(33.11), new Decimal(46.81)),
            new PD(Format.A1, "A1", new Decimal(23.39), new Decimal(33.11)),
            new PD(Format.A2, "A2", new Decimal(16.54), new Decimal(23.39)),
            new PD(Format.A3, "A3", new Decimal(11.69), new Decimal(16.54)),
            new PD(Format.A4, "A4", new Decimal(8.27), new Decimal(11.69)),
            new PD(Format.A5, "A5", new Decimal(5.83), new Decimal(8.27)),
            new PD(Format.A6, "A6", new Decimal(4.13), new Decimal(5.83)),
            new PD(Format.A7, "A7", new Decimal(2.91), new Decimal(4.13)),
            new PD(Format.A8, "A8", new Decimal(2.05), new Decimal(2.91)),
            new PD(Format.A9, "A9", new Decimal(1.46), new Decimal(2.05)),
            new PD(Format.A10, "A10", new Decimal(1.02), new Decimal(1.46)),

            new PD(Format.B0, "B0", new Decimal(39.4), new Decimal(55.7)),
            new PD(Format.B1, "B1", new Decimal(27.8), new Decimal(39.4)),
            new PD(Format.B2, "B2", new Decimal(19.7), new Decimal(27.8)),
            new PD(Format.B3, "B3", new Decimal(13.9), new Decimal(19.7)),
            new PD(Format.B4, "B4", new Decimal(9.8), new Decimal(13.9)),
            new PD(Format.B5, "B5", new Decimal(6.9), new Decimal(9.8)),
            new PD(Format.B6, "B6", new Decimal(4.9), new Decimal(6.9)),
            new PD(Format.B7, "B7", new Decimal(3.5), new Decimal(4.9)),
            new PD(Format.B8, "B8", new Decimal(2.4), new Decimal(3.5)),
            new PD(Format.B9, "B9", new Decimal(1.7), new Decimal(2.4)),
            new PD(Format.B10, "B10", new Decimal(1.2), new Decimal(1.7)),

            new PD(Format.ANSI_A, "Letter", new Decimal(8.5), new Decimal(11.0)),
            new PD(Format.ANSI_B, "Tabloid", new Decimal(11.0), new Decimal(17.0)),
            new PD(Format.ANSI_A, "ANSI-A", new Decimal(8.5), new Decimal(11.0)),
            new PD(Format.ANSI_B, "ANSI-B", new Decimal(11.0), new Decimal(17.0)),
            new PD(Format.ANSI_C, "ANSI-C", new Decimal(17.0), new Decimal(22.0)),
            new PD(Format.ANSI_D, "ANSI-D", new Decimal(22.0), new Decimal(34.0)),
            new PD(Format.ANSI_E, "ANSI-E", new Decimal(34.0), new Decimal(44.0)),

            new PD(Format.Legal, "Legal", new Decimal(8.5), new Decimal(14.0)),
            new PD(Format.Statement, "Statement", new Decimal(5.5), new Decimal(8.5)),
            new PD(Format.Executive, "Executive", new Decimal(7.25), new Decimal(10.5)),
            new PD(Format.Folio, "Folio", new Decimal(8.5), new Decimal(13.0)),
            new PD(Format.Quarto, "Quarto", new Decimal(8.0), new Decimal(10.0)),
            new PD(Format.Note, "Note", new Decimal(8.5), new Decimal(11.0)),
            new PD(Format.Envelope9, "Envelope#9", new Decimal(3.875), new Decimal(8.875)),
            new PD(Format.Envelope10, "Envelope#10", new Decimal(4.125), new Decimal(9.5)),
            new PD(Format.Envelope11, "Envelope#11", new Decimal(4.5), new Decimal(10.375)),
            new PD(Format.Envelope12, "Envelope#12", new Decimal(4.75), new Decimal(11.0)),
            new PD(Format.Envelope14, "Envelope#14", new Decimal(5.0), new Decimal(11.5)),
            new PD(Format.Envelope16, "Envelope#16", new Decimal(6.0), new Decimal(12.0)),
            new PD(Format.EnvelopeDL, "EnvelopeDL", new Decimal(4.33), new Decimal(8.66)),
            new PD(Format.EnvelopeC3, "EnvelopeC3", new Decimal(12.76), new Decimal(18.3)),
            new PD(Format.EnvelopeC4, "EnvelopeC4", new Decimal(9.2), new Decimal(12.76)),
            new PD(Format.EnvelopeC5, "EnvelopeC5", new Decimal(6.38), new Decimal(9.2)),
            new PD(Format.EnvelopeC6, "EnvelopeC6", new Decimal(4.49), new Decimal(6.38)),
            new PD(Format.EnvelopeC65, "EnvelopeC65", new Decimal(4.49), new Decimal(9.2)),
            new PD(Format.EnvelopeB4, "EnvelopeB4", new Decimal(9.84), new Decimal(13.9)),
            new PD(Format.EnvelopeB5, "EnvelopeB5", new Decimal(6.93), new Decimal(9.84)),
            new PD(Format.EnvelopeB6, "EnvelopeB6", new Decimal(4.92), new Decimal(6.93)),
            new PD(Format.EnvelopePersonal, "EnvelopePersonal", new Decimal(3.63), new Decimal(6.5)),
            new PD(Format.EnvelopeMonarch, "EnvelopeMonarch", new Decimal(3.875), new Decimal(7.5)),

            new PD(Format.ArchA, "ARCH A", new Decimal(9), new Decimal(12)),
            new PD(Format.ArchB, "ARCH B", new Decimal(12), new Decimal(18)),
            new PD(Format.ArchC, "ARCH C", new Decimal(18), new Decimal(24)),
            new PD(Format.ArchD, "ARCH D", new Decimal(24), new Decimal(36)),
            new PD(Format.ArchE, "ARCH E", new Decimal(36), new Decimal(48)),
            new PD(Format.ArchE1, "ARCH E1", new Decimal(30), new Decimal(42)),
            new PD(Format.ArchE2, "ARCH E2", new Decimal(26), new Decimal(38)),
            new PD(Format.ArchE3, "ARCH E3", new Decimal(27), new Decimal(39)),

            new PD(Format.Custom, "-Custom size-", -1, -1)
        };

        /// <summary>
        /// Letter and Tabloid have the same values as ANSI_A and ANSI_B, so the enum cannot tell
        /// them apart; Custom and Unknown sit outside the sequential range.
        /// </summary>
        public enum Format {
            A0, A1, A2, A3, A4, A5, A6, A7, A8, A9, A10,
            B0, B1, B2, B3, B4, B5, B6, B7, B8, B9, B10,
            ANSI_A, Letter = ANSI_A, ANSI_B, Tabloid = ANSI_B, ANSI_C, ANSI_D, ANSI_E,
            Legal, Statement, Executive, Folio, Quarto, Note,
            Envelope9, Envelope10, Envelope11, Envelope12, Envelope14, Envelope16,
            EnvelopeDL, EnvelopeC3, EnvelopeC4, EnvelopeC5, EnvelopeC6, EnvelopeC65,
            EnvelopeB4, EnvelopeB5, EnvelopeB6, EnvelopePersonal, EnvelopeMonarch,
            ArchA, ArchB, ArchC, ArchD, ArchE, ArchE1, ArchE2, ArchE3,
            Custom = 1024
            ,
            Unknown = -1
        }

        /// <summary>
        /// Fields are public and mutable, and the lookups hand out the table's own instances, so
        /// changing a looked-up PD changes the shared table; Clone gives an independent copy.
        /// </summary>
        public class PD {
            public Paper.Format format;
            public string name;
            public decimal inchX;
            public decimal inchY;

            public PD(Paper.Format format, string name, decimal inchX, decimal inchY) {
                this.format = format;
                this.name = name;
                this.inchX = inchX;
                this.inchY = inchY;
            }

            public PD Clone() { return new PD(format, name, inchX, inchY); }

            /// <summary>
            /// Reads a paper written as MakeString writes it ("A4", "Custom:8.5x11"); text that does
            /// not parse gives format Unknown with sizes -1.
            /// </summary>
            public static PD FromIni(IniFile ini, string section, string name, string defaultValue) {
                // -1 marks an unknown size; ParseString sets the parsed sizes on success and -1 on
                // failure.
                decimal width = -1, height = -1;
                string text = ini.GetString(section, name, defaultValue);
                Paper.Format format = Paper.ParseString(text, ref width, ref height);
                // Custom papers keep the raw text as name, while the others get the canonical
                // table name, so the text "ANSI-A" comes back named "Letter", and Unknown gets an
                // empty name.
                return new PD(format, Paper.Format.Custom == format ? text : Paper.MakeString(format), width, height);
            }
        }

        /// <summary>
        /// A4 where the current region measures in metric units, Letter elsewhere.
        /// </summary>
        public static Paper.PD GetDefaultPaperForRegion() {
            // Letter equals ANSI_A, so this returns the row named "Letter".
            return GetPaperByFormat(System.Globalization.RegionInfo.CurrentRegion.IsMetric ? Paper.Format.A4 : Paper.Format.Letter);
        }

        /// <summary>
        /// List.Find gives null when no row has the format, e.g. for Unknown; Custom returns the -1
        /// by -1 row. The array is copied into a list on every call.
        /// </summary>
        public static Paper.PD GetPaperByFormat(Paper.Format format) { return pd.ToList().Find(x => x.format == format); }

        /// <summary>
        /// Matching is exact and case-sensitive, and an unmatched name gives null.
        /// </summary>
        public static Paper.PD GetPaperByName(string name) { return pd.ToList().Find(x => (x.name == name)); }

        /// <summary>
        /// Определить формат по размерам
        /// </summary>
        public static Paper.Format GetPaperFormatBySize(decimal width, decimal height, Measurement.Unit unit = Measurement.Unit.Inch, decimal dpi = 96) {
            // Units without a Convert case, such as pt, pass through unconverted and are compared
            // as if they were inches.
            if (unit != Measurement.Unit.Inch) {
                width = Measurement.Convert(dpi, unit, width, Measurement.Unit.Inch);
                height = Measurement.Convert(dpi, unit, height, Measurement.Unit.Inch);
            }
            // A4 given as 210 x 297 mm becomes 8.268 x 11.693 inch; the longer side is under 23.6,
            // so the tolerance is 0.08 and the A4 row matches.
            decimal prec = GetToleranceInch(width, height);
            // Each row is tried portrait and then landscape, and the first hit in table order
            // wins.
            foreach (Paper.PD p in pd)
                if (FuzzyComparison.Equals(width, p.inchX, prec) && FuzzyComparison.Equals(height, p.inchY, prec)
                    ||
                    FuzzyComparison.Equals(width, p.inchY, prec) && FuzzyComparison.Equals(height, p.inchX, prec))
                    return p.format;
            return Paper.Format.Custom;
        }

        /// <summary>
        /// Text that begins with suffix, compared case-insensitively, is read as WxH in inches; any
        /// other text must equal a table name exactly. E.g. "Custom:8.5x11" gives Custom, 8.5 and
        /// 11.
        /// </summary>
        public static Paper.Format ParseString(string from, ref decimal width, ref decimal height, string suffix = "Custom:") {
            Paper.Format result = Paper.Format.Unknown;
            if (!from.IsNullOrEmpty())
                if (from.StartsWith(suffix, StringComparison.InvariantCultureIgnoreCase)) {
                    from = from.Substring(suffix.Length);
                    // The decimal casts need each scanned item to be a boxed decimal.
                    List<object> scanned = from.Scan("%gx%g");
                    if (2 == scanned.Count) {
                        width = (decimal)scanned[0];
                        height = (decimal)scanned[1];
                        // Both sides must lie strictly between 0 and 2048; a size outside that
                        // range leaves result Unknown, and the reset below replaces the scanned
                        // values with -1.
                        if (0 < width && width < 2048 && 0 < height && height < 2048)
                            result = Paper.Format.Custom;
                    }
                } else {
                    // A matched name yields that row's format, so "Note" gives Note but "Letter"
                    // gives the shared ANSI_A value.
                    Paper.PD paper = Paper.GetPaperByName(from);
                    if (null != paper) {
                        width = paper.inchX;
                        height = paper.inchY;
                        result = paper.format;
                    }
                }
            // Any failed parse leaves both sizes at -1, whatever the caller passed in or the scan
            // produced.
            if (Paper.Format.Unknown == result) {
                width = -1;
                height = -1;
            }
            return result;
        }

        /// <summary>
        /// Custom output formats width and height with the current culture and, with the defaults,
        /// yields suffix plus "0x0"; Letter and ANSI_A both produce "Letter".
        /// </summary>
        public static string MakeString(Paper.Format format, decimal width = 0, decimal height = 0, string suffix = "Custom:") {
            if (Paper.Format.Unknown == format)
                return "";
            if (Paper.Format.Custom == format)
                return string.Format("{0}{1}x{2}", suffix, width, height);
            // A format value that has no row in the table gives an empty string.
            return GetPaperByFormat(format)?.name ?? "";
        }

        /// <summary>
        /// Tolerance grows with paper size: a longer side under 5.9 inch gives 0.06, under 23.6
        /// gives 0.08, and anything else 0.12; A6 (5.83) uses 0.06 and A0 (46.81) uses 0.12.
        /// </summary>
        public static Decimal GetToleranceInch(decimal width, decimal height) {
            decimal max = Math.Max(width, height);
            if (max < 5.9M)
                return 0.06M;
            if (max < 23.6M)
                return 0.08M;
            return 0.12M;
        }
    }
}
