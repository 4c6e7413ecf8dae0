/*
 * Starts the WPF application and copies communicator settings into task-processor structures.
 * OnStartup creates the main window, registers it as the application's MainWindow and loads its
 * settings. It then shows the window normally or hidden, depending on the command line. The nested
 * Tp_Data_Extensions class adds one-way copy methods from the Tp_* scale, text-watermark and
 * image-watermark objects into the matching ITaskProc classes. Text watermark data can fill three
 * different targets.
 */
using System;
using System.Linq;
using System.Windows;
using Utils;
using FCTaskProc;
using TaskProcessor.Communicator;

namespace TaskLauncher
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        internal DateTime ShutdownTime;
        internal DateTime LastActivityTime;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // MainWindow is assigned before LoadSettings and before showing, so code that reads
            // Application.Current.MainWindow (such as PrintListWrapper) finds this instance.
            MainWindow mainWindow = new MainWindow();
            MainWindow = mainWindow;
            mainWindow.LoadSettings();

            // Index 0 holds the executable path, so argv[2] is the second user argument. With
            // "app.exe query.ini 0" the length is 3 and argv[2] is "0", so the window stays
            // hidden. With only "app.exe query.ini" the length is 2, so the GUI is shown. Any
            // third value other than "1" hides it.
            string[] argv = System.Environment.GetCommandLineArgs();
            bool visible = false;
            if (argv.Length < 3)   // Advanced user with GUI?
                visible = true;
            else if (argv[2] == "1")
                visible = true;
            if (visible)
            {
                mainWindow.ShowInTaskbar = true;
                mainWindow.ShowActivated = true;
                mainWindow.Show();
            }
            else
            {
                mainWindow.ShowInTaskbar = false;   // Hide from the taskbar
                mainWindow.ShowActivated = false;   // Render temporarily to background
                // The hidden path calls ShowInvisible instead of Show, with the taskbar entry and
                // activation turned off.
                mainWindow.ShowInvisible();
            }
        }

        /// <summary>
        /// The field initializer runs when the App instance is constructed, so this holds a time
        /// earlier than OnStartup.
        /// </summary>
        internal DateTime CreatedAt = DateTime.Now;
    }

    namespace TaskProcessor.Communicator
    {
        public static class Tp_Data_Extensions
        {
            /// <summary>
            /// Overwrites fields of an existing target rather than creating one. Every fit mode
            /// except eDontKeepProportions keeps proportions. The source object itself is also
            /// stored in tp_Scale.
            /// </summary>
            public static void To_CPageResize(this Tp_Scale from, FCTaskProc.ITaskProc.CPageResize to)
            {
                to.sPageRange = from.pageRange;
                to.width = (decimal)from.width;
                to.height = (decimal)from.height;
                to.units = from.units;
                to.bKeepProportions = from.fitMode != Tp_EFitMode.eDontKeepProportions;
                to.nScaleMethod = ScaleType2InterpolationMode(from.scaleType);
                to.tp_Scale = from;
            }

            /// <summary>
            /// eBicubic, eBicubicPremultiplied and any unlisted value all map to
            /// HighQualityBicubic, so only nearest-neighbor and bilinear differ.
            /// </summary>
            static private System.Drawing.Drawing2D.InterpolationMode ScaleType2InterpolationMode(ScaleType st)
            {
                switch (st)
                {
                    case ScaleType.eNearestNeighbor:
                        return System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                    case ScaleType.eBilinear:
                        return System.Drawing.Drawing2D.InterpolationMode.Bilinear;
                    case ScaleType.eBicubic:
                        return System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    case ScaleType.eBicubicPremultiplied:
                        return System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    default:
                        return System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                }
            }

            public static void To_CPrintTextWatermark(this Tp_TextWatermark from, ITaskProc.CPrintTextWatermark to)
            {
                to.sTemplate = from.template;
                to.sFontName = from.font.family;
                // Adding 0.5 before the int cast rounds non-negative sizes half up: 10.5 gives 11,
                // 10.4 gives 10.
                to.nFontSize = (int)(from.font.size + 0.5m);
                to.SetFontBrush(Func.ToSystemDrawingColor(from.font.color));
                to.SetBackgroundBrush(Func.ToSystemDrawingColor(from.backgroundColor));
                to.nRotAngle = from.rotationAngle;
                to.nHorPosition = from.horPos;
                to.nVertPosition = from.verPos;
                // Offsets round half away from zero: 2.5 gives 3 and -2.5 gives -3.
                to.nHorOffset = (int)(Math.Round(from.horOffset, MidpointRounding.AwayFromZero));
                to.nVerOffset = (int)(Math.Round(from.verOffset, MidpointRounding.AwayFromZero));
                to.bIgnoreHardMarginsOnPage = from.ignoreHardMarginsOnPage;
            }

            public static void To_CTextWatermark(this Tp_TextWatermark from, ITaskProc.CTextWatermark to)
            {
                to.sPageRange = from.pageRange;
                to.sLabelTextTemplate = from.template;
                to.sFontName = from.font.family;
                // Only a point-based size is passed through. Any other unit gets a fixed 1.75
                // whatever the given size.
                if (from.font.sizeUnit == Measurement.Unit.pt)
                    to.fontSizePercent = from.font.size;
                else
                    to.fontSizePercent = 1.75m;
                to.fontColor = Func.ToSystemDrawingColor(from.font.color);
                to.backColor = Func.ToSystemDrawingColor(from.backgroundColor);
                // Italic and bold are the only font properties taken from the source. The flags
                // and weight are 0 when those are off, and charset, angle and orientation are
                // fixed.
                to.lFont = new CLogFont() {
                    sFaceName = from.font.family,
                    bTrueType = true,
                    nFlags = from.font.italic ? CLogFont.FontFlags.eFontItalic : 0,
                    nWeight = from.font.IsBold ? CLogFont.FontWeight.eFontBold : 0,
                    nIitalicAngle = 0,
                    nCharSet = CLogFont.FontCharSet.eDefaultCharset,
                    bVertical = false
                };
                to.underline = from.font.underline;
                to.stampHorAlign = from.horPos;
                to.stampVertAlign = from.verPos;
                to.xShiftPercent = from.horOffset;
                to.yShiftPercent = from.verOffset;
                to.shiftUnits = from.units;
                to.rotAngleGrad = from.rotationAngle;
                to.sURL = from.url;
            }
            /// <summary>
            /// Same mapping as To_CTextWatermark, except that no background colour is set.
            /// </summary>
            public static void To_CTextAnnotation(this Tp_TextWatermark from, ITaskProc.CTextAnnotation to)
            {
                to.sPageRange = from.pageRange;
                to.sLabelTextTemplate = from.template;
                to.sFontName = from.font.family;
                if (from.font.sizeUnit == Measurement.Unit.pt)
                    to.fontSizePercent = from.font.size;
                else
                    to.fontSizePercent = 1.75m;
                to.fontColor = Func.ToSystemDrawingColor(from.font.color);
                to.lFont = new CLogFont() {
                    sFaceName = from.font.family,
                    bTrueType = true,
                    nFlags = from.font.italic ? CLogFont.FontFlags.eFontItalic : 0,
                    nWeight = from.font.IsBold ? CLogFont.FontWeight.eFontBold : 0,
                    nIitalicAngle = 0,
                    nCharSet = CLogFont.FontCharSet.eDefaultCharset,
                    bVertical = false
                };
                to.underline = from.font.underline;
                to.stampHorAlign = from.horPos;
                to.stampVertAlign = from.verPos;
                to.xShiftPercent = from.horOffset;
                to.yShiftPercent = from.verOffset;
                to.shiftUnits = from.units;
                to.rotAngleGrad = from.rotationAngle;
                to.sURL = from.url;
            }
            /// <summary>
            /// A direct field-by-field copy with no conversion or rounding.
            /// </summary>
            public static void To_CImageWatermark(this Tp_ImageWatermark from, ITaskProc.CImageWatermark to)
            {
                to.sPageRange = from.pageRange;
                to.sImageFilePath = from.imagePath;
                to.stampHorAlign = from.horPos;
                to.stampVertAlign = from.verPos;
                to.xShiftPercent = from.horOffset;
                to.yShiftPercent = from.verOffset;
                to.shiftUnits = from.units;
                to.rotAngleGrad = from.rotationAngle;
                to.imageSizePercent = from.imageSizePercent;
                to.sURL = from.url;
            }
        }
    }
}
