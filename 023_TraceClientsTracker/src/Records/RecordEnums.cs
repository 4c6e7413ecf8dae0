using System;

namespace Trace.Clients.Tracker.Records
{
    /// <summary>
    /// Record types a search can be limited to; Enumerations.GetDbCode gives the TranType code of
    /// each.
    /// </summary>
    [Serializable]
    public enum RecordTypeEnum
    {
        All,
        AutomatedCall,
        VoiceAnywhere,
        VoiceOnDemand,
        FaxCertAll,
        FaxInbound,
        FaxInDoneOnly,
        FaxInNewOnly,
        FaxOutbound,
        FaxArchivePaper,
        GaltaTec,
        VoiceAutoRecord,
        VoiceAutoRecordSegmented,
        Forms,
        VoiCentral,
        Document
    }

    /// <summary>
    /// The standard fields a search filter can test.
    /// </summary>
    [Serializable]
    public enum StandardSearchFieldTypeEnum
    {
        Unknown,
        OcrTextSearch,
        OcrTextSearchConfidence,
        PatientDateOfBirth,
        MedicalRecordNumber,
        AccountNumber,
        InsuranceID,
        PayerID,
        TrackingNumber,
        PatientNameFirstLast,
        PatientLastName,
        PatientFirstName,
        RecordType,
        User,
        Group,
        FaxInGroup,
        Comments,
        FaxOutbound,
        FaxInbound,
        AdmitDate,
        Team,
        ActiveCommentType,
        PatientSystemIndexed,
        FaxCertSender,
        VoiceAutoRecordReceivedFrom,
        VoiceAutoRecordSentTo,
        CustomField,
        IsIndexed,
        IsArchived,
        ExportStatus,
        Hl7PatientStatus,
        Hl7ServiceCode,
        EpicHar,
        IsSnoozed,
        SnoozeDateTime,
        CompletedOnDateTime,
        IsReserved,
        ReservedUser,
        IsUrgent,
        FaxSourceNumber,
        WorkflowQueueId,
        TransactionStateChange
    }

    /// <summary>
    /// How a filter compares the field with its value.
    /// </summary>
    [Serializable]
    public enum FilterComparableOperatorEnum
    {
        Equal,
        NotEqual,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual,
        Between,
        NotBetween,
        StartsWith,
        EndsWith,
        IsTrue,
        IsFalse,
        IsBlank,
        IsBlankOrEqual
    }

    /// <summary>
    /// The kind of value a search field holds, which decides which comparison value is read.
    /// </summary>
    [Serializable]
    public enum SearchFieldFormatEnum
    {
        Text,
        Date,
        DateRange,
        Boolean,
        Integer,
        Number,
        Phone,
        Dropdown,
        LargeList
    }

    /// <summary>
    /// A time frame counted back from the current time; NotRelative uses the dates given.
    /// </summary>
    [Serializable]
    public enum SearchRelativeTimeFrameEnum
    {
        NotRelative,
        TodayOnly,
        LastDay,
        LastThreeDays,
        LastWeek,
        LastTwoWeeks,
        LastThirtyDays,
        LastSixtyDays,
        LastNinetyDays,
        LastOneEightyDays,
        LastYear,
        Last18Months,
        AtAnyTime
    }

    /// <summary>
    /// The notifications a notification search looks for.
    /// </summary>
    [Serializable]
    public enum NotificationSearchType
    {
        Inbound,
        Failed
    }
}
