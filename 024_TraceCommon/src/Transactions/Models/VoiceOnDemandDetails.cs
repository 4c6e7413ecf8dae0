/*
 * A Serializable holder for call details, durations, the entering person's name, team and date,
 * plus an IsEmpty flag.
 */
using System;
using LandaRen.Core;
using Trace.Common.Transactions.DataAccess;
using LandaRen.Core.Utilities;
using Dapper;
using Trace.Common.Transactions.Models;

namespace Trace.Common.Transactions.Models
{
    [Serializable()]
    public class VoiceOnDemandDetails
    {
        public string CallInformation { get; set; }
        public string CallType { get; set; }
        /// <summary>
        /// CallDuration and RecordingLength are separate spans, so the two values can differ for
        /// the same call.
        /// </summary>
        public TimeSpan CallDuration { get; set; }
        public TimeSpan RecordingLength { get; set; }
        public string EnteredByFirstName { get; set; }
        public string EnteredByLastName { get; set; }
        public string TeamName { get; set; }
        public DateTime TransactionDate { get; set; }
        public bool IsEmpty { get; set; }
    }
}
