using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using Dapper;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Common.Records
{
    /// <summary>
    /// Processing time rows that reports read for connection (EditConnection) transactions. When a
    /// transaction is split, its children take over its index date and its own row goes.
    /// </summary>
    public class ProcessingTimes
    {
        private Server CurrentServer { get; }

        public ProcessingTimes(Server currentServer, ITrackerConfiguration config)
        {
            CurrentServer = currentServer;
        }

        /// <summary>
        /// Gives every new transaction the index date of the source transaction.
        /// </summary>
        public void SetIndexDateFromSource(Collection<int> trackingNumbers, int sourceTrackingNumber)
        {
            using (var conn = new SqlConnection(CurrentServer.AldavoDb.SanitizeConnectionString()))
            {
                foreach (var trackingNumber in trackingNumbers)
                {
                    conn.Execute("ProcessingTimes_SetIndexDateFromSource",
                        new { TrackingNumber = trackingNumber, SourceTrackingNumber = sourceTrackingNumber },
                        commandType: CommandType.StoredProcedure);
                }
            }
        }

        public void DeleteTrackingNumber(int trackingNumber)
        {
            using (var conn = new SqlConnection(CurrentServer.AldavoDb.SanitizeConnectionString()))
            {
                conn.Execute("ProcessingTimes_Delete", new { TrackingNumber = trackingNumber },
                    commandType: CommandType.StoredProcedure);
            }
        }
    }
}
