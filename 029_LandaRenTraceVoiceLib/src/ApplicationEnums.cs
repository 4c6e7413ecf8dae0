using System;

namespace LandaRen.TraceVoice.Lib
{
    /// <summary>
    /// Starts at 1, so the default value 0 of an unset field matches no status.
    /// </summary>
    public enum RecordingStatusEnum
    {
        Unsaved = 1,
        SavedOffline = 2,
        Saved = 3
    }

    /// <summary>
    /// Stored through UserSettingsEnum.ViewMode and ApplicationSettingsEnum.ViewMode, so
    /// renumbering breaks saved modes.
    /// </summary>
    public enum ViewMode
    {
        FullMode = 0,
        IndexingMode = 1,
        MiniMode = 2,
        QuickIndexingMode = 3
    }

    /// <summary>
    /// Values double as StandardField.FieldID numbers and must not be renumbered.
    /// </summary>
    public enum StandardFieldEnum
    {
        LastName = 1,
        FirstName = 2,
        Account = 3,
        MRN = 4,
        DateOfBirth = 5,
        Payer = 6,
        Insurance = 7,
        AdmitDate = 8
        
    }

    /// <summary>
    /// Numbers act as setting keys; add new ones at the end rather than reusing a number.
    /// </summary>
    public enum UserSettingsEnum
    {
        //Settings
        LocalWebServiceUrl = 1,
        ServerID = 2,
        SilenceTimeoutSeconds = 3,
        PlayDisclaimerAutomatically = 4,
        DisclaimerVolume = 5,
        SelectedDisclaimerFile = 6,
        SilenceThresholdLevel = 7,
        AutoSave = 8,
        RecordingSource = 9,
        AudioOutputSource = 10,
        AlwaysOnTop = 11,
        RecordingReminderSeconds = 12,
        RememberPassphrase = 13,
        /// <summary>
        /// Its value is only meant to be kept when RememberPassphrase is set.
        /// </summary>
        Passphrase = 14,
        PauseTimeoutSeconds = 15,
        AppendMode = 16,
        AutoRecordMode = 17,
        AutoRecordAutoSave = 18,
        ViewMode = 19,
        AutoRecordAllowClose = 20,
        CustomUrlIntegrationOn = 21,
        VolumeInitialized = 22,
        InternalMicrophoneName = 23,
        AutomaticLogin = 24,
        ShouldDisplayApplicationAsTopMost = 25,
        RecordingSilenceDetectionThreshold = 26,
        SilenceTimeoutThreshold = 27,
        RecordingSourceName = 28,
        RecordingSilenceDetectionSeconds = 29
       
    }

    /// <summary>
    /// Starts at 0, so an unset value reads as TraceVoice.
    /// </summary>
    public enum ApplicationEnum
    {
        TraceVoice = 0,
        AllCallIndexing = 1
    }
  
    /// <summary>
    /// Has its own numbering; ViewMode and ServerID differ here from UserSettingsEnum, so keys from
    /// the two enums cannot be mixed.
    /// </summary>
    public enum ApplicationSettingsEnum
    {
        // url for the main hosted web service
        HostedWebServiceUrl = 1,

        // values for Proxy Type are (1 = No Proxy, 2 = System Default Proxy, 3 = custom proxy settings)
        ProxyType = 2,

        // name of the custom proxy server
        ProxyServerName = 3,

        // custom username for the proxy server
        ProxyUserName = 4,

        // custom user password for the proxy server, encrypted
        ProxyPassword = 5,

        // specifies what form appears on start up
        StartupApplication = 6,

        // IP address for the FTP server to use if override is on
        FTPIPAddressOverride = 7,

        // username to use to gain access to the FTP server to use if override is on
        FTPUsernameOverride = 8,

        // password to use to gain access to the FTP server to use if override is on, encrypted
        FTPPasswordOverride = 9,

        //Port to connect to the FTP server to use if override is on
        FTPPortOverride = 10,

        // remembers the mode the user is in
        ViewMode = 11,

        // overridden local web service url
        LocalWebServiceUrl = 12,

        // last selected location
        ServerID = 13,

        // url of the voice web service, as the client and the settings program read and write it
        WebServiceUrl = 14,

        // values are those of ProxyEnum (1 = No Proxy, 2 = System Default Proxy, 3 = user defined proxy)
        ProxyAvailability = 15,

        // name of the user defined proxy server
        ProxyName = 16,

        // key that decrypts the patient data of EHR launch links
        EpicURLProtocolKey = 17,

        // data source setting, carried over from the Program Files settings of older installs
        ApplicationDataSource = 18,

        // metadata version entry, written empty with the defaults
        MetadataManualVersion = 19,

    }

    /// <summary>
    /// Matches the numbers listed for the ProxyType setting: 1 none, 2 system default, 3 custom.
    /// </summary>
    public enum ProxyEnum
    {
        None = 1,
        Default = 2,
        UserDefined = 3
    }
}
