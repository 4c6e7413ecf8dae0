// Stands in for the AudioSoundEditor component: the enumerations, settings structures and event
// arguments that the voice client uses.
using System;

namespace AudioSoundEditor
{
    public enum enumErrorCodes
    {
        ERROR_SUCCESS = 0,
        Err_OK = 0,
        ERR_OPERATION_FAILED = -1
    }

    /// <summary>
    /// The sound being edited is kept in a temporary file.
    /// </summary>
    public enum enumStoreModes
    {
        FILE_MODE = 1
    }

    public enum enumVolumeScales
    {
        VOLSCALE_NORMALIZED = 0
    }

    /// <summary>
    /// Milliseconds of sound that one point of the analyzed waveform stands for.
    /// </summary>
    public enum enumAnalyzerResolutions
    {
        anres_1ms = 1,
        anres_16ms = 16,
        anres_256ms = 256,
        anres_1024ms = 1024
    }

    public enum enumWaveformStereoModes
    {
        WANALYZER_WAVEFORM_ST_COMBINE = 0
    }

    public enum enumMouseActions
    {
        mouse_LeftDown = 1
    }

    public struct WANALYZER_GENERAL_SETTINGS
    {
        public enumAnalyzerResolutions nResolution;
        public bool bAppearance3d;
    }

    public struct WANALYZER_WAVEFORM_SETTINGS
    {
        public enumWaveformStereoModes nStereoVisualizationMode;
    }

    public struct WANALYZER_SCROLLBARS_SETTINGS
    {
        public bool bVisibleTop;
        public bool bVisibleBottom;
    }

    public struct WANALYZER_RULERS_SETTINGS
    {
        public bool bVisibleTop;
        public bool bVisibleBottom;
        public bool bVisibleLeft;
        public bool bVisibleRight;
    }

    public class SoundLoadingDoneEventArgs : EventArgs
    {
        public bool bResult { get; set; }
    }

    /// <summary>
    /// The result of an export or of an append automation.
    /// </summary>
    public class OperationDoneEventArgs : EventArgs
    {
        public enumErrorCodes nResult { get; set; }
    }

    public class WaveAnalyzerMouseEventArgs : EventArgs
    {
        public enumMouseActions nAction { get; set; }

        public long nPressPosInMs { get; set; }
    }
}
