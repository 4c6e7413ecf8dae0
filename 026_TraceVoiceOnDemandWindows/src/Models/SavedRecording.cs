/*
 * Bundles service recording data with the names of its transaction file and its audio file.
 */
using LandaRen.TraceVoice.Lib.ServiceObjects;

namespace Trace.VoiceOnDemand.Windows.Models
{
    public class SavedRecording
    {
        public RecordingData RecordingData { get; set; }
        public string TransactionFilename { get; set; }
        public string AudioFilename { get; set; }
    }
}
