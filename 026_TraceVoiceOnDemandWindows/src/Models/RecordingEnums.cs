namespace Trace.VoiceOnDemand.Windows.Models
{
    public enum PatientIndexingType
    {
        New = 1,

        Manual = 2,

        PatientSystem = 3,

        // A visit of the Trace server; saved, like a manual one, under its VisitID.
        ServerTransfer = Manual
    }

    public enum VoiceTransactionType
    {
        Phone = 1,
        FaceToFace = 2,

        // A new recording from the USB telephone or from a PC microphone.
        NewPhone = Phone,
        NewPc = FaceToFace
    }

    public enum SavedState { New = 1, AudioUploaded = 2, TransactionCreated = 3 }
}
