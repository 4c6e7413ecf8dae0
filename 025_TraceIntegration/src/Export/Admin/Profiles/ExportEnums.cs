using System;

namespace Trace.Integration.Export.Admin.Profiles
{
    /// <summary>
    /// File written for each exported item (settings column ExportFileType).
    /// </summary>
    public enum ExportFileTypeEnum
    {
        Tiff = 1,
        Pdf = 2,
        ZipTiff = 3,
        ZipPdf = 4
    }

    /// <summary>
    /// Where the exported files go (settings column TransferMethod); 1 is also the value used when
    /// the column holds nothing readable.
    /// </summary>
    public enum TransferMethodEnum
    {
        Folder = 1,
        Ftp = 2
    }

    /// <summary>
    /// When transactions enter the transfer queue (settings column ProcessingMode).
    /// </summary>
    public enum ProcessingModeEnum
    {
        OnCreation = 1,
        OnIndexing = 2,
        OnDemand = 3
    }

    /// <summary>
    /// The same ProcessingMode column as seen by the manual export checks: a Bundle profile exports
    /// whole transactions as they are created, a Manual one only what users submit.
    /// </summary>
    public enum ExportModeEnum
    {
        Bundle = ProcessingModeEnum.OnCreation,
        Manual = ProcessingModeEnum.OnDemand
    }

    /// <summary>
    /// Transaction kinds a profile fills the queue with (settings column IncludeTransactionTypes).
    /// Flags, so that ToString gives the comma-separated names the queue fill splits again.
    /// </summary>
    [Flags]
    public enum TransactionTypes
    {
        FaxCertInbound = 1,
        FaxCertOutbound = 2,
        GaltaTec = 4,
        Document = 8,
        VoiceAnywhere = 16,
        VoiceAutoRecord = 32,
        VoiceFaceToFace = 64,
        VoiceImported = 128,
        VoiceOnDemand = 256
    }

    /// <summary>
    /// Which patient data an on-indexing profile follows (settings column IncludePatientTypes).
    /// </summary>
    public enum PatientDetailTypes
    {
        UserEntered = 1,
        PatientSystem = 2,
        All = 3
    }

    /// <summary>
    /// Applications a profile lets users export by hand, read from IncludeTransactionTypes.
    /// </summary>
    [Flags]
    public enum AllowedTransactionType
    {
        Inpatient = 1,
        Radiology = 2,
        Cardiology = 4,
        Telephony = 8,
        CodeStatus = 16,
        Plan = 32,
        Progress = 64,
        Nutrition = 128,
        General = 256
    }

    /// <summary>
    /// Patients a profile lets users export by hand, read from IncludePatientTypes.
    /// </summary>
    [Flags]
    public enum AllowedPatientType
    {
        Outpatient = 1,
        Inpatient = 2
    }
}
