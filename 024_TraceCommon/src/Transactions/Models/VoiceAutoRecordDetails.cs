/*
 * Holds call timing, caller number, state, a name and a team for one recorded call, plus an
 * IsEmpty flag.
 */
using System;
using LandaRen.Core;
using Trace.Common.Transactions.DataAccess;
using LandaRen.Core.Utilities;
using Dapper;
using Trace.Common.Transactions.Models;

namespace Trace.Common.Transactions.Models
{
    public class VoiceAutoRecordDetails
    {
        public bool IsEmpty { get; set; }
        public DateTime CallStart { get; set; }
        /// <summary>
        /// Nullable, unlike CallStart, so a call can have a start time with no end time.
        /// </summary>
        public DateTime? CallEnd { get; set; }
        public TimeSpan RecordingLength { get; set; }
        public string Ani { get; set; }
        public string CallState { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Team { get; set; }
    }
}
