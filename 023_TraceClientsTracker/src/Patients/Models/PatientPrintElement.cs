using System;
using System.Collections.ObjectModel;

namespace Trace.Clients.Tracker.Patients.Models
{
    /// <summary>
    /// One patient of a transaction to print or split out. A null PatientNumber means the
    /// transaction has no virtual patients; a null PageRange means every page of the file.
    /// </summary>
    [Serializable]
    public class PatientPrintElement
    {
        public int TrackingNumber { get; set; }

        public int? PatientNumber { get; set; }

        public Collection<int> PageRange { get; set; }
    }
}
