// Stands in for the waveform analyzer of the AudioSoundEditor component: it measures the peaks of
// the loaded sound and draws them, with the playback position, in a child of the window it is
// created in; a left click there reports the time under the mouse.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AudioSoundEditor
{
    public class WaveformAnalyzer
    {
        private readonly AudioSoundEditor editor;
        private WANALYZER_GENERAL_SETTINGS general = new WANALYZER_GENERAL_SETTINGS { nResolution = enumAnalyzerResolutions.anres_16ms };
        private WANALYZER_WAVEFORM_SETTINGS waveform;
        private WANALYZER_SCROLLBARS_SETTINGS scrollbars;
        private WANALYZER_RULERS_SETTINGS rulers;
        private Font rulersFont;
        private AnalyzerView view;
        private float[] peaks;
        private long rangeStart;
        private long rangeEnd = -1;

        internal WaveformAnalyzer(AudioSoundEditor editor)
        {
            this.editor = editor;
        }

        public void Create(IntPtr parentWindow, int left, int top, int width, int height)
        {
            Destroy();
            var parent = Control.FromHandle(parentWindow);
            if (parent == null)
            {
                return;
            }

            view = new AnalyzerView(this) { Bounds = new Rectangle(left, top, width, height) };
            parent.Controls.Add(view);
            view.BringToFront();
        }

        public void Destroy()
        {
            if (view != null)
            {
                view.Parent?.Controls.Remove(view);
                view.Dispose();
                view = null;
            }
        }

        public void FreeMemory()
        {
            peaks = null;
            Refresh();
        }

        public void Refresh()
        {
            view?.Invalidate();
        }

        /// <summary>
        /// Measures the whole sound at the resolution of the general settings; WaveAnalysisDone
        /// follows.
        /// </summary>
        public void AnalyzeFullSound()
        {
            peaks = editor.ReadPeaks((int)general.nResolution);
            Refresh();
            editor.OnWaveAnalysisDone();
        }

        /// <summary>
        /// The analysis is done within AnalyzeFullSound: there is nothing running to abort.
        /// </summary>
        public void AnalyzeAbort()
        {
        }

        /// <summary>
        /// Shows the sound from start to end (milliseconds; -1 for the end of the sound).
        /// </summary>
        public void SetDisplayRange(long start, long end)
        {
            rangeStart = start;
            rangeEnd = end;
            Refresh();
        }

        public void SettingsGeneralGet(ref WANALYZER_GENERAL_SETTINGS settings) => settings = general;

        public void SettingsGeneralSet(WANALYZER_GENERAL_SETTINGS settings) => general = settings;

        public void SettingsWaveGet(ref WANALYZER_WAVEFORM_SETTINGS settings) => settings = waveform;

        public void SettingsWaveSet(WANALYZER_WAVEFORM_SETTINGS settings) => waveform = settings;

        public void SettingsScrollbarsGet(ref WANALYZER_SCROLLBARS_SETTINGS settings) => settings = scrollbars;

        public void SettingsScrollbarsSet(WANALYZER_SCROLLBARS_SETTINGS settings) => scrollbars = settings;

        public void SettingsRulersGet(ref WANALYZER_RULERS_SETTINGS settings, ref Font font)
        {
            settings = rulers;
            font = rulersFont;
        }

        public void SettingsRulersSet(WANALYZER_RULERS_SETTINGS settings, Font font)
        {
            rulers = settings;
            rulersFont = font;
        }

        private long RangeEnd => rangeEnd < 0 ? editor.GetSoundDuration() : rangeEnd;

        private void Paint(Graphics graphics, Rectangle area)
        {
            graphics.FillRectangle(Brushes.Black, area);
            var length = RangeEnd - rangeStart;
            if (peaks == null || length <= 0 || area.Width == 0)
            {
                return;
            }

            var resolution = (int)general.nResolution;
            var middle = area.Height / 2;
            for (var x = 0; x < area.Width; x++)
            {
                var from = (int)((rangeStart + length * x / area.Width) / resolution);
                var to = (int)((rangeStart + length * (x + 1) / area.Width) / resolution);
                var peak = 0f;
                for (var i = from; i <= to && i < peaks.Length; i++)
                {
                    peak = Math.Max(peak, peaks[i]);
                }

                var half = (int)(Math.Min(peak, 1f) * (middle - 1));
                graphics.DrawLine(Pens.Lime, x, middle - half, x, middle + half);
            }

            var position = (int)((editor.GetPlaybackPosition() - rangeStart) * area.Width / length);
            graphics.DrawLine(Pens.White, position, 0, position, area.Height);
        }

        private void MouseDown(MouseEventArgs e, int width)
        {
            if (e.Button == MouseButtons.Left && width > 0)
            {
                editor.OnWaveAnalyzerMouseAction(enumMouseActions.mouse_LeftDown, rangeStart + (RangeEnd - rangeStart) * e.X / width);
            }
        }

        private sealed class AnalyzerView : Control
        {
            private readonly WaveformAnalyzer analyzer;

            public AnalyzerView(WaveformAnalyzer analyzer)
            {
                this.analyzer = analyzer;
                DoubleBuffered = true;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                analyzer.Paint(e.Graphics, ClientRectangle);
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                analyzer.MouseDown(e, ClientSize.Width);
            }
        }
    }
}
