/*
 * Maps each RecordTypeEnum value to its short database code string. Any value without a case
 * throws, so callers get either a known code or an exception, never null.
 */
using System;

namespace Trace.Clients.Tracker.Records
{
    public static class Enumerations
    {
        /// <summary>
        /// Gets the database code associated with the specified record type.
        /// </summary>
        public static string GetDbCode(RecordTypeEnum recordType)
        {
            switch (recordType)
            {
                case RecordTypeEnum.All: return "!ALL";
                case RecordTypeEnum.AutomatedCall: return "A";
                case RecordTypeEnum.VoiceAnywhere: return "MC";
                case RecordTypeEnum.VoiceOnDemand: return "VMC";
                case RecordTypeEnum.FaxCertAll: return "F!ALL";
                // FaxInbound, FaxInDoneOnly and FaxInNewOnly all return "FCI", so a code cannot be
                // mapped back to a single record type.
                case RecordTypeEnum.FaxInbound: return "FCI";
                case RecordTypeEnum.FaxInDoneOnly: return "FCI";
                case RecordTypeEnum.FaxInNewOnly: return "FCI";
                case RecordTypeEnum.FaxOutbound: return "FC";
                case RecordTypeEnum.FaxArchivePaper: return "FCA";
                case RecordTypeEnum.GaltaTec: return "SK";
                case RecordTypeEnum.VoiceAutoRecord: return "CCM";
                case RecordTypeEnum.VoiceAutoRecordSegmented: return "CCD";
                case RecordTypeEnum.Forms: return "FM";
                case RecordTypeEnum.VoiCentral: return "SC";
                case RecordTypeEnum.Document: return "DOC";
                // Any enum member added without a case here, or an out-of-range integer cast to
                // the enum, ends up in this branch and throws ArgumentException naming the value.
                default:
                    throw new ArgumentException("Unexpected record type! Did you add a new one and forget to update this method? Passed in: " + recordType.ToString(), "recordType");
            }
        }
    }
}
