/*
 * Queue message for one audio conversion: source and output paths, source and target formats,
 * target bit rate and tracking number.
 */
namespace Trace.Common.Queues.Messages
{
    public class AudioConversionMessage
    {
        public string SourceFilePath { get; set; }

        public int TrackingNumber { get; set; }

        public string ConvertFromAudioFormatType { get; set; }

        public string ConvertToAudioFormatType { get; set; }

        public string OutputFilePath { get; set; }

        /// <summary>
        /// Defaults to true, as does DeleteSourceFileAfterConversion.
        /// </summary>
        public bool MoveToTransactionFolder { get; set; } = true;

        public int ConvertToBitRate { get; set; }

        public bool DeleteSourceFileAfterConversion { get; set; } = true;
    }
}
