/*
 * Carries the values needed to create one patient record: tracking and patient numbers, name,
 * birth and admit dates, record, insurance and account identifiers, custom field entries, and the
 * user and application the request comes from.
 */
using System;
using Trace.Common.CustomFields;
using LandaRen.Core;

namespace Trace.Common.Patients.Models
{
    public class CreatePatientDataItem
    {
        public int trackingNumber { get; set; }
        public int patientNumber { get; set; }
        public string patientFirstName { get; set; }
        public string patientLastName { get; set; }
        public DateTime? patientDob { get; set; }
        public string medicalRecordNumber { get; set; }
        public DateTime? admitDate { get; set; }
        public string insuranceId { get; set; }
        public string insurancePayer { get; set; }
        public string accountNumber { get; set; }
        public System.Collections.Generic.List<CustomFieldEntry> customFieldData { get; set; }
        public string userId { get; set; }
        public ApplicationEnum? applicationId { get; set; }
    }
}
