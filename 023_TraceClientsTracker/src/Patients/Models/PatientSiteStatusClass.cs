using System;

namespace Trace.Clients.Tracker.Patients.Models
{
    /// <summary>
    /// Site status of a patient visit, read for patient reconcile.
    /// </summary>
    [Serializable]
    public class PatientSiteStatusClass
    {
    }
}
