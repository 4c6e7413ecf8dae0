/*
 * Holds a tracking number, a name, a team, a date and a total duration, plus an IsEmpty flag. It
 * is marked Serializable so serializers can persist it.
 */
using System;
using LandaRen.Core;
using LandaRen.Core.Utilities;
using Dapper;

namespace Trace.Common.Transactions.Models
{
    [Serializable()]
    public class VoiceAnywhereDetails
    {		
		public int TrackingNumber {get; set;}
		public string FirstName {get; set;}
		public string LastName {get; set;}
		public DateTime TransactionDate {get; set;}
		public string McoID {get; set;}
		public string TeamName {get; set;}
		public TimeSpan TotalDuration {get; set;}
		public bool IsEmpty {get; set;}
    }
}
