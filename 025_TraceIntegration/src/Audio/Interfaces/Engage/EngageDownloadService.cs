using System;
using System.IO;
using System.ServiceModel;

namespace Trace.Integration.EngageDownloadService
{
    /// <summary>
    /// Where the recorder looks for the recording.
    /// </summary>
    public enum SearchLocation
    {
        Cache
    }

    public enum VoiceFileFormat
    {
        Mp3Format
    }

    /// <summary>
    /// Names one recording of the Engage recorder by its uid, port and end time.
    /// </summary>
    [MessageContract]
    public class DownloadRequest
    {
        [MessageBodyMember(Order = 1)] public SearchLocation Location { get; set; }
        [MessageBodyMember(Order = 2)] public VoiceFileFormat FileFormat { get; set; }
        [MessageBodyMember(Order = 3)] public bool GSMEncoding { get; set; }
        [MessageBodyMember(Order = 4)] public bool AGC { get; set; }
        [MessageBodyMember(Order = 5)] public bool BeepToneFilter { get; set; }
        [MessageBodyMember(Order = 6)] public bool BypassDecoding { get; set; }
        [MessageBodyMember(Order = 7)] public string UID { get; set; }
        [MessageBodyMember(Order = 8)] public string Port { get; set; }
        [MessageBodyMember(Order = 9)] public DateTime UtcEndTime { get; set; }
    }

    /// <summary>
    /// The outcome in the headers and the recording itself as the streamed body.
    /// </summary>
    [MessageContract]
    public class DownloadResponse
    {
        [MessageHeader] public bool Sucess { get; set; }
        [MessageHeader] public int ErrorCode { get; set; }
        [MessageHeader] public string ErrorMessage { get; set; }
        [MessageHeader] public string FileName { get; set; }
        [MessageBodyMember] public Stream FileByteStream { get; set; }
    }

    /// <summary>
    /// Download service of the Engage call recorder.
    /// </summary>
    [ServiceContract]
    public interface IDownloadService
    {
        [OperationContract]
        DownloadResponse DownloadVoiceFile(DownloadRequest request);
    }
}
