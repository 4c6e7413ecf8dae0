/*
 * A plain data holder for one recording, with no logic of its own. It carries the patient's name
 * and date of birth, account, MRN and policy numbers, insurance company, admit and creation dates,
 * who indexed it, the recorded file's server path and an integer tracking number.
 */
using System;

namespace LandaRen.TraceVoice.Lib
{
    public class Recording
    {
        public string AccountNumber { get; set; }
        public DateTime AdmitDate { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateOfBirth { get; set; }
        public string FirstName { get; set; }
        public string IndexedBy { get; set; }
        public string InsuranceCompanyName { get; set; }
        public string LastName { get; set; }
        public string MRNNumber { get; set; }
        public string PolicyNumber { get; set; }
        public string RecordedFileServerPath { get; set; }
        public int TrackingNumber { get; set; }
    }
}
