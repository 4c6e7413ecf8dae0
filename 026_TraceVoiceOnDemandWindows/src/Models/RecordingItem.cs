/*
 * Describes one recording by its tracking number, with its length both without and with pauses,
 * its transaction type, file path and saved state.
 */
using System;

namespace Trace.VoiceOnDemand.Windows.Models
{
    public class RecordingItem
    {
        public int TrackingNumber { get; set; }
        public TimeSpan RecordingDuration { get; set; }
        public TimeSpan RecordingDurationWithPauses { get; set; }
        public VoiceTransactionType TransactionType { get; set; }
        public string TransactionFilePath { get; set; }
        public SavedState TransactionState { get; set; }
    }
}
