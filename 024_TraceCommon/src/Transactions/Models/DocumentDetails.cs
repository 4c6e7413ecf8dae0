/*
 * Plain record describing one transaction document: tracking number, transaction date, team and
 * subtype, descriptions, a full name and an identifier field.
 */
using System;

namespace Trace.Common.Transactions.Models;

public class DocumentDetails
{
    public string DemRHA_ID { get; set; }
    public string Description { get; set; }
    public string FullName { get; set; }
    public string SubTranType { get; set; }
    public int TrackingNumber { get; set; }
    public DateTime TranDate { get; set; }
    public string TranTeam { get; set; }
    public string TypeDescription { get; set; }
}
