/*
 * Serializable record tying a tracking number to a user ID, group ID and name.
 */
using System;

namespace Trace.Common.Transactions.Models;

[Serializable()]
public class AssignmentDetails
{
    public int TrackingNumber { get; set; }
    public string UserID { get; set; }
    public string GroupID { get; set; }
    public string Name { get; set; }
}
