using AudioSoundEditor;
using AudioSoundRecorder;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LandaRen.Core.Utilities;
using LandaRen.TraceVoice.Lib.Utilities;
using static LandaRen.TraceVoice.Lib.Utilities.Logging;

namespace Trace.VoiceOnDemand.Windows.AppCode
{
    /// <summary>
    /// This class contains AudioSoundSuite functionality that is
    /// specific to TraceVoice.
    /// </summary>
    /// <remarks>Provides a shared instance</remarks>
    class AudioSoundSuite
    {
        #region Constants

        /// <summary>
        /// Matched as a substring of each device's format description, so any description
        /// containing this text counts; when none matches, format index 0 is used.
        /// </summary>
        private const string SUPPORTED_RECORD_FORMAT = "22050 Hz, Mono, 8 bits";

        #endregion

        #region Singleton Implementation

        /// <summary>
        /// Static object.
        /// </summary>
        public static AudioSoundSuite Instance { get; } = new AudioSoundSuite();

        /// <summary>
        /// Constructor.
        /// </summary>
        public AudioSoundSuite()
        {
            //------------------------------------------------------------------
            // This libarary's controls will be instantiated using the 
            // designer, but the initialization will be handled in the class 
            // method below.
            //------------------------------------------------------------------
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// <see cref="PictureBox"/> object that will display the waveform during
        /// recording.
        /// </summary>
        private PictureBox WaveformRecordingControl { get; set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Get the selected device.
        /// </summary>
        public string AudioOutputDeviceProductName { get; set; }

        /// <summary>
        /// Gets or sets the id of the selected audio input device.
        /// </summary>
        public short CurrentInputDeviceId { get; set; }

        /// <summary>
        /// Gets a value indicating whether the default input device is being
        /// used.
        /// </summary>
        public bool DefaultedToInputDeviceZero { get; set; }

        /// <summary>
        /// Gets or sets the id of the selected audio output device.
        /// </summary>
        public short CurrentOutputDeviceId { get; set; }

        /// <summary>
        /// Gets the name of the system audio input device.
        /// </summary>
        private string DefaultInputDevice
        {
            get
            {
                if ( RecorderControl == null ) {
                    throw new InvalidOperationException( "RecorderControl is null" );
                }

                return RecorderControl.GetInputDeviceDesc( 0 );
            }
        }

        /// <summary>
        /// Gets the string that represents the autdio output device.
        /// </summary>
        private string DefaultOutputDevice
        {
            get
            {
                if ( RecorderControl == null ) {
                    throw new InvalidOperationException( "RecorderControl is null" );
                }

                return RecorderControl.GetOutputDeviceDesc( 0 );
            }
        }

        /// <summary>
        /// Gets or sets the product name of the recording device.
        /// </summary>
        public string RecordingDeviceProductName { get; set; }

        /// <summary>
        /// Gets or sets a ref to the AudioDjStudio master
        /// object to be initialized.
        /// </summary>
        public AudioDjStudio.AudioDjStudio MasterControl { get; set; }

        /// <summary>
        /// Gets or sets a ref to the <see cref="AudioSoundEditor"/> playback control
        /// to be initialized.
        /// </summary>
        public AudioSoundEditor.AudioSoundEditor PlaybackControl { get; set; }

        /// <summary>
        /// Gets or sets a ref to the <see cref="AudioSoundRecorder"/> recorder
        /// control to be initialized.
        /// </summary>
        public AudioSoundRecorder.AudioSoundRecorder RecorderControl { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize the <see cref="AudioSoundSuite"/> class.
        /// </summary>
        /// <param name="recorder">
        /// A ref to the <see cref="AudioSoundRecorder"/> object.
        /// </param>
        /// <param name="player">
        /// A ref to the <see cref="AudioSoundEditor"/> playback object.
        /// </param>
        /// <param name="master">
        /// A ref to the AudioDjStudio master object.
        /// </param>
        /// <param name="waveformRecording">
        /// A ref to the <see cref="PictureBox"/> that will display the
        /// waveform during recording.
        /// </param>
        public void Initialize(
            AudioSoundRecorder.AudioSoundRecorder recorder,
            AudioSoundEditor.AudioSoundEditor player,
            AudioDjStudio.AudioDjStudio master,
            PictureBox waveformRecording )
        {
            RecorderControl = recorder;
            PlaybackControl = player;
            MasterControl = master;
            WaveformRecordingControl = waveformRecording;

            ConfigureAudioSoundSuite();
        }

        /// <summary>
        /// The order matters. The recorder is reset to defaults first, then an input device is
        /// found before its channel, volume and silence settings are applied, and an output device
        /// id is found before the sound system is opened on it. SetRecorderDefaults writes fixed
        /// silence values that SetInputDeviceCharacteristics then replaces with the user settings.
        /// </summary>
        public void SetRecorderToReady()
        {
            if ( RecorderControl == null ) {
                throw new InvalidOperationException( "RecorderControl is null" );
            }

            SetRecorderDefaults();
            SetInputDeviceId();
            SetInputDeviceCharacteristics();
            SetRecordingVolume();
            SetOutputDeviceId();
            SetOutputDeviceCharacteristics();
        }

        /// <summary>
        /// Set the recording formats.
        /// </summary>
        public void SetRecordingFormats()
        {
            if ( RecorderControl == null ) {
                throw new InvalidOperationException( "RecorderControl is null" );
            }

            // Picks the first format whose description contains SUPPORTED_RECORD_FORMAT. If none
            // matches or the device reports no formats, the index stays 0, so encoding falls back
            // to the device's first format.
            var deviceFormatCount = RecorderControl.GetSupportedRecordFormatsCount( CurrentInputDeviceId );
            short deviceFormatIdForDesiredBitrate = 0;

            for ( short i = 0; i < deviceFormatCount; i++ ) {
                var currentDeviceFormat = RecorderControl.GetSupportedRecordFormatDesc( CurrentInputDeviceId, i );
                if ( currentDeviceFormat.Contains( SUPPORTED_RECORD_FORMAT ) ) {
                    deviceFormatIdForDesiredBitrate = i;
                    break;
                }
            }

            // Bitrates are queried for the format chosen above, so the CBR value below always
            // belongs to that same native format.
            var wmaCount = RecorderControl.EncodeFormats.WMA.GetEncodingBitratesCount( CurrentInputDeviceId, deviceFormatIdForDesiredBitrate );

            // Keeps the highest bitrate offered. For example, offered 16000, 20000 and 12000 gives
            // 20000. If none is offered it stays 0 and a CBR of 0 is applied.
            long wmaBitrateP = 0;
            for ( short i = 0; i < wmaCount; i++ ) {
                var currentBitrate = RecorderControl.EncodeFormats.WMA.GetEncodingBitrate( CurrentInputDeviceId, deviceFormatIdForDesiredBitrate, i );
                if ( wmaBitrateP == 0 ) {
                    wmaBitrateP = currentBitrate;
                }
                else if ( currentBitrate > wmaBitrateP ) {
                    wmaBitrateP = currentBitrate;
                }
            }

            // WMA must be the selected encoder before its mode and CBR rate are set below.
            RecorderControl.EncodeFormats.ForRecording = AudioSoundRecorder.enumEncodingFormats.ENCODE_FORMAT_WMA;

            RecorderControl.EncodeFormats.WMA.EncodeMode = AudioSoundRecorder.enumWmaEncodeModes.WENCODE_MODE_CBR;
            RecorderControl.EncodeFormats.WMA.CBR = Convert.ToInt32( wmaBitrateP );

            // Native resampling with the same format index keeps the captured audio in the format
            // the bitrate was chosen for.
            RecorderControl.EncodeFormats.ResampleMode = AudioSoundRecorder.enumResampleModes.RESAMPLE_MODE_NATIVE;
            RecorderControl.EncodeFormats.ResampleNativeFormat = deviceFormatIdForDesiredBitrate;

            //------------------------------------------------------------------
            // Set the picture box to display the waveform.
            //------------------------------------------------------------------
            RecorderControl.DisplayWaveform.SetHwnd( WaveformRecordingControl.Handle );
            RecorderControl.DisplayWaveform.Show( true );

            RecorderControl.DisplayWaveform.ColorBackground = System.Drawing.Color.FromArgb( 0, 0, 0 );
            RecorderControl.DisplayWaveform.ColorLine = System.Drawing.Color.FromArgb( 0, 255, 0 );
        }

        /// <summary>
        /// This method takes initializes the SoundSystem for audio playback.
        /// </summary>
        public void InitializeSoundSystem()
        {
            //------------------------------------------------------------------
            // Stream client callback.
            // Opens MIC device only when there is at least one active stream or
            // one active mixer.
            // Must be False (usally) when creating vocal-remover. Should be 
            // True for other FX, if audio FX done concurrently with record 
            // (use audio input from MIC as source ). Should be False for other 
            // FX, if audio FX done in already recorded file with no record ( 
            // use audio input from WAV file as source ). 
            //------------------------------------------------------------------
            MasterControl.InitSoundSystem( 1, CurrentOutputDeviceId, 0, 0, 0 );
        }

        /// <summary>
        /// Start the actual recording of audio.
        /// </summary>
        /// <param name="toFilename">
        /// Full path and name of the file to save the recording to.
        /// </param>
        public void StartRecording( string toFilename )
        {
            //------------------------------------------------------------------
            // Start recording from the current input device on its default
            // channel.
            //------------------------------------------------------------------
            RecorderControl.StartFromDirectSoundDevice( CurrentInputDeviceId, GetInputDeviceChannelDefault(), toFilename );

        }

        /// <summary>
        /// Set the output device and playback volume.
        /// </summary>
        public void SetPlaybackToReady( IntPtr? windowHandleForWaveform = null, Rectangle boundary = default, short outputDeviceId = 0 )
        {
            if ( PlaybackControl == null ) {
                throw new InvalidOperationException( "PlaybackControl is null" );
            }

            PlaybackControl.OutputDeviceSet( outputDeviceId );

            PlaybackControl.UndoEnable( true );       //================== Enable undo
            PlaybackControl.SetRewindOnEndOfPlayback( true );

            // Without a window handle only the output device, undo and rewind settings are
            // applied; the waveform analyzer and sound preload are skipped.
            if ( !windowHandleForWaveform.HasValue) {
                return;
            }

            //------------------------------------------------------------------
            // Create audio analyzer,
            // (skip if you don't need waveform preview).
            //------------------------------------------------------------------
            if ( PlaybackControl.DisplayWaveformAnalyzer != null ) {
                // Any existing analyzer is freed and destroyed before Create is called, so each
                // call rebuilds the analyzer on the given window and boundary.
                PlaybackControl.DisplayWaveformAnalyzer.FreeMemory();
                PlaybackControl.DisplayWaveformAnalyzer.Destroy();
            }
            PlaybackControl.DisplayWaveformAnalyzer?.Create(
                windowHandleForWaveform.Value,
                boundary.Left, boundary.Top, boundary.Width, boundary.Height );


            //------------------------------------------------------------------
            // Customize the playback waveform appearance
            // (Skip, if you don't need to remove scrollbars, rulers, etc. and 
            // don't need stereo-look)
            //------------------------------------------------------------------
            var waveformSettings = new WANALYZER_WAVEFORM_SETTINGS();
            var scrollbars = new WANALYZER_SCROLLBARS_SETTINGS();
            var rulers = new WANALYZER_RULERS_SETTINGS();
            Font rulersFont = null;
            // The current settings are read first so that only the fields changed below differ
            // from what the analyzer already had.
            PlaybackControl.DisplayWaveformAnalyzer?.SettingsWaveGet( ref waveformSettings );
            PlaybackControl.DisplayWaveformAnalyzer?.SettingsScrollbarsGet( ref scrollbars );
            PlaybackControl.DisplayWaveformAnalyzer?.SettingsRulersGet( ref rulers, ref rulersFont );

            // Use mono-visualization on the preview monitor.
            // Using stereo-view by default can be very misleading, because showing stereo in mono-look.
            waveformSettings.nStereoVisualizationMode =
                enumWaveformStereoModes.WANALYZER_WAVEFORM_ST_COMBINE;
            // Hide scrollbars 
            scrollbars.bVisibleBottom = false; // horizontal
            scrollbars.bVisibleTop = false;
            // Hide rulers 
            rulers.bVisibleBottom = false; //time rulers
            rulers.bVisibleTop = false;
            rulers.bVisibleLeft = false; //pitch ruler
            rulers.bVisibleRight = false;

            PlaybackControl.DisplayWaveformAnalyzer?.SettingsWaveSet( waveformSettings );
            PlaybackControl.DisplayWaveformAnalyzer?.SettingsScrollbarsSet( scrollbars );
            PlaybackControl.DisplayWaveformAnalyzer?.SettingsRulersSet( rulers, rulersFont );

            PlaybackControl.EnableSoundPreloadForPlayback( true );
            PlaybackControl.DisplayWaveformAnalyzer?.Refresh();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize the <see cref="AudioSoundSuite"/> controls.
        /// </summary>
        private void ConfigureAudioSoundSuite()
        {
            //------------------------------------------------------------------
            // Set the audio input device.
            //------------------------------------------------------------------
            if ( RecorderControl != null ) {
                // The handler only writes the default input device to debug output and changes
                // nothing.
                RecorderControl.Load += ( sender, args ) =>
                {
                    var defaultLine = RecorderControl.GetInputDeviceDesc( 0 );
                    Debug.WriteLine( $"Default Input: {defaultLine}" );
                };
            }

            PlaybackControl?.InitEditor();
        }

        /// <summary>
        /// Configure the input characteristics.
        /// </summary>
        private void SetInputDeviceCharacteristics()
        {
            // Starts from the device's default channel and switches to the first channel whose
            // name contains "Microphone". The match is case-sensitive, and if nothing matches the
            // default channel is kept.
            var channelIndex = RecorderControl.GetInputDeviceChannelDefault( CurrentInputDeviceId );
            var channelsCount = RecorderControl.GetInputDeviceChannelsCount( CurrentInputDeviceId );
            for ( short i = 0; i < channelsCount; i++ ) {
                var channelDesc = RecorderControl.GetInputDeviceChannelDesc( CurrentInputDeviceId, i );
                if ( channelDesc.Contains( "Microphone" ) ) {
                    channelIndex = i;
                    break;
                }
            }


            
            // The recorder must be switched to the chosen device before InitRecorder is called
            // with that device's channel index.
            RecorderControl.ChangeInputDevice( CurrentInputDeviceId );
            
            RecorderControl.InitRecorder( CurrentInputDeviceId, channelIndex );

            RecorderControl.EnableAutoGainController( true );

            //------------------------------------------------------------------
            // Apply a recommended starting volume the first time only.
            //------------------------------------------------------------------
            if ( !Change.ToBool( GlobalVar.Instance.AppSettings.VolumeInitialized ) ) {
                RecorderControl.SetInputDeviceChannelVolume( CurrentInputDeviceId, channelIndex, 35 );
                GlobalVar.Instance.AppSettings.VolumeInitialized = "true";
            }

            // These replace the fixed values from SetRecorderDefaults.
            // SilenceTimeoutThresholdSeconds already holds milliseconds (15 s becomes 15000).
            RecorderControl.SilenceMinLength = GlobalVar.Instance.AppSettings.SilenceTimeoutThresholdSeconds;
            RecorderControl.SilenceThreshold = GlobalVar.Instance.AppSettings.SilenceThresholdLevel;
        }

        /// <summary>
        /// Set the input device to use for the function.
        /// </summary>
        /// <remarks>
        /// Defaults to the configured USB telephone device, otherwise defaults to 0.
        /// </remarks>
        public void SetInputDeviceId()
        {
            // The product name set by the caller takes precedence; the app.config value is read
            // only when it is null or empty.
            if ( string.IsNullOrEmpty( RecordingDeviceProductName ) ) {
                RecordingDeviceProductName = ConfigurationManager.AppSettings["USBTelephoneDeviceName"];
            }

            short recordingDeviceId = -1;

            var inputDevicesCount = RecorderControl.GetInputDevicesCount();
            for ( short i = 0; i < inputDevicesCount; i++ ) {
                // The first device whose description contains the name is used. If the name is
                // empty, Contains matches every description, so device 0 is chosen without
                // DefaultedToInputDeviceZero being set.
                if ( RecordingDeviceProductName != null && RecorderControl.GetInputDeviceDesc( i ).Contains( RecordingDeviceProductName ) ) {
                    recordingDeviceId = i;
                    break;
                }
            }

            // When nothing matches, device 0 is used and DefaultedToInputDeviceZero is set. That
            // flag is never cleared here, so once true it stays true for the life of this
            // instance.
            if ( recordingDeviceId == -1 ) {
                recordingDeviceId = 0;
                DefaultedToInputDeviceZero = true;
            }

            CurrentInputDeviceId = recordingDeviceId;
        }

        /// <summary>
        /// Initialize the sound system on the output device and set its volume.
        /// </summary>
        private void SetOutputDeviceCharacteristics()
        {
            //------------------------------------------------------------------
            // Stream client callback.
            // Opens MIC device only when there is at least one active stream
            // or one active mixer.
            // Must be False (usally) when creating vocal-remover. Should be 
            // True for other FX, if audio FX done concurrently with record 
            // (use audio input from MIC as source ). Should be False for other
            // FX, if audio FX done in already recorded file with no record 
            // (use audio input from WAV file as source ).
            //------------------------------------------------------------------
            MasterControl.InitSoundSystem( 1, CurrentOutputDeviceId, 0, 0, 0 );
            MasterControl.SetPlayerVolume( 0, GlobalVar.Instance.AppSettings.DisclaimerVolume );
        }

        /// <summary>
        /// Set the output device to use.
        /// </summary>
        private void SetOutputDeviceId()
        {
            // Looks in three places, in order: the saved user setting, then app.config, then the
            // system device at index 0. Only that last fallback is written back to user settings.
            AudioOutputDeviceProductName = GlobalVar.Instance.AppSettings.AudioOutputSource;
            if ( string.IsNullOrEmpty( AudioOutputDeviceProductName ) ) {
                AudioOutputDeviceProductName = ConfigurationManager.AppSettings["PlaybackDeviceName"];
            }

            if ( string.IsNullOrEmpty( AudioOutputDeviceProductName ) ) {
                AudioOutputDeviceProductName = DefaultOutputDevice;
                GlobalVar.Instance.AppSettings.AudioOutputSource = DefaultOutputDevice;
            }

            short outputDeviceId = -1;
            var outputDevicesCount = RecorderControl.GetOutputDevicesCount();
            for ( short i = 0; i < outputDevicesCount; i++ ) {
                if ( RecorderControl.GetOutputDeviceDesc( i ).Contains( AudioOutputDeviceProductName ) ) {
                    outputDeviceId = i;
                    break;
                }
            }

            // When no output device description contains the name, device 0 is used.
            if ( outputDeviceId == -1 ) {
                outputDeviceId = 0;
            }

            CurrentOutputDeviceId = outputDeviceId;
        }

        /// <summary>
        /// Change the output device.
        /// </summary>
        /// <param name="selectedDeviceId"> 
        /// Selected output device. 
        /// </param>
        public void SetOutputDevice( short selectedDeviceId )
        {
            PlaybackControl.OutputDeviceSet( selectedDeviceId );
        }


        /// <summary>
        /// Set the RecorderControl defaults.
        /// </summary>
        private void SetRecorderDefaults()
        {
            // Device 0 with channel -1 gives a starting state; SetInputDeviceCharacteristics later
            // calls InitRecorder again with the device and channel actually chosen.
            RecorderControl.InitRecorder( 0, -1 );

            //------------------------------------------------------------------
            // Configure the recording device.
            //------------------------------------------------------------------
            RecorderControl.DiscardSilence = true;
            // These silence values last only until SetInputDeviceCharacteristics replaces them
            // with the user settings.
            RecorderControl.SilenceMinLength = 9000;
            RecorderControl.SilenceThreshold = 3000;
        }
        /// <summary>
        /// Set the volume for the recording device; currently does nothing.
        /// </summary>
        private void SetRecordingVolume()
        {
        }
        #endregion

        public TimeSpan GetRecordingDuration()
        {
            // Returns 600 seconds whenever the reported duration is 12 hours (43,200,000 ms) or
            // more.
            TimeSpan recDuration = TimeSpan.FromSeconds( 600.0 );

            // Only look at recordings less than 12 hours
            // Ignore all other timecode recording lenghths
            if ( RecorderControl.RecordedSound.GetDuration() < 43200000 ) {
                var recordingDuration = RecorderControl.RecordedSound.GetDuration();
                // A negative duration is logged as a failure but is still converted, so callers
                // can receive a negative TimeSpan.
                if ( recordingDuration < 0 ) {
                    DiagnosticLog.AddToDiagnosticLog( 
                        nameof( AudioSoundSuite ),
                        nameof(GetRecordingDuration),
                        $@"{{""recordingDurationFailed"": ""{RecorderControl.LastError}""}}" );
                }
                recDuration = TimeSpan.FromMilliseconds( recordingDuration );
            }

            return recDuration;
        }

        public short GetInputDeviceChannelDefault()
        {
            return RecorderControl.GetInputDeviceChannelDefault( CurrentInputDeviceId );
        }

        public void ResetAudioEngine()
        {
            RecorderControl.ResetEngine();
        }

        /// <summary>
        /// This method resets the recording control after a disclaimer has finished playing.
        /// </summary>
        public void ResetAudioControl()
        {
            RecorderControl.ResetControl( CurrentInputDeviceId, GetInputDeviceChannelDefault() );
        }

        /// <summary>
        /// This method resets the playback control after a disclaimer has finished playing.
        /// </summary>
        public void ResetPlaybackControl()
        {
            PlaybackControl.ResetControl();
        }

        public void SetPlaybackWaveformResolution( enumAnalyzerResolutions resolution )
        {
            var generalSettings = new WANALYZER_GENERAL_SETTINGS();
            PlaybackControl.DisplayWaveformAnalyzer?.SettingsGeneralGet( ref generalSettings );
            generalSettings.nResolution = resolution;
            generalSettings.bAppearance3d = false;
            PlaybackControl.DisplayWaveformAnalyzer?.SettingsGeneralSet( generalSettings );
        }

        public bool IsDeviceAvailable( string deviceName, bool shouldEnumerateDevices )
        {
            if ( shouldEnumerateDevices ) {
                // Devices are enumerated only when asked; otherwise the list from the last
                // enumeration is read.
                RecorderControl.CoreAudioDevices.Enum( AudioSoundRecorder.enumCoreAudioDeviceStates.COREAUDIO_DEVSTATE_ACTIVE );
            }

            short deviceCount = 0;
            RecorderControl.CoreAudioDevices.CountGet( AudioSoundRecorder.enumCoreAudioDataFlows.COREAUDIO_DATAFLOW_CAPTURE, ref deviceCount );

            for ( int i = 0; i < deviceCount; i++ ) {
                var curDevice = RecorderControl.CoreAudioDevices.DescGet(
                    AudioSoundRecorder.enumCoreAudioDataFlows.COREAUDIO_DATAFLOW_CAPTURE,
                    i,
                    AudioSoundRecorder.enumCoreAudioDeviceNames.COREAUDIO_DEVNAMEID_FRIENDLY );

                // The match ignores case. An equal name always also contains itself, so the
                // equality test adds no extra cases.
                if ( curDevice.ToLower().Contains( deviceName.ToLower() ) || curDevice.ToLower() == deviceName.ToLower() ) {
                    // Starts as unplugged, so if StatusGet fails to write a status the device
                    // counts as not available.
                    var status = AudioSoundRecorder.enumCoreAudioDeviceStates.COREAUDIO_DEVSTATE_UNPLUGGED;
                    RecorderControl.CoreAudioDevices.StatusGet( AudioSoundRecorder.enumCoreAudioDataFlows.COREAUDIO_DATAFLOW_CAPTURE, i, ref status );
                    if ( status == AudioSoundRecorder.enumCoreAudioDeviceStates.COREAUDIO_DEVSTATE_ACTIVE ) {
                        return true;
                    }
                }
            }

            return false;
        }

        public void MergeAudioFiles( string file1, string file2 )
        {
            // Each file is added whole (from 0 to the end, -1) at 100 volume, in the order file1
            // then file2. A failure is only logged and is not passed back to the caller.
            PlaybackControl.AppendAutomationItemAddFromFile( file1, 0, -1, 100.0f );
            PlaybackControl.AppendAutomationItemAddFromFile( file2, 0, -1, 100.0f );

            if ( PlaybackControl.AppendAutomationExecute() != AudioSoundEditor.enumErrorCodes.ERROR_SUCCESS ) {
                DiagnosticLog.AddToDiagnosticLog(
                    nameof(AudioSoundSuite),
                    nameof(MergeAudioFiles),
                    $"{{\"mergeAudioFilesFailed\": \"{PlaybackControl.LastError}\"}}" );
            }
        }
    }
}
