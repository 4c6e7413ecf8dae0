/*
 * Holds one transaction's record fields, keyed by TrackNo, as get/set properties only. Nothing in
 * it reads, checks or saves them.
 */
using System;
using Dapper;
using LandaRen.Core;
using Trace.Common.Transactions.Models;
using Trace.Common.Transactions.DataAccess;

namespace Trace.Common.Transactions.Models
{
    public class TransactionRecord
    {
        public int TrackNo { get; set; }
        public bool IsHidden { get; set; }
        public int ServerID { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime TranDate { get; set; }
        public DateTime LastUpdate { get; set; }
        public string Complete { get; set; }
        public string Status { get; set; }
        public string TWSGApp { get; set; }
        public string TranType { get; set; }
        public string SubTranType { get; set; }
        public string DemRHA_ID { get; set; }
        public string TranTeam { get; set; }
        public int BundledWith { get; set; }
        public bool ProcessedByAudioSearch { get; set; }
        public string RecordedPhoneNumber { get; set; }
        public bool CalcIsAborted { get; set; }
        public bool CalcIsImageServiceProcessing { get; set; }
        public string CalcRecordTypeText { get; set; }
        /// <summary>
        /// This date is not nullable, so an unset archive date reads as DateTime.MinValue rather
        /// than null, unlike the nullable dates on TransactionEventQueue.
        /// </summary>
        public DateTime DateArchived { get; set; }
        public int ArchiveStatus { get; set; }
        public bool CalcIsArchived { get; set; }
        public bool HasMovie { get; set; }
    }
}
