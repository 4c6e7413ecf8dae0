/*
 * Holds one recording's track number, patient name parts, MRN, insurance, account and policy
 * numbers, call duration and dates, with no behavior of its own.
 */
using System;

namespace LandaRen.TraceVoice.Lib.ServiceObjects
{
    public class TraceRecordingInfo
    {
        public int TrackNo { get; set; }
        public string PatientName { get; set; }
        public string PatLastName { get; set; }
        public string PatFirstName { get; set; }
        public string PatMRNo { get; set; }
        /// <summary>
        /// Nullable, so an unknown date stays null rather than a default DateTime.
        /// </summary>
        public DateTime? PatDOB { get; set; }
        public string InsuranceCompanyName { get; set; }
        public DateTime? AdmitDate { get; set; }
        public string PatAccountNo { get; set; }
        public string PolicyNo { get; set; }
        public DateTime? CreateDate { get; set; }
        public string CallDuration { get; set; }
    }
}
