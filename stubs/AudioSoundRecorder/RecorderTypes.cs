// Stands in for the AudioSoundRecorder component: the enumerations and the helper objects
// (encoder settings, waveform display, Core Audio device list, recorded sound) that the voice
// client uses, over the one input device of AudioSoundRecorder.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AudioSoundRecorder
{
    public enum enumRecorderStates
    {
        Stopped = 0,
        Recording = 1,
        Paused = 2
    }

    /// <summary>
    /// The stand-in has no WMA encoder: whatever is chosen, it writes 16-bit PCM WAV.
    /// </summary>
    public enum enumEncodingFormats
    {
        ENCODE_FORMAT_WMA = 1
    }

    public enum enumWmaEncodeModes
    {
        WENCODE_MODE_CBR = 0
    }

    public enum enumResampleModes
    {
        RESAMPLE_MODE_NATIVE = 0
    }

    public enum enumCoreAudioDataFlows
    {
        COREAUDIO_DATAFLOW_CAPTURE = 1
    }

    [Flags]
    public enum enumCoreAudioDeviceStates
    {
        COREAUDIO_DEVSTATE_ACTIVE = 1,
        COREAUDIO_DEVSTATE_UNPLUGGED = 8
    }

    public enum enumCoreAudioDeviceNames
    {
        COREAUDIO_DEVNAMEID_FRIENDLY = 0
    }

    public class WmaSettings
    {
        public enumWmaEncodeModes EncodeMode { get; set; }

        public int CBR { get; set; }

        /// <summary>
        /// No WMA bitrates are offered: the recording is not encoded.
        /// </summary>
        public short GetEncodingBitratesCount(short deviceIndex, short formatIndex) => 0;

        public int GetEncodingBitrate(short deviceIndex, short formatIndex, short bitrateIndex) => 0;
    }

    public class EncodeFormatsSettings
    {
        public enumEncodingFormats ForRecording { get; set; }

        public enumResampleModes ResampleMode { get; set; }

        public short ResampleNativeFormat { get; set; }

        public WmaSettings WMA { get; } = new WmaSettings();
    }

    public class RecordedSoundInfo
    {
        private readonly AudioSoundRecorder recorder;

        internal RecordedSoundInfo(AudioSoundRecorder recorder)
        {
            this.recorder = recorder;
        }

        /// <summary>
        /// Milliseconds written to the file of the current or last recording.
        /// </summary>
        public int GetDuration() => recorder.RecordedMilliseconds;
    }

    /// <summary>
    /// Core Audio view of the capture devices: the recorder's input devices, all active.
    /// </summary>
    public class CoreAudioDeviceList
    {
        private readonly AudioSoundRecorder recorder;
        private readonly List<string> devices = new List<string>();

        internal CoreAudioDeviceList(AudioSoundRecorder recorder)
        {
            this.recorder = recorder;
        }

        public void Enum(enumCoreAudioDeviceStates state)
        {
            devices.Clear();
            for (short i = 0; i < recorder.GetInputDevicesCount(); i++)
            {
                devices.Add(recorder.GetInputDeviceDesc(i));
            }
        }

        public void CountGet(enumCoreAudioDataFlows flow, ref short count)
        {
            count = (short)devices.Count;
        }

        public string DescGet(enumCoreAudioDataFlows flow, int index, enumCoreAudioDeviceNames nameType) => devices[index];

        public void StatusGet(enumCoreAudioDataFlows flow, int index, ref enumCoreAudioDeviceStates state)
        {
            if (index >= 0 && index < devices.Count)
            {
                state = enumCoreAudioDeviceStates.COREAUDIO_DEVSTATE_ACTIVE;
            }
        }
    }

    /// <summary>
    /// Draws the peak level of the last moments of the recording into the window it is given.
    /// </summary>
    public class RecorderWaveform
    {
        private const int MaxPeaks = 400;
        private readonly Queue<float> peaks = new Queue<float>();
        private Control target;
        private bool visible;

        public Color ColorBackground { get; set; } = Color.Black;

        public Color ColorLine { get; set; } = Color.Lime;

        public void SetHwnd(IntPtr handle)
        {
            if (target != null)
            {
                target.Paint -= Target_Paint;
            }

            target = Control.FromHandle(handle);
            if (target != null)
            {
                target.Paint += Target_Paint;
            }
        }

        public void Show(bool show)
        {
            visible = show;
            target?.Invalidate();
        }

        internal void Clear()
        {
            peaks.Clear();
            target?.Invalidate();
        }

        internal void AddPeak(float peak)
        {
            peaks.Enqueue(peak);
            while (peaks.Count > MaxPeaks)
            {
                peaks.Dequeue();
            }

            target?.Invalidate();
        }

        private void Target_Paint(object sender, PaintEventArgs e)
        {
            if (!visible)
            {
                return;
            }

            var area = target.ClientRectangle;
            using (var background = new SolidBrush(ColorBackground))
            using (var line = new Pen(ColorLine))
            {
                e.Graphics.FillRectangle(background, area);
                var middle = area.Height / 2;
                var x = area.Width - peaks.Count;
                foreach (var peak in peaks)
                {
                    var half = (int)(Math.Min(peak, 1f) * (area.Height / 2 - 1));
                    e.Graphics.DrawLine(line, x, middle - half, x, middle + half);
                    x++;
                }
            }
        }
    }
}
