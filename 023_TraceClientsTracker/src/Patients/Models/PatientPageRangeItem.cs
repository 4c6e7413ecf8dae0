using System;

namespace Trace.Clients.Tracker.Patients.Models
{
    /// <summary>
    /// The pages of a split fax that belong to one patient, as stored in VCPatientPages.
    /// </summary>
    [Serializable]
    public class PatientPageRangeItem
    {
        public int TrackNo { get; set; }

        public int PatientNo { get; set; }

        public string PageRange { get; set; }
    }
}
