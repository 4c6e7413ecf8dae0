/*
 * Queue request to create a patient in an EMR, keyed by tracking and patient number. Date of birth
 * and both visit ids are nullable, so they can be left out.
 */
using System;

namespace Trace.Common.Queues.Messages
{
    public class QueuePatientCreateToEmrRequest
    {
            public string AccountNumber { get; set; }
            public DateTime? DateOfBirth { get; set; }
            public string FirstName { get; set; }
            public int? Hl7VisitId { get; set; }
            public string LastName { get; set; }
            public string MedicalRecordNumber { get; set; }
            public int PatientNumber { get; set; }
            public int TrackingNumber { get; set; }
            public int? VisitId { get; set; }
            public string Gender { get; set; }
    }
}
