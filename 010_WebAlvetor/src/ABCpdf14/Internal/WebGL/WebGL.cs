/*
 * Writes two files with fixed names into a folder the caller gives. One class writes a single
 * stored text under a name built from its Version. The other turns a Settings value into text,
 * with one appended entry per field followed by fixed trailing entries, and writes it in one call.
 * Both writers return false without touching the disk when the folder is null or empty, and return
 * true after writing, replacing any file already at that path. A new Settings field needs both a
 * constructor default and its own entry in GetSettingsScript.
 */
using System;
using System.IO;
using System.Text;

namespace WebAlvetor.ABCpdf14.Internal.WebGL
{
    // WebGL libraries for file output.

    // Export WebGL matrix script
    internal static class CreateGLMatrixJS
    {
        /// <summary>
        /// The folder is not checked for existence, so an exception from File.WriteAllText, such as
        /// one for a missing directory, reaches the caller instead of a false result.
        /// </summary>
        public static bool WriteGLMatrixScript(string targetFolder)
        {
            if (targetFolder == null || targetFolder.Length == 0) { return false; }
            File.WriteAllText(Path.Combine(targetFolder, Filename), GetGLMatrixScript());
            return true;
        }

        public static string Version => ad.bjx(1461141261);
        /// <summary>
        /// The name wraps Version between two fixed pieces, so changing Version also changes the
        /// output file name.
        /// </summary>
        public static string Filename => ad.bjx(1461141249) + Version + ad.bjx(1461141488);

        static string GetGLMatrixScript()
        {
            return ad.bjx(1461141474);
        }
    }

    // Export WebGL settings script
    internal static class CreateSettingsJS
    {
        // The settings you want to be exported.
        public struct Settings
        {
            /// <summary>
            /// This constructor sets the defaults: a 45 degree field of view, clip planes at 1 and
            /// 10000, view distance 1200, wheel step 50 and a light grey grid. A default-constructed
            /// struct skips them and leaves the key strings and the grid colour null.
            /// </summary>
            public Settings(in VertexColor backgroundColor)
            {
                this.Wireframe = false;
                this.BackfaceCulling = false;
                this.EnableDepthSorting = false;
                this.AllowQWEASDRotation = false;
                // 200/255 is about 0.784, so the components are given as fractions.
                this.GridColor = new VertexColor(200.0 / 255.0, 200.0 / 255.0, 200.0 / 255.0, 1.0);
                this.BackgroundColor = backgroundColor;
                this.EnableTransparency = false;
                this.OrthoView = false;
                this.FieldOfView = 45.0;
                this.NearClip = 1.0;
                this.FarClip = 10000.0;
                this.ViewDistance = 1200.0;
                this.DynamicView = false;
                this.MouseWheelZoom = false;
                this.MouseWheelIncrement = 50.0;
                this.MoveKey = string.Empty;
                this.ZoomKey = string.Empty;
                this.ResetKey = string.Empty;
                this.ModelRotateKey = string.Empty;
                this.ShowAxis = false;
                this.AxisScale = 1.0;
                this.ShowGrid = false;
                this.GridScale = 1.0;
            }
            public VertexColor BackgroundColor;
            public bool EnableTransparency;
            public bool Wireframe;
            public bool BackfaceCulling;
            public bool EnableDepthSorting;
            public bool OrthoView;
            public double FieldOfView;
            public double NearClip;
            public double FarClip;
            public double ViewDistance;
            public bool DynamicView;
            public bool MouseWheelZoom;
            public double MouseWheelIncrement;
            /// <summary>
            /// Each key string must be non-null before writing, because GetSettingsScript reads its
            /// Length and a default-constructed struct leaves it null.
            /// </summary>
            public string MoveKey;
            public string ZoomKey;
            public string ResetKey;
            public string ModelRotateKey;
            public bool AllowQWEASDRotation;
            public bool ShowAxis;
            public double AxisScale;
            public bool ShowGrid;
            public double GridScale;
            public VertexColor GridColor;
        }

        /// <summary>
        /// The whole text is built in memory before the single write, so an exception while
        /// formatting leaves no partial file behind.
        /// </summary>
        public static bool WriteSettingsScript(string targetFolder, in Settings settings)
        {
            if (targetFolder == null || targetFolder.Length == 0) { return false; }
            var path = Path.Combine(targetFolder, Filename);

            // Every entry that GetSettingsScript appends is prefixed with this indent's String.
            var indent = Indent.Default;
            var text = new StringBuilder();
            GetSettingsScript(text, in indent, in settings);
            File.WriteAllText(path, text.ToString());
            return true;
        }

        public static string Filename => ad.bjx(1461162341);

        static void GetSettingsScript(StringBuilder ret, in Indent indent, in Settings data)
        {
            ret.Append(indent.String).Append(ad.bjx(1461162323));
            // This block stays open across the field entries and the fixed trailing entries, and
            // CloseBlock with '}' ends it.
            ret.Append(indent.OpenBlock(1, '{'));
                // An empty key is written as one fixed piece. Any other key is written between two
                // copies of the same piece, so MoveKey W becomes that piece, W, that piece.
                string moveKey = data.MoveKey.Length == 0 ? ad.bjx(1461162291) : ad.bjx(1460735040) + data.MoveKey + ad.bjx(1460735040);
                string zoomKey = data.ZoomKey.Length == 0 ? ad.bjx(1461162291) : ad.bjx(1460735040) + data.ZoomKey + ad.bjx(1460735040);
                string resetKey = data.ResetKey.Length == 0 ? ad.bjx(1461162291) : ad.bjx(1460735040) + data.ResetKey + ad.bjx(1460735040);
                string modelRotateKey = data.ModelRotateKey.Length == 0 ? ad.bjx(1461162291) : ad.bjx(1460735040) + data.ModelRotateKey + ad.bjx(1460735040);
                // Only R, G and B are written, each with the shared number format and the same
                // separator between them.
                ret.Append(indent.String).Append(ad.bjx(1461162282)).Append(data.BackgroundColor.R.ToString(ad.bjx(1461162251))).Append(ad.bjx(1460735518)).Append(data.BackgroundColor.G.ToString(ad.bjx(1461162251))).Append(ad.bjx(1460735518)).Append(data.BackgroundColor.B.ToString(ad.bjx(1461162251))).Append(ad.bjx(1461162240));
                // bool.ToString gives True or False, and ToLower turns these into true and false.
                ret.Append(indent.String).Append(ad.bjx(1461162486)).Append(data.EnableTransparency.ToString().ToLower()).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461162444)).Append(data.Wireframe.ToString().ToLower()).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461162420)).Append(data.BackfaceCulling.ToString().ToLower()).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461162390)).Append(data.EnableDepthSorting.ToString().ToLower()).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461162101)).Append(data.OrthoView.ToString().ToLower()).Append(ad.bjx(1461162453));
                // Every double shares this format piece except AxisScale and GridScale, which use
                // another one.
                ret.Append(indent.String).Append(ad.bjx(1461162077)).Append(data.FieldOfView.ToString(ad.bjx(1461162251))).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461162041)).Append(data.NearClip.ToString(ad.bjx(1461162251))).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461162018)).Append(data.FarClip.ToString(ad.bjx(1461162251))).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461161996)).Append(data.ViewDistance.ToString(ad.bjx(1461162251))).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461162218)).Append(data.DynamicView.ToString().ToLower()).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461162187)).Append(data.MouseWheelZoom.ToString().ToLower()).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461162153)).Append(data.MouseWheelIncrement.ToString(ad.bjx(1461162251))).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461162119)).Append(moveKey).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461163889)).Append(zoomKey).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461163867)).Append(resetKey).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461163844)).Append(modelRotateKey).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461163815)).Append(data.AllowQWEASDRotation.ToString().ToLower()).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461163781)).Append(data.ShowAxis.ToString().ToLower()).Append(ad.bjx(1461162453));
                // Lowercasing after formatting also changes any letters that appear in the
                // formatted number.
                ret.Append(indent.String).Append(ad.bjx(1461164014)).Append(data.AxisScale.ToString(ad.bjx(1460937001)).ToLower()).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461163990)).Append(data.ShowGrid.ToString().ToLower()).Append(ad.bjx(1461162453));
                ret.Append(indent.String).Append(ad.bjx(1461163967)).Append(data.GridScale.ToString(ad.bjx(1460937001)).ToLower()).Append(ad.bjx(1461162453));
                // With the constructor default, each of the three written components is 200/255,
                // about 0.784.
                ret.Append(indent.String).Append(ad.bjx(1461163943)).Append(data.GridColor.R.ToString(ad.bjx(1461162251))).Append(ad.bjx(1460735518)).Append(data.GridColor.G.ToString(ad.bjx(1461162251))).Append(ad.bjx(1460735518)).Append(data.GridColor.B.ToString(ad.bjx(1461162251))).Append(ad.bjx(1461162240));
                ret.Append(indent.String).Append(ad.bjx(1461163918));
            // From here on the entries are fixed pieces that read nothing from data.
            ret.Append(indent.String).Append(ad.bjx(1461163629));
            ret.Append(indent.String).Append(ad.bjx(1461163583));
            ret.Append(indent.String).Append(ad.bjx(1461163552));
            ret.Append(indent.String).Append(ad.bjx(1461163520));
            ret.Append(indent.String).Append(ad.bjx(1461163742));
            ret.Append(indent.String).Append(ad.bjx(1461163707));
            ret.Append(indent.String).Append(ad.bjx(1461163656));
            ret.Append(indent.String).Append(ad.bjx(1461163353));
            ret.Append(indent.String).Append(ad.bjx(1461163306));
            ret.Append(indent.CloseBlock(2, '}'));
            }
    }
}
