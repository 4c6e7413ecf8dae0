/*
 * Flat record of a transaction's core state: type, team, subtype and status, archive and snooze
 * flags, page counts, indexing status and whether exports exist. Counts, indexing status and
 * snooze date are nullable, so absence stays distinct from zero.
 */
using System;

namespace Trace.Common.Transactions.Models;

public class CoreTransactionInfo
{
    public bool IsArchived { get; set; }
    public string TranType { get; set; }
    public string TranTeam { get; set; }
    public string SubTranType { get; set; }
    public string Status { get; set; }
    public int BundledWith { get; set; }
    public bool IsArchiveHeld { get; set; }
    public int? GaltatecPageCount { get; set; }
    public bool IsSnoozed { get; set; }
    public DateTime? DateSnooze { get; set; }
    public bool IsTranscriptRequested { get; set; }
    public int? FaxInPageCount { get; set; }
    public int? DocumentIndexingStatus { get; set; }
    public bool HasExports { get; set; }
}
