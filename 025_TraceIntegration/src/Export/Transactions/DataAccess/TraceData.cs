using LandaRen.Core.Servers;

namespace Trace.Integration.Export.Transactions.DataAccess
{
    /// <summary>
    /// Transaction data the export reads besides the patient.
    /// </summary>
    public class TraceData
    {
        public TraceData(Server currentServer)
        {
            CurrentServer = currentServer;
        }

        private Server CurrentServer { get; }

        /// <summary>
        /// The page range assigned to the patient, e.g. "1-3,5"; null when none is stored.
        /// </summary>
        public string GetPatientPages(int trackingNumber, int patientNumber)
        {
            var dataAccess = new Common.Patients.DataAccess.PatientDataAccess(CurrentServer.AldavoDb);
            return dataAccess.GetPatientPageAssignment(trackingNumber, patientNumber);
        }
    }
}
